/*
 * Classifies the current screen into an MPTKAspectRatio value, and separately offers an extension
 * method that bounds-checks a set of indexes against any array. GetAspectRatio reads Unity's
 * screen size through ScreenWidth and ScreenHeight. It first matches four exact pixel sizes, then
 * tests width divided by height against seven ratios within a fixed tolerance, and finally falls
 * back to FindNearestAspectRatio, which picks the closest entry in RATIOS. Ratios are width over
 * height, so every listed ratio is below 1 and describes a portrait screen.
 */
using UnityEngine;

public static class ArrayExtensions
{
    /// <summary>
    /// Returns true only when the array is non-null, exactly one index is given per dimension, and
    /// each index lies from 0 to GetLength of that dimension minus one; for example a 3x4 array
    /// accepts (2, 3) but rejects (3, 0) and the single index (2).
    /// </summary>
    public static bool is_index_valid_multi_dimensional(this System.Array arr, params int[] indexes)
    {
        if (arr == null || indexes == null || indexes.Length == 0 || arr.Rank != indexes.Length)
        {
            return false;
        }
        for (int ii = 0; ii < indexes.Length; ++ii)
        {
            if (indexes[ii] < 0 || indexes[ii] >= arr.GetLength(ii))
            {
                return false;
            }
        }
        return true;
    }
}



public class AspectRatios : MonoBehaviour
{
    public static float? ScreenWidth { get { return Screen.width; } }
    public static float? ScreenHeight { get { return Screen.height; } }
    static float? m_screen_width = null, m_screen_height = null;

    /// <summary>
    /// Each ratio's window is this wide on either side, so neighbouring windows can overlap: 3/5
    /// covers 0.576 to 0.624 and 10/16 covers 0.601 to 0.649, so 0.61 fits both and the order of
    /// the tests in GetAspectRatio decides, giving a_10_x_16.
    /// </summary>
    private const float RATIO_TOLERANCE = 0.024f;

    const float ASPECT_3_BY_4_RATIO = 0.75f;
    const float ASPECT_4_BY_5_RATIO = 0.8f;
    const float ASPECT_9_BY_16_RATIO = 0.5625f;
    const float ASPECT_10_BY_16_RATIO = 0.625f;
    const float ASPECT_2_BY_3_RATIO = 0.6666667f;
    const float ASPECT_3_BY_5_RATIO = 0.6f;
    const float ASPECT_1_BY_2_RATIO = 0.5f;
    const float ASPECT_600_BY_1024 = 0.5859375f; //600/1024

    /// <summary>
    /// FindNearestAspectRatio scans these seven ratios in this order; only a strictly smaller
    /// difference replaces the current best, so on an exact tie the earlier entry wins.
    /// </summary>
    private static readonly float[] RATIOS = new float[]
    {
        ASPECT_3_BY_4_RATIO,    ASPECT_4_BY_5_RATIO, ASPECT_9_BY_16_RATIO, ASPECT_10_BY_16_RATIO, ASPECT_2_BY_3_RATIO, ASPECT_3_BY_5_RATIO, ASPECT_1_BY_2_RATIO
    };

    public static MPTKAspectRatio GetAspectRatio()
    {
        float screen_width = ScreenWidth.Value;
        float screen_height = ScreenHeight.Value;

        // A zero height would make the division below infinite or NaN, so after logging the size
        // is replaced with 240x320, which then hits the exact 240x320 match and returns
        // a_240_x_320.
        if (Mathf.Approximately(screen_height, 0.0f))
        {
            Debug.LogError("current_height is 0.0f :(");
            screen_width = 240.0f;
            screen_height = 320.0f;
        }

        // The ratio is computed once but used only after the exact-size checks fail; the ratio
        // tests then run in declaration order and the first one within RATIO_TOLERANCE wins, e.g.
        // 1080x1920 gives 0.5625, fails 3/4 and 4/5, and returns a_9_x_16.
        float calculated_aspect_ratio = screen_width / screen_height;

        // Exact float equality is reliable here because Screen.width and Screen.height are
        // integers converted to float; note that both 600x1024 and 720x1184 return a_600_x_1024.
        if (screen_width == 600.0f && screen_height == 1024.0f)
        {
            return MPTKAspectRatio.a_600_x_1024;
        }
        else if (screen_width == 240.0f && screen_height == 320.0f)
        {
            return MPTKAspectRatio.a_240_x_320;
        }
        else if (screen_width == 800.0f && screen_height == 1232.0f)
        {
            return MPTKAspectRatio.a_800_x_1232;
        }
        else if (screen_width == 720.0f && screen_height == 1184.0f)
        {
            return MPTKAspectRatio.a_600_x_1024;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_3_BY_4_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_3_x_4;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_4_BY_5_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_4_x_5;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_9_BY_16_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_9_x_16;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_10_BY_16_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_10_x_16;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_2_BY_3_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_2_x_3;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_3_BY_5_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_3_x_5;
        }
        else if (Mathf.Abs(calculated_aspect_ratio - ASPECT_1_BY_2_RATIO) < RATIO_TOLERANCE)
        {
            return MPTKAspectRatio.a_1_x_2;
        }
        // Reached only when no listed ratio is within tolerance, e.g. a landscape 1920x1080 (about
        // 1.78) or a very tall 0.45.
        return FindNearestAspectRatio(calculated_aspect_ratio);
    }

    private static MPTKAspectRatio FindNearestAspectRatio(float calculated_aspect_ratio)
    {
        // For any finite ratio the first difference is below infinity, so best_fit always takes a
        // value from RATIOS; e.g. 1.78 ends nearest 0.8 and returns a_4_x_5.
        float best_fit = Mathf.NegativeInfinity;
        float delta = Mathf.Infinity;

        for (int ii = 0; ii < RATIOS.Length; ++ii)
        {
            float diff = Mathf.Abs(calculated_aspect_ratio - RATIOS[ii]);
            if (diff < delta)
            {
                best_fit = RATIOS[ii];
                delta = diff;
            }
        }
        // best_fit holds one of the same constants it is compared with, so exact equality matches;
        // AspectOthers below is reached only if no entry was ever picked, such as for a NaN ratio
        // where every comparison fails.
        if (best_fit == ASPECT_3_BY_4_RATIO)
        {
            return MPTKAspectRatio.a_3_x_4;
        }
        else if (best_fit == ASPECT_4_BY_5_RATIO)
        {
            return MPTKAspectRatio.a_4_x_5;
        }
        else if (best_fit == ASPECT_9_BY_16_RATIO)
        {
            return MPTKAspectRatio.a_9_x_16;
        }
        else if (best_fit == ASPECT_10_BY_16_RATIO)
        {
            return MPTKAspectRatio.a_10_x_16;
        }
        else if (best_fit == ASPECT_2_BY_3_RATIO)
        {
            return MPTKAspectRatio.a_2_x_3;
        }
        else if (best_fit == ASPECT_3_BY_5_RATIO)
        {
            return MPTKAspectRatio.a_3_x_5;
        }
        else if (best_fit == ASPECT_1_BY_2_RATIO)
        {
            return MPTKAspectRatio.a_1_x_2;
        }
        return MPTKAspectRatio.AspectOthers;
    }
}

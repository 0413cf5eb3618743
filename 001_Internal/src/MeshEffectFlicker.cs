/*
 * Flickers a material's colour. Each round picks a target near m_base_color per channel, then
 * eases the material colour toward it every frame until all channels are close, and starts another
 * round. The loop starts on enable and runs while a material is assigned.
 */
using UnityEngine;
using System.Collections;

public class MeshEffectFlicker : CoroutineBehaviour
{
    const float TOLERANCE = 0.005f;

    [SerializeField]
    private Color m_base_color = new Color();

    [SerializeField]
    private Material m_material;

    [SerializeField,Range(0f,1f)]
    private float m_delta_r;

    [SerializeField,Range(0f,1f)]
    private float m_delta_b;

    [SerializeField,Range(0f,1f)]
    private float m_delta_g;

    [SerializeField,Range(0f,1f)]
    private float m_dt_min;

    [SerializeField,Range(0f,1f)]
    private float m_dt_max;

    private Coroutine m_coroutine_flicker;

    public override void on_stop_all_coroutines()
    {
        // Drops the stored handle once all coroutines are stopped, since the loop no longer runs.
        base.on_stop_all_coroutines();

        m_coroutine_flicker = null;
    }

    void OnEnable()
    {
        TimeHelper.start_coroutine<MeshEffectFlicker>(
            this, flicker_coroutine(), ref m_coroutine_flicker
        );
    }

    IEnumerator flicker_coroutine()
    {
		while (m_material != null)
		{
            // Targets are floored at 0 per channel but not capped above.
            float target_r = Mathf.Max(0f, m_base_color.r + (m_delta_r * Random.Range(-1, 1)));
            float target_g = Mathf.Max(0f, m_base_color.g + (m_delta_g * Random.Range(-1, 1)));
            float target_b = Mathf.Max(0f, m_base_color.b + (m_delta_b * Random.Range(-1, 1)));
            // t is a per-frame easing fraction, not a duration; larger values reach the target in
            // fewer frames.
            float t = Random.Range(m_dt_min, m_dt_max);

            // The easing loop ends once every channel is within TOLERANCE of its
            // target.
            while (Mathf.Abs(target_r - m_material.color.r) > TOLERANCE ||
                Mathf.Abs(target_g - m_material.color.g) > TOLERANCE ||
                Mathf.Abs(target_b - m_material.color.b) > TOLERANCE)
            {
                yield return null;

                // Lerping by the same fraction each frame closes that fraction of the remaining
                // gap; t 0.5 halves it every frame. The three-argument Color sets alpha to 1.
                m_material.color = new Color(
                    Mathf.Lerp(m_material.color.r, target_r, t),
                    Mathf.Lerp(m_material.color.g, target_g, t),
                    Mathf.Lerp(m_material.color.b, target_b, t)
                );
            }

            yield return null;
		}

        m_coroutine_flicker = null;
        yield break;
    }
}

/// <summary>
/// Lists the kinds of visual effect that resource IDs map to prefabs. The class itself is empty and
/// is used only for its name.
/// </summary>
public class VisualEffectEnums
{
}

public enum VisualEffectType
{
    Clear_Board,
    Clear_Board_Center_To_Corner,
    Clear_Gold,
    Click,
    Combo,
    Continuous_Click,
    Converted,
    Dash2,
    Evolved,
    Evolved_Pod,
    Evolved_UD,
    Expanding_Point,
    Explode_Pod,
    Explode_UD,
    Failed,
    Hit,
    Match,
    Maturated_Appraiser_Lv1,
    Maturated_Appraiser_Lv2,
    Maturated_Appraiser_Lv3,
    Maturated_Explode_Lv1,
    Maturated_Explode_Lv2,
    Maturated_Explode_Lv3,
    Maturated_Prospector_Lv1,
    Maturated_Prospector_Lv2,
    Maturated_Prospector_Lv3,
    Sparkle_Explosion,
    /// <summary>
    /// Default value for resource IDs. Each manager spawn overload that takes a VisualEffectType
    /// returns null for it.
    /// </summary>
    Invalid,
}

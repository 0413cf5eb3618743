/*
 * Draws a reward crate for a tier. populate maps the tier to an index into the top and bottom
 * sprite name arrays, sets both sprites and resets the animation. The play methods use the gold
 * clips when the tier is Gold and the default clips for every other tier. Call populate first,
 * since the tier stays Bronze until it runs.
 */
using UnityEngine;

/// <summary>
/// Behavior for quest reward crate widget
/// </summary>
public class WidgetRewardCrate : WidgetBase
{
    [SerializeField] private Animation m_animation = null;
    [SerializeField] private AnimationClip m_anim_clip_idle = null;
    [SerializeField] private AnimationClip m_anim_clip_open = null;
    [SerializeField] private AnimationClip m_anim_clip_gold_idle = null;
    [SerializeField] private AnimationClip m_anim_clip_gold_open = null;
    [SerializeField] private WidgetIcon2D m_sprite_bottom = null;
    [SerializeField] private WidgetIcon2D m_sprite_top = null;
    [SerializeField] private string[] m_sprite_names_bottom = null;
    [SerializeField] private string[] m_sprite_names_top = null;
    private TierType m_tier_type = TierType.Bronze;

    /// <summary>
    /// Populate widget with tier sprites
    /// </summary>
    /// <param name="tier_type">Tier whose sprites are shown</param>
    public void populate(TierType tier_type)
    {
        NGUITools.SetActive(this, true);
        m_tier_type = tier_type;
        int sprite_index = 0;
        // The index is the position in both name arrays, e.g. Platinum uses entry 3; tiers not
        // listed keep index 0.
        switch (m_tier_type)
        {
            case TierType.Bronze: sprite_index = 0; break;
            case TierType.Silver: sprite_index = 1; break;
            case TierType.Gold: sprite_index = 2; break;
            case TierType.Platinum: sprite_index = 3; break;
            case TierType.None: sprite_index = 4; break;
            case TierType.Global: sprite_index = 5; break;
        }
        m_sprite_top.set_sprite(m_sprite_names_top.value_or_default(sprite_index));
        m_sprite_bottom.set_sprite(m_sprite_names_bottom.value_or_default(sprite_index));
        UIHelper.reset(m_animation);
    }

    /// <summary>
    /// Play animation state for widget idle animation
    /// </summary>
    public void play_idle_animation()
    {
        AnimationClip clip = (m_tier_type == TierType.Gold) ? m_anim_clip_gold_idle : m_anim_clip_idle;
        // With no clip assigned, nothing plays.
        if (clip == null)
        {
            return;
        }
        m_animation.CrossFade(clip.name);
    }

    /// <summary>
    /// Play animation state for widget open animation
    /// </summary>
    public float play_open_animation()
    {
        AnimationClip clip = (m_tier_type == TierType.Gold) ? m_anim_clip_gold_open : m_anim_clip_open;
        if (clip == null)
        {
            return 0f;
        }
        AnimationState state = m_animation[clip.name];
        m_animation.CrossFade(clip.name);
        // Returns the clip's length so a caller can wait for the open animation to end; returns 0
        // when no clip is set.
        return state.length;
    }
}

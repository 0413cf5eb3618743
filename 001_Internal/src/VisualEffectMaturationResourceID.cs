/*
 * A serializable resource ID that ties an effect prefab to a lineage, a maturation threshold and
 * an effect type. VisualEffectsManager searches an array of these either by effect type or by
 * lineage plus threshold.
 */
using UnityEngine;
using System;

[Serializable]
public class VisualEffectMaturationResourceID : DefinitionResourceID
{
    [SerializeField] private double m_maturation_threshold;
    [SerializeField] private LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField] private VisualEffectType m_visual_effect_type = VisualEffectType.Invalid;

    //------------------------------------------------------
    public override string DisplayName
    {
        // Named after the effect type through the enum string cache, not after the lineage.
        get { return EnumCache.VISUAL_EFFECT_TYPE[m_visual_effect_type]; }
    }
    //------------------------------------------------------
    public LineageType LineageType { get { return m_lineage_type; } }
    /// <summary>
    /// An entry matches when the maturation time is at or above this value. For example, time 5
    /// matches thresholds 0 and 3 alike.
    /// </summary>
    public double MaturationThreshold { get { return m_maturation_threshold; } }
    public VisualEffectType VisualEffectType { get { return m_visual_effect_type; } }
    //------------------------------------------------------
}

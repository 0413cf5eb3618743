/*
 * A serializable resource ID that maps one VisualEffectType to a prefab. VisualEffectsManager
 * looks it up by type before spawning.
 */
using UnityEngine;
using System;

[Serializable]
public class VisualEffectResourceID : DefinitionResourceID
{
    [SerializeField] private VisualEffectType m_visual_effect_type = VisualEffectType.Invalid;
    //------------------------------------------------------
    public override string DisplayName
    {
        // Display name is the cached string for the effect type.
        get { return EnumCache.VISUAL_EFFECT_TYPE[m_visual_effect_type]; }
    }
    //------------------------------------------------------
    public VisualEffectType VisualEffectType { get { return m_visual_effect_type; } }
    //------------------------------------------------------
}

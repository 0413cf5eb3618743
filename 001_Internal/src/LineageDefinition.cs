/*
 * Serialized data for one lineage: its sprite, texture and music, with name, ID and sort order
 * derived from the lineage type.
 */
using UnityEngine;
using System;

[Serializable]
public class LineageDefinition : DefinitionBase
{
    [SerializeField] private string m_sprite_name;
    [SerializeField] private string m_texture_name;

    [SerializeField] private LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField] private SoundType m_music = SoundType.Invalid;

    public override string DisplayName
    {
        // Looked up by lineage type rather than stored as a serialized string.
        get { return StringCache.DISPLAY_NAMES_LINEAGE_TYPE[m_lineage_type]; }
    }

    public override int SortWeight
    {
        get { return (int) m_lineage_type; }
        // Assignments are discarded, so the sort order always equals the lineage enum value.
        set { }
    }

    public override string UniqueID
    {
        get { return EnumCache.LINEAGE_TYPE[m_lineage_type]; }
    }

    public LineageType LineageType
    {
        get { return m_lineage_type; }
    }

    public SoundType Music
    {
        get { return m_music; }
    }

    public string SpriteName
    {
        get { return m_sprite_name; }
    }

    public string TextureName
    {
        get { return m_texture_name; }
    }
}

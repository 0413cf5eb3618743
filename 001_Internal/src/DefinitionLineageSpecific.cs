/*
 * Base for definitions bound to a lineage; they sort by the lineage enum value and ignore any
 * assigned sort weight.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class DefinitionLineageSpecific : DefinitionBase
{
    [SerializeField] protected LineageType m_lineage_type = LineageType.Invalid;

    public override string DisplayName
    {
        // An Invalid lineage means unassigned, so it is shown as Global.
        get { return m_lineage_type == LineageType.Invalid ? "Global" : UniqueID; }
    }

    public LineageType LineageType
    {
        get { return m_lineage_type; }
    }

    public override int SortWeight
    {
        get { return (int) m_lineage_type; }
        set { }
    }
}

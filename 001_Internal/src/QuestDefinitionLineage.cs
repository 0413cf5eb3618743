/*
 * Serialized list of quest definitions for one lineage entry, exposed as stored.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestDefinitionLineage : DefinitionLineageSpecific
{
    [SerializeField]  private QuestDefinition[]     m_definitions;

    public QuestDefinition[] Definitions
    {
        get { return m_definitions; }
    }
}

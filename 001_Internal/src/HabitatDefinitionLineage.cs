/*
 * Serialized holder of the habitat definitions for one lineage, exposed as the stored array.
 */
using System;
using UnityEngine;

[Serializable]
public class HabitatDefinitionLineage : DefinitionLineageSpecific
{
    [SerializeField]
    private HabitatDefinition[] m_definitions;

    public HabitatDefinition[] Definitions
    {
        get
        {
            return this.m_definitions;
        }
    }
}

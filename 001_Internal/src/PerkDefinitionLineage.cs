using System;
using UnityEngine;

/// <summary>
/// The perk tree of one lineage, as the perk manager serializes it.
/// </summary>
[Serializable]
public class PerkDefinitionLineage : DefinitionLineageSpecific
{
	[SerializeField]
	private PerkDefinition[] m_definitions;

	public PerkDefinition[] Definitions => m_definitions;
}

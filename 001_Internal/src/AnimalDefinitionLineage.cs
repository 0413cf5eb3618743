/*
 * Holds the animal definitions of one lineage and finds one by animal type through ZooHelper.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalDefinitionLineage : DefinitionLineageSpecific
{
	[SerializeField]
	private AnimalDefinition[] m_definitions;

	public AnimalDefinition[] Definitions => m_definitions;

	public AnimalDefinition get_definition(AnimalType animal_type)
	{
		return ZooHelper.get_definition(m_definitions, animal_type);
	}
}

/*
 * Serialized weighted entry for one animal name type; its display name is the enum's cached
 * string.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalDefinitionName : DefinitionBase, IWeightedObject
{
	[SerializeField]
	private int m_weight;

	[SerializeField]
	private AnimalNameType m_animal_name_type = AnimalNameType.Invalid;

	public int Weight { get; private set; }

	public AnimalNameType AnimalNameType => m_animal_name_type;

	public override string DisplayName => EnumCache.ANIMAL_NAME_TYPE[m_animal_name_type];

	/// <summary>
	/// Weight stays 0 until this copies the serialized weight into it.
	/// </summary>
	public void cache_weight()
	{
		Weight = m_weight;
	}
}

/*
 * Describes one animal category, with its sprite name, and lists the animal types that belong to
 * it. get_animal_types scans EnumList.ANIMAL_TYPE once, keeps each type whose EnumHelper category
 * matches, and caches that array for later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimalDefinitionCategory : DefinitionBase
{
	[SerializeField]
	private string m_sprite_name;

	[SerializeField]
	private AnimalCategory m_animal_category = AnimalCategory.Invalid;

	private AnimalType[] m_animal_types;

	public AnimalCategory AnimalCategory => m_animal_category;

	/// <summary>
	/// Until the game is initialized, the unique ID serves as the name in place of a StringCache
	/// lookup.
	/// </summary>
	public override string DisplayName => Main.IsGameInitialized ? StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[m_animal_category] : UniqueID;

	public override int SortWeight
	{
		get
		{
			return (int)m_animal_category;
		}
		set
		{
		}
	}

	public string SpriteName => m_sprite_name;

	public override string UniqueID => EnumCache.ANIMAL_CATEGORY[m_animal_category];

	public AnimalType[] get_animal_types()
	{
		// Every call returns the same cached instance, so a caller that modifies it changes later
		// results; an empty result is also cached, because it is non-null.
		if (m_animal_types != null)
		{
			return m_animal_types;
		}
		List<AnimalType> list = new List<AnimalType>(10);
		for (int i = 0; i < EnumList.ANIMAL_TYPE.Length; i++)
		{
			AnimalType animalType = EnumList.ANIMAL_TYPE[i];
			if (EnumHelper.get_animal_category(animalType) == m_animal_category)
			{
				list.Add(animalType);
			}
		}
		m_animal_types = list.ToArray();
		return m_animal_types;
	}
}

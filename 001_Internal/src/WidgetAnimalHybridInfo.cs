/*
 * Extends the animal info widget with sub-widgets for a hybrid's base animals: each populate
 * overload fills the main info, then either hides the sub-widgets for a non-hybrid or fills them
 * from the hybrid's base definitions minus an optional excluded type.
 */
using UnityEngine;

public class WidgetAnimalHybridInfo : WidgetAnimalInfo
{
	[HideInInspector]
	[SerializeField]	private WidgetAnimalInfo[] m_widgets_animal_info;

	public void populate(Animal animal, AnimalType exclusion = AnimalType.Invalid)
	{
		base.populate(animal);
		
		if (animal == null || !animal.IsHybrid)
		{
			NGUITools.SetActive(m_widgets_animal_info, false);
			return;
		}

		populate_base_types(animal.AnimalType, exclusion);
	}

	public void populate(AnimalDefinition definition, bool is_fancy = false, AnimalType exclusion = AnimalType.Invalid)
	{
		base.populate(definition, is_fancy);
		
		if (definition == null || !definition.IsHybrid)
		{
			NGUITools.SetActive(m_widgets_animal_info, false);
			return;
		}

		populate_base_types(definition.AnimalType, exclusion);
	}
	
	public void populate(AnimalType animal_type, bool is_fancy = false, AnimalType exclusion = AnimalType.Invalid)
	{
		base.populate(animal_type, is_fancy);

		// Unlike the other overloads, a non-hybrid type hides this whole widget, not just the
		// sub-widgets.
		if (!EnumHelper.is_hybrid(animal_type))
		{
			NGUITools.SetActive(this, false);
			return;
		}

		populate_base_types(animal_type, exclusion);
	}

	public void populate_base_types(AnimalType animal_type, AnimalType exclusion)
	{
		// retrieve base types of the hybrid
		AnimalDefinition[] animal_definitions = AnimalManager.get_definitions_base(animal_type);

		// Bases whose type equals exclusion are dropped before the sub-widgets are filled.
		CollectionHelper.remove_all(animal_definitions, x => x.AnimalType == exclusion, ref animal_definitions);

		populate_base_types(animal_definitions);
	}

	public void populate_base_types(AnimalDefinition[] definitions)
	{
		for (int i = 0; i < m_widgets_animal_info.Length; i++)
		{
			WidgetAnimalInfo widget_animal = m_widgets_animal_info[i];
			// Slots beyond the remaining definitions receive value_or_default's fallback, so a
			// hybrid left with one base after exclusion gives a definition to the first slot only.
			AnimalDefinition definition = definitions.value_or_default(i);
			widget_animal.populate(definition);
		}
	}
}

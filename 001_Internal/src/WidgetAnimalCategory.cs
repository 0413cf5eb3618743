/*
 * Shows animal category icons, either one category's sprite set on the whole icon array through
 * UIHelper or one sprite per icon from a list.
 */
using UnityEngine;

public class WidgetAnimalCategory : WidgetBase
{
	[SerializeField]	private UIGrid m_grid;
	[SerializeField]	private WidgetIcon2D[] m_icons;

	public void populate(AnimalCategory animal_category)
	{
		string sprite = AnimalManager.get_sprite(animal_category);
		UIHelper.set_sprite(m_icons, sprite);
	}

	public void populate(System.Collections.Generic.IList<AnimalCategory> animal_categories)
	{
		for (int i = 0; i < m_icons.Length; i++)
		{
			var icon = m_icons[i];
			if (icon == null)
			{
				continue;
			}

			// Icons past the end of the list get the Invalid category's sprite.
			var animal_category = EnumHelper.value_or_default(animal_categories, i, AnimalCategory.Invalid);
			string sprite = AnimalManager.get_sprite(animal_category);
			icon.set_sprite(sprite);
		}

		m_grid.Reposition();
	}
}

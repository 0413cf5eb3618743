/*
 * Shows a row of banner icons for an animal: every populate overload ends in the AnimalType one,
 * which fills icon slots in order, sizes the banner by how many slots were filled and repositions
 * the grid.
 */
using UnityEngine;

public class WidgetAnimalBanner : WidgetBase
{
	[HideInInspector]
	[SerializeField]	private WidgetIcon2D[] m_widgets_icon;
	[SerializeField]	private UIGrid m_grid;
	[SerializeField]	private UISprite m_sprite_banner;
	[SerializeField]	private int[] m_sprite_height;

	public void populate(Animal animal)
	{
		if (animal == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		populate(animal.AnimalType, animal.IsFancy, animal.IsFavorite);
	}

	public void populate(AnimalDefinition definition, bool is_fancy = false)
	{
		if (definition == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		populate(definition.AnimalType, is_fancy, false);
	}

	public void populate(AnimalType animal_type, bool is_fancy = false, bool is_favorite = false)
	{
		if (animal_type == AnimalType.Invalid)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(m_widgets_icon, false);
		// sprite_index counts filled slots: a favorite gets the favorite badge first and then the
		// type sprite, so it fills two slots and the height comes from entry 2 of m_sprite_height;
		// the widget stays hidden if nothing was placed.
		int sprite_index = 0;
		if (is_favorite) { set_sprite("IconBannerFavorite", ref sprite_index); }
		set_sprite(SpriteHelper.get_sprite_name_variant(animal_type, is_fancy), ref sprite_index);
		m_sprite_banner.height = m_sprite_height.value_or_default(sprite_index);
		m_grid.Reposition();
		NGUITools.SetActive(this, (sprite_index > 0));
	}

	private void set_sprite(string sprite_name, ref int index)
	{
		// Empty names and missing slots are skipped without advancing index, so the next sprite
		// takes the free slot.
		if (string.IsNullOrEmpty(sprite_name))
		{
			return;
		}

		var widget_icon = m_widgets_icon.value_or_default(index);
		if (widget_icon == null)
		{
			return;
		}

		widget_icon.set_sprite(sprite_name);
		index++;
	}
}

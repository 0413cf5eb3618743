/*
 * Product widget for animal products. After the standard refresh it refreshes the animal product,
 * fills the animal info sub-widget from the product's definition and quality flag, and opens the
 * animal info screen when the info button is clicked.
 */
using UnityEngine;

public class WidgetProductAnimal : WidgetProductStandard
{
	#region Inspector
	[SerializeField] protected WidgetAnimalInfo m_widget_animal_info;
	#endregion

	#region Events
	public void on_info_click()
	{
		var product = (Product as ProductAnimal);
		if (product == null)
		{
			return;
		}

		ScreenManager.show<ScreenAnimalInfo>(product.Definition);
	}
	#endregion

	#region WidgetProductBase
	public override bool is_product_valid(ProductBase product)
	{
		return product is ProductAnimal;
	}

	public override void refresh()
	{
		base.refresh();

		refresh_animal();
	}
	#endregion

	void refresh_animal()
	{
		var product = (Product as ProductAnimal);
		if (product == null)
		{
			return;
		}

		product.refresh();

		// The definition is read after product.refresh(). If it is still null, the whole widget is
		// hidden.
		if (product.Definition == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		if (m_widget_animal_info != null)
		{
			m_widget_animal_info.populate(product.Definition, product.IsFancy);
		}

		if (m_button_purchase != null)
		{
			// Purchase stays enabled and the maxed display hidden for animals, whatever the base
			// refresh chose.
			m_button_purchase.IsAvailable = true;
			NGUITools.SetActive(m_display_maxed, false);
		}
	}
}

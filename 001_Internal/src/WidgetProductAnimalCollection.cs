/*
 * Product widget for animal collection products. The purchase button follows the product's
 * availability, and the max and premium displays swap depending on whether animal capacity is
 * full.
 */
using UnityEngine;

public class WidgetProductAnimalCollection : WidgetProductStandard
{
	#region Inspector
	[SerializeField] GameObject m_display_max;
	#endregion
	
	#region WidgetProductBase
	public override bool is_product_valid(ProductBase product)
	{
		return product is ProductAnimalCollection;
	}
	
	public override void refresh()
	{
		base.refresh();
		
		// This replaces the base refresh's unconditional enabling of the button.
		m_button_purchase.IsAvailable = (Product != null) && (Product.IsAvailable);
		
		NGUITools.SetActive(m_display_max, AnimalManager.IsCapacityAtMax);
		NGUITools.SetActive(m_display_premium, !AnimalManager.IsCapacityAtMax);
	}
	#endregion
}

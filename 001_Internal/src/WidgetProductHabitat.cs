/// <summary>
/// Accepts only ProductHabitat products; refresh enables purchase only while HabitatManager reports
/// that habitat type unlockable, otherwise disables it.
/// </summary>
public class WidgetProductHabitat : WidgetProductStandard {
	public override bool is_product_valid(ProductBase product) {
		return product is ProductHabitat;
	}

	public override void refresh() {
		base.refresh();

		ProductHabitat habitat = Product as ProductHabitat;
		m_button_purchase.IsAvailable = habitat != null ? HabitatManager.is_unlockable(habitat.HabitatType) : false;
	}
}

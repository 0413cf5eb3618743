/// <summary>
/// Accepts only ProductHabitatSocket products; after the base refresh, purchase is enabled only
/// while HabitatManager reports that habitat's socket unlockable, otherwise it is disabled.
/// </summary>
public class WidgetProductHabitatSocket : WidgetProductStandard {
	public override bool is_product_valid(ProductBase product) {
		return product is ProductHabitatSocket;
	}

	public override void refresh() {
		base.refresh();

		ProductHabitatSocket habitat = Product as ProductHabitatSocket;
		m_button_purchase.IsAvailable = habitat != null ? HabitatManager.is_socket_unlockable(habitat.HabitatType) : false;
	}
}

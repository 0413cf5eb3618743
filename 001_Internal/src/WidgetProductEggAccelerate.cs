/// <summary>
/// Represents an accelerate widget for eggs
/// </summary>
public class WidgetProductEggAccelerate : WidgetProductBase {
	/// <summary>
	/// Gets the egg this product is applied to.
	/// </summary>
	/// <value>The egg.</value>
	public Egg Egg { get; private set; }

	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource { get { return UISource.WidgetProductEggAccelerate; } }

	// The egg's product.
	private ProductEggAccelerate m_product;

	/// <summary>
	/// Callback for when the purchase button is clicked.
	/// </summary>
	public override void on_purchase_click() {
		if(Egg == null || !Egg.IsInHabitat)
			return;

		// Hybrid eggs with no animal types set go to the hybrid screen instead of a direct
		// purchase.
		if(Egg.IsHybrid && ZooHelper.is_null_empty<AnimalType>(Egg.AnimalTypes)) {
			ScreenManager.show<ScreenEggHybrid>(Egg, m_product, UISource);
			return;
		}

		CurrencyDelta price = m_product.Price;
		confirm_purchase(price);
	}

	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductEggAccelerate;
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public override void refresh() {
		base.refresh();

		// The shared product is reassigned if another widget pointed it at a different egg.
		if(m_product != null && m_product.Egg != Egg)
			m_product.assign(Egg);
	}

	/// <summary>
	/// Populate this instance with the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void populate(object data) {
		// The base always receives the single shared accelerate product, while data is the egg.
		base.populate(ProductManager.ProductEggAccelerate);

		Egg = data as Egg;
		if(Egg == null) {
			NGUITools.SetActive(this, false);
			return;
		}

		m_product = ProductManager.ProductEggAccelerate;
		if(m_product != null)
			m_product.assign(Egg);

		refresh();
	}

	/// <summary>
	/// Sets the pricing text.
	/// </summary>
	protected override void set_price_text() {
		if(m_product == null) {
			UIHelper.set_value(m_label_price, string.Empty);
			return;
		} else {
			if(IsPurchaseFree) {
				UIHelper.set_loc(m_label_price, "LABEL_FREE");
			} else {
				UIHelper.set_value(m_label_price, StringHelper.to_string(m_product.Price.Amount));
			}
		}

		// Reached only when m_product is not null, because the null branch returns.
		NGUITools.SetActive(m_display_is_affected_by_perk, m_product.IsAffectedByPerk);
	}
}

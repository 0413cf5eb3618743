/// <summary>
/// Festival crate widget.
/// </summary>
public class WidgetProductFestivalCrate : WidgetProductBase {
	//--------------------------------------------------------------------------
	//Properties

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductFestivalCrate Product { get { return Data as ProductFestivalCrate; } }

	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource {
		get {
			// Product is read without a null check, so this property assumes data is already set.
			switch(Product.TierType) {
				case TierType.Bronze:	return UISource.WidgetProductFestivalCrateBronze;
				case TierType.Silver:	return UISource.WidgetProductFestivalCrateSilver;
				case TierType.Gold:		return UISource.WidgetProductFestivalCrateGold;
				default:				return UISource.Invalid;
			}
		}
	}

	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <returns><c>true</c> if the specified product is valid; otherwise, <c>false</c>.</returns>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductFestivalCrate;
	}

	//--------------------------------------------------------------------------
	//Events methods

	/// <summary>
	/// Callback for when the purchase button is clicked.
	/// </summary>
	public override void on_purchase_click() {
		confirm_purchase(Product.Price);
	}

	//--------------------------------------------------------------------------
	//Listener methods

	protected override void add_listeners() {
		base.add_listeners();
		ProductFestivalCrate.on_product_festival_crate_purchased_event += on_product_festival_crate_purchased_listener;
	}

	protected override void remove_listeners() {
		base.remove_listeners();
		ProductFestivalCrate.on_product_festival_crate_purchased_event -= on_product_festival_crate_purchased_listener;
	}

	//--------------------------------------------------------------------------
	//Protected Methods

	protected override string get_probability_info(bool hide_zero_weights = true) {
		return Product.get_probability_info();
	}

	/// <summary>
	/// Sets the pricing text.
	/// </summary>
	protected override void set_price_text() {
		base.set_price_text();

		if(Product == null || m_display_sale == null) {
			return;
		}

		NGUITools.SetActive(m_display_sale, Product.IsOnSale);
		// The purchase button and sale display are exclusive; the button shows only when there is
		// no sale.
		NGUITools.SetActive(m_button_purchase, !m_display_sale.activeSelf);

		UIHelper.set_loc(m_label_price_default, "LABEL_AMOUNT_SALE", Product.PriceDefault.Amount);
		UIHelper.set_value(m_label_price_sale, Product.PriceSale);
	}

	//--------------------------------------------------------------------------
	//Listener methods

	/// <summary>
	/// Callback for when this product is successfully purchased. Generate a reward.
	/// </summary>
	private void on_product_festival_crate_purchased_listener(ProductBase product, ValidationBehavior source) {
		if(product != Product)
			return;

		// The reward is drawn at random only after the static purchased event matches this
		// widget's product.
		PopupManager.handle_reward(Product.get_random_reward(), true, UISource);
	}
}

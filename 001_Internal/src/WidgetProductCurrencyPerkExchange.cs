/// <summary>
/// Product currency perk exchange widget.
/// </summary>
public class WidgetProductCurrencyPerkExchange : WidgetProductCurrency {
	//--------------------------------------------------------------------------
	// Properties

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductCurrencyPerkExchange Product { get { return Data as ProductCurrencyPerkExchange; } }

	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource { get { return UISource.WidgetProductCurrencyPerkExchange; } }

	//--------------------------------------------------------------------------
	// Public Methods

	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <returns><c>true</c> if the specified product is valid; otherwise, <c>false</c>.</returns>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductCurrencyPerkExchange;
	}

	/// <summary>
	/// Hides the widget when there is no shortfall; a shortfall of zero or less means nothing is
	/// missing.
	/// </summary>
	public void populate(object data, double shortfall) {
		base.populate(data);

		if(Product == null || shortfall <= 0.0d) {
			NGUITools.SetActive(gameObject, false);
			return;
		}

		NGUITools.SetActive(gameObject, true);

		// The shortfall is set on the product before set_price_text, so the displayed price
		// reflects it.
		Product.Shortfall = shortfall;
		set_price_text();
	}
}

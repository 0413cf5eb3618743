/// <summary>
/// Product currency widget.
/// </summary>
public class WidgetProductCurrency : WidgetProductBase {
	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public virtual ProductStandardCurrency Product { get { return Data as ProductStandardCurrency; } }

	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource { get { return UISource.Invalid; } }
	
	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductStandardCurrency;
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public override void refresh() {
		base.refresh();

		if(Product == null) {
			NGUITools.SetActive(this, false);
			return;
		}

		CurrencyDelta price = Product.Price;
		// Premium prices are always shown as purchasable; only other currencies are checked
		// against the player's balance.
		m_button_purchase.IsAvailable = price.CurrencyType == CurrencyType.Premium || CurrencyManager.has_amount(price);

		UIHelper.set_value(m_label_amount, Product.Delta.Amount);
		set_price_text();
	}

	/// <summary>
	/// Callback for when the purchase button is clicked.
	/// </summary>
	public override void on_purchase_click() {
		if(Product == null || Product.Delta == null || Product.Price == null)
			return;

		// Written as current > max - delta rather than current + delta > max; for example, with
		// max 1000 and delta 200, a balance of 850 is refused and 800 is allowed.
		if(CurrencyManager.get_amount(Product.CurrencyType) > CurrencyManager.get_amount_max(Product.CurrencyType) - Product.Delta.Amount) {
			string description = Localization.Format("DESCRIPTION_CURRENCY_OVERFLOW", StringCache.DESCRIPTIONS_CURRENCY[Product.CurrencyType]);
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), description);
			return;
		}

		// Marked before confirmation, so the flag is set even if the player then cancels.
		Product.WasAvailable = true;
		confirm_purchase(Product.Price);
	}

	/// <summary>
	/// Sets the pricing text.
	/// </summary>
	protected override void set_price_text() {
		if(Product == null)
			return;

		UIHelper.set_value(m_label_price, Product.Price.Amount);
	}
}

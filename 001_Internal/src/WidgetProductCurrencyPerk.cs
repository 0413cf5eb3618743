using UnityEngine;

/// <summary>
/// Widget product currency perk.
/// </summary>
public class WidgetProductCurrencyPerk : WidgetProductBase {
	//--------------------------------------------------------------------------
	//Properties

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductCurrencyPerk Product { get { return Data as ProductCurrencyPerk; } }

	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource { get { return UISource.WidgetProductCurrencyPerk; } }

	//--------------------------------------------------------------------------
	// Serialized Private Properties

	[SerializeField] private ParticleSystem[] m_fx_affordable;
	[SerializeField] private UITweener[] m_tweens_affordable;
	[SerializeField] private UITweener[] m_tweens_purchase;

	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <returns><c>true</c> if the specified product is valid; otherwise, <c>false</c>.</returns>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductCurrencyPerk;
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public override void refresh() {
		base.refresh();

		if(Product == null)
			return;

		CurrencyDelta delta = Product.Delta;
		if(delta == null)
			return;

		//Set values
		UIHelper.set_value(m_label_amount, StringHelper.to_string(delta.Amount));

		// Play purchase effects when affordable
		if(CurrencyManager.has_amount(Product.Price)) {
			UIHelper.play(m_fx_affordable);
			// Affordable tweens are played forward here and reset to the start when unaffordable.
			UIHelper.play(m_tweens_affordable, true, false);
		} else {
			UIHelper.stop(m_fx_affordable);
			UIHelper.reset(m_tweens_affordable);
		}
	}

	/// <summary>
	/// Callback for when the purchase button is clicked.
	/// </summary>
	public override void on_purchase_click() {
		// Product is not null-checked here, unlike refresh.
		CurrencyDelta price = Product.Price;
		if(!CurrencyManager.has_amount(price)) {
			//Show error popup
			show_popup_not_enough_currency(price);
			return;
		}

		//Show confirmation popup
		confirm_purchase();
	}
	
	//--------------------------------------------------------------------------
	//Listener methods

	protected override void add_listeners() {
		base.add_listeners();
		// The perk price depends on premium currency and alerts, so all three events lead to a
		// refresh.
		AlertManager.on_alert_active_event += on_alert_active_listener;
		ProductCurrencyPerk.on_product_currency_perk_purchased_event += on_product_currency_perk_purchased_listener;
		Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
	}

	protected override void remove_listeners() {
		base.remove_listeners();
		// Must mirror add_listeners exactly, or a handler stays registered on an inactive widget.
		AlertManager.on_alert_active_event -= on_alert_active_listener;
		ProductCurrencyPerk.on_product_currency_perk_purchased_event -= on_product_currency_perk_purchased_listener;
		Currency.on_currency_premium_changed_event -= on_currency_premium_changed_listener;
	}

	//--------------------------------------------------------------------------
	//Protected Methods

	protected override void on_prep_purchase() {
		// Flyoffs are prepared before purchase so they can play when the purchased event arrives.
		FlyoffManager.prep_currency_flyoffs(this, CurrencyType.Perk);
	}

	//--------------------------------------------------------------------------
	//Private Methods

	void confirm_purchase() {
		string message = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_GENERIC_00", StringHelper.build_string(Product.Delta), StringHelper.build_string(Product.Price));

		confirm_purchase(Product.Price, null, message, null);
	}

	//--------------------------------------------------------------------------
	//Listener methods

	void on_alert_active_listener(AlertType alert_type, int num) {
		refresh();
	}

	/// <summary>
	/// Callback for when premium currency changes
	/// </summary>
	void on_currency_premium_changed_listener(Currency currency, double delta, CurrencySource source) {
		refresh();
	}

	/// <summary>
	/// Callback for when this perk is purchased; play the flyoffs and effects.
	/// </summary>
	void on_product_currency_perk_purchased_listener(ProductCurrencyPerk product, ValidationBehavior source) {
		// The event is static and shared by every perk widget, so only the widget showing this
		// product reacts.
		if(product != Product)
			return;

		// Only flyoff when there's a positive amount
		if(product.Delta != null && product.Delta.Amount > 0)
			FlyoffManager.show_currency_flyoffs(this, CurrencyType.Perk, Product.Delta.Amount, 0.0f, transform, false);

		// Tweens play before refresh so the new state is drawn after the purchase effect starts.
		UIHelper.play(m_tweens_purchase, true, true);
		refresh();
	}
}

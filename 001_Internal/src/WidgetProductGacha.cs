using System.Collections;
using UnityEngine;

/// <summary>
/// Product gacha.
/// </summary>
public class WidgetProductGacha : WidgetProductStandard {
	//--------------------------------------------------------------------------
	//Properties
	
	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource {
		get {
			switch(Product.TierType) {
				case TierType.Bronze:	return UISource.WidgetProductGachaBronze;
				case TierType.Silver:	return UISource.WidgetProductGachaSilver;
				case TierType.Gold:		return UISource.WidgetProductGachaGold;
				default:				return UISource.Invalid;
			}
		}
	}

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductGacha Product { get { return Data as ProductGacha; } }
	
	//--------------------------------------------------------------------------
	//Serialized Fields

	[SerializeField] private GameObject m_display_free_spin;
	[SerializeField] private GameObject m_display_timer;

	//--------------------------------------------------------------------------
	//Private Properties

	private Coroutine m_coroutine_timer;

	/// <summary>
	/// The visible type is captured at click into the pending type, so a refresh during
	/// confirmation cannot change what is bought.
	/// </summary>
	private PurchaseType m_purchase_type_visible;
	private PurchaseType m_purchase_type_pending;

	private int m_timer_cached_seconds;
	private string m_timer_cached_text;
	
	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Determines whether the specified product is valid.
	/// </summary>
	/// <returns><c>true</c> if the specified product is valid; otherwise, <c>false</c>.</returns>
	/// <param name="product">Product.</param>
	public override bool is_product_valid(ProductBase product) {
		return product is ProductGacha;
	}

	/// <summary>
	/// Callback for when all coroutines are stopped.
	/// </summary>
	public override void on_stop_all_coroutines() {
		base.on_stop_all_coroutines();
		m_coroutine_timer = null;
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

		NGUITools.SetActive(m_display_premium, true);
		NGUITools.SetActive(m_display_timer, false);
		NGUITools.SetActive(m_button_purchase, true);

		// The active purchase type decides the price and which of the free, token and premium
		// displays appear.
		m_purchase_type_visible = Product.get_active_purchase_type();
		
		m_button_purchase.IsAvailable = true;

		Product.update_price(m_purchase_type_visible);
		set_price_text();
	}

	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Callback for when the purchase button is clicked.
	/// </summary>
	public override void on_purchase_click() {
		// An animal overflow blocks any spin until the collection is dealt with.
		Animal animal = AnimalManager.get_animal_overflow();
		if(animal != null) {
			PopupManager.show<PopupAnimalCollectionFull>(animal, UISource);
			return;
		}

		m_purchase_type_pending = m_purchase_type_visible;

		CurrencyDelta price = Product.get_price(m_purchase_type_pending);

		confirm_purchase(price);
	}

	//--------------------------------------------------------------------------
	//Listener methods

	protected override void add_listeners() {
		base.add_listeners();
		Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
		Currency.on_currency_token_changed_event += on_currency_token_changed_listener;
		ProductGacha.on_product_gacha_time_changed_event += on_time_available_changed_listener;
	}

	protected override void remove_listeners() {
		base.remove_listeners();
		Currency.on_currency_premium_changed_event -= on_currency_premium_changed_listener;
		Currency.on_currency_token_changed_event -= on_currency_token_changed_listener;
		ProductGacha.on_product_gacha_time_changed_event -= on_time_available_changed_listener;
	}

	//--------------------------------------------------------------------------
	//Overridden Protected Methods

	protected override void confirm_purchase(CurrencyDelta price) {
		// The free spin is a free purchase: it skips the balance check, which its price of 0 (no
		// valid delta) can't pass.
		if(m_purchase_type_pending == PurchaseType.Free) {
			purchase();
			return;
		}
		// Rarity from get_rarity_min is shown as 1 plus the enum value; a value of 2 is displayed
		// as 3.
		int rarity = 1 + (int)AnimalGachaManager.get_rarity_min(Product.TierType);
		string description = Localization.Format("DESCRIPTION_CONFIRM_ANIMAL_SPIN", rarity, StringHelper.build_string(price));
		confirm_purchase(price, null, description, null);
	}

	protected override void purchase(params object[] args) {
		// The pending type goes before the caller's arguments.
		base.purchase(m_purchase_type_pending, args);
	}

	/// <summary>
	/// Sets the pricing text.
	/// </summary>
	protected override void set_price_text() {
		base.set_price_text();

		if(Product == null) {
			m_button_purchase.IsAvailable = false;
			return;
		}

		//Set values
		switch(m_purchase_type_visible) {
			case PurchaseType.Free:
				// Free and token spins both show the free label; token spins differ only by the
				// icon.
				UIHelper.set_value(m_label_price, Localization.Get("LABEL_FREE") + "!");
				break;
			case PurchaseType.Default:
				UIHelper.set_value(m_label_price, Product.Price.Amount);
				break;
			case PurchaseType.Token:
				UIHelper.set_value(m_label_price, Localization.Get("LABEL_FREE") + "!");
				break;
		}

		//this tells us that this is the premium paid spin
		bool is_premium_spin = m_purchase_type_visible == PurchaseType.Default;

		//this tells us that we have already performed the first free spin and are waiting on premium spin to be available
		bool is_premium_spin_on_cooldown = is_premium_spin && Product.IsFreeSpinOnCooldown;

		//the icon on the spin button is shown for token spins
		NGUITools.SetActive(m_icon_product, m_purchase_type_visible == PurchaseType.Token);

		//if this is the first free spin
		NGUITools.SetActive(m_display_free_spin, m_purchase_type_visible == PurchaseType.Free);

		//show the premium display for the paid spin
		NGUITools.SetActive(m_display_premium, is_premium_spin);

		//this means we are waiting for the second free spin
		NGUITools.SetActive(m_display_timer, is_premium_spin_on_cooldown);
		
		// Only the premium spin on free-spin cooldown starts the countdown.
		if(is_premium_spin_on_cooldown) {
			//start the timer
			TimeHelper.start_coroutine<WidgetProductGacha>(this, timer_coroutine(), ref m_coroutine_timer);
		}
	}

	//--------------------------------------------------------------------------
	//Coroutines

	/// <summary>
	/// Timer for the purchase button; runs while there's active time remaining.
	/// </summary>
	private IEnumerator timer_coroutine() {
		//reset the cached seconds so that the first update always rebuilds the timer text
		m_timer_cached_seconds = int.MinValue;
		while(Product.SecondsRemaining > 0.0d) {
			// The text is rebuilt only when the whole-second value changes, although the loop runs
			// every frame.
			bool seconds_changed = StringHelper.build_timer(Product.SecondsRemaining, ref m_timer_cached_seconds, ref m_timer_cached_text);
			if(seconds_changed) {
				UIHelper.set_loc(m_label_timer, "PHRASE_FREE_IN_COLON_X", m_timer_cached_text);
			}
			yield return null;
		}

		//Refresh the button
		refresh();
	}

	//--------------------------------------------------------------------------
	//Listener methods

	/// <summary>
	/// Callback for when the player's premium currency changes.
	/// </summary>
	/// <param name="currency">Currency.</param>
	/// <param name="delta">Delta.</param>
	/// <param name="source">Source.</param>
	private void on_currency_premium_changed_listener(Currency currency, double delta, CurrencySource source) {
		refresh();
	}

	private void on_currency_token_changed_listener(Currency currency, double delta, CurrencySource source) {
		// Only gacha tokens affect this widget's price.
		if(currency.IsTokenGacha)
			refresh();
	}

	/// <summary>
	/// Callback for when a gacha's time changes.
	/// </summary>
	/// <param name="product">Product.</param>
	private void on_time_available_changed_listener(ProductGacha product) {
		if(product == Product)
			refresh();
	}
}

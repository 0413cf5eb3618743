/*
 * Abstract base for shop product widgets. populate binds a ProductBase, toggles its status
 * displays, attaches its resource widget and then calls refresh, which re-reads the product and
 * redraws the title, bonus, lineage and price. Subclasses implement on_purchase_click.
 * confirm_purchase either buys at once, opens a not-enough-currency path, or asks for confirmation
 * of larger premium spends. purchase locks the button for a timeout, lets the product finalize,
 * clears the free flag and notifies the owning UI. IsPurchaseFree, set through toggle_gift,
 * bypasses price checks for one purchase.
 */
using System;
using UnityEngine;

public abstract class WidgetProductBase : WidgetScrollable
{
	#region Inspector
	/// <summary>
	/// Seconds the purchase button stays disabled after a purchase before on_wait_to_enable_input
	/// re-enables it.
	/// </summary>
	[SerializeField] protected float m_button_timeout;
	[SerializeField] protected UIButton m_button_purchase;
	[SerializeField] protected GameObject m_display_is_affected_by_perk;
	[SerializeField] protected GameObject m_display_best_deal;
	[SerializeField] protected GameObject m_display_most_popular;
	[SerializeField] protected GameObject m_display_sale;
	[SerializeField] protected WidgetIcon2D m_icon_product;
	[SerializeField] protected UILabel m_label_amount;
	[SerializeField] protected UILabel m_label_bonus;
	[SerializeField] protected UILabel m_label_price;
	[SerializeField] protected UILabel m_label_price_default;
	[SerializeField] protected UILabel m_label_price_sale;
	[SerializeField] protected UILabel m_label_title;
	[SerializeField] protected Transform m_widget_attach;
	[SerializeField] protected WidgetFeatureInfo m_widget_probability;
	[SerializeField] protected WidgetLineageDisplay m_widget_lineage_display;
	[SerializeField] protected GameObject[] m_display_available;
	[SerializeField] protected GameObject[] m_display_coming_soon;
	[SerializeField] protected GameObject[] m_display_unavailable;
	#endregion

	#region Internal
	/// <summary>
	/// Nearest UIBase among the ancestors, looked up again on each populate.
	/// </summary>
	protected UIBase m_parent_ui;
	#endregion

	/// <summary>
	/// Product bound by populate. When it is null the widget is hidden and refresh returns early.
	/// </summary>
	ProductBase m_data;
	/// <summary>
	/// Handle of the pending button re-enable timer. It is cleared when the timer fires and when
	/// all coroutines are stopped.
	/// </summary>
	Coroutine m_wait_to_enable_input;

	/// <summary>
	/// When true, confirm_purchase skips the currency checks, purchase uses PurchaseType.Free and
	/// the price label reads free. It is reset after each purchase.
	/// </summary>
	protected bool IsPurchaseFree { get; private set; }

	#region ISortable
	/// <summary>
	/// Sealed, so every product widget sorts by its bound product.
	/// </summary>
	public sealed override ISortable Data { get { return m_data; } }
	#endregion

	public Transform TransformWidgetAttach { get { return m_widget_attach; } }

	#region Events
	public void on_probability_click()
	{
		m_widget_probability.set_info(get_probability_info());
	}

	public virtual void on_unavailable_click()
	{
		string text = (m_data != null) ? m_data.get_unavailable_text() : Localization.Get("ERROR_NULL_PRODUCT");
		show_flyoff_text(text, m_button_purchase);
	}
	#endregion

	#region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();

		// Falls back to a child search that includes inactive objects when the lineage display is
		// not assigned in the inspector.
		if (m_widget_lineage_display == null)
		{
			m_widget_lineage_display = GetComponentInChildren<WidgetLineageDisplay>(true);
		}
	}
	#endregion

	#region TimedCoroutineOwnerBase
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// The coroutine has been stopped, so its handle is dropped and cannot point at a finished
		// timer.
		m_wait_to_enable_input = null;
	}
	#endregion

	#region WidgetBase

	/// <summary>
	/// Binds this Product Widget to its Product and refreshes it.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void populate(object data)
	{
		m_data = (data as ProductBase);
		if (m_data == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);
		NGUITools.SetActive(m_display_available, m_data.IsAvailable);
		NGUITools.SetActive(m_display_best_deal, m_data.IsBestDeal);
		NGUITools.SetActive(m_display_coming_soon, m_data.IsComingSoon);
		NGUITools.SetActive(m_display_most_popular, m_data.IsPopular);
		// Unavailable displays show only when the product is neither available nor coming soon.
		NGUITools.SetActive(m_display_unavailable, !m_data.IsAvailable && !m_data.IsComingSoon);
		// The probability widget's visibility comes from an A/B variable, not from the product.
		NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);

		ZooHelper.attach_resource(m_data.WidgetID, m_widget_attach);

		m_parent_ui = NGUITools.FindInParents<UIBase>(gameObject);

		if (m_icon_product != null)
		{
			m_icon_product.set_sprite(m_data.get_sprite_name());
		}

		get_ui_base();

		refresh();
	}

	public override void refresh()
	{
		// Stopping this widget's coroutines first cancels any pending button re-enable timer. The
		// button is then re-enabled a few lines below, so a refresh ends the post-purchase
		// lockout.
		TimeHelper.stop_all_coroutines(this);

		if (m_data == null)
		{
			return;
		}

		m_data.refresh();

		if (m_button_purchase != null)
		{
			m_button_purchase.IsAvailable = true;
		}

		UIHelper.set_value(m_label_title, m_data.DisplayName);
		UIHelper.set_value(m_label_bonus, m_data.DisplayBonus);

		refresh_lineage_display();

		set_price_text();
	}
	#endregion

	void refresh_lineage_display()
	{
		if (m_widget_lineage_display == null)
		{
			return;
		}

		// Products with an Invalid lineage dismiss the lineage display. All others show it for
		// their lineage type.
		if (m_data.LineageType == LineageType.Invalid)
		{
			m_widget_lineage_display.dismiss(false);
		}
		else
		{
			m_widget_lineage_display.show(m_data.LineageType);
		}
	}

	public virtual void set_input_enabled(bool enabled)
	{
		if (m_button_purchase != null)
		{
			m_button_purchase.IsAvailable = enabled;
		}
	}

	/// <summary>
	/// Sets whether the next purchase is free and redraws, so the price label switches between the
	/// price and the free text.
	/// </summary>
	public void toggle_gift(bool is_free)
	{
		IsPurchaseFree = is_free;
		refresh();
	}

	#region Abstract
	public abstract UISource UISource { get; }

	/// <summary>
	/// Is this type of Widget appropriate to display this Product?
	/// </summary>
	/// <returns><c>true</c>, if this Widget can display the product, <c>false</c> otherwise.</returns>
	/// <param name="product">Product.</param>
	public abstract bool is_product_valid(ProductBase product);

	/// <summary>
	/// Handles purchasing when players click on this Widget's Buy button.
	/// </summary>
	public abstract void on_purchase_click();
	#endregion

	#region Virtual
	/// <summary>
	/// Uses the generic title and message by passing nulls to the full overload.
	/// </summary>
	protected virtual void confirm_purchase(CurrencyDelta price)
	{
		confirm_purchase(price, null, null, null);
	}

	protected void confirm_purchase(CurrencyDelta price, string title, string message_00, string message_01=null)
	{
		// Free purchases skip both the affordability check and the confirmation popup.
		if (IsPurchaseFree)
		{
			purchase();
			return;
		}

		// The order of checks matters. Affordability is tested first, then only premium spends of
		// 30 or more need confirmation. For example, 10 premium or 500 soft buys at once, while 30
		// premium opens PopupConfirmationPremium.
		if (!CurrencyManager.has_amount(price))
		{
			show_popup_not_enough_currency(price);
		}
		else if(!price.IsCurrencyPremium || price.Amount < 30)
		{
			purchase();
		}
		else
		{
			if (string.IsNullOrEmpty(title))
			{
				title = Localization.Get("TITLE_PURCHASE");
			}

			if (string.IsNullOrEmpty(message_00))
			{
				message_00 = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_GENERIC_00", m_data.DisplayName, StringHelper.build_string(price, 0, 2, true));
			}

			// The confirmation popup calls invoke_purchase, which subclasses can override, rather
			// than calling purchase directly.
			Action callback = invoke_purchase;
			PopupManager.show<PopupConfirmationPremium>(title, message_00, message_01, m_data, callback, UISource);
		}
	}

	/// <summary>
	/// Returns empty text by default. Subclasses override it to supply what on_probability_click
	/// shows.
	/// </summary>
	protected virtual string get_probability_info(bool hide_zero_weights=true)
	{
		return string.Empty;
	}

	protected virtual void invoke_purchase()
	{
		purchase();
	}

	protected virtual void on_prep_purchase()
	{

	}

	/// <summary>
	/// args are forwarded to the product's finalize_purchase. ZooHelper.get_enum takes the purchase
	/// type from them, with PurchaseType.Default as the fallback.
	/// </summary>
	protected virtual void purchase(params object[] args)
	{
		var ui_base = get_ui_base();
		// Without an owning UI the purchase is dropped with no message.
		if (ui_base == null)
		{
			return;
		}

		// The button is disabled only while it is active, and the timer re-enables it after
		// m_button_timeout seconds, which blocks repeated taps in the meantime.
		if (ZooHelper.is_active(m_button_purchase))
		{
			m_button_purchase.IsAvailable = false;
			TimeHelper.wait_to_call(this, on_wait_to_enable_input, ref m_wait_to_enable_input, m_button_timeout, false);
		}

		PurchaseType type = ZooHelper.get_enum<PurchaseType>(args, PurchaseType.Default);
		if (IsPurchaseFree)
		{
			type = PurchaseType.Free;
		}

		on_prep_purchase();

		//Each Product has specialized logic on how to complete its purchase
		m_data.finalize_purchase(ui_base, type, args);

		// The free flag is cleared after the product finalizes, so one toggle_gift covers exactly
		// one purchase.
		IsPurchaseFree = false;

		ui_base.on_purchase_complete(m_data);
	}

	protected virtual void set_price_text()
	{
		// Only ProductStandard products carry a price here. Any other product leaves the price
		// label and perk display untouched.
		var product_standard = (m_data as ProductStandard);
		if (product_standard == null)
		{
			return;
		}

		if (IsPurchaseFree)
		{
			UIHelper.set_loc(m_label_price, "LABEL_FREE");
		}
		else
		{
			UIHelper.set_value(m_label_price, StringHelper.to_string(product_standard.Price.Amount, 2, true));
		}

		NGUITools.SetActive(m_display_is_affected_by_perk, product_standard.IsAffectedByPerk);
	}
	#endregion

	#region Errors
	/// <summary>
	/// Invokes the Screen/Popup solution for when a player doesn't have enough of a given currency to complete a Product purchase.
	/// </summary>
	/// <param name="price">Price.</param>
	protected void show_popup_not_enough_currency(CurrencyDelta price)
	{
		if (price == null)
		{
			return;
		}

		// Players below the A/B level threshold get flyoff text instead of a store popup.
		if (PlayerManager.Level < ABVariables.PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT.Value)
		{
			show_unavailable_text(price);
			return;
		}

		var callback = new Action(invoke_purchase);

		// Perk is checked before premium and soft currency. A currency type matching none of the
		// three shows nothing.
		if (price.CurrencyType == CurrencyType.Perk)
		{
			PopupManager.show<PopupNotEnoughCurrencyPerk>(price, callback, UISource);
		}
		else if (price.IsCurrencyPremium)
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(price, callback, UISource);
		}
		else if (price.IsCurrencySoft)
		{
			PopupManager.show<PopupNotEnoughCurrencySoft>(price, callback, UISource);
		}
	}

	protected void show_unavailable_text(CurrencyDelta price)
	{
		string text = string.Empty;

		// Text priority is a null price first, then missing currency below the level threshold,
		// then the product's own unavailable text. Otherwise the text stays empty.
		if(price == null)
		{
			text = Localization.Get("ERROR_NULL_PRICE");
		}
		else if (PlayerManager.Level < ABVariables.PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT.Value && !CurrencyManager.has_amount(price))
		{
			text = Localization.Format("ERROR_NOT_ENOUGH_CURRENCY", StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[price.CurrencyType]);
		}
		else if (m_data != null)
		{
			text = m_data.get_unavailable_text();
		}

		if (m_button_purchase != null)
		{
			m_button_purchase.play_tweens_unavailable();
		}

		show_flyoff_text(text, m_button_purchase);
	}
	#endregion

	#region Callbacks
	void on_wait_to_enable_input()
	{
		m_wait_to_enable_input = null;
		m_button_purchase.IsAvailable = true;
	}
	#endregion
}

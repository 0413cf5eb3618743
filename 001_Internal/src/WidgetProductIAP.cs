/*
 * Presents an in-app purchase product in a shop widget: refresh() fills the premium amount, the
 * sale bonus, the VIP label and the coupon state, and set_price_text() fills the store price and
 * appraisal. A click must pass plugin, connection and currency-cap checks before the purchase is
 * registered with UIManager, started, and announced through the static purchase event. When the
 * IAP plugin is not initialized yet, Awake defers the price text to a one-shot listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetProductIAP : WidgetProductBase
{
	/// <summary>
	/// Optional; when set, its coupon type goes into the purchase metadata, and a populated coupon
	/// hides the purchase button.
	/// </summary>
	[SerializeField] protected WidgetProductCoupon	m_widget_coupon;
	[SerializeField] protected GameObject			m_display_vip;		// Displayed when VIPManager.CoefficientCurrencyPremium > 0
	[SerializeField] protected UILabel				m_label_amount_vip;
	[SerializeField] protected UILabel				m_label_appraisal;

	///////////////////////////////////////////////////////////////////////////
	// event delegates
	///////////////////////////////////////////////////////////////////////////
	public static event Action<WidgetProductIAP> on_widget_product_iap_purchase_event;

	///////////////////////////////////////////////////////////////////////////
	// properties
	///////////////////////////////////////////////////////////////////////////
	public ProductIAP		Product	{ get { return this.Data as ProductIAP; } }
	/// <summary>
	/// Premium currency products are looked up in UI_SOURCE, for example CurrencyPremium300_USD05
	/// gives WidgetProductCurrencyPremium300_USD05. Subscriptions map only Subscription_00, and any
	/// other subscription type or product class returns Invalid. On a missing key TryGetValue
	/// writes the enum's default value into source.
	/// </summary>
	public override UISource	UISource
	{
		get
		{
			UISource source = UISource.Invalid;
			if (Product is ProductCurrencyPremium)
				UI_SOURCE.TryGetValue((Product as ProductCurrencyPremium).ProductTypeIAP, out source);
			else if (Product is ProductSubscription)
			{
				switch ((Product as ProductSubscription).ProductTypeIAP)
				{
				case ProductTypeIAP.Subscription_00:
					return UISource.WidgetProductIAPCurrencyPremiumA;
				}
			}
			return source;
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// const
	///////////////////////////////////////////////////////////////////////////
	private static readonly Dictionary<ProductTypeIAP, UISource> UI_SOURCE =
		new Dictionary<ProductTypeIAP, UISource>(new EnumEqualityComparer<ProductTypeIAP>()) {
		{ ProductTypeIAP.CurrencyPremium50_USD01,			UISource.WidgetProductCurrencyPremium50_USD01		},
		{ ProductTypeIAP.CurrencyPremium300_USD05,			UISource.WidgetProductCurrencyPremium300_USD05		},
		{ ProductTypeIAP.CurrencyPremium720_USD10,			UISource.WidgetProductCurrencyPremium720_USD10		},
		{ ProductTypeIAP.CurrencyPremium1500_USD20,			UISource.WidgetProductCurrencyPremium1500_USD20		},
		{ ProductTypeIAP.CurrencyPremium4000_USD50,			UISource.WidgetProductCurrencyPremium4000_USD50		},
		{ ProductTypeIAP.CurrencyPremium10000_USD100,		UISource.WidgetProductCurrencyPremium10000_USD100	},
		{ ProductTypeIAP.Discount_00,						UISource.WidgetProductIAPDiscount_00				},
		{ ProductTypeIAP.Discount_01,						UISource.WidgetProductIAPDiscount_01				},
		{ ProductTypeIAP.Discount_02,						UISource.WidgetProductIAPDiscount_02				},
		{ ProductTypeIAP.Discount_03,						UISource.WidgetProductIAPDiscount_03				},
		{ ProductTypeIAP.Discount_04,						UISource.WidgetProductIAPDiscount_04				},
		{ ProductTypeIAP.Discount_05,						UISource.WidgetProductIAPDiscount_05				},
		{ ProductTypeIAP.Discount_06,						UISource.WidgetProductIAPDiscount_06				},
		{ ProductTypeIAP.Discount_07,						UISource.WidgetProductIAPDiscount_07				},
		{ ProductTypeIAP.StarterPack_00_Price_00,			UISource.WidgetProductIAPStarterPack_00_Price_00	},
		{ ProductTypeIAP.StarterPack_00_Price_01,			UISource.WidgetProductIAPStarterPack_00_Price_01	},
		{ ProductTypeIAP.StarterPack_00_Price_02,			UISource.WidgetProductIAPStarterPack_00_Price_02	},
		{ ProductTypeIAP.StarterPack_00_Price_03,			UISource.WidgetProductIAPStarterPack_00_Price_03	},
		{ ProductTypeIAP.StarterPack_01_Price_00,			UISource.WidgetProductIAPStarterPack_01_Price_00	},
		{ ProductTypeIAP.StarterPack_01_Price_01,			UISource.WidgetProductIAPStarterPack_01_Price_01	},
		{ ProductTypeIAP.StarterPack_01_Price_02,			UISource.WidgetProductIAPStarterPack_01_Price_02	},
		{ ProductTypeIAP.StarterPack_01_Price_03,			UISource.WidgetProductIAPStarterPack_01_Price_03	},
	};

	///////////////////////////////////////////////////////////////////////////
	// public methods
	///////////////////////////////////////////////////////////////////////////
	public override void	on_purchase_click()
	{
		// Without the plugin the click is ignored with no popup.
		if (!IAPHelper.PluginInitialized) return;
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource);
			return;
		}
		// IAP transactions have no restriction on max/storage and adding more would discard overflow
		if (CurrencyManager.get_amount(Product.CurrencyType) > (CurrencyManager.get_amount_max(Product.CurrencyType) - Product.get_amount(CurrencyType.Premium, true, true)))
		{
			// Example: holding 900 of a 1000 cap and buying 300 gives 900 > 700, so this message
			// shows; holding exactly 700 lets the purchase through and fills the cap exactly.
			string desc = Localization.Format("DESCRIPTION_CURRENCY_OVERFLOW", StringCache.DESCRIPTIONS_CURRENCY[CurrencyType.Premium]);
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), desc);
			return;
		}
		// No coupon widget counts as CouponType.Invalid, meaning no coupon.
		CouponType coupon_type = m_widget_coupon != null ? m_widget_coupon.CouponType : CouponType.Invalid;
		ProductMetaData metadata = new ProductMetaData(Product, coupon_type, UISource);
		// The metadata is registered with the parent UI before purchase() is called.
		UIManager.listen_for_purchase(metadata, m_parent_ui);
		purchase();
		// Raised after purchase() returns, with this widget as argument.
		if (on_widget_product_iap_purchase_event != null) on_widget_product_iap_purchase_event(this);
	}
	public override bool	is_product_valid(ProductBase product) { return product is ProductIAP; }
	public override void	refresh()
	{
		// A widget with no IAP product hides itself and skips base.refresh().
		if (Product == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		double currency_amount = 0.0d;

		// If this is a subscription product, amount is calculated for 30 days, since that is
		// how long the premium would last
		if (Product is ProductSubscription) currency_amount = CurrencyPremiumSubscription.AmountPerDay * 30.0d;
		else currency_amount = Product.get_amount(CurrencyType.Premium, true, true);

		// The Sale gift's premium is taken out of the main amount and shown on its own; e.g. 360
		// premium with a 60 sale gift shows 300 on m_label_amount and 60 in the sale labels. For a
		// subscription paying 10 per day, 300 is the starting amount.
		GiftWithPurchase gift_sale = Product.Gifts.find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Sale);
		double gift_sale_amount = gift_sale != null ? gift_sale.get_amount(CurrencyType.Premium, true) : 0.0d;
		currency_amount -= gift_sale_amount;
		if (m_label_amount != null)
		{
			// refresh widget label
			UIHelper.set_value(m_label_amount, CurrencyType.Premium, currency_amount);
			NGUITools.SetActive(m_label_amount, true);
			NGUITools.SetActive(m_label_amount_vip, false);
		}

		// display VIP bonus if there is a coefficient
		bool coefficient = VIPManager.CoefficientCurrencyPremium > 0.0d;
		NGUITools.SetActive(m_display_vip, coefficient);
		// The VIP label copies the text just written to m_label_amount and takes its place on
		// screen, so the plain label must be filled first.
		if (m_label_amount_vip != null && coefficient)
		{
			// refresh widget label
			UIHelper.set_value(m_label_amount_vip, m_label_amount.text);
			NGUITools.SetActive(m_label_amount, false);
			NGUITools.SetActive(m_label_amount_vip, true);
		}

		if (m_display_sale != null)
		{
			// only show sale display if total sale amount is greater than zero and refresh associated labels
			NGUITools.SetActive(m_display_sale, gift_sale_amount > 0.0d);
			// Every label under the sale display receives the same sale amount.
			UILabel[] labels = m_display_sale.GetComponentsInChildren<UILabel>();
			UIHelper.set_value(labels, gift_sale_amount);
		}

		if (m_widget_coupon != null)
		{
			m_widget_coupon.populate(Product as ProductCurrencyPremium);
			// The purchase button is only shown while the coupon type is Invalid.
			NGUITools.SetActive(m_button_purchase, m_widget_coupon.CouponType == CouponType.Invalid);
		}
		// Base refresh runs last, after this widget's labels are set.
		base.refresh();
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	set_price_text()
	{
		// Returns early so the init listener can fire before any product is assigned.
		if (Product == null) return;
		UIHelper.set_value(m_label_price, Product.DisplayPrice);
		UIHelper.set_value(m_label_appraisal, Product.Appraisal);
	}

	///////////////////////////////////////////////////////////////////////////
	// event listeners
	///////////////////////////////////////////////////////////////////////////
	private void	on_iap_initialized_listener()
	{
		// Unsubscribing first makes the listener fire only once per widget.
		IAPHelper.on_iap_initialized_event -= on_iap_initialized_listener;
		set_price_text();
	}

	///////////////////////////////////////////////////////////////////////////
	// Unity methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	Awake()
	{
		base.Awake();

		// IAP widgets need to wait for IAP to be initialized before display price text
		if (!IAPHelper.PluginInitialized)
		{
			// If the plugin is already initialized no listener is added here.
			IAPHelper.on_iap_initialized_event += on_iap_initialized_listener;
		}
	}
}

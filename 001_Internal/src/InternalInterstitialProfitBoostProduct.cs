/*
 * Offers a premium-currency product through PopupProfitBoostProduct, as an internal interstitial,
 * when the active lineage's profit boost is nearly out. can_show adds a network check to the same
 * boost-time and per-lineage cooldown gates. It then looks up a product for the current price tier
 * and passes only if one is found. show hands that product to the popup, so can_show has to run
 * first. A purchase through a WidgetProductIAP reports a PurchaseButton click, and dismissal
 * removes both listeners and dismisses the interstitial.
 */
using System;
using System.Collections.Generic;

public class InternalInterstitialProfitBoostProduct : InternalInterstitialPopupBase
{
	#region Private
	private const	double	INTERSTITIAL_COOLDOWN	= TimeHelper.SECONDS_IN_HOUR * 4;

	private const double INTERSTITIAL_TRIGGER = TimeHelper.SECONDS_IN_MINUTE * 30;
	/// <summary>
	/// Per-lineage save keys; a lineage missing here makes TimeCanShow throw KeyNotFoundException.
	/// </summary>
	private static readonly	Dictionary<LineageType, string>	SAVE_KEY_TIME_CAN_SHOW	= new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>())
	{
		{ LineageType.Invalid,	string.Empty												},
		{ LineageType.Earth,	"InternalInterstitialProfitBoostProduct::TimeCanShowEarth"	},
	};
	#endregion


	#region Properties
	public override string Identifier
	{
		get { return	"PopupProfitBoostProduct"; }
	}

	public static double	TimeCanShow
	{
		get { return	SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW[LineageManager.ActiveLineageType],	0.0);	}
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW[LineageManager.ActiveLineageType],	value);			}
	}

	public	static	double	SecondsUntilCanShow
	{
		get { return	Math.Max(0, (TimeCanShow - Main.CurrentTime));	}
	}
	#endregion


	#region Methods
	/// <summary>
	/// s_products is the vanilla premium set (with a discount coupon's product in it while one
	/// runs), taken again on each lookup.
	/// </summary>
	private	static	ProductCurrencyPremium[]	s_products	= null;
	private	static	ProductCurrencyPremium		s_product	= null;

	/// <summary>
	/// Fetched again on every call, so a change of price tier between checks picks a new product.
	/// </summary>
	private	static	void	assign_product()
	{
		PriceTier	price_tier	= ProductManager.get_price_tier();

		s_products	= ProductManager.get_products_iap_vanilla();
		s_product	= ProductCurrencyPremium.get_product(s_products, price_tier);
	}

	public override bool	can_show()
	{
		if (base.can_show() == false)
		{
			return	false;
		}

		if (NetworkStateManager.isConnected == false)
		{
			return	false;
		}


		if (ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType) > INTERSTITIAL_TRIGGER) // must have less than 30 minutes remaining
		{
			return	false;
		}

		if (SecondsUntilCanShow > 0) // cooldown
		{
			return	false;
		}


		// Runs only after the other checks pass, and the product it stores is the one show will
		// use.
		assign_product();

		return	(s_product != null);
	}

	public override void	show(string placement_alias, string placement_id)
	{
		WidgetProductIAP.on_widget_product_iap_purchase_event	+= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						+= on_popup_dismiss_listener;

		// s_product is the value left by the last can_show; without that call it may be null or
		// stale.
		PopupManager.show<PopupProfitBoostProduct>(s_product, UISource.InternalInterstitial);

		TimeCanShow	= Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupProfitBoostProduct) == false)
		{
			return;
		}

		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						-= on_popup_dismiss_listener;

		dismiss();
	}

	private void	on_widget_product_iap_purchase_listener(WidgetProductIAP widget)
	{
		// Only this listener is removed here; the dismiss listener removes both when the popup
		// closes.
		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;

		on_click("PurchaseButton");
	}
	#endregion
}

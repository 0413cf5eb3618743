/*
 * Offers a single premium-currency product through PopupRemoveAds as an internal interstitial,
 * with a global cooldown saved in SaveSystem. can_show passes only for connected players who have
 * bought no IAP product, are at LEVEL_REQUIREMENT or above and are off cooldown, and only when the
 * product lookup succeeds. show opens the popup with that cached product and starts the cooldown.
 * A WidgetProductIAP purchase reports a PurchaseButton click, and dismissal removes both
 * listeners.
 */
using System;

public class InternalInterstitialRemoveAds : InternalInterstitialPopupBase
{
	#region Private
	private const	string	SAVE_KEY_TIME_CAN_SHOW	= "InternalInterstitialRemoveAds::TimeCanShow";

	private const	double	SECONDS_INTERSTITIAL_COOLDOWN	= (TimeHelper.SECONDS_IN_HOUR * 4);

	private	const	int		LEVEL_REQUIREMENT	= 12;
	#endregion


	#region Properties
	/// <summary>
	/// Static, so it is shared by every instance; it is fetched lazily and then kept once non-null.
	/// </summary>
	private static	ProductCurrencyPremium	s_product	= null;

	public override string Identifier
	{
		get { return	"PopupRemoveAds"; }
	}

	public	static	double	TimeCanShow
	{
		get { return	SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW,	0);	}
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW,	value);		}
	}

	public	static	double	SecondsUntilCanShow
	{
		get { return	Math.Max(0.0, (TimeCanShow - Main.CurrentTime));	}
	}
	#endregion


	#region Methods
	private	static	void	assign_product()
	{
		// If the lookup returns null the field stays null, so the lookup is tried again on the
		// next can_show.
		if (s_product == null)
		{
			s_product	= ProductManager.get_product(ProductTypeIAP.CurrencyPremium50_USD01);
		}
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


		if (ProductManager.HasPurchasedProductIAP)
		{
			return	false;
		}

		if (PlayerManager.Level < LEVEL_REQUIREMENT)
		{
			return	false;
		}

		if (PlayerManager.Level < LEVEL_REQUIREMENT)
		{
			return	false;
		}

		if (SecondsUntilCanShow > 0) // cooldown
		{
			return	false;
		}

		// The product lookup runs only after every other gate has passed.
		assign_product();

		return	(s_product != null);
	}

	public override void	show(string placement_alias, string placement_id)
	{
		WidgetProductIAP.on_widget_product_iap_purchase_event	+= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						+= on_popup_dismiss_listener;

		PopupManager.show<PopupRemoveAds>(s_product, UISource.InternalInterstitial);

		TimeCanShow	= (Main.CurrentTime + SECONDS_INTERSTITIAL_COOLDOWN);

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private	void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupRemoveAds) == false)
		{
			return;
		}

		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						-= on_popup_dismiss_listener;

		dismiss();
	}

	private	void	on_widget_product_iap_purchase_listener(WidgetProductIAP widget)
	{
		// Removes only itself; the dismiss listener removes the rest.
		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;

		on_click("PurchaseButton");
	}
	#endregion
}

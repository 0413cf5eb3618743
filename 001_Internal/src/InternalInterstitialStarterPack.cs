/*
 * Offers the starter pack through PopupStarterPack as an internal interstitial, with a global
 * cooldown saved in SaveSystem. can_show requires the base gate, a network connection,
 * StarterPack.IsAvailable, player level 5 or higher and an expired cooldown. show passes
 * StarterPack.Product to the popup and starts the cooldown. A WidgetProductIAP purchase reports a
 * PurchaseButton click, and dismissing the popup removes both listeners and dismisses the
 * interstitial.
 */
using System;
using UnityEngine;

public class InternalInterstitialStarterPack : InternalInterstitialPopupBase
{
	#region Private
	private const	string	SAVE_KEY_TIME_CAN_SHOW	= "InternalInterstitialStarterPack::TimeCanShow";

	private	const	double	INTERSTITIAL_COOLDOWN	= (TimeHelper.SECONDS_IN_HOUR * 4);
	#endregion


	#region Properties
	public override string Identifier
	{
		get { return	"PopupStarterPack"; }
	}

	public	static	double	TimeCanShow
	{
		get { return	SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW,	0);	}
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW,	value);		}
	}

	public	static	double	SecondsUntilCanShow
	{
		// Clamped at zero; with no saved value, the getter's default of 0 gives no wait for any
		// non-negative CurrentTime.
		get { return	Math.Max(0.0, (TimeCanShow - Main.CurrentTime));	}
	}
	#endregion


	#region Methods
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


		if (StarterPack.IsAvailable == false)
		{
			return	false;
		}

		if (PlayerManager.Level < 5)
		{
			return	false;
		}

		if (SecondsUntilCanShow > 0) // cooldown
		{
			return	false;
		}

		return	true;
	}
	
	public override void	show(string placement_alias, string placement_id)
	{
		WidgetProductIAP.on_widget_product_iap_purchase_event	+= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						+= on_popup_dismiss_listener;

		PopupManager.show<PopupStarterPack>(StarterPack.Product, UISource.InternalInterstitial);

		TimeCanShow	= Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private	void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupStarterPack) == false)
		{
			return;
		}

		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;
		PopupBase.on_popup_dismiss_event						-= on_popup_dismiss_listener;

		dismiss();
	}

	private	void	on_widget_product_iap_purchase_listener(WidgetProductIAP widget)
	{
		// Only this subscription is removed here; the dismiss listener clears both.
		WidgetProductIAP.on_widget_product_iap_purchase_event	-= on_widget_product_iap_purchase_listener;

		on_click("PurchaseButton");
	}
	#endregion
}

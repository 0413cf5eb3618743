/// <summary>
/// Interstitial that opens the premium-currency sale popup. can_show adds three checks to the
/// shared checks: a network connection, an available sale, and a saved per-popup cooldown. show
/// subscribes to popup dismissal, opens the popup, moves the cooldown INTERSTITIAL_COOLDOWN seconds
/// ahead, then lets the base record the show time. Dismissing that popup unsubscribes the listener
/// and dismisses the interstitial.
/// </summary>
public class InternalInterstitialCurrencyPremiumSale : InternalInterstitialPopupBase
{
	private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialPremiumSale::TimeCanShow";

	private const double INTERSTITIAL_COOLDOWN  = 14400.0; // This is in seconds -> 4 hours.

	#region Properties

	public override string Identifier
	{
		get { return "PopupCurrencyPremiumSale"; }
	}

	public static double TimeCanShow
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); }
	}

	public static float SecondsUntilCanShow
	{
		// Negative once the cooldown has passed; no clamping here.
		get { return (float)(TimeCanShow - Main.CurrentTime); }
	}
	
	#endregion;
	
	#region Overrides

	public override bool can_show()
	{
		if(!base.can_show())
		{
			return false;
		}

		if(!NetworkStateManager.isConnected)
		{
			return false;
		}

		if(!CurrencyPremiumSale.IsAvailable)
		{
			return false;
		}

		if(Main.CurrentTime < TimeCanShow)
		{
			return false;
		}

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		// Listeners.
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

		PopupManager.show<PopupCurrencyPremiumSale>(UISource.InternalInterstitial);
		
		TimeCanShow = Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}

	#endregion;
	
	#region Listeners
	
	private void on_popup_dismiss_listener(PopupBase popup)
	{
		// Dismissals of other popups are ignored, and the listener stays subscribed until this
		// popup closes.
		if(!(popup is PopupCurrencyPremiumSale))
		{
			return;
		}

		// Listeners.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}
	
	#endregion;
}

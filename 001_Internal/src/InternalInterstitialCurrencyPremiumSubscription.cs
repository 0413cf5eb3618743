/// <summary>
/// Interstitial that opens the premium subscription offer popup. can_show adds four checks to the
/// shared checks: a network connection, an available subscription, no subscription time remaining,
/// and a saved cooldown. show subscribes to popup dismissal, opens the popup, moves the cooldown
/// INTERSTITIAL_COOLDOWN seconds ahead, then lets the base record the show time. Dismissing the
/// offer popup unsubscribes the listener and dismisses the interstitial.
/// </summary>
public class InternalInterstitialCurrencyPremiumSubscription : InternalInterstitialPopupBase
{
	private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialPremiumSubscription::TimeCanShow";

	private const double INTERSTITIAL_COOLDOWN  = 14400.0; // This is in seconds -> 4 hours.

	#region Properties

	public override string Identifier
	{
		get { return "PopupPremiumSubscriptionOffer"; }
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

		if(!CurrencyPremiumSubscription.IsAvailable)
		{
			return false;
		}

		// Any remaining subscription time blocks the offer, so it targets only players without
		// time left.
		if(CurrencyPremiumSubscription.SecondsRemaining > 0.0)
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

		PopupManager.show<PopupCurrencyPremiumSubscriptionOffer>(UISource.InternalInterstitial);
		
		TimeCanShow = Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}

	#endregion;
	
	#region Listeners
	
	private void on_popup_dismiss_listener(PopupBase popup)
	{
		if(!(popup is PopupCurrencyPremiumSubscriptionOffer))
		{
			return;
		}

		// Listeners.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}
	
	#endregion;
}

/*
 * Interstitial that shows PopupFacebookInfo to players not logged in through GCFacebookManager, at
 * most once per saved cooldown and only when connected. While the popup is open it listens for a
 * login attempt, which it reports to the base as a LoginButton click. On the popup's dismissal it
 * removes both listeners and dismisses itself.
 */
using System;

public class InternalInterstitialFacebookInfo : InternalInterstitialPopupBase
{
	private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialFacebookInfo::TimeCanShow";

	private const double INTERSTITIAL_COOLDOWN	= 14400.0; // This is in seconds -> 4 hours.

	#region Properties

	public override string Identifier
	{
		get { return "PopupFacebookInfo"; }
	}

	public static double TimeCanShow
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); }
	}

	public static double SecondsUntilCanShow
	{
		// Clamped at 0, so can_show only has to test for a positive value.
		get { return Math.Max(0.0, TimeCanShow - Main.CurrentTime); }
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

		if(GCFacebookManager.Instance.IsLoggedIn)
		{
			return false;
		}

		if(SecondsUntilCanShow > 0.0)
		{
			return false;
		}

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		// Listeners.
		GCFacebookManager.on_login_attempt_event	+= on_login_attempt_listener;
		PopupBase.on_popup_dismiss_event			+= on_popup_dismiss_listener;

		PopupManager.show<PopupFacebookInfo>(UISource.InternalInterstitial);
		
		TimeCanShow = Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}

	#endregion;
	
	#region Listeners
	
	/// <summary>
	/// Removes itself so a login attempt is reported only once per show.
	/// </summary>
	private void on_login_attempt_listener()
	{
		// Listeners.
		GCFacebookManager.on_login_attempt_event -= on_login_attempt_listener;

		on_click("LoginButton");
	}
	
	private void on_popup_dismiss_listener(PopupBase popup)
	{
		if(!(popup is PopupFacebookInfo))
		{
			return;
		}

		// Listeners.
		GCFacebookManager.on_login_attempt_event -= on_login_attempt_listener;
		PopupBase.on_popup_dismiss_event		 -= on_popup_dismiss_listener;

		dismiss();
	}
	
	#endregion;
}

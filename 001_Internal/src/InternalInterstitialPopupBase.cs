/*
 * Gate shared by the popup interstitials. One saved last-shown time, common to every subclass,
 * keeps at least 60 seconds between any two of them. Other checks block showing while the game is
 * paused, a screen is instantiating, a popup or tutorial is active, the map is not idle, a web
 * redirect is active, or the player is below level 7.
 */
using System;

public abstract class InternalInterstitialPopupBase : InternalInterstitial
{
	private const string SAVE_KEY_TIME_LAST_SHOWN = "InternalInterstitialPopupBase::TimeLastShown";
	
	#region Properties

	public static double TimeShown
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_LAST_SHOWN); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_LAST_SHOWN, value); }
	}

	public static double SecondsSinceShown
	{
		get { return Math.Max(0.0, Main.CurrentTime - TimeShown); }
	}
	
	#endregion;

	#region Overrides

	public override bool can_show()
	{
		if(Main.IsPaused || ScreenManager.IsInstantiating)
		{
			return false;
		}

		if(PopupManager.is_any_active() || TutorialManager.is_any_active() || !ScreenMap.IsMapIdle)
		{
			return false;
		}

		if(UIManager.IsWebRedirectActive)
		{
			return false;
		}

		if(PlayerManager.Level < 7)
		{
			return false;
		}

		// A saved time later than now is pulled back to now; otherwise SecondsSinceShown would
		// clamp to 0 and block showing until the clock caught up.
		if(TimeShown > Main.CurrentTime)
		{
			TimeShown = Main.CurrentTime;
		}

		if(SecondsSinceShown < 60.0)
		{
			return false;
		}

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		base.show(placement_alias, placement_id);
		
		// Recorded after the base show; every subclass calls base.show after opening its popup.
		TimeShown = Main.CurrentTime;
	}

	#endregion;
}

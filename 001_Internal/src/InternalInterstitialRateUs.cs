/*
 * Gates and shows the rate-us popup as an internal interstitial, keeping a global cooldown and a
 * lifetime view count in SaveSystem. can_show needs the base gate, a network connection, an
 * expired cooldown, at least SESSION_REQUIREMENT sessions and fewer than MAX_VIEWS views. show
 * subscribes four listeners, opens PopupRateUs, counts the view, records the placement alias and
 * starts the cooldown. Decline, feedback and rate each report their own button click, and
 * dismissal removes all four listeners.
 */
using System;

public class InternalInterstitialRateUs : InternalInterstitialPopupBase
{
	#region Private
	private const	string	SAVE_KEY_TIME_CAN_SHOW	= "InternalInterstitialRateUs::TimeCanShow";
	private const	string	SAVE_KEY_VIEW_COUNT		= "PopupRateUs::ViewCount{0}";

	private const	double	SECONDS_INTERSTITIAL_COOLDOWN	= (TimeHelper.SECONDS_IN_HOUR * 4);

	private	const	int		SESSION_REQUIREMENT	= 12;
	private	const	int		MAX_VIEWS			= 10;
	#endregion


	#region Properties
	/// <summary>
	/// Holds the alias passed to the most recent show, and stays null until the first show.
	/// </summary>
	public static	string	LastPlacementAlias { get; private set; }

	public override string Identifier
	{
		get { return	"PopupRateUs"; }
	}

	public	static	double	TimeCanShow
	{
		get { return	SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW,	0);	}
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW,	value);		}
	}

	public	static	int	ViewCount
	{
		get { return	SaveSystem.get_int(SAVE_KEY_VIEW_COUNT,	0);	}
		private set { SaveSystem.set_int(SAVE_KEY_VIEW_COUNT,	value);		}
	}

	public	static	double	SecondsUntilCanShow
	{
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

		if (SecondsUntilCanShow > 0) // cooldown
		{
			return	false;
		}

		if (Main.Session < SESSION_REQUIREMENT)
		{
			return	false;
		}


		// ViewCount is raised only by show and is set to MAX_VIEWS by the rate listener. So after
		// 10 shows, or after one rate tap, this check stays false.
		return (ViewCount < MAX_VIEWS);
	}

	public override void	show(string placement_alias, string placement_id)
	{
		PopupBase.on_popup_dismiss_event		+= on_popup_dismiss_listener;
		PopupRateUs.on_popup_rate_us_decline_event	+= on_poup_rate_us_decline_listener;
		PopupRateUs.on_popup_rate_us_feedback_event	+= on_popup_rate_us_feedback_listener;
		PopupRateUs.on_popup_rate_us_rate_event		+= on_popup_rate_us_rate_listener;

		PopupManager.show<PopupRateUs>(UISource.InternalInterstitial);

		// Counted when the popup opens, whatever the player then taps.
		++ViewCount;

		LastPlacementAlias	= placement_alias;

		TimeCanShow	= (Main.CurrentTime + SECONDS_INTERSTITIAL_COOLDOWN);

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private	void	on_poup_rate_us_decline_listener()
	{
		// Removes only itself; the other three subscriptions remain until the popup is dismissed.
		PopupRateUs.on_popup_rate_us_decline_event	-= on_poup_rate_us_decline_listener;

		on_click("DeclineButton");
	}
	private	void	on_popup_rate_us_feedback_listener()
	{
		PopupRateUs.on_popup_rate_us_feedback_event	-= on_popup_rate_us_feedback_listener;

		on_click("FeedbackButton");
	}
	private	void	on_popup_rate_us_rate_listener()
	{
		// Pins the count at the cap so can_show never passes again after rating.
		ViewCount	= MAX_VIEWS;

		PopupRateUs.on_popup_rate_us_rate_event	-= on_popup_rate_us_rate_listener;

		on_click("RateButton");
	}
	private	void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupRateUs) == false)
		{
			return;
		}

		PopupBase.on_popup_dismiss_event			-= on_popup_dismiss_listener;
		PopupRateUs.on_popup_rate_us_decline_event	-= on_poup_rate_us_decline_listener;
		PopupRateUs.on_popup_rate_us_feedback_event	-= on_popup_rate_us_feedback_listener;
		PopupRateUs.on_popup_rate_us_rate_event		-= on_popup_rate_us_rate_listener;

		dismiss();
	}
	#endregion
}

/*
 * Shows the reward vault popup as an internal interstitial at most once per
 * TimeHelper.SECONDS_IN_DAY, tracked by a global time saved in SaveSystem. can_show needs the base
 * gate, a network connection, player level 5 or higher and an expired cooldown. show subscribes a
 * dismiss listener and three click listeners. The iron_source, tapjoy and watch_video clicks are
 * all reported as the same OfferWallButton click.
 */
using System;
using UnityEngine;

public class InternalInterstitialRewardVault : InternalInterstitialPopupBase
{
	#region Private
	private const	string	SAVE_KEY_TIME_CAN_SHOW	= "InternalInterstitialRewardVault::TimeCanShow";
	#endregion


	#region Properties
	public override string Identifier
	{
		get { return	"PopupRewardVault"; }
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
		PopupBase.on_popup_dismiss_event	+= on_popup_dismiss_listener;
		UIBase.on_iron_source_clicked_event	+= on_iron_source_clicked_listener;
		UIBase.on_tapjoy_clicked_event		+= on_tapjoy_clicked_listener;
		UIBase.on_watch_video_clicked_event	+= on_watch_video_clicked_listener;

		PopupManager.show<PopupRewardVault>(UISource.InternalInterstitial);

		// The day-long cooldown starts when the popup opens, not when it closes.
		TimeCanShow	= Main.CurrentTime + TimeHelper.SECONDS_IN_DAY;

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private	void	on_iron_source_clicked_listener(UIBase ui)
	{
		// UIBase events fire for any UI, so only clicks from PopupRewardVault count; other senders
		// leave this listener subscribed.
		if (ui is PopupRewardVault)
		{
			UIBase.on_iron_source_clicked_event	-= on_iron_source_clicked_listener;

			on_click("OfferWallButton");
		}
	}
	private	void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupRewardVault) == false)
		{
			return;
		}

		// Removes all four subscriptions, including click listeners that never fired.
		PopupBase.on_popup_dismiss_event	-= on_popup_dismiss_listener;
		UIBase.on_iron_source_clicked_event	-= on_iron_source_clicked_listener;
		UIBase.on_tapjoy_clicked_event		-= on_tapjoy_clicked_listener;
		UIBase.on_watch_video_clicked_event	-= on_watch_video_clicked_listener;

		dismiss();
	}
	private	void	on_tapjoy_clicked_listener(UIBase ui)
	{
		if (ui is PopupRewardVault)
		{
			UIBase.on_tapjoy_clicked_event	-= on_tapjoy_clicked_listener;

			on_click("OfferWallButton");
		}
	}
	private	void	on_watch_video_clicked_listener(UIBase ui)
	{
		if (ui is PopupRewardVault)
		{
			UIBase.on_watch_video_clicked_event	-= on_watch_video_clicked_listener;

			on_click("OfferWallButton");
		}
	}
	#endregion
}

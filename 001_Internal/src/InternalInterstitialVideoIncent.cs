/*
 * Offers a video reward of 3 premium currency through PopupVideoIncent as an internal
 * interstitial. can_show needs the base gate, its own expired cooldown and LEVEL_REQUIREMENT. It
 * also needs a full SECONDS_INTERSTITIAL_COOLDOWN since the latest of the last purchase, offer
 * wall and video times, plus an available video. show records the placement alias, opens the popup
 * and starts the cooldown, and dismissal removes its one listener.
 */
using System;

public class InternalInterstitialVideoIncent : InternalInterstitialPopupBase
{
	#region Data
	public	const	string	SAVE_KEY_TIME_CAN_SHOW	= "InternalInterstitialVideoIncent::TimeCanShow";

	public	const	double	SECONDS_INTERSTITIAL_COOLDOWN = TimeHelper.SECONDS_IN_DAY;

	public	const	int		LEVEL_REQUIREMENT = 5;
	#endregion


	#region Properties
	public	static	string	LastPlacementAlias { get; private set; }

	public override string Identifier
	{
		get { return	"PopupVideoIncent"; }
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

		if (SecondsUntilCanShow > 0) // cooldown
		{
			return	false;
		}


		if (PlayerManager.Level < LEVEL_REQUIREMENT)
		{
			return	false;
		}


		// Measures from the latest of the three times. With CurrentTime 100000 and times 50000,
		// 20000 and 90000, the latest is 90000, so only 10000 seconds have passed. The popup is
		// then blocked unless the cooldown is 10000 or less.
		if ((Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo))) < SECONDS_INTERSTITIAL_COOLDOWN)
		{
			return	false;
		}


		return (IncentivizeManager.IsVideoAvailable);
	}
	
	public override void	show(string placement_alias, string placement_id)
	{
		PopupBase.on_popup_dismiss_event	+= on_popup_dismiss_listener;

		CurrencyDelta	currency_delta	= new CurrencyDelta(CurrencyType.Premium, 3, CurrencySource.VideoIncent);

		PopupManager.show<PopupVideoIncent>(currency_delta, UISource.InternalInterstitial);

		LastPlacementAlias	= placement_alias;

		TimeCanShow	= Main.CurrentTime + SECONDS_INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private	void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupVideoIncent) == false)
		{
			return;
		}

		PopupBase.on_popup_dismiss_event					-= on_popup_dismiss_listener;

		dismiss();
	}
	#endregion
}

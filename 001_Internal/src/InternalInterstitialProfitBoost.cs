/*
 * Decides whether to show the profit-boost popup as an internal interstitial, and shows it,
 * keeping a per-lineage cooldown in SaveSystem. can_show passes only when the base gate passes,
 * the active lineage's boost has at most INTERSTITIAL_TRIGGER seconds left and the saved show time
 * has passed. show subscribes two static listeners, opens PopupProfitBoost and starts the
 * cooldown. Activating a boost reports a PurchaseButton click, and dismissing the popup removes
 * both listeners and dismisses the interstitial.
 */
using System;
using System.Collections.Generic;

public class InternalInterstitialProfitBoost : InternalInterstitialPopupBase
{
	#region Private
	private const	double	INTERSTITIAL_COOLDOWN	= TimeHelper.SECONDS_IN_HOUR * 4;

	private const double INTERSTITIAL_TRIGGER = TimeHelper.SECONDS_IN_MINUTE * 30;
	/// <summary>
	/// Maps each lineage to its save key. TimeCanShow indexes this map with the active lineage, so
	/// a lineage with no entry makes the property throw KeyNotFoundException.
	/// </summary>
	private static readonly	Dictionary<LineageType, string>	SAVE_KEY_TIME_CAN_SHOW	= new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>())
	{
		{ LineageType.Invalid,	string.Empty												},
		{ LineageType.Earth,	"InternalInterstitialProfitBoost::TimeCanShowEarth"	},
	};
	#endregion


	#region Properties
	public override string Identifier
	{
		get { return	"PopupProfitBoost"; }
	}

	public static double	TimeCanShow
	{
		get { return	SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW[LineageManager.ActiveLineageType],	0.0);	}
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW[LineageManager.ActiveLineageType],	value);			}
	}

	public	static	double	SecondsUntilCanShow
	{
		// Clamped at zero so an expired cooldown reads as 0. For example, TimeCanShow 5000 at
		// CurrentTime 4000 gives 1000, and at CurrentTime 6000 gives 0.
		get { return	Math.Max(0, (TimeCanShow - Main.CurrentTime));	}
	}
	#endregion


	#region Methods
	public override bool	can_show()
	{
		if (base.can_show() == false)
		{
			return	false;
		}


		// The test is strict, so exactly INTERSTITIAL_TRIGGER seconds left still passes.
		if (ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType) > INTERSTITIAL_TRIGGER) // must have less than 30 minutes remaining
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
		ProfitBoostManager.on_profit_boost_activated_event	+= on_profit_boost_activated_listener;
		PopupBase.on_popup_dismiss_event					+= on_popup_dismiss_listener;

		PopupManager.show<PopupProfitBoost>(UISource.InternalInterstitial);

		// The cooldown starts when the popup opens, not when it closes.
		TimeCanShow	= Main.CurrentTime + INTERSTITIAL_COOLDOWN;

		base.show(placement_alias, placement_id);
	}
	#endregion


	#region Callbacks
	private void	on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		// Removes only itself; the dismiss listener stays subscribed until the popup closes, and
		// then removes this one too.
		ProfitBoostManager.on_profit_boost_activated_event	-= on_profit_boost_activated_listener;

		on_click("PurchaseButton");
	}
	private void	on_popup_dismiss_listener(PopupBase popup)
	{
		if ((popup is PopupProfitBoost) == false)
		{
			return;
		}

		ProfitBoostManager.on_profit_boost_activated_event	-= on_profit_boost_activated_listener;
		PopupBase.on_popup_dismiss_event					-= on_popup_dismiss_listener;

		dismiss();
	}
	#endregion
}

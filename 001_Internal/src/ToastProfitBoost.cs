/*
 * Summarises the profit boost of the active lineage: its timer, multiplier, active or inactive
 * state, expiring warning, and a tier visual with star widgets. The toast is relevant once the
 * Earth lineage has a habitat unlocked at index 1 or above. Each profit-boost event reruns
 * refresh, which rebuilds every display through refresh_displays and then restarts the timer
 * labels. Clicking opens the profit boost popup.
 */
using UnityEngine;

public class ToastProfitBoost : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastProfitBoost::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	/// <summary>
	/// Each display field is an array, and all of its elements are toggled together.
	/// </summary>
	[SerializeField] private WidgetStarRarity[] m_widget_star_rarity;
	[SerializeField] private GameObject[] m_display_active;
	[SerializeField] private GameObject[] m_display_inactive;
	[SerializeField] private GameObject[] m_display_warning;
	[SerializeField] private GameObject[] m_display_none;
	[SerializeField] private GameObject[] m_display_bronze;
	[SerializeField] private GameObject[] m_display_silver;
	[SerializeField] private GameObject[] m_display_gold;
	[SerializeField] private GameObject[] m_display_platinum;
	[SerializeField] private UILabel[] m_label_multiplier;
	[SerializeField] private UILabel[] m_label_timer;

	/// <summary>
	/// Remaining boost seconds saved by the last refresh_displays; they decide between the active
	/// and inactive displays.
	/// </summary>
	private double m_seconds_timer;

	public override void on_click()
	{
		base.on_click();

		// Show screen
		PopupManager.show<PopupProfitBoost>(UISource.ToastProfitBoost);
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Return state
		return HabitatManager.get_max_habitat_unlocked_index(LineageType.Earth) >= 1;
	}

	#region Listeners

	protected override void add_listeners()
	{
		base.add_listeners();

		Main.on_main_unpause_event                   += on_main_unpause_listener;
		ProfitBoostManager.on_profit_boost_activated_event       += on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_expired_event         += on_profit_boost_expired_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event        += on_profit_boost_upgraded_listener;
		ProfitBoostManager.on_profit_boost_bonus_available_event += on_profit_boost_bonus_activated_listener;
		ProfitBoostManager.on_profit_boost_bonus_expired_event   += on_profit_boost_bonus_expired_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		Main.on_main_unpause_event                   -= on_main_unpause_listener;
		ProfitBoostManager.on_profit_boost_activated_event       -= on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_expired_event         -= on_profit_boost_expired_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event        -= on_profit_boost_upgraded_listener;
		ProfitBoostManager.on_profit_boost_bonus_available_event -= on_profit_boost_bonus_activated_listener;
		ProfitBoostManager.on_profit_boost_bonus_expired_event   -= on_profit_boost_bonus_expired_listener;
	}

	/// <summary>
	/// Timer labels read the active lineage's remaining boost time; the label argument is ignored.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		return ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType);
	}

	#endregion

	#region Refresh

	public override void refresh()
	{
		base.refresh();

		// Displays
		refresh_displays();

		// Timer
		start_timer(m_label_timer);
	}

	private void refresh_displays()
	{
		// Check bonus state
		var state  = ProfitBoostManager.get_bonus_state(LineageManager.ActiveLineageType);
		// Both Active and Available count as having a bonus for choosing the tier visual.
		var booted = (state == ProfitBoostBonus.State.Active) ||
		             (state == ProfitBoostBonus.State.Available);

		// Booster
		var warn = ProfitBoostManager.is_expiring(LineageManager.ActiveLineageType);
		// Read once per refresh so the active, inactive and timer displays all use the same value.
		m_seconds_timer = ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType);

		NGUITools.SetActive(m_display_warning, warn);
		// Exactly one of active and inactive is shown; for example, 0 seconds shows inactive.
		NGUITools.SetActive(m_display_active, m_seconds_timer > 0);
		NGUITools.SetActive(m_display_inactive, m_seconds_timer <= 0);

		// Displays
		NGUITools.SetActive(m_display_none, false);
		// Every tier display is cleared first, so at most one tier stays on after the switch.
		NGUITools.SetActive(m_display_bronze, false);
		NGUITools.SetActive(m_display_silver, false);
		NGUITools.SetActive(m_display_gold, false);
		NGUITools.SetActive(m_display_platinum, false);

		// The tier comes from the bonus only when it is Active or Available and a bonus object
		// exists; otherwise it is None. For example, Available with a Gold bonus gives Gold.
		var type = booted && ProfitBoostManager.ProfitBoostBonus != null ? ProfitBoostManager.ProfitBoostBonus.TierType : TierType.None;

		switch (type)
		{
			case TierType.None:
				NGUITools.SetActive(m_display_none, true);
				break;
			case TierType.Bronze:
				// booted is always true in these cases, because any tier other than None comes
				// only from the booted branch.
				NGUITools.SetActive(m_display_bronze, booted);
				break;
			case TierType.Silver:
				NGUITools.SetActive(m_display_silver, booted);
				break;
			case TierType.Gold:
				NGUITools.SetActive(m_display_gold, booted);
				break;
			case TierType.Platinum:
				NGUITools.SetActive(m_display_platinum, booted);
				break;
		}

		// Timer
		UIHelper.set_timer(m_label_timer, m_seconds_timer);

		// Multiplier
		UIHelper.set_loc(m_label_multiplier, "LABEL_PROFIT_MULTIPLIER", ProfitBoostManager.get_multiplier(LineageManager.ActiveLineageType, true).to_string(2, true));

		// Stars
		for (var i = 0; i < m_widget_star_rarity.Length; i++)
		{
			// Every star widget gets the same tier, including None.
			m_widget_star_rarity[i].populate(type);
		}
	}

	#endregion




	#region Listeners

	/// <summary>
	/// Every profit-boost listener ignores its arguments, including the lineage type, and reruns
	/// the full refresh for the active lineage.
	/// </summary>
	private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		refresh();
	}

	private void on_profit_boost_expired_listener(LineageType lineage_type)
	{
		refresh();
	}

	private void on_profit_boost_upgraded_listener(LineageType lineage_type)
	{
		refresh();
	}

	private void on_profit_boost_bonus_activated_listener()
	{
		refresh();
	}

	private void on_profit_boost_bonus_expired_listener()
	{
		refresh();
	}

	#endregion
}

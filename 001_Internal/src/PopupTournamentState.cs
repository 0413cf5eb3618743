/*
 * Shows the tournament popup with one display for each feature state, the top-percentile reward
 * and countdown labels. show_if_pending consumes a static pending flag. It first clears that flag
 * when the tournament is unavailable, or when it is concluding and the reward is already claimed.
 * On show, save keys are built from the active lineage, and in the Active state a promotion banner
 * compares the current league with the tier and sub-tier stored under those keys. On dismiss in
 * the Active state, the current league is written back as the new baseline. Any tournament state
 * change dismisses the popup.
 */
using UnityEngine;

public class PopupTournamentState : PopupBase
{
	private const string SAVE_KEY_SUB_TIER = "PopupTournamentState::SubTier{0}";
	private const string SAVE_KEY_TIER_TYPE = "PopupTournamentState::TierType{0}";
	/// <summary>
	/// Built in on_show_start from the active lineage, so each lineage keeps its own stored league;
	/// PreviousTierType and PreviousSubTier read this key and must not be used before the popup has
	/// started showing.
	/// </summary>
	private string s_save_key_current_sub_tier;
	private string s_save_key_current_tier_type;
	[SerializeField]
	private WidgetTournamentReward m_widget_reward;
	[SerializeField]
	private GameObject m_display_active;
	[SerializeField]
	private GameObject m_display_concluding;
	[SerializeField]
	private GameObject m_display_preview;
	[SerializeField]
	private GameObject m_display_promotion;
	[SerializeField]
	private GameObject m_display_scoring;
	[SerializeField]
	private UILabel[] m_label_leauge;
	[SerializeField]
	private UILabel[] m_label_timer;

	public static bool IsPending
	{
		get;
		set;
	}

	private TierType PreviousTierType
	{
		get
		{
			// Falls back to Bronze when nothing is stored yet for this lineage.
			return SaveSystem.get_enum(s_save_key_current_tier_type, TierType.Bronze);
		}
		set
		{
			SaveSystem.set_enum(s_save_key_current_tier_type, value);
		}
	}

	private SubTier PreviousSubTier
	{
		get
		{
			// Falls back to _00 when nothing is stored yet for this lineage.
			return SaveSystem.get_enum(s_save_key_current_sub_tier, SubTier._00);
		}
		set
		{
			SaveSystem.set_enum(s_save_key_current_sub_tier, value);
		}
	}

	public static bool show_if_pending(UISource source)
	{
		if (!TournamentManager.IsAvailable)
		{
			IsPending = false;
		}
		if (TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.IsRewardClaimed)
		{
			IsPending = false;
		}
		// A flag cleared by either check above stays cleared, so the popup will not appear until
		// the flag is set again.
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupTournamentState>(new object[]
		{
			source
		});
		// Cleared after queuing, so one pending request produces one popup.
		IsPending = false;
		return true;
	}

	public void on_animals_click()
	{
		dismiss(UISource.PopupTournamentStateButtonAnimals);
		PopupManager.show<PopupAnimalTournament>(new object[]
		{
			UISource.PopupTournamentStateButtonAnimals
		});
	}

	public void on_claim_click()
	{
		dismiss(UISource.PopupTournamentStateButtonClaim);
		ScreenManager.show<ScreenTournamentLeaderboard>(new object[]
		{
			UISource.PopupTournamentStateButtonClaim
		});
	}

	public void on_rewards_click()
	{
		dismiss(UISource.PopupTournamentStateButtonRewards);
		ScreenManager.show<ScreenTournamentRewards>(new object[]
		{
			UISource.PopupTournamentStateButtonRewards
		});
	}

	public override void refresh()
	{
		base.refresh();
		start_timer(m_label_timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		string a = EnumCache.LINEAGE_TYPE[TournamentManager.ActiveLineage];
		s_save_key_current_sub_tier = string.Format(SAVE_KEY_SUB_TIER, a);
		s_save_key_current_tier_type = string.Format(SAVE_KEY_TIER_TYPE, a);
		FeatureState featureState = TournamentManager.FeatureState;
		NGUITools.SetActive(m_display_active, featureState == FeatureState.Active);
		NGUITools.SetActive(m_display_preview, featureState == FeatureState.Preview);
		NGUITools.SetActive(m_display_scoring, featureState == FeatureState.Scoring);
		NGUITools.SetActive(m_display_concluding, featureState == FeatureState.Concluding);
		// m_display_promotion is only touched in the Active state; in other states it keeps
		// whatever visibility it already had.
		if (featureState == FeatureState.Active)
		{
			TournamentLeauge currentLeague = TournamentManager.CurrentLeague;
			// Enum order decides promotion: a higher tier always counts, and with an equal tier
			// only a higher sub-tier does. A lower tier with a higher sub-tier fails both parts
			// and shows no banner.
			bool active = currentLeague.TierType > PreviousTierType || (currentLeague.TierType >= PreviousTierType && currentLeague.SubTier > PreviousSubTier);
			NGUITools.SetActive(m_display_promotion, active);
		}
		UIHelper.set_value(m_label_leauge, TournamentManager.CurrentLeague);
		// The reward preview is always the TopOne percentile reward, whatever the player's
		// standing.
		m_widget_reward.populate(TournamentManager.get_reward(Percentile.TopOne));
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// The baseline is only saved in the Active state, so seeing the popup in other states
		// leaves the stored league unchanged for the next promotion check.
		if (TournamentManager.FeatureState == FeatureState.Active)
		{
			TournamentLeauge currentLeague = TournamentManager.CurrentLeague;
			PreviousTierType = currentLeague.TierType;
			PreviousSubTier = currentLeague.SubTier;
		}
	}

	protected override double get_timer_seconds(UILabel label)
	{
		// Every timer label receives the same tournament countdown.
		return TournamentManager.SecondsRemaining;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
	}

	private void on_tournament_state_changed_listener()
	{
		// The displays reflect the state at show time, so a state change closes the popup instead
		// of updating it.
		dismiss(UISource.PopupTournamentStateTournamentStateChanged);
	}
}

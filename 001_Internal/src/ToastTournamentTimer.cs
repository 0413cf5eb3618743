/*
 * Tournament status toast that mirrors the tournament's feature state, enrollment and lineage in
 * its displays and routes a click to the matching popup or screen. refresh rebuilds the displays
 * and dismisses the toast as soon as is_relevant fails. It runs on unpause and on every tournament
 * state change, and a state change also restarts the pulse tween. A click is resolved in order:
 * waiting for the server, no connection, invalid tournament, concluding, wrong active lineage,
 * then scoring, enrolled or not enrolled. The wrong-lineage case asks for confirmation before
 * switching the map and the active lineage.
 */
using System;
using UnityEngine;

public class ToastTournamentTimer : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastTournamentTimer::TimeDismissed";

    [SerializeField]
    private GameObject m_display_active;
    [SerializeField]
    private GameObject m_display_available;
    [SerializeField]
    private GameObject m_display_enrolled;
    [SerializeField]
    private GameObject m_display_concluding;
    [SerializeField]
    private GameObject m_display_default;
    [SerializeField]
    private GameObject m_display_preview;
    [SerializeField]
    private GameObject m_display_scoring;
    [SerializeField]
    private GameObject m_display_waiting_for_server;
    [SerializeField]
    private GameObject m_display_wrong_lineage;
    [SerializeField]
    private TweenScale m_tween_pulse;
    [SerializeField]
    private UILabel m_label_concluding;
    [SerializeField]
    private UILabel[] m_label_timer;

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();

        // do not respond to clicks while waiting for confirmation of tournament state
        if (TournamentManager.IsWaitingForServer) {
            return;
        }

        // internet state may have changed since toast refresh
        if (!NetworkStateManager.isConnected) {
            PopupManager.show<PopupNoInternet>(UISource.ToastTournamentTimer);
            return;
        }

        LineageType tournament_type = TournamentManager.find_available_lineage();
        // Nothing happens when there is no available tournament lineage or the feature state is
        // unknown.
        if (tournament_type == LineageType.Invalid || TournamentManager.FeatureState == FeatureState.Invalid) {
            return;
        }

        // if feature closed, show expiration state
        if (TournamentManager.FeatureState == FeatureState.Concluding) {
            PopupManager.show<PopupTournamentState>(UISource.ToastTournamentTimer);
            return;
        }
        // if the wrong lineage is active attempt to switch the active lineage
        if (tournament_type != LineageManager.ActiveLineageType) {
            show_confirmation(tournament_type);
            return;
        }

        // otherwise continue based on the current tournament state
        if (TournamentManager.FeatureState == FeatureState.Scoring) {
            PopupManager.show<PopupTournamentState>(UISource.ToastTournamentTimer);
        } else if (TournamentManager.IsEnrolled) {
            ScreenManager.show<ScreenTournamentLeaderboard>(UISource.ToastTournamentTimer);
        } else {
            ScreenManager.show<ScreenTournamentLauncher>(UISource.ToastTournamentTimer);
        }
        // The pulse stops only after one of the three final branches has run; every early return
        // leaves it running.
        m_tween_pulse.enabled = false;
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        if (!NetworkStateManager.isConnected) {
            return false;
        }
        if (!TournamentManager.IsAvailable) {
            return false;
        }
        // Preview and Active always show. Scoring and Concluding show only to enrolled players who
        // still have a reward to claim or have the tournament's lineage active. Invalid shows only
        // while the server confirmation is pending.
        switch (TournamentManager.FeatureState) {
        case FeatureState.Preview:      return true;
        case FeatureState.Active:       return true;
        case FeatureState.Scoring:
        case FeatureState.Concluding:   return TournamentManager.IsEnrolled && (!TournamentManager.IsRewardClaimed || LineageManager.ActiveLineageType == TournamentManager.ActiveLineage);
        case FeatureState.Invalid:      return TournamentManager.IsWaitingForServer;
        default:                        return false;
        }
    }

    protected override void add_listeners() {
        base.add_listeners();
        Main.on_main_unpause_event += on_main_unpause_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        Main.on_main_unpause_event -= on_main_unpause_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
    }

    public override void refresh() {
        base.refresh();

        // if the informed state is not valid dismiss the toast
        if (!is_relevant()) {
            dismiss(false);
            return;
        }

        FeatureState state = TournamentManager.FeatureState;
        LineageType tournament_type = TournamentManager.find_available_lineage();

        // Wrong lineage takes priority: the waiting display appears only without it, and the
        // default display appears only when neither is active. The later lines read activeSelf,
        // which SetActive updates at once, so these three lines must stay in this order.
        NGUITools.SetActive(m_display_wrong_lineage, tournament_type != LineageManager.ActiveLineageType);
        NGUITools.SetActive(m_display_waiting_for_server,!m_display_wrong_lineage.activeSelf && TournamentManager.IsWaitingForServer);
        NGUITools.SetActive(m_display_default, !m_display_wrong_lineage.activeSelf && !m_display_waiting_for_server.activeSelf);
        NGUITools.SetActive(m_display_preview, state == FeatureState.Preview);
        NGUITools.SetActive(m_display_active, state == FeatureState.Active);
        // The available and enrolled displays always take opposite states, independent of the
        // feature state displays around them.
        NGUITools.SetActive(m_display_available, !TournamentManager.IsEnrolled);
        NGUITools.SetActive(m_display_enrolled, TournamentManager.IsEnrolled);
        NGUITools.SetActive(m_display_scoring, state == FeatureState.Scoring);
        NGUITools.SetActive(m_display_concluding, state == FeatureState.Concluding);
        // Once prizes are claimed, the label switches to results, and a concluding tournament also
        // stops pulsing.
        UIHelper.set_loc(m_label_concluding, TournamentManager.IsRewardClaimed ? "LABEL_TOURNAMENT_RESULTS" : "LABEL_CLAIM_PRIZES");
        if (TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.IsRewardClaimed) {
            m_tween_pulse.enabled = false;
        }
        // The refresh request is repeated on every refresh for as long as the server confirmation
        // is pending.
        if (TournamentManager.IsWaitingForServer) {
            wait_to_refresh(5f);
        }
        start_timer(m_label_timer);
    }

    /// <summary>
    /// The label argument is ignored; every timer label gets the tournament's remaining seconds.
    /// </summary>
    protected override double get_timer_seconds(UILabel label) {
        return TournamentManager.SecondsRemaining;
    }

    /// <summary>
    /// This runs when the player confirms the popup, so the lineage is looked up again. If it
    /// became invalid, is already active, or no map screen exists, nothing changes. Otherwise the
    /// map switches before LineageManager records the new active lineage.
    /// </summary>
    private void on_switch_lineage_confirm() {
        LineageType lineage_type = TournamentManager.find_available_lineage();
        if (lineage_type == LineageType.Invalid || lineage_type == LineageManager.ActiveLineageType)    return;
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null)     return;
        screen_map.switch_lineage(lineage_type);
        LineageManager.set_active_lineage(lineage_type);
    }

    private void show_confirmation(LineageType lineage_type) {
        // The lineage display name fills both the popup title and the message, and confirming runs
        // on_switch_lineage_confirm.
        System.Action on_confirm = on_switch_lineage_confirm;
        string  lineage_name = StringCache.DISPLAY_NAMES_LINEAGE_TYPE[lineage_type];
        string  message = Localization.Format("DESCRIPTION_TOURNAMENT_WRONG_LINEAGE", lineage_name),
                title = Localization.Format("TITLE_TOURNAMENT_LAUNCHER", lineage_name);
        PopupManager.show<PopupConfirmation>(title, message, on_confirm, UISource.ToastTournamentTimer);
    }

    protected override void on_main_unpause_listener() {
        base.on_main_unpause_listener();
        refresh();
    }

    /// <summary>
    /// A state change re-enables the pulse before refreshing. It then keeps pulsing until a routed
    /// click or a claimed concluding state turns it off.
    /// </summary>
    private void on_tournament_state_changed_listener() {
        m_tween_pulse.enabled = true;
        refresh();
    }
}

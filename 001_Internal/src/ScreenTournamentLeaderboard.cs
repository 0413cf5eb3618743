/*
 * Drives the tournament leaderboard screen, which has a friends tab and a global tab.
 * on_show_start clears every contestant widget, picks the starting tab, asks TournamentManager for
 * the current percentile and the leaderboard, and starts a connecting watchdog. The percentile
 * reply runs refresh again. The leaderboard reply stores the data and redraws whichever tab is
 * visible. The friends tab goes through the ScreenScrollable base (build_data and rebuild) with a
 * sorted array, while the global tab fills a fixed grid of widgets slot by slot.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenTournamentLeaderboard : ScreenScrollable
{
    /// <summary>
    /// Limit for the connecting watchdog. It is counted in steps of 0.1 per UI refresh wait, not in
    /// real seconds.
    /// </summary>
    private const float TIME_OUT = 20f;

    [SerializeField] private UIButton m_button_friends;
    [SerializeField] private UIButton m_button_global;
    [SerializeField] private UIGrid   m_grid_global;

    [SerializeField] private GameObject m_display_active;
    [SerializeField] private GameObject m_display_connecting;
    [SerializeField] private GameObject m_display_concluding;
    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_facebook;
    [SerializeField] private GameObject m_display_friends;
    [SerializeField] private GameObject m_display_global;
    [SerializeField] private GameObject m_display_is_reward_claimed;
    [SerializeField] private GameObject m_display_no_data;
    [SerializeField] private GameObject[] m_display_percentile_top_one;

    [SerializeField] private UILabel m_label_concluding;
    [SerializeField] private UILabel m_label_congrats;
    [SerializeField] private UILabel m_label_reward;
    [SerializeField] private UILabel m_label_timer;

    [SerializeField] private WidgetScrollableTournamentContestant m_widget_contestant_percentile_above;
    [SerializeField] private WidgetScrollableTournamentContestant m_widget_contestant_percentile_below;
    [SerializeField] private WidgetTournamentReward m_widget_reward_next;
    [SerializeField] private WidgetTournamentReward[] m_widget_reward_current;

    /// <summary>
    /// Grid children in sorted order, so slot i shows entry i of the global list.
    /// </summary>
    private WidgetScrollableTournamentContestant[] m_widgets_contestant_global;
    /// <summary>
    /// Same array that build_data hands to the scroll list; populate_friends sorts it in place.
    /// </summary>
    private TournamentContestant[] m_contestants_friends;
    private TournamentLeaderboard m_leaderboard;
    private Coroutine m_coroutine_connecting;
    /// <summary>
    /// Counts up only while the server is still awaited and is reset whenever a reply has come in.
    /// </summary>
    private float m_time_out_counter;

    public void on_animals_click() { PopupManager.show<PopupAnimalTournament>(UISource.ScreenTournamentLeaderboardButtonAnimals); }
    /// <summary>
    /// An already visible tab is ignored; without a Facebook login the click opens the connect flow
    /// instead of the friends list.
    /// </summary>
    public void on_friends_click() { if (m_display_friends.activeSelf) return; if (!GCFacebookManager.Instance.IsLoggedIn) on_facebook_connect_click(); else populate_friends(); }
    public void on_global_click() { if (m_display_global.activeSelf) return; populate_global(); }
    public void on_rewards_click() { ScreenManager.show<ScreenTournamentRewards>(UISource.ScreenTournamentLeaderboardButtonRewards); }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // The base has stopped the coroutines, so the stale handle is dropped and start_coroutine
        // can start a new watchdog.
        m_coroutine_connecting = null;
    }

    public override void refresh()
    {
        base.refresh();
        var state = TournamentManager.FeatureState;
        var percentile = TournamentManager.CurrentPercentile;

        NGUITools.SetActive(m_display_active, state == FeatureState.Active);
        NGUITools.SetActive(m_display_concluding, state == FeatureState.Concluding);
        NGUITools.SetActive(m_display_default, GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_facebook, !GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_is_reward_claimed, TournamentManager.IsRewardClaimed);
        // The top percentile has nothing above it, so its top-one decorations show and the
        // next-reward widget is hidden.
        NGUITools.SetActive(m_display_percentile_top_one, percentile == Percentile.TopOne);
        NGUITools.SetActive(m_widget_reward_next, percentile != Percentile.TopOne);
        NGUITools.SetActive(m_label_concluding, state == FeatureState.Concluding);
        NGUITools.SetActive(m_label_timer, state == FeatureState.Active);

        for (int i = 0; i < m_widget_reward_current.Length; ++i)
            m_widget_reward_current[i].populate(TournamentManager.get_reward(percentile));

        // Guards get_percentile_above, which is only called when a higher percentile exists.
        if (percentile != Percentile.TopOne)
        {
            var percentile_above = percentile.get_percentile_above();
            m_widget_reward_next.populate(TournamentManager.get_reward(percentile_above));
        }

        // The percentile's localized name is filled into both the congratulations text and the
        // reward text.
        var percentile_name = Localization.Get(StringCache.KEYS_DISPLAY_NAME_PERCENTILE[percentile]);
        UIHelper.set_loc(m_label_congrats, "DESCRIPTION_TOURNAMENT_CONGRATS", percentile_name);
        UIHelper.set_loc(m_label_reward, "LABEL_TOURNAMENT_REWARD", percentile_name);
        start_timer(m_label_timer);
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        m_widget_contestant_percentile_above.populate(null);
        m_widget_contestant_percentile_below.populate(null);
        for (int i = 0; i < m_widgets_contestant_global.Length; ++i)
            m_widgets_contestant_global[i].populate(null);

        // Opens on the friends tab only when the friend index moved but the percentile did not,
        // against the values saved by cache_previous_values; otherwise the global tab opens.
        NGUITools.SetActive(m_display_friends, TournamentManager.CurrentFriendIndex != TournamentManager.PreviousFriendIndex && TournamentManager.CurrentPercentile == TournamentManager.PreviousPercentile);
        NGUITools.SetActive(m_display_global, !m_display_friends.is_active());
        // refresh runs again when the percentile reply arrives, and the call below draws the
        // cached state right away.
        TournamentManager.request_current_percentile(refresh);
        TournamentManager.request_leaderboard(on_request_leaderboard_result);
        // The handle is stored through ref so on_stop_all_coroutines can clear it.
        this.start_coroutine(connecting_coroutine(), ref m_coroutine_connecting);
        refresh();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        GCFacebookManager.on_login_complete_event += on_login_complete_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
    }

    protected override ISortable[] build_data()
    {
        // Before any leaderboard reply the scroll list is built from an empty array rather than
        // null.
        if (m_contestants_friends == null)
            return SortingHelper.EMPTY_ARRAY;
        return m_contestants_friends;
    }

    protected override double get_timer_seconds(UILabel label)
    {
        return TournamentManager.SecondsRemaining;
    }

    private void populate_global()
    {
        m_button_friends.IsAvailable = true;
        m_button_global.IsAvailable = false;
        NGUITools.SetActive(m_display_friends, false);
        // The no-data panel covers both a missing leaderboard and an empty global list, but only a
        // missing leaderboard hides the global panel.
        NGUITools.SetActive(m_display_no_data, m_leaderboard == null || m_leaderboard.IsGlobalEmpty);
        if (m_leaderboard == null)
        {
            NGUITools.SetActive(m_display_global, false);
            return;
        }

        NGUITools.SetActive(m_display_global, true);
        m_widget_contestant_percentile_above.populate(m_leaderboard.ContestantAbove);
        m_widget_contestant_percentile_below.populate(m_leaderboard.ContestantBelow);
        for (int i = 0; i < m_widgets_contestant_global.Length; ++i)
            m_widgets_contestant_global[i].populate(m_leaderboard.Global.value_or_default(i));
        
        // Saves the values that on_show_start compares against the next time the screen opens.
        TournamentManager.cache_previous_values();
    }

    private void populate_friends()
    {
        m_button_friends.IsAvailable = false;
        m_button_global.IsAvailable = true;
        NGUITools.SetActive(m_display_global, false);
        NGUITools.SetActive(m_display_no_data, m_leaderboard == null || m_leaderboard.Friends == null || m_leaderboard.Friends.Count == 0);
        if (m_leaderboard == null)
        {
            NGUITools.SetActive(m_display_friends, false);
            return;
        }

        NGUITools.SetActive(m_display_friends, true);
        // Sorts in descending ProfitPerSecond order. Comparing x=3 with y=5 gives
        // 5.CompareTo(3)=1, so 5 is placed first.
        Array.Sort(m_contestants_friends, (x, y) => { return y.ProfitPerSecond.CompareTo(x.ProfitPerSecond); });
        m_scrollable_base.rebuild(m_contestants_friends);
        TournamentManager.cache_previous_values();
    }

    private void on_request_leaderboard_result(TournamentLeaderboard leaderboard)
    {
        // A null reply keeps the previous leaderboard and display.
        if (leaderboard == null)
            return;

        m_leaderboard = leaderboard;
        // A null friends list becomes the shared empty array, so sorting and rebuilding never
        // receive null.
        m_contestants_friends = m_leaderboard.Friends != null ? m_leaderboard.Friends.ToArray() : TournamentContestant.EMPTY_ARRAY;
        // A reply redraws the tab the player is on instead of switching tabs.
        if (m_display_friends.activeSelf)
            populate_friends();
        else
            populate_global();
    }

    private void on_login_complete_listener()
    {
        refresh();
    }

    private void on_tournament_state_changed_listener()
    {
        // State changes are ignored while input is disabled; otherwise the screen closes because
        // its data no longer matches the tournament.
        if (IsInputDisabled)
            return;
        dismiss(UISource.ScreenTournamentLeaderboardTournamentStateChanged);
    }

    private IEnumerator connecting_coroutine()
    {
        NGUITools.SetActive(m_display_connecting, TournamentManager.IsWaitingForServer);
        m_time_out_counter = 0f;
        // The loop ends only after 200 refresh waits in a row with the server still pending; any
        // reply resets the count to 0.
        while (m_time_out_counter < TIME_OUT)
        {
            yield return UIManager.WAIT_FOR_UI_REFRESH;
            if (TournamentManager.IsWaitingForServer)
            {
                NGUITools.SetActive(m_display_connecting, true);
                m_time_out_counter += 0.1f;
            } else
            {
                NGUITools.SetActive(m_display_connecting, false);
                m_time_out_counter = 0f;
            }
        }
        // Closes the screen on timeout and then clears the handle, since the coroutine has
        // finished.
        dismiss(UISource.ScreenTournamentLeaderboardConnecting);
        m_coroutine_connecting = null;
    }

    protected override void Awake()
    {
        base.Awake();
        m_widgets_contestant_global = GameHelper.get_sorted_component_list<WidgetScrollableTournamentContestant>(m_grid_global);
    }
}

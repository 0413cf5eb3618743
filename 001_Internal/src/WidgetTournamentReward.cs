/*
 * Displays one tournament reward tier: title, optional percentile badge, reward item widgets, and
 * a claim button enabled only when this reward is the manager's unclaimed reward. A claim click
 * runs claim_coroutine, which blocks input on the leaderboard screen, claims, waits for saving,
 * plays staggered fly-offs and then dismisses the screen. m_coroutine_claim holds the running
 * claim and is cleared on every exit path and when coroutines are stopped.
 */
using System.Collections;
using UnityEngine;

public class WidgetTournamentReward : WidgetBase
{
    [SerializeField]
    private WidgetTournamentPercentile m_widget_percentile;
    [SerializeField]
    private UIButton m_button_claim;
    [SerializeField]
    private UILabel m_label_title;
    private WidgetReward[] m_widgets_reward;
    private Coroutine m_coroutine_claim;

    public TournamentReward TournamentReward { get; private set; }

    public void on_claim_click()
    {
        TimeHelper.start_coroutine(this, claim_coroutine(UISource.WidgetTournamentRewardButtonClaim), ref m_coroutine_claim);
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        m_coroutine_claim = null;
    }

    public void populate(TournamentReward tournament_reward)
    {
        TournamentReward = tournament_reward;
        if (TournamentReward == null)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            UIHelper.set_value(m_label_title, tournament_reward.DisplayName);
            if (m_widget_percentile != null)
                m_widget_percentile.populate(TournamentReward.Percentile);
            // Child reward widgets are collected once, sorted, on the first non-null populate and
            // reused afterwards.
            if (m_widgets_reward == null)
                m_widgets_reward = GameHelper.get_sorted_components_in_children<WidgetReward>(this, 1, false);
            for (int index = 0; index < m_widgets_reward.Length; ++index)
                m_widgets_reward[index].populate(TournamentReward.Rewards.value_or_default(index));
            refresh();
        }
    }

    public override void refresh()
    {
        base.refresh();
        // Before any populate the widget array is still null, so refresh returns early.
        if (m_widgets_reward.is_null_or_empty())
            return;
        for (int index = 0; index < m_widgets_reward.Length; ++index)
            m_widgets_reward[index].refresh();
        if (!(m_button_claim != null))
            return;
        // The button is enabled only when this reward is the very same instance as the unclaimed
        // reward.
        m_button_claim.IsAvailable = (object)TournamentReward == (object)TournamentManager.get_unclaimed_reward();
    }

    private IEnumerator claim_coroutine(UISource source)
    {
        // The reward is checked again at click time; if it is no longer the unclaimed one, the
        // coroutine ends without claiming.
        if (TournamentReward == null || (object)TournamentReward != (object)TournamentManager.get_unclaimed_reward())
        {
            m_coroutine_claim = null;
        }
        else
        {
            var screen = ScreenManager.get<ScreenTournamentLeaderboard>();
            if (screen == null)
            {
                m_coroutine_claim = null;
            }
            else
            {
                screen.disable_input(this);
                // A failed claim dismisses the screen right away with no fly-offs.
                if (!TournamentManager.claim_reward())
                {
                    screen.dismiss(source);
                    m_coroutine_claim = null;
                }
                else
                {
                    m_button_claim.IsAvailable = false;
                    // Fly-offs wait until saving has finished.
                    while (Main.IsWaitingForSave)
                        yield return UIManager.WAIT_FOR_UI_REFRESH;
                    var delay = 0.0f;
                    var delayStep = 0.25f;
                    var totalDuration = 0.0f;
                    // The delay grows by 0.25 only after a widget that returned time: with three
                    // widgets where the second returns none, the fly-offs start at 0, 0.25 and
                    // 0.25.
                    for (int index = 0; index < m_widgets_reward.Length; ++index)
                    {
                        var seconds = m_widgets_reward[index].show_flyoffs(delay, delayStep);
                        if (seconds > 0.0)
                            delay += delayStep;
                        totalDuration = Mathf.Max(seconds, totalDuration);
                    }
                    // The wait lasts the longest value returned by any widget's fly-off before the
                    // screen is dismissed.
                    yield return TimeHelper.get_yield(totalDuration);
                    screen.dismiss(source);
                    m_coroutine_claim = null;
                }
            }
        }
    }
}

/*
 * Displays one sub-objective of a festival objective: its currency goal, progress bar, reward and
 * which of the claimed, complete or incomplete, locked or unlocked and ready markers show.
 * populate caches the objective pair, stops any claim in progress, fills the fixed labels and then
 * calls refresh, which redraws progress and markers and also runs on festival currency changes.
 * Claiming runs as a coroutine that disables input on ScreenFestivalObjectives, plays currency
 * flyoffs, claims the reward, then re-enables input and refreshes. While m_coroutine_claim is set,
 * refresh returns early and claim clicks are ignored.
 */
using System.Collections;
using UnityEngine;

public class WidgetFestivalSubObjective : WidgetBase
{
    [SerializeField] private GameObject m_display_claimed;
    [SerializeField] private GameObject m_display_complete;
    [SerializeField] private GameObject m_display_incomplete;
    [SerializeField] private GameObject m_display_locked;
    [SerializeField] private GameObject m_display_ready;
    [SerializeField] private GameObject m_display_unlocked;
    [SerializeField] private UILabel m_label_goal;
    [SerializeField] private UILabel m_label_progress;
    [SerializeField] private UILabel m_label_reward_name;
    [SerializeField] private UISprite m_progress_bar;
    [SerializeField] private WidgetReward m_widget_reward;
    /// <summary>
    /// Non-null while a claim runs; it blocks a second claim and keeps refresh from redrawing in
    /// the middle of the flyoff.
    /// </summary>
    private Coroutine m_coroutine_claim = null;
    private FestivalObjective m_festival_objective;
    private FestivalObjective.SubObjective m_sub_objective;

    /// <summary>
    /// On Click
    /// </summary>
    public void on_claim_click()
    {
        // Invalid
        if (m_coroutine_claim != null) { return; }

        // The handle is passed by ref so the helper can store the running coroutine in the field
        // checked above.
        TimeHelper.start_coroutine(this, claim_coroutine(), ref m_coroutine_claim);
    }

    /// <summary>
    /// Stop All Coroutines overidable callback
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Let the runtime free the memory whether or not a coroutine is running
        m_coroutine_claim = null;
    }

    /// <summary>
    /// Populate
    /// </summary>
    public void populate(FestivalObjective objective, FestivalObjective.SubObjective sub_objective)
    {
        // Cache
        this.m_festival_objective = objective;
        // Both are cached before validation, so a null pair also clears the old data and later
        // refreshes return early.
        this.m_sub_objective = sub_objective;

        // Invalid
        if ((m_festival_objective == null) || (m_sub_objective == null))
        {
            NGUITools.SetActive(this, false);
            return;
        }
        NGUITools.SetActive(this, true);

        // Stop coroutine claim
        if (m_coroutine_claim != null)
        {
            // A claim stopped here never reaches its own enable_input call, so input on the screen
            // is re-enabled now.
            TimeHelper.stop_coroutine(this, ref m_coroutine_claim);
            ScreenFestivalObjectives screen = ScreenManager.get<ScreenFestivalObjectives>();
            if (screen != null) { screen.enable_input(this); }
        }

        // Populate
        UIHelper.set_loc(m_label_goal, "PHRASE_COLLECT", StringHelper.build_string(FestivalManager.ActiveCurrencyType, m_sub_objective.Goal));
        UIHelper.set_value(m_label_reward_name, m_sub_objective.Reward.DisplayName);
        m_widget_reward.populate(m_sub_objective.Reward);
        // Cleared so the refresh below is not skipped.
        m_coroutine_claim = null;

        // Update
        refresh();
    }

    /// <summary>
    /// Refresh overidable callback
    /// </summary>
    public override void refresh()
    {
        // Invalid
        if ((m_sub_objective == null) || (m_coroutine_claim != null)) { return; }

        // Cache
        double value_goal = m_sub_objective.Goal;
        // Progress is a fraction of the goal: Goal 500 with Progress 0.4 shows 200 collected.
        double value_progress = m_sub_objective.Progress * value_goal;
        // Locked while the festival currency held is below the parent objective's Requirement,
        // e.g. 800 held against 1000 required.
        bool display_locked = m_festival_objective.Requirement > CurrencyManager.get_amount(FestivalManager.ActiveCurrencyType);

        // Display
        UIHelper.set_progress(m_label_progress, value_progress, value_goal);
        // A zero goal shows a full bar and avoids dividing by zero; 200 of 500 fills 0.4.
        m_progress_bar.fillAmount = (value_goal == 0d) ? 1f : (float)value_progress / (float)value_goal;

        // Display
        NGUITools.SetActive(m_display_claimed, m_sub_objective.IsClaimed);
        // A claimed sub-objective counts as complete even when progress is below the goal.
        NGUITools.SetActive(m_display_complete, (value_progress >= value_goal) || m_sub_objective.IsClaimed);
        NGUITools.SetActive(m_display_incomplete, (value_progress < value_goal) && !m_sub_objective.IsClaimed);
        NGUITools.SetActive(m_display_locked, display_locked);
        // Ready shows whenever the sub-objective is unclaimed, whatever its progress.
        NGUITools.SetActive(m_display_ready, !this.m_sub_objective.IsClaimed);
        NGUITools.SetActive(m_display_unlocked, !display_locked/*not locked*/);
    }

    /// <summary>
    /// Add Listeners overidable callback
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();

        // Event Listeners
        Currency.on_currency_festival_changed_event += on_currency_festival_changed_listener;
    }

    /// <summary>
    /// Remove Listeners overidable callback
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();

        // Event Listeners
        Currency.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
    }

    /// <summary>
    /// Claim
    /// </summary>
    private IEnumerator claim_coroutine()
    {
        // Invalid
        if (m_sub_objective == null) { yield break; }

        // Reward Type: Currency
        RewardCurrency reward = m_sub_objective.Reward as RewardCurrency;
        // Only currency rewards go through this claim path.
        if (reward == null) { yield break; }

        // Screen FestivalObjectives
        ScreenFestivalObjectives screen = ScreenManager.get<ScreenFestivalObjectives>();
        if (screen == null) { yield break; }
        // Input stays disabled for the whole flyoff and is re-enabled only after the claim.
        screen.disable_input(this);

        // Show Flyoff (before claiming the reward)
        float delay_time = FlyoffManager.show_currency_flyoffs(this, reward.CurrencyDelta, 0f, m_widget_reward.transform);
        // Waits out the delay returned by the flyoffs, so the currency is granted after the
        // animation.
        yield return TimeHelper.get_yield(delay_time);

        // Claim (check phase)
        reward.claim();
        screen.enable_input(this);

        // Let the runtime free the memory
        m_coroutine_claim = null;
        // Cleared before refresh, which would otherwise return early.
        refresh();
    }

    /// <summary>
    /// On Currency festival changed listener
    /// </summary>
    private void on_currency_festival_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Invalid
        if ((this.gameObject == null) || (!this.gameObject.activeInHierarchy) || (m_sub_objective == null)) { return; }

        // Update
        refresh();
    }
}

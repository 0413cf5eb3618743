/*
 * Base list entry for one quest. populate binds a Quest and resets the entry; refresh decides
 * between complete and incomplete and which action button to show; refresh_timer lowers a
 * half-second countdown on each call. Claiming and skipping run as coroutines held in
 * m_coroutine_claim and m_coroutine_complete. While either is set, refresh returns early and
 * screen input stays disabled; the coroutine's end or OnDisable turns input back on. Currency,
 * reward-available and reward-claim events all call refresh, and subclasses override the click
 * handlers, get_seconds, populate and refresh.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Behavior for quest widget base. 
/// </summary>
public class WidgetScrollableQuest : WidgetScrollable
{
    [SerializeField] protected WidgetCurrencyDelta m_widget_points = null;
    [SerializeField] protected WidgetCurrencyDelta m_widget_reward = null;
    [SerializeField] protected WidgetStarRarity m_widget_star_rarity = null;
    [SerializeField] protected GameObject m_display_complete = null;
    [SerializeField] protected GameObject m_display_incomplete = null;
    [SerializeField] protected UIButton m_button_claim = null;
    [SerializeField] protected UIButton m_button_go = null;
    [SerializeField] protected UIButton m_button_skip = null;
    [SerializeField] protected UIButton m_button_skip_token = null;
    [SerializeField] protected UIButton m_button_watch = null;
    [SerializeField] protected UILabel m_label_description = null;
    [SerializeField] protected UILabel m_label_display_name = null;
    [SerializeField] protected UILabel m_label_progress = null;
    [SerializeField] protected UILabel m_label_skip_price = null;
    [SerializeField] protected UILabel m_label_timer = null;
    [SerializeField] protected UISprite m_progress_bar = null;
    [SerializeField] protected float m_progress_fill_speed = 0.1f;
    protected ScreenQuests m_screen_quests;
    /// <summary>
    /// Non-null while a coroutine runs; this blocks repeat taps and keeps refresh from running.
    /// </summary>
    protected Coroutine m_coroutine_claim;
    protected Coroutine m_coroutine_complete;
    /// <summary>
    /// Remaining seconds, filled by get_seconds and lowered by refresh_timer.
    /// </summary>
    protected double m_seconds;

    public Quest Quest { get; private set; }

    public bool IsComplete { get; private set; }

    public override ISortable Data
    {
        get { return Quest; }
    }

    /// <summary>
    /// Claim quest rewards
    /// </summary>
    public virtual void on_claim_click()
    {
        // Taps made while a claim is already running are ignored.
        if (m_coroutine_claim != null)
        {
            return;
        }

        TimeHelper.start_coroutine(this, claim_coroutine(), ref m_coroutine_claim);
    }

    /// <summary>
    /// Defer or traverse to the quest
    /// </summary>
    public virtual void on_go_click()
    {
        // Premium-currency quests open the screen's own handler instead of navigating to the
        // quest.
        if (Quest.QuestType == QuestType.AcquireCurrencyPremium)
        {
            m_screen_quests.on_tapjoy_click();
        }
        else
        {
            UIManager.navigate_to_quest(Quest);
        }
    }

    /// <summary>
    /// Skip the quest and instantly complete. Logic same as on_skip_token_click
    /// </summary>
    public virtual void on_skip_click()
    {
        if (CurrencyManager.has_amount(Quest.SkipPrice))
        {
            purchase();
        }
        else
        {
            // The popup gets this widget, the price and the source, in that order.
            PopupManager.show<PopupNotEnoughCurrencyPremium>(new object[3] { this, Quest.SkipPrice, UISource.WidgetScrollableQuestButtonSkip });
        }
    }

    /// <summary>
    /// Skip the quest and instantly complete. 
    /// </summary>
    public virtual void on_skip_token_click()
    {
        // With no quest token, the tap does nothing.
        if (CurrencyManager.has_amount(CurrencyType.TokenQuest, 1))
        {
            purchase();
        }
    }

    /// <summary>
    /// Play ad for a quest
    /// </summary>
    public virtual void on_watch_video_click()
    {
        m_screen_quests.on_watch_quest_click(Quest);
    }

    public virtual void get_seconds()
    {
        // With no quest, the previous countdown is left as it was.
        if (Quest != null)
        {
            m_seconds = Quest.SecondsRemaining;
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // The references are cleared after the base stops the coroutines, so the claim and refresh
        // guards do not stay blocked.
        m_coroutine_claim = null;
        m_coroutine_complete = null;
    }
    
    public override void populate(object data)
    {
        Quest = data as Quest;
        if (Quest == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        if (m_screen_quests == null)
        {
            m_screen_quests = ScreenManager.get<ScreenQuests>();
        }

        NGUITools.SetActive(this, true);
        // Stops any claim or skip left over from an earlier binding of this widget, then turns
        // screen input back on in case that coroutine had turned it off.
        TimeHelper.stop_coroutine(this, ref m_coroutine_claim);
        TimeHelper.stop_coroutine(this, ref m_coroutine_complete);
        if (m_screen_quests != null) { m_screen_quests.enable_input(this); }

        if (m_widget_star_rarity != null)
        {
            m_widget_star_rarity.populate(Quest.QuestCategory);
        }
        m_widget_points.populate(Quest.QuestPoints, false);
        m_widget_reward.populate((Quest.Reward as RewardCurrency));
        UIHelper.set_value(m_label_display_name, Quest.DisplayName);
        UIHelper.set_value(m_label_description, Quest.Description);
        UIHelper.set_value(m_label_skip_price, Quest.SkipPrice.Amount);
        // The seconds must be read before refresh_timer shows them.
        get_seconds();
        refresh();
        refresh_timer();
    }

    public override void refresh()
    {
        // Skipped while claiming or skipping, so the animated progress bar is not overwritten.
        if (Quest == null || m_coroutine_claim != null || m_coroutine_complete != null)
        {
            return;
        }

        // Complete once progress reaches the goal, e.g. 5 of 5.
        IsComplete = Quest.Progress >= Quest.Goal;
        NGUITools.SetActive(m_display_complete, IsComplete);
        NGUITools.SetActive(m_display_incomplete, !IsComplete);

        // Exactly one button shows: Go for quests that are not Standard; for Standard quests, the
        // token skip when a token is owned, otherwise the premium skip.
        NGUITools.SetActive(m_button_go, Quest.QuestCategory != QuestCategory.Standard);
        NGUITools.SetActive(m_button_skip_token, !m_button_go.is_active() && Quest.QuestCategory == QuestCategory.Standard && CurrencyManager.has_amount(CurrencyType.TokenQuest, 1));
        NGUITools.SetActive(m_button_skip, !m_button_go.is_active() && !m_button_skip_token.is_active() && Quest.QuestCategory == QuestCategory.Standard);

        if (m_button_claim != null)
        {
            // Claiming is blocked while QuestManager reports a reward as available.
            m_button_claim.IsAvailable = !QuestManager.IsRewardAvailable;
        }
        UIHelper.set_progress(m_label_progress, Quest.Progress, Quest.Goal);
        // The goal is raised to at least 1 so the division cannot be by zero; e.g. 3 of 4 gives
        // 0.75, and 0 of 0 gives 0.
        m_progress_bar.fillAmount = (float)(Quest.Progress / System.Math.Max(1f, Quest.Goal));
        Quest.cache_progress_seen();
    }

    public void refresh_timer()
    {
        // Each call removes half a second; at zero or below, the label is cleared.
        if (m_seconds > 0)
        {
            m_seconds -= 0.5f;
            UIHelper.set_timer(m_label_timer, m_seconds);
        }
        else
        {
            UIHelper.set_value(m_label_timer, string.Empty);
        }
    }
    

    protected override void add_listeners()
    {
        base.add_listeners();
        // These subscriptions are removed in remove_listeners, which OnDisable also calls.
        Currency.on_currency_token_changed_event += on_currency_token_changed_listener;
        QuestManager.on_quest_reward_available_event += on_quest_reward_available_listener;
        RewardBase.on_reward_claim_event += on_reward_claimed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        Currency.on_currency_token_changed_event -= on_currency_token_changed_listener;
        QuestManager.on_quest_reward_available_event -= on_quest_reward_available_listener;
        RewardBase.on_reward_claim_event -= on_reward_claimed_listener;
    }

    private void purchase()
    {
        // The skip buttons are hidden at once so a second tap cannot start another skip.
        NGUITools.SetActive(m_button_skip, false);
        NGUITools.SetActive(m_button_skip_token, false);
        TimeHelper.start_coroutine(this, skip_quest_coroutine(), ref m_coroutine_complete);
    }
    
    private IEnumerator claim_coroutine()
    {
        m_screen_quests.disable_input(this);
        // Waits one frame after input is disabled before doing any work.
        yield return null;

        CurrencyDelta delta = Quest.QuestPoints;
        // Points fly off at once and the currency reward one second later; the coroutine waits for
        // whichever takes longer.
        float delay = FlyoffManager.show_currency_flyoffs(this, delta, 0f, m_widget_points.transform);

        RewardCurrency reward = (Quest.Reward as RewardCurrency);
        if (reward != null)
        {
            delay = Mathf.Max(delay, FlyoffManager.show_currency_flyoffs(this, reward.CurrencyDelta, 1f, m_widget_reward.transform));
        }

        yield return TimeHelper.get_yield(delay);
        Quest.claim_rewards();
        m_screen_quests.enable_input(this);
        // The reference is cleared before refresh, because refresh returns early while it is set.
        m_coroutine_claim = null;
        refresh();
    }

    private IEnumerator skip_quest_coroutine()
    {
        m_screen_quests.disable_input(this);
        yield return null;

        Quest.skip();

        // Fills the bar up to 1 at m_progress_fill_speed per second; e.g. at 0.1 per second, going
        // from 0.5 takes about 5 seconds.
        while (m_progress_bar.fillAmount < 1)
        {
            yield return null;
            m_progress_bar.fillAmount += m_progress_fill_speed * Time.deltaTime;
        }

        SoundManager.play_sound(SoundType.UICheckBoxSlam, 0f);
        m_screen_quests.enable_input(this);
        // Cleared before refresh for the same reason as in claim_coroutine.
        m_coroutine_complete = null;
        refresh();
    }

    private void on_quest_reward_available_listener()
    {
        refresh();
    }

    private void on_reward_claimed_listener(RewardBase reward)
    {
        refresh();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        remove_listeners();

        if (m_screen_quests != null)
        {
            // Turns input back on so the screen does not stay locked if the widget is disabled
            // during a coroutine.
            m_screen_quests.enable_input(this);
        }
    }

    private void on_currency_token_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Only changes to quest currencies affect the buttons.
        if (currency.IsQuest)
        {
            refresh();
        }
    }
}

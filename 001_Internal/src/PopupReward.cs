/*
 * Shows a currency reward and lets the player claim it. The reward can be revealed straight away
 * or after an opening-crate step, and it can offer a video that exchanges it for a bigger reward.
 * show passes the reward, an animate flag and the UI source to invoke_show, which picks a manager
 * callback from the source. on_show_start then prepares flyoff widgets and calls show_reward or
 * show_animation. Claiming starts flyoffs and schedules the dismiss. A successful video swaps in
 * the exchange reward and stores it in PendingReward so show_if_pending can show it again.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupReward : PopupBase
{
    public static event Action<RewardCurrency> on_watch_video_click_event;
    /// <summary>
    /// PendingIsAnimated and PendingReward form a queued reward for show_if_pending, which consumes
    /// and clears them.
    /// </summary>
    public static bool PendingIsAnimated { get; set; }
    public static RewardCurrency PendingReward { get; set; }

    public RewardSource RewardSource
    {
        get { return m_reward != null ? m_reward.RewardSource : RewardSource.Invalid; }
    }

    [SerializeField]
    private GameObject m_display_animal_perk;

    [SerializeField]
    private GameObject m_display_default;

    [SerializeField]
    private GameObject m_display_festival;

    [SerializeField]
    private GameObject m_display_incent_offer;

    [SerializeField]
    private GameObject m_display_incent_success;

    [SerializeField]
    private GameObject m_display_quest_point;

    [SerializeField]
    private GameObject m_display_reveal;

    [SerializeField]
    private Transform m_flyoff_origin;

    [SerializeField]
    private UILabel m_label_currency_festival;

    [SerializeField]
    private UILabel m_label_description;

    [SerializeField]
    private UILabel m_label_quest_point;

    [SerializeField]
    private WidgetCurrencyDelta m_widget_currency;

    [SerializeField]
    private WidgetCurrencyDelta m_widget_token;

    [SerializeField]
    private WidgetCurrencyDelta m_widget_vip;

    /// <summary>
    /// Set from the show source in invoke_show, and called with the reward on claim or watch-video.
    /// </summary>
    private Action<RewardCurrency> m_callback;
    private RewardCurrency m_reward;
    /// <summary>
    /// Exchange reward offered for watching a video, computed in show_reward; null means no offer
    /// is displayed.
    /// </summary>
    private RewardCurrency m_reward_incent;
    /// <summary>
    /// Handle for the pending crate-reveal call, cleared when it fires or when all coroutines are
    /// stopped.
    /// </summary>
    private Coroutine m_wait_for_animation;
    private WidgetCurrency m_widget_flyoffs;
    private WidgetCurrency m_widget_flyoffs_festival;
    /// <summary>
    /// Selects the incent-success display in show_reward; reset at dismiss start.
    /// </summary>
    private bool m_incent_successful;
    private bool m_show_animation;

    #region Static Interface

    public static bool show_if_pending(UISource source)
    {
        if (PendingReward == null)
        {
            return false;
        }

        // Passes reward, animate flag and source as three arguments, which satisfies show's length
        // check.
        PopupManager.show<PopupReward>(PendingReward, PendingIsAnimated, source);
        PendingIsAnimated = false;
        PendingReward = null;
        return true;
    }

    #endregion

    public override void show(params object[] args)
    {
        // Needs at least two arguments. A null reward is rejected later in invoke_show.
        if (args.Length > 1)
        {
            invoke_show(ZooHelper.get<RewardCurrency>(args), ZooHelper.get_bool(args), args);
        }
    }

    #region Event Listeners

    public void on_claim_click()
    {
        disable_input(this);

        // An already-claimed reward skips claim() and goes straight to the flyoffs. A failed claim
        // dismisses the popup without any flyoffs.
        if (!m_reward.IsClaimed && !m_reward.claim())
        {
            dismiss(UISource.PopupRewardButtonClaim);
            return;
        }

        var total_flyoff_duration = FlyoffManager.show_currency_flyoffs(this, m_reward.CurrencyType, m_reward.CurrencyDelta.Amount, 0.0f, m_flyoff_origin, false);

        if (m_display_festival != null)
        {
            // Festival flyoffs run whenever the festival display object exists, independent of
            // whether it is currently active.
            total_flyoff_duration = Mathf.Max(total_flyoff_duration, FlyoffManager.show_currency_flyoffs(this, m_reward.CurrencyFestivalDelta, 0.1f, m_display_festival.transform));
        }

        if (m_reward.RewardSource == RewardSource.QuestDaily && m_display_quest_point != null)
        {
            total_flyoff_duration = Mathf.Max(total_flyoff_duration, FlyoffManager.show_currency_flyoffs(this, CurrencyType.QuestPoint, QuestManager.NumQuestPointDaily, 0.1f, m_display_quest_point.transform, false));
        }

        // The dismiss waits for the longest of the started flyoff groups.
        wait_to_dismiss(total_flyoff_duration, UISource.PopupRewardButtonClaim);

        // The callback runs after the dismiss is scheduled, not after the flyoffs end.
        if (m_callback != null)
        {
            m_callback(m_reward);
        }
    }

    public override void on_watch_video_click()
    {
        if (m_callback != null)
        {
            m_callback(m_reward);
        }

        if (on_watch_video_click_event != null)
        {
            on_watch_video_click_event(m_reward);
        }

        base.on_watch_video_click();
    }

    public override bool on_incent_complete(int points = 0)
    {
        // Zero or negative points report failure and leave the current reward in place.
        if (points <= 0)
        {
            return false;
        }

        // Replaces the shown reward with the video exchange reward and queues it as PendingReward,
        // so show_if_pending can present it.
        RewardManager.NumRewardsExchanged++;
        m_reward = m_reward_incent;
        m_reward_incent = null;
        m_incent_successful = true;
        PendingReward = m_reward;
        return true;
    }

    #endregion

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // The coroutine is gone once all are stopped, so the handle is dropped to match.
        m_wait_for_animation = null;
    }

    public override bool navigate_backwards()
    {
        // The back action behaves like the claim button, but is refused while any disable-input
        // request is active.
        validate_disable_input_requests();

        if (NumDisableInputRequests > 0)
        {
            return false;
        }

        on_claim_click();
        return true;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // A popup shown without a reward closes at once with a NullReference source.
        if (m_reward == null)
        {
            dismiss(UISource.NullReference);
            return;
        }

        m_widget_flyoffs = FlyoffManager.prep_currency_flyoffs(this, m_reward.CurrencyType);
        m_widget_flyoffs_festival = FlyoffManager.prep_currency_flyoffs(this, m_reward.CurrencyFestivalDelta);

        // These displays start hidden and are switched on later by show_reward or
        // on_wait_for_animation_complete.
        NGUITools.SetActive(m_display_animal_perk, false);
        NGUITools.SetActive(m_display_reveal, false);
        NGUITools.SetActive(m_display_festival, false);

        if (m_show_animation)
        {
            show_animation();
        }
        else
        {
            show_reward();
        }
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        m_incent_successful = false;

        // Flyoff widgets prepared at show start are unpaused and released for this popup.
        if (m_widget_flyoffs != null)
        {
            m_widget_flyoffs.unpause(this);
        }

        if (m_widget_flyoffs_festival != null)
        {
            m_widget_flyoffs_festival.unpause(this);
        }

        m_widget_flyoffs = null;
        m_widget_flyoffs_festival = null;
    }

    #region Helpers

    private void invoke_show(RewardCurrency reward, bool show_animation, params object[] args)
    {
        if (reward == null)
        {
            return;
        }

        m_reward = reward;
        m_show_animation = show_animation;
        var source = ZooHelper.get_enum<UISource>(args, UISource.Invalid);

        // Runs before base.show so the pull flags are set before showing.
        update_currency_pulling();

        // Only these three sources get a manager callback; every other source clears it.
        switch (source)
        {
            case UISource.PopupDailyGiftButtonCollect:
                m_callback = DailyGiftManager.update_reward_data;
                break;
            case UISource.ScreenQuestsButtonCollect:
                m_callback = QuestManager.update_reward_data;
                break;
            case UISource.WidgetQuestRewardDailyButtonCollect:
                m_callback = QuestManager.update_reward_daily_data;
                break;
            default:
                m_callback = null;
                break;
        }

        base.show(args);
    }

    private void populate_widget()
    {
        // All three widgets start hidden, and at most one is then populated by currency type.
        // Soft, profit-multiplier, festival, crate-key and premium use the currency widget; VIP
        // and VIP time use the VIP widget; anything else uses the token widget. A missing widget
        // is skipped.
        NGUITools.SetActive(m_widget_currency, false);
        NGUITools.SetActive(m_widget_token, false);
        NGUITools.SetActive(m_widget_vip, false);

        if (m_reward.CurrencyType.is_currency_soft() || m_reward.CurrencyType.is_profit_multiplier() || m_reward.CurrencyType.is_currency_festival())
        {
            if (m_widget_currency != null)
            {
                m_widget_currency.populate(m_reward.CurrencyDelta);
            }
        }
        else
        {
            switch (m_reward.CurrencyType)
            {
                case CurrencyType.CrateKey:
                case CurrencyType.Premium:
                    if (m_widget_currency != null)
                    {
                        m_widget_currency.populate(m_reward.CurrencyDelta);
                    }

                    break;
                case CurrencyType.VIP:
                case CurrencyType.VIPTime:
                    if (m_widget_vip != null)
                    {
                        m_widget_vip.populate(m_reward.CurrencyDelta);
                    }

                    break;
                default:
                    if (m_widget_token != null)
                    {
                        m_widget_token.populate(m_reward.CurrencyDelta);
                    }

                    break;
            }
        }
    }

    private void set_text()
    {
        // Soft and festival amounts use the DESCRIPTION_YOU_GOT text. Profit multipliers and VIP
        // time insert the amount into a per-type format string, and a set of token and premium
        // types also use DESCRIPTION_YOU_GOT.
        if (m_reward.CurrencyType.is_currency_soft() || m_reward.CurrencyType.is_currency_festival())
        {
            UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", m_reward.CurrencyDelta.build_string());
        }
        else if (m_reward.CurrencyType.is_profit_multiplier() || m_reward.CurrencyType == CurrencyType.VIPTime)
        {
            UIHelper.set_value(m_label_description, string.Format(StringCache.DESCRIPTIONS_CURRENCY[m_reward.CurrencyType], m_reward.CurrencyDelta.Amount));
        }
        else
        {
            switch (m_reward.CurrencyType)
            {
                case CurrencyType.TokenQuest:
                case CurrencyType.TokenQuestRefresh:
                case CurrencyType.TokenProductCurrencySoft:
                case CurrencyType.CrateKey:
                case CurrencyType.Premium:
                case CurrencyType.VIP:
                    UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", m_reward.CurrencyDelta.build_string());
                    break;
                case CurrencyType.TokenProfitBoost:
                    UIHelper.set_loc(m_label_description, "DESCRIPTION_FREE_PROFIT_BOOST");
                    break;
                default:
                    // For other types, an amount above 1 shows the built amount string, while an
                    // amount of 1 or less shows only the plain per-type description.
                    if (m_reward.CurrencyDelta.Amount > 1)
                    {
                        UIHelper.set_value(m_label_description, m_reward.CurrencyDelta.build_string());
                    }
                    else
                    {
                        UIHelper.set_value(m_label_description, StringCache.DESCRIPTIONS_CURRENCY[m_reward.CurrencyType]);
                    }

                    break;
            }
        }
    }

    private void show_reward()
    {
        populate_widget();
        set_text();
        // The exchange offer is recomputed on every reveal. A result that is not a RewardCurrency
        // becomes null and hides the offer.
        m_reward_incent = RewardManager.get_incent_exchange_reward(m_reward, RewardSource.VideoExchange) as RewardCurrency;
        UIHelper.set_value(m_label_currency_festival, m_reward.CurrencyFestivalDelta);
        UIHelper.set_value(m_label_quest_point, "+" + QuestManager.NumQuestPointDaily);
        NGUITools.SetActive(m_display_animal_perk, m_reward.IsAffectedByPerk);
        NGUITools.SetActive(m_display_festival, m_reward.CurrencyFestivalDelta != null);
        NGUITools.SetActive(m_display_incent_success, m_incent_successful);
        // These lines depend on their order: incent success takes priority, the offer appears only
        // when success is hidden and an exchange exists, and the default display appears only when
        // neither of the other two is active.
        NGUITools.SetActive(m_display_incent_offer, !m_display_incent_success.is_active() && m_reward_incent != null);
        NGUITools.SetActive(m_display_default, !m_display_incent_success.is_active() && !m_display_incent_offer.is_active());
        NGUITools.SetActive(m_display_quest_point, m_reward.RewardSource == RewardSource.QuestDaily);

        if (m_reward.RewardSource.is_video())
        {
            SoundManager.play_sound(SoundType.EventReward_02);
        }
    }

    private void show_animation()
    {
        UIHelper.set_loc(m_label_description, "PHRASE_OPENING_REWARD_CRATE");
        NGUITools.SetActive(m_display_incent_success, false);
        NGUITools.SetActive(m_display_incent_offer, false);
        NGUITools.SetActive(m_display_default, false);
        NGUITools.SetActive(m_display_quest_point, false);
        NGUITools.SetActive(m_widget_currency, false);
        NGUITools.SetActive(m_widget_token, false);
        NGUITools.SetActive(m_widget_vip, false);
        // A zero delay still routes the reveal through wait_to_call, so the handle in
        // m_wait_for_animation is tracked.
        var delay = 0.0f;
        TimeHelper.wait_to_call(this, on_wait_for_animation_complete, ref m_wait_for_animation, delay);
    }

    private void update_currency_pulling()
    {
        // Both pull flags start cleared. Soft and profit-multiplier rewards set the soft flag,
        // Premium, VIP and VIPTime set the premium flag, and every other type leaves both off.
        m_pull_currency_premium = m_pull_currency_soft = false;

        if (m_reward.CurrencyType.is_currency_soft() || m_reward.CurrencyType.is_profit_multiplier())
        {
            m_pull_currency_soft = true;
            return;
        }

        switch (m_reward.CurrencyType)
        {
            case CurrencyType.Premium:
            case CurrencyType.VIP:
            case CurrencyType.VIPTime:
                m_pull_currency_premium = true;
                break;
        }
    }

    private void on_wait_for_animation_complete()
    {
        m_wait_for_animation = null;
        // The reveal display is turned on before show_reward fills in the reward.
        NGUITools.SetActive(m_display_reveal, true);
        show_reward();
    }

    #endregion
}

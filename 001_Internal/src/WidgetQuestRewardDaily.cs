/*
 * Shows one slot of the daily quest reward track, as collected, pending, ready or empty, and
 * stores the currency it granted in SaveSystem so a collected slot can show that reward again
 * later. refresh reads the current reward index and remaining seconds from QuestManager and picks
 * the slot's state. refresh_timer is meant to be called every half second and calls refresh when
 * its countdown reaches zero. on_collect_click claims the reward and saves its currency. The slot
 * that is counting down publishes its timer effect objects through the static properties, so the
 * last slot to write them wins.
 */
using UnityEngine;

/// <summary>
/// Behavior for quest reward daily widget
/// </summary>
public class WidgetQuestRewardDaily : WidgetBase
{
    [SerializeField] private WidgetCurrencyDelta m_widget_currency = null;
    [SerializeField] private UILabel m_label_quest_point = null;
    [SerializeField] private UILabel m_label_timer = null;
    [SerializeField] private GameObject m_display_collected = null;
    [SerializeField] private GameObject m_display_empty = null;
    [SerializeField] private GameObject m_display_pending = null;
    [SerializeField] private GameObject m_display_quest_point = null;
    [SerializeField] private GameObject m_display_ready = null;
    [SerializeField] private GameObject m_display_timer_effects = null;
    [SerializeField] private Transform m_transform_timer_flyoff = null;

    /// <summary>
    /// Assigned in refresh_timer by the current pending slot only; stays at its last value when no
    /// slot counts down.
    /// </summary>
    public static GameObject DisplayTimerEffects { get; private set; }

    public static Transform TransformTimerFlyoff { get; private set; }

    public int Index
    {
        get
        {
            if (m_index == -1)
            {
                // Expects the GameObject name to end in two digits, e.g. a name ending "03" gives
                // 3; a negative parse is raised to 0, and the result is cached in m_index.
                string index = name.Substring(name.Length - 2, 2);
                m_index = Mathf.Max(0, int.Parse(index));
            }
            return m_index;
        }
    }

    private CurrencyDelta m_currency_delta;
    private string m_save_key_currency_type;
    private string m_save_key_amount;
    /// <summary>
    /// Reads and writes go straight to SaveSystem under m_save_key_amount, so the value outlives
    /// the widget; the key is empty until refresh first runs.
    /// </summary>
    private double m_amount
    {
        get { return SaveSystem.get_double(m_save_key_amount, 0.0); }
        set { SaveSystem.set_double(m_save_key_amount, value); }
    }
    private CurrencyType m_currency_type
    {
        get { return SaveSystem.get_enum(m_save_key_currency_type, CurrencyType.Invalid); }
        set { SaveSystem.set_enum(m_save_key_currency_type, value); }
    }
    /// <summary>
    /// -1 means the index has not yet been parsed from the name.
    /// </summary>
    private int m_index = -1;
    /// <summary>
    /// Local countdown, reset from QuestManager on each refresh and lowered by refresh_timer.
    /// </summary>
    private double m_seconds = 0;
    /// <summary>
    /// {0} is the value kind and {1} the slot index, e.g. "Amount" and 3 give
    /// "WidgetQuestRewardDaily::Amount3".
    /// </summary>
    private const string SAVE_KEY_PREFIX = "WidgetQuestRewardDaily::{0}{1}";

    /// <summary>
    /// Claim reward. Binded to button
    /// </summary>
    public void on_collect_click()
    {
        RewardBase reward = QuestManager.get_reward_daily();
        PopupManager.handle_reward(reward, true, UISource.WidgetQuestRewardDailyButtonCollect);
        // A reward that is not a currency reward casts to null, so only the values already saved
        // are used.
        populate_currency((reward as RewardCurrency));
    }

    public override void refresh()
    {
        base.refresh();
        // Keys are built once, on the first refresh, because they depend on Index.
        if (string.IsNullOrEmpty(m_save_key_currency_type))
        {
            m_save_key_currency_type = string.Format(SAVE_KEY_PREFIX, "Currency", Index);
            m_save_key_amount = string.Format(SAVE_KEY_PREFIX, "Amount", Index);
        }
        m_seconds = QuestManager.SecondsRemainingRewardDaily;
        UIHelper.set_value(m_label_quest_point, "+" + QuestManager.NumQuestPointDaily);
        int reward_index = QuestManager.CurrentDailyReward;
        // Collected when every reward has been claimed (-1) or the current reward is past this
        // slot; e.g. with current index 2, slots 0 and 1 are collected.
        NGUITools.SetActive(m_display_collected, reward_index == -1 || reward_index > Index);
        // Any uncollected slot counts as pending while time remains, not only the current one.
        NGUITools.SetActive(m_display_pending, !m_display_collected.activeSelf && m_seconds > 0);
        NGUITools.SetActive(m_display_quest_point, !m_display_collected.activeSelf);
        // Ready only for the current slot, and only once its countdown has expired.
        NGUITools.SetActive(m_display_ready, m_seconds <= 0 && reward_index == Index);
        NGUITools.SetActive(m_display_empty, !m_display_collected.activeSelf && !m_display_pending.activeSelf && !m_display_ready.activeSelf);
        // Collected slots rebuild the reward from saved values; all other slots erase what was
        // saved.
        if (m_display_collected.activeSelf)
        {
            populate_currency();
        }
        else
        {
            clear();
        }
    }

    /// <summary>
    /// Countdown timer. 
    /// Note: each call counts down half a second
    /// </summary>
    public void refresh_timer()
    {
        // Only pending slots count down.
        if (!m_display_pending.activeSelf)
        {
            return;
        }

        // Pending slots other than the current one show a blank timer.
        if (QuestManager.CurrentDailyReward != Index)
        {
            UIHelper.set_value(m_label_timer, string.Empty);
            return;
        }
        DisplayTimerEffects = m_display_timer_effects;
        TransformTimerFlyoff = m_transform_timer_flyoff;
        if (m_seconds <= 0)
        {
            return;
        }

        // Each call removes 0.5 s, e.g. 3.0 becomes 2.5.
        m_seconds -= 0.5f;
        UIHelper.set_timer(m_label_timer, m_seconds);
        if (m_seconds <= 0)
        {
            // Reaching zero re-evaluates the state, which turns the current slot to ready.
            refresh();
        }
    }

    private void clear()
    {
        m_amount = 0;
        m_currency_type = CurrencyType.Invalid;
        m_currency_delta = null;
    }

    private void populate_currency(RewardCurrency reward = null)
    {
        if (reward != null)
        {
            m_currency_type = reward.CurrencyType;
            m_amount = reward.CurrencyDelta.Amount;
        }
        // The delta is built only once and then reused; with nothing saved it stays null and that
        // null is passed on.
        if (m_currency_delta == null && m_currency_type != CurrencyType.Invalid && m_amount > 0)
        {
            m_currency_delta = new CurrencyDelta(m_currency_type, m_amount, CurrencySource.QuestDaily);
        }
        m_widget_currency.populate(m_currency_delta, false);
    }
}

/*
 * List entry that offers to refresh the quest set instead of showing a quest. The skip and token
 * handlers pay QuestManager's refresh price and then refresh the quests. The watch button asks the
 * screen to speed up the refresh, and the timer counts down to the next refresh. populate ignores
 * its data and publishes this entry's effect objects through the static properties.
 */
using UnityEngine;

/// <summary>
/// Behavior for quest refresh widget
/// </summary>
public class WidgetScrollableQuestRefresh : WidgetScrollableQuest
{
    [SerializeField] private GameObject m_display_timer_effects = null;
    [SerializeField] private Transform m_transform_timer_flyoff = null;

    public static GameObject DisplayTimerEffects { get; private set; }

    public static Transform TransformTimerFlyoff { get; private set; }

    /// <summary>
    /// Refresh quests if currency is available
    /// </summary>
    public override void on_skip_click()
    {
        CurrencyDelta price = QuestManager.get_refresh_price();
        // remove_amount returns false when the price cannot be paid; only then does the popup
        // show, and the quests are not refreshed.
        if (!CurrencyManager.remove_amount(price))
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(new object[2] { price, UISource.ScreenQuestsButtonRefresh });
            return;
        }
        QuestManager.refresh_quests(price.CurrencyType);
    }

    public override void on_skip_token_click()
    {
        CurrencyDelta price = QuestManager.get_refresh_price();
        // Same payment as on_skip_click, but a failed payment does nothing else.
        if (!CurrencyManager.remove_amount(price))
        {
            return;
        }
        QuestManager.refresh_quests(price.CurrencyType);
    }

    /// <summary>
    /// Notify screen to request to watch ad to refresh quests
    /// </summary>
    public override void on_watch_video_click()
    {
        // Looked up here because this class's populate never sets it.
        if (m_screen_quests == null)
        {
            m_screen_quests = ScreenManager.get<ScreenQuests>();
        }
        m_screen_quests.on_accelerate_refresh_click();
    }

    /// <summary>
    /// Get the seconds remaining for refresh time
    /// </summary>
    public override void get_seconds()
    {
        m_seconds = QuestManager.SecondsRemainingQuestRefresh;
    }
    
    /// <summary>
    /// The data is ignored and base.populate is not called, so Quest stays null.
    /// </summary>
    public override void populate(object data)
    {
        DisplayTimerEffects = m_display_timer_effects;
        TransformTimerFlyoff = m_transform_timer_flyoff;
        refresh();
    }

    /// <summary>
    /// Refresh info and ui
    /// </summary>
    public override void refresh()
    {
        // Exactly one of the two buttons shows: the token button when a refresh token is owned,
        // otherwise the premium one.
        NGUITools.SetActive(m_button_skip_token, CurrencyManager.has_amount(CurrencyType.TokenQuestRefresh, 1));
        NGUITools.SetActive(m_button_skip, !m_button_skip_token.is_active());
        // Counts unlocked Standard slots minus active ones, e.g. 5 unlocked and 3 active give 2,
        // which picks the plural phrase; 1 or fewer uses the singular phrase.
        int active_quest_count = QuestManager.get_num_unlocked(QuestCategory.Standard) - QuestManager.get_num_active(QuestCategory.Standard);
        if (active_quest_count > 1)
        {
            UIHelper.set_loc(m_label_display_name, "PHRASE_QUEST_REFRESH_NOW_PLURAL", active_quest_count);
        }
        else
        {
            UIHelper.set_loc(m_label_display_name, "PHRASE_QUEST_REFRESH_NOW");
        }
        UIHelper.set_value(m_label_skip_price, QuestManager.get_refresh_price().Amount);
        UIHelper.set_loc(m_label_description, "PHRASE_SPEED_UP", StringHelper.build_timer(QuestManager.SecondsAccelerateRefresh));
        m_button_watch.IsAvailable = QuestManager.IsAvailableAccelerateQuestRefresh;
        // Each refresh restarts the countdown from QuestManager before showing it.
        get_seconds();
        refresh_timer();
    }
}

/*
 * Runs the quest screen: it builds a sorted, scrollable list of quest rows, tracks quest-point
 * progress toward a reward crate, and applies the video-driven speed-ups. build_data sorts the
 * active quests by category rank, then by progress ratio, then by activation time, and creates one
 * pooled row widget per quest, plus a refresh row when standard slots are free. refresh recomputes
 * the point label, the ready and progress displays, the crate widget, the daily reward widgets and
 * the midnight countdown. Click handlers record a pending acceleration flag or quest before
 * calling on_watch_video_click, and a later positive on_incent_complete applies and clears them
 * through process_incent. Listeners set IsDataDirty so that the next refresh rebuilds the rows
 * instead of only updating them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenQuests : ScreenScrollable {
  #region Sort order
  /// <summary>
  /// compare sorts lower values first. All festival categories share rank 2, so festival quests mix
  /// together and are ordered by progress and then by time. Any category missing here makes the
  /// indexer throw KeyNotFoundException during the sort.
  /// </summary>
  private static readonly Dictionary<QuestCategory, int> SORT_ORDER = new Dictionary<QuestCategory, int>(new EnumEqualityComparer<QuestCategory>()) {
    { QuestCategory.Story, 0 },
    { QuestCategory.VideoEvent, 1 },
    { QuestCategory.FestivalChristmas, 2 },
    { QuestCategory.FestivalEaster, 2 },
    { QuestCategory.FestivalFathersDay, 2 },
    { QuestCategory.FestivalHalloween, 2 },
    { QuestCategory.FestivalIndependenceDay, 2 },
    { QuestCategory.FestivalLaborDay, 2 },
    { QuestCategory.FestivalSpring, 2 },
    { QuestCategory.FestivalStPatricks, 2 },
    { QuestCategory.FestivalSummer, 2 },
    { QuestCategory.FestivalSuperBowl, 2 },
    { QuestCategory.FestivalThanksgiving, 2 },
    { QuestCategory.FestivalValentines, 2 },
    { QuestCategory.RarePlatinum, 3 },
    { QuestCategory.RareGold, 4 },
    { QuestCategory.RareSilver, 5 },
    { QuestCategory.RareBronze, 6 },
    { QuestCategory.Standard, 7 },
    { QuestCategory.Invalid, 8 },
  };
  #endregion
  #region Serialized members
  [SerializeField]
  private WidgetFeatureInfo m_widget_probability;

  [SerializeField]
  private WidgetCurrency m_widget_quest_point;

  [SerializeField]
  private WidgetRewardCrate m_widget_reward_crate;

  [SerializeField]
  private Transform m_widget_reward_parent;

  [SerializeField]
  private UIButton m_button_accelerate;

  [SerializeField]
  private UILabel m_label_accelerate;

  [SerializeField]
  private UILabel m_label_quest_points;

  [SerializeField]
  private UILabel m_label_tier_type;

  [SerializeField]
  private UILabel m_label_timer;

  [SerializeField]
  private UISprite m_progress_bar;

  /// <summary>
  /// Fill-amount units per second. At 0.1 an empty bar takes about ten seconds to fill completely.
  /// </summary>
  [SerializeField]
  private float m_progress_fill_speed = 0.1f;

  [SerializeField]
  private GameObject m_display_progress;

  [SerializeField]
  private GameObject m_display_ready;
  #endregion

  /// <summary>
  /// Loaded on first show. refresh and on_timer_changed loop over it without a null check, so they
  /// need on_show_start to have run first.
  /// </summary>
  private WidgetQuestRewardDaily[] m_widgets_reward_daily;
  /// <summary>
  /// Row widgets from the last add_widgets call. They go back to the pool and the list is cleared
  /// on every rebuild; 6 is only the starting capacity.
  /// </summary>
  private List<WidgetScrollable> m_widgets_scrollable = new List<WidgetScrollable>(6);

  private Coroutine m_coroutine_fill;
  private Coroutine m_coroutine_incent;

  /// <summary>
  /// Quest to complete by video, consumed and cleared in process_incent.
  /// </summary>
  private Quest m_pending_quest;

  /// <summary>
  /// Static flags that choose which speed-up the next incent completion applies. incent_coroutine
  /// also reads them to pick the duration and effect anchors.
  /// </summary>
  public static bool IsPendingAccelerateRefresh { get; private set; }
  public static bool IsPendingAccelerateReward { get; private set; }

  public WidgetCurrency WidgetQuestPoint { get { return m_widget_quest_point; } }

  public void on_accelerate_click() {
    IsPendingAccelerateReward = true;
    on_watch_video_click();
  }

  public void on_accelerate_refresh_click() {
    IsPendingAccelerateRefresh = true;
    on_watch_video_click();
  }

  public void on_collect_click() {
    double points_required = QuestManager.get_quest_points_required();
    if (!CurrencyManager.remove_amount(CurrencyType.QuestPoint, points_required, CurrencySource.QuestCrate)) {
      return;
    }

    RewardBase reward = QuestManager.get_reward();
    PopupManager.handle_reward(reward, true, UISource.ScreenQuestsButtonCollect);
  }

  public void on_probability_click() {
    m_widget_probability.set_info(RewardManager.get_probability_info(QuestManager.TierTypeReward, true));
  }

  public void on_watch_quest_click(Quest quest) {
    m_pending_quest = quest;
    on_watch_video_click();
  }

  /// <summary>
  /// Rejects zero or negative points with false. A running incent sequence is stopped and
  /// restarted. If the GameObject is inactive in the hierarchy, the coroutine path is skipped and
  /// process_incent runs at once with no effects.
  /// </summary>
  public override bool on_incent_complete(int points = 0) {
    if (points <= 0) {
      return false;
    }

    if (m_coroutine_incent != null) {
      TimeHelper.stop_coroutine(this, ref m_coroutine_incent);
    }
    if (gameObject.activeInHierarchy) {
      TimeHelper.start_coroutine(this, incent_coroutine(), ref m_coroutine_incent);
    } else {
      process_incent();
    }
    return true;
  }

  public override void refresh() {
    base.refresh();

    // Current points are capped at the requirement, so with 150 points and 100 required the label
    // reads 100/100 and the ready display turns on.
    int max_points = (int)QuestManager.get_quest_points_required();
    int current_points = (int)Mathf.Min((int)CurrencyManager.get_amount(CurrencyType.QuestPoint), max_points);

    // For non-existent reward.
    NGUITools.SetActive(m_button_accelerate, QuestManager.SecondsRemainingRewardDaily > 0 && QuestManager.CurrentDailyReward != -1);

    NGUITools.SetActive(m_display_ready, current_points >= max_points);
    // Reads activeSelf, so it must come after the ready display is set; the two displays are
    // always opposite.
    NGUITools.SetActive(m_display_progress, !m_display_ready.activeSelf);

    // Tier level.
    UIHelper.set_loc(m_label_accelerate, "PHRASE_SPEED_UP", StringHelper.build_timer(QuestManager.SecondsAccelerateReward));
    UIHelper.set_loc(m_label_tier_type, "PHRASE_CRATE", StringCache.DISPLAY_NAMES_TIER_TYPE[QuestManager.TierTypeReward]);
    UIHelper.set_value(m_label_quest_points, string.Format("{0}/{1}", current_points, max_points));

    m_widget_reward_crate.populate(QuestManager.TierTypeReward);
    m_button_accelerate.IsAvailable = QuestManager.IsAvailableAccelerateRewardDaily;

    if (m_display_ready.activeSelf) {
      m_widget_reward_crate.play_idle_animation();
    }

    for (int i = 0; i < m_widgets_reward_daily.Length; ++i) {
      m_widgets_reward_daily[i].refresh();
    }

    // Every entry was created through a WidgetScrollableQuest variable in add_widgets, so the cast
    // holds.
    for (int i = 0; i < m_widgets_scrollable.Count; ++i) {
      WidgetScrollableQuest widget = m_widgets_scrollable[i] as WidgetScrollableQuest;
      widget.get_seconds();
    }

    // Update currency amount.
    TimeHelper.stop_coroutine(this, ref m_coroutine_fill);
    // Snaps the bar to the exact ratio after stopping any fill animation. The Max(1, …) guards
    // against a zero requirement. The ratio uses the uncapped amount, so 150 of 100 gives 1.5.
    m_progress_bar.fillAmount = (float)(CurrencyManager.get_amount(CurrencyType.QuestPoint) / System.Math.Max(1, QuestManager.get_quest_points_required()));
    start_timer(m_label_timer);
  }

  /// <summary>
  /// Screen managed show/hide.
  /// </summary>
  protected override void on_show_start() {
    base.on_show_start();

    if (m_widgets_reward_daily == null) {
      m_widgets_reward_daily = GameHelper.get_sorted_components_in_direct_children<WidgetQuestRewardDaily>(m_widget_reward_parent);
    }

    // Clears the daily-reward speed-up flag each time the screen opens.
    IsPendingAccelerateReward = false;
    NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);

    refresh();
  }

  /// <summary>
  /// Screen managed show/hide.
  /// </summary>
  protected override void on_dismiss_start() {
    base.on_dismiss_start();

    // Rebuild the next time we open this screen.
    IsDataDirty = true;
    m_coroutine_fill = null;
  }

  #region Listeners

  /// <summary>
  /// Each subscription here has a matching removal in remove_listeners; keep the two lists in step.
  /// </summary>
  protected override void add_listeners() {
    base.add_listeners();

    Main.on_main_midnight_updated_event += on_main_midnight_updated_listener;
    Main.on_main_unpause_event += on_main_unpause_listener;
    Currency.on_currency_quest_point_changed_event += on_currency_quest_point_changed_listener;
    PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
    RewardBase.on_reward_claim_event += on_reward_claim_listener;
    QuestManager.on_quest_selected_event += on_quest_selected_listener;
  }

  protected override void remove_listeners() {
    base.remove_listeners();

    Main.on_main_midnight_updated_event -= on_main_midnight_updated_listener;
    Main.on_main_unpause_event -= on_main_unpause_listener;
    Currency.on_currency_quest_point_changed_event -= on_currency_quest_point_changed_listener;
    PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
    RewardBase.on_reward_claim_event -= on_reward_claim_listener;
    QuestManager.on_quest_selected_event -= on_quest_selected_listener;
  }

  #endregion
  #region ScreenScrollable

  /// <summary>
  /// Sorts the list from QuestManager.ActiveQuests in place, clears the dirty flag, then builds
  /// rows in that same order. It passes HabitatType.Invalid, so no locked row is added from here.
  /// </summary>
  protected override ISortable[] build_data() {
    List<Quest> data = QuestManager.ActiveQuests;
    data.Sort(compare);

    IsDataDirty = false;

    add_widgets(data, HabitatType.Invalid);
    return data.ToArray();
  }

  /// <summary>
  /// The countdown always targets midnight, and its completion forces a rebuild.
  /// </summary>
  protected override double get_timer_seconds(UILabel label) {
    return Main.SecondsUntilMidnight;
  }

  protected override void on_timer_changed(UILabel label, double seconds) {
    base.on_timer_changed(label, seconds);

    // The timer label shows only while CurrentDailyReward is -1, the same value refresh uses to
    // hide the accelerate button. It wraps text the base call has just written, so
    // base.on_timer_changed must run first.
    if (QuestManager.CurrentDailyReward == -1) {
      NGUITools.SetActive(m_label_timer, true);
      UIHelper.set_loc(m_label_timer, "PHRASE_NEXT_GIFT_TIMER", m_label_timer.text);
    } else {
      NGUITools.SetActive(m_label_timer, false);
    }

    for (int i = 0; i < m_widgets_reward_daily.Length; ++i) {
      m_widgets_reward_daily[i].refresh_timer();
    }

    for (int i = 0; i < m_widgets_scrollable.Count; ++i) {
      WidgetScrollableQuest widget = m_widgets_scrollable[i] as WidgetScrollableQuest;
      widget.refresh_timer();
    }
  }

  protected override void on_timer_complete(UILabel label) {
    base.on_timer_complete(label);

    IsDataDirty = true;
    refresh();
  }
  #endregion

  /// <summary>
  /// Builds one pooled row per quest, choosing the prefab by category. Festival categories have no
  /// case in the switch, so the IsFestival check below supplies their widget.
  /// </summary>
  private void add_widgets(List<Quest> data, HabitatType habitat_type) {
    for (int i = 0; i < m_widgets_scrollable.Count; ++i) {
      m_widgets_scrollable[i].return_to_pool(true);
    }
    m_widgets_scrollable.Clear();
    WidgetScrollableQuest widget = null;

    Transform parent = m_scrollable_base.GridTransform;

    int data_index = 0;
    int standard_index = 0;
    // For example, with 3 standard slots unlocked and 2 standard quests active, standard_index
    // ends at 2 and a refresh row is appended.
    int max_standard_quests = QuestManager.get_num_unlocked(QuestCategory.Standard);
    for (int i = 0, count = data.Count; i < count; ++i) {
      Quest quest = data[i];

      switch (quest.QuestCategory) {
      case QuestCategory.RareBronze:
        widget = ResourceManager.create<WidgetScrollableQuestRareBronze>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareBronze>(), parent);
        break;
      case QuestCategory.RareSilver:
        widget = ResourceManager.create<WidgetScrollableQuestRareSilver>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareSilver>(), parent);
        break;
      case QuestCategory.RareGold:
        widget = ResourceManager.create<WidgetScrollableQuestRareGold>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareGold>(), parent);
        break;
      case QuestCategory.RarePlatinum:
        widget = ResourceManager.create<WidgetScrollableQuestRarePlatinum>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRarePlatinum>(), parent);
        break;
      case QuestCategory.Standard:
        widget = ResourceManager.create<WidgetScrollableQuestStandard>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestStandard>(), parent);
        ++standard_index;
        break;
      case QuestCategory.Story:
        widget = ResourceManager.create<WidgetScrollableQuestStory>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestStory>(), parent);
        break;
      case QuestCategory.VideoEvent:
        widget = ResourceManager.create<WidgetScrollableQuestEvent>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestEvent>(), parent);
        break;
      }

      if (quest.IsFestival) {
        widget = ResourceManager.create<WidgetScrollableQuestFestival>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestFestival>(), parent);
      }

      m_widgets_scrollable.Add(widget);
      // Names are two-digit indices such as 00, 07 and 12, so as strings they sort in creation
      // order up to 99.
      widget.name = (data_index++).ToString("00");
    }

    // build_data always passes Invalid, so the locked row is only added by other callers.
    if (habitat_type != HabitatType.Invalid) {
      widget = ResourceManager.create<WidgetScrollableQuestLocked>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestLocked>(), parent);
      m_widgets_scrollable.Add(widget);
      widget.name = (data_index++).ToString("00");
      widget.populate(habitat_type);
    }

    if (standard_index < max_standard_quests) {
      widget = ResourceManager.create<WidgetScrollableQuestRefresh>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRefresh>(), parent);
      m_widgets_scrollable.Add(widget);
      widget.name = (data_index++).ToString("00");
    }
  }

  /// <summary>
  /// Starts coroutine to lerp the progress bar.
  /// </summary>
  private void fill_progress_bar() {
    // Stopping before starting keeps at most one fill animation running.
    TimeHelper.stop_coroutine(this, ref m_coroutine_fill);
    TimeHelper.start_coroutine(this, fill_progress_bar_coroutine(), ref m_coroutine_fill);
  }

  /// <summary>
  /// Example: two Standard quests at 5/10 and 3/4 give ratios 0.5 and 0.75, so the second sorts
  /// first. The tie check compares raw Progress, so 2/4 against 5/10 compares as equal by ratio and
  /// returns 0.
  /// </summary>
  private int compare(Quest a, Quest b) {
    int a_order = SORT_ORDER[a.QuestCategory];
    int b_order = SORT_ORDER[b.QuestCategory];

    if (a_order == b_order) {
      if (a.Progress == b.Progress) {
        // If the progress is also the same, newest first.
        return b.TimeActivated.CompareTo(a.TimeActivated);
      } else {
        // Highest progress % first.
        double a_percentage = a.Progress / a.Goal;
        return (b.Progress / b.Goal).CompareTo(a_percentage);
      }
    } else {
      return a_order.CompareTo(b_order);
    }
  }

  /// <summary>
  /// Applies every pending action; both speed-ups and a quest completion can happen in one call. It
  /// then clears all pending state and refreshes.
  /// </summary>
  private void process_incent() {
    if (IsPendingAccelerateReward) {
      QuestManager.accelerate_reward_daily();
    }

    if (IsPendingAccelerateRefresh) {
      QuestManager.accelerate_quest_refresh();
    }

    if (m_pending_quest != null) {
      m_pending_quest.complete_now_video();
    }
    m_pending_quest = null;

    IsPendingAccelerateReward = false;
    IsPendingAccelerateRefresh = false;

    refresh();
  }

  #region Coroutines

  /// <summary>
  /// Coroutine gradually fills up the progress bar to the desired amount.
  /// </summary>
  /// <returns>Coroutine.</returns>
  private IEnumerator fill_progress_bar_coroutine() {
    // The target is fixed when the coroutine starts. The last frame's step can overshoot it, and
    // the refresh at the end sets the exact ratio. The sound plays only when the points cover the
    // requirement.
    float target_fill = (float)(CurrencyManager.get_amount(CurrencyType.QuestPoint) / System.Math.Max(1, QuestManager.get_quest_points_required()));
    while (m_progress_bar.fillAmount < target_fill && m_progress_bar.fillAmount != 1) {
      yield return null;
      m_progress_bar.fillAmount += m_progress_fill_speed * Time.deltaTime;
    }
    if (target_fill >= 1) {
      SoundManager.play_sound(SoundType.UICheckBoxSlam);
    }
    refresh();
    m_coroutine_fill = null;
  }

  /// <summary>
  /// Input stays disabled for the whole sequence. The duration, effects and flyoff origin are read
  /// before process_incent, because process_incent clears the refresh flag that chooses them.
  /// </summary>
  private IEnumerator incent_coroutine() {
    disable_input(this);

    double seconds = IsPendingAccelerateRefresh ? QuestManager.SecondsAccelerateRefresh : QuestManager.SecondsAccelerateReward;
    GameObject display_timer_effects = IsPendingAccelerateRefresh ? WidgetScrollableQuestRefresh.DisplayTimerEffects : WidgetQuestRewardDaily.DisplayTimerEffects;
    Transform flyoff_origin = IsPendingAccelerateRefresh ? WidgetScrollableQuestRefresh.TransformTimerFlyoff : WidgetQuestRewardDaily.TransformTimerFlyoff;

    yield return TimeHelper.WAIT_FOR_SECOND;
    process_incent();
    NGUITools.SetActive(display_timer_effects, true);

    yield return TimeHelper.WAIT_FOR_DECISECOND;
    // The flyoff shows the skipped time as a negative timer string.
    FlyoffManager.show_flyoff<FlyoffTextUpCurrency>(new Choreography.Options {
      BezierOptions = {
        Start = flyoff_origin
      },
      Text = "-" + StringHelper.build_timer(seconds)
    });

    yield return TimeHelper.WAIT_FOR_SECOND;
    NGUITools.SetActive(display_timer_effects, false);

    enable_input(this);
    m_coroutine_incent = null;
  }
  #endregion
  #region Listeners

  /// <summary>
  /// Sets the dirty flag before the base call, so any refresh the base triggers rebuilds the rows.
  /// </summary>
  protected override void on_main_midnight_updated_listener() {
    IsDataDirty = true;
    base.on_main_midnight_updated_listener();
  }

  protected override void on_main_unpause_listener() {
    IsDataDirty = true;
    base.on_main_unpause_listener();
  }

  protected override void on_popup_dismiss_listener(PopupBase popup) {
    base.on_popup_dismiss_listener(popup);
    refresh();
  }

  /// <summary>
  /// Any change in quest points animates the bar instead of snapping it.
  /// </summary>
  private void on_currency_quest_point_changed_listener(Currency currency, double delta, CurrencySource source) {
    fill_progress_bar();
  }

  /// <summary>
  /// Only quest rewards trigger a rebuild; all others are ignored.
  /// </summary>
  private void on_reward_claim_listener(RewardBase reward) {
    if (!reward.IsQuest) {
      return;
    }

    IsDataDirty = true;
    refresh();
  }

  private void on_quest_selected_listener() {
    IsDataDirty = true;
    refresh();
  }

  #endregion
}

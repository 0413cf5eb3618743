/*
 * Spawns flyoff animations into UI or world panel roots and tells callers how long they will run,
 * so rewards, text and widget updates can be timed. Base durations, currency links and bonus flags
 * for each flyoff type are cached lazily in static dictionaries by creating one sample flyoff and
 * returning it to the pool. Currency flyoffs choose a target widget from whichever screen or popup
 * is open and may pause it until the first flyoff lands. They then queue it in s_resolve_widgets
 * so one deferred callback can restore its parent. Awake must fill s_panel_transforms before any
 * depth lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlyoffManager : ManagerSingleton<FlyoffManager> {
  // DATA ======================================================================
  public const float SPAWN_DELAY = 0.075f;

  /// <summary>
  /// Extra seconds added to the currency text flyoff's delay when its flyoff type is registered as
  /// bonus.
  /// </summary>
  private const float BONUS_TEXT_DELAY = 1.00f;
  /// <summary>
  /// Exponent, cap and linear threshold of the curve in get_flyoff_count that turns an amount into
  /// a spawn count.
  /// </summary>
  private const float COUNT_EXPONENT = 0.55f;
  private const int COUNT_MAX = 10;
  private const int COUNT_LINEAR_CAP = 5;

  /// <summary>
  /// Near-zero scale that toggle_depth applies to a panel root to hide it without deactivating
  /// anything.
  /// </summary>
  private static readonly Vector3 HIDDEN_SCALE = new Vector3(0.0001f, 0.0001f, 0.0001f);

  /// <summary>
  /// Panel roots assigned in the Inspector, which Awake copies into s_panel_transforms for the UI
  /// and World depths.
  /// </summary>
  [SerializeField]
  private Transform m_panel_transform_ui;
  [SerializeField]
  private Transform m_panel_transform_world;

  // LOGIC =====================================================================
  // flyoff length
  public static float get_flyoff_duration<T>(int amount = 1) where T : FlyoffBase {
    // Registers T on first use. If registration could not create a sample, no duration is stored
    // and the TryGetValue below yields -1. The result is the base duration plus one SPAWN_DELAY
    // per spawn, so a base of 1.2 with amount 3 gives 1.2 + 0.225 = 1.425.
    var type = typeof(T);
    if (!s_durations.ContainsKey(type)) {
      register_flyoff<T>();
    }

    float duration = 0.0f;
    if (!s_durations.TryGetValue(type, out duration)) { return -1; }

    return duration + amount * SPAWN_DELAY;
  }

  // is flyoff visible on screen
  public static bool is_active<T>(FlyoffDepth flyoff_depth) where T : FlyoffBase {
    // The indexer needs Awake to have stored this depth; an absent key throws rather than
    // returning null.
    var root = s_panel_transforms[flyoff_depth];
    if (root == null) return false;

    // Enumerating a Transform visits direct children only. Inactive children are skipped, so only
    // active instances of T count.
    foreach (var child in root) {
      var child_transform = child as Transform;

      if (!child_transform.gameObject.activeSelf) {
        continue;
      }

      var flyoff = child_transform.GetComponent<T>();
      if (flyoff != null) {
        return true;
      }
    }

    return false;
  }
  public static bool is_active(CurrencyType currency_type, FlyoffDepth flyoff_depth) {
    // Checked first because Awake stores only UI and World, so an Invalid lookup would throw.
    if (flyoff_depth == FlyoffDepth.Invalid) {
      return false;
    }

    var root = s_panel_transforms[flyoff_depth];
    if (root == null) return false;

    foreach (var child in root) {
      var child_transform = child as Transform;

      if (!child_transform.gameObject.activeSelf) {
        continue;
      }

      // Matches any active FlyoffCurrency child whose CurrencyType equals the requested one,
      // whatever its concrete type.
      var flyoff = child_transform.GetComponent<FlyoffCurrency>();
      if (flyoff != null && flyoff.CurrencyType == currency_type) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Delta overload; a null delta or requester returns null before the currency type is read.
  /// </summary>
  public static WidgetCurrency prep_currency_flyoffs(MonoBehaviour requester, CurrencyDelta currency_delta) {
    if (requester == null || currency_delta == null) {
      return null;
    }

    return prep_currency_flyoffs(requester, currency_delta.CurrencyType);
  }
  public static WidgetCurrency prep_currency_flyoffs(MonoBehaviour requester, CurrencyType currency_type) {
    if (requester == null || currency_type == CurrencyType.Invalid) {
      return null;
    }

    // If no screen or HUD widget is found, the currency is marked unlocked on HUDTop and the
    // widget is fetched again with the extra flag set.
    var widget = get_widget(currency_type);
    if (widget == null) {
      HUDTop.set_unlocked(currency_type, true);
      widget = HUD.Top.get_widget(currency_type, true);     // this unlocks the widget
    }
    if (widget == null) {
      return null;
    }

    // Hidden widgets are shown before flyoffs target them.
    if (!widget.is_active()) {
      widget.show(false);
    }

    // Pausing is skipped when the widget is already paused or a UI flyoff of this currency is
    // still active, so one burst holds a single pause. The finish handler on the first flyoff in
    // show_currency_flyoffs<T> unpauses it.
    if (!widget.IsPaused && !is_active(currency_type, FlyoffDepth.UI)) {     // pause may only be within this frame
      widget.pause(requester);
    }

    return widget;
  }

  // bonus text
  // for maintaining central bonus list
  public static void register_bonus(Type type) {
    // This is a plain list, so a type registered twice appears twice; lookups only use Contains.
    s_bonus_types.Add(type);
  }

  // flyoff length
  public static void register_duration(Type type, float duration) {
    // Overwrites any earlier value. Stored durations exclude SPAWN_DELAY, which
    // get_flyoff_duration adds.
    s_durations[type] = duration;
  }

  // currency flyoff to resource type
  public static void register_resource(Type type, CurrencyType currency_type) {
    s_flyoff_to_currency[type] = currency_type;
  }

  // candy
  public static float show_candy_flyoff<T>(MonoBehaviour requester, CandyDefinition definition, Choreography.Options options) where T : FlyoffCandy {
    // A null options returns 0 and spawns nothing.
    if (options == null) return 0;

    T flyoff = null;

    // Start and End are read as Transforms, so other object types become null. Because options is
    // passed on unchanged, only delay matters downstream, where it feeds pull_to_foreground.
    var start = (options != null) ? options.BezierOptions.Start as Transform : null;
    var end = (options != null) ? options.BezierOptions.End as Transform : null;
    float delay = (options != null) ? options.ShowDelay : 0;

    float egg_flyoff_duration = show_candy_egg_flyoffs<T>(out flyoff, requester, delay, start, end, options);

    if (flyoff != null) {
      // The flyoff is null when requester was null; otherwise it is populated after play has been
      // called.
      flyoff.populate(definition);
    }

    return egg_flyoff_duration;
  }
  /// <summary>
  /// Default options are built from these parameters inside show_candy_egg_flyoffs; end falls back
  /// to the destination of the queued-objects widget.
  /// </summary>
  public static float show_candy_flyoff<T>(MonoBehaviour requester, CandyDefinition definition, float delay = 0, Transform start = null, Transform end = null) where T : FlyoffCandy {
    T flyoff = null;
    float egg_flyoff_duration = show_candy_egg_flyoffs<T>(out flyoff, requester, delay, start, end);

    if (flyoff != null) {
      flyoff.populate(definition);
    }

    return egg_flyoff_duration;
  }

  // candy box
  public static float show_candy_box_flyoff(MonoBehaviour requester, Choreography.Options options) {
    FlyoffCandyBox flyoff = null;
    // The named argument leaves delay at 0 and start and end null, so the given options drive the
    // flyoff.
    return show_candy_egg_flyoffs<FlyoffCandyBox>(out flyoff, requester, options: options);
  }

  // generic currency
  public static float show_currency_flyoffs(MonoBehaviour requester, CurrencyDelta delta, float delay = 0, Transform start = null) {
    // A null requester or delta returns 0; the amount check happens in the overload.
    if (requester == null || delta == null) {
      return 0.0f;
    }

    return show_currency_flyoffs(requester, delta.CurrencyType, delta.Amount, delay, start);
  }
  public static float show_currency_flyoffs(MonoBehaviour requester, CurrencyType currency_type, double amount, float delay = 0, Transform start = null, bool add_duration_text = false) {
    // Nothing is spawned for a null requester, a non-positive amount or an Invalid currency, and
    // input is left untouched.
    if (requester == null || amount <= 0 || currency_type == CurrencyType.Invalid) {
      return 0.0f;
    }

    float duration = 0;

    // UI input is blocked on the requester's UIBase while flyoffs run; that UIBase is the
    // requester itself or its nearest UIBase parent. Input is re-enabled after the returned
    // duration.
    var ui_base = (requester is UIBase ? requester : NGUITools.FindInParents<UIBase>(requester.transform)) as UIBase;
    HUD.Top.disable_input(ui_base);

    // Maps each currency to its flyoff type. The default branch covers the premium and festival
    // categories; any other currency spawns nothing and keeps duration 0.
    switch (currency_type) {
    case CurrencyType.CrateKey:                 duration = show_currency_flyoffs<FlyoffCrateKey>(requester, amount, delay, start); break;

    case CurrencyType.Soft:                     duration = show_currency_flyoffs<FlyoffCurrencySoft>(requester, amount, delay, start); break;
    case CurrencyType.Perk:                     duration = show_currency_flyoffs<FlyoffCurrencyPerk>(requester, amount, delay, start); break;
    case CurrencyType.ProfitMultiplier:         duration = show_currency_flyoffs<FlyoffProfitMultiplier>(requester, amount, delay, start); break;
    case CurrencyType.QuestPoint:               duration = show_currency_flyoffs<FlyoffQuestPoint>(requester, amount, delay, start); break;

    case CurrencyType.TokenFortuneWheel:        duration = show_currency_flyoffs<FlyoffTokenFortuneWheel>(requester, amount, delay, start); break;
    case CurrencyType.TokenGachaBronze:         duration = show_currency_flyoffs<FlyoffTokenGachaBronze>(requester, amount, delay, start); break;
    case CurrencyType.TokenGachaSilver:         duration = show_currency_flyoffs<FlyoffTokenGachaSilver>(requester, amount, delay, start); break;
    case CurrencyType.TokenGachaGold:           duration = show_currency_flyoffs<FlyoffTokenGachaGold>(requester, amount, delay, start); break;
    case CurrencyType.TokenProductCurrencySoft: duration = show_currency_flyoffs<FlyoffTokenProductCurrencySoft>(requester, amount, delay, start); break;
    case CurrencyType.TokenProfitBoost:         duration = show_currency_flyoffs<FlyoffTokenProfitBoost>(requester, amount, delay, start); break;
    case CurrencyType.TokenQuest:               duration = show_currency_flyoffs<FlyoffTokenQuest>(requester, amount, delay, start); break;
    case CurrencyType.TokenQuestRefresh:        duration = show_currency_flyoffs<FlyoffTokenQuestRefresh>(requester, amount, delay, start); break;

    case CurrencyType.VIP:                      duration = show_currency_flyoffs<FlyoffVIP>(requester, amount, delay, start); break;
    case CurrencyType.VIPTime:                  duration = show_currency_flyoffs<FlyoffVIPTime>(requester, amount, delay, start); break;
    case CurrencyType.XP:                       duration = show_currency_flyoffs<FlyoffXP>(requester, amount, delay, start); break;

    default:
      if (currency_type.is_currency_premium())        duration = show_currency_flyoffs<FlyoffCurrencyPremium>(requester, amount, delay, start);
      else if (currency_type.is_currency_festival())  duration = show_currency_flyoffs<FlyoffCurrencyFestival>(requester, amount, delay, start);
      break;
    }

    // Adds one text flyoff's length (its base plus one SPAWN_DELAY) to the reported time. The text
    // itself is already spawned by the generic overload.
    if (add_duration_text) {
      duration += get_flyoff_duration<FlyoffTextUpCurrency>();
    }

    // enable_input is called for every disable_input above, passing the final duration, which may
    // be 0.
    HUD.Top.enable_input(ui_base, duration);

    return duration;
  }
  /// <summary>
  /// Generic currency path. It registers T if needed, returns -1 when T has no currency type, then
  /// targets the widget chosen by get_widget.
  /// </summary>
  public static float show_currency_flyoffs<T>(MonoBehaviour requester, double amount, float delay = 0, object start = null, bool show_text = true) where T : FlyoffCurrency {
    var type = typeof(T);

    if (!s_flyoff_to_currency.ContainsKey(type)) {
      register_flyoff<T>();
    }

    var currency_type = CurrencyType.Invalid;
    if (!s_flyoff_to_currency.TryGetValue(type, out currency_type)) { return -1; }

    var widget = get_widget(currency_type);

    if (widget != null) {
      // The widget is brought forward for the same delay the flyoffs wait before starting.
      widget.pull_to_foreground(delay);

      if (!widget.IsPaused && !is_active(currency_type, FlyoffDepth.UI)) {   // pause may only be within this frame
        widget.pause(requester);
      }
    }

    // Amount 20 becomes 10 spawns, so duration is the base plus 10 x 0.075 = base + 0.75.
    int count = get_flyoff_count(amount);
    float duration = get_flyoff_duration<T>(count);

    var is_festival = currency_type.is_currency_festival();

    if (show_text) {
      // The text waits until the last flyoff should be done (duration + delay), plus
      // BONUS_TEXT_DELAY for bonus types, and starts from the widget's text origin.
      show_flyoff<FlyoffTextUpCurrency>(get_resource_text_options<T>(widget, currency_type, amount, duration + delay));
    }

    // One Options object is reset and refilled for every spawn rather than allocated per flyoff.
    Choreography.Options options = new Choreography.Options();
    for (int i = 0; i < count; i++) {
      options.reset();

      options.ShowDelay = delay;
      options.BezierOptions.Start = start;
      // Without a widget, End is null; festival targets are flagged as moving.
      options.BezierOptions.End = widget == null ? null : widget.FlyoffDestination;
      options.BezierOptions.IsEndMoving = is_festival;

      // Only the first flyoff carries the unpause handler, so the widget is released as soon as
      // that one finishes.
      if (i == 0 && widget != null) {
        options.BezierOptions.OnFinishedEvent += () => {
          widget.unpause(requester);
        };
      }

      show_flyoff<T>(options);

      // Staggers spawns: delay 0 with 3 spawns starts them at 0, 0.075 and 0.15.
      delay += SPAWN_DELAY;
    }

    // defer flyoff widget parent restoration
    s_resolve_widgets.add_unique(widget);

    // Parent restoration waits for the flyoffs plus the text flyoff when shown, and shares
    // s_wait_to_resolve_widgets with the candy and egg path. A null widget entry is ignored there
    // by resolve_widget_depth. The returned duration excludes the text and the starting delay.
    wait_to_call(on_wait_to_resolve_widgets, ref s_wait_to_resolve_widgets, (duration + (show_text ? get_flyoff_duration<FlyoffTextUpCurrency>() : 0.0f)));

    return duration;
  }

  // egg
  public static float show_egg_flyoff<T>(MonoBehaviour requester, EggDefinition definition, Choreography.Options options) where T : FlyoffEgg {
    // Same as the candy overload, except pull_to_foreground always gets delay 0 here.
    if (options == null) return 0;

    T flyoff = null;

    var start = (options != null) ? options.BezierOptions.Start as Transform : null;
    var end = (options != null) ? options.BezierOptions.End as Transform : null;

    float egg_flyoff_duration = show_candy_egg_flyoffs<T>(out flyoff, requester, 0, start, end, options);

    if (flyoff != null) {
      flyoff.populate(definition);
    }

    return egg_flyoff_duration;
  }
  /// <summary>
  /// Spawns without populating any definition.
  /// </summary>
  public static float show_egg_flyoff<T>(MonoBehaviour requester, float delay = 0, Transform start = null, Transform end = null) where T : FlyoffEgg {
    T flyoff = null;
    float egg_flyoff_duration = show_candy_egg_flyoffs<T>(out flyoff, requester, delay, start, end);
    return egg_flyoff_duration;
  }
  public static float show_egg_flyoff<T>(MonoBehaviour requester, EggDefinition definition, float delay = 0, Transform start = null, Transform end = null) where T : FlyoffEgg {
    T flyoff = null;
    float egg_flyoff_duration = show_candy_egg_flyoffs<T>(out flyoff, requester, delay, start, end);

    if (flyoff != null) {
      flyoff.populate(definition);
    }

    return egg_flyoff_duration;
  }

  // raw flyoff
  public static float show_flyoffs<T>(Choreography.Options options_template, int count, float delay = 0)  where T : FlyoffBase {
    // The requested count goes through the same curve, so 20 gives 10 spawns at delay, delay +
    // 0.075, up to delay + 0.675, and the duration for 10.
    count = get_flyoff_count(count);

    for (int i = 0; i < count; i++) {
      var options = options_template;
      options.ShowDelay = delay;

      show_flyoff<T>(options);

      delay += SPAWN_DELAY;
    }

    return get_flyoff_duration<T>(count);
  }
  public static float show_flyoff<T>(Choreography.Options options) where T : FlyoffBase {
    T flyoff = null;
    return show_flyoff<T>(options, out flyoff);
  }
  public static float show_flyoff<T>(Choreography.Options options, out T flyoff) where T : FlyoffBase {
    // Creates a T via instantiate, starts it, and returns the duration for a single spawn, which
    // includes one SPAWN_DELAY.
    flyoff = instantiate<T>();
    flyoff.play(options);
    return get_flyoff_duration<T>();
  }

  // skip
  public static event Action on_flyoff_skip_event = null;
  /// <summary>
  /// Copies the event to a local before the null check so the checked delegate is the one invoked.
  /// </summary>
  public static void skip_all() {
    var del = on_flyoff_skip_event;
    if (del != null) del();
  }

  // visibility
  public static void toggle_all_depths(bool visible) {
    // Toggles only UI and World; Invalid has no root.
    toggle_depth(FlyoffDepth.UI, visible);
    toggle_depth(FlyoffDepth.World, visible);
  }
  public static void toggle_depth(FlyoffDepth flyoff_depth, bool visible) {
    if (flyoff_depth == FlyoffDepth.Invalid) {
      return;
    }

    var root = s_panel_transforms[flyoff_depth];
    // Scaling instead of deactivating keeps the children active, so is_active still reports hidden
    // flyoffs.
    root.localScale = visible ? Vector3.one : HIDDEN_SCALE;
  }

  // PRIVATE ===================================================================
  private static float show_candy_egg_flyoffs<T>(out T flyoff, MonoBehaviour requester, float delay = 0, Transform start = null, Transform end = null, Choreography.Options options = null) where T : FlyoffBase {
    // The out value is cleared first so the early return leaves it null.
    flyoff = null;

    if (requester == null) {
      return 0.0f;
    }

    // The HUD queued-objects widget is always foregrounded and queued for restoration. It is used
    // as End only when neither options nor end is given.
    var widget = HUD.Top.WidgetQueuedObjects;

    if (widget != null) {
      widget.pull_to_foreground(delay);
    }

    // Caller options are used unchanged; delay, start and end only build this fallback.
    if (options == null) {
      options = new Choreography.Options();
      options.ShowDelay = delay;
      options.BezierOptions.Start = start;
      options.BezierOptions.End = end != null ? end : widget.FlyoffDestination;
    }

    show_flyoff<T>(options, out flyoff);

    // This is a single spawn, so the result is the base duration plus one SPAWN_DELAY.
    float duration = get_flyoff_duration<T>();

    // defer flyoff widget parent restoration
    s_resolve_widgets.add_unique(widget);

    // Restoration of the queued-objects widget waits for this flyoff's duration.
    wait_to_call(on_wait_to_resolve_widgets, ref s_wait_to_resolve_widgets, duration);

    return duration;
  }

  // widget
  private static WidgetCurrency get_widget(CurrencyType currency_type) {
    // Checks run in priority order. The purchase-success popup sends Premium and VIP to the
    // Premium HUD widget. While the fortune wheel screen is open, any currency not resolved above
    // goes to one of its widgets. Example: VIP with no popup or fortune wheel but the shop open
    // returns the shop's WidgetVIP; with the shop closed it returns the Premium HUD widget.
    var popup_successful = PopupManager.get<PopupPurchaseSuccessful>();
    if (popup_successful != null) {
      switch (currency_type) {
      case CurrencyType.Premium:
      case CurrencyType.VIP:
        return HUD.Top.get_widget(CurrencyType.Premium);
      }
    }

    if (currency_type == CurrencyType.QuestPoint) {
      var screen = ScreenManager.get<ScreenQuests>();
      if (screen != null) {
        return screen.WidgetQuestPoint;
      }
    }

    var screen_fortune_wheel = ScreenManager.get<ScreenFortuneWheel>();
    if (screen_fortune_wheel != null) {
      if (currency_type.is_currency_festival()) {
        return screen_fortune_wheel.WidgetFestival;
      }
      else {
        return (currency_type == CurrencyType.TokenFortuneWheel) ? screen_fortune_wheel.WidgetCurrencyToken : screen_fortune_wheel.WidgetCurrency;
      }
    }

    switch (currency_type) {
    // CrateKey tries the reward crates screen, then the inbox screen, then falls through to the
    // later checks and the HUD.
    case CurrencyType.CrateKey: {
      var screen_reward_crates = ScreenManager.get<ScreenRewardCrates>();
      if (screen_reward_crates != null) {
        return screen_reward_crates.WidgetCrateKey;
      }

      var screen_facebook_inbox = ScreenManager.get<ScreenFacebookInbox>();
      if (screen_facebook_inbox != null) {
        return screen_facebook_inbox.WidgetCrateKey;
      }
      break;
    }
    // Perk never falls through: it returns the perks screen widget or the HUD perk widget.
    case CurrencyType.Perk: {
      var screen = ScreenManager.get<ScreenPerks>();
      if (screen != null) {
        return screen.WidgetCurrencyPerk;
      }

      return HUD.Top.get_widget(CurrencyType.Perk);
    }
    }

    // Profit multiplier currencies use the shop's widget when the shop is open.
    if (currency_type.is_profit_multiplier()) {
      var screen = ScreenManager.get<ScreenShop>();
      if (screen != null) {
        return screen.WidgetProfitMultiplier;
      }
    }

    switch (currency_type) {
    case CurrencyType.VIP: {
      var screen = ScreenManager.get<ScreenShop>();
      if (screen != null) {
        return screen.WidgetVIP;
      }

      return HUD.Top.get_widget(CurrencyType.Premium);
    }
    }

    // Festival currencies prefer the festival launcher screen, then the objectives screen.
    if (currency_type.is_currency_festival()) {
      var screen_launcher = ScreenManager.get<ScreenFestivalLauncher>();
      if (screen_launcher != null) {
        return screen_launcher.WidgetFestival;
      }

      var screen_objectives = ScreenManager.get<ScreenFestivalObjectives>();
      if (screen_objectives != null) {
        return screen_objectives.WidgetFestival;
      }
    }

    // Fallback for everything else, including unresolved CrateKey, QuestPoint and festival cases.
    return HUD.Top.get_widget(currency_type);
  }

  // count
  private static int get_flyoff_count(double amount) {
    // Converts with to_int before applying the count curve.
    return get_flyoff_count(amount.to_int());
  }
  private static int get_flyoff_count(int amount) {
    // Amounts up to 5 spawn that many, and 0 or less spawns none. Above 5 the count is
    // ceil((amount - 5)^0.55) + 5, capped at 10: 7 gives ceil(1.46) + 5 = 7, 10 gives ceil(2.42) +
    // 5 = 8, and 20 gives ceil(4.43) + 5 = 10.
    return (amount <= COUNT_LINEAR_CAP) ? amount : Mathf.Min(Mathf.CeilToInt(Mathf.Pow(amount - COUNT_LINEAR_CAP, COUNT_EXPONENT)) + COUNT_LINEAR_CAP, COUNT_MAX);
  }

  // text
  private static Choreography.Options get_resource_text_options<T>(WidgetCurrency widget, CurrencyType currency_type, double amount, float delay) where T : FlyoffCurrency {
    var options = new Choreography.Options();

    options.ShowDelay = delay;
    // The text starts at the widget's text origin, or at null when no widget was found.
    options.BezierOptions.Start = widget == null ? null : widget.FlyoffTextOrigin;

    // Bonus flyoff types get the bonus string and start BONUS_TEXT_DELAY later.
    if (s_bonus_types.Contains(typeof(T))) {
      options.Text = StringHelper.build_bonus_string(currency_type, amount);
      options.ShowDelay += BONUS_TEXT_DELAY;
    }
    else {
      options.Text = StringHelper.build_string(currency_type, amount, 1, 2, true);
    }

    return options;
  }

  // flyoff
  private static T instantiate<T>() where T : FlyoffBase {
    // Created under the UI panel, then moved to its Depth root when Depth is valid; a failed
    // create returns null.
    var flyoff = ResourceManager.create<T>(UIPrefabReferences.get_resource_id<T>(), Data.m_panel_transform_ui);
    if (flyoff == null) return null;

    if (flyoff.Depth != FlyoffDepth.Invalid) {
      flyoff.transform.set_parent(s_panel_transforms[flyoff.Depth], true);
    }

    return flyoff;
  }

  // widget
  private static List<Type> s_bonus_types = new List<Type>(20);
  /// <summary>
  /// Base duration per flyoff type, excluding spawn delays.
  /// </summary>
  private static Dictionary<Type, float> s_durations = new Dictionary<Type, float>();
  /// <summary>
  /// Currency type per currency flyoff type, filled by register_flyoff.
  /// </summary>
  private static Dictionary<Type, CurrencyType> s_flyoff_to_currency = new Dictionary<Type, CurrencyType>();
  /// <summary>
  /// Maps depth to panel root and is filled in Awake; Invalid is never a key.
  /// </summary>
  private static Dictionary<FlyoffDepth, Transform> s_panel_transforms = new Dictionary<FlyoffDepth, Transform>(new EnumEqualityComparer<FlyoffDepth>());
  /// <summary>
  /// Widgets awaiting parent restoration, deduplicated on add and cleared after each deferred run.
  /// </summary>
  private static List<WidgetBase> s_resolve_widgets = new List<WidgetBase>(3);

  // coroutine
  private static Coroutine s_wait_to_resolve_widgets = null;

  // defer flyoff widget parent restoration
  private static void on_wait_to_resolve_widgets() {
    // Clears the handle first so later flyoffs can schedule a new wait.
    s_wait_to_resolve_widgets = null;

    for (int i = 0; i < s_resolve_widgets.Count; i++) {
      var widget = s_resolve_widgets[i];

      // Each entry is tried as both widget kinds; the non-matching cast yields null and is
      // ignored.
      resolve_widget_depth(widget as WidgetCurrency);
      resolve_widget_depth(widget as WidgetQueuedObjects);
    }

    s_resolve_widgets.Clear();
  }

  // stored attributes of a FlyoffBase
  private static void register_flyoff<T>() where T : FlyoffBase {
    // Reads a sample's attributes once per type and returns it to the pool. If creation fails
    // nothing is stored and lookups report -1.
    var flyoff = instantiate<T>();
    if (flyoff == null) return;

    var type = typeof(T);
    var cur_flyoff = flyoff as FlyoffCurrency;

    if (cur_flyoff != null) {
      register_resource(type, cur_flyoff.CurrencyType);

      if (cur_flyoff.IsBonus) {
        register_bonus(type);
      }
    }

    register_duration(type, flyoff.calculate_duration());
    flyoff.return_to_pool(false);
  }

  // widget
  private static void resolve_widget_depth(WidgetCurrency widget) {
    // A widget stays in front while any popup or screen still requests its currency; otherwise its
    // parent is restored.
    if (widget == null) return;

    if (widget.CurrencyType == CurrencyType.Perk) {
      if (PopupManager.is_currency_perk_requested() || ScreenManager.is_currency_perk_requested()) {
        return;
      }
    }

    if (widget.CurrencyType == CurrencyType.Premium) {
      if (PopupManager.is_currency_premium_requested() || ScreenManager.is_currency_premium_requested()) {
        return;
      }
    }

    if (widget.CurrencyType.is_currency_soft()) {
      if (PopupManager.is_currency_soft_requested() || ScreenManager.is_currency_soft_requested()) {
        return;
      }
    }

    if (widget.CurrencyType == CurrencyType.XP) {
      if (PopupManager.is_currency_xp_requested() || ScreenManager.is_currency_xp_requested()) {
        return;
      }
    }

    widget.restore_parent();
  }
  private static void resolve_widget_depth(WidgetQueuedObjects widget) {
    // The queued-objects widget stays in front while the lucky event popup is active.
    if (widget == null) return;

    if (PopupManager.is_active<PopupLuckyEvent>()) {
      return;
    }

    widget.restore_parent();
  }

  // private ===================================================================
  protected override void Awake() {
    // Base Awake runs first; the static root map is then overwritten with this instance's fields.
    base.Awake();
    s_panel_transforms[FlyoffDepth.UI] = m_panel_transform_ui;
    s_panel_transforms[FlyoffDepth.World] = m_panel_transform_world;
  }
}

/*
 * Decides when interstitial ads are requested and shown, and keeps the timestamps and counters
 * that gate them in SaveSystem so they persist across sessions. setup subscribes the listeners and
 * starts a coroutine that waits for the ad adapter, caches an ad for every placement, then counts
 * idle seconds and queues an Idle placement once COOLDOWN seconds pass with no input and no ad
 * pending or showing. Screens, popups and the quit path request placements through
 * request_interstitial, which turns a placement into an alias and adds it to a pending list; the
 * loaded listener shows only aliases in that list. The displayed, failed and dismissed callbacks
 * move aliases between pending and active, and dismissal updates rolling 24-hour caps. Requests
 * made while the gates are closed are retried a second later through one queued slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyleBex.NativeUtilities;
using UnityEngine;

/// <summary>
/// All members are static, and start_coroutine and wait_to_call are helpers that come from the base
/// class chain.
/// </summary>
public class AdManager : ManagerSingleton<AdManager>
{
    public AdManager() {}
    /// <summary>
    /// Held only in memory. A request sets the status to "Requested", and the callbacks change it
    /// to "Displayed", "Failed" or "Dismissed".
    /// </summary>
    public static string LastPlacementName { get; private set; }
    public static string LastStatus { get; private set; }
    /// <summary>
    /// Number of external interstitials dismissed inside the current external cap window. It is
    /// stored under its own save key and defaults to 0.
    /// </summary>
    public static int ExternalFrequencyCapInterstitialsShownCount
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN, value);
        }
    }
    /// <summary>
    /// Absolute time, in Main.CurrentTime units, at which the external cap window ends. The stored
    /// default of 0 means no window is open.
    /// </summary>
    public static double ExternalFrequencyCapTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME, 0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME, value);
        }
    }
    /// <summary>
    /// For example, a cap time of 1000 and a current time of 400 give 600. Once the window has
    /// passed, the value is clamped to 0.
    /// </summary>
    public static double ExternalFrequencyCapSecondsRemaining
    {
        get
        {
            return Math.Max(0.0, ExternalFrequencyCapTime - Main.CurrentTime);
        }
    }
    public static int GlobalFrequencyCapInterstitialsShownCount
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIMES_SHOWN, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIMES_SHOWN, value);
        }
    }
    public static double GlobalFrequencyCapTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIME, 0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIME, value);
        }
    }
    public static double GlobalFrequencyCapSecondsRemaining
    {
        get
        {
            return Math.Max(0.0, GlobalFrequencyCapTime - Main.CurrentTime);
        }
    }
    /// <summary>
    /// s_idle_counter grows by one for each qualifying one-second tick of the coroutine. After 45
    /// ticks this returns 15, and from 60 ticks on it returns 0.
    /// </summary>
    public static double IdleInterstitialSecondsRemaining
    {
        get
        {
            return Math.Max(0.0, COOLDOWN - s_idle_counter);
        }
    }
    /// <summary>
    /// Because display, failure and dismissal set the last time to now + 1, the cooldown lasts
    /// about 61 seconds after such an event.
    /// </summary>
    public static bool IsExternalInterstitialOnCooldown
    {
        get
        {
            if (SecondsSinceExternalInterstitial < 60.0)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Capped only while the window is open and the count has reached MAX_EXTERNAL. For example, a
    /// count of 5 with 10 seconds left is capped. After expiry the stale count of 5 no longer
    /// blocks, and the next dismissal restarts the count at 1.
    /// </summary>
    public static bool IsExternalInterstitialCappedOut
    {
        get
        {
            return ExternalFrequencyCapSecondsRemaining > 0.0 && !(ExternalFrequencyCapInterstitialsShownCount < MAX_EXTERNAL);
        }
    }
    /// <summary>
    /// The order of checks matters. A pending quit callback returns true before the tutorial and
    /// session-time checks, so the quit path skips those but still respects the editor, level,
    /// purchase and cap checks. A first session needs 1800 seconds in game, and every session needs
    /// 300 seconds since install.
    /// </summary>
    public static bool IsExternalInterstitialPossible
    {
        get
        {
            if (Application.isEditor)
            {
                return false;
            }
            if (PlayerManager.Level < LEVEL_REQUIREMENT_EXTERNAL)
            {
                return false;
            }
            if (ProductManager.HasPurchasedProductIAP)
            {
                return false;
            }
            if (IsExternalInterstitialCappedOut)
            {
                return false;
            }
            if (s_on_quit_cancelled != null)
            {
                return true;
            }
            if (TutorialManager.is_ui_busy())
            {
                return false;
            }
            if (Main.IsFirstSession && Main.SecondsInGame < 1800.0)
            {
                return false;
            }
            if (Main.SecondsSinceInstall < 300.0)
            {
                return false;
            }
            return true;
        }
    }
    public static bool IsGlobalInterstitialCappedOut
    {
        get
        {
            return GlobalFrequencyCapSecondsRemaining > 0.0 && !(GlobalFrequencyCapInterstitialsShownCount < MAX_GLOBAL);
        }
    }
    /// <summary>
    /// As in the external check, a pending quit callback short-circuits every check after the
    /// global cap. A tutorial shown or dismissed less than 5 seconds ago also blocks.
    /// </summary>
    public static bool IsInterstitialPossible
    {
        get
        {
            if (IsGlobalInterstitialCappedOut)
            {
                return false;
            }
            if (s_on_quit_cancelled != null)
            {
                return true;
            }
            if (GameplayAutomation.IsActive)
            {
                return false;
            }
            if (TutorialManager.is_any_active() || Main.SecondsInGame - UIBase.get_time_show_tutorial() < 5.0 || Main.SecondsInGame - UIBase.get_time_dismiss_tutorial() < 5.0)
            {
                return false;
            }
            if (!ScreenMap.IsMapIdle)
            {
                return false;
            }
            if (PopupManager.is_any_active(false))
            {
                return false;
            }
            if (LuckyEventManager.ActiveSecondsRemaining > 0.0)
            {
                return false;
            }
            if (s_is_requesting_permission)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// This timestamp drives IsExternalInterstitialOnCooldown. The listeners only move it forward.
    /// </summary>
    public static double LastExternalInterstitialTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME, 0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME, value);
        }
    }
    /// <summary>
    /// Written on every dismissal, whether the ad was internal or external.
    /// </summary>
    public static double LastInterstitialTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_LAST_INTERSTITIAL_TIME, 0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_LAST_INTERSTITIAL_TIME, value);
        }
    }
    /// <summary>
    /// Set by on_currency_premium_changed_listener whenever premium currency decreases.
    /// </summary>
    public static double LastPremiumSpentTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME, 0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME, value);
        }
    }
    /// <summary>
    /// The clamp matters because the stored time can be now + 1. In that case this returns 0, and
    /// the cooldown check stays true.
    /// </summary>
    public static double SecondsSinceExternalInterstitial
    {
        get
        {
            return Math.Max(0.0, Main.CurrentTime - LastExternalInterstitialTime);
        }
    }
    public static double SecondsSinceLastInterstitial
    {
        get
        {
            return Math.Max(0.0, Main.CurrentTime - LastInterstitialTime);
        }
    }
    public static double SecondsSinceLastPremiumSpent
    {
        get
        {
            return Math.Max(0.0, Main.CurrentTime - LastPremiumSpentTime);
        }
    }
    private static double LastCourseLocationRequestTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME, 0);
        }
        set
        {
            SaveSystem.set_double(SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME, value);
        }
    }
    private static int NumCourseLocationRequests
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS, 0);
        }
        set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS, value);
        }
    }
    /// <summary>
    /// Uses the same clamped pattern as the other "seconds since" properties, reading its timestamp
    /// from its own save key.
    /// </summary>
    public static double SecondsSinceLastCourseLocationRequest
    {
        get
        {
            return Math.Max(0.0, Main.CurrentTime - LastCourseLocationRequestTime);
        }
    }
    /// <summary>
    /// The stopped coroutine can no longer run, so its handle is cleared to stop the field from
    /// pointing at it.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        s_coroutine_interstitial = null;
    }
    /// <summary>
    /// Runs in two guarded phases. If subscribing or the permission check throws, the resume
    /// listener is removed and nothing else happens. If placement setup throws, no listeners or
    /// coroutine start. Listeners are added last so callbacks find a filled alias table, and each
    /// call adds the handlers again.
    /// </summary>
    public static void setup()
    {
        try
        {
            SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
            check_permissions();
        }
        catch (Exception)
        {
            SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
            return;
        }
        try
        {
            AdSystem.set_quit_interstitial_placement("GameQuit");
            setup_interstitial_placement_alias_table();
            setup_internal_interstitials();
        }
        catch (Exception)
        {
            return;
        }
        add_listeners();
        start_coroutine(interstitial_coroutine(), ref s_coroutine_interstitial);
    }
    /// <summary>
    /// The callback is stored first so both possibility checks take their quit-path shortcut. With
    /// the table as initialized, the GameQuit entry returns false, so this path quits.
    /// AdSystem.quit_game is reached only if that entry is absent or returns true.
    /// </summary>
    public static void show_interstitial_and_quit(Action on_quit_cancelled = null)
    {
        s_on_quit_cancelled = on_quit_cancelled;
        if (!IsInterstitialPossible || !IsExternalInterstitialPossible || IsExternalInterstitialOnCooldown)
        {
            quit();
        }
        else if (Statistics.NumOfferWallPoints > 0)
        {
            quit();
        }
        else
        {
            Func<bool> try_show;
            if (s_external_interstitial_active_table.TryGetValue(InterstitialPlacement.GameQuit, out try_show) && !try_show.Invoke())
            {
                quit();
            }
            else
            {
                LastPlacementName = EnumCache.INTERSTITIAL_PLACEMENT[InterstitialPlacement.GameQuit];
                LastStatus = "Requested";
                AdSystem.quit_game();
            }
        }
    }
    /// <summary>
    /// Requests for Invalid are ignored. While the gates are closed, the placement goes into the
    /// single retry slot. The alias is computed now, so the choice between external and internal
    /// reflects the current cooldown and caps.
    /// </summary>
    public static void request_interstitial(InterstitialPlacement placement)
    {
        if (placement == InterstitialPlacement.Invalid)
        {
            return;
        }
        if (!IsInterstitialPossible)
        {
            queue_interstitial(placement);
            return;
        }
        Func<string> get_position_alias;
        if (!s_interstitial_placement_alias_table.TryGetValue(placement, out get_position_alias) || get_position_alias == null)
        {
            return;
        }
        // An alias requested twice is added twice. Each later Remove then drops only one
        // occurrence.
        var text = get_position_alias.Invoke();
        s_pending_placement_aliases.Add(text);
        s_idle_counter = 0f;
        LastPlacementName = EnumCache.INTERSTITIAL_PLACEMENT[placement];
        LastStatus = "Requested";
        // If caching is refused, the alias leaves the pending list, so a later load of it is not
        // shown.
        if (!AdSystem.cache_interstitial(text))
        {
            s_pending_placement_aliases.Remove(text);
        }
    }
    /// <summary>
    /// Emptying the list means aliases that load later are cached but never shown by the loaded
    /// listener.
    /// </summary>
    private static void cancel_last_interstitial_request()
    {
        s_pending_placement_aliases.Clear();
    }
    private static void check_permissions()
    {
        if (Platforms.IsAmazon)
        {
            return;
        }
    }
    /// <summary>
    /// Polls once a second until the adapter reports IsInitialized, then pre-caches every
    /// placement's alias. If pre-caching throws, the handle is cleared and the coroutine ends.
    /// These pre-cached loads are not pending, so they are only shown after a request.
    /// </summary>
    private static IEnumerator interstitial_coroutine()
    {
        bool is_infinite = true;
        while (!IronSourceAdapter.IsInitialized)
        {
            yield return TimeHelper.WAIT_FOR_SECOND;
        }
        try
        {
            // If the list contains Invalid, get_placement_alias maps it to the default alias.
            for (int i = 0; i < EnumList.INTERSTITIAL_PLACEMENT.Length; i++)
            {
                var placement = EnumList.INTERSTITIAL_PLACEMENT[i];
                var placement_alias = get_placement_alias(placement);
                AdSystem.cache_interstitial(placement_alias);
            }
        }
        catch (Exception)
        {
            s_coroutine_interstitial = null;
            yield break;
        }
        while (is_infinite)
        {
            yield return TimeHelper.WAIT_FOR_SECOND;
            if (Main.IsPaused)
            {
                continue;
            }
            // Time spent while paused, while an ad shows, or while a request is in flight does not
            // count toward the idle cooldown.
            if (AdSystem.is_interstitial_active() || TapjoyAdapter.IsViewShowing)
            {
                continue;
            }
            if (s_pending_placement_aliases.Count > 0 || s_active_placement_alias != null)
            {
                continue;
            }
            // After 60 qualifying ticks the remaining time reaches 0, Idle is queued and the
            // counter restarts. Any touch resets the counter through on_input_listener, and so
            // does request_interstitial.
            s_idle_counter++;
            if (IdleInterstitialSecondsRemaining <= 0.0)
            {
                s_idle_counter = 0f;
                queue_interstitial(InterstitialPlacement.Idle);
            }
        }
        s_coroutine_interstitial = null;
    }
    private static void setup_interstitial_placement_alias_table()
    {
        for (int i = 0; i < EnumList.INTERSTITIAL_PLACEMENT.Length; i++)
        {
            var placement = EnumList.INTERSTITIAL_PLACEMENT[i];
            // placement is declared inside the loop body, so each lambda captures its own value.
            // Each call re-evaluates the alias from the current state.
            s_interstitial_placement_alias_table[placement] = () => 
            {
                return get_placement_alias(placement);
            };
        }
    }
    private static void setup_internal_interstitials()
    {
        add_placement(InterstitialPlacement.GameStart, ABVariables.INTERSTITIAL_WATERFALL_GAME_START);
        add_placement(InterstitialPlacement.Idle, ABVariables.INTERSTITIAL_WATERFALL_IDLE);
        add_placement(InterstitialPlacement.ScreenMapShow, ABVariables.INTERSTITIAL_WATERFALL_SCREEN_MAP_SHOW);
    }
    /// <summary>
    /// The variable's value is split on '|' and empty entries are dropped, so "A|B||C" yields A, B
    /// and C.
    /// </summary>
    private static void add_placement(InterstitialPlacement placement, ABVariableString abv)
    {
        InternalInterstitialAdapter.add_placement(EnumCache.INTERSTITIAL_PLACEMENT[placement], abv.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
    }
    /// <summary>
    /// GameStart ignores the external cooldown, and any offer wall points turn external off. The
    /// external-internal suffix is used only when every condition holds and the table entry returns
    /// true. With the table as initialized, that happens only for Debug in debug builds; every
    /// other placement gets the internal-only suffix.
    /// </summary>
    private static string get_placement_alias(InterstitialPlacement placement)
    {
        if (placement == InterstitialPlacement.Invalid)
        {
            return PLACEMENT_ALIAS_DEFAULT;
        }
        Func<bool> external_internal_is_active;
        bool is_external_interstitial_on_cooldown = IsExternalInterstitialOnCooldown;
        if (placement == InterstitialPlacement.GameStart)
        {
            is_external_interstitial_on_cooldown = false;
        }
        bool is_external_interstitial_disabled = false;
        if (Statistics.NumOfferWallPoints > 0)
        {
            is_external_interstitial_disabled = true;
        }
        if (!is_external_interstitial_disabled && !is_external_interstitial_on_cooldown && IsExternalInterstitialPossible && s_external_interstitial_active_table.TryGetValue(placement, out external_internal_is_active) && external_internal_is_active.Invoke())
        {
            return get_external_internal_placement(EnumCache.INTERSTITIAL_PLACEMENT[placement]);
        }
        return get_internal_placement(EnumCache.INTERSTITIAL_PLACEMENT[placement]);
    }
    private static string get_internal_placement(string base_placement)
    {
        return base_placement + PLACEMENT_PREFIX_INTERNAL_ONLY;
    }
    private static string get_external_internal_placement(string base_placement)
    {
        return base_placement + PLACEMENT_PREFIX_EXTERNAL_INTERNAL;
    }
    /// <summary>
    /// Each handler is static, so the subscriptions live as long as the event sources.
    /// </summary>
    private static void add_listeners()
    {
        AdSystem.OnInterstitialLoadedEvent += on_interstitial_loaded_listener;
        AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
        AdSystem.OnInterstitialFailedEvent += on_interstitial_failed_event_listener;
        AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
        AdSystem.OnInterstitialQuitCancelledEvent += on_interstitial_quit_cancelled_listener;
        InputManager.OnTouchResultEvent += on_input_listener;
        Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }
    /// <summary>
    /// Ends a permission request. It detaches both result handlers and clears the flag that blocks
    /// IsInterstitialPossible.
    /// </summary>
    private static void on_request_permission_result()
    {
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted -= on_request_permissions_result_granted_listener;
        NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied -= on_request_permissions_result_denied_listener;
        s_is_requesting_permission = false;
    }
    private static void on_wait_to_request()
    {
        s_wait_to_request = null;
        var placement = s_queued_placement;
        // The queued placement is reset before the request, so a placement that the request
        // queues again is kept for the next retry.
        s_queued_placement = InterstitialPlacement.Invalid;
        request_interstitial(placement);
    }
    /// <summary>
    /// There is a single slot. A later call before the wait fires overwrites the placement, so only
    /// the most recent one is requested.
    /// </summary>
    private static void queue_interstitial(InterstitialPlacement placement)
    {
        s_queued_placement = placement;
        wait_to_call(on_wait_to_request, ref s_wait_to_request, 1.0f, false);
    }
    private static void on_application_resume_listener(bool is_new_session_on_return)
    {
        check_permissions();
    }
    /// <summary>
    /// Grant and denial end the request the same way, and only for the coarse location permission.
    /// </summary>
    private static void on_request_permissions_result_granted_listener(AndroidDangerousPermissions permission)
    {
        if (permission != AndroidDangerousPermissions.ACCESS_COARSE_LOCATION)
        {
            return;
        }
        on_request_permission_result();
    }
    private static void on_request_permissions_result_denied_listener(AndroidDangerousPermissions permission)
    {
        if (permission != AndroidDangerousPermissions.ACCESS_COARSE_LOCATION)
        {
            return;
        }
        on_request_permission_result();
    }
    /// <summary>
    /// A load from a provider whose name starts with "Internal" always passes. Other providers are
    /// ignored during the external cooldown. Only pending aliases are shown.
    /// </summary>
    private static void on_interstitial_loaded_listener(string provider, string placement_alias)
    {
        if (!provider.StartsWith(INTERNAL) && IsExternalInterstitialOnCooldown)
        {
            return;
        }
        if (s_pending_placement_aliases.Contains(placement_alias))
        {
            AdSystem.show_interstitial(placement_alias, null);
        }
    }
    /// <summary>
    /// Runs for internal displays too, so any display starts the external cooldown. Math.Max keeps
    /// a later stored time from being moved back.
    /// </summary>
    private static void on_interstitial_displayed_listener(string provider, string placement_alias)
    {
        LastStatus = "Displayed";
        s_pending_placement_aliases.Remove(placement_alias);
        s_active_placement_alias = placement_alias;
        LastExternalInterstitialTime = Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);
    }
    /// <summary>
    /// Only failures from non-internal providers restart the external cooldown. An internal failure
    /// just drops the alias from the pending list.
    /// </summary>
    private static void on_interstitial_failed_event_listener(string provider, string placement_alias)
    {
        LastStatus = "Failed";
        s_pending_placement_aliases.Remove(placement_alias);
        if (provider.Contains("InternalInterstitial"))
        {
            return;
        }
        LastExternalInterstitialTime = Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);
    }
    /// <summary>
    /// Clearing the active alias lets idle counting resume. A dismissal either adds to an open
    /// 24-hour window or starts a new one with a count of 1. For example, a first dismissal at
    /// t=1000 sets the cap time to 87400 (1000 + 86400); a fifth dismissal before then reaches the
    /// cap. The global cap counts every dismissal, and the alias is re-cached for the next request.
    /// </summary>
    private static void on_interstitial_dismissed_listener(string provider, string placement_alias)
    {
        LastStatus = "Dismissed";
        s_active_placement_alias = null;
        if (!provider.Contains("InternalInterstitial"))
        {
            LastExternalInterstitialTime = Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);
            if (ExternalFrequencyCapSecondsRemaining > 0.0)
            {
                ExternalFrequencyCapInterstitialsShownCount++;
            }
            else
            {
                ExternalFrequencyCapTime = Main.CurrentTime + 24 * 60 * 60;
                ExternalFrequencyCapInterstitialsShownCount = 1;
            }
        }
        LastInterstitialTime = Main.CurrentTime;
        if (GlobalFrequencyCapSecondsRemaining > 0.0)
        {
            GlobalFrequencyCapInterstitialsShownCount++;
        }
        else
        {
            GlobalFrequencyCapTime = Main.CurrentTime + 24 * 60 * 60;
            GlobalFrequencyCapInterstitialsShownCount = 1;
        }
        AdSystem.cache_interstitial(placement_alias);
    }
    /// <summary>
    /// Invoked once and then cleared, so the possibility checks return to their normal gating and
    /// repeated cancellations do nothing.
    /// </summary>
    private static void on_interstitial_quit_cancelled_listener()
    {
        if (s_on_quit_cancelled != null)
        {
            s_on_quit_cancelled.Invoke();
            s_on_quit_cancelled = null;
        }
    }
    /// <summary>
    /// Only negative deltas, meaning spending, update the timestamp.
    /// </summary>
    private static void on_currency_premium_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        if (delta < 0.0)
        {
            LastPremiumSpentTime = Main.CurrentTime;
        }
    }
    /// <summary>
    /// The one-second queue delay lets the popup finish closing before the gates are checked.
    /// </summary>
    private static void on_popup_dismiss_listener(PopupBase popup)
    {
        if (popup is PopupWelcomeBack)
        {
            queue_interstitial(InterstitialPlacement.GameStart);
        }
    }
    /// <summary>
    /// Every time a ScreenMap is shown, a request is queued through the same one-second retry slot.
    /// </summary>
    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenMap)
        {
            queue_interstitial(InterstitialPlacement.ScreenMapShow);
        }
    }
    private static void on_input_listener(List<TouchResult> touch_result)
    {
        s_idle_counter = 0f;
    }
    private static void quit()
    {
        Application.Quit();
    }
    /// <summary>
    /// COOLDOWN is the number of idle seconds before an Idle placement is queued. MAX_EXTERNAL and
    /// MAX_GLOBAL are the dismissals allowed per 24-hour window.
    /// </summary>
    public const double COOLDOWN = 60.0;
    public const int LEVEL_REQUIREMENT_EXTERNAL = 12;
    public const int LEVEL_REQUIREMENT_INTERNAL = 7;
    public const int MAX_EXTERNAL = 5;
    public const int MAX_GLOBAL = 5;
    /// <summary>
    /// Values are persisted under these strings. Changing one makes earlier saves unreachable, and
    /// reads then fall back to 0.
    /// </summary>
    private const string SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME = "AdManager::LastExternalInterstitialTime";
    private const string SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME = "AdManager::LastCourseLocationRequestTime";
    private const string SAVE_KEY_LAST_INTERSTITIAL_TIME = "AdManager::LastInterstitialTime";
    private const string SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME = "AdManager::LastPremiumSpentTime";
    private const string SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIMES_SHOWN = "AdManager::GlobalFrequencyCapTimesShown";
    private const string SAVE_KEY_GLOBAL_FREQUENCY_CAP_TIME = "AdManager::GlobalFrequencyCapTime";
    private const string SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN = "AdManager::ExternalFrequencyCapTimesShown";
    private const string SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME = "AdManager::ExternalFrequencyCapTime";
    private const string SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS = "AdManager::NumCorseLocationRequests";
    /// <summary>
    /// Suffixes appended to a placement's cached name to form the alias sent to AdSystem.
    /// </summary>
    private const string PLACEMENT_PREFIX_INTERNAL_ONLY = "_Internal";
    private const string PLACEMENT_PREFIX_EXTERNAL_INTERNAL = "_External_Internal";
    private const string PLACEMENT_ALIAS_DEFAULT = "default";
    /// <summary>
    /// Prefix tested against provider names in on_interstitial_loaded_listener.
    /// </summary>
    private const string INTERNAL = "Internal";
    private const double SECONDS_FREQUENCY_EXTERNAL = 86400.0;
    private const double SECONDS_FREQUENCY_GLOBAL = 86400.0;
    private const int MAX_PERMISSION_REQUESTS = 2;
    private const bool REQUEST_COARSE_LOCATION = false;
    /// <summary>
    /// Handle of the interstitial loop, cleared whenever that loop ends or is stopped.
    /// </summary>
    private static Coroutine s_coroutine_interstitial = null;
    /// <summary>
    /// Non-null from display until dismissal. While set, it blocks idle counting.
    /// </summary>
    private static string s_active_placement_alias = null;
    /// <summary>
    /// Measured in coroutine ticks of one second each.
    /// </summary>
    private static float s_idle_counter = 0;
    private static bool s_is_requesting_permission = false;
    private static Action s_on_quit_cancelled = null;
    /// <summary>
    /// Invalid means nothing is waiting to be retried.
    /// </summary>
    private static InterstitialPlacement s_queued_placement = InterstitialPlacement.Invalid;
    private static Coroutine s_wait_to_request = null;
    /// <summary>
    /// Aliases that were requested but not yet displayed or failed. Only these are shown when
    /// loaded.
    /// </summary>
    private static List<string> s_pending_placement_aliases = new List<string>(3);
    /// <summary>
    /// Placements without an entry, such as ScreenMapShow, never take the external path. Debug is
    /// true only in debug builds, and the listed entries otherwise return false.
    /// </summary>
    private static Dictionary<InterstitialPlacement, Func<bool>> s_external_interstitial_active_table = new Dictionary<InterstitialPlacement, Func<bool>>(default(EnumEqualityComparer<InterstitialPlacement>))
    {
        {
            InterstitialPlacement.Debug,
            () =>
            {
                return DebugManager.IsDebugBuild;
            }
        },

        {
            InterstitialPlacement.GameStart,
            () =>
            {
                return false;
            }
        },

        {
            InterstitialPlacement.GameQuit,
            () =>
            {
                return false;
            }
        },

        {
            InterstitialPlacement.Idle,
            () =>
            {
                return false;
            }
        },
    };
    /// <summary>
    /// Filled by setup_interstitial_placement_alias_table. Until then request_interstitial finds no
    /// entry and returns early.
    /// </summary>
    private static Dictionary<InterstitialPlacement, Func<string>> s_interstitial_placement_alias_table = new Dictionary<InterstitialPlacement, Func<string>>(default(EnumEqualityComparer<InterstitialPlacement>));
}

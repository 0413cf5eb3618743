/*
 * Keeps a stack of open popups and decides when waiting popups may appear. Popups are made once
 * per type, placed under m_popups_root and cached in s_popups. Shows reported through
 * PopupBase.register_on_show reach on_popup_show_start, which hides the current top and pushes the
 * new popup. Dismissals reach on_popup_dismiss_listener, which pops the popup and either restores
 * the one beneath or tries the waiting popups. Game events set IsPending flags on popup classes
 * and call queue_pending_popups, which waits briefly and then runs show_pending_popups; that pass
 * shows at most one popup in a fixed priority order and retries every second while the game is
 * busy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : ManagerSingleton<PopupManager> {
    #region Constant

    private const string SAVE_KEY_POPUP_SALE_CURRENCY_PREMIUM_VIEWED = "PopupManager::PopupSalePremiumViewed";
    private const int LUCKY_EVENT_EXPIRE_LIMIT = 15;
    private const int LUCKY_EVENT_SESSION_LIMIT = 10;

    #endregion Constant

    #region Singleton Data

    /// <summary>
    /// Parent transform for every popup instance, both those made from prefabs in instantiate_popup
    /// and the welcome back popup moved here by setup.
    /// </summary>
    [SerializeField]
    private Transform m_popups_root;

    /// <summary>
    /// Welcome back popup supplied with the manager's serialized data; setup caches it in s_popups,
    /// so show&lt;PopupWelcomeBack&gt; reuses it instead of making a prefab instance.
    /// </summary>
    [SerializeField]
    private PopupWelcomeBack m_popup_welcome_back;

    #endregion Singleton Data

    #region Singleton Code

    /// <summary>
    /// Must run before popups are used: it subscribes the event listeners and registers
    /// on_popup_show_start, the only place entries are pushed onto s_popup_stack. The welcome back
    /// popup is moved under m_popups_root and cached, and is skipped when the field is unassigned.
    /// </summary>
    public static void setup() {
        add_listeners();
        PopupBase.register_on_show(on_popup_show_start);
        var welcome_back = ManagerSingleton<PopupManager>.Data.m_popup_welcome_back;
        if (welcome_back != null) {
            UIHelper.set_parent(welcome_back, ManagerSingleton<PopupManager>.Data.m_popups_root, true);
            s_popups[typeof(PopupWelcomeBack)] = welcome_back;
        }
    }

    /// <summary>
    /// Scans the stack from the bottom up and returns the first instance of T that is idle or still
    /// showing. A tombstoned instance, hidden beneath another popup, counts as absent, so the
    /// result is null for it.
    /// </summary>
    public static T get<T>() where T : PopupBase {
        for (int i = 0, imax = s_popup_stack.Count; i < imax; i++) {
            var popup = s_popup_stack[i] as T;
            if (popup == null) continue;
            if (popup.IsIdle || popup.IsShowInProgress) return popup;
        }
        return null;
    }

    /// <summary>
    /// An unclaimed reward is claimed here, and if claim() fails nothing else happens. Only a
    /// RewardCurrency is handed to PopupReward as the pending reward; any other reward type just
    /// schedules a pending-popup pass after 0.1 seconds.
    /// </summary>
    public static void handle_reward(RewardBase reward, bool is_animated, UISource source) {
        if (reward == null) return;
        if (!reward.IsClaimed && !reward.claim()) return;
        var reward_currency = reward as RewardCurrency;
        if (reward_currency != null) {
            PopupReward.PendingReward = reward_currency;
            PopupReward.PendingIsAnimated = is_animated;
        }
        queue_pending_popups(source, 0.1f);
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass of type does not count; is_active&lt;T&gt;
    /// differs because its 'as' cast also matches derived popups.
    /// </summary>
    public static bool is_active(Type type) {
        for (int i = 0, imax = s_popup_stack.Count; i < imax; i++) {
            var popup = s_popup_stack[i];
            if (popup == null || popup.GetType() != type) continue;
            if (popup.IsIdle || popup.IsShowInProgress) return true;
        }
        return false;
    }

    public static bool is_active<T>() where T : PopupBase {
        for (int i = 0, imax = s_popup_stack.Count; i < imax; i++) {
            var popup = s_popup_stack[i] as T;
            if (popup == null) continue;
            if (popup.IsIdle || popup.IsShowInProgress) return (popup != null);
        }
        return false;
    }

    /// <summary>
    /// With include_tombstone set, a popup hidden under another popup also counts, so a stack
    /// holding only tombstoned popups reports true instead of false.
    /// </summary>
    public static bool is_any_active(bool include_tombstone = false) {
        for (int i = 0, imax = s_popup_stack.Count; i < imax; i++) {
            var popup = s_popup_stack[i];
            if (popup == null) continue;
            if (include_tombstone && popup.IsTombstoned) return true;
            if (popup.IsIdle || popup.IsShowInProgress) return true;
        }
        return false;
    }

    public static bool is_any_active<T, U>() where T : PopupBase where U : PopupBase {
        return (is_active<T>() || is_active<U>());
    }

    public static bool is_any_active<T, U, V>() where T : PopupBase where U : PopupBase where V : PopupBase {
        return (is_active<T>() || is_active<U>() || is_active<V>());
    }

    /// <summary>
    /// Checks every stacked popup, tombstoned ones included, for a transition in progress;
    /// show_pending_popups will not show anything while this is true.
    /// </summary>
    public static bool is_any_transitioning() {
        for (int i = 0, imax = s_popup_stack.Count; i < imax; i++) {
            var popup = s_popup_stack[i];
            if (popup == null) continue;
            if (popup.IsTransitioning) return true;
        }
        return false;
    }

    /// <summary>
    /// Only the topmost stack entry is asked which currency display it wants, and popups below it
    /// are ignored even if they set the flag. The premium, soft and XP variants that follow work
    /// the same way.
    /// </summary>
    public static bool is_currency_perk_requested() {
        var active_popup = s_popup_stack.last();
        if (active_popup == null || !active_popup.PullPerk) return false;
        return active_popup.PullPerk;
    }

    public static bool is_currency_premium_requested() {
        var active_popup = s_popup_stack.last();
        if (active_popup == null || !active_popup.PullPremium) return false;
        return active_popup.PullPremium;
    }

    public static bool is_currency_soft_requested() {
        var active_popup = s_popup_stack.last();
        if (active_popup == null || !active_popup.PullSoft) return false;
        return active_popup.PullSoft;
    }

    public static bool is_currency_xp_requested() {
        var active_popup = s_popup_stack.last();
        if (active_popup == null || !active_popup.PullXP) return false;
        return active_popup.PullXP;
    }

    /// <summary>
    /// Each popup is popped before dismiss is called on it. If on_popup_dismiss_listener then
    /// receives it, it is already off the stack, so the listener returns early without resurrecting
    /// or starting pending popups. on_complete runs as soon as the loop has called dismiss on every
    /// entry.
    /// </summary>
    public static void dismiss_all(Action on_complete = null) {
        while (s_popup_stack.Count > 0) {
            var popup = s_popup_stack.pop();
            popup.dismiss(UISource.PopupManagerDismissAll);
        }
        if (on_complete != null) on_complete();
    }

    /// <summary>
    /// Passes the back action to the topmost popup only, and does nothing when the stack is empty.
    /// </summary>
    public static void navigate_backwards() {
        var popup = s_popup_stack.last();
        if (popup == null) return;
        popup.navigate_backwards();
    }

    /// <summary>
    /// The latest caller's source replaces any earlier one, so when several events queue within the
    /// delay, the pass sees only the last source. The coroutine handle is kept by ref in
    /// s_wait_to_show_pending_popups, which on_wait_to_show_pending_popups and
    /// on_stop_all_coroutines reset to null.
    /// </summary>
    public static void queue_pending_popups(UISource source, float delay = 0.1f) {
        s_pending_source = source;
        ManagerSingleton<PopupManager>.wait_to_call(on_wait_to_show_pending_popups, ref s_wait_to_show_pending_popups, delay, false);
    }

    /// <summary>
    /// Reuses the cached instance for T or makes one from its prefab; if no instance results, the
    /// call quietly does nothing. The stack entry is added by on_popup_show_start, not here.
    /// </summary>
    public static void show<T>(params object[] args) where T : PopupBase {
        PopupBase popup;
        if (!s_popups.TryGetValue(typeof(T), out popup)) {
            popup = instantiate_popup<T>();
        }
        if (popup == null) return;
        popup.show(args);
    }

    /// <summary>
    /// Toggles input on the topmost popup only, keyed by requester; returns false when there is no
    /// popup to act on.
    /// </summary>
    public static bool toggle_input_top_popup(MonoBehaviour requester, bool enable) {
        var popup = s_popup_stack.last();
        if (popup == null) return false;
        if (enable) {
            popup.enable_input(requester);
        } else {
            popup.disable_input(requester);
        }
        return true;
    }

    /// <summary>
    /// A tombstoned popup left on top is not reported, so the result is null even though the stack
    /// is not empty.
    /// </summary>
    public static PopupBase get_active()
    {
        var popup = s_popup_stack.last();
        if (popup == null || popup.IsTombstoned) return null;
        return popup;
    }

    /// <summary>
    /// Stopping coroutines ends any pending wait, so the stored handle is cleared and no longer
    /// refers to a wait that will not fire.
    /// </summary>
    public override void on_stop_all_coroutines() {
        base.on_stop_all_coroutines();
        s_wait_to_show_pending_popups = null;
    }

    #endregion Singleton Code

    #region Listeners

    /// <summary>
    /// Every handler is removed first, so calling setup more than once still leaves each listener
    /// subscribed a single time; removing a handler that was never added does nothing for C#
    /// events.
    /// </summary>
    private static void add_listeners() {
        remove_listeners();
        AdSystem.OnIncentivizedFailedEvent += on_incentivized_display_failed_listener;
        AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
        AdSystem.OnRewardFailedToGrantEvent += on_incentivized_reward_failed_listener;
        CloudPatchHandler.on_cloud_patch_available_event += on_cloud_patch_available_listener;
        CloudSaveHandler.on_cloud_save_available_event += on_cloud_save_available_listener;
        CloudSaveHandler.on_cloud_save_load_complete_event += on_cloud_save_load_complete_listener;
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
        HabitatManager.on_habitat_offline_profit_event += on_habitat_offline_profit_listener;
        LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;
        Main.on_main_unpause_event += on_main_unpause_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ProductCoupon.on_product_coupon_start_event += on_product_coupon_start_listener;
        SaveSystem.on_save_system_load_started_event += on_save_system_load_started_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        ScreenMap.on_screen_map_load_complete_event += on_screen_map_load_complete_listener;
        ToastBase.on_toast_tweens_dismiss_event += on_toast_dismiss_tweens_finished_listener;
        TournamentManager.on_tournament_enroll_event += on_tournament_enrolled_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }

    private static void remove_listeners() {
        AdSystem.OnIncentivizedFailedEvent -= on_incentivized_display_failed_listener;
        AdSystem.OnRewardGrantedEvent -= on_incentivized_reward_granted_listener;
        AdSystem.OnRewardFailedToGrantEvent -= on_incentivized_reward_failed_listener;
        CloudPatchHandler.on_cloud_patch_available_event -= on_cloud_patch_available_listener;
        CloudSaveHandler.on_cloud_save_available_event -= on_cloud_save_available_listener;
        CloudSaveHandler.on_cloud_save_load_complete_event -= on_cloud_save_load_complete_listener;
        FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
        HabitatManager.on_habitat_offline_profit_event -= on_habitat_offline_profit_listener;
        LuckyEventManager.on_lucky_event_available_event -= on_lucky_event_available_listener;
        Main.on_main_unpause_event -= on_main_unpause_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ProductCoupon.on_product_coupon_start_event -= on_product_coupon_start_listener;
        SaveSystem.on_save_system_load_started_event -= on_save_system_load_started_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        ScreenMap.on_screen_map_load_complete_event -= on_screen_map_load_complete_listener;
        ToastBase.on_toast_tweens_dismiss_event -= on_toast_dismiss_tweens_finished_listener;
        TournamentManager.on_tournament_enroll_event -= on_tournament_enrolled_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
    }

    #endregion Listeners

    #region Implementation

    /// <summary>
    /// Source recorded by the latest queue_pending_popups call and passed to each show_if_pending
    /// check in the next pass.
    /// </summary>
    private static UISource s_pending_source = UISource.Invalid;
    /// <summary>
    /// One cached instance per popup type, filled by setup and instantiate_popup; nothing here
    /// removes entries, so each type is instantiated at most once.
    /// </summary>
    private static Dictionary<Type, PopupBase> s_popups = new Dictionary<Type, PopupBase>();
    /// <summary>
    /// Open popups in show order, with the last entry on top; entries below the top are normally
    /// tombstoned while another popup sits above them.
    /// </summary>
    private static List<PopupBase> s_popup_stack = new List<PopupBase>();
    private static Coroutine s_wait_to_show_pending_popups = null;

    /// <summary>
    /// Makes the prefab instance for T, parents it under m_popups_root and caches it by typeof(T),
    /// so later show&lt;T&gt; calls reuse it; returns null and leaves the cache unchanged when no
    /// instance is produced.
    /// </summary>
    private static T instantiate_popup<T>() where T : PopupBase {
        var popup = UIPrefabReferences.instantiate<T>(true);
        if (popup == null) return null;
        UIHelper.set_parent(popup, ManagerSingleton<PopupManager>.Data.m_popups_root, true);
        s_popups[typeof(T)] = popup;
        return popup as T;
    }

    /// <summary>
    /// Clears the handle first so the retry below can schedule a new wait. A blocked pass is
    /// retried after 1 second instead of the usual 0.1, and keeps retrying until
    /// show_pending_popups returns true.
    /// </summary>
    private static void on_wait_to_show_pending_popups() {
        s_wait_to_show_pending_popups = null;
        if (!show_pending_popups(s_pending_source)) {
            queue_pending_popups(s_pending_source, 1.0f);
        }
    }

    /// <summary>
    /// Returns false when something blocks showing, which makes a queued caller retry, and true
    /// once one popup has been shown or none is waiting. Nothing shows while the game is
    /// uninitialised or paused, the map is loading, a purchase or incentivized ad is in flight, a
    /// screen or tutorial is active or transitioning, any popup is open or transitioning, or an egg
    /// hatch or busy gacha screen is up.
    /// </summary>
    private static bool show_pending_popups(UISource source) {
        if (!Main.IsGameInitialized || Main.IsPaused || ScreenMap.IsLoading) return false;
        if (UIManager.IsPurchasePending || UIManager.IncentRequester != null) return false;
        if (ScreenManager.is_any_transitioning() || TutorialManager.is_any_active()) return false;
        if (is_any_active() || is_any_transitioning()) return false;
        var animal_gacha = ScreenManager.get<ScreenAnimalGacha>();
        if (animal_gacha != null && animal_gacha.IsBusy) return false;
        if (ScreenManager.is_any_active<ScreenEggHatch, ScreenEggHatchHybrid>()) return false;
        // Popups in this first group may appear even when the map is not idle. The first pending
        // one is shown and ends the pass, so at most one popup appears per pass. For example, with
        // both a reward and a welcome back pending, the reward shows first, and the welcome back
        // waits for the pass that runs when the reward is dismissed.
        if (PopupAnimalCollectionFull.show_if_pending(source)) return true;
        if (PopupReward.show_if_pending(source)) return true;
        if (PopupNotEnoughCurrencyPremium.show_if_pending(source)) return true;
        if (PopupFestivalCrates.show_if_pending(source)) return true;
        if (PopupOfferWallRewards.show_if_pending(source)) return true;
        if (PopupVideoNotReady.show_if_pending(source)) return true;
        if (PopupRewardVault.show_if_pending(source)) return true;
        // The remaining popups need an idle map; a busy map returns false, which schedules a
        // retry.
        if (!ScreenMap.IsMapIdle) return false;
        if (PopupHabitatFull.show_if_pending(source)) return true;
        if (PopupWelcomeBack.show_if_pending(source)) return true;
        if (PopupNewContent.show_if_pending(source)) return true;
        if (PopupDailyGift.show_if_pending(source)) return true;
        if (PopupCurrencyPremiumRefund.show_if_pending(source)) return true;
        if (PopupCloudPatch.show_if_pending(source)) return true;
        if (PopupCurrencyPremiumSubscriptionCollect.show_if_pending(source)) return true;
        if (PopupNotEnoughCurrencySoft.show_if_pending(source)) return true;
        if (PopupNotEnoughCurrencyPerk.show_if_pending(source)) return true;
        if (PopupFestivalState.show_if_pending(source)) return true;
        if (PopupTournamentState.show_if_pending(source)) return true;
        if (PopupVideoEventState.show_if_pending(source)) return true;
        if (PopupNotificationRewardCurrencyPremium.show_if_pending(source)) return true;
        if (PopupNotificationsReminder.show_if_pending(source)) return true;
        if (PopupCurrencyPremiumSale.show_if_pending(source)) return true;
        if (PopupCloudSaveRestore.show_if_pending(source)) return true;
        if (PopupLuckyEvent.show_if_pending(source)) return true;
        if (PopupVideoIncent.show_if_pending(source)) return true;
        if (PopupVideoVIP.show_if_pending(source)) return true;
        if (PopupProductCoupon.show_if_pending(source)) return true;
        if (PopupProfitBoost.show_if_pending(source)) return true;
        if (PopupVersionUpdate.show_if_pending(source)) return true;
        // All gates passed and nothing was pending, but a busy bottom board still reports false,
        // so a pass started by queue_pending_popups is tried again a second later.
        if (HUD.Bottom.IsBoardBusy) return false;
        return true;
    }

    private static void on_cloud_patch_available_listener() {
        queue_pending_popups(UISource.PopupManagerCloudPatch);
    }

    private static void on_cloud_save_available_listener() {
        queue_pending_popups(UISource.PopupManagerCloudSaveAvailable);
    }

    /// <summary>
    /// Shown directly rather than through the pending queue, so it skips the gates in
    /// show_pending_popups.
    /// </summary>
    private static void on_cloud_save_load_complete_listener() {
        show<PopupCloudSaveRestoreComplete>(UISource.PopupManagerCloudSaveLoad);
    }

    /// <summary>
    /// Invalid, Active and Concluding mark the festival popup pending, and any other state clears
    /// the flag.
    /// </summary>
    private static void on_festival_state_changed_listener() {
        PopupFestivalState.IsPending = (FestivalManager.FeatureState == FeatureState.Invalid
            || FestivalManager.FeatureState == FeatureState.Active
            || FestivalManager.FeatureState == FeatureState.Concluding);
        queue_pending_popups(UISource.PopupManagerFestivalStateChanged);
    }

    /// <summary>
    /// Ignored when no time passed offline or during the first session. Profit and offline seconds
    /// are stored per lineage key, so calls for different lineages each add their own entry. The
    /// same call also sets the daily gift flag from its availability and marks the festival, new
    /// content, version update and video event popups.
    /// </summary>
    private static void on_habitat_offline_profit_listener(LineageType lineage_type, double profit, double offline_time) {
        if (offline_time <= 0.0 || Main.IsFirstSession) return;
        PopupWelcomeBack.ProfitOffline[lineage_type] = profit;
        PopupWelcomeBack.SecondsOffline[lineage_type] = offline_time;
        PopupDailyGift.IsPending = DailyGiftManager.IsAvailable;
        PopupFestivalState.IsPending = (FestivalManager.FeatureState == FeatureState.Invalid
            || FestivalManager.FeatureState == FeatureState.Active
            || FestivalManager.FeatureState == FeatureState.Concluding);
        PopupNewContent.IsPending = true;
        PopupVersionUpdate.IsPending = true;
        PopupVideoEventState.IsPending = VideoEventManager.FeatureState == FeatureState.Active;
        queue_pending_popups(UISource.PopupManagerOfflineProfit);
    }

    /// <summary>
    /// The three ad listeners only schedule a pending-popup pass.
    /// </summary>
    private static void on_incentivized_display_failed_listener(string placement_alias, string placement_id) {
        queue_pending_popups(UISource.PopupManagerIncentivizedDisplayFailed);
    }

    private static void on_incentivized_reward_failed_listener(ref RewardInfo info) {
        queue_pending_popups(UISource.PopupManagerIncentivizedRewardFailed);
    }

    private static void on_incentivized_reward_granted_listener(ref RewardInfo info) {
        queue_pending_popups(UISource.PopupManagerIncentivizedRewardGranted);
    }

    /// <summary>
    /// Either counter below its limit returns without marking the popup; for example, 20 expired
    /// events but only 9 sessions still keep it hidden.
    /// </summary>
    private static void on_lucky_event_available_listener(LuckyEvent lucky_event) {
        // Do not display Lucky Event scratch card until at least 15 expired events and 10 sessions pass.
        if (LuckyEventManager.ExpiredCounter < LUCKY_EVENT_EXPIRE_LIMIT || LuckyEventManager.ExpiredSessionCounter < LUCKY_EVENT_SESSION_LIMIT) return;
        PopupLuckyEvent.IsPending = true;
        queue_pending_popups(UISource.PopupManagerLuckyEventAvailable);
    }

    private static void on_main_unpause_listener() {
        queue_pending_popups(UISource.PopupManagerMainUnpause);
    }

    private static void on_player_level_changed_listener(int level_previous, int level_new) {
        queue_pending_popups(UISource.PopupManagerPlayerLevelChanged);
    }

    /// <summary>
    /// Ignores popups that are not on the stack, such as those already popped by dismiss_all. The
    /// confirmation reference is taken before removal. After removal, the new top is resurrected if
    /// it is tombstoned, unless a screen is being instantiated; otherwise a pending-popup pass runs
    /// at once, and its result is not retried. A full GC.Collect runs after every tracked
    /// dismissal.
    /// </summary>
    private static void on_popup_dismiss_listener(PopupBase popup) {
        if (popup == null || (!s_popup_stack.Contains(popup))) return;
        var popup_confirmation = popup as PopupConfirmation;
        s_popup_stack.Remove(popup);
        popup = s_popup_stack.last();
        if (popup != null && popup.IsTombstoned && !ScreenManager.IsInstantiating) {
            popup.resurrect(UISource.PopupManagerResurrect);
        } else {
            show_pending_popups(UISource.PopupManagerPending);
        }
        // A dismiss-on-confirm popup's callback runs once the popup beneath is back (none without a decision).
        if (popup_confirmation != null && popup_confirmation.DismissOnConfirm) {
            popup_confirmation.invoke_callback();
        }
        GC.Collect();
    }

    // Add current popup to stack.
    private static void on_popup_show_start(PopupBase popup) {
        // Hide current popup before showing a new popup.
        if (s_popup_stack.Count > 0 && s_popup_stack.last() != popup) s_popup_stack.last().tombstone();
        // A popup already on the stack is moved to the top instead of being added twice, so
        // showing a lower popup again reorders the stack. The check above keeps a popup from
        // tombstoning itself when it is shown again while on top.
        if (s_popup_stack.Contains(popup)) s_popup_stack.Remove(popup);
        s_popup_stack.Add(popup);
    }

    /// <summary>
    /// Only marks the coupon popup and queues no pass, so it appears on the next pass that some
    /// other event starts.
    /// </summary>
    private static void on_product_coupon_start_listener() {
        PopupProductCoupon.IsPending = true;
    }

    /// <summary>
    /// A save load empties the stack and clears the pending offer wall reward, so neither a popup
    /// nor that reward from before the load remains.
    /// </summary>
    private static void on_save_system_load_started_listener() {
        dismiss_all();
        PopupOfferWallRewards.Pending = IncentType.Invalid;
    }

    private static void on_screen_map_load_complete_listener() {
        queue_pending_popups(UISource.PopupManagerScreenMapLoadComplete);
    }

    private static void on_screen_show_listener(ScreenBase screen) {
        queue_pending_popups(UISource.PopupManagerScreenShow);
    }

    private static void on_toast_dismiss_tweens_finished_listener(ToastBase toast) {
        queue_pending_popups(UISource.PopupManagerToastDismiss);
    }

    private static void on_tournament_enrolled_listener() {
        PopupTournamentState.IsPending = true;
        queue_pending_popups(UISource.PopupManagerTournamentEnrolled);
    }

    /// <summary>
    /// Preview always marks the tournament popup, Scoring and Concluding mark it only for an
    /// enrolled player, and other states leave the flag as it was; a pass is queued in every case.
    /// </summary>
    private static void on_tournament_state_changed_listener() {
        switch (TournamentManager.FeatureState) {
            case FeatureState.Preview: PopupTournamentState.IsPending = true; break;
            case FeatureState.Scoring:
            case FeatureState.Concluding: PopupTournamentState.IsPending = (TournamentManager.IsEnrolled); break;
        }
        queue_pending_popups(UISource.PopupManagerTournamentStateChanged);
    }

    /// <summary>
    /// Only ever sets the flag, so a state other than Active leaves an earlier true in place.
    /// </summary>
    private static void on_video_event_state_changed_listener() {
        if (VideoEventManager.FeatureState == FeatureState.Active) PopupVideoEventState.IsPending = true;
        queue_pending_popups(UISource.PopupManagerVideoEventStateChanged);
    }

    #endregion Implementation
}

/*
 * Tracks rewarded-video and offer-wall incentives. It banks offer-wall reward amounts per provider
 * in persisted, separator-joined lists until apply_offer_wall_points pays them out, and counts
 * videos watched per day. It also gates two video offers, free candy and product candy upgrade,
 * behind AB-variable switches, player level and randomized cooldowns. setup must run first,
 * because it subscribes the listeners, builds both cooldowns that the offer methods rely on, and
 * reloads the banked points. Only offers still Incomplete can be completed or declined, and
 * completion or decline restarts cooldowns and raises the free-candy conditions event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class IncentivizeManager : ManagerSingleton<IncentivizeManager>
{
    public const double TAPJOY_LOW_CURRENCY_TRIGGER = 10;

    public const int TAPJOY_LEVEL_REQUIREMENT = 5;
    public const int TAPJOY_LEVEL_REQUIREMENT_INTTERSTITIAL = 5;

    public const int VIDEO_CURRENCY_PREMIUM_AMOUNT = 3;

    /// <summary>Save string value.</summary>
    private const string SAVE_KEY_IRON_SOURCE = "IncentivizeManager::IronSourceOfferWallRewards";

    /// <summary>Save int value.</summary>
    private const string SAVE_KEY_NUM_VIDEOS = "IncentivizeManager::NumVideos";

    /// <summary>Save string value.</summary>
    private const string SAVE_KEY_TAPJOY = "IncentivizeManager::OfferWallRewards";

    /// <summary>Save double value.</summary>
    private const string SAVE_KEY_TIME_OFFER_WALL = "IncentivizeManager::LastOfferWallTime";

    /// <summary>Save double value.</summary>
    private const string SAVE_KEY_TIME_VIDEO = "IncentivizeManager::LastVideoTime";

    /// <summary>Save double value.</summary>
    private const string SAVE_KEY_TIME_VIDEO_RESET = "IncentivizeManager::TimeVideoReset";

    /// <summary>Save double value.</summary>
    private const string SAVE_KEY_TIME_VIDEO_RESET_FREE_CANDY = "CandyManager::TimeVideoResetFreeCandy";

    /// <summary>Save double value.</summary>
    private const string SAVE_KEY_TIME_VIDEO_RESET_PRODUCT_CANDY_UPGRADE = "CandyManager::TimeVideoResetProductCandyUpgrade";

    /// <summary>The character used to delimit multiple points.</summary>
    private const char SEPARATOR = ':';

    /// <summary>
    /// This is the amount of the number of failures we have to see before we record how long the bad status quo has been. We
    /// need to wait some amount of time because the majority of the failures we usually see would be due to a random bad roll.
    /// </summary>
    [SerializeField]
    private int m_video_failure_cooldown_threshold_free_candy;

    /// <summary>
    /// Created in setup from AB-variable min and max seconds, keyed by their save keys; before
    /// setup they are null, which the SecondsRemaining getters report as zero.
    /// </summary>
    private static CooldownRandom s_cooldown_video_free_candy = null;
    private static CooldownRandom s_cooldown_video_product_candy_upgrade = null;

    /// <summary>
    /// Each entry is one banked reward amount; the list mirrors the persisted string under the
    /// provider's save key and is emptied when paid out.
    /// </summary>
    private static List<double> s_points_tapjoy = new List<double>(4);
    private static List<double> s_points_iron_source = new List<double>(4);

    /// <summary>
    /// This occurs when there is a change to free candy's conditions, which can be due to player level changes, animal level changes,
    /// or if we are starting the cooldown.
    /// </summary>
    public static event Action on_video_free_candy_conditions_changed_event = null;

    /// <summary>
    /// Handle of the pending wait for the free-candy cooldown to end; it is passed by ref so the
    /// scheduling call can assign it, and it is cleared when the wait fires or coroutines are
    /// stopped.
    /// </summary>
    private static Coroutine s_wait_for_video_free_candy_cooldown_complete = null;

    /// <summary>
    /// Set by the UI incent redirect listener and reset to Invalid in setup.
    /// </summary>
    public static IncentType LastIncentType { get; private set; }

    /// <summary>
    /// Consecutive free-candy completions with no points, reset to zero on a success; being a plain
    /// static, it is not saved.
    /// </summary>
    public static int VideoFailureCounterFreeCandy { get; private set; }

    public static bool IsVideoAvailable
    {
        get
        {
            // The message is discarded; only the availability result matters here.
            string message = string.Empty;
            return is_available(IncentType.Video, out message);
        }
    }

    /// <summary>
    /// Reset to zero by is_available_video once the stored reset time has passed.
    /// </summary>
    public static int NumVideosWatched
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); }

        private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); }
    }

    public static double SecondsRemainingCooldownVideoFreeCandy
    {
        get { return s_cooldown_video_free_candy != null ?  s_cooldown_video_free_candy.SecondsRemaining : 0; }
    }

    public static double SecondsRemainingCooldownVideoProductCandyUpgrade
    {
        get { return s_cooldown_video_product_candy_upgrade != null ? s_cooldown_video_product_candy_upgrade.SecondsRemaining : 0; }
    }

    public static double TimeOfferWall
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_OFFER_WALL); }

        private set { SaveSystem.set_double(SAVE_KEY_TIME_OFFER_WALL, value); }
    }

    public static double TimeVideo
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO); }

        private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO, value); }
    }

    /// <summary>
    /// Compared against Main.CurrentTime in is_available_video, which moves it to Main.Midnight
    /// whenever it has passed.
    /// </summary>
    public static double TimeVideoReset
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET); }

        private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); }
    }

    #region global
    public static void setup()
    {
        // add_listeners removes before adding, so running setup again does not double-subscribe.
        add_listeners();

        float min_seconds_free = ABVariables.PRODUCT_CANDY_VIDEO_FREE_COOLDOWN_MIN.Value;
        float max_seconds_free = ABVariables.PRODUCT_CANDY_VIDEO_FREE_COOLDOWN_MAX.Value;

        float min_seconds_product_candy_upgrade = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_COOLDOWN_MIN.Value;
        float max_seconds_product_candy_upgrade = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_COOLDOWN_MAX.Value;

        // Cooldown lengths are read once here, so AB variable changes after setup take effect only
        // when setup runs again.
        s_cooldown_video_free_candy = new CooldownRandom(SAVE_KEY_TIME_VIDEO_RESET_FREE_CANDY, min_seconds_free, max_seconds_free);
        s_cooldown_video_product_candy_upgrade = new CooldownRandom(SAVE_KEY_TIME_VIDEO_RESET_PRODUCT_CANDY_UPGRADE, min_seconds_product_candy_upgrade, max_seconds_product_candy_upgrade);

        LastIncentType = IncentType.Invalid;

        // Rebuilds the in-memory lists from the persisted strings, replacing anything they held.
        load_offer_wall_points(s_points_iron_source, SAVE_KEY_IRON_SOURCE);
        load_offer_wall_points(s_points_tapjoy, SAVE_KEY_TAPJOY);
    }

    /// <summary>
    /// Banks a currency grant as offer-wall points only for Debug, Tutorial or UnitTest sources and
    /// only for Premium or CrateKey; CrateKey is banked as Tapjoy and Premium as IronSource, and
    /// non-positive amounts are dropped by the private overload.
    /// </summary>
    public static void add_offer_wall_points(CurrencyDelta currency_delta)
    {
        if (currency_delta == null)
            return;

        CurrencySource cd_source = currency_delta.CurrencySource;

        if (cd_source != CurrencySource.Debug && cd_source != CurrencySource.Tutorial && cd_source != CurrencySource.UnitTest)
            return;

        if (currency_delta.CurrencyType != CurrencyType.Premium && currency_delta.CurrencyType != CurrencyType.CrateKey)
            return;

        add_offer_wall_points(currency_delta.Amount, currency_delta.CurrencyType == CurrencyType.CrateKey ? CurrencySource.Tapjoy : CurrencySource.IronSource);
    }

    /// <summary>
    /// Pays out the provider's banked amounts with that source, then clears the list and deletes
    /// its save key; IronSource pays Premium, Tapjoy pays CrateKey, and any other source does
    /// nothing.
    /// </summary>
    public static void apply_offer_wall_points(CurrencySource source)
    {
        IncentType incent_type = get_incent_type(source);

        if (incent_type != IncentType.IronSource && incent_type != IncentType.Tapjoy)
            return;

        CurrencyType currency_type = incent_type == IncentType.IronSource ? CurrencyType.Premium : CurrencyType.CrateKey;

        List<double> list = incent_type == IncentType.IronSource ? s_points_iron_source : s_points_tapjoy;

        string save_key = incent_type == IncentType.IronSource ? SAVE_KEY_IRON_SOURCE : SAVE_KEY_TAPJOY;

        // One add_amount call per banked entry, so entries 5 and 10 give two grants of 5 and 10
        // rather than one of 15.
        for (int i = 0; i < list.Count; i++)
            CurrencyManager.add_amount(currency_type, list[i], source);

        list.Clear();
        SaveSystem.delete_key(save_key, SaveKeyType.Other);
    }

    /// <summary>
    /// Returns false with a null offer when get_free_candy finds the offer unavailable; otherwise
    /// it wraps the chosen candy definition.
    /// </summary>
    public static bool begin_video_offer_free_candy(out VideoOfferFreeCandy offer)
    {
        offer = null;

        CandyDefinition definition = get_free_candy();

        if (definition == null)
            return false;

        offer = new VideoOfferFreeCandy(definition);

        return true;
    }

    /// <summary>
    /// Gates the upgrade offer by source switch, player level, cooldown, a level cap and a random
    /// roll; on success the offer pairs the base candy with one raised by the configured amount.
    /// </summary>
    public static bool begin_video_offer_product_candy_upgrade(CandyDefinition definition_base, CandySource candy_source, out VideoOfferProductCandyUpgrade offer)
    {
        offer = null;

        if (definition_base == null)
            return false;

        bool product_package_active = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_ACTIVE_PRODUCT.Value;
        bool quickbuy_active = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_ACTIVE_QUICK_BUY.Value;

        int level_requirement = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_PLAYER_LEVEL_REQUIREMENT.Value;

        // && binds tighter than ||, so this reads (Product and its switch) or (QuickBuy and its
        // switch); any other source is never active.
        bool is_active_for_source = candy_source == CandySource.Product && product_package_active || candy_source == CandySource.QuickBuy && quickbuy_active;
        bool is_cooldown_active = s_cooldown_video_product_candy_upgrade.IsActive;

        if (!is_available(is_active_for_source, level_requirement, is_cooldown_active))
            return false;

        // Can't offer it if the base candy is considered "in the hidden zone", i.e., it's too high for the player (we don't want the player to be able to stack ridiculously high candies by watching video AND purchasing candy boxes.
        int level_restriction_subtrahend = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_LEVEL_RESTRICTION.Value;
        int level_base = definition_base.Level;
        // With max unlocked 10 and subtrahend 3, the cap is max(2, 7) - 1 = 6, so base levels up
        // to 6 qualify; the floor of 2 keeps the cap at least 1.
        int level_max_before_restriction = Mathf.Max(2, CandyManager.get_max_level_unlocked() - level_restriction_subtrahend) - 1;

        if (level_max_before_restriction < level_base)
            return false;

        float chance = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_OFFER_CHANCE.Value;
        // The offer passes when roll <= chance, so chance 0.25 passes about a quarter of rolls and
        // chance 1 always passes.
        float roll = UnityEngine.Random.value;

        if (chance < roll)
            return false;

        int level_increase_amount = ABVariables.PRODUCT_CANDY_VIDEO_UPGRADE_LEVEL_INCREASE_AMOUNT.Value;
        // Kept within valid definition levels: base 6 plus 2 gives level 8, but never more than
        // NumCandyDefinitions or less than 1.
        int level_final = Mathf.Clamp(level_base + level_increase_amount, 1, CandyManager.NumCandyDefinitions);
        CandyDefinition definition_final = CandyManager.get_definition(level_final);

        offer = new VideoOfferProductCandyUpgrade(definition_base, definition_final, candy_source);

        return true;
    }

    /// <summary>
    /// Only an Incomplete offer can complete; its status becomes Failure first, so any early return
    /// leaves it Failure and a second call is rejected.
    /// </summary>
    public static bool complete(VideoOfferFreeCandy offer, int points)
    {
        if (offer == null || offer.Status != VideoOfferStatus.Incomplete)
            return false;

        offer.Status = VideoOfferStatus.Failure;

        // Zero or negative points count as a failed video and extend the failure streak.
        if (points <= 0)
        {
            VideoFailureCounterFreeCandy++;

            // With threshold 3, the third consecutive failure and every later one start the
            // cooldown; earlier failures only reschedule the check and raise the event.
            on_video_free_candy_conditions_changed(ManagerSingleton<IncentivizeManager>.Data.m_video_failure_cooldown_threshold_free_candy <= VideoFailureCounterFreeCandy);

            return false;
        }

        // The box is created before the status becomes Success, so an exception here leaves the
        // offer at Failure.
        BoardManager.create_candy_box(offer.Definition, CandySource.VideoFree);

        offer.Status = VideoOfferStatus.Success;

        // A success clears the failure streak and always starts the cooldown.
        VideoFailureCounterFreeCandy = 0;

        on_video_free_candy_conditions_changed(true);

        return true;
    }

    /// <summary>
    /// Unlike the free-candy path, a failure here neither counts nor starts the cooldown, so later
    /// calls to begin_video_offer_product_candy_upgrade are not blocked by it.
    /// </summary>
    public static bool complete(VideoOfferProductCandyUpgrade offer, ValidationBehavior source, int points)
    {
        if (offer == null || offer.Status != VideoOfferStatus.Incomplete)
            return false;

        offer.Status = VideoOfferStatus.Failure;

        if (points <= 0)
            return false;

        ProductManager.ProductCandyUpgrade.finalize_purchase(offer, source);

        offer.Status = VideoOfferStatus.Success;

        s_cooldown_video_product_candy_upgrade.start();

        return true;
    }

    /// <summary>
    /// Declining starts the same cooldown as a success, so a decline blocks new upgrade offers just
    /// as long.
    /// </summary>
    public static bool decline(VideoOfferProductCandyUpgrade offer)
    {
        if (offer == null || offer.Status != VideoOfferStatus.Incomplete)
            return false;

        offer.Status = VideoOfferStatus.Declined;

        s_cooldown_video_product_candy_upgrade.start();

        return true;
    }

    public static IncentType get_incent_type(CurrencySource source)
    {
        switch (source)
        {
            case CurrencySource.IronSource:
                return IncentType.IronSource;
            case CurrencySource.Tapjoy:
                return IncentType.Tapjoy;
            default:
                return IncentType.Invalid;
        }
    }

    public static double get_points(CurrencySource source)
    {
        return get_points(get_incent_type(source));
    }

    /// <summary>
    /// Sums the banked amounts for IronSource or Tapjoy; any other type or an empty list gives 0.
    /// </summary>
    public static double get_points(IncentType incent_type)
    {
        if (incent_type != IncentType.IronSource && incent_type != IncentType.Tapjoy)
            return 0;

        List<double> list = incent_type == IncentType.Tapjoy ? s_points_tapjoy : s_points_iron_source;

        double sum = 0;

        for (int i = 0; i < list.Count; i++)
            sum += list[i];

        return sum;
    }

    public static bool has_points(IncentType incent_type)
    {
        if (incent_type != IncentType.IronSource && incent_type != IncentType.Tapjoy)
            return false;

        return get_points(incent_type) > 0;
    }

    /// <summary>
    /// Connectivity is checked first, so offline every type reports the localized no-internet
    /// message; types other than the three listed return false with an empty message.
    /// </summary>
    public static bool is_available(IncentType incent_type, out string message)
    {
        message = string.Empty;

        if (!NetworkStateManager.isConnected)
        {
            message = Localization.Get("ERROR_NO_INTERNET");

            return false;
        }

        switch (incent_type)
        {
            case IncentType.IronSource:
                return is_available_iron_source(out message);
            case IncentType.Tapjoy:
                return is_available_tapjoy(out message);
            case IncentType.Video:
                return is_available_video(out message);
        }

        return false;
    }
    #endregion

    #region UnityEditor
    /// <summary>
    /// Returns the candy a free video would grant, or null when the switch is off, the player level
    /// is too low or the cooldown is running.
    /// </summary>
    public static CandyDefinition get_free_candy()
    {
        bool is_active = ABVariables.PRODUCT_CANDY_VIDEO_FREE_ACTIVE.Value;
        
        int level_requirement = ABVariables.PRODUCT_CANDY_VIDEO_FREE_PLAYER_LEVEL_REQUIREMENT.Value;

        bool is_cooldown_active = s_cooldown_video_free_candy.IsActive;

        if (!is_available(is_active, level_requirement, is_cooldown_active))
            return null;

        // Cvar would be the max candy the player was going to see in the candy purchase packages, e.g., A1
        int level_subtrahend = ABVariables.PRODUCT_CANDY_VIDEO_FREE_LEVEL_SUBTRAHEND.Value;
        // With max unlocked 7 and subtrahend 2 this gives level 5; results below 1 clamp to 1 and
        // results above the count clamp to NumCandyDefinitions.
        int level = Mathf.Clamp(CandyManager.get_max_level_unlocked() - level_subtrahend, 1, CandyManager.NumCandyDefinitions);

        return CandyManager.get_definition(level);
    }

    /// <summary>
    /// Optionally starts the cooldown, schedules a re-check for when an active cooldown ends, then
    /// raises the event; the default false lets level-change listeners re-evaluate without starting
    /// the cooldown.
    /// </summary>
    private static void on_video_free_candy_conditions_changed(bool start_cooldown = false)
    {
        if (start_cooldown)
            s_cooldown_video_free_candy.start();

        if (s_cooldown_video_free_candy.IsActive)
            wait_to_call(on_wait_for_video_free_candy_cooldown_complete, ref s_wait_for_video_free_candy_cooldown_complete, s_cooldown_video_free_candy.SecondsRemaining);

        if (on_video_free_candy_conditions_changed_event != null)
            on_video_free_candy_conditions_changed_event();
    }

    /// <summary>
    /// This occurs when the cooldown completes.
    /// </summary>
    private static void on_wait_for_video_free_candy_cooldown_complete()
    {
        // Cleared before re-checking, since the handle refers to a wait that has just finished.
        s_wait_for_video_free_candy_cooldown_complete = null;

        // We call it with false for the cooldown here because we want to make sure there is no chance we'd be calling it in an infinite loop,
        // since this function calls the wait again if the cooldown is still active.
        on_video_free_candy_conditions_changed(false);
    }
    #endregion

    #region events
    private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
    {
        on_video_free_candy_conditions_changed();
    }

    /// <summary>
    /// Zero-amount grants are ignored; video grants stamp the time and add to the daily count,
    /// while offer-wall grants are matched to a provider by name and banked, and grants from
    /// unmatched providers are dropped before the time is stamped.
    /// </summary>
    private static void on_incentivized_reward_granted_listener(ref RewardInfo info)
    {
        if (info.m_reward_amount == 0)
            return;

        if (!info.m_is_offerwall)
        {
            TimeVideo = Main.CurrentTime;

            NumVideosWatched++;
        }
        else
        {
            CurrencySource source = CurrencySource.Invalid;

            // Tapjoy is tested first, so a name containing both substrings is treated as Tapjoy;
            // Contains is case-sensitive.
            if (info.m_provider_name.Contains("Tapjoy"))
                source = CurrencySource.Tapjoy;
            else if (info.m_provider_name.Contains("IronSource"))
                source = CurrencySource.IronSource;

            if (source == CurrencySource.Invalid)
                return;

            TimeOfferWall = Main.CurrentTime;

            add_offer_wall_points(info.m_reward_amount, source);
        }
    }

    private static void on_player_level_changed_listener(int level_previous, int level_new)
    {
        on_video_free_candy_conditions_changed();
    }

    private static void on_ui_incent_redirect_listener(IncentType incent_type)
    {
        LastIncentType = incent_type;
    }
    #endregion

    #region mics
    /// <summary>
    /// Appends the amount and rewrites the whole persisted list; for example, entries 5 and 10 save
    /// as "5:10".
    /// </summary>
    private static void add_offer_wall_points(double amount, CurrencySource source)
    {
        if (amount <= 0)
            return;

        if (source != CurrencySource.IronSource && source != CurrencySource.Tapjoy)
            return;

        string save_key = SAVE_KEY_TAPJOY;
        List<double> list = s_points_tapjoy;

        if (source == CurrencySource.IronSource)
        {
            list = s_points_iron_source;
            save_key = SAVE_KEY_IRON_SOURCE;
        }

        list.Add(amount);

        // The string is rebuilt from the full list each time, so the saved value matches what is
        // held in memory.
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < list.Count; i++)
        {
            if (sb.Length > 0)
                sb.Append(SEPARATOR);
            
            sb.Append(list[i].ToString());
        }

        SaveSystem.set_string(save_key, sb.ToString());
    }

    /// <summary>
    /// Shared gate for both video offers: the switch must be on, the player level at least the
    /// requirement, and the cooldown idle.
    /// </summary>
    private static bool is_available(bool is_active, int player_level_requirement, bool is_cooldown_active)
    {
        int player_level = PlayerManager.Level;

        bool satisfied_level = player_level_requirement <= player_level;

        return is_active && satisfied_level && !is_cooldown_active;
    }

    /// <summary>
    /// Nothing further gates this provider once connected; the message stays empty.
    /// </summary>
    private static bool is_available_iron_source(out string message)
    {
        message = string.Empty;

        return true;
    }

    /// <summary>
    /// Nothing further gates this provider once connected; the message stays empty.
    /// </summary>
    private static bool is_available_tapjoy(out string message)
    {
        message = string.Empty;

        return true;
    }

    /// <summary>
    /// Never blocks videos; it only resets the watch count when the stored reset time has passed
    /// and moves the reset time to Main.Midnight.
    /// </summary>
    private static bool is_available_video(out string message)
    {
        message = string.Empty;

        double current_time = Main.CurrentTime;

        if (TimeVideoReset < current_time)
        {
            NumVideosWatched = 0;
            TimeVideoReset = Main.Midnight;
        }

        return true;
    }

    /// <summary>
    /// Unparseable entries are skipped, including the single empty entry that splitting an empty
    /// string yields, so a missing key gives an empty list.
    /// </summary>
    private static void load_offer_wall_points(List<double> list, string save_key)
    {
        list.Clear();

        string values = SaveSystem.get_string(save_key, string.Empty);

        string[] points = values.Split(SEPARATOR);
        double result = 0;

        for (int i = 0; i < points.Length; i++)
        {
            if (double.TryParse(points[i], out result))
                list.Add(result);
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Dropping the handle keeps the static field from referring to a stopped coroutine.
        s_wait_for_video_free_candy_cooldown_complete = null;
    }

    /// <summary>
    /// Removing first ensures each event ends up with exactly one subscription from this class.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();

        AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;

        Animal.on_animal_level_changed_event += on_animal_level_changed_listener;

        UIManager.on_ui_incent_redirect_event += on_ui_incent_redirect_listener;

        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
    }

    private static void remove_listeners()
    {
        AdSystem.OnRewardGrantedEvent -= on_incentivized_reward_granted_listener;

        Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;

        UIManager.on_ui_incent_redirect_event -= on_ui_incent_redirect_listener;

        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
    }
    #endregion
}

/*
 * Keeps a count for each AlertType in a static dictionary and raises on_alert_active_event
 * whenever a count changes, so UI badges can follow game state. setup must run first: it
 * subscribes to events from many game systems, pads the dictionaries, computes every alert once
 * and starts a polling coroutine. After that, counts change along two paths: listeners that
 * recompute only the alerts their event touches, and a coroutine that rechecks alerts which have
 * no change event. Suppression flags, set when certain screens are shown or dismissed, hold some
 * alerts back until a later event clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===============================================================================
/// <summary>
/// The AlertManager stores and keeps updated various alert states, which will generally be
/// displayed in the UI when they are active.
/// </summary>
//===============================================================================
public class AlertManager : ManagerSingleton<AlertManager>
{
    /// <summary>
    /// Invoked when the active state of an alert has changed,
    /// so the UI can be updated accordingly.
    /// </summary>
    public static event Action<AlertType, int> on_alert_active_event = null;

    /// <summary>
    /// Save key for the time the TapjoyIncent alert last came on; it is stored through SaveSystem
    /// rather than a field, so the value is read back from save data on every access.
    /// </summary>
    private const    string    SAVE_KEY_DATE_TAPJOY_INCENT    = "AlertManager::DateTapjoyIncent";

    /// <summary>
    /// Premium currency below this amount counts as spent, which is one condition for the
    /// TapjoyIncent alert.
    /// </summary>
    private const    double    TAPJOY_CURRENCY_PREMIUM_AMOUNT = 10d;
    /// <summary>
    /// Seconds that must pass after the last premium currency purchase before TapjoyIncent can come
    /// on (604800 seconds is seven days).
    /// </summary>
    private const    double    TAPJOY_SECONDS_IAP_DELAY       = 604800d;
    /// <summary>
    /// Seconds that must pass after TapjoyIncent last came on before it can come on again (172800
    /// seconds is two days).
    /// </summary>
    private const    double    TAPJOY_SECONDS_INACTIVE        = 172800d;

    // This controls the rate at which we poll for some values that we don't have updates for
    private const    float                        POLL_RATE     = 2.0f;
    /// <summary>
    /// A single WaitForSeconds instance is shared by every yield in poll_coroutine, so the loop
    /// allocates no new wait objects per step.
    /// </summary>
    private static readonly YieldInstruction      WAIT_FOR_POLL = new WaitForSeconds(2.0f);

    // Alert values
    private static   Dictionary<AlertType, int>    s_alerts                       = new Dictionary<AlertType, int>(new EnumEqualityComparer<AlertType>());
    /// <summary>
    /// Last free video candy reported by IncentivizeManager; comparing against it tells the
    /// conditions listener whether a different candy appeared.
    /// </summary>
    private static   CandyDefinition               s_candy_definition_video_free  = null;

    // Polling coroutine
    private static   Coroutine    s_coroutine_poll    = null;

    /// <summary>
    /// Gacha products are fetched once, the first time the gacha alert is computed while unlocked,
    /// and then reused on every later update.
    /// </summary>
    private static ProductGacha[] s_products_gacha = null;

    // Suppression flags
    private static   bool    s_is_animal_type_recent_suppressed   = false;
    /// <summary>
    /// Set when the candy product screen is shown; it stops a pending free video candy from turning
    /// ProductCandy back on until the listener for free candy conditions clears it.
    /// </summary>
    private static   bool    s_is_candy_video_free_suppressed     = false;
    /// <summary>
    /// Per-tier flags read by update_reward_crate; a tier is released only when the crate key
    /// amount rises across that crate's price.
    /// </summary>
    private static   Dictionary<TierType, bool>    s_is_reward_crate_suppressed = new Dictionary<TierType, bool>(new EnumEqualityComparer<TierType>());
    /// <summary>
    /// Set when the player follows a Tapjoy redirect while TapjoyIncent is on; while it is set, the
    /// poll loop skips the Tapjoy check and update_tapjoy_incent forces the alert off.
    /// </summary>
    private static   bool    s_is_tapjoy_incent_suppressed        = false;
    /// <summary>
    /// Set when the VIP screen is dismissed while the VIP alert is on, and cleared by any VIP
    /// currency change.
    /// </summary>
    private static   bool    s_is_vip_suppressed                  = false;

    /// <summary>
    /// With no saved value, the default of 0 makes this equal to Main.CurrentTime.
    /// </summary>
    private static double SecondsSinceTapjoyIncent
    {
        // Subtracts the saved TimeTapjoyIncent from Main.CurrentTime.
        get { return Main.CurrentTime - TimeTapjoyIncent; }
    }

    /// <summary>
    /// Getter and setter go straight to SaveSystem, with 0 returned when nothing has been saved.
    /// </summary>
    private static double TimeTapjoyIncent
    {
        get { return SaveSystem.get_double(SAVE_KEY_DATE_TAPJOY_INCENT, 0d); }
        set { SaveSystem.set_double(SAVE_KEY_DATE_TAPJOY_INCENT, value); }
    }

    //----------
    // Methods
    //----------
    public static void setup()
    {
        // add_listeners unsubscribes first, so calling setup again does not register each handler
        // twice.
        add_listeners();
        // The padding calls come before update_alerts because set_active and
        // is_reward_crate_suppressed read through the dictionary indexer, which throws
        // KeyNotFoundException for a key that is absent.
        EnumHelper.pad_missing_enums<AlertType>(s_alerts                      , 0    , false);
        EnumHelper.pad_missing_enums<TierType> (s_is_reward_crate_suppressed  , false, false);

        // Computes every alert once so that counts are correct before any event arrives.
        update_alerts();

        // Festival system needs to be kicked manually to work right
        if (FestivalManager.FeatureState == FeatureState.Active)
        {
            // This runs after update_festival and replaces its count with 1 whenever the feature
            // is active, even when there are zero unclaimed rewards.
            set_active(AlertType.Festival, true);
        }

        // The coroutine handle is kept in s_coroutine_poll so it can be tracked and then cleared
        // in on_stop_all_coroutines.
        ManagerSingleton<AlertManager>.start_coroutine(poll_coroutine(), ref s_coroutine_poll);
    }

    //---------------------------------
    // Public Methods - Object Queries
    //---------------------------------

    public static int get_num_active(HabitatType habitat_type, params AlertType[] alert_types)
    {
        // A null params array yields 0; an empty array also yields 0 because the loop never runs.
        if (alert_types == null) { return 0; }

        int num_active = 0;
        for (int i = 0, imax = alert_types.Length; i < imax; i++)
        {
            // Each type goes through the per-habitat overload, so ProductHabitatSocket is computed
            // live while other types come from s_alerts. For example, with QueueEgg at 3 and a
            // socket that can be bought, [ProductHabitatSocket, QueueEgg] gives 1 + 3 = 4.
            num_active += get_num_active(habitat_type, alert_types[i]);
        }
        return num_active;
    }

    public static int get_num_active(params AlertType[] alert_types)
    {
        if (alert_types == null) { return 0; }

        int num_active = 0;
        for (int i = 0, imax = alert_types.Length; i < imax; i++)
        {
            // Sums the stored counts; ProductHabitatSocket is not computed here, so it contributes
            // only what s_alerts holds for it.
            num_active += get_num_active(alert_types[i]);
        }
        return num_active;
    }

    public static int get_num_active(AlertType alert_type)
    {
        int num_active = 0;
        // A type missing from s_alerts counts as 0 rather than throwing.
        if (s_alerts.TryGetValue(alert_type, out num_active) == false)
        {
            return 0;
        }

        return num_active;
    }

    public static int get_num_active(HabitatType habitat_type, AlertType alert_type)
    {
        // The socket alert depends on a habitat, so it is computed on demand as 0 or 1 instead of
        // being read from s_alerts.
        if (alert_type == AlertType.ProductHabitatSocket)
        {
            return (is_active_product_habitat_socket(habitat_type) ? 1 : 0);
        }

        return get_num_active(alert_type);
    }

    public static bool is_active(AlertType alert_type)
    {
        return (get_num_active(alert_type) > 0);
    }

    public static bool is_any_active(params AlertType[] alert_types)
    {
        if (alert_types == null) { return false; }

        for (int i = 0, imax = alert_types.Length; i < imax; i++)
        {
            // Returns on the first type that has a count above 0.
            if (is_active(alert_types[i])) { return true; }
        }
        return false;
    }

    public static bool is_reward_crate_suppressed(TierType tier_type)
    {
        // Uses the indexer, so it relies on setup having padded every TierType.
        return s_is_reward_crate_suppressed[tier_type];
    }

    //----------
    // Methods
    //----------

    public override void on_stop_all_coroutines()
    {
        // The base call runs first; the stored handle is then cleared so it no longer refers to
        // the stopped polling coroutine.
        base.on_stop_all_coroutines();

        s_coroutine_poll = null;
    }

    //-----------------------------
    // Public Methods - Accessors
    //-----------------------------
    public static void set_reward_crate_suppressed(TierType tier_type, bool value)
    {
        s_is_reward_crate_suppressed[tier_type] = value;
    }

    //------------------------------
    // Private Methods - Listeners
    //------------------------------

    private static void add_listeners()
    {
        // Removing a delegate that was never added does nothing in C#, so this is harmless on the
        // first call.
        remove_listeners();

        Achievement       .on_achievement_claimed_event        += on_achievement_claimed_listener;
        Achievement       .on_achievement_tier_complete_event  += on_achievement_tier_complete_listener;
        Animal            .on_animal_acquired_event            += on_animal_acquired_listener;
        Animal            .on_animal_viewed_event              += on_animal_viewed_listener;
        BoardManager      .on_candy_box_created_event          += on_candy_box_created_listener;
        BoardManager      .on_egg_box_created_event            += on_egg_box_created_listener;
        CandyManager      .on_candy_unlocked_event             += on_candy_unlocked_listener;
        Currency          .on_currency_crate_key_changed_event += on_currency_crate_key_changed_listener;
        Currency          .on_currency_perk_changed_event      += on_currency_perk_changed_listener;
        Currency          .on_currency_token_changed_event     += on_currency_token_changed_listener;
        Currency          .on_currency_vip_changed_event       += on_currency_vip_changed_listener;
        FestivalManager   .on_festival_reward_available_event  += on_festival_reward_available_listener;
        GCFacebookManager .on_requests_loaded_event            += on_requests_loaded_listener;
        IncentivizeManager.on_video_free_candy_conditions_changed_event += on_video_free_candy_conditions_changed_listener;
        PerkManager       .on_perk_activated_event             += on_perk_activated_listener;
        PerkManager       .on_perks_reset_event                += on_perks_reset_listener;
        ProductGacha      .on_product_gacha_purchased_event    += on_product_gacha_purchased_listener;
        ProductGacha      .on_product_gacha_time_changed_event += on_product_gacha_time_changed_listener;
        ProfitBoostManager.on_profit_boost_activated_event     += on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_expired_event       += on_profit_boost_expired_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event      += on_profit_boost_upgraded_listener;
        QueueManager      .on_queue_candy_changed_event        += on_queue_candy_changed_listener;
        QueueManager      .on_queue_egg_changed_event          += on_queue_egg_changed_listener;
        ScreenBase        .on_screen_dismiss_event             += on_screen_dismiss_listener;
        ScreenBase        .on_screen_show_event                += on_screen_show_listener;
        SessionManager    .OnApplicationResumeEvent            += on_application_resume_listener;
        UIManager         .on_ui_incent_redirect_event         += on_ui_incent_redirect_listener;
        VideoEventManager .on_video_event_state_changed_event  += on_video_event_state_changed_listener;
        WidgetBoard       .on_candy_box_spawned_event          += on_candy_box_spawned_listener;
        WidgetBoard       .on_egg_box_spawned_event            += on_egg_box_spawned_listener;
    }

    private static void remove_listeners()
    {
        Achievement       .on_achievement_claimed_event          -= on_achievement_claimed_listener;
        Achievement       .on_achievement_tier_complete_event    -= on_achievement_tier_complete_listener;
        Animal            .on_animal_acquired_event              -= on_animal_acquired_listener;
        Animal            .on_animal_viewed_event                -= on_animal_viewed_listener;
        BoardManager      .on_candy_box_created_event            -= on_candy_box_created_listener;
        BoardManager      .on_egg_box_created_event              -= on_egg_box_created_listener;
        CandyManager      .on_candy_unlocked_event               -= on_candy_unlocked_listener;
        Currency          .on_currency_crate_key_changed_event   -= on_currency_crate_key_changed_listener;
        Currency          .on_currency_perk_changed_event        -= on_currency_perk_changed_listener;
        Currency          .on_currency_token_changed_event       -= on_currency_token_changed_listener;
        Currency          .on_currency_vip_changed_event         -= on_currency_vip_changed_listener;
        FestivalManager   .on_festival_reward_available_event    -= on_festival_reward_available_listener;
        GCFacebookManager .on_requests_loaded_event              -= on_requests_loaded_listener;
        IncentivizeManager.on_video_free_candy_conditions_changed_event   -= on_video_free_candy_conditions_changed_listener;
        PerkManager       .on_perk_activated_event               -= on_perk_activated_listener;
        PerkManager       .on_perks_reset_event                  -= on_perks_reset_listener;
        ProductGacha      .on_product_gacha_purchased_event      -= on_product_gacha_purchased_listener;
        ProductGacha      .on_product_gacha_time_changed_event   -= on_product_gacha_time_changed_listener;
        ProfitBoostManager.on_profit_boost_activated_event       -= on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_expired_event         -= on_profit_boost_expired_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event        -= on_profit_boost_upgraded_listener;
        QueueManager      .on_queue_candy_changed_event          -= on_queue_candy_changed_listener;
        QueueManager      .on_queue_egg_changed_event            -= on_queue_egg_changed_listener;
        ScreenBase        .on_screen_dismiss_event               -= on_screen_dismiss_listener;
        ScreenBase        .on_screen_show_event                  -= on_screen_show_listener;
        SessionManager    .OnApplicationResumeEvent              -= on_application_resume_listener;
        UIManager         .on_ui_incent_redirect_event           -= on_ui_incent_redirect_listener;
        VideoEventManager .on_video_event_state_changed_event    -= on_video_event_state_changed_listener;
        WidgetBoard       .on_candy_box_spawned_event            -= on_candy_box_spawned_listener;
        WidgetBoard       .on_egg_box_spawned_event              -= on_egg_box_spawned_listener;
    }

    //-----------------------
    // Private Methods - Get
    //-----------------------
    private static bool is_active_product_habitat_socket(HabitatType habitat_type)
    {
        // Invalid habitats never show the alert.
        if(habitat_type == HabitatType.Invalid) { return false; }

        // Finds the socket product whose HabitatType matches; a habitat without one gives no
        // alert.
        ProductHabitatSocket product = ProductManager.get<ProductHabitatSocket>(x => x.HabitatType == habitat_type);
        if (product  == null)                     { return false; }
        // The player must be able to afford the socket price.
        if (CurrencyManager.has_amount(product.Price) == false)   { return false; }

        // The socket must also be unlockable and the habitat full; all four checks must pass for
        // the result to be true.
        return (HabitatManager.is_socket_unlockable(habitat_type) && HabitatManager.is_full(habitat_type));
    }
    
    //-----------------------
    // Private Methods - Set
    //-----------------------
    
    private static void set_active(AlertType alert_type, bool is_active)
    {
        // true maps to a count of 1 and false to 0.
        set_active(alert_type, is_active ? 1 : 0);
    }

    private static void set_active(AlertType alert_type, int num_active)
    {
        // Invalid is never stored and never raises the event.
        if (alert_type == AlertType.Invalid)
        {
            return;
        }
        // Skips unchanged values, so on_alert_active_event fires only on a real change, even
        // though update_alerts recomputes everything on each screen show and dismiss.
        if (s_alerts[alert_type] == num_active)
        {
            return;
        }

        s_alerts[alert_type] = num_active;

        if (on_alert_active_event != null)
        {
            // Handlers receive the new count, not a bool; the count can exceed 1 for counted
            // alerts such as Achievements or QueueEgg.
            on_alert_active_event(alert_type, num_active);
        }
    }

    //------------------------------
    // Private Methods - Update
    //------------------------------
    private static void update_alerts()
    {
        // update_tournament is not part of this pass; only poll_coroutine refreshes the tournament
        // alerts.
        update_achievement();
        update_animal();
        update_animal_gacha();
        update_facebook();
        update_festival();
        update_fortune_wheel();
        update_offer_wall_points();
        update_perk();
        update_product_candy();
        update_product_currency_perk_soft();
        update_profit_boost();
        update_queue_candy();
        update_queue_egg();
        update_reward_crate();
        update_reward_vault_incent();
        update_tapjoy_incent();
        update_video_event();
        update_vip();
    }

    private static void update_achievement()
    {
        set_active(AlertType.Achievements, AchievementManager.NumUnclaimedAchievements);
    }

    private static void update_animal()
    {
        set_active(AlertType.AnimalNew, AnimalManager.get_num_new_animals());
    }

    private static void update_animal_gacha()
    {
        // While the gacha is locked, only the combined AnimalGacha count is zeroed; the per-tier
        // counts keep their last values.
        if (AnimalGachaManager.IsUnlocked == false)
        {
            set_active(AlertType.AnimalGacha, 0);
            return;
        }

        if (s_products_gacha == null)
        {
            s_products_gacha = ProductManager.get<ProductGacha>();
        }

        int num_bronze = 0;
        int num_silver = 0;
        int num_gold = 0;
        for (int i = 0; i < s_products_gacha.Length; i++)
        {
            ProductGacha product_gacha = s_products_gacha[i];

            // Active free pulls
            if (product_gacha.IsTimeBased && product_gacha.SecondsRemaining <= 0)
            {
                num_bronze += 1;
            }

            // Tokens we can pull with
            switch (product_gacha.TierType)
            {
                case TierType.Bronze:
                {
                    // Token counts are added once for each product of that tier found in
                    // s_products_gacha. For example, one bronze product with a ready timer and 2
                    // bronze tokens gives num_bronze = 3.
                    num_bronze += MathHelperZoo.to_int(CurrencyManager.get_amount(CurrencyType.TokenGachaBronze));
                    break;
                }

                case TierType.Silver:
                {
                    num_silver += MathHelperZoo.to_int(CurrencyManager.get_amount(CurrencyType.TokenGachaSilver));
                    break;
                }

                case TierType.Gold:
                {
                    num_gold += MathHelperZoo.to_int(CurrencyManager.get_amount(CurrencyType.TokenGachaGold));
                    break;
                }

                default: break;
            }
        }

        // Alert the player about recently unlocked animal types until the gacha screen has been seen
        int num_total_recent_gacha_animals_for_all_tiers = num_bronze + num_silver + num_gold;
        // The recently unlocked animal rule only lifts a zero total to 1, and only until the gacha
        // screen is dismissed with this alert on. Continuing the example: 3 bronze plus 1 silver
        // gives a total of 4, and this rule does not apply.
        if (num_total_recent_gacha_animals_for_all_tiers == 0 && !s_is_animal_type_recent_suppressed && ProductGacha.is_any_animal_type_unlocked_recently())
        {
            num_total_recent_gacha_animals_for_all_tiers = 1;
        }

        // Update all the alert values
        set_active(AlertType.AnimalGacha,       num_total_recent_gacha_animals_for_all_tiers);
        set_active(AlertType.AnimalGachaBronze, num_bronze);
        set_active(AlertType.AnimalGachaSilver, num_silver);
    }

    private static void update_product_candy()
    {
        // When the candy product is unavailable, this is the only place in the method that turns
        // ProductCandy off.
        if (ProductManager.ProductCandy.IsAvailable == false)
        {
            set_active(AlertType.ProductCandy, 0);
            return;
        }

        // This condition is to prevent the alert from regenerating in the middle of a play session
        CandyDefinition free_candy = IncentivizeManager.get_free_candy();
        bool is_video_free_candy = (free_candy != null);
        bool is_video_free_candy_alert_available = ((is_video_free_candy) && (s_is_candy_video_free_suppressed == false));

        // The alert is turned on here but never turned off while the product is available;
        // on_screen_show_listener clears it and sets the flags that stop this branch from turning
        // it back on.
        if (is_video_free_candy_alert_available || (CandyManager.IsUnlockedCandyViewed == false))
        {
            set_active(AlertType.ProductCandy, true);
        }
    }

    private static void update_product_currency_perk_soft()
    {
        if (PerkManager.IsUnlocked == false)
        {
            set_active(AlertType.ProductCurrencyPerkSoft, 0);
            return;
        }

        ProductCurrencyPerk product = ProductManager.ProductCurrencyPerkSoft;
        // The price is refreshed before the affordability check so the check uses the current
        // price.
        product.refresh();

        set_active(AlertType.ProductCurrencyPerkSoft, CurrencyManager.has_amount(product.Price) ? 1 : 0);
    }

    private static void update_facebook()
    {
        // Requests are cleaned up before they are counted, so the alert counts only what remains
        // after clean_up_requests.
        FacebookRewardManager.clean_up_requests();

        // The count is the number of loaded requests, or 0 when FacebookRewardManager reports the
        // feature unavailable.
        set_active(AlertType.FacebookRequests, !FacebookRewardManager.IsAvailable ? 0 : GCFacebookManager.Instance.Requests.Count);
    }

    private static void update_festival()
    {
        set_active(AlertType.Festival, FestivalManager.NumUnclaimedRewards);
    }

    private static void update_fortune_wheel()
    {
        // When the wheel is unavailable, both fortune wheel alerts keep whatever values they last
        // held.
        if (FortuneWheelManager.IsAvailable == false) { return; }
        
        double num_tokens = CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel);

        //where there are free spin display the alert
        if (num_tokens >= 1d)
        {
            set_active(AlertType.FortuneWheel, true);
        } else
        {
            set_active(AlertType.FortuneWheel, false);
        }

        set_active(AlertType.FortuneWheelFree, FortuneWheelManager.IsIncentAvailable);
    }

    private static void update_offer_wall_points()
    {
        // Each offer wall turns its points alert on or off independently.
        set_active(AlertType.TapjoyPoints,      IncentivizeManager.has_points(IncentType.Tapjoy));
        set_active(AlertType.IronSourcePoints,  IncentivizeManager.has_points(IncentType.IronSource));
    }

    private static void update_perk()
    {
        // The count is whatever PerkManager reports as available for the Perk currency.
        set_active(AlertType.Perk, PerkManager.get_num_perks_available(CurrencyType.Perk));
    }

    private static void update_profit_boost()
    {
        // Holding at least one profit boost token turns the alert on whether or not a boost is
        // expiring.
        if (CurrencyManager.has_amount(CurrencyType.TokenProfitBoost, 1d))
        {
            set_active(AlertType.ProfitBoost, true);
            return;
        }

        // With no token, the alert follows whether the boost for the active lineage is expiring.
        set_active(AlertType.ProfitBoost, ProfitBoostManager.is_expiring(LineageManager.ActiveLineageType));
    }

    private static void update_queue_candy()
    {
        set_active(AlertType.QueueCandy, QueueManager.NumCandy);
    }

    private static void update_queue_egg()
    {
        set_active(AlertType.QueueEgg, QueueManager.NumEgg);
    }

    private static void update_reward_crate()
    {
        int num = 0;

        ProductRewardCrate[] reward_crates = ProductManager.get<ProductRewardCrate>();
        for (int i = 0, imax = reward_crates.Length; i < imax; i++)
        {
            // Suppressed tiers are left out of the count entirely and their prices are not
            // updated.
            if (is_reward_crate_suppressed(reward_crates[i].TierType))
            {
                continue;
            }

            // The price is updated before the affordability test; the count is the number of
            // unsuppressed crates the player can buy now.
            reward_crates[i].update_price();
            if (CurrencyManager.has_amount(reward_crates[i].Price))
            {
                num += 1;
            }
        }

        set_active(AlertType.RewardCrate, num);
    }

    private static void update_reward_vault_incent()
    {
        set_active(AlertType.RewardVaultIncent, PopupRewardVault.IsIncentAvailable);
    }

    private static void update_tapjoy_incent()
    {
        // Suppression and pending TapjoyPoints both force the alert off, so TapjoyPoints must be
        // computed before this in update_alerts, as it is.
        if (s_is_tapjoy_incent_suppressed || is_active(AlertType.TapjoyPoints))
        {
            set_active(AlertType.TapjoyIncent, false);
            return;
        }

        // Requires a network connection and a player level of at least 5.
        if (NetworkStateManager.isConnected == false || PlayerManager.Level < 5)
        {
            set_active(AlertType.TapjoyIncent, false);
            return;
        }

        bool is_time_to_show = false;

        ProductCurrencyPremium product_currency_premium = ProductManager.get_last_product_purchased<ProductCurrencyPremium>();
        // The timing checks run only when there is no premium purchase or the last one is more
        // than 604800 seconds old; otherwise is_time_to_show stays false.
        if (product_currency_premium == null || (Main.CurrentTime - product_currency_premium.TimePurchased) > TAPJOY_SECONDS_IAP_DELAY)
        {
            // Did they spend all their premium currency?
            is_time_to_show = !CurrencyManager.has_amount(CurrencyType.Premium, TAPJOY_CURRENCY_PREMIUM_AMOUNT);

            // Did they just do a tapjoy offer?
            is_time_to_show = is_time_to_show && (SecondsSinceTapjoyIncent >= TAPJOY_SECONDS_INACTIVE);
        }

        // We don't want to show alert again until all conditions are met again after the current ones expire
        if (is_time_to_show)
        {
            // Saving the current time restarts the 172800-second wait. For example, when the alert
            // comes on at time T, any later evaluation before T + 172800 finds
            // SecondsSinceTapjoyIncent too small and sets the alert back to false.
            TimeTapjoyIncent = Main.CurrentTime;
        }

        set_active(AlertType.TapjoyIncent, is_time_to_show);
    }

    private static void update_tournament()
    {
        // When the player is not enrolled, both tournament alerts are cleared.
        if (TournamentManager.IsEnrolled == false)
        {
            set_active(AlertType.TournamentFriendIndex, false);
            set_active(AlertType.TournamentPercentile , false);
            return;
        }

        // Each alert is on while the current value differs from the previous one.
        set_active(AlertType.TournamentFriendIndex, (TournamentManager.CurrentFriendIndex != TournamentManager.PreviousFriendIndex));
        set_active(AlertType.TournamentPercentile , (TournamentManager.CurrentPercentile  != TournamentManager.PreviousPercentile ));
    }

    private static void update_video_event()
    {
        // Sets VideoEvent to off on every call.
        set_active(AlertType.VideoEvent, false);
    }

    private static void update_vip()
    {
        bool active = false;

        // VIP level 0 or suppression keeps the alert off.
        if (s_is_vip_suppressed == false && VIPManager.Level > 0)
        {
            // The alert is on when 14400 seconds or fewer remain, or when IsNewLevel is set.
            active = (VIPManager.SecondsRemaining <= 14400d || VIPManager.IsNewLevel);
        }

        set_active(AlertType.VIP, active);
    }

    //-------------
    // Coroutines
    //-------------
    
    private static IEnumerator poll_coroutine()
    {
        // Waits once before the loop, so the first polled update comes at least two waits after
        // setup.
        yield return WAIT_FOR_POLL;

        while (true)
        {
            // Every update below is followed by its own wait, spreading the checks across frames;
            // a full cycle takes nine waits, or eleven when neither the Tapjoy nor the VIP check
            // is suppressed.
            yield return WAIT_FOR_POLL;

            // Suppressed checks are skipped together with their waits, which shortens the cycle.
            if (s_is_tapjoy_incent_suppressed == false)
            {
                update_tapjoy_incent();
                yield return WAIT_FOR_POLL;
            }

            if (s_is_vip_suppressed == false)
            {
                update_vip();
                yield return WAIT_FOR_POLL;
            }

            update_animal_gacha();
            yield return WAIT_FOR_POLL;

            update_facebook();
            yield return WAIT_FOR_POLL;

            update_fortune_wheel();
            yield return WAIT_FOR_POLL;

            update_offer_wall_points();
            yield return WAIT_FOR_POLL;

            update_product_currency_perk_soft();
            yield return WAIT_FOR_POLL;

            update_reward_vault_incent();
            yield return WAIT_FOR_POLL;

            // This is the only place the tournament alerts are refreshed.
            update_tournament();
            yield return WAIT_FOR_POLL;

            update_video_event();
            yield return WAIT_FOR_POLL;
        }
    }

    //----------------
    // Listeners
    //----------------

    private static void on_achievement_claimed_listener(Achievement achievement, int tier)
    {
        // Both achievement events recount unclaimed achievements.
        update_achievement();
    }

    private static void on_achievement_tier_complete_listener(Achievement achievement, int tier)
    {
        update_achievement();
    }

    private static void on_animal_acquired_listener(Animal animal)
    {
        // A new animal can change both the new-animal count and the recently unlocked rule used by
        // the gacha alert.
        update_animal();
        update_animal_gacha();
    }

    private static void on_animal_viewed_listener(Animal animal)
    {
        update_animal();
    }

    private static void on_application_resume_listener(bool is_new_session_on_return)
    {
        // ProductCandy is rechecked only when resuming starts a new session.
        if (is_new_session_on_return)
        {
            update_product_candy();
        }
    }

    private static void on_candy_box_created_listener(BoardSocket board_socket, CandyBox candy_box)
    {
        update_queue_candy();
    }

    private static void on_candy_box_spawned_listener(WidgetCandyBox widget)
    {
        update_queue_candy();
    }

    private static void on_candy_unlocked_listener()
    {
        // An unlock can make CandyManager.IsUnlockedCandyViewed false, which update_product_candy
        // then uses to turn ProductCandy on.
        update_product_candy();
    }

    private static void on_currency_crate_key_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Check to see if crossed over the threshold
        if (delta > 0)
        {
            ProductRewardCrate[] reward_crates = ProductManager.get<ProductRewardCrate>();
            foreach (ProductRewardCrate reward_crate in reward_crates)
            {
                reward_crate.update_price();

                double new_amount = currency.Amount;
                // Releases a tier only when the old amount (new minus delta) was below the price
                // and the new amount reaches it. For example, with a price of 5, going from 3 to 6
                // (delta 3) releases the tier, while going from 5 to 7 does not.
                if ((new_amount - delta < reward_crate.Price.Amount) && (new_amount >= reward_crate.Price.Amount))
                {
                    set_reward_crate_suppressed(reward_crate.TierType, false);
                }
            }
        }

        // After any crate key change, the Facebook count and the reward crate count are both
        // refreshed.
        update_facebook();
        update_reward_crate();
    }

    private static void on_currency_perk_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        update_perk();
    }

    private static void on_currency_token_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Token changes alter the per-tier pull counts in the gacha alert.
        update_animal_gacha();
    }

    private static void on_currency_vip_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Any VIP currency change lifts the suppression before recomputing.
        s_is_vip_suppressed = false;
        update_vip();
    }

    private static void on_egg_box_created_listener(BoardSocket board_socket, EggBox egg_box)
    {
        update_queue_egg();
    }

    private static void on_egg_box_spawned_listener(WidgetEggBox widget)
    {
        update_queue_egg();
    }

    private static void on_festival_reward_available_listener(bool is_main_objective)
    {
        // The is_main_objective argument is ignored, and the count is read fresh.
        update_festival();
    }

    private static void on_perk_activated_listener(PerkDefinition definition)
    {
        update_perk();
    }

    private static void on_perks_reset_listener()
    {
        update_perk();
    }

    private static void on_product_gacha_time_changed_listener(ProductGacha product)
    {
        // A changed gacha timer can add or remove a free bronze pull.
        update_animal_gacha();
    }

    private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
    {
        update_animal_gacha();
    }

    private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        // Activation, expiry and upgrade all run the same token and expiry check.
        update_profit_boost();
    }

    private static void on_profit_boost_expired_listener(LineageType lineage_type)
    {
        update_profit_boost();
    }

    private static void on_profit_boost_upgraded_listener(LineageType lineage_type)
    {
        update_profit_boost();
    }

    private static void on_queue_candy_changed_listener(QueuedCandy queued_candy, bool is_queued)
    {
        // The count is read from QueueManager, so the changed item's details are not used.
        update_queue_candy();
    }

    private static void on_queue_egg_changed_listener(QueuedEgg queued_egg, bool is_queued)
    {
        update_queue_egg();
    }

    private static void on_requests_loaded_listener(List<GCFacebookRequest> unprocessed_requests)
    {
        update_facebook();
    }

    private static void on_screen_dismiss_listener(ScreenBase screen)
    {
        // Suppression is recorded only while the alert is on and a recent unlock exists, so
        // dismissing the gacha screen clears an alert that was raised only by that rule.
        if (screen is ScreenAnimalGacha)
        {
            // Catch any recent animal types that were unlocked.
            if (is_active(AlertType.AnimalGacha) && ProductGacha.is_any_animal_type_unlocked_recently())
            {
                s_is_animal_type_recent_suppressed = true;
            }
        }
        // Dismissing the VIP screen hides an active VIP alert until the VIP currency changes.
        if (screen is ScreenVIP)
        {
            if (is_active(AlertType.VIP))
            {
                s_is_vip_suppressed = true;
            }
        }
        // Flags are set before update_alerts so the recount already sees them.
        update_alerts();
    }

    private static void on_screen_show_listener(ScreenBase screen)
    {
        // The candy screen marks unlocked candy as viewed and suppresses the free video candy
        // before recounting; with both set, update_product_candy cannot turn the alert back on.
        if (screen is ScreenProductCandy)
        {
            CandyManager.IsUnlockedCandyViewed = true;
            s_is_candy_video_free_suppressed = true;
            set_active(AlertType.ProductCandy, false);
        }
        update_alerts();
    }

    private static void on_ui_incent_redirect_listener(IncentType incent_type)
    {
        // Suppresses only when the redirect is for Tapjoy and the alert is on at that moment.
        if (incent_type == IncentType.Tapjoy && is_active(AlertType.TapjoyIncent))
        {
            s_is_tapjoy_incent_suppressed = true;
        }
    }

    private static void on_video_event_state_changed_listener()
    {
        update_video_event();
    }

    private static void on_video_free_candy_conditions_changed_listener()
    {
        // If there's no candy available, then clear the suppression flag
        CandyDefinition candy = IncentivizeManager.get_free_candy();
        // When no free candy exists, the flag is cleared but ProductCandy is not recomputed here.
        if (candy == null)
        {
            s_is_candy_video_free_suppressed = false;
            return;
        }

        // If a new candy was unlocked, then clear the suppression flag
        if ((candy != null) && (candy != s_candy_definition_video_free))
        {
            s_is_candy_video_free_suppressed = false;
        }
        // Remembers this candy so a later call can tell whether it changed.
        s_candy_definition_video_free = candy;

        update_product_candy();
    }
}

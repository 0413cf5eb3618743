using System;
using System.Collections;
using CyleBex;
using UnityEngine;

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
using CyleBex.NativeUtilities;
#endif

//----------------------------------------------------------------------

public class Main : ManagerSingleton<Main>
{
    public const string GAME_NAME = "Merge Zoo";

    public const double MIN_VALUE = 1.0E-308;
    public const double MAX_VALUE = 1.0E308;

    public const string SAVE_KEY_APP_VERSION = "Main::Version";
    public const string SAVE_KEY_APP_REVISION = "Main::Revision";

    public const string SAVE_KEY_PLAY_TIME_SECONDS = "Main::PlayTimeSeconds";

    private const string APP_URL_IOS = "";

    private const string APP_URL_AMAZON = "";

    private const string APP_URL_GOOGLE = "";

    private const string MARKET_URL_GOOGLE = "";

    private const string SAVE_KEY_INSTALL_VERSION = "Main::InstallVersion";

    private const string SAVE_KEY_INSTALL_TIME = "Main::InstallTime";

    private const string SAVE_KEY_TIME_CHEAT_COUNT = "Main::TimeCheatCount";

    private const string SAVE_KEY_LOG_OUT = "Main::LogOut";

    private const string SAVE_KEY_SESSION = "Main::Session";

    private const string SAVE_KEY_NOTIFICATIONS = "Main::Notifications";

    private const string SAVE_KEY_VIBRATION = "Main::Vibration";

    private const double SECONDS_PER_TICK = 0.0000001;

    private const float SAVE_INTERVAL = 30f;

    private const float CLOUD_SAVE_TIMEOUT = 3f;

    private const float CLOUD_SAVE_HEARTBEAT = 300f;

    public static readonly DateTime BASE_DATE = new DateTime(2018, 1, 1, 0, 0, 0);

    private static int s_collect_garbage_requests = 0;

    private static Coroutine s_coroutine_network_plugins = null;

    private static Coroutine s_coroutine_save = null;

    private static Coroutine s_coroutine_start = null;

    private static bool s_is_cheat_session = false;

    private static bool s_is_cloud_save_forced = false;

    private static bool s_is_saving_locally = false;

    private static bool s_is_unpause_requested = false;

    private static DateTime s_login_date = default(DateTime);

    private static DateTime s_login_date_device = default(DateTime);

    private static long s_login_ticks = 0;

    private static long s_login_ticks_device = 0;

    private static Action s_on_quit_cancelled = null;

    private static double s_time_cloud_save = 0;

    private static double s_time_debug_seconds = 0;

    private static double s_time_session_set = 0;

    private static long s_ticks = 0;

    private static bool s_time_debug_message_sent = false;

    private static float s_save_delay_cloud = SAVE_INTERVAL;

    private static float s_save_delay_local = SAVE_INTERVAL;

    private static Coroutine s_wait_to_collect_garbage = null;

    private static Coroutine s_wait_to_get_cloud_patch_data = null;

    private static Coroutine s_wait_to_quit = null;

    private static Coroutine s_wait_to_quit_interstitial = null;

    //----------------------------------------------------------------------

    [SerializeField]
    private Transform m_recycling_bin;

    //----------------------------------------------------------------------

    public static Camera Camera { get; private set; }

    public static DateTime Date { get; private set; }

    public static DateTime DateDevice { get; private set; }

    public static string AdvertiserID { get; private set; }

    public static double Midnight { get; private set; }

    public static double SecondsCurrentSession { get; private set; }

    public static double SecondsInGame { get; private set; }

    public static double SecondsOutOfSync { get; private set; }

    public static double SecondsSinceInstall { get; private set; }

    public static double SecondsUntilMidnight { get; private set; }

    public static double CurrentTime { get; private set; }

    public static double CurrentTimeDevice { get; private set; }

    public static bool IsFirstSession { get; private set; }

    public static bool IsGameInitialized { get; private set; }

    public static bool IsGamePlayable { get; private set; }

    public static bool IsPaused { get; private set; }

    public static bool IsSavingEnabled { get; set; }

    public static bool IsTimeCheater { get; private set; }

    public static bool IsWaitingForSave
    {
        get
        {
            if (s_is_saving_locally)
            {
                return true;
            }

            if (s_save_delay_local <= 0f)
            {
                return true;
            }

            if (!CloudSaveHandler.IsAvailable)
            {
                return false;
            }

            if (s_save_delay_cloud <= 0f)
            {
                return true;
            }

            if (s_time_cloud_save.is_zero())
            {
                return false;
            }

            if (!GCCloudDataHandler.IsPostProcessBusy)
            {
                return false;
            }

            double time_since_start = Time.realtimeSinceStartup;

            return time_since_start - s_time_cloud_save < CLOUD_SAVE_TIMEOUT;
        }
    }

    public static DateTime InstallDate => Main.BASE_DATE.AddSeconds(InstallTime);

    public static double InstallTime
    {
        get => SaveSystem.get_double(SAVE_KEY_INSTALL_TIME, 0.0);
        private set => SaveSystem.set_double(SAVE_KEY_INSTALL_TIME, value);
    }

    public static float InstallVersion
    {
        get => SaveSystem.get_float(SAVE_KEY_INSTALL_VERSION, 0);
        private set => SaveSystem.set_float(SAVE_KEY_INSTALL_VERSION, value);
    }

    public static DateTime DateLogin => s_login_date;

    public static DateTime DateLoginDevice => s_login_date_device;

    public static bool NotificationsOn
    {
        get => ABVariables.NOTIFICATIONS_LOCAL_ACTIVE.Value && SaveSystem.get_bool(SAVE_KEY_NOTIFICATIONS, true);
        set
        {
            if (NotificationsOn == value)
            {
                return;
            }

            SaveSystem.set_bool(SAVE_KEY_NOTIFICATIONS, value);

            try
            {
                NotificationsManager.Instance.NotificationsEnabled = value;
            }
            catch (Exception)
            {
            }

            if (on_main_notifications_changed_event != null)
            {
                on_main_notifications_changed_event.Invoke(value);
            }
        }
    }

    public static Transform RecyclingBin => ManagerSingleton<Main>.Data.m_recycling_bin;

    public static float SaveSystemDataAppVersion
    {
        get => SaveSystem.get_float(SAVE_KEY_APP_VERSION, 0);
        private set => SaveSystem.set_float(SAVE_KEY_APP_VERSION, value);
    }

    public static int SaveSystemDataAppRevision
    {
        get => SaveSystem.get_int(SAVE_KEY_APP_REVISION, 0);
        private set => SaveSystem.set_int(SAVE_KEY_APP_REVISION, value);
    }

    public static int Session
    {
        get => SaveSystem.get_int(SAVE_KEY_SESSION, 0);

        private set
        {
            SaveSystem.set_int(SAVE_KEY_SESSION, value);
            s_time_session_set = Time.realtimeSinceStartup;
            IsFirstSession = (value == 1);
        }
    }

    public static int TimeCheatCounter
    {
        get => SaveSystem.get_int(SAVE_KEY_TIME_CHEAT_COUNT, 0);

        private set
        {
            if (value <= TimeCheatCounter)
            {
                return;
            }

            SaveSystem.set_int(SAVE_KEY_TIME_CHEAT_COUNT, value);
            s_is_cheat_session = true;
            s_save_delay_local = 0f;
            s_save_delay_cloud = 0f;
        }
    }

    public static bool VibrationOn
    {
        get => SaveSystem.get_bool(SAVE_KEY_VIBRATION, true);
        set => SaveSystem.set_bool(SAVE_KEY_VIBRATION, value);
    }

    public static string WebAddressApp
    {
        get
        {
            if (Platforms.IsiOS)
            {
                return APP_URL_IOS;
            }

            if (Platforms.IsAmazon)
            {
                return APP_URL_AMAZON;
            }

            return APP_URL_GOOGLE;
        }
    }

    public static string WebAddressMarket
    {
        get
        {
            if (Platforms.IsiOS)
            {
                return 0 < APP_URL_IOS.Length ? APP_URL_IOS : APP_URL_GOOGLE;
            }

            if (Platforms.IsAmazon)
            {
                return 0 < APP_URL_AMAZON.Length ? APP_URL_AMAZON : APP_URL_GOOGLE;
            }

            return MARKET_URL_GOOGLE;
        }
    }

    //----------------------------------------------------------------------

    public static event Action on_main_midnight_updated_event = null;

    public static event Action<bool> on_main_notifications_changed_event = null;

    public static event Action on_main_pause_event = null;

    public static event Action on_main_unpause_event = null;

    //----------------------------------------------------------------------

    public static DateTime get_date(double time)
    {
        if (time > CurrentTime)
        {
            return Date.AddSeconds(time - CurrentTime);
        }

        if (time < InstallTime)
        {
            return InstallDate;
        }

        return Date.Subtract(new TimeSpan(0, 0, MathHelperZoo.to_int(CurrentTime - time)));
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        s_coroutine_network_plugins = null;
        s_coroutine_save = null;
        s_coroutine_start = null;
        s_wait_to_get_cloud_patch_data = null;
        s_wait_to_quit = null;
        s_wait_to_quit_interstitial = null;
        s_wait_to_collect_garbage = null;
    }

    public static void quit(Action on_quit_cancel)
    {
        pause_game();
        s_on_quit_cancelled = on_quit_cancel;

        if (NetworkStateManager.isConnected)
        {
            ManagerSingleton<Main>.wait_to_call(on_wait_to_quit_interstitial, ref s_wait_to_quit_interstitial, 0f, false);

            return;
        }

        ManagerSingleton<Main>.wait_to_call(on_wait_to_quit, ref s_wait_to_quit, 0f, false);
    }

    public static void save(bool post_to_cloud, bool force_cloud = false)
    {
        if (post_to_cloud)
        {
            s_save_delay_cloud = 0f;
        }

        if (force_cloud)
        {
            s_is_cloud_save_forced = force_cloud;
        }
    }

    //----------------------------------------------------------------------

    private static void add_core_listeners()
    {
        CloudSaveHandler.on_cloud_save_load_begin_event += on_cloud_save_load_begin_listener;
        CloudSaveHandler.on_cloud_save_load_complete_event += on_cloud_save_load_complete_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_product_currency_premium_purchased_listener;
        ProductSubscription.on_product_subscription_purchased_event += on_product_subscription_purchased_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
        SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    private static void add_save_listeners()
    {
        GCFacebookManager.on_login_complete_event += on_facebook_login_complete_listener;
        Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
        TournamentReward.on_tournament_reward_claim_event += on_tournament_reward_claim_listener;
    }

    private static double get_seconds_out_of_sync()
    {
        if ((bool)ABVariables.DEBUG_IS_TIME_CHEATING_ALLOWED.Value)
        {
            return 0.0;
        }

        if (s_is_cheat_session)
        {
            return 365.0 * 24.0 * 60.0 * 60.0;
        }

        if (s_login_date_device > s_login_date)
        {
            return (s_login_date_device - s_login_date).TotalSeconds;
        }

        return (s_login_date - s_login_date_device).TotalSeconds;
    }

    private static void on_quit_cancelled()
    {
        unpause_game();

        if (s_on_quit_cancelled != null)
        {
            s_on_quit_cancelled.Invoke();
        }

        s_on_quit_cancelled = null;
    }

    private static void on_wait_to_collect_garbage()
    {
        GC.Collect();
        s_collect_garbage_requests = 0;
    }

    private static void on_wait_to_get_cloud_patch_data()
    {
        s_wait_to_get_cloud_patch_data = null;
        CloudPatchHandler.get_new_cloud_data();
    }

    private static void on_wait_to_quit()
    {
        s_wait_to_quit = null;
        quit();
    }

    private static void on_wait_to_quit_interstitial()
    {
        s_wait_to_quit_interstitial = null;
        quit_interstitial();
    }

    private static void pause_game()
    {
        if (IsPaused == true)
        {
            return;
        }

        IsPaused = true;

        if (Main.on_main_pause_event != null)
        {
            Main.on_main_pause_event.Invoke();
        }
    }

    private static void queue_garbage_collection()
    {
        s_collect_garbage_requests += 1;

        if (s_collect_garbage_requests < 10)
        {
            return;
        }

        ManagerSingleton<Main>.wait_to_call(on_wait_to_collect_garbage, ref s_wait_to_collect_garbage, 1f, true);
    }

    private static void quit_interstitial()
    {
        if (AdSystem.IsInitialized)
        {
            AdManager.show_interstitial_and_quit(on_quit_cancelled);
        }
        else
        {
            on_quit_cancelled();
        }
    }

    private static void quit()
    {
        Application.Quit();
    }

    private static void refresh_global_managers()
    {
        AnimalManager.refresh();
        CandyManager.refresh();
        EggManager.refresh();
        HabitatManager.refresh();
        LuckyEventManager.refresh();
        PlayerManager.refresh();
        ProductManager.refresh();
    }

    private static void request_permissions()
    {
        if (DebugManager.IsDeveloperDevice)
        {
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
            if (!DeviceUtilities.is_permission_granted(AndroidDangerousPermissions.READ_EXTERNAL_STORAGE))
            {
                DeviceUtilities.check_and_request_permission(AndroidDangerousPermissions.READ_EXTERNAL_STORAGE);
            }
#endif
        }
    }

    private static void save()
    {
        if (s_is_saving_locally || !IsSavingEnabled)
        {
            return;
        }

        s_is_saving_locally = true;

        SaveSystemDataAppVersion = AppInfo.Instance.Version;
        SaveSystemDataAppRevision = AppInfo.Instance.Revision;

        save_logout_date();

        byte[] save_bytes = SaveSystem.save_game_state("ZooSave");

        if (s_save_delay_cloud <= 0f)
        {
            LeaderboardManager.post_scores();

            if (GCFacebookManager.Instance.IsInitialized && GCFacebookManager.Instance.IsLoggedIn &&
                !string.IsNullOrEmpty(CloudSaveHandler.PrimaryId))
            {
                CloudSaveHandler.post(save_bytes, s_is_cloud_save_forced);

                s_time_cloud_save = Time.realtimeSinceStartup;
            }

            s_save_delay_cloud = CLOUD_SAVE_HEARTBEAT;
            s_is_cloud_save_forced = false;
        }

        s_save_delay_local = SAVE_INTERVAL;
        s_is_saving_locally = false;
    }

    private static void save_logout_date()
    {
        SaveSystem.set_double(SAVE_KEY_PLAY_TIME_SECONDS, SecondsInGame);

        if (DebugManager.IsDebugBuild && s_time_debug_seconds > 0.0)
        {
            s_login_date = s_login_date.AddSeconds(s_time_debug_seconds);
            SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date);
            return;
        }

        if (TimeCheatCounter < (int)ABVariables.TIME_CHEAT_COUNT.Value)
        {
            DateTime date_now = DateTime.UtcNow;
            SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date < date_now ? Date : date_now);
            return;
        }

        if (SecondsOutOfSync < 60.0 * 60.0)
        {
            SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date);
            return;
        }

        s_time_debug_message_sent = true;
    }

    private static void set_time()
    {
        s_login_date_device = DateTime.UtcNow;
        s_login_date = SaveSystem.get_date(SAVE_KEY_LOG_OUT, s_login_date_device);
        s_ticks = Math.Max(s_ticks, s_login_date_device.Ticks);

        if (s_login_date_device > s_login_date)
        {
            s_login_date = s_login_date_device;
        }
        else if ((bool)ABVariables.DEBUG_IS_TIME_CHEATING_ALLOWED.Value)
        {
            s_login_date = s_login_date_device;
            s_is_cheat_session = false;
            SaveSystem.set_int(SAVE_KEY_TIME_CHEAT_COUNT, 0);
        }
        else if (!IsTimeCheater)
        {
            double days = (s_login_date - s_login_date_device).TotalDays;

            if (days >= (float)ABVariables.TIME_CHEAT_DAYS.Value)
            {
                TimeCheatCounter++;
            }
        }

        s_login_ticks_device = s_login_date_device.Ticks - BASE_DATE.Ticks;

        if (s_is_cheat_session)
        {
            s_login_ticks = (s_login_date_device < s_login_date ? s_login_date_device : s_login_date).Ticks - BASE_DATE.Ticks;
        }
        else
        {
            s_login_ticks = Math.Max(s_login_ticks, s_login_date.Ticks - BASE_DATE.Ticks);
        }

        if (!SaveSystem.has_key(SAVE_KEY_INSTALL_TIME, SaveKeyType.Other))
        {
            InstallTime = s_login_ticks * SECONDS_PER_TICK;
            InstallVersion = AppInfo.Instance.Version;
        }

        update_times();
    }

    private static void setup_developer_options()
    {
        if (Session == 1)
        {
            CurrencyManager.add_amount(CurrencyType.Premium, (float)ABVariables.DEBUG_STARTING_CURRENCY_PREMIUM.Value, CurrencySource.Debug);
            CurrencyManager.add_amount(CurrencyType.ProfitMultiplier, (float)ABVariables.DEBUG_STARTING_PROFIT_MULTIPLIER.Value, CurrencySource.Debug);
        }

        if (ABVariables.DEBUG_IS_GAMEPLAY_AUTOMATION.Value)
        {
            GameplayAutomation.start();
        }

        if (ABVariables.DEBUG_IS_FUCNTIONAL_TESTS.Value)
        {
            FunctionalTestManager.start();
        }

        if (ABVariables.DEBUG_IS_TEST_SUITE.Value)
        {
            UnitTestManager.enter_test_suite();
            UnitTestManager.run_test_suite();
        }
    }

    private static void setup_global_managers()
    {
        Main.Camera = Camera.main;
        Main.Camera.transparencySortMode = TransparencySortMode.Orthographic;

        new EnumCache();
        new EnumList();

        UIManager.load_language();

        CurrencyManager.setup();

        Statistics.setup();
        AnimalManager.setup();
        AnimalGachaManager.setup();
        AchievementManager.setup();
        CandyManager.setup();
        EggManager.setup();
        FestivalManager.setup();
        HabitatManager.setup();
        LuckyEventManager.setup();
        BoardManager.setup();
        NotificationManager.setup();
        PerkManager.setup();
        PlayerManager.setup();
        ProductManager.setup();
        ProfitBoostManager.setup();
        RewardManager.setup();
        SoundManager.setup();
        QuestManager.setup();
        QueueManager.setup();
        TournamentManager.setup();
        VideoEventManager.setup();
        VIPManager.setup();
        VisualEffectsManager.setup();
    }

    private static IEnumerator setup_network_plugins_coroutine()
    {
        yield return TimeHelper.WAIT_FOR_DECISECOND;

        while (!NetworkStateManager.isConnected)
        {
            yield return TimeHelper.WAIT_FOR_SECOND;
        }

        DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;

        try
        {
            DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
        }
        catch (Exception)
        {
            yield break;
        }

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        try
        {
            AdManager.setup();
        }
        catch (Exception)
        {
        }

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        try
        {
            IAPManager.Instance.initialize(false);
        }
        catch (Exception)
        {
        }

        NetworkTime.initialize();
        NetworkTime.update_network_date();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        CrossPromo.setup("toast");

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        AssetBundleManager.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        FacebookRewardManager.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        CloudSaveHandler.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        CloudPatchHandler.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        GameSocialManager.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        LeaderboardManager.setup();

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        Debug.Log("--- Network Plugins Ready --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");

        AndroidJNIHelper.debug = false;

        UIManager.refresh_camera_position();

        s_coroutine_network_plugins = null;
    }

    private static void update_midnight()
    {
        double seconds_until = Midnight - CurrentTime;

        if (seconds_until >= 0.0 && seconds_until < 24.0 * 60.0 * 60.0)
        {
            return;
        }

        DateTime date = new DateTime(Date.Year, Date.Month, Date.Day, 4, 0, 0, DateTimeKind.Utc);

        if (date < Date)
        {
            date = date.AddDays(1.0);
        }

        Midnight = CurrentTime + (date - Date).TotalSeconds;

        if (Main.on_main_midnight_updated_event != null)
        {
            Main.on_main_midnight_updated_event.Invoke();
        }
    }

    private static void update_times()
    {
        long ticks = Math.Max(0, DateTime.UtcNow.Ticks - s_ticks);

        Date = s_login_date.AddTicks(ticks);
        DateDevice = s_login_date_device.AddTicks(ticks);

        CurrentTime = (s_login_ticks + ticks) * SECONDS_PER_TICK;
        CurrentTimeDevice = (s_login_ticks_device + ticks) * SECONDS_PER_TICK;
        update_midnight();

        float delta_time = Time.unscaledDeltaTime;

        SecondsCurrentSession += delta_time;
        SecondsInGame += delta_time;
        SecondsOutOfSync = get_seconds_out_of_sync();
        SecondsSinceInstall = CurrentTime - InstallTime;
        SecondsUntilMidnight = Midnight - CurrentTime;
        IsTimeCheater = s_is_cheat_session ? true : !(TimeCheatCounter < (int)ABVariables.TIME_CHEAT_COUNT.Value);
    }

    private static IEnumerator finalize_start_coroutine()
    {
        yield return null;

        UIManager.setup();
        UIManager.enable_faded_background<Main>(FadedBackgroundType.Popup, true);

        yield return null;

        refresh_global_managers();

        Debug.Log("--- Game Initialized ---");

#if UNITY_EDITOR || DEVELOPMENT_BUILD
        Debug.Log("--- Core Initialized --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");
#endif
        yield return null;

        if (DebugManager.IsDeveloperDevice)
        {
            setup_developer_options();
        }

        UIManager.show();

        while (ScreenMap.IsLoading)
        {
            yield return null;
        }

#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID || UNITY_AMAZON_DEVICES
        yield return TimeHelper.WAIT_FOR_DECISECOND;
#endif

        MetricsManager.setup();
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener_final;
        SessionManager.OnApplicationQuitEvent += on_application_quit_listener_final;

        // Reveal the game now that initial scene is set up
        IsGameInitialized = true;
        s_is_unpause_requested = true;

#if UNITY_EDITOR || DEVELOPMENT_BUILD
        Debug.Log("--- Game Is Initialized --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");
#endif
        PopupManager.queue_pending_popups(UISource.MainStart, 0.1f);

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        ManagerSingleton<Main>.start_coroutine(setup_network_plugins_coroutine(), ref s_coroutine_network_plugins);

        UIManager.disable_faded_background<Main>(FadedBackgroundType.Popup);

        yield return TimeHelper.WAIT_FOR_DECISECOND;

        try
        {
            NotificationsManager.Instance.NotificationsEnabled = NotificationsOn;
        }
        catch (Exception)
        {
        }

        yield return TimeHelper.WAIT_FOR_SECOND;

        if (NotificationsManager.Instance != null)
        {
            yield return TimeHelper.WAIT_FOR_DECISECOND;
            NotificationManager.check_for_push_notifications();
        }

#if UNITY_EDITOR || DEVELOPMENT_BUILD
        Debug.Log("--- Notifications Processed --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");
#endif
        StarterPack.refresh_product();
        ManagerSingleton<Main>.start_coroutine(save_coroutine(), ref s_coroutine_save);

        yield return TimeHelper.WAIT_FOR_DECISECOND;

#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID || UNITY_AMAZON_DEVICES

        Handheld.StopActivityIndicator();
#endif
        Main.IsGamePlayable = true;

#if UNITY_EDITOR || DEVELOPMENT_BUILD
        Debug.Log("--- Game Is Now Playable --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");
#endif
        if (ScreenSendFeedback.NumEmailSent > 0)
        {
            yield return TimeHelper.get_yield(10f);
            CloudPatchHandler.get_new_cloud_data();
        }
    }

    private static IEnumerator save_coroutine()
    {
        request_permissions();

        while (true)
        {
            yield return GameHelper.WAIT_FOR_END_OF_FRAME;

            if (IsPaused)
            {
                continue;
            }

            float delta = Time.deltaTime;
            s_save_delay_cloud -= delta;
            s_save_delay_local -= delta;

            if ((s_save_delay_local <= 0f && SaveSystem.IsDataModified) || s_is_cloud_save_forced)
            {
                save();
            }
        }
    }

    private static void on_cloud_save_load_begin_listener()
    {
        SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
        pause_game();
    }

    private static void on_cloud_save_load_complete_listener()
    {
        SecondsInGame = SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS, 0);
        set_time();

        save();
    }

    private static void on_advertiser_id_obtained_listener(string id)
    {
        AdvertiserID = id;

        GCCloudDataHandler.initialize(id);
    }

    private static void on_application_resume_listener(bool is_new_session_on_return)
    {
        if (!s_is_cheat_session && !(bool)ABVariables.DEBUG_IS_TIME_CHEATING_ALLOWED.Value)
        {
            set_time();
        }
        else
        {
            update_times();
        }

        if (Time.realtimeSinceStartup - s_time_session_set > 30.0 * 60.0)
        {
            Session++;
            SecondsCurrentSession = 0.0;
        }

        if (ScreenSendFeedback.NumEmailSent > 0)
        {
            ManagerSingleton<Main>.wait_to_call(on_wait_to_get_cloud_patch_data, ref s_wait_to_get_cloud_patch_data, 10f, false);
        }

        s_is_unpause_requested = true;
    }

    private static void on_application_pause_listener(bool is_new_session_on_return)
    {
        pause_game();
    }

    private static void on_application_quit_listener()
    {
        pause_game();

        ManagerSingleton<Main>.stop_all_coroutines();
        NetworkStateManager.stop();

        ErrorManager.shut_down();
        UIManager.shut_down();
    }

    private static void on_application_quit_listener_final()
    {
        save();
    }

    private static void on_application_pause_listener_final(bool is_new_session_on_return)
    {
        save();
    }

    private static void on_currency_premium_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        if (source == CurrencySource.CloudSaveResolution)
        {
            return;
        }

        s_save_delay_local = 0f;
    }

    private static void on_facebook_login_complete_listener()
    {
        s_save_delay_cloud = 0f;
    }

    private static void on_iap_purchase_failed_listener(string offer_id)
    {
    }

    private static void on_iap_purchase_initiated_listener(string offer_id)
    {
    }

    private static void on_iap_purchase_successful_listener(IAPOffer offer)
    {
    }

    private static void on_player_level_changed_listener(int level_previous, int level_new)
    {
        CrossPromo.set_progression_level(level_new);
    }

    private static void on_popup_dismiss_listener(PopupBase popup)
    {
        queue_garbage_collection();
    }

    private static void on_product_currency_premium_purchased_listener(ProductCurrencyPremium product, ValidationBehavior source)
    {
        s_save_delay_local = 0f;
        s_save_delay_cloud = 0f;
    }

    private static void on_product_subscription_purchased_listener(ProductSubscription product, ValidationBehavior source)
    {
        s_save_delay_local = 0f;
        s_save_delay_cloud = 0f;
    }

    private static void on_screen_show_listener(ScreenBase screen)
    {
        queue_garbage_collection();
    }

    private static void on_tournament_reward_claim_listener(TournamentReward tournament_reward)
    {
        s_save_delay_local = 0f;
        s_save_delay_cloud = 0f;
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        queue_garbage_collection();
    }

    private static void unpause_game()
    {
        if (IsPaused == false)
        {
            return;
        }

        IsPaused = false;
        s_is_unpause_requested = false;

        if (Main.on_main_unpause_event != null)
        {
            Main.on_main_unpause_event.Invoke();
        }
    }

    private void Update()
    {
        update_times();

        if (s_is_unpause_requested)
        {
            unpause_game();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        pause_game();
    }

    private void Start()
    {
        Debug.Log("--- Spinning Up Main --- Time: " + Time.realtimeSinceStartup.ToString("N4") + " ---");

        IsSavingEnabled = false;

        ManagerSingleton<Main>.start_activity_indicator_coroutine();

        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        SecondsInGame = SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS, SaveSystem.get_float(SAVE_KEY_PLAY_TIME_SECONDS, 0));

        set_time();

        SecondsCurrentSession = 0.0;

        Session++;

        add_core_listeners();
        setup_global_managers();
        add_save_listeners();

        ManagerSingleton<Main>.start_coroutine(finalize_start_coroutine(), ref s_coroutine_start);
    }

    //----------------------------------------------------------------------

#if UNITY_INCLUDE_TESTS

    private static bool unit_test_IsWaitingForSave()
    {
        s_save_delay_local = 1f;
        s_save_delay_cloud = 1f;

        Unit.test(IsWaitingForSave == false);

        s_is_saving_locally = true;

        Unit.test(IsWaitingForSave);

        s_is_saving_locally = false;
        s_save_delay_local = 0f;

        Unit.test(IsWaitingForSave);

        s_save_delay_local = 1f;
        s_save_delay_cloud = 0f;

        Unit.test(IsWaitingForSave);

        s_save_delay_local = 1f;
        s_save_delay_cloud = 1f;
        s_time_cloud_save = 1;

        Unit.test(IsWaitingForSave == GCCloudDataHandler.IsPostProcessBusy);
        Unit.test(IsWaitingForSave == false);

        s_time_cloud_save = Time.realtimeSinceStartup;

        Unit.test(IsWaitingForSave == false);

        return true;
    }

    private static bool unit_test_InstallDate()
    {
        Unit.test(InstallDate == BASE_DATE);

        InstallTime = 100.0;

        Unit.test(InstallDate == BASE_DATE.AddSeconds(100.0));

        return true;
    }

    private static bool unit_test_InstallTime()
    {
        Unit.test(InstallTime == 0.0);

        InstallTime = CurrentTime;

        Unit.test(InstallTime == CurrentTime);

        return true;
    }

    private static bool unit_test_InstallVersion()
    {
        Unit.test(InstallVersion == 0.0);

        InstallVersion = 9.9f;

        Unit.test(InstallVersion == 9.9f);

        return true;
    }

    private static bool unit_test_DateLogin()
    {
        Unit.test(DateLogin == s_login_date);

        return true;
    }

    private static bool unit_test_DateLoginDevice()
    {
        Unit.test(DateLoginDevice == s_login_date_device);

        return true;
    }

    private static bool unit_test_NotificationsOn()
    {
        Unit.test(NotificationsOn == false);

        NotificationsOn = true;

        Unit.test(NotificationsOn);
        Unit.test(NotificationsManager.Instance.NotificationsEnabled);

        return true;
    }

    private static bool unit_test_RecyclingBin()
    {
        Unit.test(RecyclingBin != null);
        Unit.test(RecyclingBin == ManagerSingleton<Main>.Data.m_recycling_bin);

        return true;
    }

    private static bool unit_test_SaveSystemDataAppVersion()
    {
        Unit.test(SaveSystemDataAppVersion == 0.0);

        SaveSystemDataAppVersion = 9.9f;

        Unit.test(SaveSystemDataAppVersion == 9.9f);

        return true;
    }

    private static bool unit_test_SaveSystemDataAppRevision()
    {
        Unit.test(SaveSystemDataAppRevision == 0.0);

        SaveSystemDataAppRevision = 999;

        Unit.test(SaveSystemDataAppRevision == 999);

        return true;
    }

    private static bool unit_test_Session()
    {
        IsFirstSession = false;

        Unit.test(Session == 0);
        Unit.test(IsFirstSession == false);

        Session = 1;

        Unit.test(Session == 1);
        Unit.test(IsFirstSession);
        Unit.test(s_time_session_set > 0.0);

        Session++;

        Unit.test(Session == 2);

        return true;
    }

    private static bool unit_test_TimeCheatCounter()
    {
        Unit.test(TimeCheatCounter == 0);

        TimeCheatCounter = 1;

        Unit.test(TimeCheatCounter == 1);
        Unit.test(s_is_cheat_session);
        Unit.test(s_save_delay_local == 0f);
        Unit.test(s_save_delay_cloud == 0f);

        TimeCheatCounter = 0;

        Unit.test(TimeCheatCounter == 1);

        return true;
    }

    private static bool unit_test_VibrationOn()
    {
        Unit.test(VibrationOn);

        VibrationOn = false;

        Unit.test(VibrationOn == false);

        return true;
    }

    private static bool unit_test_WebAddressApp()
    {
        if (Platforms.IsiOS)
        {
            Unit.test(WebAddressApp == APP_URL_IOS);
        }
        else if (Platforms.IsAmazon)
        {
            Unit.test(WebAddressApp == APP_URL_AMAZON);
        }
        else
        {
            Unit.test(WebAddressApp == APP_URL_GOOGLE);
        }

        return true;
    }

    private static bool unit_test_WebAddressMarket()
    {
        if (Platforms.IsiOS)
        {
            Unit.test(APP_URL_IOS.Length > 0 ? WebAddressMarket == APP_URL_IOS : WebAddressMarket == APP_URL_GOOGLE);
        }
        else if (Platforms.IsAmazon)
        {
            Unit.test(APP_URL_AMAZON.Length > 0 ? WebAddressMarket == APP_URL_AMAZON : WebAddressMarket == APP_URL_GOOGLE);
        }
        else
        {
            Unit.test(WebAddressMarket == MARKET_URL_GOOGLE);
        }

        return true;
    }

    private static bool unit_test_save()
    {
        s_save_delay_cloud = 1f;
        s_is_cloud_save_forced = false;
        save(true, force_cloud: true);

        Unit.test(s_save_delay_cloud == 0f);
        Unit.test(s_is_cloud_save_forced == true);

        save();

        Unit.test(SaveSystemDataAppVersion == 0f);

        IsSavingEnabled = true;
        save();
        IsSavingEnabled = false;

        Unit.test(SaveSystemDataAppVersion == AppInfo.Instance.Version);
        Unit.test(SaveSystemDataAppRevision == AppInfo.Instance.Revision);
        Unit.test(SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS, 0.0) > 0.0);
        Unit.test(SaveSystem.get_date(SAVE_KEY_LOG_OUT) != BASE_DATE);
        Unit.test(s_save_delay_local == SAVE_INTERVAL);
        Unit.test(s_save_delay_cloud == CLOUD_SAVE_HEARTBEAT);
        Unit.test(s_is_cloud_save_forced == false);
        Unit.test(s_is_saving_locally == false);

        return true;
    }

    private static bool unit_test_on_stop_all_coroutines()
    {
        Unit.test(s_wait_to_get_cloud_patch_data == null);
        Unit.test(s_wait_to_collect_garbage == null);

        return true;
    }

    private static bool unit_test_collect_garbage()
    {
        s_collect_garbage_requests = 2;
        on_wait_to_collect_garbage();

        Unit.test(s_collect_garbage_requests == 0);

        return true;
    }

    private static bool unit_test_get_seconds_out_of_sync()
    {
        Unit.test(get_seconds_out_of_sync() == 0.0);

        s_is_cheat_session = true;

        Unit.test(get_seconds_out_of_sync() == 365.0 * 24.0 * 60.0 * 60.0);

        s_is_cheat_session = false;

        Unit.test(get_seconds_out_of_sync() >= 0.0);

        return true;
    }

    private static bool unit_test_pause_game()
    {
        pause_game();

        Unit.test(IsPaused);

        return true;
    }

    private static bool unit_test_queue_garbage_collection()
    {
        s_collect_garbage_requests = 0;

        queue_garbage_collection();

        Unit.test(s_collect_garbage_requests == 1);
        Unit.test(s_wait_to_collect_garbage == null);

        s_collect_garbage_requests = 9;

        queue_garbage_collection();

        Unit.test(s_wait_to_collect_garbage != null);

        return true;
    }

    private static bool unit_test_request_permissions()
    {
        Unit.test(request_permissions);

        return true;
    }

    private static bool unit_test_save_logout_date()
    {
        save_logout_date();

        Unit.test(SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS, 0.0) > 0.0);
        Unit.test(SaveSystem.get_date(SAVE_KEY_LOG_OUT) > BASE_DATE);

        return true;
    }

    private static bool unit_test_set_time()
    {
        set_time();

        Unit.test(s_login_date_device > BASE_DATE);
        Unit.test(s_login_date > BASE_DATE);
        Unit.test(s_ticks > 0);
        Unit.test(s_login_date_device.Ticks <= s_ticks);
        Unit.test(s_login_ticks > 0);
        Unit.test(InstallTime > 0.0);
        Unit.test(InstallVersion == AppInfo.Instance.Version);

        return true;
    }

    private static bool unit_test_setup_global_managers()
    {
        return true;
    }

    private static bool unit_test_update_times()
    {
        Unit.test(Date >= s_login_date);
        Unit.test(DateDevice >= s_login_date_device);
        Unit.test(CurrentTime >= s_login_ticks * SECONDS_PER_TICK);
        Unit.test(CurrentTimeDevice >= s_login_ticks_device * SECONDS_PER_TICK);
        Unit.test(SecondsCurrentSession > 0.0);
        Unit.test(SecondsInGame > 0.0);
        Unit.test(SecondsOutOfSync >= 0.0);
        Unit.test(SecondsSinceInstall > 0.0);
        Unit.test(SecondsUntilMidnight > 0.0);
        Unit.test(Midnight >= CurrentTime);

        return true;
    }

    private static bool unit_test_finalize_start_coroutine()
    {
        return true;
    }

    private static bool unit_test_save_coroutine()
    {
        return true;
    }

    private static bool unit_test_setup_network_plugins_coroutine()
    {
        return true;
    }

    private static bool unit_test_on_cloud_save_load_begin_listener()
    {
        on_cloud_save_load_begin_listener();

        Unit.test(IsPaused);

        return true;
    }

    private static bool unit_test_on_cloud_save_load_complete_listener()
    {
        on_cloud_save_load_complete_listener();

        Unit.test(SecondsInGame > 0.0);
        Unit.test(s_save_delay_local == SAVE_INTERVAL);

        return true;
    }

    private static bool unit_test_on_advertiser_id_obtained_listener()
    {
        on_advertiser_id_obtained_listener("Test");

        Unit.test(AdvertiserID == "Test");

        return true;
    }

    private static bool unit_test_on_application_resume_listener()
    {
        on_application_resume_listener(is_new_session_on_return: true);

        Unit.test(Session == 0);

        s_time_session_set = -30.0 * 60.0;

        on_application_resume_listener(is_new_session_on_return: true);

        Unit.test(Session == 1);
        Unit.test(SecondsCurrentSession == 0.0);
        Unit.test(s_is_unpause_requested);

        return true;
    }

    private static bool unit_test_on_application_pause_listener()
    {
        on_application_pause_listener(is_new_session_on_return: true);

        Unit.test(IsPaused);

        return true;
    }

    private static bool unit_test_on_application_quit_listener()
    {
        return true;
    }

    private static bool unit_test_on_application_quit_listener_final()
    {
        on_application_quit_listener_final();

        Unit.test(s_save_delay_local == SAVE_INTERVAL);

        return true;
    }

    private static bool unit_test_on_application_pause_listener_final()
    {
        on_application_pause_listener_final(is_new_session_on_return: true);

        Unit.test(s_save_delay_local == SAVE_INTERVAL);

        return true;
    }

    private static bool unit_test_on_currency_premium_changed_listener()
    {
        s_save_delay_local = 1f;

        on_currency_premium_changed_listener(null, 0.0, CurrencySource.CloudSaveResolution);

        Unit.test(s_save_delay_local == 1f);

        on_currency_premium_changed_listener(null, 0.0, CurrencySource.UnitTest);

        Unit.test(s_save_delay_local == 0f);

        return true;
    }

    private static bool unit_test_on_facebook_login_complete_listener()
    {
        s_save_delay_cloud = 1f;

        on_facebook_login_complete_listener();

        Unit.test(s_save_delay_cloud == 0f);

        return true;
    }

    private static bool unit_test_on_popup_dismiss_listener()
    {
        on_popup_dismiss_listener(null);

        Unit.test(s_wait_to_collect_garbage != null);

        return true;
    }

    private static bool unit_test_on_product_currency_premium_purchased_listener()
    {
        s_save_delay_local = 1f;
        s_save_delay_cloud = 1f;

        on_product_currency_premium_purchased_listener(null, ManagerSingleton<Main>.Data);

        Unit.test(s_save_delay_local == 0f);
        Unit.test(s_save_delay_cloud == 0f);

        return true;
    }

    private static bool unit_test_on_purchase_failed_listener()
    {
        Unit.test(() =>
        {
            on_iap_purchase_failed_listener(null);
        });

        return true;
    }

    private static bool unit_test_on_purchase_initiated_listener()
    {
        Unit.test(() =>
        {
            on_iap_purchase_initiated_listener(null);
        });

        return true;
    }

    private static bool unit_test_on_purchase_successful_listener()
    {
        Unit.test(() =>
        {
            on_iap_purchase_successful_listener(null);
        });

        return true;
    }

    private static bool unit_test_on_player_level_changed_listener()
    {
        Unit.test(delegate
        {
            on_player_level_changed_listener(0, PlayerManager.Level);
        });

        return true;
    }

    private static bool unit_test_on_screen_show_listener()
    {
        on_screen_show_listener(null);

        Unit.test(s_wait_to_collect_garbage != null);

        return true;
    }

    private static bool unit_test_on_tournament_reward_claim_listener()
    {
        s_save_delay_local = 1f;
        s_save_delay_cloud = 1f;

        on_tournament_reward_claim_listener(null);

        Unit.test(s_save_delay_local == 0f);
        Unit.test(s_save_delay_cloud == 0f);

        return true;
    }

    private static bool unit_test_on_tutorial_dismiss_listener()
    {
        on_tutorial_dismiss_listener(null);

        Unit.test(s_wait_to_collect_garbage != null);

        return true;
    }

    private static bool unit_test_unpause_game()
    {
        unpause_game();

        Unit.test(IsPaused == false);

        pause_game();
        unpause_game();

        Unit.test(s_is_unpause_requested == false);

        return true;
    }

    private static void unit_test_add_listener()
    {
#if UNIT_TEST_LOCAL
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
#endif
    }

    //----------------------------------------------------------------------

#if UNIT_TEST_LOCAL

    private static void on_unit_test_start_listener()
    {
        ManagerSingleton<Main>.stop_all_coroutines();

        s_is_cheat_session = false;
        s_is_unpause_requested = true;

        ManagerSingleton<Main>.Data.Update();
    }

#endif

#endif
}

/*
 * Connects the Tapjoy SDK, shows its offerwall as an incentivized ad and turns earned currency
 * into reward messages for the ad system. initialize applies consent, connects, retrying every 10
 * seconds until the first success, and subscribes to SDK events. Once connected, it flushes queued
 * pay-per-action events, requests the offerwall placement and starts a heartbeat that polls the
 * currency balance at lengthening intervals. A positive balance is spent, and the balance returned
 * by the spend is compared with a lifetime counter to decide how many points to reward. Messages
 * reach the ad system through SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;
using TapjoyUnity.Internal;
using UnityEngine;

public class TapjoyAdapter : AdWrapperBase, IIncentivized
{
    /// <summary>
    /// The same two names appear as literals in the coroutine start and stop calls below.
    /// </summary>
    private const string TAPJOY_HEARTBEAT_COROUTINE_NAME = "tapjoy_heartbeat_coroutine";

    private const string TAPJOY_CONNECTION_COROUTINE_NAME = "connect_to_tapjoy_coroutine";

    private const string LIFETIME_TAPJOY_POINTS_SAVE_KEY = "TapjoyAdapter::LifeTimeTapjoyPoints";

    private const string LIFETIME_TAPJOY_POINTS_AWARDED_SAVE_KEY = "TapjoyAdapter::LifeTimeTapjoyPointsAwarded";

    /// <summary>
    /// PlayerPrefs string of Tapjoy action ids, each prefixed with '|'. action_complete appends to
    /// it while offline, and send_completed_actions empties it.
    /// </summary>
    private const string TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY = "TapjoyAdapter::QueuedPPEEvents";

    /// <summary>
    /// Maps action keys to Tapjoy action ids. It is null until setup_ppe_action_ids builds it once,
    /// and is then shared by all instances.
    /// </summary>
    private static Dictionary<string, string> s_action_ids = null;

    private const string PARAM_PLACEMENT = "Placement";

    private const string PARAM_ADDITIONAL_DATA = "AdditionalData";

    private const float SPEND_POINT_TIMEOUT = 10f;

    private const float CONNECTION_TIMEOUT = 10f;

    [SerializeField]
    private bool m_client_side_rewarding_enabled = true;

    /// <summary>
    /// Poll intervals in seconds. Each heartbeat poll uses the current entry and then moves one
    /// step, stopping at the last. After a show resets the index, the gaps run 1, 2, 4, 8, 10, 15,
    /// 15 and so on.
    /// </summary>
    [SerializeField]
    private float[] m_get_tap_points_heartbeat_seconds = new float[6]
    {
        1f,
        2f,
        4f,
        8f,
        10f,
        15f
    };

    /// <summary>
    /// When the poll at this index fires, incentivized_delayed_listener is sent. With the defaults,
    /// that is the fifth poll after a show, 1+2+4+8 = 15 seconds in.
    /// </summary>
    [SerializeField]
    private int m_heartbeat_warn_index = 4;

    [SerializeField]
    private string m_offer_wall_placement_id = "offer_wall";

    /// <summary>
    /// INVALID means no user id is passed to Tapjoy and id changes are not followed.
    /// </summary>
    [SerializeField]
    private UserIDType m_user_id_type = UserIDType.INVALID;

    /// <summary>
    /// Set on the first successful connect; until then, each connect failure schedules a delayed
    /// retry.
    /// </summary>
    private bool m_connected_to_tapjoy_once;

    /// <summary>
    /// Starts at the last index, so until a show resets it the heartbeat polls every 15 seconds and
    /// never reaches the warn index.
    /// </summary>
    private int m_heartbeat_index = 5;

    /// <summary>
    /// Keeps at most one balance request outstanding. It is cleared by the failure listener, and by
    /// the success listener only when client-side rewarding is enabled.
    /// </summary>
    private bool m_loading_tap_points;

    /// <summary>
    /// Set when a spend is sent; the heartbeat clears it and waits 10 seconds before its next
    /// balance poll.
    /// </summary>
    private bool m_spending_points;

    /// <summary>
    /// Amount of the latest spend, taken back off the lifetime counter if that spend fails.
    /// </summary>
    private int m_pending_spend_points;

    private string m_placement_alias = string.Empty;

    /// <summary>
    /// Keeps the content-ready handler attached at most once until it fires.
    /// </summary>
    private bool m_content_ready_listener_attached;

    private Dictionary<string, string> m_additional_data_dictionary = new Dictionary<string, string>();

    /// <summary>
    /// JSON of the advertiser and vendor IDs, attached to every metric event sent by this class.
    /// </summary>
    private string m_additional_data_string = string.Empty;

    /// <summary>
    /// Found by name in initialize; every notification to the ad system is a SendMessage call on
    /// this object.
    /// </summary>
    private GameObject m_ad_system_object;

    /// <summary>
    /// Sum of heartbeat intervals since the last show, reported as time to reward. Each interval is
    /// added when its wait begins, so a balance request from the third poll after a show is
    /// answered while this holds 1+2+4 = 7.
    /// </summary>
    private float m_heartbeat_elapsed;

    private TJPlacement m_offerwall_placement;

    /// <summary>
    /// Lifetime point counter. spend_points raises it, a failed spend lowers it, and a successful
    /// spend with points to award sets it to the remaining balance.
    /// </summary>
    private int m_lifetime_tapjoy_points;

    /// <summary>
    /// Empty until the advertiser ID is known; until then, the lifetime counters live only in
    /// memory, because the property setters skip PlayerPrefs.
    /// </summary>
    private string m_lifetime_tapjoy_points_save_key;

    private int m_lifetime_tapjoy_points_awarded;

    private string m_lifetime_tapjoy_points_awarded_save_key;

    /// <summary>
    /// Static, and true from the offerwall's content-show event until its dismiss event.
    /// </summary>
    public static bool IsViewShowing
    {
        get;
        private set;
    }

    /// <summary>
    /// Set at the end of initialize; shutdown does not clear it.
    /// </summary>
    public static bool IsInitialized
    {
        get;
        private set;
    }

    public static bool IsConnected => Tapjoy.IsConnected;

    private int LifeTimeTapjoyPoints
    {
        get
        {
            return m_lifetime_tapjoy_points;
        }
        set
        {
            m_lifetime_tapjoy_points = value;
            if (!string.IsNullOrEmpty(m_lifetime_tapjoy_points_save_key))
            {
                PlayerPrefs.SetInt(m_lifetime_tapjoy_points_save_key, m_lifetime_tapjoy_points);
            }
        }
    }

    private int LifeTimeTapjoyPointsAwarded
    {
        get
        {
            return m_lifetime_tapjoy_points_awarded;
        }
        set
        {
            m_lifetime_tapjoy_points_awarded = value;
            if (!string.IsNullOrEmpty(m_lifetime_tapjoy_points_awarded_save_key))
            {
                PlayerPrefs.SetInt(m_lifetime_tapjoy_points_awarded_save_key, m_lifetime_tapjoy_points_awarded);
            }
        }
    }

    public static string SupportURL => Tapjoy.GetSupportURL();

    public TapjoyAdapter()
    {
    }

    /// <summary>
    /// Unknown keys and keys mapped to an empty id are ignored. When connected, the action goes to
    /// Tapjoy at once; otherwise it is added to the persisted queue.
    /// </summary>
    public static void action_complete(string action_id_key)
    {
        setup_ppe_action_ids();
        string value = string.Empty;
        if (!s_action_ids.TryGetValue(action_id_key, out value) || string.IsNullOrEmpty(value))
        {
            return;
        }
        if (IsConnected)
        {
            Tapjoy.ActionComplete(value);
            return;
        }
        string text = PlayerPrefs.GetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
        // Each id is prefixed with '|', so two offline actions A and B leave '|A|B'.
        // send_completed_actions drops the empty first entry when it splits the string.
        text = text + "|" + value;
        PlayerPrefs.SetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, text);
    }

    /// <summary>
    /// Built only once; later calls return at once even if no ids were configured, which leaves an
    /// empty map.
    /// </summary>
    private static void setup_ppe_action_ids()
    {
        if (s_action_ids != null)
        {
            return;
        }
        s_action_ids = new Dictionary<string, string>();
        if (AppIDs.has_string_id(ValidAppIDs.TapjoyPayPerActionIDs))
        {
            List<string> tapjoyPayPerActionIDs = AppIDs.TapjoyPayPerActionIDs;
            foreach (string text in tapjoyPayPerActionIDs)
            {
                // Each configured entry is 'key:id'. Entries that do not split into exactly two
                // parts, such as 'a' or 'a:b:c', are skipped, and a repeated key keeps its last
                // id.
                string[] array = text.Split(':');
                if (array.Length != 2)
                {
                    continue;
                }
                s_action_ids[array[0]] = array[1];
            }
        }
    }

    /// <summary>
    /// Does nothing while disconnected. Otherwise it sends every queued id and then empties the
    /// queue; an empty queue is left untouched.
    /// </summary>
    private static void send_completed_actions()
    {
        if (IsConnected)
        {
            string @string = PlayerPrefs.GetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
            string[] array = @string.Split(new char[1]
            {
                '|'
            }, System.StringSplitOptions.RemoveEmptyEntries);
            if (array.Length != 0)
            {
                string[] array2 = array;
                foreach (string actionID in array2)
                {
                    Tapjoy.ActionComplete(actionID);
                }
                PlayerPrefs.SetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
            }
        }
    }

    /// <summary>
    /// Level changes made while disconnected are dropped, not queued.
    /// </summary>
    public static void on_level_change(int level)
    {
        if (IsConnected)
        {
            Tapjoy.SetUserLevel(level);
        }
    }

    public override string get_identity()
    {
        return "Tapjoy";
    }

    /// <summary>
    /// Payload of the ad-system messages, 'Tapjoy_' followed by the alias of the latest show;
    /// before any show, the alias part is empty.
    /// </summary>
    private string get_current_event_identifier()
    {
        return get_identity() + "_" + m_placement_alias;
    }

    public override void initialize(string callback_handler)
    {
        // Consent settings are applied before Connect is called.
        Tapjoy.SubjectToGDPR(ABVariables.GDPR_PROMPT_ENABLED.Value);
        string strVal = TermsOfServiceManager.IsGDPRPermissionGranted ? "1" : "0";
        Tapjoy.SetUserConsent(strVal);
        ApiBindingAndroid.Install();
        m_ad_system_object = GameObject.Find(callback_handler);
        // The connect listeners are attached before Connect is called. If the SDK is already
        // connected, the success path runs directly, which creates the placement and starts the
        // heartbeat.
        if (!IsConnected)
        {
            Tapjoy.OnConnectSuccess += on_connect_success_listener;
            Tapjoy.OnConnectFailure += on_connect_failure_listener;
            Tapjoy.Connect(AppIDs.TapjoySdkKey);
        }
        else
        {
            on_connect_success_listener();
        }
        if (Debug.isDebugBuild)
        {
            Tapjoy.SetDebugEnabled(enabled: true);
        }
        // These SDK handlers are attached whether or not the connection has succeeded yet.
        Tapjoy.OnEarnedCurrency += on_tap_points_earned_listener;
        Tapjoy.OnGetCurrencyBalanceResponse += get_tap_points_succeeded_listener;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += get_tap_points_failed_listener;
        Tapjoy.OnSpendCurrencyResponseFailure += spend_tap_points_failed_listener;
        Tapjoy.OnSpendCurrencyResponse += spend_tap_points_succeeded_listener;
        TJPlacement.OnContentShow += view_opened_listener;
        TJPlacement.OnContentDismiss += view_closed_listener;
        TJPlacement.OnPurchaseRequest += on_purchase_request_listener;
        TJPlacement.OnRewardRequest += on_reward_request_listener;
        // Built with whatever advertiser ID is available now, and rebuilt when the ID is obtained.
        refresh_additional_data_metrics();
        load_lifetime_total();
        IsInitialized = true;
    }

    private void refresh_additional_data_metrics()
    {
        m_additional_data_dictionary["AdvertiserID"] = DeviceUtilities.AdvertiserID;
        m_additional_data_dictionary["VendorID"] = DeviceUtilities.get_vendor_id();
        m_additional_data_string = m_additional_data_dictionary.to_json();
    }

    /// <summary>
    /// Only started while never connected, so every retry waits 10 seconds before calling Connect
    /// again. The connect listeners stay attached, so another failure schedules the next retry.
    /// </summary>
    private IEnumerator connect_to_tapjoy_coroutine()
    {
        if (!m_connected_to_tapjoy_once)
        {
            yield return new WaitForSeconds(10f);
        }
        Tapjoy.Connect(AppIDs.TapjoySdkKey);
    }

    /// <summary>
    /// Detaches both connect listeners, which ends the retry loop. It applies the configured user
    /// id and follows its changes, flushes queued actions, then requests the offerwall and starts
    /// the balance heartbeat under its coroutine name.
    /// </summary>
    public void on_connect_success_listener()
    {
        m_connected_to_tapjoy_once = true;
        Tapjoy.OnConnectSuccess -= on_connect_success_listener;
        Tapjoy.OnConnectFailure -= on_connect_failure_listener;
        if (m_user_id_type != UserIDType.INVALID)
        {
            Tapjoy.SetUserID(UserIDs.get_user_id(m_user_id_type));
            UserIDs.on_user_id_changed_event += on_user_id_changed_listener;
        }
        send_completed_actions();
        create_placement();
        CoroutineManager.Instance.start_coroutine(this, "tapjoy_heartbeat_coroutine", get_tap_points_coroutine());
    }

    /// <summary>
    /// The listeners are detached on the first success, so this only fires before then; the flag
    /// check also blocks a retry if it fires later.
    /// </summary>
    public void on_connect_failure_listener()
    {
        if (!m_connected_to_tapjoy_once)
        {
            CoroutineManager.Instance.start_coroutine(this, "connect_to_tapjoy_coroutine", connect_to_tapjoy_coroutine());
        }
    }

    /// <summary>
    /// Only changes to the configured id type are passed on to Tapjoy.
    /// </summary>
    private void on_user_id_changed_listener(UserIDType user_id_type)
    {
        if (m_user_id_type == user_id_type)
        {
            Tapjoy.SetUserID(UserIDs.get_user_id(m_user_id_type));
        }
    }

    /// <summary>
    /// The request listeners are static events and are removed as soon as either outcome fires.
    /// RequestContent starts loading the offerwall so a later show can find it ready.
    /// </summary>
    private void create_placement()
    {
        m_offerwall_placement = TJPlacement.CreatePlacement(m_offer_wall_placement_id);
        TJPlacement.OnRequestFailure += on_placement_request_failure_listener;
        TJPlacement.OnRequestSuccess += on_placement_request_success_listener;
        m_offerwall_placement.RequestContent();
    }

    /// <summary>
    /// OnRequestFailure is static, so a failed request for any placement reaches this handler while
    /// it is attached. It logs a metric with the placement name and reports an incentivized load
    /// failure.
    /// </summary>
    public void on_placement_request_failure_listener(TJPlacement placement, string error)
    {
        Metrics.track_event(new MetricEventData("TapjoyFailedToLoadPlacement", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
        {
            {
                "AdditionalData",
                m_additional_data_string
            }
        }, placement.GetName()), MetricsLevel.Debug);
        TJPlacement.OnRequestFailure -= on_placement_request_failure_listener;
        TJPlacement.OnRequestSuccess -= on_placement_request_success_listener;
        offer_wall_failed_to_load_listener();
    }

    /// <summary>
    /// Only detaches the request listeners; readiness is checked later through IsContentReady.
    /// </summary>
    public void on_placement_request_success_listener(TJPlacement placement)
    {
        TJPlacement.OnRequestFailure -= on_placement_request_failure_listener;
        TJPlacement.OnRequestSuccess -= on_placement_request_success_listener;
    }

    public void on_purchase_request_listener(TJPlacement placement, TJActionRequest request, string productId)
    {
    }

    public void on_reward_request_listener(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
    }

    /// <summary>
    /// Removes the show, dismiss and currency handlers listed here and stops both named coroutines,
    /// so no further heartbeat polls or connect retries run.
    /// </summary>
    public override void shutdown()
    {
        TJPlacement.OnContentShow -= view_opened_listener;
        TJPlacement.OnContentDismiss -= view_closed_listener;
        Tapjoy.OnEarnedCurrency -= on_tap_points_earned_listener;
        Tapjoy.OnGetCurrencyBalanceResponse -= get_tap_points_succeeded_listener;
        Tapjoy.OnSpendCurrencyResponseFailure -= spend_tap_points_failed_listener;
        Tapjoy.OnSpendCurrencyResponse -= spend_tap_points_succeeded_listener;
        CoroutineManager.Instance.stop_coroutine(this, "tapjoy_heartbeat_coroutine");
        CoroutineManager.Instance.stop_coroutine(this, "connect_to_tapjoy_coroutine");
    }

    /// <summary>
    /// With no key yet, it subscribes for the advertiser ID and returns; removing the handler first
    /// keeps it attached at most once. Otherwise it loads the stored values, and a missing key
    /// leaves the in-memory value as it is.
    /// </summary>
    private void load_lifetime_total()
    {
        if (string.IsNullOrEmpty(m_lifetime_tapjoy_points_save_key))
        {
            DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
            DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
            return;
        }
        if (PlayerPrefs.HasKey(m_lifetime_tapjoy_points_save_key))
        {
            m_lifetime_tapjoy_points = PlayerPrefs.GetInt(m_lifetime_tapjoy_points_save_key);
        }
        if (PlayerPrefs.HasKey(m_lifetime_tapjoy_points_awarded_save_key))
        {
            m_lifetime_tapjoy_points_awarded = PlayerPrefs.GetInt(m_lifetime_tapjoy_points_awarded_save_key);
        }
    }

    /// <summary>
    /// The keys are built per advertiser ID, so each ID has its own lifetime totals;
    /// load_lifetime_total then picks up that ID's stored values.
    /// </summary>
    private void on_advertiser_id_obtained_listener(string id)
    {
        DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
        refresh_additional_data_metrics();
        m_lifetime_tapjoy_points_save_key = "TapjoyAdapter::LifeTimeTapjoyPoints::" + id;
        m_lifetime_tapjoy_points_awarded_save_key = "TapjoyAdapter::LifeTimeTapjoyPointsAwarded::" + id;
        load_lifetime_total();
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    {
    }

    /// <summary>
    /// Shows at once, using the alias and id from the table. A missing key throws
    /// KeyNotFoundException, and a value that is not a string becomes null through 'as'.
    /// </summary>
    public override void create_platform_incentivized(Dictionary<string, object> value_table)
    {
        ((IIncentivized)this).show(value_table["GC_PLACEMENT_ALIAS"] as string, value_table["GC_PLACEMENT_ID"] as string);
    }

    public override void create_platform_banner(Dictionary<string, object> value_table)
    {
    }

    /// <summary>
    /// Resets the heartbeat to its fastest interval so a reward is picked up quickly, and records
    /// the alias used in later messages.
    /// </summary>
    void IIncentivized.show(string placement_alias, string placement_id)
    {
        m_heartbeat_index = 0;
        m_heartbeat_elapsed = 0f;
        m_placement_alias = placement_alias;
        // Not connected: reported to the ad system as a load failure.
        if (!IsConnected)
        {
            m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
            m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
        }
        else if (!m_offerwall_placement.IsContentReady())
        {
            // Content not ready: logged and reported as a load failure, and a content-ready
            // handler is attached. That handler only logs, so nothing is shown until show is
            // called again.
            Metrics.track_event(new MetricEventData("TapjoyContentNotReady", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
            {
                {
                    "Placement",
                    m_offerwall_placement.GetName()
                },
                {
                    "AdditionalData",
                    m_additional_data_string
                }
            }), MetricsLevel.Debug);
            if (!m_content_ready_listener_attached)
            {
                m_content_ready_listener_attached = true;
                TJPlacement.OnContentReady += on_placement_content_ready_listener;
            }
            m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
            m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
        }
        else
        {
            // The display is reported later, by view_opened_listener.
            m_offerwall_placement.ShowContent();
        }
    }

    /// <summary>
    /// Logs readiness, then detaches and clears the flag so the next not-ready show can attach the
    /// handler again.
    /// </summary>
    public void on_placement_content_ready_listener(TJPlacement placement)
    {
        string placement2 = (placement != null) ? placement.GetName() : "unknown";
        Metrics.track_event(new MetricEventData("TapjoyContentReady", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
        {
            {
                "Placement",
                placement2
            },
            {
                "AdditionalData",
                m_additional_data_string
            }
        }), MetricsLevel.Debug);
        TJPlacement.OnContentReady -= on_placement_content_ready_listener;
        m_content_ready_listener_attached = false;
    }

    void IIncentivized.cache(string placement_alias, string placement_id)
    {
    }

    /// <summary>
    /// placement_id is ignored; the result is true only when connected, the placement exists and
    /// its content is ready.
    /// </summary>
    bool IIncentivized.has_cached(string placement_id)
    {
        if (IsConnected && m_offerwall_placement != null)
        {
            return m_offerwall_placement.IsContentReady();
        }
        return false;
    }

    void IIncentivized.on_pause()
    {
    }

    void IIncentivized.on_unpause()
    {
    }

    void IIncentivized.on_quit()
    {
    }

    /// <summary>
    /// Skips the request while an earlier one is still outstanding.
    /// </summary>
    private void send_get_tap_points_request()
    {
        if (!m_loading_tap_points)
        {
            m_loading_tap_points = true;
            Tapjoy.GetCurrencyBalance();
        }
    }

    /// <summary>
    /// Runs until shutdown stops it. Each pass sends a balance request, advances the interval
    /// index, may send the delayed notice, then waits for the interval that was current before the
    /// advance.
    /// </summary>
    private IEnumerator get_tap_points_coroutine()
    {
        while (true)
        {
            // A spend was just sent, so it waits 10 seconds for the spend response before polling
            // the balance again.
            if (m_spending_points)
            {
                m_spending_points = false;
                yield return new WaitForSeconds(10f);
            }
            send_get_tap_points_request();
            // The index is read before the increment, so the warning fires on the poll that uses
            // the warn index. It is not repeated until a show resets the index.
            int current_index = m_heartbeat_index;
            if (m_heartbeat_index < m_get_tap_points_heartbeat_seconds.Length - 1)
            {
                m_heartbeat_index++;
            }
            if (current_index == m_heartbeat_warn_index)
            {
                m_ad_system_object.SendMessage("incentivized_delayed_listener", get_current_event_identifier());
            }
            m_heartbeat_elapsed += m_get_tap_points_heartbeat_seconds[current_index];
            yield return new WaitForSeconds(m_get_tap_points_heartbeat_seconds[current_index]);
        }
    }

    private void offer_wall_failed_to_load_listener()
    {
        if (m_ad_system_object != null)
        {
            m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
            m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
        }
    }

    private void view_opened_listener(TJPlacement placement)
    {
        if (m_ad_system_object != null)
        {
            m_ad_system_object.SendMessage("incentivized_displayed_listener", get_current_event_identifier());
            m_ad_system_object.SendMessage("track_incentivized_displayed_listener", get_current_event_identifier());
        }
        IsViewShowing = true;
    }

    /// <summary>
    /// Polls the balance at once instead of waiting for the heartbeat, and requests fresh content
    /// so a later show can find it ready.
    /// </summary>
    private void view_closed_listener(TJPlacement placement)
    {
        send_get_tap_points_request();
        if (m_ad_system_object != null)
        {
            m_ad_system_object.SendMessage("incentivized_dismissed_listener", get_current_event_identifier());
            m_ad_system_object.SendMessage("track_incentivized_dismissed_listener", get_current_event_identifier());
        }
        IsViewShowing = false;
        m_offerwall_placement.RequestContent();
    }

    /// <summary>
    /// Sends only a tracking message; the reward itself is granted through the balance-and-spend
    /// path.
    /// </summary>
    private void on_tap_points_earned_listener(string currency_name, int amount)
    {
        if (m_ad_system_object != null)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("TapjoySaleMultiplier", Tapjoy.GetCurrencyMultiplier());
            string value = new Dictionary<string, string>
            {
                {
                    "GC_PROVIDER_NAME",
                    get_identity()
                },
                {
                    "GC_PLACEMENT_ALIAS",
                    m_placement_alias
                },
                {
                    "REWARD_AMOUNT",
                    amount.ToString()
                },
                {
                    "ADDITIONAL_DATA",
                    dictionary.to_json()
                }
            }.to_json();
            m_ad_system_object.SendMessage("track_incentivized_reward_earned_listener", value);
        }
    }

    /// <summary>
    /// Only when client-side rewarding is enabled does this clear the loading flag and spend the
    /// balance.
    /// </summary>
    private void get_tap_points_succeeded_listener(string currency_name, int balance)
    {
        if (m_client_side_rewarding_enabled)
        {
            m_loading_tap_points = false;
            int spendable_points = get_spendable_points(balance);
            if (spendable_points != 0)
            {
                spend_points(spendable_points);
            }
        }
    }

    private void get_tap_points_failed_listener(string error)
    {
        m_loading_tap_points = false;
    }

    /// <summary>
    /// On first use, a lifetime baseline of zero is written. A balance below the stored
    /// lifetime is reported as an error but is still returned in full.
    /// </summary>
    private int get_spendable_points(int points)
    {
        // The zero baseline is only written once the per-advertiser key exists.
        if (!string.IsNullOrEmpty(m_lifetime_tapjoy_points_save_key) && !PlayerPrefs.HasKey(m_lifetime_tapjoy_points_save_key))
        {
            LifeTimeTapjoyPoints = 0;
        }
        if (points != 0)
        {
            if (points < LifeTimeTapjoyPoints)
            {
                Metrics.track_event(new MetricEventData("TapjoyLifetimePointError", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
                {
                    {
                        "AdditionalData",
                        m_additional_data_string
                    }
                }), MetricsLevel.Debug);
            }
            // Mathf.Max turns a negative balance into 0, so spend_points then sends nothing.
            return Mathf.Max(0, points);
        }
        return 0;
    }

    /// <summary>
    /// Amounts of zero or less are ignored. The lifetime counter is raised before the request so
    /// the success handler can work out the awarded amount from it.
    /// </summary>
    private void spend_points(int points_to_spend)
    {
        if (points_to_spend > 0)
        {
            LifeTimeTapjoyPoints += points_to_spend;
            m_pending_spend_points = points_to_spend;
            m_spending_points = true;
            Tapjoy.SpendCurrency(points_to_spend);
        }
    }

    /// <summary>
    /// Adds to the awarded total and sends the granted message pair, a JSON of provider, alias,
    /// amount and currency multiplier. It then logs the elapsed heartbeat time as time to reward.
    /// </summary>
    private void reward_points(int points)
    {
        LifeTimeTapjoyPointsAwarded += points;
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("TapjoySaleMultiplier", Tapjoy.GetCurrencyMultiplier());
        Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
        dictionary2.Add("GC_PROVIDER_NAME", get_identity());
        dictionary2.Add("GC_PLACEMENT_ALIAS", m_placement_alias);
        dictionary2.Add("REWARD_AMOUNT", points.ToString());
        dictionary2.Add("ADDITIONAL_DATA", dictionary.to_json());
        Dictionary<string, string> value_table = dictionary2;
        if (m_ad_system_object != null)
        {
            string text = value_table.to_json();
            m_ad_system_object.SendMessage("incentivized_reward_granted_listener", text);
            m_ad_system_object.SendMessage("track_incentivized_reward_granted_listener", text);
        }
        Metrics.track_event(new MetricEventData("TapjoyTimeToReward", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
        {
            {
                "AdditionalData",
                m_additional_data_string
            }
        }, (double)m_heartbeat_elapsed), MetricsLevel.Debug);
    }

    /// <summary>
    /// Awarded points are the lifetime counter minus the balance left after the spend. Starting
    /// from 0, a balance of 30 is spent and the counter rises to 30. A response balance of 0 then
    /// rewards 30 and sets the counter to 0, while a response balance of 5 logs a partial spend,
    /// rewards 25 and leaves 5.
    /// </summary>
    private void spend_tap_points_succeeded_listener(string currency_name, int balance)
    {
        if (LifeTimeTapjoyPoints <= 0)
        {
            Metrics.track_event(new MetricEventData("TapjoyErrorOverdrawnSpend", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
            {
                {
                    "AdditionalData",
                    m_additional_data_string
                }
            }, (double)m_heartbeat_elapsed), MetricsLevel.Debug);
        }
        int points = LifeTimeTapjoyPoints - balance;
        if (balance != 0)
        {
            Metrics.track_event(new MetricEventData("TapjoyErrorPartialSpend", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
            {
                {
                    "AdditionalData",
                    m_additional_data_string
                }
            }, balance), MetricsLevel.Debug);
        }
        // Zero or fewer points only log a metric; no reward is sent and the counter is unchanged.
        if (points <= 0)
        {
            Metrics.track_event(new MetricEventData("TapjoyErrorZeroSpend", "CyleBex", "Monetization", "Offerwall", new Dictionary<string, string>
            {
                {
                    "AdditionalData",
                    m_additional_data_string
                }
            }), MetricsLevel.Debug);
        }
        else
        {
            reward_points(points);
            LifeTimeTapjoyPoints = balance;
        }
    }

    /// <summary>
    /// Undoes the lifetime increase made by spend_points and reports a reward failure to the ad
    /// system.
    /// </summary>
    public void spend_tap_points_failed_listener(string error)
    {
        LifeTimeTapjoyPoints -= m_pending_spend_points;
        m_pending_spend_points = 0;
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("GC_PROVIDER_NAME", get_identity());
        dictionary.Add("GC_PLACEMENT_ALIAS", m_placement_alias);
        dictionary.Add("REWARD_FAILED_MESSAGE", "Tapjoy failed to spend points");
        if (m_ad_system_object != null)
        {
            string text = dictionary.to_json();
            m_ad_system_object.SendMessage("incentivized_reward_failed_to_grant_listener", text);
            m_ad_system_object.SendMessage("track_incentivized_reward_failed_to_grant_listener", text);
        }
    }
}

/*
 * Connects the game's ad system to the GCIronSource wrapper, serving rewarded placements,
 * interstitials and banners through IIncentivized, IInterstitial and IBanner. initialize stores
 * the callback handler and, once the network is connected, internal_setup starts the SDK and turns
 * on each enabled ad type, setting a static flag for it. The show, cache and has_cached methods
 * check those flags and do nothing, or return false, until setup has turned that type on. Rewarded
 * calls whose placement id names an offerwall go to the offerwall instead of rewarded video. While
 * the offerwall is enabled, a coroutine polls the offerwall account on a backoff schedule that
 * every show call resets to its shortest step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceAdapter : AdWrapperBase, IIncentivized, IInterstitial, IBanner
{
    private const string GET_POINTS_HEARTBEAT_COROUTINE_NAME = "get_points_heartbeat_coroutine";

    /// <summary>
    /// These flags are static, so they are shared by every instance and stay false in the editor or
    /// until internal_setup has run.
    /// </summary>
    private static bool s_incent_video_initialized = false;
    private static bool s_interstitial_initialized = false;
    private static bool s_offerwall_initialized = false;


    /// <summary>
    /// Placement ids are lowercased before they are matched against these, so "Main_OfferWall"
    /// becomes "main_offerwall" and goes to the offerwall.
    /// </summary>
    private const string DEFAULT_OFFERWALL_PLACEMENT = "offerwall";
    private const string DEFAULT_OFFERWALL_PLACEMENT_SNAKE = "offer_wall";

    private float m_heartbeat_elapsed = 0.0F;

    /// <summary>
    /// Poll delays in seconds, walked from first to last and then held at the last. The array must
    /// not be empty, since an empty one leaves the index at -1.
    /// </summary>
    [SerializeField]
    private float[] m_get_points_heartbeat_seconds = { 1.0F, 2.0F, 4.0F, 8.0F, 10.0F, 15.0F };
    [SerializeField]
    private bool m_offer_wall_enabled = true;
    [SerializeField]
    private bool m_incent_video_enabled = true;
    [SerializeField]
    private bool m_interstitial_enabled = true;
    [SerializeField]
    private UserIDType m_user_id_type = UserIDType.UserGUID;
    [SerializeField]
    private bool m_client_side_rewarding_enabled = true;

    private string m_callback_handler = string.Empty;
    /// <summary>
    /// This is the next step of the poll schedule. Starting at the last step makes polling slow
    /// until a show call resets it to 0.
    /// </summary>
    private int m_heartbeat_index = 5;


    public IronSourceAdapter()
    {

    }

    /// <summary>
    /// Only the interstitial flag is read here.
    /// </summary>
    public static bool IsInitialized
    {
        get
        {
            return s_interstitial_initialized;
        }
    }

    public override string get_identity()
    {
        return "IronSource";
    }

    public override void initialize(string callback_handler)
    {
        // In the editor the callback handler is not stored and setup never runs, so every flag
        // stays false.
        if (Application.isEditor)
        {
            return;
        }

        m_callback_handler = callback_handler;

        // Consent is passed on before setup, whether setup runs now or after the network connects.
        GCIronSource.set_is_gdpr_consent_given(TermsOfServiceManager.IsGDPRPermissionGranted);

        if (!NetworkStateManager.isConnected)
        {
            NetworkStateManager.OnConnectedEvent += on_connected_changed_listener;
        }
        else
        {
            internal_setup();
        }
    }


    private void internal_setup()
    {
        string user_id = UserIDs.get_user_id(m_user_id_type);
        // The lambda has no handle, so it cannot be removed later, and each run of internal_setup
        // adds another subscription.
        UserIDs.on_user_id_changed_event += (user_id_type) => on_user_id_changed_listener(user_id_type);

        // Starts the poll loop at its slowest delay, 15 seconds with the default array.
        m_heartbeat_index = m_get_points_heartbeat_seconds.Length - 1;

        GCIronSource.set_callback_handler(m_callback_handler);

        if (Debug.isDebugBuild)
        {
            GCIronSource.enable_logging();
        }

        GCIronSource.init(AppIDs.get_string_id(ValidAppIDs.IronSourceAppKey), user_id);


        if (m_offer_wall_enabled)
        {
            GCIronSource.init_offerwall(m_client_side_rewarding_enabled);

            // The coroutine is started only when the offerwall is enabled, so without the
            // offerwall the heartbeat fields have no effect.
            CoroutineManager.Instance.start_coroutine(this, GET_POINTS_HEARTBEAT_COROUTINE_NAME, get_points_heartbeat_coroutine());

            s_offerwall_initialized = true;
        }

        if (m_incent_video_enabled)
        {
            GCIronSource.init_rewarded_video(m_client_side_rewarding_enabled);

            s_incent_video_initialized = true;
        }

        if (m_interstitial_enabled)
        {
            GCIronSource.init_interstitial();

            s_interstitial_initialized = true;
        }
    }


    /// <summary>
    /// The listener removes itself on the first connected event, so setup runs once for that event.
    /// Disconnect events are ignored.
    /// </summary>
    private void on_connected_changed_listener(bool connected)
    {
        if (connected)
        {
            NetworkStateManager.OnConnectedEvent -= on_connected_changed_listener;
            internal_setup();
        }
    }


    /// <summary>
    /// Only changes to the id type this adapter was set up with are passed to the SDK.
    /// </summary>
    private void on_user_id_changed_listener(UserIDType user_id_type)
    {
        if (m_user_id_type == user_id_type)
        {
            string user_id = UserIDs.get_user_id(m_user_id_type);
            set_user_id(user_id);
        }
    }


    public void set_user_id(string user_id)
    {
        GCIronSource.set_user_id(user_id);
    }


    public override void shutdown()
    {

    }


    public override void enable_test_mode()
    {

    }


    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    {

    }


    public override void create_platform_incentivized(Dictionary<string, object> value_table)
    {

    }


    public override void create_platform_banner(Dictionary<string, object> value_table)
    {

    }


    /// <summary>
    /// placement_id must not be null, because ToLower is called on it before any flag is checked.
    /// </summary>
    void IIncentivized.show(string placement_alias, string placement_id)
    {
        // The poll schedule restarts at its shortest step even when the show returns early. A wait
        // that is already running still finishes first.
        m_heartbeat_index = 0;
        m_heartbeat_elapsed = 0.0F;

        string lower_placement_id = placement_id.ToLower();
        if (lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT) || lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE))
        {
            if (!s_offerwall_initialized)
            {
                return;
            }

            GCIronSource.show_offerwall(placement_alias);
        }
        else
        {
            if (!s_incent_video_initialized)
            {
                return;
            }

            GCIronSource.request_incentivized(placement_alias, placement_id, false);
        }
    }


    /// <summary>
    /// Offerwall placements are never cached, and has_cached always reports false for them.
    /// </summary>
    void IIncentivized.cache(string placement_alias, string placement_id)
    {
        string lower_placement_id = placement_id.ToLower();
        if (lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT) || lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE))
        {
            return;
        }

        if (!s_incent_video_initialized)
        {
            return;
        }

        GCIronSource.request_incentivized(placement_alias, placement_id, true);
    }


    bool IIncentivized.has_cached(string placement_id)
    {
        string lower_placement_id = placement_id.ToLower();
        if (lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT) || lower_placement_id.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE))
        {
            return false;
        }

        if (!s_incent_video_initialized)
        {
            return false;
        }

        // The SDK query takes no placement, so the answer is the same for every non-offerwall
        // placement id.
        return GCIronSource.has_cached_incentivized();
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
    /// This also resets the offerwall poll schedule, just like the rewarded show.
    /// </summary>
    void IInterstitial.show(string placement_alias, string placement_id)
    {
        m_heartbeat_index = 0;
        m_heartbeat_elapsed = 0.0F;

        if (!s_interstitial_initialized)
        {
            return;
        }

        GCIronSource.request_interstitial(placement_alias, placement_id, false);
    }


    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        if (!s_interstitial_initialized)
        {
            return;
        }

        GCIronSource.request_interstitial(placement_alias, placement_id, true);
    }


    bool IInterstitial.has_cached(string placement_id)
    {
        if (!s_interstitial_initialized)
        {
            return false;
        }

        return GCIronSource.has_cached_interstitial();
    }


    void IInterstitial.on_pause()
    {

    }


    void IInterstitial.on_unpause()
    {

    }


    void IInterstitial.on_quit()
    {

    }


    /// <summary>
    /// This does not check the static flags, only the editor and the network state.
    /// refresh_frequency_in_sec is not passed on.
    /// </summary>
    bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
    {
        if (Application.isEditor)
        {
            return false;
        }

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }

        GCIronSource.create_banner(position, params_in);

        return true;
    }


    void IBanner.disable()
    {
        GCIronSource.destroy_banner();
    }


    void IBanner.show()
    {
        GCIronSource.show_banner();
    }


    void IBanner.hide()
    {
        GCIronSource.hide_banner();
    }


    void IBanner.next()
    {
        GCIronSource.refresh_banner();
    }


    private void send_get_points_request()
    {
        GCIronSource.check_offerwall_account();
    }


    /// <summary>
    /// Each loop waits for the current step, moves the index forward unless it is already on the
    /// last step, and then polls. After a reset the waits with the defaults are 1, 2, 4, 8, 10,
    /// then 15 seconds from then on.
    /// </summary>
    private IEnumerator get_points_heartbeat_coroutine()
    {
        while (true)
        {
            // The index is read before it moves forward, so the reset step 0 is used for the very
            // next wait.
            int current_index = m_heartbeat_index;
            if (m_heartbeat_index < m_get_points_heartbeat_seconds.Length - 1)
            {
                ++m_heartbeat_index;
            }

            m_heartbeat_elapsed += m_get_points_heartbeat_seconds[current_index];
            yield return new WaitForSeconds(m_get_points_heartbeat_seconds[current_index]);

            send_get_points_request();
        }
    }
}

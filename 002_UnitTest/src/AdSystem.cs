using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using UnityEngine;

/// <summary>
/// This is the main class of the 'AdSystem' that exposes
/// all functionality.  Everything that needs to be
/// accessed is static and can be called where needed.
/// </summary>
public class AdSystem : MonoBehaviour
{
	// *******************************************************************
        // Static members / initialization
        // *******************************************************************

        public const string AD_SYSTEM_MANAGER_NAME = "AdSystem"; // used to do lookup by name
        private static bool s_initialized = false;

        public static bool IsInitialized { get { return s_initialized; } }

        public static bool IsBusy { get; private set; }

        /// <summary>
        /// Debug only.  Forces interstitial showing to return failure.
        /// </summary>
        public static bool DebugFailInterstitials { get; private set; }

        /// <summary>
        /// Debug only.  Forces incentivized showing to return failure.
        /// </summary>
        public static bool DebugFailIncentivized { get; private set; }

        public static float AdSystemBusyTimeout
        {
                get { return Instance.m_ad_system_busy_timeout; }

                set
                {
                        // Negative values are silently ignored; zero is allowed and makes the busy
                        // window last one wait of zero seconds.
                        if (value >= 0.0f)
                        {
                                Instance.m_ad_system_busy_timeout = value;
                        }
                }
        }

        public static event Action OnBannerLoadedEvent
        {
                add { AdSystemCore.on_banner_loaded_event += value; }
                remove { AdSystemCore.on_banner_loaded_event -= value; }
        }

        public static event Action OnBannerClickedEvent
        {
                add { AdSystemCore.on_banner_clicked_event += value; }
                remove { AdSystemCore.on_banner_clicked_event -= value; }
        }

        public static event Action<string, string> OnInterstitialFailedEvent
        {
                add { AdSystemCore.on_interstitial_failed_event += value; }
                remove { AdSystemCore.on_interstitial_failed_event -= value; }
        }

        public static event Action<string, string> OnInterstitialLoadedEvent
        {
                add { AdSystemCore.on_interstitial_loaded_event += value; }
                remove { AdSystemCore.on_interstitial_loaded_event -= value; }
        }

        public static event Action<string, string> OnInterstitialDisplayedEvent
        {
                add { AdSystemCore.on_interstitial_displayed_event += value; }
                remove { AdSystemCore.on_interstitial_displayed_event -= value; }
        }

        public static event Action<string, string> OnInterstitialDismissedEvent
        {
                add { AdSystemCore.on_interstitial_dismissed_event += value; }
                remove { AdSystemCore.on_interstitial_dismissed_event -= value; }
        }

        public static event Action OnInterstitialQuitCancelledEvent
        {
                add { AdSystemCore.on_interstitial_quit_cancelled_event += value; }
                remove { AdSystemCore.on_interstitial_quit_cancelled_event -= value; }
        }

        public static event Action<string, string> OnIncentivizedFailedEvent
        {
                add { AdSystemCore.on_incentivized_failed_event += value; }
                remove { AdSystemCore.on_incentivized_failed_event -= value; }
        }

        public static event Action<string, string> OnIncentivizedLoadedEvent
        {
                add { AdSystemCore.on_incentivized_loaded_event += value; }
                remove { AdSystemCore.on_incentivized_loaded_event -= value; }
        }

        public static event Action<string, string> OnIncentivizedDisplayedEvent
        {
                add { AdSystemCore.on_incentivized_displayed_event += value; }
                remove { AdSystemCore.on_incentivized_displayed_event -= value; }
        }

        public static event Action<string, string> OnIncentivizedDismissedEvent
        {
                add { AdSystemCore.on_incentivized_dismissed_event += value; }
                remove { AdSystemCore.on_incentivized_dismissed_event -= value; }
        }

        public static event AdSystemCore.RewardGrantedAction OnRewardGrantedEvent
        {
                add { AdSystemCore.on_reward_granted_event += value; }
                remove { AdSystemCore.on_reward_granted_event -= value; }
        }

        public static event AdSystemCore.RewardFailedAction OnRewardFailedToGrantEvent
        {
                add { AdSystemCore.on_reward_failed_to_grant_event += value; }
                remove { AdSystemCore.on_reward_failed_to_grant_event -= value; }
        }

        /// <summary>
        /// Before initialize() the banner reports inactive, invisible and positioned at Bottom, so
        /// callers need not check IsInitialized first.
        /// </summary>
        public static bool BannerActive
        {
                get
                {
                        if (!s_initialized)
                        {
                                return false;
                        }

                        return Instance.m_core.BannerActive;
                }
        }

        public static bool BannerVisible
        {
                get
                {
                        if (!s_initialized)
                        {
                                return false;
                        }
                        
                        return Instance.m_core.BannerVisible;
                }
        }

        public static AdSystemBannerPosition BannerPosition
        {
                get
                {
                        if (!s_initialized)
                        {
                                return AdSystemBannerPosition.Bottom;
                        }

                        return Instance.m_core.BannerPosition;
                }
        }

        /// <summary>
        /// Safe to call repeatedly; only the first call attaches the core component and subscribes
        /// the busy-clearing handlers, so they are never added twice.
        /// </summary>
        public static void initialize()
        {
                if (s_initialized)
                {
                        return;
                }

                // The core may already exist if the component was attached beforehand; reusing it
                // avoids a second AdSystemCore on the same object.
                if (Instance.m_core == null)
                {
                        Instance.m_core = Instance.gameObject.AddComponent<AdSystemCore>();
                }

                // register with the AdSystemCore to get events so we can update static vars
                AdSystemCore.on_incentivized_displayed_event += clear_ad_system_busy;
                AdSystemCore.on_incentivized_failed_event += clear_ad_system_busy;
                AdSystemCore.on_interstitial_displayed_event += clear_ad_system_busy;
                AdSystemCore.on_interstitial_failed_event += clear_ad_system_busy;

                // all done
                s_initialized = true;
        }

        private static AdSystem s_instance = null;

        /// <summary>
        /// Returns the single static instance of the Ad System.
        /// Lazily creates it if it doesn't yet exist.
        /// </summary>
        private static AdSystem Instance
        {
                get
                {
                        // Reuses an object already named AD_SYSTEM_MANAGER_NAME in the scene
                        // before creating one, so a manager placed in the scene is picked up
                        // rather than duplicated.
                        if (s_instance == null)
                        {
                                GameObject system = GameObject.Find(AD_SYSTEM_MANAGER_NAME);
                                if (system == null)
                                {
                                        system = new GameObject(AD_SYSTEM_MANAGER_NAME);
                                }

                                s_instance = system.GetComponent<AdSystem>();
                                if (s_instance == null)
                                {
                                        s_instance = system.AddComponent<AdSystem>();
                                }

                                // we need to make sure this instance doesn't get destroyed ("Scenes Don't Run On an Island")
                                DontDestroyOnLoad(system);
                        }

                        return s_instance;
                }
        }

        // *******************************************************************
        // Interstitial Methods
        // *******************************************************************

        public static bool has_cached_interstitial(string placement_alias)
        {
                if (!s_initialized)
                {
                        return false;
                }

                return Instance.m_core.has_cached_interstitial(placement_alias);
        }

        public static bool cache_interstitial(string placement_alias)
        {
                if (!s_initialized)
                {
                        return false;
                }

                // The false flag asks the core only to load and cache the ad, not display it.
                return Instance.m_core.load_interstitial(placement_alias, false);
        }

        public static bool show_interstitial(string placement_alias, Dictionary<string, string> additional_data = null)
        {
                if (!s_initialized)
                {
                        return false;
                }

                // We don't want to show ads in the middle of possible IAPs and we don't know
                // which portions of the game happen during IAPs so we need to suppress these
                if (ad_system_is_busy())
                {
                        return false;
                }

                // make sure we aren't in the middle of an 'stay free' sequence of gameplay where
                // we temporarily disable interstitials
                if (Instance.m_interstitials_disabled_ref_count > 0)
                {
                        return false;
                }

                // check our automation system as well
                if (Singleton<Automation>.Instance.InterstitialBypass)
                {
                        return false;
                }

                // Returns false when any guard refuses; otherwise the core both loads and shows
                // the ad.
                return Instance.m_core.load_interstitial(placement_alias, true, additional_data);
        }

        public static void set_quit_interstitial_placement(string placement)
        {
                if (!s_initialized)
                {
                        return;
                }
                
                Instance.m_core.QuitInterstitialPlacement = placement;
        }

        public static bool has_cached_incentivized(string placement_alias)
        {
                if (!s_initialized)
                {
                        return false;
                }

                return Instance.m_core.has_cached_incentivized(placement_alias);
        }

        public static void cache_incentivized(string placement_alias)
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.load_incentivized(placement_alias, false);
        }

        /// <summary>
        /// Tries to show an incentivized video on the specified placement
        /// </summary>
        public static void show_incentivized(string placement_alias, Dictionary<string, string> additional_data = null)
        {
                if (!s_initialized)
                {
                        return;
                }

                // We don't want to show ads in the middle of possible IAPs and we don't know
                // which portions of the game happen during IAPs so we need to suppress these
                if (ad_system_is_busy())
                {
                        return;
                }

                // check our automation system as well
                if (Singleton<Automation>.Instance.IncentivizedBypass)
                {
                        return;
                }

                Instance.m_core.load_incentivized(placement_alias, true, additional_data);
        }

        // *******************************************************************
        // General Methods
        // *******************************************************************

        public static void quit_game()
        {
                // Without an initialized core the app quits directly instead of going through the
                // core's quit handling.
                if (!s_initialized)
                {
				UnityEngine.Application.Quit();
                        return;
                }

                Instance.m_core.quit_game();
        }

        // *******************************************************************
        // Banner Methods
        // *******************************************************************

        public static bool enable_banner(string placement_alias, Dictionary<string, string> additional_data = null)
        {
                if (!s_initialized)
                {
                        return false;
                }

                // The stored position is used, so set_banner_position must be called before
                // enabling for it to apply to that banner.
                return Instance.m_core.enable_banner(placement_alias, Instance.m_banner_position, additional_data);
        }

        public static void disable_banner()
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.disable_banner();
        }

        public static void show_banner()
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.show_banner();
        }

        public static void hide_banner()
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.hide_banner();
        }

        public static void next_banner()
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.next_banner();
        }

        /// <summary>
        /// No initialization check; the position is kept on the instance and only used by later
        /// enable_banner calls.
        /// </summary>
        public static void set_banner_position(AdSystemBannerPosition position)
        {
                Instance.m_banner_position = position;
        }

        // *******************************************************************
        // Metrics Methods
        // *******************************************************************

        /// <summary>
        /// Requests a profile for this user.
        /// </summary>
        public static bool request_profile(string profile_name)
        {
                if (!s_initialized)
                {
                        return false;
                }

                return Instance.m_core.request_profile(profile_name);
        }

        /// <summary>
        /// Unlike most methods this does not check s_initialized, so calling it before initialize()
        /// reaches a null core.
        /// </summary>
        public static void add_generic_metric_parameter_keys(params string[] parameter_keys)
        {
                Instance.m_core.add_generic_metric_parameter_keys(parameter_keys);
        }

        // *******************************************************************
        // Ad System Busy
        // This functionality has reached well beyond the ad system and is
        // a nice one-stop place for other legacy code to know whether or
        // not we're in the middle of a potential IAP and the IAPs need to
        // be suppressed.
        // Unfortunately there are some Leanplum campaigns that trigger IAP
        // offers on certain events and the same event may occur during some
        // IAP and other non-IAP portions of the game so we need to wait for
        // some arbitrary length of time to unquelch the IAP offer because
        // we aren't sure what other non-ad events may also occur during IAPs.
        // *******************************************************************

        public static bool ad_system_is_busy()
        {
                // Marks the system busy as a side effect and returns the previous state, so the
                // first caller gets false and may show its ad while later callers within the
                // timeout get true. A busy state is cleared only by a displayed or failed event or
                // by the timeout coroutine.
                bool prev_busy = IsBusy;
                if (!prev_busy)
                {
                        IsBusy = true;
                        // One timeout coroutine per busy period; the handle is kept so
                        // clear_ad_system_busy can stop it early when an ad event arrives first.
                        Instance.m_timeout_coroutine = Instance.StartCoroutine(Instance.ad_system_busy_waiter());
                }

                return prev_busy;
        }

        /// <summary>
        /// Registered in initialize() for displayed and failed events of both ad types, so any ad
        /// outcome ends the busy window at once.
        /// </summary>
        private static void clear_ad_system_busy(string provider, string placement_alias)
        {
                if (IsBusy)
                {
                        IsBusy = false;
                        // The handle is null once the waiter has finished, and StopCoroutine must
                        // not be given that stale value.
                        if (Instance.m_timeout_coroutine != null)
                        {
                                Instance.StopCoroutine(Instance.m_timeout_coroutine);
                        }
                }
        }

        // *******************************************************************
        // Misc Methods
        // *******************************************************************

        public static void reset_banner_priority_cycle()
        {
                if (!s_initialized)
                {
                        return;
                }

                Instance.m_core.reset_banner_priority_cycle();
        }

        /// <summary>
        /// Re-enables the system to show interstitials.
        /// This is a ref counted API.  Needs to be balanced with
        /// disable_interstitials() to keep the balance.
        /// This is useful during mgs script for things like
        /// stay free events in order to guarantee a player doesn't
        /// see an interstital in the middle of a sequence of events.
        /// </summary>
        public static void enable_interstitials()
        {
                // Extra enable calls are ignored at zero rather than driving the count negative,
                // so an unbalanced enable cannot pre-cancel a later disable.
                if (Instance.m_interstitials_disabled_ref_count > 0)
                {
                        --Instance.m_interstitials_disabled_ref_count;
                }
        }

        /// <summary>
        /// Disables the system from showing any interstitials.
        /// This is a ref counted API.  Needs to be balanced with
        /// enable_interstitials() to keep the balance.
        /// This is useful during mgs script for things like
        /// stay free events in order to guarantee a player doesn't
        /// see an interstital in the middle of a sequence of events.
        /// </summary>
        public static void disable_interstitials()
        {
                // Works before initialize() because it only touches the instance, which creates
                // the manager object if needed.
                ++Instance.m_interstitials_disabled_ref_count; 
        }

        public static bool is_interstitial_active()
        {
                if (!s_initialized)
                {
                        return false;
                }

                return Instance.m_core.is_interstitial_active();
        }

        public static bool is_incentivized_active()
        {
                if (!s_initialized)
                {
                        return false;
                }

                return Instance.m_core.is_incentivized_active();
        }

        // *******************************************************************
        // Debug methods
        // *******************************************************************

        /// <summary>
        /// Debug only.  Forces interstitial showing
        /// to return failure.
        /// </summary>
        [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
        public static void debug_set_force_fail_interstitials(bool enable)
        {
                DebugFailInterstitials = enable;
        }

        /// <summary>
        /// Debug only.  Forces incentivized showing
        /// to return failure.
        /// </summary>
        [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
        public static void debug_set_force_fail_incentivized(bool enable)
        {
                DebugFailIncentivized = enable;
        }

        // *******************************************************************
        // Helpers
        // *******************************************************************

        /// <summary>
        /// Logs info about ad system activity
        /// </summary>
        public static void automation_log_ad_info(string provider, string placement, string action, string ad_type,
	        Dictionary<string, object> additional_data = null)
        {
                // When a dictionary is passed it is filled in place, and these four keys overwrite
                // any same-named entries the caller supplied.
                var data = additional_data ?? new Dictionary<string, object>();
                data["Provider"] = provider;
                data["Placement"] = placement;
                data["Action"] = action;
                data["AdType"] = ad_type;

                Automation.log(AD_SYSTEM_MANAGER_NAME, data);
        }

        // *******************************************************************
        // Data members
        // *******************************************************************

        AdSystemCore m_core;

        // *******************************************************************
        // Banner Data members
        // *******************************************************************

        AdSystemBannerPosition m_banner_position;

        // *******************************************************************
        // Misc Members
        // *******************************************************************

        public const string DEFAULT_VIDEO = "default_video";

        // *******************************************************************
        // Interstitial Data members
        // *******************************************************************

        int m_interstitials_disabled_ref_count;

        // *******************************************************************
        // IAP Data members
        // *******************************************************************

        private IEnumerator ad_system_busy_waiter()
        {
                // The timeout is read when the wait starts, so changing AdSystemBusyTimeout later
                // does not shorten or lengthen a wait already running.
                yield return new WaitForSeconds(AdSystemBusyTimeout);
                IsBusy = false;
                // Clears the handle so a later clear_ad_system_busy does not try to stop a
                // finished coroutine.
                Instance.m_timeout_coroutine = null;
        }
        /// <summary>
        /// This modifier belongs to m_ad_system_busy_timeout on the next line.
        /// </summary>
        private

        float m_ad_system_busy_timeout = 4.0f;

        Coroutine m_timeout_coroutine = null; // to store a ref to our coroutine so we can terminate it early
}

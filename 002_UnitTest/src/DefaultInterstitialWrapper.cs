/*
 * Exposes the interstitial API as static methods. Setup, caching, show and debug calls do nothing,
 * and each request_interstitial overload schedules fake_load_fail through CoroutineManager. After
 * about 0.1 seconds, fake_load_fail sends interstitial_failed_to_load_listener with "Editor" to
 * the object named AdSystem. has_cached_interstitial always returns false, so no interstitial is
 * ever shown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DefaultInterstitialWrapper
{
    public static void set_callback_handler(string target)
    {
    }
    
    public static void enable_sdk_logging()
    {
    }

    public static void enable_test_mode()
    {
    }

    public static void init()
    {
    }

    public static void init(string appId)
    {
    }

    public static void init(string secret, string token)
    {
    }

    public static void set_auto_cache_interstitials(bool cache)
    {
    }

    public static void add_auto_cache_placement(string placement)
    {
    }

    public static void request_interstitial(bool cache)
    {
        // Each request, whether it asks for caching or not, ends in the same delayed failure
        // message.
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_interstitial(string location, string placement_id, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_interstitial(string location, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_interstitial(Dictionary<string, object> value_table, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static bool has_cached_interstitial()
    {
        return false;
    }

    public static bool has_cached_interstitial(string location)
    {
        return false;
    }

    /// <summary>
    /// Does nothing, which is consistent with has_cached_interstitial never reporting a cached ad.
    /// </summary>
    public static void show_cached_interstitial()
    {
    }

    public static void back_button_pressed()
    {
    }

    public static void stop()
    {
    }

    public static void destroy()
    {
    }

    public static void unpaused()
    {
    }
    
    public static void create_platform_interstitial(Dictionary<string, object> value_table)
    {
    }

    public static void debug_set_forced_provider_name(string provider)
    {
    }

    public static void debug_clear_forced_provider_name()
    {
    }

    public static void debug_set_forced_disable_mopub_internal_ads(bool disable)
    {
    }

    /// <summary>
    /// The 0.1 second wait means the failure arrives on a later frame, after the request call has
    /// returned.
    /// </summary>
    private static IEnumerator fake_load_fail()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject ad_system = GameObject.Find("AdSystem");
        if (ad_system != null)
        {
            ad_system.SendMessage("interstitial_failed_to_load_listener", "Editor");
        }
    }
}

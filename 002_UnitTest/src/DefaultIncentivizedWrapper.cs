/*
 * Exposes the incentivized-ad API as static methods. The setup and control methods do nothing,
 * while every request and show call ends in a simulated load failure. Each of those calls starts
 * fake_load_fail through CoroutineManager, which waits about 0.1 seconds and then sends
 * incentivized_failed_to_load_listener with "Editor" to the object named AdSystem.
 * has_cached_incentivized always returns false, so an ad never becomes available.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DefaultIncentivizedWrapper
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

    public static void set_auto_cache_incentivized(bool cache)
    {
    }

    public static void add_auto_cache_placement(string placement)
    {
    }

    public static void show_incentivized(Dictionary<string, object> value_table)
    {
        // Showing is reported as a failed load too, so a caller never receives a display or reward
        // callback.
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_incentivized(bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_incentivized(string location, string placement_id, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_incentivized(string location, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static void request_incentivized(Dictionary<string, object> value_table, bool cache)
    {
        CoroutineManager.Instance.start_coroutine(new object(), "fake_load_fail", fake_load_fail());
    }

    public static bool has_cached_incentivized()
    {
        // Stays false after every request, matching the failure that the requests report.
        return false;
    }

    public static bool has_cached_incentivized(string location)
    {
        return false;
    }

    public static void show_cached_incentivized()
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

    public static void create_platform_incentivized(Dictionary<string, object> value_table)
    {
    }

    public static void debug_set_forced_provider_name(string provider)
    {
    }

    public static void debug_clear_forced_provider_name()
    {
    }

    /// <summary>
    /// The object is looked up by name only after the delay. If none named AdSystem exists then,
    /// nothing is sent.
    /// </summary>
    private static IEnumerator fake_load_fail()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject ad_system = GameObject.Find("AdSystem");
        if (ad_system != null)
        {
            ad_system.SendMessage("incentivized_failed_to_load_listener", "Editor");
        }
    }
}

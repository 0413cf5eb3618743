/*
 * Exposes the banner API as static methods that all do nothing, so banner calls succeed without
 * any banner SDK. Every overload returns at once, ignores its arguments and keeps no state.
 */
using System.Collections.Generic;

public class DefaultBannerWrapper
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

    public static void init(string publisherId, string appId)
    {
    }

    /// <summary>
    /// Neither overload creates a banner, so show, hide, refresh and destroy have nothing to act
    /// on.
    /// </summary>
    public static void create_banner(int refresh_frequency, AdSystemBannerPosition position)
    {
    }

    public static void create_banner(int refresh_frequency, AdSystemBannerPosition position, string placementId)
    {
    }

    public static void show_banner()
    {
    }

    public static void hide_banner()
    {
    }

    public static void refresh_banner()
    {
    }

    public static void destroy_banner()
    {
    }

    public static void create_platform_banner(Dictionary<string, object> value_table)
    {
    }

    public static void debug_set_forced_provider_name(string provider)
    {
    }

    public static void debug_clear_forced_provider_name()
    {
    }
}

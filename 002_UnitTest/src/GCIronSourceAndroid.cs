/*
 * Static wrapper that forwards each call, by method name and arguments, to one Java object through
 * Unity's AndroidJavaObject bridge. The object comes from the Java class's static instance method,
 * and it is fetched once and cached, so every public method shares it and the first call pays the
 * lookup cost. No platform check is made here, so these calls work only where that Java class can
 * be loaded.
 */
using UnityEngine;

public class GCIronSourceAndroid
{
    private static AndroidJavaObject s_plugin_class = null;

    private static AndroidJavaObject plugin_instance()
    {
        if( s_plugin_class == null )
        {
            // The using block disposes only the class handle. The object it returns stays cached
            // in s_plugin_class for the rest of the run.
            using( AndroidJavaClass class_plugin = new AndroidJavaClass( "com.dalratec.GCIronSourceAndroid" ) )
            {
                s_plugin_class = class_plugin.CallStatic<AndroidJavaObject>( "instance" );
            }
        }

        return s_plugin_class;
    }
    
    public static void set_callback_handler( string target )
    {
        plugin_instance().Call( "set_callback_object", target );
    }
    
    // MONETIZATION METHODS
    public static void init( string app_key, string user_id )
    {
        plugin_instance().Call( "init", app_key, user_id );
    }
    
    public static void set_user_id( string user_id )
    {
        plugin_instance().Call( "set_user_id", user_id );
    }
    
    public static void specify_gdpr_consent( bool does_consent )
    {
        plugin_instance().Call( "specify_gdpr_consent", does_consent );
    }
    
    // init_X
    public static void init_rewarded_video( bool client_side_rewarding_enabled )
    {
        plugin_instance().Call( "init_rewarded_video", client_side_rewarding_enabled );
    }
    
    public static void init_offerwall( bool client_side_rewarding_enabled )
    {
        plugin_instance().Call( "init_offerwall", client_side_rewarding_enabled );
    }
    
    public static void init_interstitial()
    {
        plugin_instance().Call( "init_interstitial" );
    }
    
    
    // request_X()
    public static void enable_logging()
    {
        plugin_instance().Call( "enable_sdk_logging" );
    }
    
    public static void show_offerwall( string placement_alias )
    {
        plugin_instance().Call( "show_offerwall", placement_alias );
    }
    
    public static void check_offerwall_account()
    {
        plugin_instance().Call( "check_offerwall_account" );
    }
    
    public static void request_interstitial( string placement_alias, string placement_id, bool cache )
    {
        plugin_instance().Call( "request_interstitial", placement_alias, placement_id, cache );
    }
    
    public static bool has_cached_interstitial()
    {
        // Call<bool> reads the Java method's boolean result synchronously, so the answer reflects
        // only what is cached at the moment of the call.
        return plugin_instance().Call<bool>( "has_cached_interstitial" );
    }
    
    public static void request_incentivized( string placement_alias, string placement_id, bool cache  )
    {
        plugin_instance().Call( "request_incentivized", placement_alias, placement_id, cache );
    }
    
    public static bool has_cached_incentivized( )
    {
        return plugin_instance().Call<bool>( "has_cached_incentivized" );
    }
    
    
    // banner
    public static void create_banner( AdSystemBannerPosition position, string placement_alias )
    {
        // The enum is sent as its int value, so the Java side has to read positions with the same
        // numbering as AdSystemBannerPosition.
        plugin_instance().Call( "create_banner", (int)position, placement_alias );
    }
    
    public static void show_banner()
    {
        plugin_instance().Call( "show_banner" );
    }

    public static void hide_banner()
    {
        plugin_instance().Call( "hide_banner" );
    }

    public static void refresh_banner()
    {
        plugin_instance().Call( "refresh_banner" );
    }

    public static void destroy_banner()
    {
        plugin_instance().Call( "destroy_banner" );
    }
}

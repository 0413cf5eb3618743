/// <summary>
/// Static wrapper that forwards ironSource calls to GCIronSourceAndroid. It keeps process-wide
/// flags so that each init call reaches the native side at most once. Offerwall, interstitial and
/// rewarded-video requests are dropped unless their matching init has run, while banner,
/// cache-query, logging and user-id calls pass straight through. The GDPR consent value is only
/// forwarded inside init, so set_is_gdpr_consent_given has an effect only if it is called before
/// init.
/// </summary>
public class GCIronSource
{
    private static bool s_initialized;

    private static bool s_interstitial_initialized;

    private static bool s_offerwall_initialized;

    private static bool s_rewarded_video_initialized;

    /// <summary>
    /// Defaults to true and is read only by init, right after the native init call.
    /// </summary>
    private static bool s_is_gdpr_consent_given = true;

    public static void set_callback_handler(string target)
    {
        GCIronSourceAndroid.set_callback_handler(target);
    }

    /// <summary>
    /// Later calls are ignored even with a different app key or user id; set_user_id changes the id
    /// afterwards.
    /// </summary>
    public static void init(string app_key, string user_id)
    {
        if (!s_initialized)
        {
            GCIronSourceAndroid.init(app_key, user_id);
            s_initialized = true;
            GCIronSourceAndroid.specify_gdpr_consent(s_is_gdpr_consent_given);
        }
    }

    public static void set_user_id(string user_id)
    {
        GCIronSourceAndroid.set_user_id(user_id);
    }

    /// <summary>
    /// Only the first call's client_side_rewarding_enabled value is forwarded, and repeat calls do
    /// nothing; init_rewarded_video follows the same rule.
    /// </summary>
    public static void init_offerwall(bool client_side_rewarding_enabled)
    {
        if (!s_offerwall_initialized)
        {
            GCIronSourceAndroid.init_offerwall(client_side_rewarding_enabled);
            s_offerwall_initialized = true;
        }
    }

    public static void init_rewarded_video(bool client_side_rewarding_enabled)
    {
        if (!s_rewarded_video_initialized)
        {
            GCIronSourceAndroid.init_rewarded_video(client_side_rewarding_enabled);
            s_rewarded_video_initialized = true;
        }
    }

    public static void init_interstitial()
    {
        if (!s_interstitial_initialized)
        {
            GCIronSourceAndroid.init_interstitial();
            s_interstitial_initialized = true;
        }
    }

    public static void enable_logging()
    {
        GCIronSourceAndroid.enable_logging();
    }

    /// <summary>
    /// Does nothing, and raises no error, until init_offerwall has run; check_offerwall_account
    /// below follows the same rule.
    /// </summary>
    public static void show_offerwall(string placement_alias)
    {
        if (s_offerwall_initialized)
        {
            GCIronSourceAndroid.show_offerwall(placement_alias);
        }
    }
    
    public static void check_offerwall_account()
    {
        if (s_offerwall_initialized)
        {
            GCIronSourceAndroid.check_offerwall_account();
        }
    }
    
    /// <summary>
    /// Silently dropped before init_interstitial; otherwise the cache flag and both ids are
    /// forwarded unchanged.
    /// </summary>
    public static void request_interstitial(string placement_alias, string placement_id, bool cache)
    {
        if (s_interstitial_initialized)
        {
            GCIronSourceAndroid.request_interstitial(placement_alias, placement_id, cache);
        }
    }

    /// <summary>
    /// Not gated by the interstitial flag, so the answer comes straight from the native side.
    /// </summary>
    public static bool has_cached_interstitial()
    {
        return GCIronSourceAndroid.has_cached_interstitial();
    }

    public static void request_incentivized(string placement_alias, string placement_id, bool cache)
    {
        if (s_rewarded_video_initialized)
        {
            GCIronSourceAndroid.request_incentivized(placement_alias, placement_id, cache);
        }
    }

    public static bool has_cached_incentivized()
    {
        return GCIronSourceAndroid.has_cached_incentivized();
    }

    /// <summary>
    /// Banner calls have no init flag of their own and are forwarded whatever state this class is
    /// in.
    /// </summary>
    public static void create_banner(AdSystemBannerPosition position, string placement_alias)
    {
        GCIronSourceAndroid.create_banner(position, placement_alias);
    }

    public static void show_banner()
    {
        GCIronSourceAndroid.show_banner();
    }

    public static void hide_banner()
    {
        GCIronSourceAndroid.hide_banner();
    }

    public static void refresh_banner()
    {
        GCIronSourceAndroid.refresh_banner();
    }

    public static void destroy_banner()
    {
        GCIronSourceAndroid.destroy_banner();
    }

	/// <summary>
	/// Only stores the value. It reaches the native side at the first init call, and a change after
	/// that is never forwarded by this class.
	/// </summary>
	public static void set_is_gdpr_consent_given(bool does_consent)
	{
		s_is_gdpr_consent_given = does_consent;
	}
}

/*
 * Serves identifier values from a Unity ScriptableObject asset loaded from Resources, grouped per
 * platform: each GDataKeyValuePair ties a platform name to a PlatformAppIDCollection of AppID
 * entries. A lookup goes through the lazily loaded shared Instance and picks a platform, which
 * defaults to the asset's PlatformName. It then finds that platform's collection and, inside it,
 * the entry, both by case-insensitive name; ValidAppIDs values are first turned into names through
 * APP_ID_ENUMS_TO_NAMES. load_asset sorts each collection by name when the asset loads. The static
 * helpers report an absent platform or entry as null or an empty list, and the properties at the
 * end wrap them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class AppIDs : ScriptableObject
{
	/// <summary>
	/// A serializable pair that binds one platform name to its collection. get_platform_collection
	/// searches a list of these in order.
	/// </summary>
	[System.Serializable] private class GDataKeyValuePair
	{
		[SerializeField] public string m_platform_name;
		[SerializeField] public PlatformAppIDCollection m_app_ids = new PlatformAppIDCollection();
		
		public GDataKeyValuePair( string platform_name )
		{
			m_platform_name = platform_name;
		}
	}
	
	[System.Serializable] private class PlatformAppIDCollection
	{
		/// <summary>
		/// add_app_id keeps names unique ignoring case, and find_id_by_name returns the first match
		/// in list order.
		/// </summary>
		[SerializeField] private List< AppID > m_gdata_app_ids = new List< AppID >();
		
		public PlatformAppIDCollection()
		{
		}
		
		public void add_app_id( AppID id )
		{
			// A name that already exists, compared ordinally and ignoring case, causes the new id
			// to be dropped silently, so the first entry added wins. For example, adding "x_id"
			// and then "X_ID" keeps only the first.
			var existing = find_id_by_name( id.Name );
			if( existing == null )
			{
				m_gdata_app_ids.Add( id );
			}
		}
		
		public AppID find_id_by_name( string name )
		{
			// List.Find scans in order and returns null when nothing matches; the comparison is
			// ordinal and case-insensitive.
			return m_gdata_app_ids.Find( x => x.Name.Equals( name, System.StringComparison.OrdinalIgnoreCase ) );
		}
		
		public AppID find_id_by_enum( ValidAppIDs app_id )
		{
			// The dictionary indexer throws KeyNotFoundException for an enum value that has no
			// name in APP_ID_ENUMS_TO_NAMES, so every value that reaches this line must be mapped.
			return find_id_by_name( APP_ID_ENUMS_TO_NAMES[ app_id ] );
		}
		
		public void sort_collection_by_name()
		{
			// String.CompareTo orders by culture rules, unlike the ordinal lookups. Sorting
			// changes the order in which get_all_available_ids visits entries.
			m_gdata_app_ids.Sort( delegate( AppID x, AppID y )
			{
				return x.Name.CompareTo( y.Name );
			});
		}
		
		/// <summary>
		/// Flattens the collection into a name-to-value map: string entries give a string, list
		/// entries give their List&lt;string&gt;, and entries of any other type, such as MaxTypes,
		/// are left out. Keys use the default case-sensitive comparer, so a repeated exact name
		/// overwrites the earlier value, while "A" and "a" would both appear.
		/// </summary>
		public Dictionary<string, object> get_all_available_ids()
		{
			var retval = new Dictionary<string, object>();

			foreach (var app_id in m_gdata_app_ids)
			{
				if ( app_id.Type == AppID.DataTypes.StringType )
				{
					retval[ app_id.Name ] = app_id.StringID;
				}
				else if ( app_id.Type == AppID.DataTypes.StringListType )
				{
					retval[ app_id.Name ] = app_id.StringListID;
				}
			}

			return retval;
		}
	}

	// ======================================================================
	// 
	// ======================================================================
	
	public static readonly string ASSET_FILE_PATH = "Assets/Resources/AppIDs.asset";
	/// <summary>
	/// This is the name passed to Resources.Load. It has no extension and is relative to a
	/// Resources folder, which matches the file named in ASSET_FILE_PATH.
	/// </summary>
	public static readonly string ASSET_FILE_NAME = "AppIDs";
	
	//static instance
	private static AppIDs s_instance = null;
	
	/// <summary>
	/// Maps each id enum to the entry name stored in the asset. find_id_by_enum and
	/// get_app_id_name_by_enum both depend on it, and a ValidAppIDs value missing from it cannot be
	/// found by enum.
	/// </summary>
	private static readonly Dictionary< ValidAppIDs, string > APP_ID_ENUMS_TO_NAMES = new Dictionary< ValidAppIDs, string >()
	{
		{ ValidAppIDs.AarkiClientSecurityID, "aarki_client_security_id" },
		{ ValidAppIDs.AarkiPlacementID, "aarki_placement_id" },
		{ ValidAppIDs.AarkiPostbackSecurityID, "aarki_postback_security_id" },
		{ ValidAppIDs.AdColonyAppID, "adcolony_app_id" },
		{ ValidAppIDs.AdColonyV4VZoneID, "adcolony_v4v_zone_id" },
		{ ValidAppIDs.AdMobBannerID, "admob_banner_id" },
		{ ValidAppIDs.AdMobInterstitialId, "admob_interstitial_id" },
		{ ValidAppIDs.AdMobMediationID, "admob_mediation_id" },
		{ ValidAppIDs.AmazonAppID, "amazon_app_id" },
		{ ValidAppIDs.AmazonAppKey, "amazon_app_key" },
		{ ValidAppIDs.AndroidKeyName, "android_key_name" },
		{ ValidAppIDs.AndroidKeyPassword, "android_key_password" },
		{ ValidAppIDs.AndroidKeystorePassword, "android_keystore_password" },
		{ ValidAppIDs.AndroidPublicKey, "android_public_key" },
		{ ValidAppIDs.AppleID, "apple_id" },
		{ ValidAppIDs.AppLovinSDKKey, "applovin_sdk_key" },
		{ ValidAppIDs.AppsFlyerDevelopmentKey, "apps_flyer_development_key" },
		{ ValidAppIDs.ChartboostID, "chartboost_id" },
		{ ValidAppIDs.ChartboostSignature, "chartboost_signature" },
		{ ValidAppIDs.CrittercismID, "crittercism_id" },
		{ ValidAppIDs.CrossPromoAttributionToken, "crosspromo_attribution_token" },
		{ ValidAppIDs.FacebookAudienceNetworkInterstitialID, "facebook_audience_network_interstitial_id" },
		{ ValidAppIDs.FacebookCallbackUrl, "facebook_callback_url" },
		{ ValidAppIDs.FacebookID, "facebook_id" },
		{ ValidAppIDs.FacebookSecretKey, "facebook_secret_key" },
		{ ValidAppIDs.FacebookURLSuffix, "facebook_url_suffix" },
		{ ValidAppIDs.FlurryID, "flurry_id" },
		{ ValidAppIDs.FlurryVideoMediationPlacement, "flurry_video_mediation_placement" },
		{ ValidAppIDs.FlurryVideoPlacementIDs, "flurry_video_placement_ids" },
		{ ValidAppIDs.FyberAppID, "fyber_app_id" },
		{ ValidAppIDs.FyberSecurityKey, "fyber_security_key" },
		{ ValidAppIDs.GameCenterAchievements, "game_center_achievements" },
		{ ValidAppIDs.GameCenterLeaderboards, "game_center_leaderboards" },
		{ ValidAppIDs.GCMSenderID, "gcm_sender_id" },
		{ ValidAppIDs.GooglePlayGamesAchievements, "google_play_games_achievements" },
		{ ValidAppIDs.GooglePlayGamesID, "google_play_games_app_id" },
		{ ValidAppIDs.GooglePlayGamesWebClientID, "google_play_games_app_web_client_id" },
		{ ValidAppIDs.GooglePlayGamesLeaderboards, "google_play_games_leaderboards" },
		{ ValidAppIDs.HyprMXDistributorID, "hyprmx_distributor_id" },
		{ ValidAppIDs.HyprMXPropertyID, "hyprmx_property_id" },
		{ ValidAppIDs.InMobiAccountID, "inmobi_account_id" },
		{ ValidAppIDs.InMobiBannerID, "inmobi_banner_id" },
		{ ValidAppIDs.InMobiIncentivizedID, "inmobi_incentivized_id" },
		{ ValidAppIDs.InMobiInterstitialID, "inmobi_interstitial_id" },
		{ ValidAppIDs.InternalCrossPromotionID, "internal_cross_promotion_id" },
		{ ValidAppIDs.InternalGameID, "internal_game_id" },
		{ ValidAppIDs.IronSourceAppKey, "ironsource_app_key" },
		{ ValidAppIDs.JumptapAdSpotAlias, "jumptap_ad_spot_alias" },
		{ ValidAppIDs.JumptapAlias, "jumptap_alias" },
		{ ValidAppIDs.JumptapSiteAlias, "jumptap_site_alias" },
		{ ValidAppIDs.KontagentProductionKey, "kontagent_production_key" },
		{ ValidAppIDs.KontagentQAKey, "kontagent_qa_key" },
		{ ValidAppIDs.LeanPlumDevelopmentKey, "leanplum_development_key" },
		{ ValidAppIDs.LeanPlumID, "leanplum_id" },
		{ ValidAppIDs.LeanPlumProductionKey, "leanplum_production_key" },
		{ ValidAppIDs.MarketplaceSKU, "marketplace_sku" },
		{ ValidAppIDs.MarketplaceURL, "marketplace_url" },
		{ ValidAppIDs.MillennialMediaBannerID, "millennial_media_banner_id" },
		{ ValidAppIDs.MillennialMediaInterstitialID, "millennial_media_interstitial_id" },
		{ ValidAppIDs.MillennialMediaTrackingID, "millennial_media_tracking_id" },
		{ ValidAppIDs.MoPubBannerID, "mopub_banner_id" },
		{ ValidAppIDs.MoPubIncentivizedID, "mopub_incentivized_id" },
		{ ValidAppIDs.MoPubInterstitialID, "mopub_interstitial_id" },
		{ ValidAppIDs.PackageBundleID, "package_bundle_id" },
		{ ValidAppIDs.PlayhavenID, "playhaven_id" },
		{ ValidAppIDs.PlayhavenInterstitial, "playhaven_interstitial" },
		{ ValidAppIDs.PlayhavenSecret, "playhaven_secret" },
		{ ValidAppIDs.PushWooshAppID, "pushwoosh_app_id" },
		{ ValidAppIDs.PushWooshProjectID, "pushwoosh_project_id" },
		{ ValidAppIDs.SoomlaAppKey, "soomla_app_key" },
		{ ValidAppIDs.TapjoyID, "tapjoy_id" },
		{ ValidAppIDs.TapjoyPayPerActionIDs, "tapjoy_pay_per_action_ids" },
		{ ValidAppIDs.TapjoySdkKey, "tapjoy_sdk_key" },
		{ ValidAppIDs.TapjoySecretKey, "tapjoy_secret_key" },
		{ ValidAppIDs.TwitterCallbackUrl, "twitter_callback_url" },
		{ ValidAppIDs.TwitterConsumerKey, "twitter_consumer_key" },
		{ ValidAppIDs.UnityCloudProjectID, "unity_cloud_project_id" },
		{ ValidAppIDs.TwitterConsumerSecret, "twitter_consumer_secret" },
		{ ValidAppIDs.VungleAppID, "vungle_app_id" },
		{ ValidAppIDs.W3iID, "w3i_id" },
		{ ValidAppIDs.W3iLegacyID, "w3i_legacy_id" }
	};
		
	public static readonly List< string > DEPRECATED_APP_ID_NAMES = new List<string>() 
	{
		{ "mopub_id" },
		{ "inmobi_id"}
	};
	
	/// <summary>
	/// The serialized platform records. get_platform_collection searches them, and load_asset sorts
	/// each record's entries.
	/// </summary>
	[SerializeField]
	private List< GDataKeyValuePair > m_platforms_to_app_ids = new List< GDataKeyValuePair >();
	
	[SerializeField]
	private string m_spreadsheet_name = string.Empty;
	
	/// <summary>
	/// Hidden in the Inspector but still serialized. PlatformName exposes it, and every overload
	/// without a platform argument uses it as the default platform.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private string m_platform_name = string.Empty;
	
	public AppIDs()
	{
	}
	
	// ==============================
	//public
	// ==============================
	
    static public AppIDs Instance
	{
		get
		{
			// The asset loads on first access only. When it is missing, load_asset returns null,
			// nothing is cached, and the next access tries to load it again.
			if( s_instance == null)
			{
				s_instance = load_asset( ASSET_FILE_NAME );
			}
			
			return s_instance;
		}
	}
	
	public string SpreadsheetName
	{
		get{ return m_spreadsheet_name; }
	}
	
	public string PlatformName
	{
		get{ return m_platform_name; }
	}

	// =============================================================================
	// static methods
	// =============================================================================
	
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	static public void set_instance( AppIDs instance )
	{
		// Replaces the cached instance, so later reads of Instance return it without loading.
		// Because of the Conditional attributes, calls to this method are removed from builds that
		// define neither DEBUG nor UNITY_EDITOR.
		s_instance = instance;
	}
	
	static public string get_app_id_name_by_enum( ValidAppIDs app_id )
	{
        // Unlike find_id_by_enum, this checks the key first and returns an empty string for an
        // unmapped value instead of throwing.
        if( APP_ID_ENUMS_TO_NAMES.ContainsKey( app_id ) )
        {
            return APP_ID_ENUMS_TO_NAMES[ app_id ];
        }
        else
        {
			return string.Empty;
		}
    }

    // =============================================================================
	// public methods
	// =============================================================================

	public AppID get_app_id_by_name( string app_id_name )
	{
		// Instance overloads that take no platform use the serialized PlatformName.
		return get_app_id_by_name( app_id_name, PlatformName );
	}
	
	public AppID get_app_id_by_enum( ValidAppIDs id )
	{
		return get_app_id_by_enum( id, PlatformName );
	}
	
	public AppID get_app_id_by_name( string app_id_name, string platform )
	{
		// A null collection means no record has this platform name, compared ordinally and
		// ignoring case; that case is reported the same way as a missing id.
		var platform_collection = get_platform_collection( platform );
		
		if( platform_collection == null )
		{
			return null;
		}
		
		return platform_collection.find_id_by_name( app_id_name );
	}
	
	public AppID get_app_id_by_enum( ValidAppIDs id, string platform )
	{
		var platform_collection = get_platform_collection( platform );
		
		if( platform_collection == null )
		{
			return null;
		}
		
		return platform_collection.find_id_by_enum( id );
	}
	
	public List< ValidAppIDs > get_app_id_enums_for_current_platform()
	{
		var platform_collection = get_platform_collection( PlatformName );
		
		// Returning null rather than an empty list separates a missing platform from a platform
		// that has no mapped entries.
		if( platform_collection == null )
		{
			return null;
		}

		var retval = new List< ValidAppIDs >();
		
		// Walks every declared ValidAppIDs value, skips InvalidAppID, and keeps those that have an
		// entry on the default platform. If the collection holds entries for two mapped names, the
		// result holds those two enum values. Each value visited here must appear in
		// APP_ID_ENUMS_TO_NAMES, since find_id_by_enum indexes the map directly.
		var all_app_id_enums = ( ValidAppIDs[] )System.Enum.GetValues( typeof( ValidAppIDs ) );
		foreach( var app_id_enum in all_app_id_enums )
		{
			if ( app_id_enum == ValidAppIDs.InvalidAppID )
			{
				continue;
			}

			var app_id = platform_collection.find_id_by_enum( app_id_enum );
			if( app_id != null )
			{
				retval.Add( app_id_enum );
			}
		}

		return retval;
	}
	
	public Dictionary<string, object> get_all_available_ids()
	{
		var platform_collection = get_platform_collection( PlatformName );
		
		if( platform_collection == null )
		{
			// Null here means the default platform has no record, which is distinct from a record
			// with no entries, which yields an empty dictionary.
			return null;
		}
		
		return platform_collection.get_all_available_ids();
	}

	// ----------------------------------------
    // string id
    // ----------------------------------------
    static public string get_string_id( ValidAppIDs id )
    {
		// The static helpers read AppIDs.Instance, so they need the asset to be loadable or an
		// instance given through set_instance. The one-argument forms use that instance's
		// PlatformName.
		return get_string_id ( id, AppIDs.Instance.PlatformName );
	}
	
	static public string get_string_id( string id_name )
    {
		return get_string_id ( id_name, AppIDs.Instance.PlatformName );
	}
	
    static public string get_string_id( ValidAppIDs id, string platform )
    {
		var data = AppIDs.Instance.get_app_id_by_enum( id, platform );
		if( data == null )
		{
			return null;
		}
		
        // StringID is null when the entry exists but holds a list, so a null result means either
        // that no entry was found or that the entry is of the list type.
        return data.StringID;
	}
	
	
	static public string get_string_id( string id_name, string platform )
    {
		var data = AppIDs.Instance.get_app_id_by_name( id_name, platform );
		if( data == null )
		{
			return null;
		}
		
        return data.StringID;
	}

	// ----------------------------------------
    // has_string_id
    // ----------------------------------------
	static public bool has_string_id( ValidAppIDs id )
	{
		return has_string_id( id, AppIDs.Instance.PlatformName );
	}
	
	static public bool has_string_id( string id_name )
	{
		return has_string_id( id_name, AppIDs.Instance.PlatformName );
	}
	
	static public bool has_string_id( ValidAppIDs id, string platform )
	{
		// True means only that an entry with this name exists on the platform; it says nothing
		// about the entry's type or whether its value is empty.
		var data = AppIDs.Instance.get_app_id_by_enum( id, platform );
        return ( data != null );
    }
	
	static public bool has_string_id( string id_name, string platform )
	{
		var data = AppIDs.Instance.get_app_id_by_name( id_name, platform );
        return ( data != null );
    }
    
    // ----------------------------------------
    // make string lists
    // ----------------------------------------
    static public List<string> get_string_id_list( ValidAppIDs id )
    {
		return get_string_id_list( id, AppIDs.Instance.PlatformName );
	}
	
	static public List<string> get_string_id_list( string id_name )
    {
		return get_string_id_list( id_name, AppIDs.Instance.PlatformName );
	}
	
	static public List<string> get_string_id_list( ValidAppIDs id, string platform )
    {
		var data = AppIDs.Instance.get_app_id_by_enum( id, platform );
        if( data == null)
        {
			// A missing platform or entry gives a new empty list. A found entry of the string type
			// gives null through StringListID, so callers can see either.
			return new List<string>();
		}
		
		// The stored list itself is returned rather than a copy, so a caller's changes alter the
		// loaded asset's data in memory.
		return data.StringListID;
	}
	
	static public List<string> get_string_id_list( string id_name, string platform )
    {
		var data = AppIDs.Instance.get_app_id_by_name( id_name, platform );
        if( data == null)
        {
			return new List<string>();
		}
		
		return data.StringListID;
	}
		
	// ==============================
	// private methods
	// ==============================

	PlatformAppIDCollection get_platform_collection( string platform_name )
	{
		// Find returns the first record whose name matches ignoring case. A null platform_name
		// finds no match, because Equals is called on each record's name with the argument, and
		// that returns false for null.
		var platform_record = m_platforms_to_app_ids.Find( x => x.m_platform_name.Equals( platform_name, System.StringComparison.OrdinalIgnoreCase ) );
		if( platform_record != null )
		{
			return platform_record.m_app_ids;
		}
		
		return null;
	}
	
	// =============================================================================
	// static methods
	// =============================================================================
	
	static public AppIDs load_asset( string asset_file_name )
	{
		// The as cast yields null both when no resource has this name and when the resource is not
		// an AppIDs asset.
		var asset = Resources.Load( asset_file_name ) as AppIDs;
		if( asset == null )
		{
			return null;
		}
		
		//sort all the app_id collections by name
		foreach( var key_value_pair in asset.m_platforms_to_app_ids )
		{
			// Sorting once per load fixes the entry order that later scans, such as
			// get_all_available_ids, see for the life of this instance.
			key_value_pair.m_app_ids.sort_collection_by_name();
		}
		
		return asset;
	}
	
	// ============================================================
	// GAME DATA STUFF
	// ============================================================
	
public static string AarkiClientSecurityID
{
	// The properties below each look up one ValidAppIDs value on the default platform. The string
	// ones give null when the platform or entry is absent or the entry holds a list.
	get { return get_string_id( ValidAppIDs.AarkiClientSecurityID ); }
}
public static string AarkiPlacementID
{
	get { return get_string_id( ValidAppIDs.AarkiPlacementID ); }
}
public static string AarkiPostbackSecurityID
{
	get { return get_string_id( ValidAppIDs.AarkiPostbackSecurityID ); }
}
public static string AdColonyAppID
{
	get { return get_string_id( ValidAppIDs.AdColonyAppID ); }
}
public static List< string > AdColonyV4VZoneID
{
	// List-valued ids go through get_string_id_list: an empty list when the entry is absent, the
	// stored list when it is present.
	get { return get_string_id_list( ValidAppIDs.AdColonyV4VZoneID ); }
}
public static string AdMobBannerID
{
	get { return get_string_id( ValidAppIDs.AdMobBannerID ); }
}
public static string AdMobInterstitialId
{
	get { return get_string_id( ValidAppIDs.AdMobInterstitialId ); }
}
public static string AdMobMediationID
{
	get { return get_string_id( ValidAppIDs.AdMobMediationID ); }
}
public static string AmazonAppID
{
	get { return get_string_id( ValidAppIDs.AmazonAppID ); }
}
public static string AndroidKeyName
{
	get { return get_string_id( ValidAppIDs.AndroidKeyName ); }
}
public static string AndroidKeyPassword
{
	get { return get_string_id( ValidAppIDs.AndroidKeyPassword ); }
}
public static string AndroidKeystorePassword
{
	get { return get_string_id( ValidAppIDs.AndroidKeystorePassword ); }
}
public static string AndroidPublicKey
{
	get { return get_string_id( ValidAppIDs.AndroidPublicKey ); }
}
public static string AppleID
{
	get { return get_string_id( ValidAppIDs.AppleID ); }
}
public static string AppLovinSDKKey
{
	get { return get_string_id( ValidAppIDs.AppLovinSDKKey ); }
}
public static string AppsFlyerDevelopmentKey
{
	get { return get_string_id( ValidAppIDs.AppsFlyerDevelopmentKey ); }
}
public static string ChartboostID
{
	get { return get_string_id( ValidAppIDs.ChartboostID ); }
}
public static string ChartboostSignature
{
	get { return get_string_id( ValidAppIDs.ChartboostSignature ); }
}
public static string CrittercismID
{
	get { return get_string_id( ValidAppIDs.CrittercismID ); }
}
public static string CrossPromoAttributionToken
{
	get { return get_string_id( ValidAppIDs.CrossPromoAttributionToken ); }
}
public static string FacebookCallbackUrl
{
	get { return get_string_id( ValidAppIDs.FacebookCallbackUrl ); }
}
public static string FacebookID
{
	get { return get_string_id( ValidAppIDs.FacebookID ); }
}
public static string FacebookAudienceNetworkInterstitialID
{
	get { return get_string_id( ValidAppIDs.FacebookAudienceNetworkInterstitialID ); }
}
public static string FacebookSecretKey
{
	get { return get_string_id( ValidAppIDs.FacebookSecretKey ); }
}
public static string FacebookURLSuffix
{
	get { return get_string_id( ValidAppIDs.FacebookURLSuffix ); }
}
public static string FlurryID
{
	get { return get_string_id( ValidAppIDs.FlurryID ); }
}
public static List< string > FlurryVideoPlacementIDs
{
	get { return get_string_id_list( ValidAppIDs.FlurryVideoPlacementIDs ); }
}
public static string FlurryVideoMediationPlacement
{
	get { return get_string_id( ValidAppIDs.FlurryVideoMediationPlacement ); }
}
public static string FyberAppID
{
	get { return get_string_id( ValidAppIDs.FyberAppID ); }
}
public static string FyberSecurityKey
{
	get { return get_string_id( ValidAppIDs.FyberSecurityKey ); }
}
public static List< string > GameCenterAchievements
{
	get { return get_string_id_list( ValidAppIDs.GameCenterAchievements ); }
}
public static List< string > GameCenterLeaderboards
{
	get { return get_string_id_list( ValidAppIDs.GameCenterLeaderboards ); }
}
public static string GCMSenderID
{
	get { return get_string_id( ValidAppIDs.GCMSenderID ); }
}
public static string GooglePlayGamesID
{
	get { return get_string_id( ValidAppIDs.GooglePlayGamesID ); }
}
public static string GooglePlayGamesWebClientID
{
	// The existence check first turns a missing entry into an empty string instead of null, at the
	// cost of doing the platform and name lookup twice. A found entry of the list type still
	// yields null.
	get { return has_string_id( ValidAppIDs.GooglePlayGamesWebClientID ) ? get_string_id( ValidAppIDs.GooglePlayGamesWebClientID ) : string.Empty; }
}
public static List< string > GooglePlayGamesAchievements
{
	get { return get_string_id_list( ValidAppIDs.GooglePlayGamesAchievements ); }
}
public static List< string > GooglePlayGamesLeaderboards
{
	get { return get_string_id_list( ValidAppIDs.GooglePlayGamesLeaderboards ); }
}
public static string HyprMXDistributorID
{
	get { return get_string_id( ValidAppIDs.HyprMXDistributorID ); }
}
public static string HyprMXPropertyID
{
	get { return get_string_id( ValidAppIDs.HyprMXPropertyID ); }
}
public static string InMobiAccountID
{
	get { return get_string_id( ValidAppIDs.InMobiAccountID ); }
}
public static string InMobiBannerID
{
	get { return get_string_id( ValidAppIDs.InMobiBannerID ); }
}
public static string InMobiInterstitialID
{
	get { return get_string_id( ValidAppIDs.InMobiInterstitialID ); }
}
public static string InMobiIncentivizedID
{
	get { return get_string_id( ValidAppIDs.InMobiIncentivizedID ); }
}
public static string InternalCrossPromotionID
{
	get { return get_string_id( ValidAppIDs.InternalCrossPromotionID ); }
}
public static string InternalGameID
{
	get { return get_string_id( ValidAppIDs.InternalGameID ); }
}
public static string IronSourceAppKey
{
	get { return get_string_id( ValidAppIDs.IronSourceAppKey ); }
}
public static string JumptapAdSpotAlias
{
	get { return get_string_id( ValidAppIDs.JumptapAdSpotAlias ); }
}
public static string JumptapAlias
{
	get { return get_string_id( ValidAppIDs.JumptapAlias ); }
}
public static string JumptapSiteAlias
{
	get { return get_string_id( ValidAppIDs.JumptapSiteAlias ); }
}
public static string KontagentProductionKey
{
	get { return get_string_id( ValidAppIDs.KontagentProductionKey ); }
}
public static string KontagentQAKey
{
	get { return get_string_id( ValidAppIDs.KontagentQAKey ); }
}
public static string LeanPlumID
{
	get { return get_string_id( ValidAppIDs.LeanPlumID ); }
}
public static string LeanPlumDevelopmentKey
{
	get { return get_string_id( ValidAppIDs.LeanPlumDevelopmentKey ); }
}
public static string LeanPlumProductionKey
{
	get { return get_string_id( ValidAppIDs.LeanPlumProductionKey ); }
}
public List< string > MarketplaceSKU
{
	get { return get_string_id_list( ValidAppIDs.MarketplaceSKU ); }
}
public static string MarketplaceURL
{
	get { return get_string_id( ValidAppIDs.MarketplaceURL ); }
}
public static string MillennialMediaBannerID
{
	get { return get_string_id( ValidAppIDs.MillennialMediaBannerID ); }
}
public static string MillennialMediaInterstitialID
{
	get { return get_string_id( ValidAppIDs.MillennialMediaInterstitialID ); }
}
public static string MillennialMediaTrackingID
{
	get { return get_string_id( ValidAppIDs.MillennialMediaTrackingID ); }
}
public static string MoPubBannerID
{
	get { return get_string_id( ValidAppIDs.MoPubBannerID ); }
}
public static string MoPubInterstitialID
{
	get { return get_string_id( ValidAppIDs.MoPubInterstitialID ); }
}
public static string MoPubIncentivizedID
{
	get { return get_string_id( ValidAppIDs.MoPubIncentivizedID ); }
}
public static string PackageBundleID
{
	get { return get_string_id( ValidAppIDs.PackageBundleID ); }
}
public static string PlayhavenID
{
	get { return get_string_id( ValidAppIDs.PlayhavenID ); }
}
public static string PlayhavenInterstitial
{
	get { return get_string_id( ValidAppIDs.PlayhavenInterstitial ); }
}
public static string PlayhavenSecret
{
	get { return get_string_id( ValidAppIDs.PlayhavenSecret ); }
}
public static string PushWooshAppID
{
	get { return get_string_id( ValidAppIDs.PushWooshAppID ); }
}
public static string PushWooshProjectID
{
	get { return get_string_id( ValidAppIDs.PushWooshProjectID ); }
}
public static string SoomlaAppKey
{
	get { return get_string_id( ValidAppIDs.SoomlaAppKey ); }
}
public static string TapjoyID
{
	get { return get_string_id( ValidAppIDs.TapjoyID ); }
}
public static List< string > TapjoyPayPerActionIDs
{
	// Returns the stored list itself when the entry exists, so changes made through it stay in the
	// loaded asset.
	get { return get_string_id_list( ValidAppIDs.TapjoyPayPerActionIDs ); }
}
public static string TapjoySecretKey
{
	get { return get_string_id( ValidAppIDs.TapjoySecretKey ); }
}
public static string TapjoySdkKey
{
	get { return get_string_id( ValidAppIDs.TapjoySdkKey ); }
}
public static string TwitterCallbackUrl
{
	get { return get_string_id( ValidAppIDs.TwitterCallbackUrl ); }
}
public static string TwitterConsumerKey
{
	get { return get_string_id( ValidAppIDs.TwitterConsumerKey ); }
}
public static string TwitterConsumerSecret
{
	get { return get_string_id( ValidAppIDs.TwitterConsumerSecret ); }
}
public static string UnityCloudProjectID
{
	get { return get_string_id( ValidAppIDs.UnityCloudProjectID ); }
}
public static string W3iID
{
	get { return get_string_id( ValidAppIDs.W3iID ); }
}
public static string W3iLegacyID
{
	get { return get_string_id( ValidAppIDs.W3iLegacyID ); }
}
public static string VungleAppID
{
	// Like the other string properties, this gives null when the default platform lacks this entry
	// or the entry holds a list.
	get { return get_string_id( ValidAppIDs.VungleAppID ); }
}
}

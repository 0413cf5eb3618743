/*
 * Routes banner, interstitial and rewarded ad requests through a set of ad SDK wrappers, using
 * named JSON profiles loaded from the "AdProfiles" resource folder. Awake stores the profile
 * texts, initializes each configured wrapper under its identity string, and subscribes to session
 * and network events. A loaded profile maps a placement alias and service type to a mediation,
 * which is an ordered provider list. Load and enable calls start with the first provider, and the
 * failure listeners move to the next one until the list runs out. The public listener methods take
 * "provider_placement" strings or JSON payloads, update the shared active-provider and visibility
 * state, raise static events and send metrics. A quit flow shows an interstitial before calling
 * Application.Quit, guarded by a timeout coroutine and an Android-only cancel window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///////////////////////////////////////
#region AdSystemCoreBase

public partial class AdSystemCore : MonoBehaviour
{
	#region Event System

	#region JSON Keys

	/// <summary>
	/// Dictionary keys for the JSON request and reward payloads. The request_* methods read the
	/// provider name key with the indexer, so every request payload must contain it.
	/// </summary>
	public const string JSON_PROVIDER_NAME_KEY = "GC_PROVIDER_NAME";
	public const string JSON_PLACEMENT_ALIAS_KEY = "GC_PLACEMENT_ALIAS";
	public const string JSON_PLACEMENT_ID_KEY = "GC_PLACEMENT_ID";
	public const string JSON_PROVIDER_ID_KEY = "GC_PROVIDER_ID";
	public const string JSON_IS_OFFERWALL_KEY = "IS_OFFERWALL";

	public const string JSON_REWARD_AMOUNT_KEY = "REWARD_AMOUNT";
	public const string JSON_REWARD_FAILED_MESSAGE_KEY = "REWARD_FAILED_MESSAGE";

	public const string JSON_ACTION_TYPE = "ACTION_TYPE";

	public const string JSON_ADDITIONAL_DATA_KEY = "ADDITIONAL_DATA";

	#endregion JSON Keys

	#region Metric keys

	/// <summary>
	/// Reserved metric keys. The track methods write provider and placement before merging caller
	/// data, and an existing key is never overwritten, so caller data cannot replace them.
	/// </summary>
	private const string METRIC_PROVIDER_KEY = "Provider";
	private const string METRIC_PLACEMENT_KEY = "Placement";
	private const string METRIC_ADDITIONAL_DATA_KEY = "AdditionalData";
	private const string METRIC_REWARD_DATA_KEY = "RewardData";
	private const string METRIC_ERROR_KEY = "Error"; // This is meant for error keys at the event scope, not global error metrics

	/// <summary>
	/// Action names passed as the event action type for the FailedToLoad, Pressed, Displayed and
	/// Dismissed metrics.
	/// </summary>
	private const string METRIC_ACTION_FAILED_TO_LOAD = "FailedToLoad";
	private const string METRIC_ACTION_PRESSED = "Pressed";
	private const string METRIC_ACTION_DISPLAYED = "Displayed";
	private const string METRIC_ACTION_DISMISSED = "Dismissed";

	/// <summary>
	/// add_generic_metric_parameter_keys refuses these keys, so caller additional data can never
	/// shadow the fields that the track methods fill themselves.
	/// </summary>
	private static readonly List<string> BASE_METRIC_PARAMETER_KEYS = new List<string>()
	{
		METRIC_PROVIDER_KEY,
		METRIC_PLACEMENT_KEY,
		METRIC_ADDITIONAL_DATA_KEY,
		METRIC_REWARD_DATA_KEY,
		METRIC_ERROR_KEY
	};

	/// <summary>
	/// Whitelist of caller-supplied keys that parse_metric_data copies into per-ad metric data. It
	/// is static, so keys added by any instance apply to every instance.
	/// </summary>
	private static readonly List<string> m_generic_metric_parameters = new List<string>
	{
		"Type",
		"Source"
	};

	#endregion Metric keys

	#region Incentivized events

	/// <summary>
	/// Handlers receive the listener's local RewardInfo by reference. In
	/// incentivized_reward_failed_to_grant_listener the same variable is passed on to the failure
	/// metrics afterwards, so any change a handler makes shows up in those metrics.
	/// </summary>
	public delegate void RewardFailedAction(ref RewardInfo info);
	public delegate void RewardGrantedAction( ref RewardInfo info );

	#endregion

	#endregion

	/// <summary>
	/// Keyed by each wrapper's get_identity(). A provider's m_provider string must match one of
	/// these keys for get_sdk_as to find its SDK.
	/// </summary>
	private Dictionary<string, AdWrapperBase> m_ad_sdk_wrappers = new Dictionary<string, AdWrapperBase>();

	/// <summary>
	/// Maps a profile name (the TextAsset name) to its raw JSON text. request_profile looks
	/// profiles up here.
	/// </summary>
	private Dictionary<string, string> m_profiles = new Dictionary<string, string>();
	/// <summary>
	/// load_profile compares new JSON against this text and skips reparsing and teardown when the
	/// text is identical.
	/// </summary>
	private string m_curr_profile_json = String.Empty;
	private AdSystemProfile m_curr_profile;

	/// <summary>
	/// Read only by init_sdks, which runs from Awake. Setting it later through enable_test_mode
	/// does not reach wrappers that are already initialized.
	/// </summary>
	private bool m_test_mode = false;

	/// <summary>
	/// Profiles and wrappers must exist before the init_* hooks subscribe, because the hook
	/// handlers read both the profile and the wrapper dictionary.
	/// </summary>
	private void Awake()
	{
		add_profiles();
		init_sdks();
		init_banners();
		init_interstitials();
		init_incentivized();

		SessionManager.OnApplicationQuitEvent += on_application_quit_event_listener;
	}

	/// <summary>
	/// An identical JSON string is a no-op. Any other string first tears down the current profile,
	/// which disables the banner, then parses the text into m_curr_profile.
	/// </summary>
	public void load_profile(string json_profile_in)
	{
		if (json_profile_in == m_curr_profile_json)
		{
			return;
		}

		// Only banner state is torn down here. Interstitial and incentivized provider fields keep
		// pointing at the previous profile's objects.
		uninit_profile();

		m_curr_profile_json = json_profile_in;
		m_curr_profile = AdSystemProfileParserJSON.parse(json_profile_in);
	}

	/// <summary>
	/// Null or empty input is ignored. Duplicates and reserved base keys are skipped. For example,
	/// with the whitelist ["Type","Source"], the input ["Type","Level","Provider"] adds only
	/// "Level".
	/// </summary>
	public void add_generic_metric_parameter_keys(string[] parameter_keys)
	{
		if (parameter_keys.is_null_or_empty())
		{
			return;
		}

		for (int i = 0; i < parameter_keys.Length; ++i)
		{
			string key = parameter_keys[i];
			if (m_generic_metric_parameters.Contains(key) || BASE_METRIC_PARAMETER_KEYS.Contains(key))
			{
				continue;
			}

			m_generic_metric_parameters.Add(key);
		}
	}

	/// <summary>
	/// Each wrapper is initialized with this GameObject's name. A later wrapper with the same
	/// identity replaces an earlier one in the dictionary.
	/// </summary>
	private void init_sdks()
	{
		foreach (var sdk in AdSystemConfig.AdSDKs)
		{
			sdk.initialize(gameObject.name);
			if (m_test_mode)
			{
				sdk.enable_test_mode();
			}

			m_ad_sdk_wrappers[sdk.get_identity()] = sdk;
		}
	}

	private void uninit_profile()
	{
		disable_banner();

		m_curr_profile = null;
	}

	/// <summary>
	/// Loads every TextAsset under Resources/AdProfiles. remove_profile runs before Add because
	/// Dictionary.Add throws on a duplicate key, so when two assets share a name the last one
	/// loaded wins.
	/// </summary>
	private void add_profiles()
	{
		UnityEngine.Object[] profiles = Resources.LoadAll("AdProfiles", typeof(TextAsset));
		foreach (TextAsset profile in profiles)
		{
			if (profile == null)
			{
				continue;
			}

			remove_profile(profile.name);
			m_profiles.Add(profile.name, profile.text);
		}
	}

	private void remove_profile(string profile_name)
	{
		m_profiles.Remove(profile_name);
	}

	/// <summary>
	/// Returns false for an unknown name. A known name is handed to load_profile, which does
	/// nothing if that exact JSON is already current.
	/// </summary>
	public bool request_profile(string profile_name)
	{
		string json_str;
		if (!m_profiles.TryGetValue(profile_name, out json_str))
		{
			return false;
		}

		load_profile(json_str);
		return true;
	}

	public void enable_test_mode(bool status)
	{
		m_test_mode = status;
	}

	/// <summary>
	/// On application quit, the banner is disabled and the profile is dropped.
	/// </summary>
	private void on_application_quit_event_listener()
	{
		uninit_profile();
	}

	#region Helper Functions

	/// <summary>
	/// Always returns a two-element array split at the first underscore. For example,
	/// "ProvA_main_1" becomes ["ProvA","main_1"], "ProvA" becomes ["ProvA",""], and null or empty
	/// becomes ["",""].
	/// </summary>
	private string[] split_provider_and_placement(string provider_and_placement)
	{
		string[] ret = new string[] { string.Empty, string.Empty };
		if (string.IsNullOrEmpty(provider_and_placement))
		{
			return ret;
		}

		int split_index = provider_and_placement.IndexOf('_');
		if (split_index < 0)
		{
			// Case where there is NO placement, just provider
			ret[0] = provider_and_placement;
			return ret;
		}

		ret[0] = provider_and_placement.Substring(0, split_index);
		ret[1] = provider_and_placement.Substring(split_index + 1);
		return ret;
	}

	/// <summary>
	/// Returns null when the name is null, when no wrapper has that identity, or when the wrapper
	/// does not implement T. Callers treat all three cases as "no usable SDK".
	/// </summary>
	private T get_sdk_as<T>(string sdk_name) 
		where T : class
	{
		if (sdk_name == null)
		{
			return null;
		}

		AdWrapperBase sdk;
		m_ad_sdk_wrappers.TryGetValue(sdk_name, out sdk);
		return sdk as T;
	}

	/// <summary>
	/// Every call resets both outputs, so data from an earlier load never carries into later
	/// metrics. The dictionary keeps only whitelisted keys, while the JSON string holds all of
	/// new_data. Example: {Type:"a", Foo:"b"} yields the dictionary {Type:"a"} and JSON containing
	/// both keys.
	/// </summary>
	private void parse_metric_data(Dictionary<string, string> new_data, ref Dictionary<string, string> data_dict, ref string json)
	{
		json = string.Empty;
		if (data_dict == null)
		{
			data_dict = new Dictionary<string, string>();
		}
		else
		{
			data_dict.Clear();
		}

		if (new_data != null && new_data.Count > 0)
		{
			// We only want to parse generic types so we can use this with other metrics without collisions
			// Technically we want an intersection of the set of "generic" metrics and what was passed in (this is that intersection)
			foreach (string key in new_data.Keys.ToList().Where(x => m_generic_metric_parameters.Contains(x)).ToArray())
			{
				data_dict[key] = new_data[key];
			}

			json = new_data.to_json();
		}
	}

	#endregion Helper Functions
}

#endregion

////////////////////////////////////
#region BannerAds

public partial class AdSystemCore : MonoBehaviour
{
	/// <summary>
	/// m_banner_shown is the caller's request. m_banner_shown_internal is cleared while a
	/// fullscreen ad is active. The banner is visible only when both flags are true, and the
	/// internal flag starts true.
	/// </summary>
	private bool m_banner_shown = false;
	private bool m_banner_shown_internal = true;

	/// <summary>
	/// The active banner chain, set by enable_banner and try_next_banner and cleared together by
	/// disable_banner. m_curr_position survives disable so reset_banner_priority_cycle can reuse
	/// it.
	/// </summary>
	private AdProvider m_banner_provider;
	private AdMediation m_banner_mediation;
	private IBanner m_banner_interface;
	private AdSystemBannerPosition m_curr_position;

	public static event Action on_banner_loaded_event;
	public static event Action on_banner_clicked_event;

	/// <summary>
	/// Banner metric extras, replaced by each enable_banner call that finds a provider, and merged
	/// into every banner metric event.
	/// </summary>
	private string m_additional_event_json_data_banner = null;
    private Dictionary<string, string> m_additional_event_data_banner = null;

	/// <summary>
	/// The provider name is read before the active-provider check, so it must be present even when
	/// no banner is active. The placement id is always overwritten with the active provider's id.
	/// The call goes to the wrapper named in the JSON, which may differ from the active provider.
	/// </summary>
	public void request_banner(string json)
	{
		Dictionary<string, object> request_data = json.dictionary_from_json();
		string provider_name = request_data[JSON_PROVIDER_NAME_KEY] as string;
		if (m_banner_provider == null)
		{
			return;
		}

		request_data[JSON_PLACEMENT_ID_KEY] = m_banner_provider.m_placement_id;

		AdWrapperBase ad_sdk;
		if (m_ad_sdk_wrappers.TryGetValue(provider_name, out ad_sdk))
		{
			ad_sdk.create_platform_banner(request_data);
		}
	}

	public Boolean BannerActive
	{
		get { return m_banner_shown; }
	}

	public Boolean BannerVisible
	{
		get { return m_banner_shown && m_banner_shown_internal; }
	}

	public AdSystemBannerPosition BannerPosition
	{
		get { return m_curr_position; }
	}

	/// <summary>
	/// Any connectivity change restarts the banner chain from its first provider.
	/// </summary>
	public void init_banners()
	{
		NetworkStateManager.OnConnectedEvent += on_connected_event_listener;
	}

	/// <summary>
	/// The connected flag is ignored, so both connect and disconnect trigger a reset.
	/// </summary>
	private void on_connected_event_listener(bool connected)
	{
		reset_banner_priority_cycle();
	}

	/// <summary>
	/// Does nothing without an active mediation. The alias and position are captured first because
	/// disable_banner nulls the mediation they come from.
	/// </summary>
	public void reset_banner_priority_cycle()
	{
		if (m_banner_mediation == null)
		{
			return;
		}

		string placement = m_banner_mediation.get_placement_alias();
		AdSystemBannerPosition pos = m_curr_position;

		// Reset
		bool previous_visibility = m_banner_shown;
		// disable_banner clears m_banner_provider. As a result, enable_banner sees a different
		// provider and enables it afresh instead of only calling next().
		disable_banner();

		// enable_banner already applies visibility from m_banner_shown. The show or hide below
		// reapplies the captured value, and it still updates the flag if enabling failed and no
		// interface is left.
		enable_banner(placement, pos);
		if (previous_visibility)
		{
			show_banner();
		}
		else
		{
			hide_banner();
		}
	}

	/// <summary>
	/// Returns false when there is no profile, no banner mediation for the alias, no first
	/// provider, or the provider's SDK is not an IBanner. m_banner_mediation and m_curr_position
	/// are assigned before some of these checks, so a failed call can still change them.
	/// </summary>
	public bool enable_banner(string placement_alias, AdSystemBannerPosition position, Dictionary<string, string> additional_data = null)
	{
		if(m_curr_profile == null)
		{
			return false;
		}

		m_banner_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Banner);
		if (m_banner_mediation == null)
		{
			return false;
		}

		AdProvider provider = m_banner_mediation.get_first_provider();

		m_curr_position = position;
		if (provider == null)
		{
			return false;
		}

		parse_metric_data(additional_data, ref m_additional_event_data_banner, ref m_additional_event_json_data_banner);

		IBanner banner_sdk = get_sdk_as<IBanner>(provider.m_provider);
		if (banner_sdk != null)
		{
			// A reference comparison. Re-enabling the same provider object on the same interface
			// only rotates the creative instead of re-enabling the SDK.
			if ((provider == m_banner_provider) && (banner_sdk == m_banner_interface))
			{
				// This is already active
				next_banner();
			}
			else
			{
				m_banner_provider = provider;
				m_banner_interface = banner_sdk;

				// A failed enable falls through the remaining providers. The result of that walk
				// becomes this method's return value.
				if (!m_banner_interface.enable(AdSystemConfig.BannerCycleRefreshFrequency, m_curr_position, m_banner_provider.m_params))
				{
					return try_next_banner();
				}
			}

			// Applies the caller's current visibility request to the newly enabled interface.
			if (m_banner_shown)
			{
				show_banner();
			}
			else
			{
				hide_banner();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Recursive: each failed enable calls this method again, and the walk stops when
	/// get_next_provider returns null. If the next provider's SDK is not an IBanner, it returns
	/// false without moving further, and m_banner_interface keeps its previous value.
	/// </summary>
	private bool try_next_banner()
	{
		// Attempt to get next provider on the list; null indicates there are no more left
		if (m_banner_mediation == null)
		{
			return false;
		}

		m_banner_provider = m_banner_mediation.get_next_provider();

		if (m_banner_provider == null)
		{
			return false;
		}

		IBanner banner_sdk = get_sdk_as<IBanner>(m_banner_provider.m_provider);
		if (banner_sdk != null)
		{
			m_banner_interface = banner_sdk;

			if (!m_banner_interface.enable(AdSystemConfig.BannerCycleRefreshFrequency, m_curr_position, m_banner_provider.m_params))
			{
				return try_next_banner();
			}

			if (m_banner_shown)
			{
				show_banner();
			}
			else
			{
				hide_banner();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Acts only when both a provider and an interface are set. m_banner_shown is left unchanged so
	/// that a later enable can restore the caller's visibility request.
	/// </summary>
	public void disable_banner()
	{
		if (m_banner_provider != null && m_banner_interface != null)
		{
			// Nullify the rest of the elements
			m_banner_interface.disable();
			m_banner_provider = null;
			m_banner_mediation = null;
			m_banner_interface = null;
		}
	}

	/// <summary>
	/// show_banner and hide_banner change only the caller flag. The actual SDK call happens in
	/// resolve_banner_visibility.
	/// </summary>
	public void show_banner()
	{
		m_banner_shown = true;

		resolve_banner_visibility();
	}

	public void hide_banner()
	{
		m_banner_shown = false;

		resolve_banner_visibility();
	}

	/// <summary>
	/// The internal pair is driven by fullscreen ads: show_or_cache_* hides the banner, and dismiss
	/// or final failure shows it again.
	/// </summary>
	public void show_banner_internal()
	{
		m_banner_shown_internal = true;

		resolve_banner_visibility();
	}

	public void hide_banner_internal()
	{
		m_banner_shown_internal = false;

		resolve_banner_visibility();
	}

	/// <summary>
	/// Without an interface this only leaves the flags set. They take effect on the next enable or
	/// load callback.
	/// </summary>
	public void resolve_banner_visibility()
	{
		if (m_banner_interface == null)
		{
			return;
		}

		if (m_banner_shown && m_banner_shown_internal)
		{
			m_banner_interface.show();
		}
		else
		{
			m_banner_interface.hide();
		}
	}

	public void next_banner()
	{
		if (m_banner_interface != null)
		{
			m_banner_interface.next();
		}
	}

	/// <summary>
	/// The provider argument is the raw "provider_placement" string, not split. Both arguments must
	/// be non-empty. Caller extras cannot overwrite the provider key, and the extras JSON is stored
	/// under the AdditionalData key.
	/// </summary>
	private void track_banner_metrics(string provider, string action_type, MetricsLevel level)
	{
		if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(action_type))
		{
			return;
		}

		Dictionary<string, string> metric_values = new Dictionary<string, string>();
		metric_values[METRIC_PROVIDER_KEY] = provider;

		if (m_additional_event_data_banner != null && m_additional_event_data_banner.Count > 0)
		{
			foreach (var kvp in m_additional_event_data_banner)
			{
				if (metric_values.ContainsKey(kvp.Key))
				{
					continue;
				}
				metric_values[kvp.Key] = kvp.Value;
			}
		}

		if (!String.IsNullOrEmpty(m_additional_event_json_data_banner))
        {
            metric_values[METRIC_ADDITIONAL_DATA_KEY] = m_additional_event_json_data_banner;
        }

		Metrics.track_event(new MetricEventData(action_type, "CyleBex", "Ads", "Banner", metric_values), level);
	}

	#region Banner Event Listeners

	/// <summary>
	/// Requires an active banner interface. The failed interface is disabled before moving to the
	/// next provider.
	/// </summary>
	public void banner_failed_to_load_listener(string provider_and_placement)
	{
		m_banner_interface.disable();
		try_next_banner();
	}

	public void banner_clicked_listener(string provider_and_placement)
	{
	}

	/// <summary>
	/// Reapplies visibility, so a banner that finishes loading while hidden, by caller or by a
	/// fullscreen ad, stays hidden.
	/// </summary>
	public void banner_loaded_listener(string provider_and_placement)
	{
		resolve_banner_visibility();
	}

	/// <summary>
	/// The track_* listeners only send metrics. Chain state is handled by the matching non-track
	/// listeners.
	/// </summary>
	public void track_banner_failed_to_load_listener(string provider_and_placement)
	{
		track_banner_metrics(provider_and_placement, METRIC_ACTION_FAILED_TO_LOAD, MetricsLevel.Normal);
	}

	public void track_banner_clicked_listener(string provider_and_placement)
	{
		track_banner_metrics(provider_and_placement, METRIC_ACTION_PRESSED, MetricsLevel.Vital);
	}

	public void track_banner_loaded_listener(string provider_and_placement)
	{
		if (m_banner_shown) // Only track this metric if our banner is actually showing
		{
			track_banner_metrics(provider_and_placement, METRIC_ACTION_DISPLAYED, MetricsLevel.Vital);
		}
	}

	#endregion
}

#endregion

/////////////////////////////////////////
#region IncentivizedAds

public partial class AdSystemCore : MonoBehaviour
{
	#region Event Triggers

	/// <summary>
	/// Each event receives the provider and placement parts split from the listener's
	/// "provider_placement" string.
	/// </summary>
	public static event Action<string, string> on_incentivized_failed_event;
	public static event Action<string, string> on_incentivized_loaded_event;
	public static event Action<string, string> on_incentivized_displayed_event;
	public static event Action<string, string> on_incentivized_dismissed_event;

	public static event RewardGrantedAction on_reward_granted_event;
	public static event RewardFailedAction on_reward_failed_to_grant_event;

	#endregion

	#region Incentivized Methods

	/// <summary>
	/// Returns before parsing when no incentivized provider is active. It fills the placement id
	/// from the active provider and adds the mediation alias only if the caller did not supply one.
	/// </summary>
	public void request_incentivized(string json)
	{
		if (m_incentivized_provider == null)
		{
			return;
		}

		Dictionary<string, object> request_data = json.dictionary_from_json();
		string provider_name = request_data[JSON_PROVIDER_NAME_KEY] as string;

		request_data[JSON_PLACEMENT_ID_KEY] = m_incentivized_provider.m_placement_id;
		if (!request_data.ContainsKey(JSON_PLACEMENT_ALIAS_KEY) && m_incentivized_mediation != null)
		{
			request_data[JSON_PLACEMENT_ALIAS_KEY] = m_incentivized_mediation.m_placement_alias;
		}

		AdWrapperBase ad_sdk;
		if (m_ad_sdk_wrappers.TryGetValue(provider_name, out ad_sdk))
		{
			ad_sdk.create_platform_incentivized(request_data);
		}
	}

	/// <summary>
	/// Pause and resume are forwarded to whichever incentivized provider is current.
	/// </summary>
	public void init_incentivized()
	{
		SessionManager.OnApplicationPauseEvent += on_application_pause_incentivized;
		SessionManager.OnApplicationResumeEvent += on_application_resume_incentivized;
	}

	/// <summary>
	/// Pause is forwarded only while both a mediation and a provider are set. The session flag is
	/// ignored.
	/// </summary>
	private void on_application_pause_incentivized(bool should_start_new_session)
	{
		if (m_incentivized_mediation == null || m_incentivized_provider == null)
		{
			return;
		}

		IIncentivized incentivized_sdk = get_sdk_as<IIncentivized>(m_incentivized_provider.m_provider);
		if (incentivized_sdk != null)
		{
			incentivized_sdk.on_pause();
		}
	}

	private void on_application_resume_incentivized(bool should_start_new_session)
	{
		if (m_incentivized_mediation == null || m_incentivized_provider == null)
		{
			return;
		}

		IIncentivized incentivized_sdk = get_sdk_as<IIncentivized>(m_incentivized_provider.m_provider);
		if (incentivized_sdk != null)
		{
			incentivized_sdk.on_unpause();
		}
	}

	/// <summary>
	/// Walks the alias's providers in order and returns true at the first one whose SDK reports the
	/// placement id as cached. It returns false when there is no profile, no mediation, or no
	/// cached provider.
	/// </summary>
	public bool has_cached_incentivized(string placement_alias)
	{
		if (m_curr_profile == null)
		{
			return false;
		}

		AdMediation mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Incentivized);
		if (mediation == null)
		{
			return false;
		}

		AdProvider provider = mediation.get_first_provider();
		if (provider == null)
		{
			return false;
		}

		while (provider != null)
		{
			IIncentivized incentivized_sdk = get_sdk_as<IIncentivized>(provider.m_provider);
			if (incentivized_sdk != null)
			{
				bool is_cached = incentivized_sdk.has_cached(provider.m_placement_id);
				if (is_cached)
				{
					return true;
				}
			}

			provider = mediation.get_next_provider();
		}

		return false;
	}

	#endregion Incentivized Methods

	#region Incentivized Implementation Data

	/// <summary>
	/// Set by load_incentivized and try_next_incentivized. Read by request_incentivized, the pause
	/// hooks, and the failure listener that matches callbacks against this provider.
	/// </summary>
	private AdProvider m_incentivized_provider;
	private AdMediation m_incentivized_mediation;

	/// <summary>
	/// True from an immediate show until dismissal or final load failure. is_incentivized_active
	/// reports it.
	/// </summary>
	private bool m_incentivized_is_active = false;

	#endregion

	#region Incentivized Wrapper

	private string m_additional_event_json_data_incentivized = null;
	private Dictionary<string, string> m_additional_event_data_incentivized = null;

	/// <summary>
	/// When the debug flag is set, the method schedules a failed event through
	/// GameHelper.wait_to_call and returns true without touching any state. Otherwise it returns
	/// false for a missing profile, mediation or first provider, or for a provider whose SDK is not
	/// an IIncentivized.
	/// </summary>
	public bool load_incentivized(string placement_alias, bool show_immediate, Dictionary<string, string> additional_data = null)
	{
		if (AdSystem.DebugFailIncentivized)
		{
			// Used for automation purposes
			if(on_incentivized_failed_event != null)
			{
				GameHelper.wait_to_call(this, () => on_incentivized_failed_event("AutoFail", placement_alias));
			}

			return true; // To bypass try_next_X()
		}

		if(m_curr_profile == null)
		{
			return false;
		}

		m_incentivized_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Incentivized);
		if (m_incentivized_mediation == null)
		{
			return false;
		}
		// The mode is stored on the mediation so the next attempt can recover it. For example,
		// load(alias, true) stores false here, and try_next_incentivized then passes true and
		// shows the next provider.
		m_incentivized_mediation.m_cache_placement = !show_immediate;

		m_incentivized_provider = m_incentivized_mediation.get_first_provider();
		if (m_incentivized_provider == null)
		{
			return false;
		}

		// Metric extras are replaced only once a provider exists, so earlier failures keep the
		// previous call's extras.
		parse_metric_data(additional_data, ref m_additional_event_data_incentivized, ref m_additional_event_json_data_incentivized);
		if (show_or_cache_incentivized(show_immediate))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Advances one provider per call and does not recurse. The next failure reaches this method
	/// again through incentivized_failed_to_load_listener. A provider without an IIncentivized SDK
	/// ends the chain.
	/// </summary>
	private bool try_next_incentivized()
	{
		if (m_incentivized_mediation == null)
		{
			return false;
		}

		m_incentivized_provider = m_incentivized_mediation.get_next_provider();
		if (m_incentivized_provider != null && show_or_cache_incentivized(!m_incentivized_mediation.m_cache_placement))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Requires m_incentivized_provider and m_incentivized_mediation to be set. The show path marks
	/// the ad active and hides the banner internally before asking the SDK to show.
	/// </summary>
	private bool show_or_cache_incentivized(bool show_immediate)
	{
		IIncentivized incentivized_interface = get_sdk_as<IIncentivized>(m_incentivized_provider.m_provider);
		if (incentivized_interface != null)
		{
			if (show_immediate)
			{
				m_incentivized_is_active = true;
				hide_banner_internal();
				incentivized_interface.show(m_incentivized_mediation.m_placement_alias, m_incentivized_provider.m_placement_id);
			}
			else
			{
				incentivized_interface.cache(m_incentivized_mediation.m_placement_alias, m_incentivized_provider.m_placement_id);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Splits "provider_placement" and passes is_offerwall as false, so the 5-argument overload
	/// derives it from the provider name.
	/// </summary>
	private void track_incentivized_metrics(string provider_and_placement, string action_type, MetricsLevel level)
	{
		if (string.IsNullOrEmpty(provider_and_placement))
		{
			return;
		}

		string[] split = split_provider_and_placement(provider_and_placement);
		track_incentivized_metrics(split[0], split[1], false, action_type, level);
	}

	/// <summary>
	/// An empty action type sends nothing. Provider and placement are written first so caller
	/// extras cannot replace them. The event type is Offerwall or Video, taken from is_offerwall or
	/// check_is_offerwall.
	/// </summary>
	private void track_incentivized_metrics(string provider, string placement_alias, bool is_offerwall, string action_type, MetricsLevel level)
	{
		if (string.IsNullOrEmpty(action_type))
		{
			return;
		}

		Dictionary<string, string> metric_values = new Dictionary<string, string>();
		metric_values[METRIC_PROVIDER_KEY] = provider;
		metric_values[METRIC_PLACEMENT_KEY] = placement_alias;

		if (m_additional_event_data_incentivized != null && m_additional_event_data_incentivized.Count > 0)
		{
			foreach (var kvp in m_additional_event_data_incentivized)
			{
				if (metric_values.ContainsKey(kvp.Key))
				{
					continue;
				}
				metric_values[kvp.Key] = kvp.Value;
			}
		}

		if (!String.IsNullOrEmpty(m_additional_event_json_data_incentivized))
		{
			metric_values[METRIC_ADDITIONAL_DATA_KEY] = m_additional_event_json_data_incentivized;
		}

		if (!is_offerwall)
		{
			is_offerwall = check_is_offerwall(provider);
		}

		Metrics.track_event(new MetricEventData(action_type, "CyleBex", "Monetization", is_offerwall ? "Offerwall" : "Video", metric_values), level);
	}

	/// <summary>
	/// Besides the metric event, sends an attribution event: the offerwall variant carries the
	/// reward amount, and the video variant has no amount.
	/// </summary>
	private void track_reward_granted_metrics(ref RewardInfo info)
	{
		Dictionary<string, string> dict = get_base_reward_metric_dict(ref info);
		Metrics.track_event(new MetricEventData("RewardGranted", 
			"CyleBex", "Monetization", info.m_is_offerwall ? "Offerwall" : "Video", dict, info.m_reward_amount), MetricsLevel.Vital);

		if (info.m_is_offerwall)
		{
			AppsFlyer.track_event("OfferCompleted", info.m_reward_amount);
		}
		else
		{
			AppsFlyer.track_event("VideoCompleted");
		}
	}

	private void track_reward_earned_metrics(ref RewardInfo info)
	{
		Dictionary<string, string> dict = get_base_reward_metric_dict(ref info);
		Metrics.track_event(new MetricEventData("RewardEarned", 
			"CyleBex", "Monetization", info.m_is_offerwall ? "Offerwall" : "Video", dict, info.m_reward_amount), MetricsLevel.Vital);
	}

	/// <summary>
	/// Adds the Error key to the base fields, with an empty string when there is no message.
	/// </summary>
	private void track_reward_failure_metrics(ref RewardInfo info)
	{
		Dictionary<string, string> dict = get_base_reward_metric_dict(ref info);
		dict[METRIC_ERROR_KEY] = info.m_error_message ?? string.Empty;

		Metrics.track_event(new MetricEventData("RewardFailed", 
			"CyleBex", "Monetization", info.m_is_offerwall ? "Offerwall" : "Video", dict), MetricsLevel.Vital);
	}

	/// <summary>
	/// Null reward fields become empty strings. RewardData holds the SDK's ADDITIONAL_DATA, which
	/// is separate from the caller's AdditionalData JSON that is added after the whitelisted
	/// extras.
	/// </summary>
	private Dictionary<string, string> get_base_reward_metric_dict(ref RewardInfo info)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict[METRIC_PROVIDER_KEY] = info.m_provider_name ?? string.Empty;
		dict[METRIC_PLACEMENT_KEY] = info.m_placement_alias ?? string.Empty;
		dict[METRIC_REWARD_DATA_KEY] = info.m_additional_data ?? string.Empty;

		if (m_additional_event_data_incentivized != null && m_additional_event_data_incentivized.Count > 0)
		{
			foreach (var kvp in m_additional_event_data_incentivized)
			{
				if (dict.ContainsKey(kvp.Key))
				{
					continue;
				}
				dict[kvp.Key] = kvp.Value;
			}
		}

		if (!String.IsNullOrEmpty(m_additional_event_json_data_incentivized))
		{
			dict[METRIC_ADDITIONAL_DATA_KEY] = m_additional_event_json_data_incentivized;
		}

		return dict;
	}

	/// <summary>
	/// Builds RewardInfo from SDK JSON. The placement id comes from the current provider, or
	/// "unknown" when none is set, never from the JSON. A non-empty error message is what
	/// downstream code treats as failure. JSON with neither the reward key nor the failure key
	/// gives amount 0 and no error.
	/// </summary>
	private RewardInfo parse_reward_info(string json_data)
	{
		string provider_name_check = string.Empty;
		string placement_alias_check = string.Empty;
		string placement_id_check = string.Empty;

		int reward_amount = 0;
		string error_msg = string.Empty;

		bool is_offerwall = false;

		Dictionary<string, object> data = json_data.dictionary_from_json();
		object value = null;

		data.TryGetValue(JSON_PROVIDER_NAME_KEY, out value);
		provider_name_check = value as string ?? string.Empty;

		data.TryGetValue(JSON_PLACEMENT_ALIAS_KEY, out value);
		placement_alias_check = value as string ?? string.Empty;

		bool has_offerwall = data.TryGetValue(JSON_IS_OFFERWALL_KEY, out value);
		// The offerwall value is unboxed with a direct cast, so a present key must hold a boxed
		// bool. Otherwise the provider name decides.
		is_offerwall = has_offerwall ? (bool) value : check_is_offerwall(provider_name_check);

		placement_id_check = m_incentivized_provider != null ? m_incentivized_provider.m_placement_id : "unknown";

		if (data.TryGetValue(JSON_REWARD_AMOUNT_KEY, out value))
		{
			// Check if reward amount was granted
			string reward_str = value as string;
			// Example: "50" gives 50 with no error. An empty or non-numeric string, or a
			// non-string value that makes the as-cast return null, gives amount 0 and the parse
			// error message.
			bool parse_success = !String.IsNullOrEmpty(reward_str) && int.TryParse(reward_str, out reward_amount);
			if (!parse_success)
			{
				error_msg = "Reward string failed to parse into an integer. String: " + reward_str;
			}
		}
		else if (data.TryGetValue(JSON_REWARD_FAILED_MESSAGE_KEY, out value))
		{
			// otherwise, see if there was a failure message
			error_msg = value as string;
			if (String.IsNullOrEmpty(error_msg))
			{
				error_msg = "Unknown reward error; failure message was not provided";
			}
		}

		string additional_data = string.Empty;
		if (data.TryGetValue(JSON_ADDITIONAL_DATA_KEY, out value))
		{
			additional_data = value as string;
			if (string.IsNullOrEmpty(additional_data))
			{
				additional_data = string.Empty;
			}
		}

		return new RewardInfo(provider_name_check, placement_alias_check, placement_id_check,
			is_offerwall, reward_amount, error_msg, additional_data);
	}

	#region Incentivized Event Listeners

	/// <summary>
	/// Ignored when nothing is active. A string matches on the exact "provider_placementid" or on a
	/// prefix equal to the provider name. With provider "ProvA" and id "123", both "ProvA_123" and
	/// "ProvA_999" match, while "ProvB_123" is ignored.
	/// </summary>
	public void incentivized_failed_to_load_listener(string provider_and_placement)
	{
		if (m_incentivized_mediation == null || m_incentivized_provider == null)
		{
			return;
		}

		string incentivized_provider = m_incentivized_provider.m_provider;
		string incentivized_placement_id = m_incentivized_provider.m_placement_id;

		string failed_id = incentivized_provider + "_" + incentivized_placement_id;

		if ((failed_id == provider_and_placement) || provider_and_placement.StartsWith(incentivized_provider))
		{
			// Only once the chain is exhausted does the ad become inactive, the banner come back,
			// and the failed event fire with the received string split.
			if (!try_next_incentivized())
			{
				m_incentivized_is_active = false;
				show_banner_internal();

				if (on_incentivized_failed_event != null)
				{
					string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
					on_incentivized_failed_event(split_provider_placement[0], split_provider_placement[1]);
				}
			}
		}
	}

	public void incentivized_loaded_listener(string provider_and_placement)
	{
		if (on_incentivized_loaded_event != null)
		{
			string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
			on_incentivized_loaded_event(split_provider_placement[0], split_provider_placement[1]);
		}
	}

	/// <summary>
	/// Records the display in the mediation's limiter using the profile's incentivized limiter
	/// settings. This requires m_curr_profile to be set whenever a limiter exists.
	/// </summary>
	public void incentivized_displayed_listener(string provider_and_placement)
	{
		if (m_incentivized_mediation != null && m_incentivized_mediation.m_limiter != null)
		{
			m_incentivized_mediation.m_limiter.shown(m_curr_profile.m_limiter_incentivized);
		}
		if (on_incentivized_displayed_event != null)
		{
			string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
			on_incentivized_displayed_event(split_provider_placement[0], split_provider_placement[1]);
		}
	}

	public void incentivized_clicked_listener(string provider_and_placement)
	{
		string[] split_provider_and_placement_string = split_provider_and_placement(provider_and_placement);
		AdSystem.automation_log_ad_info(split_provider_and_placement_string[0], split_provider_and_placement_string[1], "Clicked", "Incentivized");
	}

	/// <summary>
	/// The active flag and banner are restored before the event is raised, so handlers see the
	/// post-dismiss state.
	/// </summary>
	public void incentivized_dismissed_listener(string provider_and_placement)
	{
		m_incentivized_is_active = false;
		show_banner_internal();

		string[] split_provider_and_placement_string = split_provider_and_placement(provider_and_placement);

		if(on_incentivized_dismissed_event != null)
		{
			on_incentivized_dismissed_event(split_provider_and_placement_string[0], split_provider_and_placement_string[1]);
		}

		AdSystem.automation_log_ad_info(split_provider_and_placement_string[0], split_provider_and_placement_string[1], "Dismissed", "Incentivized");
	}

	/// <summary>
	/// The payload is parsed a second time to attach the raw fields to the automation log. A
	/// non-empty error message routes the payload to the failure event instead of the granted
	/// event. Metrics are sent by the track_ counterpart, not here.
	/// </summary>
	public void incentivized_reward_granted_listener(string reward_granted_json)
	{
		RewardInfo reward_info = parse_reward_info(reward_granted_json);

		string provider = reward_info.m_provider_name;
		string placement_alias = reward_info.m_placement_alias;
		string action_type = "Rewarded";
		string ad_type = "Incentivized";
		Dictionary<string, object> action_data = new Dictionary<string, object>{{ "RewardType", reward_granted_json.dictionary_from_json() }};

		AdSystem.automation_log_ad_info(provider, placement_alias, action_type, ad_type, action_data);

		if (string.IsNullOrEmpty(reward_info.m_error_message))
		{
			if(on_reward_granted_event != null)
			{
				on_reward_granted_event(ref reward_info);
			}
		}
		else
		{
			if (on_reward_failed_to_grant_event != null)
			{
				on_reward_failed_to_grant_event(ref reward_info);
			}
		}
	}

	/// <summary>
	/// The event is raised before metrics are sent, so changes that handlers make through ref
	/// appear in the failure metric.
	/// </summary>
	public void incentivized_reward_failed_to_grant_listener(string reward_failed_json)
	{
		RewardInfo reward_info = parse_reward_info(reward_failed_json);

		if (on_reward_failed_to_grant_event != null)
		{
			on_reward_failed_to_grant_event(ref reward_info);
		}

		track_reward_failure_metrics(ref reward_info);
	}

	public void track_incentivized_failed_to_load_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, METRIC_ACTION_FAILED_TO_LOAD, MetricsLevel.Normal);
	}

	public void track_incentivized_loaded_listener(string provider_and_placement)
	{
		// Metric purposes only
	}

	public void track_incentivized_already_loaded_listener(string provider_and_placement)
	{
		// Metric purposes only
	}

	public void track_incentivized_displayed_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, METRIC_ACTION_DISPLAYED, MetricsLevel.Vital);
	}

	public void track_incentivized_clicked_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, METRIC_ACTION_PRESSED, MetricsLevel.Vital);
	}

	public void track_incentivized_dismissed_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, METRIC_ACTION_DISMISSED, MetricsLevel.Normal);
	}

	/// <summary>
	/// Action type comes from the JSON, and an empty one makes the tracker send nothing. The
	/// offerwall flag uses an as-cast, so a missing or non-bool value becomes false and the tracker
	/// then derives the flag from the provider name.
	/// </summary>
	public void track_incentivized_action_listener(string json_data)
	{
		string provider_name_check = string.Empty;
		string placement_alias_check = string.Empty;
		string action_type = string.Empty;
		bool is_offerwall = false;

		Dictionary<string, object> data = json_data.dictionary_from_json();
		object value = null;

		data.TryGetValue(JSON_PROVIDER_NAME_KEY, out value);
		provider_name_check = value as string ?? string.Empty;

		data.TryGetValue(JSON_PLACEMENT_ALIAS_KEY, out value);
		placement_alias_check = value as string ?? string.Empty;

		data.TryGetValue(JSON_IS_OFFERWALL_KEY, out value);
		bool? offerwall_nullable = value as bool?;
		is_offerwall = offerwall_nullable ?? false;

		data.TryGetValue(JSON_ACTION_TYPE, out value);
		action_type = value as string ?? string.Empty;

		track_incentivized_metrics(provider_name_check, placement_alias_check, is_offerwall, action_type, MetricsLevel.Vital);
	}

	/// <summary>
	/// Uses the same rule as the event listener: a non-empty error message sends failure metrics
	/// instead of granted metrics.
	/// </summary>
	public void track_incentivized_reward_granted_listener(string reward_granted_json)
	{
		RewardInfo reward_info = parse_reward_info(reward_granted_json);
		if (String.IsNullOrEmpty(reward_info.m_error_message))
		{
			track_reward_granted_metrics(ref reward_info);
		}
		else
		{
			track_reward_failure_metrics(ref reward_info);
		}
	}

	public void track_incentivized_reward_earned_listener(string reward_earned_json)
	{
		RewardInfo reward_info = parse_reward_info(reward_earned_json);
		track_reward_earned_metrics(ref reward_info);
	}

	public void track_incentivized_reward_failed_to_grant_listener(string reward_failed_json)
	{
		RewardInfo reward_info = parse_reward_info(reward_failed_json);
		track_reward_failure_metrics(ref reward_info);
	}

	#endregion

	public bool is_incentivized_active()
	{
		return m_incentivized_is_active;
	}

	/// <summary>
	/// Case-sensitive substring test on the provider name against a fixed name. Null or empty names
	/// give false.
	/// </summary>
	private bool check_is_offerwall(string provider_name)
	{
		if (!string.IsNullOrEmpty(provider_name) && provider_name.Contains("Tapjoy"))
		{
			return true;
		}

		return false;
	}
	#endregion
}
#endregion

/////////////////////////////////////////
#region InterstitialAds

public partial class AdSystemCore :MonoBehaviour
{
    #region Event Triggers

    /// <summary>
    /// The four placement events mirror the incentivized ones. The quit-cancelled event fires when
    /// an Android quit interstitial is dismissed after the cancel window.
    /// </summary>
    public static event Action<string, string> on_interstitial_failed_event;
    public static event Action<string, string> on_interstitial_loaded_event;
    public static event Action<string, string> on_interstitial_displayed_event;
    public static event Action<string, string> on_interstitial_dismissed_event;
    public static event Action on_interstitial_quit_cancelled_event;

    #endregion

    #region interstitial Methods

    /// <summary>
    /// Unlike request_incentivized, this parses the JSON and reads the provider name before
    /// checking for an active provider.
    /// </summary>
    public void request_interstitial(string json)
    {
        Dictionary<string, object> request_data = json.dictionary_from_json();
        string provider_name = request_data[JSON_PROVIDER_NAME_KEY] as string;
        if (m_interstitial_provider == null)
        {
            return;
        }

        request_data[JSON_PLACEMENT_ID_KEY] = m_interstitial_provider.m_placement_id;
        if (!request_data.ContainsKey(JSON_PLACEMENT_ALIAS_KEY) && m_interstitial_mediation != null)
        {
            request_data[JSON_PLACEMENT_ALIAS_KEY] = m_interstitial_mediation.m_placement_alias;
        }

        AdWrapperBase ad_sdk;
        if (m_ad_sdk_wrappers.TryGetValue(provider_name, out ad_sdk))
        {
            ad_sdk.create_platform_interstitial(request_data);
        }
    }

    public void init_interstitials()
    {
        SessionManager.OnApplicationPauseEvent += on_application_pause_interstitials;
        SessionManager.OnApplicationResumeEvent += on_application_resume_interstitials;
    }

    private void on_application_pause_interstitials(bool should_start_new_session)
    {
        call_interstitial_paused();
    }

    /// <summary>
    /// Pause and resume are forwarded to the current interstitial SDK only while a mediation and
    /// provider are set.
    /// </summary>
    private void call_interstitial_paused()
    {
        if (m_interstitial_mediation == null || m_interstitial_provider == null)
        {
            return;
        }

        IInterstitial interstitial_sdk = get_sdk_as<IInterstitial>(m_interstitial_provider.m_provider);
        if (interstitial_sdk != null)
        {
            interstitial_sdk.on_pause();
        }
    }

    private void on_application_resume_interstitials(bool should_start_new_session)
    {
        call_interstitial_unpaused();
    }

    private void call_interstitial_unpaused()
    {
        if (m_interstitial_mediation == null || m_interstitial_provider == null)
        {
            return;
        }

        IInterstitial interstitial_sdk = get_sdk_as<IInterstitial>(m_interstitial_provider.m_provider);
        if (interstitial_sdk != null)
        {
            interstitial_sdk.on_unpause();
        }
    }

    /// <summary>
    /// Asks each provider of the alias in order and stops at the first SDK reporting its placement
    /// id as cached.
    /// </summary>
    public bool has_cached_interstitial(string placement_alias)
    {
        if (m_curr_profile == null)
        {
            return false;
        }

        AdMediation mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Interstitial);
        if (mediation == null)
        {
            return false;
        }

        AdProvider provider = mediation.get_first_provider();
        if (provider == null)
        {
            return false;
        }

        while (provider != null)
        {
            IInterstitial interstitial_sdk = get_sdk_as<IInterstitial>(provider.m_provider);
            if (interstitial_sdk != null)
            {
                bool is_cached = interstitial_sdk.has_cached(provider.m_placement_id);
                if (is_cached)
                {
                    return true;
                }
            }

            provider = mediation.get_next_provider();
        }

        return false;
    }

    #endregion interstitial Methods

    #region Interstitial Implementation Data

    private AdProvider m_interstitial_provider;
    private AdMediation m_interstitial_mediation;

    /// <summary>
    /// True from an immediate show until dismissal or final load failure. is_interstitial_active
    /// reports it.
    /// </summary>
    private bool m_interstitial_is_active = false;

    #endregion

    #region Interstitial Wrapper

    private string m_additional_event_json_data_interstitial = null;
    private Dictionary<string, string> m_additional_event_data_interstitial = null;

    /// <summary>
    /// Mirrors load_incentivized, including the debug auto-fail path that returns true. quit_game
    /// calls it with show_immediate true for the quit placement.
    /// </summary>
    public bool load_interstitial(string placement_alias, bool show_immediate, Dictionary<string, string> additional_data = null)
    {
        if (AdSystem.DebugFailInterstitials)
        {
            // Used for automation purposes
            if (on_interstitial_failed_event != null)
            {
                GameHelper.wait_to_call(this, () => on_interstitial_failed_event("AutoFail", placement_alias));
            }

            return true; // To bypass try_next_X()
        }

        if (m_curr_profile == null)
        {
            return false;
        }

        m_interstitial_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Interstitial);
        if (m_interstitial_mediation == null)
        {
            return false;
        }
        // Stored so try_next_interstitial reuses the show-or-cache mode of the original request.
        m_interstitial_mediation.m_cache_placement = !show_immediate;

        m_interstitial_provider = m_interstitial_mediation.get_first_provider();
        if (m_interstitial_provider == null)
        {
            return false;
        }

        parse_metric_data(additional_data, ref m_additional_event_data_interstitial, ref m_additional_event_json_data_interstitial);
        if (show_or_cache_interstitial(show_immediate))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// One provider per call. When no further provider can be used while the quit flow is active,
    /// the application quits before this method returns false.
    /// </summary>
    private bool try_next_interstitial()
    {
        if (m_interstitial_mediation == null)
        {
            return false;
        }

        m_interstitial_provider = m_interstitial_mediation.get_next_provider();
        if (m_interstitial_provider != null && show_or_cache_interstitial(!m_interstitial_mediation.m_cache_placement))
        {
            return true;
        }

		if (QuitOnInterstitial)
		{
			Application.Quit();
		}

		return false;
    }

    /// <summary>
    /// Requires the current provider and mediation. The show path marks the ad active and hides the
    /// banner internally first.
    /// </summary>
    private bool show_or_cache_interstitial(bool show_immediate)
    {
        IInterstitial interstitial_interface = get_sdk_as<IInterstitial>(m_interstitial_provider.m_provider);
        if (interstitial_interface != null)
        {
            if (show_immediate)
            {
                m_interstitial_is_active = true;
                hide_banner_internal();
                interstitial_interface.show(m_interstitial_mediation.m_placement_alias, m_interstitial_provider.m_placement_id);
            }
            else
            {
                interstitial_interface.cache(m_interstitial_mediation.m_placement_alias, m_interstitial_provider.m_placement_id);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Both arguments must be non-empty. The split provider and placement are written before caller
    /// extras, which cannot replace them, and the extras JSON overwrites AdditionalData.
    /// </summary>
    private void track_interstitial_metrics(string provider_and_placement, string action_type, MetricsLevel level)
    {
        if (string.IsNullOrEmpty(provider_and_placement))
        {
            return;
        }

        if (string.IsNullOrEmpty(action_type))
        {
            return;
        }

        string[] split = split_provider_and_placement(provider_and_placement);

        Dictionary<string, string> metric_values = new Dictionary<string, string>();
        metric_values[METRIC_PROVIDER_KEY] = split[0];
        metric_values[METRIC_PLACEMENT_KEY] = split[1];

        if (m_additional_event_data_interstitial != null && m_additional_event_data_interstitial.Count > 0)
        {
            foreach (var kvp in m_additional_event_data_interstitial)
            {
                if (metric_values.ContainsKey(kvp.Key))
                {
                    continue;
                }
                metric_values[kvp.Key] = kvp.Value;
            }
        }

        if (!String.IsNullOrEmpty(m_additional_event_json_data_interstitial))
        {
            metric_values[METRIC_ADDITIONAL_DATA_KEY] = m_additional_event_json_data_interstitial;
        }

        Metrics.track_event(new MetricEventData(action_type, "CyleBex", "Ads", "Interstitial", metric_values), level);
    }

    #region Interstitial Event Listeners

    /// <summary>
    /// Uses the same matching as the incentivized listener: exact "provider_placementid" or a
    /// provider-name prefix. During the quit flow, try_next_interstitial itself quits once the
    /// chain is exhausted.
    /// </summary>
    public void interstitial_failed_to_load_listener(string provider_and_placement)
    {
        if (m_interstitial_mediation == null || m_interstitial_provider == null)
        {
            return;
        }

        string interstitial_provider = m_interstitial_provider.m_provider;
        string interstitial_placement_id = m_interstitial_provider.m_placement_id;

        string failed_id = interstitial_provider + "_" + interstitial_placement_id;

        if ((failed_id == provider_and_placement) || provider_and_placement.StartsWith(interstitial_provider))
        {
            if (!try_next_interstitial())
            {
                m_interstitial_is_active = false;
                show_banner_internal();

                if (on_interstitial_failed_event != null)
                {
                    string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
                    on_interstitial_failed_event(split_provider_placement[0], split_provider_placement[1]);
                }
			}
        }
    }

    public void interstitial_loaded_listener(string provider_and_placement)
    {
        if (on_interstitial_loaded_event != null)
        {
            string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
            on_interstitial_loaded_event(split_provider_placement[0], split_provider_placement[1]);
        }
    }

    /// <summary>
    /// During the quit flow, this flag tells quitting_timeout_coroutine to stop counting down. The
    /// display is also recorded with the profile's interstitial limiter settings.
    /// </summary>
    public void interstitial_displayed_listener(string provider_and_placement)
    {
        if (QuitOnInterstitial)
        {
            QuitInterstitialDisplayed = true;
        }
        if (m_interstitial_mediation != null && m_interstitial_mediation.m_limiter != null)
        {
            m_interstitial_mediation.m_limiter.shown(m_curr_profile.m_limiter_interstitial);
        }
        if (on_interstitial_displayed_event != null)
        {
            string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
            on_interstitial_displayed_event(split_provider_placement[0], split_provider_placement[1]);
        }
    }

    public void interstitial_clicked_listener(string provider_and_placement)
    {
    }

    /// <summary>
    /// Android quit flow only. A dismissal more than 20 seconds after quit_game counts as the user
    /// staying, so the quit is cancelled; an earlier dismissal quits. Example: quit_game at T,
    /// dismissed at T+15s quits, and at T+25s cancels.
    /// </summary>
    public void interstitial_dismissed_listener(string provider_and_placement)
    {
		if (Platforms.platform == Platform.Android && QuitOnInterstitial)
		{
			if (DateTime.Now > QuitTime.AddSeconds(MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT))
			{
				on_user_avoided_quit_interstitial();
			}
			else
			{
				Application.Quit();
			}
		}
		
        // Runs for every dismissal, including the quit-flow branches above.
        m_interstitial_is_active = false;
        show_banner_internal();

        if (on_interstitial_dismissed_event != null)
        {
            string[] split_provider_placement = split_provider_and_placement(provider_and_placement);
            on_interstitial_dismissed_event(split_provider_placement[0], split_provider_placement[1]);
        }
    }

    public void track_interstitial_failed_to_load_listener(string provider_and_placement)
    {
        track_interstitial_metrics(provider_and_placement, METRIC_ACTION_FAILED_TO_LOAD, MetricsLevel.Normal);
    }

    public void track_interstitial_loaded_listener(string provider_and_placement)
    {
        // Metric purposes only
    }

    public void track_interstitial_already_loaded_listener(string provider_and_placement)
    {
        // Metric purposes only
    }

    public void track_interstitial_displayed_listener(string provider_and_placement)
    {
        track_interstitial_metrics(provider_and_placement, METRIC_ACTION_DISPLAYED, MetricsLevel.Vital);
    }

    public void track_interstitial_clicked_listener(string provider_and_placement)
    {
        track_interstitial_metrics(provider_and_placement, METRIC_ACTION_PRESSED, MetricsLevel.Vital);
    }

    public void track_interstitial_dismissed_listener(string provider_and_placement)
    {
        track_interstitial_metrics(provider_and_placement, METRIC_ACTION_DISMISSED, MetricsLevel.Normal);
    }
    #endregion

    public bool is_interstitial_active()
    {
        return m_interstitial_is_active;
    }
    #endregion


    /// <summary>
    /// Seconds after QuitTime before an Android dismissal cancels the quit instead of completing
    /// it.
    /// </summary>
    private const float MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT = 20f; //minumum time since quit was requested to cancel
    /// <summary>
    /// Number of one-second checks the timeout coroutine makes before quitting without a displayed
    /// interstitial.
    /// </summary>
    private const int SECONDS_TO_WAIT_FOR_QUIT_INTERSTITIAL = 5;
    /// <summary>
    /// Alias used by quit_game. The setter replaces null or empty values with the default alias.
    /// </summary>
    private string m_quit_game_interstitial_placement = DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT;
    public const string DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT = "game_quit";

    /// <summary>
    /// Stops a second timeout coroutine from running its countdown alongside the first.
    /// </summary>
    private bool m_quitting_timer_running = false;
    /// <summary>
    /// A single WaitForSeconds instance reused for every step, so each loop iteration waits about
    /// one second.
    /// </summary>
    private readonly YieldInstruction QUIT_TIMEOUT_YIELD_INSTRUCTION = new WaitForSeconds(1); 

	/// <summary>
	/// Static quit-flow state, shared by every instance. QuitTime is set on each quit_game call.
	/// </summary>
	private static bool QuitOnInterstitial { get; set; }
	private static bool QuitInterstitialDisplayed { get; set; }
	private static DateTime QuitTime { get; set; }

    public string QuitInterstitialPlacement
    {
        get { return m_quit_game_interstitial_placement; }
        set
        {
            if (String.IsNullOrEmpty(value))
            {
                m_quit_game_interstitial_placement = DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT;
            }
            else
            {
                m_quit_game_interstitial_placement = value;
            }
        }
    }

	/// <summary>
	/// Ends the quit flow so that later dismissals and timeout checks no longer quit, then notifies
	/// listeners.
	/// </summary>
	private void on_user_avoided_quit_interstitial()
	{
		QuitOnInterstitial = false;
		if (on_interstitial_quit_cancelled_event != null)
		{
			on_interstitial_quit_cancelled_event();
		}
	}

    /// <summary>
    /// QuitTime is refreshed on every call, even when the flow is already running, which restarts
    /// the Android cancel window. Offline quits at once. Online marks the flow active, shows the
    /// quit placement immediately, quits if that load fails, and starts the timeout.
    /// </summary>
    public void quit_game()
    {
        QuitTime = DateTime.Now;

        if (QuitOnInterstitial)
        {
            return;
        }

        if(!NetworkStateManager.isConnected)
        {
            Application.Quit();
        }
        else
        {
            QuitOnInterstitial = true;

            if (!load_interstitial(QuitInterstitialPlacement, show_immediate: true))
            {
                Application.Quit();
            }

            StartCoroutine(quitting_timeout_coroutine());
        }
    }

    /// <summary>
    /// Exits immediately if a countdown is already running. Each second it stops when the flow was
    /// cancelled or the interstitial was displayed, and resets the displayed flag for the next
    /// flow. Example: a display at 2.3s is seen at the 3s check. After five checks with neither, it
    /// logs a timeout for the current provider and quits.
    /// </summary>
    private IEnumerator quitting_timeout_coroutine()
    {
        if (m_quitting_timer_running == false)
        {
            m_quitting_timer_running = true;

            int quitting_popup_timer = 0;

            while (quitting_popup_timer < SECONDS_TO_WAIT_FOR_QUIT_INTERSTITIAL)
            {
                yield return QUIT_TIMEOUT_YIELD_INSTRUCTION;

                if (!QuitOnInterstitial || QuitInterstitialDisplayed)
                {
                    m_quitting_timer_running = false;
                    QuitInterstitialDisplayed = false;
                    yield break;
                }

                quitting_popup_timer++;
            }

            //log timeout for automation 
            if (m_interstitial_provider != null)
            {
                AdSystem.automation_log_ad_info(m_interstitial_provider.m_provider, "game_exit", "Timeout", "Interstitial");
            }

            m_quitting_timer_running = false;
            Application.Quit();
        }
    }
}

#endregion

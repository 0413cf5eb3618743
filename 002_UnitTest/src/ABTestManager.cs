/*
 * Wraps the Leanplum SDK for A/B testing. A singleton manager configures and starts the SDK once,
 * then forwards user attributes, user IDs and state changes to it and reacts to its variable
 * callbacks. When variable downloads finish, it rebuilds a set of disabled event names from a
 * comma-separated A/B variable and raises the static OnDownloadsFinished event. After variable
 * changes, it reports the collected variables to Metrics as JSON chunks once Metrics initializes.
 * Static reflection helpers scan the static fields of ABVariables for each ABVariable and
 * ABVariableArray, and these feed the JSON export. Attribute, state and pause calls are ignored
 * until initialize has run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Linq;
using LeanplumSDK;
using UnityEngine;

public class ABTestManager : Singleton<ABTestManager>
{
	/// <summary>
	/// Keys of the core user attributes sent at start. The last constant names the PlayerPrefs
	/// entry that keeps the first-run version across launches.
	/// </summary>
	private const string PLATFORM_ATTRIBUTE_KEY = "platform";
	private const string CURRENT_VERSION_ATTRIBUTE_KEY = "current_version";
	private const string FIRST_RUN_VERSION_ATTRIBUTE_KEY = "first_run_version";
	private const string AD_TRACKING_ATTRIBUTE_KEY = "ad_tracking_enabled";
	private const string FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY = "CT.Leanplum.FirstRunVersion";

	/// <summary>
	/// Event names switched off remotely. check_for_disabled_events fills the set and
	/// is_event_enabled queries it.
	/// </summary>
	private HashSet<string> m_disabled_event_names = new HashSet<string>();

	public ABTestManager()
	{
		set_leanplum_sdk();
	}

	public bool Initialized { get; private set; }

	/// <summary>
	/// Sets up and starts Leanplum at most once; later calls stop at the Initialized guard, so the
	/// advertiser ID and attributes of the first call win. Version, device ID, keys and attributes
	/// are all set before Start, and the listeners are attached after it.
	/// </summary>
	public void initialize(string advertiser_id, Dictionary<string, object> attributes = null)
	{
		if (Initialized)
		{
			return;
		}
		ABVariables.initialize();

		// set app version
		Leanplum.SetAppVersion(AppInfo.Instance.Version.ToString());

		// With ad tracking on, the advertiser ID becomes the device ID. Otherwise the system's
		// unique device identifier is used, and advertiser_id plays no part in the device ID.
		string advertiser_or_device_id = DeviceUtilities.IsAdTrackingEnabled ? advertiser_id : DeviceUtilities.get_system_info_device_unique_identifier();
		Leanplum.SetDeviceId(advertiser_or_device_id);

		// set GCM Sender ID
		Leanplum.SetGcmSenderId(AppIDs.GCMSenderID);

		// Setting your appID and appKey
		if (Debug.isDebugBuild)
		{
			// Debug builds use the development key and all other builds the production key; the
			// app ID is the same in both.
			Leanplum.SetAppIdForDevelopmentMode(AppIDs.LeanPlumID, AppIDs.LeanPlumDevelopmentKey);
		}
		else
		{
			Leanplum.SetAppIdForProductionMode(AppIDs.LeanPlumID, AppIDs.LeanPlumProductionKey);
		}

		// set custom user attributes
		attributes = setup_core_user_attributes(attributes);

		// Under automation, advertiser_id is also passed to Start as its first argument, alongside
		// the attributes.
		if (Singleton<Automation>.Instance.IsEnabled)
		{
			Leanplum.Start(advertiser_id, attributes);
		}
		else
		{
			Leanplum.Start(attributes);
		}

		// Initialized is set last, so the gated methods start forwarding only after Start has been
		// called and the listeners are attached.
		Leanplum.VariablesChangedAndNoDownloadsPending += this.on_variables_changed_and_no_downloads_pending_listener;
		Leanplum.VariablesChanged += this.on_variables_changed_listener;
		Leanplum.Started += this.on_started_listener;
		Initialized = true;
	}

	/// <summary>
	/// An SDK already assigned to LeanplumFactory.SDK is left in place, so an implementation
	/// installed beforehand is kept. Otherwise the Android SDK and the socket utilities are
	/// installed together.
	/// </summary>
	private void set_leanplum_sdk()
	{
		if (LeanplumFactory.SDK != null)
		{
			return;
		}

		LeanplumFactory.SDK = new LeanplumAndroid();
		SocketUtilsFactory.Utils = new SocketUtils();
	}

	/// <summary>
	/// A null argument becomes a new dictionary. The four core keys overwrite any caller values
	/// under the same names, while device IDs are added only where the caller has not already used
	/// that key.
	/// </summary>
	private Dictionary<string, object> setup_core_user_attributes(Dictionary<string, object> attributes)
	{
		if (attributes == null)
		{
			attributes = new Dictionary<string, object>();
		}

		// The first-run version is written only when the key is absent, so it stays fixed.
		// Installed at 1.2 and now running 1.5 gives first_run_version 1.2 and current_version
		// 1.5.
		if (!PlayerPrefs.HasKey(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY))
		{
			PlayerPrefs.SetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY, AppInfo.Instance.Version);
			PlayerPrefs.Save();
		}

		attributes[FIRST_RUN_VERSION_ATTRIBUTE_KEY] = PlayerPrefs.GetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY);
		attributes[CURRENT_VERSION_ATTRIBUTE_KEY] = AppInfo.Instance.Version;
		attributes[PLATFORM_ATTRIBUTE_KEY] = get_platform_attribute();
		attributes[AD_TRACKING_ATTRIBUTE_KEY] = DeviceUtilities.IsAdTrackingEnabled;

		// Add all known ID types. This is done here to mitigate scattered code, but there may need to be special
		// logic to be added because the ID types/needs can change based on platform etc.
		foreach (KeyValuePair<string, string> device_id_with_type in UserIDs.get_all_device_ids())
		{
			if (!attributes.ContainsKey(device_id_with_type.Key))
			{
				attributes.Add(device_id_with_type.Key, device_id_with_type.Value);
			}
		}

		return attributes;
	}

	public void set_user_attributes(Dictionary<string, object> attributes)
	{
		if (Initialized)
		{
			Leanplum.SetUserAttributes(attributes);
		}
	}

	/// <summary>
	/// Unlike the attribute and state methods, this is not gated on Initialized.
	/// </summary>
	public void set_user_id(string user_id)
	{
		Leanplum.SetUserId(user_id);

		// Any prior AB Settings will remain cached until this its called to clear them
		Leanplum.ForceContentUpdate();
	}

	public void set_network_timeout(int start_timeout_seconds, int download_timeout_seconds)
	{
		Leanplum.SetNetworkTimeout(start_timeout_seconds, download_timeout_seconds);
	}

	/// <summary>
	/// The editor always reports "Standalone", whatever the build target. Android is split into
	/// "Amazon" or "GooglePlay", and any other platform reports its Platform enum name.
	/// </summary>
	private string get_platform_attribute()
	{
		if (Application.isEditor)
		{
			return "Standalone";
		}

		if (Platforms.platform == Platform.Android)
		{
			if (Platforms.IsAmazon)
			{
				return "Amazon";
			}
			else
			{
				return "GooglePlay";
			}
		}

		return Platforms.platform.ToString();
	}

	/// <summary>
	/// Disabled events are refreshed before OnDownloadsFinished subscribers run, so handlers
	/// already see the new is_event_enabled results.
	/// </summary>
	private void on_variables_changed_and_no_downloads_pending_listener()
	{
		check_for_disabled_events();

		if (s_on_downloads_finished != null)
		{
			s_on_downloads_finished();
		}
	}

	/// <summary>
	/// Splits the remote value on commas and adds each non-empty piece exactly as it is, without
	/// trimming. "a,,b" adds "a" and "b", while "a, b" adds "a" and " b". Names are only added
	/// here; nothing in this class removes them.
	/// </summary>
	private void check_for_disabled_events()
	{
		string disabled_events_string = ABVariables.LEANPLUM_DISABLED_EVENTS.Value;
		if (!string.IsNullOrEmpty(disabled_events_string))
		{
			string[] event_names = disabled_events_string.Split(',');
			foreach (string event_name in event_names)
			{
				if (!string.IsNullOrEmpty(event_name))
				{
					m_disabled_event_names.Add(event_name);
				}
			}
		}
    }

	private void on_variables_changed_listener()
	{
		Metrics.OnInitializedEvent += this.metrics_on_initialized_listener;
	}

	private void metrics_on_initialized_listener()
	{
		// Exports the raw dashboard values in JSON chunks of at most 1400 characters and sends one
		// Vital "Variables"/"ABTest" event per chunk.
		List<string> abtest_json_values = get_all_variables_as_json(1400, VariableValueType.Dashboard);
		foreach (string json_value in abtest_json_values)
		{
			Metrics.track_event(
				new MetricEventData("Variables", "ABTest",
				new Dictionary<string, string>
					{
							{ "AdditionalData", json_value }
					}),
				MetricsLevel.Vital);
		}
	}

	/// <summary>
	/// Any name not in the disabled set counts as enabled, including names never mentioned
	/// remotely.
	/// </summary>
	public bool is_event_enabled(string event_name)
	{
		if (m_disabled_event_names != null)
		{
			return !m_disabled_event_names.Contains(event_name);
		}
		return true;
	}

	private void on_started_listener(bool success)
	{

	}

	/// <summary>
	/// Before initialize, state calls are dropped rather than queued; the same holds for each
	/// overload and for the pause methods.
	/// </summary>
	public void advance_to_state(string state_name)
	{
		if (Initialized)
		{
			Leanplum.AdvanceTo(state_name);
		}
	}

	public void advance_to_state(string state_name, Dictionary<string, object> parameters)
	{
		if (Initialized)
		{
			Leanplum.AdvanceTo(state_name, parameters);
		}
	}

	public void advance_to_state(string state_name, string info)
	{
		if (Initialized)
		{
			Leanplum.AdvanceTo(state_name, info);
		}
	}

	public void advance_to_state(string state_name, string info, Dictionary<string, object> parameters)
	{
		if (Initialized)
		{
			Leanplum.AdvanceTo(state_name, info, parameters);
		}
	}

	public void begin_pause_state()
	{
		if (Initialized)
		{
			Leanplum.PauseState();
		}
	}

	public void end_pause_state()
	{
		if (Initialized)
		{
			Leanplum.ResumeState();
		}
	}

	//////////////////////////////////////////
	// Data

	public class ABVariableData
	{
		/// <summary>
		/// LeanplumName is the name given to the SDK, and LocalName is the ABVariables field it was
		/// read from. Value is the local value (an override or the SDK value), RawValue is what the
		/// SDK reports or the default, and DefaultValue is the code default. For arrays all three
		/// hold comma-joined strings.
		/// </summary>
		public string LeanplumName = string.Empty;
		public string LocalName = string.Empty;
		public object DefaultValue;
		public object Value;
		public object RawValue;

		public ABVariableData(string local_name)
		{
			LocalName = local_name;
		}

		public override string ToString()
		{
			return string.Format("LocalName: {0}, LeanplumName: {1}, Value: {2}, RawValue: {3}", LocalName, LeanplumName, Value, RawValue);
		}
	}

	/// <summary>
	/// Reads every static field of ABVariables, public or not, and skips null ones. Collection
	/// fields are walked element by element, with dictionaries contributing their values; single
	/// ABVariable&lt;&gt; or ABVariableArray&lt;&gt; fields are read directly. Any exception ends
	/// the scan, and whatever was gathered so far is returned.
	/// </summary>
	static public List<ABVariableData> get_all_ab_variable_data()
	{
		List<ABVariableData> all_variable_data = new List<ABVariableData>();
		try
		{
			FieldInfo[] field_infos = typeof(ABVariables).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			foreach (FieldInfo fi in field_infos)
			{
				object field_value = fi.GetValue(null);
				if (field_value == null)
				{
					continue;
				}

				bool is_enumerable = is_assignable_to_generic_type(fi.FieldType, typeof(IEnumerable<>));
				if (is_enumerable)
				{
					// in all likelihood, there's a better way to do this
					IEnumerable enumerable_field_value = field_value as IEnumerable;
					if (enumerable_field_value != null)
					{
						IDictionary dictionary_field_value = field_value as IDictionary;
						if (dictionary_field_value != null)
						{
							enumerable_field_value = dictionary_field_value.Values;
						}

						foreach (object ab_variable_obj in enumerable_field_value)
						{
							// Array elements are flagged so that their unparsed string properties
							// are read instead of the parsed arrays. Other elements must derive
							// from ABVariableBase or are skipped.
							if (is_assignable_to_generic_type(ab_variable_obj.GetType(), typeof(ABVariableArray<>)))
							{
								parse_ab_variable_info(ab_variable_obj, fi.Name, all_variable_data, true);
							}
							else
							{
								ABVariableBase ab_variable_base = ab_variable_obj as ABVariableBase;
								if (ab_variable_base != null)
								{
									parse_ab_variable_info(ab_variable_base, fi.Name, all_variable_data);
								}
							}
						}
					}
				}
				else if (is_assignable_to_generic_type(fi.FieldType, typeof(ABVariable<>)))
				{
					parse_ab_variable_info(field_value, fi.Name, all_variable_data);
				}
				else if (is_assignable_to_generic_type(fi.FieldType, typeof(ABVariableArray<>)))
				{
					parse_ab_variable_info(field_value, fi.Name, all_variable_data, true);
				}
			}
		}
		catch (Exception)
		{
		}

		return all_variable_data;
	}

	static private object get_property_value(object ab_variable_obj, string field_name, string property_name)
	{
		// NonPublic is included because the Unparsed* and RawValue properties are protected. The
		// getter is invoked, so reading Value runs its caching and logging.
		PropertyInfo abvar_def_value_info = ab_variable_obj.GetType().GetProperty(property_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (abvar_def_value_info == null)
		{
			return null;
		}

		object property_value = null;
		MethodInfo get_method = abvar_def_value_info.GetGetMethod(true);
		if (get_method != null)
		{
			property_value = get_method.Invoke(ab_variable_obj, null);
		}

		if (property_value == null)
		{
			return null;
		}

		return property_value;
	}

	/// <summary>
	/// An entry is kept only if its name is non-empty and its default, value and raw value are all
	/// non-null. The first missing piece drops the variable without any error.
	/// </summary>
	static private void parse_ab_variable_info(object ab_variable_obj, string field_name, List<ABVariableData> all_variable_data, bool is_array = false)
	{
		ABVariableData this_var_data = new ABVariableData(field_name);
		this_var_data.LeanplumName = get_property_value(ab_variable_obj, field_name, "Name") as string;
		if (string.IsNullOrEmpty(this_var_data.LeanplumName))
		{
			return;
		}

		this_var_data.DefaultValue = get_property_value(ab_variable_obj, field_name, is_array ? "UnparsedDefaultValue" : "DefaultValue");
		if (this_var_data.DefaultValue == null)
		{
			return;
		}

		this_var_data.Value = get_property_value(ab_variable_obj, field_name, is_array ? "UnparsedValue" : "Value");
		if (this_var_data.Value == null)
		{
			return;
		}

		this_var_data.RawValue = get_property_value(ab_variable_obj, field_name, "RawValue");
		if (this_var_data.RawValue == null)
		{
			return;
		}

		all_variable_data.Add(this_var_data);
	}

    static private Action s_on_downloads_finished = null;

    /// <summary>
    /// The backing delegate is static, so subscribers are shared by every instance; the
    /// downloads-finished listener raises it.
    /// </summary>
    static public event Action OnDownloadsFinished
    {
        add { s_on_downloads_finished += value; }
        remove { s_on_downloads_finished -= value; }
    }

	static public void debug_log_variable_values()
	{
		StringBuilder string_builder = new StringBuilder();
		List<ABVariableData> all_variable_data = get_all_ab_variable_data();
		foreach (ABVariableData variable_data in all_variable_data)
		{
			string_builder.Append(variable_data.LocalName + " = " + variable_data.LeanplumName + ": " + Metrics.object_to_formatted_json_string(variable_data.Value, string.Empty) + "\n");
		}
	}

	/// <summary>
	/// Chooses what get_all_variables_as_json exports: Dashboard uses RawValue, Local uses Value
	/// and CodeDefault uses DefaultValue.
	/// </summary>
	public enum VariableValueType { Dashboard, Local, CodeDefault };

	static public List<string> get_all_variables_as_json(int character_limit = int.MaxValue, VariableValueType value_type = VariableValueType.Dashboard)
	{
		List<ABVariableData> all_variable_data = get_all_ab_variable_data();
		// Orders entries by SDK name. Every entry has a non-empty name, because
		// parse_ab_variable_info drops the rest.
		all_variable_data.Sort(delegate (ABVariableData x, ABVariableData y) { return x.LeanplumName.CompareTo(y.LeanplumName); });

		List<string> abtest_json_list = new List<string>();
		StringBuilder string_builder = new StringBuilder();
		foreach (ABVariableData variable_data in all_variable_data)
		{
			string encoded_name = JSONUtility.encode_json(variable_data.LeanplumName);
			string encoded_value = string.Empty;
			switch (value_type)
			{
				case VariableValueType.Dashboard:
					encoded_value = JSONUtility.encode_json(variable_data.RawValue);
					break;
				case VariableValueType.Local:
					encoded_value = JSONUtility.encode_json(variable_data.Value);
					break;
				case VariableValueType.CodeDefault:
					encoded_value = JSONUtility.encode_json(variable_data.DefaultValue);
					break;
			}

			string var_json_string = string.Format("{0}:{1}", encoded_name, encoded_value);
			// With a limit of 20, entries whose name:value text is 5 characters each count as 8.
			// After two entries the builder holds 12; 12 + 8 = 20 is not over the limit, so the
			// third joins (18). A fourth would reach 26, so the first three close as a
			// 19-character chunk and the fourth starts the next one.
			int var_json_character_count = var_json_string.Length + 3;//Add 3 for '{', '}' and ',' characters
			if (var_json_character_count > character_limit)
			{
				continue; //If single var_string exceeds limit there is nothing we can do
			}

			//If we are going to go over the limit with this new var
			if (string_builder.Length + var_json_character_count > character_limit)
			{
				//Finish off the current json, remove the trailing comma
				string_builder.Length--;
				abtest_json_list.Add("{" + string_builder.ToString() + "}");
				//Restart the string builder and add the current var
				string_builder.Length = 0;
				string_builder.Append(var_json_string);
				string_builder.Append(",");
				continue;
			}

			//Else this variable fits within a single json string limit so add it
			string_builder.Append(var_json_string);
			string_builder.Append(",");
		}

		//Add the final element if there is one
		if (string_builder.Length > 0)
		{
			//Remove the most recent trailing comma
			string_builder.Length--;
			abtest_json_list.Add("{" + string_builder.ToString() + "}");
		}

		return abtest_json_list;
	}

	/// <summary>
	/// Compares open generic definitions across the type's interfaces, the type itself and then
	/// each base type in turn. ABVariableBool is not generic, but its base ABVariable&lt;bool&gt;
	/// has the definition ABVariable&lt;&gt;, so it matches ABVariable&lt;&gt;.
	/// </summary>
	static public bool is_assignable_to_generic_type(Type given_type, Type generic_type)
	{
		Type[] interface_types = given_type.GetInterfaces();
		foreach (Type interface_type in interface_types)
		{
			if (interface_type.IsGenericType && interface_type.GetGenericTypeDefinition() == generic_type)
			{
				return true;
			}
		}

		if (given_type.IsGenericType && given_type.GetGenericTypeDefinition() == generic_type)
		{
			return true;
		}

		Type base_type = given_type.BaseType;
		if (base_type == null)
		{
			return false;
		}

		return is_assignable_to_generic_type(base_type, generic_type);
	}

	/// <summary>
	/// Walks from the type up through its base types and adds NonPublic to the given flags. Returns
	/// the first field found with that name, or null, so private fields declared on a base class
	/// are still reached.
	/// </summary>
	static public FieldInfo get_private_field_in_hierarchy(Type type, string field_name, BindingFlags flags = BindingFlags.Instance)
	{
		FieldInfo found_field = null;
		for (; type != null; type = type.BaseType)
		{
			found_field = type.GetField(field_name, flags | BindingFlags.NonPublic);
			if (found_field != null)
			{
				break;
			}
		}

		return found_field;
	}
}

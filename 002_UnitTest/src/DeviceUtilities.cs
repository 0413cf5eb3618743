/*
 * Forwards device queries, storage and permission checks, dialogs and back-button simulation to
 * DeviceUtilitiesAndroid, and adds three pieces of its own logic. The advertiser ID is cached, and
 * subscribers to OnAdvertiserIDObtained are either called at once or queued until a per-frame
 * polling coroutine gets a non-null ID from the platform. Native dialogs receive increasing
 * request IDs whose callbacks wait in a dictionary until invoke_native_dialog_callback answers
 * them once. The player-prefs JSON from the platform is reduced to a map from key to type name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CyleBex.NativeUtilities;

/// <summary>
/// Device utils for Android
/// </summary>
public class DeviceUtilities
{
	private const string IOS_AD_TRACKING_DISABLED_ID = "00000000-0000-0000-0000-000000000000";

	public enum NetworkType
	{
		Mobile,
		NonMobile,
		Invalid,
	}

	/// <summary>
	/// Retrieves the advertiser ID.
	/// </summary>
	public static string AdvertiserID { get; private set; }
	/// <summary>
	/// The cached ID stays null until the platform returns a non-null string, so null means the ID
	/// has not been obtained yet.
	/// </summary>
	public static bool IsAdvertiserIDObtained => AdvertiserID != null;

	/// <summary>
	/// Returns true iff the user has ad tracking enabled.
	/// </summary>
	public static bool IsAdTrackingEnabled { get { return is_ad_tracking_enabled(); } }

	/// <summary>
	/// Queued subscribers as one multicast delegate; it is invoked once and then set to null when
	/// the coroutine finishes.
	/// </summary>
	private static Action<string> s_on_advertiser_id_obtained = null;
	
	/// <summary>
	/// Registers a callback for the advertiser ID, it invokes immediately if the advertiser ID is already obtained.
	/// </summary>
	public static event Action<string> OnAdvertiserIDObtained
    {
		// There are three paths. If the ID is already known, the handler runs at once. If no poll
		// is running, the ID is fetched synchronously, and the handler either runs or is queued
		// and polling begins. If a poll is already running, the handler is only queued.
		add
        {
			if (IsAdvertiserIDObtained == false)
            {
				if (!s_advertiser_id_coroutine_running)
                {
                    AdvertiserID = get_advertiser_id();
					
					if (IsAdvertiserIDObtained)
					{
						value.Invoke(AdvertiserID);
					}
                    else
                    {
						s_on_advertiser_id_obtained += value;
						try_launch_advertiser_id_coroutine();
					}
				}
                else
                {
					s_on_advertiser_id_obtained += value;
				}
			}
            else
            {
				value.Invoke(AdvertiserID);
			}
		}
		// Once the ID is obtained the queue has already been cleared, so removing a handler is
		// then a no-op.
		remove
        {
			if (IsAdvertiserIDObtained == false)
			{
				s_on_advertiser_id_obtained -= value;
			}
		}
	}

	/// <summary>
	/// Set and reset only inside advertiser_id_coroutine itself, not when the coroutine is started.
	/// </summary>
	private static bool s_advertiser_id_coroutine_running = false;

	/// <summary>
	/// Passed as the first argument to start_coroutine together with a fixed coroutine name.
	/// </summary>
	private static object s_coroutine_object = new object();

	private class GenericDialogCallback
	{
		public Action CallbackPositive;
		public Action CallbackNegative;
	}

	/// <summary>
	/// Returns early if the ID is known or a poll is already active, so at most one polling
	/// coroutine is started from here.
	/// </summary>
	private static void try_launch_advertiser_id_coroutine()
	{
		if (IsAdvertiserIDObtained || s_advertiser_id_coroutine_running)
		{
			return;
		}

		CoroutineManager.Instance.start_coroutine(s_coroutine_object, "native_utilities_advertiser_id_coroutine", advertiser_id_coroutine());
	}

	/// <summary>
	/// Tries once right away, then again after each frame ends until the ID is non-null. It then
	/// fires all queued handlers once, clears the queue and the running flag.
	/// </summary>
	private static IEnumerator advertiser_id_coroutine()
    {
		if (s_advertiser_id_coroutine_running)
		{
			yield break;
		}

		s_advertiser_id_coroutine_running = true;

		AdvertiserID = get_advertiser_id();

		while (!IsAdvertiserIDObtained)
		{
			yield return new UnityEngine.WaitForEndOfFrame();

			AdvertiserID = get_advertiser_id();
		}
		
		if (s_on_advertiser_id_obtained != null)
		{
			s_on_advertiser_id_obtained.Invoke(AdvertiserID);
		}
		s_on_advertiser_id_obtained = null;
		s_advertiser_id_coroutine_running = false;
	}

	public static void fatal_assert(string message)
	{
		DeviceUtilitiesAndroid.fatal_assert(message);
	}

	public static string get_vendor_id()
	{
		return DeviceUtilitiesAndroid.get_vendor_id();
	}

	static private string get_advertiser_id()
	{
		return DeviceUtilitiesAndroid.get_advertiser_id();
	}

	static private bool is_ad_tracking_enabled()
	{
		return DeviceUtilitiesAndroid.is_ad_tracking_enabled();
	}

	public static string get_system_info_device_unique_identifier()
	{
		return DeviceUtilitiesAndroid.get_system_info_device_unique_identifier();
	}
	
	public static string get_external_storage_path()
	{
		return DeviceUtilitiesAndroid.get_external_storage_path();
	}
	
	public static string get_internal_storage_path()
	{
		return DeviceUtilitiesAndroid.get_internal_storage_path();
	}

	public static void copy_internal_files_to_external_storage(string src_dir_name = null, string dest_dir_name = null)
	{
		DeviceUtilitiesAndroid.copy_internal_files_to_external_storage(src_dir_name, dest_dir_name);
	}

	public static long get_available_space(string path)
	{
		return DeviceUtilitiesAndroid.get_available_space(path);
	}

	public static long get_total_space(string path)
	{
		return DeviceUtilitiesAndroid.get_total_space(path);
	}

	public static bool is_enough_space_available(string path, long bytes_required)
	{
		return DeviceUtilitiesAndroid.is_enough_space_available(path, bytes_required);
	}

	/// <summary>
	/// Each result is stored in s_previous_network_type and returned unchanged.
	/// </summary>
	public static NetworkType get_current_network_type()
	{
		NetworkType return_val = DeviceUtilitiesAndroid.get_current_network_type();

		if (return_val != s_previous_network_type)
		{
			s_previous_network_type = return_val;
		}

		return return_val;
	}

	public static bool is_permission_granted(string permission)
	{
		return DeviceUtilitiesAndroid.is_permission_granted(permission);
	}

	public static bool is_permission_granted(AndroidDangerousPermissions permission)
	{
		return DeviceUtilitiesAndroid.is_permission_granted(permission);
	}

	public static void check_and_request_permission(string permission)
	{
		DeviceUtilitiesAndroid.check_and_request_permission(permission);
	}

	public static void check_and_request_permission(AndroidDangerousPermissions permission)
	{
		DeviceUtilitiesAndroid.check_and_request_permission(permission);
	}

	/// <summary>
	/// The last type seen by get_current_network_type; it is Invalid before the first call.
	/// </summary>
	private static NetworkType s_previous_network_type = NetworkType.Invalid;

	/// <summary>
	/// Request ID to callbacks. An entry is removed once its dialog has been answered.
	/// </summary>
	private static Dictionary<int, GenericDialogCallback> s_generic_dialog_request_mapping = new Dictionary<int, GenericDialogCallback>();
	/// <summary>
	/// Incremented after each dialog is shown, so dialogs get IDs 0, 1, 2 and so on.
	/// </summary>
	private static int s_generic_dialog_request_id = 0;

	/// <summary>
	/// Shows a native dialog.
	/// Parameters: string title, string message, string button_positive, string button_negative = ""
	/// string button_negative is optional.
	/// </summary>
	public static void show_native_dialog(string title, string message, string button_positive, string button_negative = "", bool should_negative_be_bold = false, Action callback_positive = null, Action callback_negative = null)
	{
		// The callbacks are stored before the native call so that the answer can find them. The
		// first dialog uses ID 0, and the counter then moves to 1.
		set_native_dialog_callbacks(s_generic_dialog_request_id, callback_positive, callback_negative);
		
		DeviceUtilitiesAndroid.show_native_dialog(s_generic_dialog_request_id, title, message, button_positive, button_negative, should_negative_be_bold);
		
		s_generic_dialog_request_id++;
	}

	/// <summary>
	/// Sets the callbacks that get invoked when the native dialog with this request id is answered.
	/// </summary>
	public static void set_native_dialog_callbacks(int request_id, Action callback_positive, Action callback_negative)
	{
		s_generic_dialog_request_mapping[request_id] = new GenericDialogCallback{ CallbackPositive = callback_positive, CallbackNegative = callback_negative };
	}

	/// <summary>
	/// Invokes the callback in the request id map.
	/// </summary>
	public static void invoke_native_dialog_callback(int request_id, bool positive)
    {
		GenericDialogCallback callback;
		if (!s_generic_dialog_request_mapping.TryGetValue(request_id, out callback))
        {
			string error_msg = "DeviceUtilities: invoke_native_dialog_callback: Failed to find request_id: " + request_id;
			return;
		}
		
		if (positive)
        {
			if (callback.CallbackPositive != null)
            {
				callback.CallbackPositive();
			}
		}
        else if (callback.CallbackNegative != null)
        {
			callback.CallbackNegative();
		}

		s_generic_dialog_request_mapping.Remove(request_id);
	}

	/// <summary>
	/// Simulates a hardware back button press.
	/// </summary>
	public static void simulate_back_button_press()
	{
		DeviceUtilitiesAndroid.simulate_back_button_press();
	}
	
	/// <summary>
	/// Input.mousePosition is inverted on the Y axis. This method transforms from Unity coordinates
	/// to device coordinates.
	/// Useful for taking screenshots or displaying internal UI on external screens (tablets)
	/// </summary>
	public static UnityEngine.Vector2 transform_unity_to_device_coordinates(UnityEngine.Vector2 point)
	{
		return DeviceUtilitiesAndroid.transform_unity_to_device_coordinates(point);
	}

	public static string get_player_prefs_and_metadata()
	{
		return DeviceUtilitiesAndroid.get_player_prefs_and_metadata();
	}

	/// <summary>
	/// Expects each top-level JSON value to be an object with a string "type", for example
	/// {"vol":{"type":"float"}} gives vol → float. Empty input or a null parse result gives an
	/// empty map, and entries with no object, no "type" or an empty or non-string type are skipped.
	/// </summary>
	public static Dictionary<string, string> get_player_prefs_keys_to_types_map()
	{
		string player_prefs_and_data = get_player_prefs_and_metadata();
		Dictionary<string, string> keys_to_types = new Dictionary<string, string>();

		if (string.IsNullOrEmpty(player_prefs_and_data))
		{
			return keys_to_types;
		}

		Dictionary<string, object> json_dict = player_prefs_and_data.dictionary_from_json();
		if (json_dict == null)
		{
			return keys_to_types;
		}

		// convert the json_dict values to be the types of the keys instead
		foreach (var kvp in json_dict)
		{
			Dictionary<string, object> type_dictionary = kvp.Value as Dictionary<string, object>;
			if (type_dictionary == null)
			{
				continue;
			}

			object type;
			if (!type_dictionary.TryGetValue("type", out type))
			{
				continue;
			}

			string str_type = type as string;
			if (string.IsNullOrEmpty(str_type))
			{
				continue;
			}

			keys_to_types[kvp.Key] = str_type;
		}

		return keys_to_types;
	}
}

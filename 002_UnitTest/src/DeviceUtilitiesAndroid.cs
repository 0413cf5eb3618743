/*
 * Bridges device calls to a Java class through one AndroidJavaObject that is created on first use
 * and reused for the rest of the process. Each method calls a static Java method by name and
 * passes its arguments and return value through unchanged. The only logic on this side is the
 * permission-enum overloads, which turn the enum into a string, the parsing of the network type
 * into an enum with a fallback, and a Y-axis flip done in C#.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using CyleBex.NativeUtilities;

public class DeviceUtilitiesAndroid
{
	static AndroidJavaObject s_plugin = null;
	/// <summary>
	/// The Java object is built on the first access and cached in s_plugin, so every later call
	/// goes to the same instance.
	/// </summary>
	static AndroidJavaObject Instance
	{
		get
		{
			if (s_plugin == null)
			{
				s_plugin = new AndroidJavaObject("com.dalratec.DeviceUtilities");
			}
			
			return s_plugin;
		}
	}

	public static void fatal_assert(string message)
	{
		Instance.CallStatic("fatal_assert", message);
	}

	public static string get_vendor_id()
	{
		return Instance.CallStatic<string>("get_vendor_id");
	}

	static public string get_advertiser_id()
	{
		return Instance.CallStatic<string>("get_advertiser_id");
	}

	static public bool is_ad_tracking_enabled()
	{
		return Instance.CallStatic<bool>("is_ad_tracking_enabled");
	}

	public static string get_system_info_device_unique_identifier()
	{
		return Instance.CallStatic<string>("system_info_device_unique_identifier");
	}

	public static string get_external_storage_path()
	{
		return Instance.CallStatic<string>("get_external_storage_path");
	}

	public static string get_internal_storage_path()
	{
		return Instance.CallStatic<string>("get_internal_storage_path");
	}

	public static void copy_internal_files_to_external_storage(string src_dir_name = null, string dest_dir_name = null)
	{
		Instance.CallStatic("copy_internal_files_to_external_storage", src_dir_name, dest_dir_name);
	}
	
	public static long get_available_space(string path)
	{
		return Instance.CallStatic<long>("get_available_space_in_bytes", path);
	}

	public static long get_total_space(string path)
	{
		return Instance.CallStatic<long>("get_total_space_in_bytes", path);
	}

	public static bool is_enough_space_available(string path, long bytes_required)
	{
		return Instance.CallStatic<bool>("is_enough_space_available", path, bytes_required);
	}

	/// <summary>
	/// Parses the Java string by enum name and is case-sensitive, so "Mobile" becomes Mobile, while
	/// "mobile", null, an unknown name or a failed call all return Invalid. A numeric string such
	/// as "1" parses as NonMobile.
	/// </summary>
	public static DeviceUtilities.NetworkType get_current_network_type()
	{
		try
		{
			return (DeviceUtilities.NetworkType)Enum.Parse(typeof(DeviceUtilities.NetworkType), Instance.CallStatic<string>("get_current_network_type"));
		}
		catch (Exception)
		{
			return DeviceUtilities.NetworkType.Invalid;
		}
	}

	public static bool is_permission_granted(string permission)
	{
		return Instance.CallStatic<bool>("is_permission_granted", permission);
	}

	/// <summary>
	/// The enum is turned into its permission string by AndroidPermissions.get_permission and then
	/// goes through the string overload.
	/// </summary>
	public static bool is_permission_granted(AndroidDangerousPermissions permission)
	{
		return is_permission_granted(AndroidPermissions.get_permission(permission));
	}

	public static void check_and_request_permission(string permission)
	{
		Instance.CallStatic("check_and_request_permission", permission);
	}

	public static void check_and_request_permission(AndroidDangerousPermissions permission)
	{
		check_and_request_permission(AndroidPermissions.get_permission(permission));
	}

	public static void show_native_dialog(int request_id, string title, string message, string button_positive, string button_negative = "", bool should_negative_be_bold = false)
	{
		Instance.CallStatic("show_generic_dialog_activity", request_id, title, message, button_positive, button_negative, should_negative_be_bold);
	}

	public static void simulate_back_button_press()
	{
		Instance.CallStatic("simulate_back_button");
	}
	
	/// <summary>
	/// Only Y is flipped against the screen height: with Screen.height 1920, the point (50, 100)
	/// becomes (50, 1820).
	/// </summary>
	public static Vector2 transform_unity_to_device_coordinates(Vector2 point)
	{
		Vector2 result = point;
		result.y = Screen.height - result.y;
		return result;
	}

	public static string get_player_prefs_and_metadata()
	{
		return Instance.CallStatic<string>("get_player_prefs_and_metadata");
	}
}

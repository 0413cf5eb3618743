using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ids this install is known by. Each id kind is created as a new GUID the first time it is
/// asked for and is kept in PlayerPrefs from then on; listeners hear when an id is created.
/// </summary>
public static class UserIDs
{
	private const string SAVE_KEY_PREFIX = "CyleBex.UserIDs.";
	private const string ADVERTISER_ID_KEY = "AdvertiserID";
	private const string DEVICE_ID_KEY = "DeviceID";

	public static event Action<UserIDType> on_user_id_changed_event;

	/// <summary>
	/// Returns an empty string for UserIDType.INVALID.
	/// </summary>
	public static string get_user_id(UserIDType user_id_type)
	{
		if (user_id_type == UserIDType.INVALID)
		{
			return string.Empty;
		}

		string save_key = SAVE_KEY_PREFIX + user_id_type.ToString();
		string user_id = PlayerPrefs.GetString(save_key, string.Empty);
		if (string.IsNullOrEmpty(user_id))
		{
			user_id = Guid.NewGuid().ToString();
			PlayerPrefs.SetString(save_key, user_id);
			PlayerPrefs.Save();

			if (on_user_id_changed_event != null)
			{
				on_user_id_changed_event(user_id_type);
			}
		}

		return user_id;
	}

	/// <summary>
	/// Every user id by its type name, plus the advertiser id once obtained and the device's own
	/// identifier.
	/// </summary>
	public static Dictionary<string, string> get_all_device_ids()
	{
		Dictionary<string, string> device_ids = new Dictionary<string, string>();

		foreach (UserIDType user_id_type in Enum.GetValues(typeof(UserIDType)))
		{
			if (user_id_type != UserIDType.INVALID)
			{
				device_ids[user_id_type.ToString()] = get_user_id(user_id_type);
			}
		}

		if (DeviceUtilities.IsAdvertiserIDObtained)
		{
			device_ids[ADVERTISER_ID_KEY] = DeviceUtilities.AdvertiserID;
		}

		string device_id = DeviceUtilities.get_system_info_device_unique_identifier();
		if (!string.IsNullOrEmpty(device_id))
		{
			device_ids[DEVICE_ID_KEY] = device_id;
		}

		return device_ids;
	}
}

using System;
using UnityEngine;
using CyleBex.NativeUtilities;

/// <summary>
/// Receiver of the messages the native utilities plugin sends to the game by method name, e.g.
/// the answer to a permission request or a failed update check.
/// </summary>
public class NativeUtilitiesCallbackManager : MonoBehaviourSingleton<NativeUtilitiesCallbackManager>
{
	private const string PERMISSION_RESULT_SEPARATOR = ":";
	private const string PERMISSION_RESULT_GRANTED = "granted";

	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultGranted;
	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultDenied;

	/// <summary>
	/// The message is "&lt;permission&gt;:granted" or "&lt;permission&gt;:denied", where the
	/// permission is the manifest name, e.g. "android.permission.READ_EXTERNAL_STORAGE:granted".
	/// Permissions that are not one of AndroidDangerousPermissions are ignored.
	/// </summary>
	public void onRequestPermissionsResult(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			return;
		}

		int separator_index = message.LastIndexOf(PERMISSION_RESULT_SEPARATOR, StringComparison.Ordinal);
		if (separator_index < 0)
		{
			return;
		}

		string permission_name = message.Substring(0, separator_index);
		bool granted = message.Substring(separator_index + 1) == PERMISSION_RESULT_GRANTED;

		foreach (AndroidDangerousPermissions permission in Enum.GetValues(typeof(AndroidDangerousPermissions)))
		{
			if (AndroidPermissions.get_permission(permission) != permission_name)
			{
				continue;
			}

			Action<AndroidDangerousPermissions> handler = granted ? OnRequestPermissionsResultGranted : OnRequestPermissionsResultDenied;
			if (handler != null)
			{
				handler(permission);
			}
			return;
		}
	}

	public void versionCheckFailed(string message)
	{
		Debug.LogWarning("NativeUtilitiesCallbackManager: version check failed: " + message);
	}
}

using System;
using UnityEngine;
using CyleBex.NativeUtilities;

/// <summary>
/// Receiver of the messages the native utilities plugin sends to the game by method name, e.g. a
/// failed update check; listeners hear the answers to permission requests through its events.
/// </summary>
public class NativeUtilitiesCallbackManager : MonoBehaviourSingleton<NativeUtilitiesCallbackManager>
{
	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultGranted;
	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultDenied;

	public void versionCheckFailed(string message)
	{
		Debug.LogWarning("NativeUtilitiesCallbackManager: version check failed: " + message);
	}
}

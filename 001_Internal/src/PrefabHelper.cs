/*
 * Holds a settable build-process flag and two static hooks, one generic over ValidationBehavior
 * types.
 */
using UnityEngine;

public static class PrefabHelper
{
	public static bool IsBuildProcessRunning { get; set; }

	public static void set_asset_database_dirty()
	{
	}

	public static void on_validation_inspector_gui<T>( T script )
		where T : ValidationBehavior
	{
	}
}

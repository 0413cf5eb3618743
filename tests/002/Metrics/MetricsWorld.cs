// Starts the A/B test service and metrics as the game does at start (ABTestManager first, then
// Metrics), with the AppInfo asset in Resources. The Leanplum stand-in records what reaches it.
using System.Collections.Generic;
using System.Linq;
using LeanplumSDK;
using UnityEngine;

public static class MetricsWorld
{
	private static bool s_ready;

	public static void start()
	{
		World.start();
		if (s_ready)
		{
			return;
		}

		s_ready = true;
		if (AppIDs.Instance == null)
		{
			World.app_ids("GooglePlay", new Dictionary<string, string>());
		}

		AppInfo info = ScriptableObject.CreateInstance<AppInfo>();
		World.set(info, "m_version", 1.5f);
		EngineLoop.RegisterResource(AppInfo.APP_INFO_FILENAME, info);
		ABTestManager.Instance.initialize("test-advertiser");
		Metrics.initialize("test-advertiser", false, false);
		World.frames(2);
	}

	public static LeanplumSDKObject.TrackedEvent last()
	{
		return LeanplumFactory.SDK.TrackedEvents.Last();
	}

	public static int count()
	{
		return LeanplumFactory.SDK.TrackedEvents.Count;
	}

	/// <summary>Gives an A/B variable the value the service would have sent.</summary>
	public static void serve<T>(ABVariable<T> variable, T value)
	{
		World.set(variable, "m_value", value);
		typeof(ABVariable<T>).GetProperty("OverrideEnabled").SetValue(variable, true);
	}

	public static void unserve<T>(ABVariable<T> variable)
	{
		typeof(ABVariable<T>).GetProperty("OverrideEnabled").SetValue(variable, false);
		World.set(variable, "m_value_is_dirty", true);
	}
}

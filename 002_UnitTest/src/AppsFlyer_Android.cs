/*
 * Forwards tracking calls to static methods of a Java class through Unity's Android bridge,
 * creating the AndroidJavaClass handle on first use and reusing it afterwards.
 */
using UnityEngine;

public class AppsFlyer_Android
{
	static AndroidJavaClass s_plugin_class;

	static AndroidJavaObject PluginInstance
	{
		get
		{
			if (s_plugin_class == null)
			{
				s_plugin_class = new AndroidJavaClass("com.dalratec.GCAppsFlyer");
			}

			// AndroidJavaClass derives from AndroidJavaObject, so the class handle is returned as
			// is and only static calls are made on it.
			return s_plugin_class;
		}
	}

    public static void track_event(string event_name)
	{
        PluginInstance.CallStatic("track_event", event_name);
	}

    public static void track_event(string event_name, int event_value)
	{
        PluginInstance.CallStatic("track_event_with_value", event_name, event_value);
	}

	public static void track_purchase(float revenue_amount)
	{
		PluginInstance.CallStatic("track_purchase", revenue_amount);
	}

    public static void track_player_level(int level)
    {
        PluginInstance.CallStatic("track_player_level", level);
    }
}

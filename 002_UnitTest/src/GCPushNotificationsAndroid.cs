/*
 * Reaches a Java plugin through Unity's Android bridge. The first call looks up the plugin class,
 * fetches its instance object and caches it in a static field. The reward calls then invoke static
 * Java methods by name through that cached object.
 */
using UnityEngine;

public class GCPushNotificationsAndroid
{
    static AndroidJavaObject s_plugin_class;

    static AndroidJavaObject plugin_instance()
    {
        if (s_plugin_class == null)
        {
            using (AndroidJavaClass android_class = new AndroidJavaClass("com.dalratec.GCPushNotifications"))
            {
                s_plugin_class = android_class.CallStatic<AndroidJavaObject>("instance");
            }
        }

        return s_plugin_class;
    }

    public static string get_push_notification_reward_information()
    {
        return plugin_instance().CallStatic<string>("get_push_notification_reward_information");
    }

    public static void clear_reward_information()
    {
        plugin_instance().CallStatic("clear_reward_information");
    }
}

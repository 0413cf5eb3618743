/*
 * Entry points for push notification reward data; both calls pass straight through to the Android
 * plugin wrapper.
 */
using UnityEngine;

public class GCPushNotifications
{

    public static string get_push_notification_reward_information()
    {
        return GCPushNotificationsAndroid.get_push_notification_reward_information();
    }

    public static void clear_reward_information()
    {
        GCPushNotificationsAndroid.clear_reward_information();
    }
}

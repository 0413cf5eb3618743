/*
 * Static bridge from C# to a Java local notifications plugin. Each call passes either no argument
 * or a notification's JSON to the plugin instance, and received notifications come back as JSON
 * strings that are parsed into LocalNotificationAndroid objects. On any platform other than
 * Android, every method returns at once, and the query returns an empty array.
 */
using UnityEngine;

public class LocalNotificationsAndroid
{
	static AndroidJavaObject plugin;
	
	static LocalNotificationsAndroid()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		// The plugin object is fetched once here and kept in the static field. On other platforms
		// it stays null, and the platform check at the top of each method keeps it from being
		// used.
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.dalratec.localnotifications.LocalNotificationsPlugin"))
		{
			plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
		}
	}


	public static LocalNotificationAndroid[] get_received_local_notifications()
	{
		if (Application.platform != RuntimePlatform.Android)
			return new LocalNotificationAndroid[0];

		string[] json_notifications = plugin.Call<string[]>("getAllRecievedLocalNotifications");
		LocalNotificationAndroid[] notifications = new LocalNotificationAndroid[json_notifications.Length];
		
		for (int i = 0; i < json_notifications.Length; ++i)
			notifications[i] = new LocalNotificationAndroid(json_notifications[i]);
		
		return notifications;
	}
	
	
	public static void schedule_local_notification(LocalNotificationAndroid localNotificationAndroid)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		// The whole notification is sent as JSON, so the plugin receives every field, including
		// the fire time in milliseconds.
		plugin.Call("scheduleLocalNotification", localNotificationAndroid.to_json());
	}


	public static void cancel_local_notification(LocalNotificationAndroid localNotificationAndroid)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		// Cancelling sends the same full JSON form as scheduling, not a separate identifier.
		plugin.Call("cancelLocalNotification", localNotificationAndroid.to_json());
	}


	public static void cancel_all_local_notifications()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		plugin.Call("cancelAllLocalNotifications");
	}


	public static void clear_local_notifications()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		plugin.Call("clearLocalNotifications");
	}
}

/*
 * Lazily created singleton that turns the prefabs listed in NotificationManagerSettings into live
 * Notification components and drives the Android notification bridge from app lifecycle events. On
 * pause or quit it schedules every schedulable notification, tagging its custom data with the
 * notification's Name. On creation and on resume it reads the notifications the device has
 * received, routes each one back to the Notification whose Name matches, then cancels and clears
 * them all. The enabled flag is persisted in PlayerPrefs and gates scheduling only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NotificationsManager
{
    /// <summary>
    /// Key added to each scheduled notification's custom data, so a received notification can be
    /// traced back to its Notification by Name.
    /// </summary>
    const string NOTIFICATION_NAME_KEY = "_NOTIFICATION_NAME_";

    private static NotificationsManager s_instance = null;
	private bool m_notifications_enabled = true;
    List<Notification> m_notifications = new List<Notification>();
    

    public static NotificationsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new NotificationsManager();
                // initialize runs right after construction and before the instance is returned, so
                // it happens once, on first access.
                s_instance.initialize();
            }

            return s_instance;
        }
    }

	
	public bool NotificationsEnabled
	{
		get
		{
			return m_notifications_enabled;
		}

		set
		{
			m_notifications_enabled = value;
			// Stored as 1 or 0 under the same key that initialize reads on startup.
			PlayerPrefs.SetInt("NotificationsManager::notifications_enabled", m_notifications_enabled ? 1 : 0);
			
			if (!m_notifications_enabled)
			{
                clear_all_notifications();
			}
		}
	}


    private void initialize()
    {
		// The field's initial value, true, is the default when nothing has been saved yet.
		m_notifications_enabled = PlayerPrefs.GetInt("NotificationsManager::notifications_enabled", m_notifications_enabled ? 1 : 0) == 1;

		// Without settings, the manager stays empty and never subscribes to the lifecycle events,
		// so nothing is scheduled or processed.
		if (NotificationManagerSettings.Instance == null)
			return;

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		
		List<GameObject> typeList = NotificationManagerSettings.Instance.NotificationTypes;
		GameObject managerObject = GameObject.Find("ManagerObjects");
		// If no ManagerObjects object exists, the parent is null and the instances are left at the
		// scene root.
		Transform managerTransform = managerObject != null ? managerObject.transform : null; 
		
		if (typeList != null)
		{
		    foreach (var notification in typeList)
		    {
                if (notification == null)
                    continue;

		        GameObject notificationType = GameObject.Instantiate(notification) as GameObject;
		        // Prefabs without a Notification component are still instantiated but are not
		        // tracked.
		        notificationType.gameObject.transform.parent = managerTransform;
				
		        Notification type = notificationType.GetComponent<Notification>();
		        if (type != null)
		        {
		            m_notifications.Add(type);
		        }
		    }
		}
		
	    // Processing right away handles notifications that were received before the manager was
	    // created.
	    process_notifications();
    }


    private void on_application_pause_listener(bool start_new_session_on_resume)
    {
        schedule_notifications();
    }


    private void on_application_quit_listener()
    {
        schedule_notifications();
    }


    private void on_application_resume_listener(bool start_new_session)
    {
        process_notifications();
    }


    private void schedule_notifications()
    {
        if (!m_notifications_enabled)
            return;

        foreach (Notification notification in m_notifications)
        {
            if (!notification.Schedulable)
                continue;

            Hashtable customData = notification.CustomData;

            if (customData == null)
                customData = new Hashtable();

            // When CustomData is not null, this writes into the Hashtable that CustomData
            // returned, so the key is added to that table itself.
            customData[NOTIFICATION_NAME_KEY] = notification.Name;

            LocalNotificationsAndroid.schedule_local_notification(new LocalNotificationAndroid
            {
                FireDate = notification.FireTime,
                ChannelId = notification.ChannelId,
                ChannelTitle = notification.ChannelTitle,
                AlertTypeId = notification.AlertTypeId,
                AlertTitle = notification.AlertTitleText,
                AlertBody = notification.AlertBodyText,
                TickerText = notification.TickerText,
                IconName = notification.IconName,
                UserInfo = customData,
            });
        }
    }


    private void process_notifications()
    {
        // On non-Android platforms this array is empty, so only the clearing below has any effect.
        LocalNotificationAndroid[] notifications = LocalNotificationsAndroid.get_received_local_notifications();

        if (notifications != null)
        {
            for (int i = 0; i < notifications.Length; ++i)
                process_notification_from_custom_data(notifications[i].UserInfo);
        }

        // All notifications are cancelled and cleared after processing. The set is rebuilt by
        // scheduling on the next pause or quit.
        clear_all_notifications();
    }


    private void clear_all_notifications()
    {
        LocalNotificationsAndroid.cancel_all_local_notifications();
        LocalNotificationsAndroid.clear_local_notifications();
    }


    private void process_notification_from_custom_data(Hashtable custom_data)
    {
        if (custom_data == null)
            return;

        if (!custom_data.Contains(NOTIFICATION_NAME_KEY))
            return;

        string notificationName = custom_data[NOTIFICATION_NAME_KEY].ToString();
        // The routing key is removed before the data reaches the notification, so handlers see
        // only the data the notification supplied. Only the first Notification with a matching
        // Name is called, and an unknown name is ignored.
        custom_data.Remove(NOTIFICATION_NAME_KEY);

        foreach (Notification notification in m_notifications)
        {
            if (notification.Name ==  notificationName)
            {
                notification.process_notification(custom_data);
                return;
            }
        }
    }
}

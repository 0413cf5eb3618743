/*
 * Asset that lists the notification prefabs. It is loaded lazily from Resources by its file name
 * and cached in a static field.
 */
using UnityEngine;
using System.Collections.Generic;


public class NotificationManagerSettings : ScriptableObject
{
	public static readonly string NOTIFICATION_SETTINGS_PATH	= "Assets/Resources/NotificationSettings.asset";
	public static readonly string NOTIFICATION_SETTINGS_FILENAME= "NotificationSettings";
	
	
	[SerializeField]
    List<GameObject> m_notifications;
	private static NotificationManagerSettings s_settings;
	
	
	public static NotificationManagerSettings Instance
	{
		get
		{
			if (s_settings == null)
			{
				s_settings = Resources.Load(NOTIFICATION_SETTINGS_FILENAME) as NotificationManagerSettings;

				// When the load fails, the error is logged and null is returned. The field stays
				// null, so the next access tries the load again.
				if (s_settings == null)
				{
					Debug.LogError("Notification Settings could not be loaded!");
				}
			}
			
			return s_settings;
		}
	}

    public List<GameObject> NotificationTypes
    {
        get
        {
            return m_notifications;
        }
    }
}

/*
 * Exposes one notification definition, chosen by the serialized type, through the Notification
 * base-class alert properties. Every read of the private Notification property calls
 * get_notification with update_fire_times, so reading any alert property may trigger a full
 * reschedule; the manager's s_is_updating flag keeps repeated reads before completion from
 * recomputing. FireTime reports the saved schedule date, not the definition's live DateToFire, so
 * spacing, daily limits and blackout adjustments apply.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationMessenger : Notification
{
    [SerializeField] private NotificationType m_notification_type = NotificationType.Invalid;

    public NotificationMessenger()
    {
    }

    public override string AlertActionText
    {
        get { return (Notification != null) ? Notification.Ticker : string.Empty; }
    }

    public override string AlertBodyText
    {
        get { return (Notification != null) ? Notification.Ticker : string.Empty; }
    }

    public override string AlertTitleText
    {
        get { return (Notification != null) ? Notification.Title : string.Empty; }
    }

    public override string AlertTypeId
    {
        get { return (Notification != null) ? Notification.ScheduleID : string.Empty; }
    }

    public override string ChannelId
    {
        get { return string.Empty; }
    }

    public override string ChannelTitle
    {
        get { return string.Empty; }
    }

    public override Hashtable CustomData
    {
        get { return null; }
    }

    public override DateTime FireTime
    {
        get { return NotificationManager.get_date_fired(Notification); }
    }

    public override string Name
    {
        // The type's integer value is padded to two digits, so value 3 gives "Notification03".
        get { return "Notification" + ((int)m_notification_type).ToString("00"); }
    }

    public override string IconName
    {
        get { return (Notification != null) ? Notification.IconName : string.Empty; }
    }

    public override string MetricId
    {
        get { return string.Empty; }
    }

    public override bool Schedulable
    {
        get { return ((Notification != null) && Notification.IsSchedulable); }
    }

    public override string TickerText
    {
        get { return (Notification != null) ? Notification.Ticker : string.Empty; }
    }

    private NotificationBase Notification
    {
        get { return NotificationManager.get_notification(m_notification_type, update_fire_times:true); }
    }

    /// <summary>
    /// Forwards to the manager, which ignores null custom_data and batches the rest.
    /// </summary>
    public override void process_notification(Hashtable custom_data)
    {
        NotificationManager.process_notification(m_notification_type, custom_data);
    }
}

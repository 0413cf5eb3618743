/*
 * Abstract component for one notification type. Subclasses supply, through the read-only
 * properties, what a scheduled notification shows and when it fires. NotificationsManager reads
 * these properties to schedule the notification and later matches incoming notifications by Name.
 */
using System.Collections;
using UnityEngine;


public abstract class Notification : MonoBehaviour
{
    /// <summary>
    /// The event is static, so a single subscriber hears presses from every notification type. Each
    /// press passes the MetricId of the notification that raised it.
    /// </summary>
    public static event System.Action<string> on_notification_pressed_event;
    public abstract string      Name                    { get; }
    public abstract string      AlertTypeId             { get; }
    public abstract System.DateTime FireTime            { get; }
    public abstract string      AlertActionText         { get; }
    public abstract string      AlertBodyText           { get; }
    public abstract string      AlertTitleText          { get; }
    public abstract string      TickerText              { get; }
    public abstract string      IconName                { get; }
    public abstract bool        Schedulable             { get; }
    public abstract Hashtable     CustomData              { get; }
    public abstract string  ChannelId              { get; }
    public abstract string  ChannelTitle              { get; }
    public abstract string MetricId { get; }

    /// <summary>
    /// The base implementation ignores custom_data and only raises the event when there is a
    /// subscriber. An override decides for itself whether to call this base.
    /// </summary>
    public virtual void process_notification(Hashtable custom_data)
    {
        if (on_notification_pressed_event != null)
        {
            on_notification_pressed_event(MetricId);
        }
    }

    public override string ToString()
    {
        return string.Format(@"[Notification: Name={0}, AlertTypeId={1}, FireTime={2}, AlertActionText={3}, AlertBodyText={4}, AlertTitleText={5}, TickerText={6}, IconName={7}, Schedulable={8}, CustomData={9}, MetricId={10}]", Name, AlertTypeId, FireTime, AlertActionText, AlertBodyText, AlertTitleText, TickerText, IconName, Schedulable, CustomData, MetricId);
    }
}

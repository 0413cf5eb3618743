/*
 * Defines the shared shape of each local notification: subclasses decide whether it can be
 * scheduled and compute the fire time before any delay, and the base adds serialized per-instance
 * type, priority, ticker key and delay. The scheduler reads IsSchedulable, DateToFire and Priority
 * through INotificationSchedulerInput. The messenger reads Ticker, Title, IconName and ScheduleID
 * when it builds the platform alert.
 */
using System;
using UnityEngine;

public abstract class NotificationBase : ValidationBehavior,
    IGameObjectRename, INotificationSchedulerInput
{
    protected const double MAX_SCHEDULE_TIME = 31536000.0; // 365 days in seconds
    protected const double SECONDS_DELAY = 30.0;

    private const string ICON_NAME = "zoo";

    [SerializeField] private NotificationType m_notification_type = NotificationType.Invalid;
    [SerializeField] private int m_priority;
    [SerializeField] private string m_ticker_key;
    [SerializeField] private float m_delay;

    protected NotificationBase()
    {
    }

    #region INotificationSchedulerInput
    public abstract bool IsSchedulable { get; }
    /// <summary>
    /// Several subclasses return DateTime.MinValue when their computed offset is negative or longer
    /// than MAX_SCHEDULE_TIME; the scheduler drops any date earlier than its start date.
    /// </summary>
    protected abstract DateTime DateToFireWithoutDelay { get; }
    #endregion

    #region Computed Properties
    public virtual CurrencyDelta CurrencyDelta { get { return null; } }

    /// <summary>
    /// The configured delay is added after the subclass date, so a base time of 12:00:00 with
    /// m_delay 30 gives 12:00:30.
    /// </summary>
    public DateTime DateToFire { get { return DateToFireWithoutDelay.AddSeconds(Delay); } }

    public float Delay { get { return m_delay; } }

    public string IconName { get { return ICON_NAME; } }

    public NotificationType NotificationType { get { return m_notification_type; } }

    public int Priority { get { return m_priority; } }

    public virtual string Ticker { get { return Localization.Get(m_ticker_key); } }

    public string Title { get { return "Merge Zoo"; } }

    public virtual string ScheduleID
    {
        get
        {
            string ret = string.Empty;
            EnumCache.NOTIFICATION_TYPE.TryGetValue(NotificationType, out ret);
            return ret;
        }
    }
    #endregion Computed Properties
}

/*
 * Always schedulable, and fires three days after the current time plus the configured delay, so
 * every reschedule pushes it forward again.
 */
using System;

public sealed class NotificationPlayerLapsed : NotificationBase
{
    public static readonly TimeSpan INTERVAL = TimeSpan.FromDays(3.0);

    public NotificationPlayerLapsed()
    {
    }

    public override bool IsSchedulable
    {
        get { return true; }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_PLAYER_LAPSED"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            TimeSpan interval = INTERVAL;
            return (Main.Date + interval).ToLocalTime();
        }
    }
}

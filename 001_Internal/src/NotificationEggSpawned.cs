/*
 * Fires at the next offline egg spawn time, unless egg capacity is already maxed.
 */
using System;

public sealed class NotificationEggSpawned : NotificationBase
{
    public NotificationEggSpawned()
    {
    }

    public override bool IsSchedulable
    {
        get { return (EggManager.get_next_offline_time() > 0 && !EggManager.IsMaxed); }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_EGG_SPAWNED"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            // The offline time is an offset in seconds from Main.BASE_DATE, not from now.
            return Main.BASE_DATE.AddSeconds(EggManager.get_next_offline_time()).ToLocalTime();
        }
    }
}

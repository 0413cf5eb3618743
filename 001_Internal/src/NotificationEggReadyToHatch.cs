/*
 * Fires when the next egg in the hatch order finishes, and can be scheduled only while such an egg
 * exists.
 */
using System;

public sealed class NotificationEggReadyToHatch : NotificationBase
{
    public NotificationEggReadyToHatch()
    {
    }

    public override bool IsSchedulable
    {
        get
        {
            Egg egg = EggManager.get_egg_next_to_hatch();
            return (egg != null);
        }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_EGG_READY_TO_HATCH"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            Egg egg = EggManager.get_egg_next_to_hatch();
            double remaining = (egg != null) ? egg.SecondsRemaining : -1.0;
            if ((0.0 > remaining) || (MAX_SCHEDULE_TIME < remaining))
            {
                return DateTime.MinValue;
            }

            return Main.Date.AddSeconds(egg.SecondsRemaining).ToLocalTime();
        }
    }
}

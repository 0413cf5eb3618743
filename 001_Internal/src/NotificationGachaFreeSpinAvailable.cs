/*
 * Fires when the bronze gacha free spin comes off cooldown, and is schedulable only while that
 * cooldown is running.
 */
using System;

public sealed class NotificationGachaFreeSpinAvailable : NotificationBase
{
    public NotificationGachaFreeSpinAvailable()
    {
    }

    public override bool IsSchedulable
    {
        get
        {
            return ProductManager.ProductGachaBronze.IsFreeSpinOnCooldown;
        }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_GACHA_FREE_SPIN_AVAILABLE"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            // TimeAvailable is read as seconds counted from Main.BASE_DATE.
            return Main.BASE_DATE.AddSeconds(ProductManager.ProductGachaBronze.TimeAvailable).ToLocalTime();
        }
    }
}

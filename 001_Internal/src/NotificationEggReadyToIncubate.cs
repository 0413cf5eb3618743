/*
 * Reminds the player to incubate when at least one habitat holds an egg and no egg anywhere is
 * incubating, firing a fixed five minutes after the current time.
 */
using System;

public sealed class NotificationEggReadyToIncubate : NotificationBase
{
    public static readonly TimeSpan INTERVAL = TimeSpan.FromSeconds(5 * 60.0);

    public NotificationEggReadyToIncubate()
    {
    }

    public override bool IsSchedulable
    {
        get
        {
            HabitatType[] types = LineageManager.get_habitat_types();
            bool has_at_least_one_egg = false;
            bool has_at_least_one_incubating = false;
            Egg egg;
            for (int i = 0; i < types.Length; ++i)
            {
                egg = HabitatManager.get_egg(types[i]);
                if (egg == null)
                {
                    continue;
                }

                has_at_least_one_egg = true;
                // A single incubating egg in any habitat makes the whole check false.
                has_at_least_one_incubating |= egg.IsIncubating;
            }

            // Two habitats with idle eggs give true; habitats without eggs give false because
            // nothing needs incubating.
            return (has_at_least_one_egg && !has_at_least_one_incubating);
        }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_EGG_READY_TO_INCUBATE"); }
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            return (Main.Date + INTERVAL).ToLocalTime();
        }
    }
}

/*
 * Estimates when soft-currency income will cover the cheapest unlockable habitat in the active
 * lineage and fires then.
 */
using System;

public sealed class NotificationHabitatAffordable : NotificationBase
{
    public NotificationHabitatAffordable()
    {
    }

    public override bool IsSchedulable
    {
        // A return of zero covers every case where no wait is needed or none can be computed, so
        // all of them make this false.
        get { return (get_seconds_from_now() > 0.0); }
    }

    public override string Ticker
    {
        get { return Localization.Get("NOTIFICATION_HABITAT_AFFORDABLE"); }
    }

    /// <summary>
    /// Returns zero when income is not positive, no matching soft-currency habitat product exists,
    /// or the player can already afford it.
    /// </summary>
    private static double get_seconds_from_now()
    {
        double production_rate = HabitatManager.ProfitPerSecondNoTimedBonus;
        if (production_rate <= 0.0)
        {
            return 0.0;
        }

        HabitatType habitat_type = HabitatManager.get_min_habitat_unlockable(LineageManager.ActiveLineageType);
        // Matches only the soft-currency product for that habitat type.
        ProductHabitat product = ProductManager.get<ProductHabitat>(x => (x.HabitatType == habitat_type) && (x.ProductType == ProductType.HabitatSoft));
        if (product == null)
        {
            return 0.0;
        }

        double habitat_price = product.Price.Amount;
        double amount_to_afford = habitat_price - CurrencyManager.get_amount(CurrencyType.Soft);
        if (amount_to_afford <= 0.0)
        {
            return 0.0;
        }

        // Example: price 1000, balance 400 and 20 per second gives 600 / 20 = 30 seconds.
        return (amount_to_afford / production_rate);
    }

    protected override DateTime DateToFireWithoutDelay
    {
        get
        {
            double time = get_seconds_from_now();
            if ((0.0 > time) || (MAX_SCHEDULE_TIME < time))
            {
                return DateTime.MinValue;
            }

            return Main.Date.AddSeconds(time).ToLocalTime();
        }
    }
}

/*
 * Premium product that speeds up the hatching of one assigned egg. assign stores the egg and calls
 * refresh, which sets the price from the egg's remaining seconds with any perk discount and then
 * rebuilds the display text. finalize_purchase charges that price, accelerates the egg and then
 * runs the base purchase, which raises the static event.
 */
using System;
using UnityEngine;

public class ProductEggAccelerate : ProductStandard
{
    #region EVENTS
    public static event Action<ProductEggAccelerate, ValidationBehavior> on_product_egg_accelerate_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public Egg Egg { get; private set; }
    public override double Amount { get { return 1; } }
    public override string ConfirmDescription_00 { get { return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_EGG_ACCELERATE", m_display_name_localized); } }
    public override string ConfirmDescription_01 { get { return string.Empty; } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductEggAccelerate; } }
    public EggType EggType { get { return Egg != null ? Egg.EggType : EggType.Invalid; } }
    public override bool IsAvailable { get { return true; } }
    #endregion PROPERTIES

    #region METHODS
    public void assign(Egg egg)
    {
        Egg = egg;

        refresh();
    }

    public override void finalize_purchase(params object[] args)
    {
        // If the price cannot be charged, the egg is left untouched and no event is raised.
        if (!finalize_purchase_price(Price, args))
        {
            return;
        }

        Egg.accelerate_hatch(AccelerationType.Product);

        base.finalize_purchase(args);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = Localization.Get("DISPLAY_NAME_PRODUCT_EGG_ACCELERATE");
    }

    public override void refresh()
    {
        set_price();
        localize_strings();
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_egg_accelerate_purchased_event != null)
        {
            on_product_egg_accelerate_purchased_event(this, source);
        }
    }

    private double calculate_price_amount()
    {
        // The flag is cleared on every calculation, so it only stays true when the current perk
        // value actually discounts the price.
        IsAffectedByPerk = false;

        if (Egg == null)
        {
            return 0;
        }

        double max_price = ABVariables.EGG_ACCELERATE_PRICE.Value;
        // The interval and exponent are floored at 1, so a zero tuning value cannot divide by zero
        // or raise the root above the square root.
        double interval = Math.Max(1, ABVariables.EGG_ACCELERATE_TIME_INTERVAL.Value);
        double exponent = Math.Max(1, ABVariables.EGG_ACCELERATE_EXPONENT.Value);
        // Example: 3600 seconds remaining, interval 100 and exponent 2 give √36 = 6, capped at the
        // configured maximum price.
        double amount = Math.Min(max_price, Math.Pow(Egg.SecondsRemaining / interval, 1 / exponent));

        double perk_value = PerkManager.get_total_value(PerkType.PriceProduct, ProductType.EggAccelerate);
        // Only perk values strictly between 0 and 1 count as a discount multiplier. For example, 6
        // × 0.8 = 4.8, which rounds up to 5.
        if (perk_value > 0 && perk_value < 1)
        {
            amount *= perk_value;
            IsAffectedByPerk = true;
        }

        return Math.Ceiling(amount);
    }

    private void set_price()
    {
        // The price is reset to INVALID first, so a product with no egg never keeps an earlier
        // egg's price.
        m_price = CurrencyDelta.INVALID;

        if (Egg == null)
        {
            return;
        }

        m_price = new CurrencyDelta(CurrencyType.Premium, calculate_price_amount(), CurrencySource.ProductEggAccelerate);
    }
    #endregion METHODS
}

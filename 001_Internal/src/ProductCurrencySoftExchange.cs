/*
 * Sells the soft currency a player is short of, priced in premium currency. Setting Shortfall
 * recomputes the premium price through get_currency_premium_conversion. That method scales the
 * shortfall against habitat profit per second and two tuning values, then caps the result at the
 * premium amount of the vanilla IAP product in the tier-five price tier. At purchase time the
 * delta is set to the shortfall in the active lineage's soft currency before the base purchase
 * runs.
 */
using System;
using UnityEngine;

public class ProductCurrencySoftExchange : ProductStandardCurrency
{
    #region FIELDS
    private const double DEFAULT_PRICE = 350;
    private const PriceTier PRICE_TIER_CAP = PriceTier.Five;
    /// <summary>
    /// Holds the conversion cap; double.MaxValue means it has not been loaded yet. It is filled
    /// once from the tier-five product and then kept for every instance.
    /// </summary>
    private static double s_max_currency_conversion = double.MaxValue;
    private double m_shortfall;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductCurrencySoftExchange, ValidationBehavior> on_product_currency_soft_exchange_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public override double Amount { get { return 0; } }
    public override string ConfirmDescription_00 { get { return string.Empty; } }
    public override string ConfirmDescription_01 { get { return string.Empty; } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductCurrencySoftExchange; } }
    public override bool IsAvailable { get { return true; } }
    public double Shortfall
    {
        get
        {
            return m_shortfall;
        }
        set
        {
            // An unchanged value returns early and leaves m_price as it was, so assigning the
            // current value never rebuilds the price.
            if (value == m_shortfall)
            {
                return;
            }

            m_shortfall = value;

            // A shortfall of zero or less, or a cap that cannot be loaded, yields a price amount
            // of -1.
            double price = get_currency_premium_conversion(m_shortfall);
            m_price = new CurrencyDelta(CurrencyType.Premium, price, CurrencySource.ProductCurrencySoftExchange);
        }
    }
    #endregion PROPERTIES

    #region METHODS

    #region STATIC METHODS
    public static double get_currency_premium_conversion(double shortfall)
    {
        // A non-positive shortfall returns -1 before the cap lookup or any math runs.
        if (shortfall <= 0)
        {
            return -1;
        }

        if (s_max_currency_conversion == double.MaxValue)
        {
            // If no tier-five product is found, the cap stays at MaxValue and the lookup is
            // retried on the next call.
            ProductCurrencyPremium[] products = ProductManager.get_products_iap_vanilla();
            ProductCurrencyPremium product = CollectionHelper.find(products, x => { return x.PriceTier == PRICE_TIER_CAP; });

            if (product != null)
                s_max_currency_conversion = product.get_amount(CurrencyType.Premium);
            else
                return -1;
        }

        double exponent = ABVariables.PRODUCT_CURRENCY_SOFT_EXCHANGE_CONVERSION_EXPONENT.Value;
        double range = ABVariables.PRODUCT_CURRENCY_SOFT_EXCHANGE_CONVERSION_SECONDS.Value;
        // Profit is floored at 1, so zero or negative profit never divides by zero.
        double divisor = Math.Max(1, HabitatManager.ProfitPerSecondNoTimedBonus);

        // Example: shortfall 3600, profit 10/s, range 36 and exponent 2 give (3600/10/36)^(1/2) =
        // √10 ≈ 3.16.
        double conversion = Math.Pow(shortfall / divisor / range, 1 / exponent);

        // The value is rounded up and clamped between 1 and the cap, so 3.16 becomes 4.
        return Math.Max(1, Math.Min(s_max_currency_conversion, Math.Ceiling(conversion)));
    }
    #endregion STATIC METHODS

    #region INSTANCE METHODS
    public override void finalize_purchase(params object[] args)
    {
        // The delta is built from Shortfall when the purchase completes, so a later change to
        // Shortfall does not alter a finished purchase.
        Delta = new CurrencyDelta(LineageManager.ActiveCurrencySoft, Shortfall, CurrencySource);

        base.finalize_purchase(args);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[CurrencyType.Soft];
    }

    public override void refresh()
    {
        localize_strings();
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_currency_soft_exchange_purchased_event != null)
        {
            on_product_currency_soft_exchange_purchased_event(this, source);
        }
    }
    #endregion INSTANCE METHODS

    #endregion METHODS
}

/*
 * Sells a hybrid egg for a fixed premium price, set in setup from a tuning value and floored at 1.
 * The product is available only once Statistics records at least one hybrid egg box; until then
 * the unavailable text shows how many steps are left. A purchase charges the price, bumps a saved
 * purchase counter, creates the egg and hands it to the base purchase.
 * send_product_purchased_event later reads the egg back from its arguments.
 */
using System;
using UnityEngine;

public class ProductEggHybrid : ProductStandard
{
    #region CONSTANTS
    private const string SAVE_KEY_NUM_PURCHASES = "ProductEggHybrid::NumPurchases";
    #endregion CONSTANTS

    #region EVENTS
    public static event Action<ProductEggHybrid, Egg, ValidationBehavior> on_product_egg_hybrid_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public override double Amount { get { return 1; } }
    public override string ConfirmDescription_00 { get { return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_EGG_HYBRID", m_display_name_localized); } }
    public override string ConfirmDescription_01 { get { return string.Empty; } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductEggHybrid; } }
    public override bool IsAvailable
    {
        get
        {
            // Availability is defined as having no unavailable text, so the two stay in step.
            string warning = get_unavailable_text();

            return string.IsNullOrEmpty(warning);
        }
    }
    #endregion PROPERTIES

    #region METHODS
    public override string get_unavailable_text()
    {
        int num_progress = 0;
        int num_goal = 0;
        EggManager.get_egg_hybrid_progress(out num_progress, out num_goal);

        if (Statistics.get_num_egg_boxes(EggType.Hybrid) == 0)
        {
            // The remaining count is goal minus progress; for example, a goal of 10 with progress
            // 7 shows 3.
            return Localization.Format("DESCRIPTION_PRODUCT_EGG_HYBRID_LOCKED", num_goal - num_progress);
        }

        return string.Empty;
    }

    public override void finalize_purchase(params object[] args)
    {
        if (!finalize_purchase_price(Price, args))
        {
            return;
        }

        // The saved purchase count is incremented only after the price has been charged.
        SaveSystem.set_int(SAVE_KEY_NUM_PURCHASES, SaveSystem.get_int(SAVE_KEY_NUM_PURCHASES) + 1);
        Egg egg = EggManager.create_egg(EggType.Hybrid, EggSource.Product);
        // The new egg is passed along in the base call's arguments; send_product_purchased_event
        // reads an Egg from its args to include in the event.
        base.finalize_purchase(egg, args);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = StringCache.DISPLAY_NAMES_EGG_TYPE[EggType.Hybrid];
    }

    public override void refresh()
    {
        localize_strings();
    }

    public override void setup()
    {
        base.setup();

        // The price is floored at 1, so a zero tuning value still charges one premium unit.
        m_price = new CurrencyDelta(CurrencyType.Premium, Math.Max(1, ABVariables.PRODUCT_EGG_HYBRID_PRICE_PREMIUM.Value), CurrencySource.ProductEggHybrid);
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        Egg egg = args.get<Egg>();
        if (on_product_egg_hybrid_purchased_event != null)
        {
            on_product_egg_hybrid_purchased_event(this, egg, source);
        }
    }
    #endregion METHODS
}

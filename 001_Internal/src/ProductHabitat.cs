/*
 * A product that unlocks its serialized habitat type. The price keeps the currency type of the
 * serialized m_price, and the amount is supplied by callers through setup_price. A purchase
 * charges the price, unlocks the habitat and then runs the base purchase, which raises the static
 * event.
 */
using System;
using UnityEngine;

public class ProductHabitat : ProductStandard
{
    #region FIELDS
    [SerializeField]
    private HabitatType m_habitat_type = HabitatType.Invalid;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductHabitat, ValidationBehavior> on_product_habitat_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public override double Amount { get { return 1; } }
    public override string ConfirmDescription_00 { get { return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_HABITAT", StringHelper.build_string(Price)); } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductHabitat; } }
    public HabitatType HabitatType { get { return m_habitat_type; } }
    public override bool IsAvailable { get { return true; } }
    #endregion PROPERTIES

    #region METHODS
    #region OVERRIDES
    public override void finalize_purchase(params object[] args)
    {
        if (!finalize_purchase_price(args))
        {
            return;
        }

        // The habitat is unlocked only after the charge succeeds.
        HabitatManager.unlock_habitat(HabitatType);

        base.finalize_purchase(args);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = StringCache.DISPLAY_NAMES_HABITAT_TYPE[m_habitat_type];
    }

    public override void refresh()
    {
        // Refresh clears the perk flag and applies no perk, so the price stays as setup_price last
        // set it.
        IsAffectedByPerk = false;
        localize_strings();
    }

    public void setup_price(double amount)
    {
        // Keeps the existing currency type, replaces only the amount and tags the price with this
        // product's source.
        m_price = new CurrencyDelta(m_price.CurrencyType, amount, CurrencySource);
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_habitat_purchased_event != null)
        {
            on_product_habitat_purchased_event(this, source);
        }
    }
    #endregion OVERRIDES
    #endregion METHODS
}

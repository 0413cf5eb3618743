/*
 * A product that unlocks one more socket in its serialized habitat for a fixed premium price taken
 * from a tuning value. It is available only when habitat upgrades are unlocked and that habitat
 * still has a locked socket. A purchase charges the price, unlocks one socket and runs the base
 * purchase.
 */
using System;
using UnityEngine;

public class ProductHabitatSocket : ProductStandard
{
    #region FIELDS
    [SerializeField]
    private HabitatType m_habitat_type = HabitatType.Invalid;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductHabitatSocket, ValidationBehavior> on_product_habitat_socket_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public override double Amount { get { return 1; } }
    public override string ConfirmDescription_00 { get { return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_HABITAT_SOCKET", StringHelper.build_string(Price)); } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductHabitatSocket; } }
    public HabitatType HabitatType { get { return m_habitat_type; } }
    /// <summary>
    /// For example, a habitat with zero locked sockets makes the product unavailable even when
    /// upgrades are unlocked.
    /// </summary>
    public override bool IsAvailable { get { return HabitatManager.IsHabitatUpgradeUnlocked && HabitatManager.get_num_sockets_locked(m_habitat_type) > 0; } }
    #endregion PROPERTIES

    #region METHODS
    public override void setup()
    {
        // The price is assigned before base.setup() rather than after, so base setup already runs
        // with this premium price in place.
        m_price = new CurrencyDelta(CurrencyType.Premium, ABVariables.PRODUCT_HABITAT_SOCKET_PRICE_PREMIUM.Value, CurrencySource);
        base.setup();
    }

    #region OVERRIDES
    public override void finalize_purchase(params object[] args)
    {
        if (!finalize_purchase_price(args))
        {
            return;
        }

        // Each successful charge unlocks exactly one socket.
        HabitatManager.unlock_socket(HabitatType);

        base.finalize_purchase(args);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = StringCache.DISPLAY_NAMES_HABITAT_TYPE[m_habitat_type];
    }

    public override void refresh()
    {
        // Refresh clears the perk flag and applies no perk, so the fixed price set in setup is
        // kept.
        IsAffectedByPerk = false;
        localize_strings();
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_habitat_socket_purchased_event != null)
        {
            on_product_habitat_socket_purchased_event(this, source);
        }
    }
    #endregion OVERRIDES
    #endregion METHODS
}

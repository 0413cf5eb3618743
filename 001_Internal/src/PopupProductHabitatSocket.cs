/*
 * Offers the product that unlocks a socket of one habitat type, and closes itself when it has
 * nothing left to sell. show reads the habitat type from its arguments and stores it before the
 * base show runs, so get_products and refresh_description can use it. On show start the popup
 * dismisses itself if no type was given or the habitat has no locked sockets. It also dismisses
 * after a purchase completes, or when any socket unlock event fires while its listener is
 * registered.
 */
using UnityEngine;

public class PopupProductHabitatSocket : PopupProducts
{       
    private HabitatType m_habitat_type = HabitatType.Invalid;

    protected override UISource UISourceDismiss { get { return UISource.PopupProductHabitatSocketButtonDismiss; } }

    #region Main
    public override void on_purchase_complete(ProductBase product)
    {
        dismiss(UISource.PopupProductHabitatSocketPurchaseComplete);
    }
    public override void show(params object[] args)
    {
        // Only calls with more than one argument go on to show; the habitat type is read from them
        // and falls back to Invalid.
        if (args.Length > 1)
        {
            invoke_show(ZooHelper.get_enum<HabitatType>(args, HabitatType.Invalid), args);
        }
        else
        {
        }
    }
    #endregion

    #region Button Click Events
    #endregion

    #region Listener Registration
    protected override void add_listeners()
    {
        base.add_listeners();
        HabitatManager.on_habitat_socket_unlocked_event += on_habitat_socket_unlocked_listener;
    }
    protected override void remove_listeners()
    {
        base.remove_listeners();
        HabitatManager.on_habitat_socket_unlocked_event -= on_habitat_socket_unlocked_listener;
    }
    #endregion

    #region Refresh
    protected override void get_products()
    {
        // A single product is offered: the socket product whose habitat type matches the stored
        // one.
        ProductHabitatSocket product = ProductManager.get<ProductHabitatSocket>(x => x.HabitatType == m_habitat_type);
        m_products = new ProductBase[] { product };
    }
    protected override void on_show_start()
    {
        base.on_show_start();

        if (m_habitat_type == HabitatType.Invalid)
        {
            dismiss(UISource.NullReference);
            return;
        }
        if (HabitatManager.get_num_sockets_locked(m_habitat_type) <= 0)
        {
            dismiss(UISource.PopupProductHabitatSocketZeroLockedSockets);
            return;
        }
    }
    protected override void refresh_description()
    {
        UIHelper.set_loc(m_label_description, "DESCRIPTION_UNLOCK_HABITAT_SOCKET", StringCache.DISPLAY_NAMES_HABITAT_TYPE[m_habitat_type]);
    }
    #endregion

    #region Helper
    private void invoke_show(HabitatType habitat_type, params object[] args)
    {
        m_habitat_type = habitat_type;
        base.show(args);
    }
    #endregion

    #region Event Listeners
    private void on_habitat_socket_unlocked_listener(HabitatType obj)
    {
        dismiss(UISource.PopupProductHabitatSocketUnlock);
    }
    #endregion
}

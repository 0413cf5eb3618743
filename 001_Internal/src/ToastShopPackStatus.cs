using UnityEngine;

public class ToastShopPackStatus : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastShopPackStatus::TimeDismissed";

    [SerializeField]
    private UILabel m_label_timer;

    // determines if the toast displays due to connection or reward grant
    private bool m_is_new_session;

    // determines if the toast is shown after the shop has been opened for the first time
    private bool m_is_shop_viewed;

    // after the shop is viewed do not display until the pack should be cycled
    private double m_time_new_products = 1e+308;

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        ScreenManager.show<ScreenShop>(ProductTypeIAP.PackPriceOne_00, UISource.ToastShopPackStatus);
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        if (!ProductManager.IsPremiumPackAvailable) {
            return false;
        }
        // Before the shop is viewed the toast shows once per session; afterwards it waits until
        // the current pack cycle has run out.
        return (m_is_shop_viewed) ? Main.CurrentTime > m_time_new_products : m_is_new_session;
    }

    public override void setup() {
        base.setup();
        // determines whether to display the toast or not based on session data
        m_is_new_session = true;
        m_is_shop_viewed = false;
        // Absolute time at which the current packs expire: with 3600 seconds left at time 1000,
        // the toast may reappear after 4600.
        m_time_new_products = ProductManager.SecondsRemainingPacks + Main.CurrentTime;
    }

    public override void refresh() {
        base.refresh();
        start_timer(m_label_timer, ProductManager.SecondsRemainingPacks);
    }

    protected override void add_listeners() {
        base.add_listeners();
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
    }

    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        // prevent toast from appearing again on this session if dismissed
        m_is_new_session = false;
        // allow toast to appear again if dismissed after opening the shop onece
        m_time_new_products = ProductManager.SecondsRemainingPacks + Main.CurrentTime;
    }

    /// <summary>
    /// Only closing the shop counts as a view; any other screen being dismissed is ignored.
    /// </summary>
    private void on_screen_dismiss_listener(ScreenBase screen) {
        if (!(screen is ScreenShop)) return;
        m_is_shop_viewed = true;
        m_time_new_products = ProductManager.SecondsRemainingPacks + Main.CurrentTime;
    }
}

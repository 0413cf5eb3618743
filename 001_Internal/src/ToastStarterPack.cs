/*
 * Toast that opens the starter pack popup for the current starter product, shown only while a
 * starter pack is available and refreshing it yields a valid product type.
 */
using UnityEngine;

public class ToastStarterPack : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastStarterPack::TimeDismissed";

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        TimeDismissed = Main.CurrentTime;
        PopupManager.show<PopupStarterPack>(StarterPack.Product, UISource.ToastStarterPack);
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        if (!StarterPack.IsAvailable) {
            return false;
        }
        // A first check with no stored dismissal only records the time, so the toast is not shown
        // yet.
        if (TimeDismissed == 0) {
            TimeDismissed = Main.CurrentTime;
            return false;
        }
        StarterPack.refresh_product();
        return StarterPack.ProductType != ProductTypeIAP.Invalid;
    }
}

/// <summary>
/// Toast promoting the Tapjoy incentive, relevant only for connected players at level 5 or above
/// for whom has_amount reports less than 10 premium currency; a click shows the Tapjoy tutorial
/// while it is incomplete and otherwise redirects to the incentive.
/// </summary>
public class ToastTapjoy : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastTapjoy::TimeDismissed";
    private const double TOAST_COOLDOWN = 600.0;            // in seconds
    private const double TOAST_COOLDOWN_IAP = 604800.0;     // in seconds
    private const float TOAST_TIME_ON = 60f;                // in seconds

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        // The first click after the toast appears only shows the tutorial; the redirect needs a
        // later click once the tutorial is complete.
        if (!TutorialManager.is_complete<TutorialTapjoy_01>()) {
            TutorialManager.show<TutorialTapjoy_01>();
            return;
        }
        UIManager.incent_redirect(HUD.Toaster, IncentType.Tapjoy);
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        if (!NetworkStateManager.isConnected) {
            return false;
        }
        if (CurrencyManager.has_amount(CurrencyType.Premium, 10.0)) {
            return false;
        }
        return PlayerManager.Level >= 5;
    }
}

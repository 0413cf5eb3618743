/*
 * Announces a premium currency sale with a countdown read from
 * CurrencyPremiumSale.SecondsRemaining. It shows once for each pending flag, its Get button opens
 * the shop on one fixed product, and it dismisses itself when the timer ends.
 */
using UnityEngine;

public class PopupCurrencyPremiumSale : PopupBase
{
    #region Static
        public static bool IsPending { get; set; }

        public static bool show_if_pending(UISource source)
        {
            if (!IsPending)
            {
                return false;
            }

            PopupManager.show<PopupCurrencyPremiumSale>(source);
            // Cleared after showing, so show_if_pending returns false until the flag is set again.
            IsPending = false;
            return true;
        }
    #endregion

    #region Events
        public void on_get_click()
        {
            dismiss(UISource.PopupCurrencyPremiumSaleButtonGet);
            ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.PopupCurrencyPremiumSaleButtonGet);
        }
    #endregion

    #region Display
        protected override void on_show_start()
        {
            base.on_show_start();
            start_timer(m_label_timer);
        }
    #endregion

    #region Timer
        protected override double get_timer_seconds(UILabel label)
        {
            return CurrencyPremiumSale.SecondsRemaining;
        }

        protected override void on_timer_complete(UILabel label)
        {
            base.on_timer_complete(label);
            dismiss(UISource.PopupCurrencyPremiumSaleTimerComplete);
        }
    #endregion

    #region Fields
        [SerializeField] private UILabel m_label_timer;
    #endregion
}

/*
 * Grants a pending premium currency refund. show_if_pending shows the popup with Pending as the
 * amount and resets Pending to zero. show wraps the amount in a CurrencyDelta marked as a
 * push-notification refund. Claiming plays flyoffs, adds the currency and dismisses once the
 * flyoffs finish.
 */
using UnityEngine;

public class PopupCurrencyPremiumRefund : PopupBase
{
    #region Static
        public static int Pending { get; set; }

        public static bool show_if_pending(UISource source)
        {
            // A zero or negative pending amount shows nothing.
            if (Pending <= 0.0)
            {
                return false;
            }

            PopupManager.show<PopupCurrencyPremiumRefund>(Pending, source);
            Pending = 0;
            return true;
        }
    #endregion

    #region Events
        public override void show(params object[] args)
        {
            if (args.Length > 1)
            {
                invoke_show(ZooHelper.get_int(args, 0, -1)
                    , args);
            }
            else
            {
                DebugUtils.assert(false, "Amount must be supplied.");
            }
        }

        public void on_claim_click()
        {
            // Input is disabled first, so a second tap cannot add the refund again before the
            // delayed dismiss.
            disable_input(this);

            float flyoff_duration = FlyoffManager.show_currency_flyoffs(this, m_refund, 0.0f, m_flyoff_origin);
            // The currency is added as soon as the flyoffs start, not after they finish.
            CurrencyManager.add_amount(m_refund);

            wait_to_dismiss(flyoff_duration, UISource.PopupCurrencyPremiumRefundButtonClaim);
        }
    #endregion

    #region Display
        protected override void on_show_start()
        {
            base.on_show_start();
            UIHelper.set_value(m_label_refund, m_refund.Amount, 2);
        }
    #endregion

    #region Mutator
        private void invoke_show(int amount, params object[] args)
        {
            m_refund = new CurrencyDelta(CurrencyType.Premium, amount, CurrencySource.PushNotificationRefund);
            base.show(args);
        }
    #endregion

    #region Fields
        [SerializeField] private Transform m_flyoff_origin;
        [SerializeField] private UILabel m_label_refund;
        private CurrencyDelta m_refund;
    #endregion
}

/*
 * Keeps a subscription toast relevant while its premium currency can be collected; a click opens
 * the collect popup.
 */
using UnityEngine;

public class ToastCurrencyPremiumSubscriptionCollect : ToastBase
{
    const string SAVE_KEY_TIME_DISMISSED = "ToastCurrencyPremiumSubscriptionCollect::TimeDismissed";

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }
    
    public override void on_click()
    {
        base.on_click();
        PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>(UISource.ToastCurrencyPremiumSubscriptionCollect);
    }
    
    public override bool is_relevant()
    {
        if (m_remaining_wait > 0f)
        {
            // While the countdown runs, the toast stays relevant, even if collecting becomes
            // impossible.
            return true;
        }

        return CurrencyPremiumSubscription.CanCollect;
    }
}

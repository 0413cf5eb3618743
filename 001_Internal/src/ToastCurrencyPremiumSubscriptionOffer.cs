/*
 * Toast that opens the premium currency subscription offer popup on click and stays relevant while
 * its wait runs or while an available subscription has no time left.
 */
using UnityEngine;

public class ToastCurrencyPremiumSubscriptionOffer : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastPremiumSubscriptionOffer::TimeDismissed";

   #endregion

   #region Properties

   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override void on_click()
   {
      base.on_click();

      TimeDismissed = Main.CurrentTime;

      PopupManager.show<PopupCurrencyPremiumSubscriptionOffer>(UISource.ToastCurrencyPremiumSubscriptionOffer);
   }

   public override bool is_relevant()
   {
      if (m_remaining_wait > 0) return true;
      if (!CurrencyPremiumSubscription.IsAvailable) return false;

      // A remaining time of zero or less, such as an expired subscription, is what makes the offer
      // relevant.
      return CurrencyPremiumSubscription.SecondsRemaining <= 0;
   }

   #endregion
}

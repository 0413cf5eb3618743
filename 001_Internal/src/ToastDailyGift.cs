/*
 * Toast that opens the daily gift popup on click; outside its running wait it is relevant only
 * when DailyGiftManager.IsAvailable and PopupDailyGift.HasBeenShown are both true.
 */
using UnityEngine;

public class ToastDailyGift : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastDailyGift::TimeDismissed";

   #endregion

   #region Properties

   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override void on_click()
   {
      base.on_click();

      PopupManager.show<PopupDailyGift>(UISource.ToastDailyGift);
   }

   public override bool is_relevant()
   {
      if (m_remaining_wait > 0) return true;
      if (!DailyGiftManager.IsAvailable) return false;

      return PopupDailyGift.HasBeenShown;
   }

   #endregion
}

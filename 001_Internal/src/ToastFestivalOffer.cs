/*
 * Toast that, on click, stamps the current time as its dismiss time and opens the festival crates
 * popup; it is relevant while its wait runs or while the festival feature state is Active.
 */
using UnityEngine;

public class ToastFestivalOffer : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalOffer::TimeDismissed";

   #endregion

   #region Properties

   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override void on_click()
   {
      base.on_click();

      TimeDismissed = Main.CurrentTime;

      PopupManager.show<PopupFestivalCrates>(UISource.ToastFestivalOffer);
   }

   public override bool is_relevant()
   {
      if (m_remaining_wait > 0)
      {
         return true;
      }

      return FestivalManager.FeatureState == FeatureState.Active;
   }

   #endregion
}

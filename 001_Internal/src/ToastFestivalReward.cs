/*
 * Toast that opens the festival objectives screen on click. Outside its running wait, it is
 * relevant only while the festival is Active or Concluding and at least one reward is still
 * unclaimed.
 */
using UnityEngine;

public class ToastFestivalReward : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalReward::TimeDismissed";

   #endregion

   #region Properties

   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override void on_click()
   {
      base.on_click();

      ScreenManager.show<ScreenFestivalObjectives>(UISource.ToastFestivalReward);
   }

   public override bool is_relevant()
   {
      if (m_remaining_wait > 0)
      {
         return true;
      }

      FeatureState state = FestivalManager.FeatureState;
      // A Concluding festival still shows the toast as long as rewards remain to claim.
      return (state == FeatureState.Active || state == FeatureState.Concluding) && FestivalManager.NumUnclaimedRewards > 0;
   }

   #endregion
}

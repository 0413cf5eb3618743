using System.Collections;
using UnityEngine;

public class ToastEggHybrid : ToastBase
{
   #region Constants

   private const string SAVE_KEY_TIME_DISMISSED = "ToastEggHybrid::TimeDismissed";

   #endregion

   #region Variables

   [SerializeField] private UILabel m_label_progress   = null;
   [SerializeField] private UITexture m_texture_progress = null;
   [SerializeField] private float m_fill_speed = 0.0f;

   private Coroutine m_coroutine_fill = null;

   #endregion

   #region Properties

   /// <summary>
   /// Set by the toaster when an egg hatches and cleared when this toast starts dismissing, so each
   /// hatch gives one showing.
   /// </summary>
   public static bool IsPending { get; set; }

   public bool IsFilling { get { return m_coroutine_fill != null; } }
   protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

   #endregion

   #region Implementation

   public override bool is_relevant()
   {
      // Relevance stays true during the countdown and also while the fill animation runs, so the
      // queue never drops a toast mid-fill.
      if (m_remaining_wait > 0)
      {
         return true;
      }

      return IsPending || IsFilling;
   }

   public override void refresh()
   {
      base.refresh();

      int progress = 0;
      int requirement = 0;
      float percent = EggManager.get_egg_hybrid_progress(out progress, out requirement);

      UIHelper.set_value(m_label_progress, string.Format("{0}/{1}", progress, requirement));
      // Assumes the hybrid progress value lies in the 0 to 1 range used by fillAmount.
      m_texture_progress.fillAmount = percent;
   }

   // Called from dismiss animation delegate.
   protected override void on_dismiss_start()
   {
      base.on_dismiss_start();

      IsPending = false;
   }

   // Called from show animation delegate.
   protected override void on_show_start()
   {
      base.on_show_start();

      TimeHelper.start_coroutine(this, fill_coroutine(), ref m_coroutine_fill);
   }

   private IEnumerator fill_coroutine()
   {
      int progress = 0;
      int requirement = 0;

      // Get target progress first to animate from last hybrid's start requirement to this's start requirement.

      // If we are filling a full egg (animation is cutting off at ring full), this is the 'true' progress.
      float target_progress = EggManager.get_egg_hybrid_progress(out progress, out requirement);

      // If we are filling a new egg, we need to fake to 100%, then fill to the correct place.
      float progress_current = EggManager.get_egg_hybrid_progress(out progress, out requirement, -1);
      // When the previous progress is higher than the current one, a new egg has begun; the ring
      // fills to 1.0 first instead of running backwards.
      if (target_progress < progress_current)
      {
         target_progress = 1.0f;
      }

      // Initialize.
      UIHelper.set_value(m_label_progress, string.Format("{0}/{1}", progress, requirement));
      m_texture_progress.fillAmount = progress_current;

      // Wait for target progress.
      while (progress_current <= target_progress)
      {
         // Waits one frame per step, and the time spent showing is not counted toward the fill.
         yield return null;

         // Don't fill while the show is in progress.
         if (IsShowInProgress)
         {
            continue;
         }

         // With a fill speed of 0.5, a full ring from 0 takes about 2 seconds; a speed of 0 never
         // finishes the loop.
         progress_current += Time.deltaTime * m_fill_speed;
         m_texture_progress.fillAmount = progress_current;
      }

      // The countdown starts only once filling ends, so the toast's display time is measured from
      // a complete ring.
      m_remaining_wait = SecondsActive;
      refresh();

      // Clearing the handle makes IsFilling false, which the toaster reads for its idle and
      // transition state.
      m_coroutine_fill = null;
   }

   #endregion
}

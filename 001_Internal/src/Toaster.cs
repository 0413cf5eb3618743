/*
 * Schedules toasts on three screen sides, with at most one active toast per side. Awake registers
 * each side's serialized toasts by type. Once the toaster shows, one coroutine per side polls its
 * toasts every two seconds while unlocked, and game events also request specific toasts. A request
 * either shows the toast or parks it in that side's queue, dismissing a weaker toast first when
 * needed. When dismiss tweens end, or a popup, board or screen closes, empty sides drain their
 * queue after a deferred call, showing the highest-priority toast that is still relevant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Toaster : UIBase
{
   #region Enumerations

   /// <summary>
   /// Invalid is -1, so Left, Right and Top take 0, 1 and 2; the side lookups give null or 0 for
   /// Invalid.
   /// </summary>
   public enum Side
   {
      Invalid = -1,
      Left,
      Right,
      Top,

   }

   #endregion

   #region Constants

   /// <summary>
   /// Added to Main.CurrentTime when a left or right toast shows or finishes dismissing; a show at
   /// time 100 blocks that side's other cooldown-respecting toasts until 105.
   /// </summary>
   private const double GLOBAL_COOLDOWN = 5.0f;
   /// <summary>
   /// Built once and reused by every polling coroutine to wait two seconds between passes.
   /// </summary>
   private static readonly YieldInstruction WAIT_FOR_POLL = new WaitForSeconds(2.0f);

   private const float POLL_RATE = 2.0f;
   private const string SAVE_KEY_IS_UNLOCKED = "Toaster::IsUnlocked";

   #endregion

   #region Variables

   /// <summary>
   /// Each side's toasts in inspector order; a polling pass walks them in this order and stops at
   /// the first successful request.
   /// </summary>
   [HideInInspector][SerializeField] private ToastBase[] m_toasts_left  = null;
   [HideInInspector][SerializeField] private ToastBase[] m_toasts_right = null;
   [HideInInspector][SerializeField] private ToastBase[] m_toasts_top   = null;

   [SerializeField] private TweenAlpha m_tween_alpha_background = null;
   [SerializeField] private UISprite m_faded_background         = null;

   /// <summary>
   /// Handles passed by ref to TimeHelper; each deferred callback clears its own handle, and
   /// on_stop_all_coroutines clears them all.
   /// </summary>
   private Coroutine m_wait_for_background      = null;
   private Coroutine m_wait_to_dequeue_left     = null;
   private Coroutine m_wait_to_dequeue_right    = null;
   private Coroutine m_wait_to_dequeue_top      = null;
   private Coroutine m_coroutine_request_left   = null;
   private Coroutine m_coroutine_request_right  = null;
   private Coroutine m_coroutine_request_top    = null;

   /// <summary>
   /// The toast shown on each side, or null; request_toast is the only place that assigns a toast
   /// here.
   /// </summary>
   private ToastBase m_toast_active_left  = null;
   private ToastBase m_toast_active_right = null;
   private ToastBase m_toast_active_top   = null;

   // Lock the cooldown so we can really keep the toasts separate.
   private double m_cooldown_left  = 0.0f;
   /// <summary>
   /// Top has no cooldown field, so get_cooldown yields 0 for Top.
   /// </summary>
   private double m_cooldown_right = 0.0f;

   /// <summary>
   /// Reference count of callers wanting the faded background; only the 0 to 1 and 1 to 0 steps
   /// change anything, so nested on/off pairs act only at their outer ends.
   /// </summary>
   private int m_faded_background_requests = 0;

   /// <summary>
   /// One toast per concrete type, filled in Awake; a later toast of the same type replaces an
   /// earlier one.
   /// </summary>
   private Dictionary<System.Type, ToastBase> m_toasts     = new Dictionary<System.Type, ToastBase>();
   /// <summary>
   /// Pending toasts per side; entries are added without duplicates and the list is re-sorted by
   /// Priority each time it drains.
   /// </summary>
   private List<ToastBase> m_toast_queue_left  = new List<ToastBase>(3);
   private List<ToastBase> m_toast_queue_right = new List<ToastBase>(3);
   private List<ToastBase> m_toast_queue_top   = new List<ToastBase>(3);

   #endregion

   #region Properties

   /// <summary>
   /// Persisted flag that gates only the polling coroutines; event-driven requests do not check it.
   /// </summary>
   public static bool IsUnlocked
   {
      get { return SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED, false); }
      set { SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED, value); }
   }

   #endregion

   #region Interface

   public void faded_background_on()
   {
      // Only the first request starts the fade; with two callers the count reaches 2 and the
      // second call returns here.
      if (++m_faded_background_requests != 1)
      {
         return;
      }

      // Cancels a pending hide from an earlier fade-out, which would otherwise deactivate the
      // background partway through this fade-in.
      if (m_wait_for_background != null)
      {
         StopCoroutine(m_wait_for_background);
         m_wait_for_background = null;
      }

      NGUITools.SetActive(m_faded_background, true);
      m_tween_alpha_background.ResetToBeginning();
      m_tween_alpha_background.PlayForward();
   }

   public void faded_background_off()
   {
      // An unbalanced off call is ignored, so the count stays at zero or above.
      if (m_faded_background_requests == 0)
      {
         return;
      }

      if (--m_faded_background_requests != 0)
      {
         return;
      }

      m_tween_alpha_background.PlayReverse();
      // The sprite is deactivated only once the reverse tween's duration has passed, in
      // on_wait_for_background_complete.
      TimeHelper.wait_to_call(this, on_wait_for_background_complete, ref m_wait_for_background, m_tween_alpha_background.duration);
   }

   public T get<T>() where T : ToastBase
   {
      ToastBase toast = null;
      // Lookup is by the exact registered type, so asking for a base type of a registered toast
      // yields null.
      m_toasts.TryGetValue(typeof(T), out toast);

      return toast as T;
   }

   public Transform get_flyoff_destination<T>() where T : ToastBase
   {
      T toast = this.get<T>();
      return toast != null ? toast.FlyoffDestination : null;
   }

   public Transform get_flyoff_origin<T>() where T : ToastBase
   {
      T toast = this.get<T>();
      return toast != null ? toast.FlyoffOrigin : null;
   }

   /// <summary>
   /// Side.Invalid and any other value yield null.
   /// </summary>
   public ToastBase get_toast_active(Side side)
   {
      switch (side)
      {
         case Side.Left:
         {
            return m_toast_active_left;
         }
         case Side.Right:
         {
            return m_toast_active_right;
         }
         case Side.Top:
         {
            return m_toast_active_top;
         }
      }

      return null;
   }

   public bool is_active<T>() where T : ToastBase
   {
      T toast = get<T>();
      // The toast must be idle and relevant, and must also occupy one of the three active slots.
      if (toast == null || !toast.IsIdle || !toast.is_relevant())
      {
      	return false;
      }

      return toast == m_toast_active_left || toast == m_toast_active_right || toast == m_toast_active_top;
   }

   public bool is_idle<T>() where T : ToastBase
   {
      T toast = this.get<T>();
      if (toast == null || !toast.is_relevant())
      {
         return false;
      }

      // A filling egg-hybrid toast counts as busy even when its base state reports idle.
      ToastEggHybrid toast_egg_hybrid = toast as ToastEggHybrid;
      if (toast_egg_hybrid != null && toast_egg_hybrid.IsFilling)
      {
         return false;
      }

      return toast.IsIdle;
   }

   public bool is_transitioning<T>() where T : ToastBase
   {
      T toast = this.get<T>();
      if (toast == null || !toast.is_relevant())
      {
         return false;
      }

      // Mirrors is_idle: the fill animation counts as a transition even after the base tweens
      // finish.
      ToastEggHybrid toast_egg_hybrid = toast as ToastEggHybrid;
      if (toast_egg_hybrid != null && toast_egg_hybrid.IsFilling)
      {
         return true;
      }

      return toast.IsTransitioning;
   }

   public override void on_stop_all_coroutines()
   {
      base.on_stop_all_coroutines();

      // After the base call, every handle is reset so the next start_coroutine or wait_to_call
      // begins from an empty field.
      m_coroutine_request_left   = null;
      m_coroutine_request_right  = null;
      m_coroutine_request_top    = null;
      m_wait_for_background      = null;
      m_wait_to_dequeue_left     = null;
      m_wait_to_dequeue_right    = null;
      m_wait_to_dequeue_top      = null;
   }

   protected override void add_listeners()
   {
      base.add_listeners();

      // Each subscription has a matching removal in remove_listeners; event requests go through
      // request_toast and face the same checks as polling.
      Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
      Egg.on_egg_hatched_event += on_egg_hatched_listener;
      FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
      LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
      LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;
      PopupBase.on_popup_show_event += on_popup_show_listener;
      PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
      ScreenBase.on_screen_show_event += on_screen_show_listener;
      ToastBase.on_toast_tweens_dismiss_event += on_toast_tweens_dismiss_listener;
      TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
      WidgetBoard.on_widget_board_dismiss_event += on_widget_board_dismiss_listener;
      WidgetBoard.on_widget_board_show_event += on_widget_board_show_listener;
   }

   protected override void remove_listeners()
   {
      base.remove_listeners();

      Achievement.on_achievement_tier_complete_event -= on_achievement_tier_complete_listener;
      Egg.on_egg_hatched_event -= on_egg_hatched_listener;
      FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
      LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
      LuckyEventManager.on_lucky_event_available_event -= on_lucky_event_available_listener;
      PopupBase.on_popup_show_event -= on_popup_show_listener;
      PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
      ScreenBase.on_screen_show_event -= on_screen_show_listener;
      ToastBase.on_toast_tweens_dismiss_event -= on_toast_tweens_dismiss_listener;
      TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
      WidgetBoard.on_widget_board_dismiss_event -= on_widget_board_dismiss_listener;
      WidgetBoard.on_widget_board_show_event -= on_widget_board_show_listener;
   }

   // Called from dismiss animation delegate.
   protected override void on_dismiss_start()
   {
      base.on_dismiss_start();

      // Hide toast that are currently in display.
      foreach (KeyValuePair<System.Type, ToastBase> pair in m_toasts)
      {
         // Every registered toast is dismissed and deactivated here, active or not; queues and
         // cooldowns are kept.
         pair.Value.dismiss(UISource.Toaster);

         NGUITools.SetActive(pair.Value, false);
      }

      m_toast_active_left  = null;
      m_toast_active_right = null;
      m_toast_active_top  = null;
   }

   // Called from show animation delegate.
   protected override void on_show_start()
   {
      base.on_show_start();

      // One polling coroutine per side, each with its own handle field.
      TimeHelper.start_coroutine(this, request_toast_coroutine(Side.Left), ref m_coroutine_request_left);
      TimeHelper.start_coroutine(this, request_toast_coroutine(Side.Right), ref m_coroutine_request_right);
      TimeHelper.start_coroutine(this, request_toast_coroutine(Side.Top), ref m_coroutine_request_top);
   }

   private void enqueue_toast(ToastBase toast)
   {
      List<ToastBase> queue = get_queue(toast.Side);
      // A toast already waiting in its side's queue is not added again.
      queue.add_unique(toast);
   }

   // Returns true if we send a toast out.
   private bool dequeue_toast(Side side)
   {
      List<ToastBase> queue = get_queue(side);
      // Toasts that are no longer relevant are dropped first; if none remain, nothing is sent and
      // false is returned.
      queue.RemoveAll(x => !x.is_relevant());
      if (queue.Count == 0)
      {
         return false;
      }

      // The ascending sort puts the highest Priority last, and the toast at the end is requested;
      // priorities 1, 5, 3 sort to 1, 3, 5 and 5 goes out. If it still cannot show, request_toast
      // queues it again.
      queue.Sort((x, y) => x.Priority.CompareTo(y.Priority));
      return request_toast(queue.pop(-1));
   }

   private double get_cooldown(Side side)
   {
      switch (side)
      {
         case Side.Left:
         {
            return m_cooldown_left;
         }
         case Side.Right:
         {
            return m_cooldown_right;
         }
      }

      // Top and Invalid have no cooldown and fall through to 0.
      return 0.0f;
   }

   private List<ToastBase> get_queue(Side side)
   {
      switch (side)
      {
         case Side.Top:
         {
            return m_toast_queue_top;
         }
         case Side.Left:
         {
            return m_toast_queue_left;
         }
         case Side.Right:
         {
            return m_toast_queue_right;
         }
      }

      return null;
   }

   private bool can_show_toast(ToastBase toast)
   {
      if (toast == null || toast.IsOnCooldown)
      {
         return false;
      }

      ToastBase toast_active = get_toast_active(toast.Side);
      // An equal-priority active toast also blocks, so a newcomer can only displace a strictly
      // lower-priority one.
      if (toast_active != null && toast_active.Priority >= toast.Priority)
      {
         return false;
      }

      double cooldown = get_cooldown(toast.Side);
      // IgnoreCooldown skips only the per-side timer, not the toast's own IsOnCooldown checked
      // above.
      if (!toast.IgnoreCooldown && Main.CurrentTime < cooldown)
      {
         return false;
      }

      // Any open popup or tutorial, loading, a busy map or a busy bottom board defers the toast,
      // and request_toast puts it in the queue.
      if (PopupManager.is_any_active() || TutorialManager.is_any_active())
      {
         return false;
      }

      if (UIManager.IsLoading || !ScreenMap.IsMapIdle)
      {
         return false;
      }

      if (!HUD.Bottom.is_idle<WidgetBoard>())
      {
         return false;
      }

      return toast.is_relevant();
   }

   private void on_wait_for_background_complete()
   {
      m_wait_for_background = null;
      NGUITools.SetActive(m_faded_background, false);
   }

   private bool request_toast<T>() where T : ToastBase
   {
      return request_toast(this.get<T>());
   }

   private bool request_toast(ToastBase toast)
   {
      if (toast == null)
      {
         return false;
      }

      ToastBase toast_active = get_toast_active(toast.Side);
      // Requesting the toast already shown counts as success and changes nothing.
      if (toast == toast_active)
      {
         return true;
      }

      if (!can_show_toast(toast))
      {
         // A toast that fails a check waits in its side's queue until a later drain retries it.
         enqueue_toast(toast);
         return false;
      }

      List<ToastBase> queue = get_queue(toast.Side);
      if (toast_active != null)
      {
         // Make sure the higher priority toast displays, and we need to know if the previous toast is still valid.
         if (toast_active.Priority < toast.Priority || !toast_active.is_relevant())
         {
            // The newcomer is queued and the old toast dismissed; when the old toast's dismiss
            // tweens end, on_toast_tweens_dismiss_listener drains the queue and can show the
            // newcomer.
            enqueue_toast(toast);
            toast_active.dismiss(UISource.Toaster);
            return false;
         }
      }

      // We need a count here to avoid duplicates if it was enqueued during the process of dismissing.
      if (queue.Contains(toast))
      {
         // Draining re-sorts the queue, so a higher-priority queued toast may be shown instead of
         // this one.
         return dequeue_toast(toast.Side);
      }

      if (toast.Side == Side.Left)
      {
         m_toast_active_left = toast;
         m_toast_active_left.show();
         // The left and right sides start the global cooldown at show time; top gets none.
         m_cooldown_left = Main.CurrentTime + GLOBAL_COOLDOWN;
      }
      else if (toast.Side == Side.Right)
      {
         m_toast_active_right = toast;
         m_toast_active_right.show();
         m_cooldown_right = Main.CurrentTime + GLOBAL_COOLDOWN;
      }
      else if (toast.Side == Side.Top)
      {
         m_toast_active_top = toast;
         m_toast_active_top.show();
      }

      return true;
   }

   private void on_ui_show()
   {
      // Toasts marked DismissByPopup are queued before dismissal so they can come back once the UI
      // closes; other toasts stay up.
      if (m_toast_active_left != null && m_toast_active_left.DismissByPopup)
      {
         enqueue_toast(m_toast_active_left);
         m_toast_active_left.dismiss(UISource.Toaster);
      }

      if (m_toast_active_right != null && m_toast_active_right.DismissByPopup)
      {
         enqueue_toast(m_toast_active_right);
         m_toast_active_right.dismiss(UISource.Toaster);
      }

      if (m_toast_active_top != null && m_toast_active_top.DismissByPopup)
      {
         enqueue_toast(m_toast_active_top);
         m_toast_active_top.dismiss(UISource.Toaster);
      }
   }

   private void on_ui_dismiss()
   {
      // Only sides with no active toast drain, each through a deferred call.
      if (m_toast_active_left == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_left, ref m_wait_to_dequeue_left);
      }

      if (m_toast_active_right == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_right, ref m_wait_to_dequeue_right);
      }

      if (m_toast_active_top == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_top, ref m_wait_to_dequeue_top);
      }
   }

   private void on_wait_to_dequeue_left()
   {
      // The handle is cleared before draining so a new deferred drain can be scheduled afterwards.
      m_wait_to_dequeue_left = null;
      dequeue_toast(Side.Left);
   }

   private void on_wait_to_dequeue_right()
   {
      m_wait_to_dequeue_right = null;
      dequeue_toast(Side.Right);
   }

   private void on_wait_to_dequeue_top()
   {
      m_wait_to_dequeue_top = null;
      dequeue_toast(Side.Top);
   }

   private void setup_toast(ToastBase[] array)
   {
      // Expects a non-null array with non-null entries; each toast is set up before it is
      // registered by its runtime type.
      for(int i = 0; i < array.Length; ++i)
      {
         ToastBase toast = array[i];
         toast.setup();
         m_toasts[toast.GetType()] = toast;
      }
   }

   private IEnumerator request_toast_coroutine(Side side)
   {
      ToastBase[] toast_array = null;

      switch (side)
      {
         case Side.Left:
         {
            toast_array = m_toasts_left;
            break;
         }
         case Side.Right:
         {
            toast_array = m_toasts_right;
            break;
         }
         case Side.Top:
         {
            toast_array = m_toasts_top;
            break;
         }
      }

      // A null array skips polling, and the side's handle is cleared at once.
      while (toast_array != null)
      {
         yield return null;

         // While locked, the loop checks again every frame and skips the two-second wait.
         if (!IsUnlocked)
         {
            continue;
         }

         for (int i = 0; i < toast_array.Length; ++i)
         {
            ToastBase toast = toast_array[i];

            // The active toast is skipped; a successful request ends this pass, so each pass gets
            // at most one successful request per side.
            if (side == Side.Left && toast != m_toast_active_left && request_toast(toast))
            {
               break;
            }

            if (side == Side.Right && toast != m_toast_active_right && request_toast(toast))
            {
               break;
            }

            if (side == Side.Top && toast != m_toast_active_top && request_toast(toast))
            {
               break;
            }
         }

         yield return WAIT_FOR_POLL;
      }

      // Clearing the handle lets a later show start polling again for this side.
      switch (side)
      {
         case Side.Left:
         {
            m_coroutine_request_left = null;
            break;
         }
         case Side.Right:
         {
            m_coroutine_request_right = null;
            break;
         }
         case Side.Top:
         {
            m_coroutine_request_top = null;
            break;
         }
      }

      yield break;
   }

   #endregion

   #region Listeners

   private void on_achievement_tier_complete_listener(Achievement achievement, int tier)
   {
      this.request_toast<ToastAchievement>();
   }

   private void on_egg_hatched_listener(Egg egg, Animal animal)
   {
      // IsPending is set before the request so the hybrid toast reports itself relevant.
      ToastEggHybrid.IsPending = true;
      this.request_toast<ToastEggHybrid>();
   }

   private void on_festival_state_changed_listener()
   {
      this.request_toast<ToastFestivalTimer>();
   }

   private void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
   {
      // Instant lucky events get no timer toast.
      if (!lucky_event.IsInstant)
      {
         this.request_toast<ToastLuckyEventTimer>();
      }
   }

   private void on_lucky_event_available_listener(LuckyEvent lucky_event)
   {
      // Makes way for the lucky event toast by dismissing any other left toast without queuing it
      // and by clearing the left slot and left cooldown. The show is delayed by the flyoff
      // duration when the event has a socket. Because the slot is already null, the old toast's
      // later dismiss-tween event no longer matches it and does not restart the left cooldown.
      ToastLuckyEvent toast = this.get<ToastLuckyEvent>();
      if (toast == null)
      {
         return;
      }

      if (m_toast_active_left != null && m_toast_active_left != toast)
      {
         m_toast_active_left.dismiss(UISource.Toaster);
      }

      m_toast_active_left = null;
      m_cooldown_left = 0.0f;

      float tween_delay = lucky_event.Socket != null ? FlyoffManager.get_flyoff_duration<FlyoffLuckyEvent>(1) : 0.0f;
      toast.set_show_tween_delay(tween_delay);
      request_toast(toast);
   }

   /// <summary>
   /// Runs when any toast's dismiss tweens end. It frees the matching slot and restarts the
   /// cooldown for left or right from now. It then schedules drains for every empty side, not only
   /// the one that was freed.
   /// </summary>
   private void on_toast_tweens_dismiss_listener(ToastBase toast)
   {
      if (toast == m_toast_active_left)
      {
         m_toast_active_left = null;
         m_cooldown_left = Main.CurrentTime + GLOBAL_COOLDOWN;
      }

      if (toast == m_toast_active_right)
      {
         m_toast_active_right = null;
         m_cooldown_right = Main.CurrentTime + GLOBAL_COOLDOWN;
      }

      if (toast == m_toast_active_top)
      {
         m_toast_active_top = null;
      }

      if (m_toast_active_left == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_left, ref m_wait_to_dequeue_left);
      }

      if (m_toast_active_right == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_right, ref m_wait_to_dequeue_right);
      }

      if (m_toast_active_top == null)
      {
         TimeHelper.wait_to_call(this, on_wait_to_dequeue_top, ref m_wait_to_dequeue_top);
      }
   }

   private void on_popup_show_listener(PopupBase popup)
   {
      on_ui_show();
   }

   private void on_popup_dismiss_listener(PopupBase popup)
   {
      on_ui_dismiss();
   }

   private void on_screen_show_listener(ScreenBase screen)
   {
      // Returning to the map counts as closing UI and drains the queues; any other screen counts
      // as opening UI.
      if (screen is ScreenMap)
      {
         on_ui_dismiss();
      }
      else
      {
         on_ui_show();
      }
   }

   private void on_tournament_state_changed_listener()
   {
      this.request_toast<ToastTournamentTimer>();
   }

   private void on_widget_board_dismiss_listener()
   {
      on_ui_dismiss();
   }

   private void on_widget_board_show_listener()
   {
      on_ui_show();
   }

   #endregion

   #region Unity Lifecycle

   protected override void Awake()
   {
      // Registration in Awake lets get<T> and event requests find toasts from the moment the
      // object exists.
      base.Awake();

      setup_toast(m_toasts_left);
      setup_toast(m_toasts_right);
      setup_toast(m_toasts_top);
   }

   #endregion
}

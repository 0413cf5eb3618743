/*
 * Base for all popups. On show start it runs one registered static callback, plays the show sound
 * and enables a faded background of the serialized type; on dismiss start it disables that
 * background. Show-complete and dismiss-complete raise static events that any subscriber receives
 * for every popup. The incentive button clicks dismiss with a per-subclass source before running
 * the inherited click handling.
 */
using System;
using UnityEngine;

public abstract class PopupBase : UIBase
{
    #region Events
        public static event Action<PopupBase> on_popup_dismiss_event;
        public static event Action<PopupBase> on_popup_show_event;

        /// <summary>
        /// Replaces the single static callback rather than adding to it; on_show_start invokes it
        /// without a null check, so it must be registered before any popup shows.
        /// </summary>
        public static void register_on_show(Action<PopupBase> callback)
        {
            on_show_start_callback = callback;
        }
    #endregion

    #region Events - Confirmation
        public override void on_iron_source_click()
        {
            dismiss(UISourceIronSource);
            base.on_iron_source_click();
        }
        public override void on_tapjoy_click()
        {
            dismiss(UISourceTapjoy);
            base.on_tapjoy_click();
        }
        public override void on_watch_video_click()
        {
            dismiss(UISourceVideo);
            base.on_watch_video_click();
        }
    #endregion

    #region Properties
        public FadedBackgroundType FadedBackgroundType { get { return m_faded_background_type; } }

        /// <summary>
        /// These three sources default to Invalid; subclasses override them so the dismiss in the
        /// matching click handler reports their own source.
        /// </summary>
        protected virtual UISource UISourceIronSource
        {
            get { return UISource.Invalid; }
        }

        protected virtual UISource UISourceTapjoy
        {
            get { return UISource.Invalid; }
        }

        protected virtual UISource UISourceVideo
        {
            get { return UISource.Invalid; }
        }
    #endregion

    #region Virtual
        protected override void on_dismiss_start()
        {
            base.on_dismiss_start();
            UIManager.disable_faded_background(this, FadedBackgroundType);
        }

        /// <summary>
        /// Sealed so no subclass can skip raising on_popup_dismiss_event; on_show_complete is
        /// sealed the same way.
        /// </summary>
        protected sealed override void on_dismiss_complete()
        {
            base.on_dismiss_complete();

            if (on_popup_dismiss_event != null)
            {
                on_popup_dismiss_event(this);
            }
        }

        protected sealed override void on_show_complete()
        {
            base.on_show_complete();

            if (on_popup_show_event != null)
            {
                on_popup_show_event(this);
            }
        }

        protected override void on_show_start()
        {
            base.on_show_start();

            on_show_start_callback(this);
            SoundManager.play_sound(SoundType.UIPopupShow);
            UIManager.enable_faded_background(this, FadedBackgroundType);
        }

        protected virtual void purchase()
        {

        }

        /// <summary>
        /// A show that got too few arguments calls this instead of showing: the popup stays hidden
        /// and the call is logged.
        /// </summary>
        protected void invalid_args(object[] args)
        {
            // Reports an argument count of 0 when args is null, otherwise the number of arguments
            // received.
            DebugManager.log_error(string.Format("{0}.show: invalid arguments ({1})", ClassName, (args == null) ? 0 : args.Length));
        }
    #endregion

    #region Fields
        [SerializeField] protected FadedBackgroundType m_faded_background_type = FadedBackgroundType.Popup;
        private static Action<PopupBase> on_show_start_callback = null;
    #endregion
}

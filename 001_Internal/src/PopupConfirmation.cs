/*
 * A message popup with confirm and decline actions, passed as the first two show arguments. The
 * choice is recorded in DecisionState. invoke_callback runs only the matching action once and then
 * clears both actions. With m_dismiss_on_confirm set, confirm dismisses with ConfirmSource and
 * leaves the callbacks in place; otherwise confirm runs the action at once and the popup stays
 * open. Static editor events report the title and first message text when running in the editor or
 * under gameplay automation.
 */
using System;
using UnityEngine;

public class PopupConfirmation : PopupGenericMessage
{
    #region Enums
        public enum State
        {
            Invalid = -1,

            Confirmed,
            Declined
        }

        /// <summary>
        /// Invalid until a button is pressed; reset on every show.
        /// </summary>
        public State DecisionState { get; private set; }
    #endregion

    #region Properties
        public virtual UISource ConfirmSource
        {
            get
            {
                return UISource.PopupConfirmationButtonConfirm;
            }
        }

        public bool DismissOnConfirm
        {
            get
            {
                return m_dismiss_on_confirm;
            }
        }

        public Transform TransformButtonConfirm
        {
            get
            {
                return m_button_confirm != null ? m_button_confirm.transform : null;
            }
        }
    #endregion

    #region Display
        public override void show(params object[] args)
        {
            // Two or more arguments are required; with fewer, only an assertion fires and the
            // popup is not shown.
            if (args.Length > 1)
            {
                invoke_show(ZooHelper.get<Action>(args, 0)
                    , ZooHelper.get<Action>(args, 1), args);
            }
            else
            {
                DebugUtils.assert(false, "Confirmation actions must be supplied.");
            }
        }
    #endregion

    #region Events
        public virtual void on_confirm_click()
        {
            DecisionState = State.Confirmed;
            // In this mode the confirm action is not run here. on_dismiss_start also skips
            // clearing in this mode, so the callbacks survive the dismiss for a later
            // invoke_callback call.
            if (m_dismiss_on_confirm)
            {
                dismiss(ConfirmSource);
            }
            else
            {
                // Otherwise the confirm action runs now and the callbacks are cleared, but the
                // popup is not dismissed.
                invoke_callback();
            }

            if (PopupConfirmation.editor_on_popup_confirmation_confirm_event != null)
            {
                if (Application.isEditor || GameplayAutomation.IsActive)
                {
                    // Sends an empty message when there are no message labels.
                    PopupConfirmation.editor_on_popup_confirmation_confirm_event(m_label_title.text, m_label_message_00.Length > 0 ? m_label_message_00[0].text : string.Empty);
                }
            }
        }

        public virtual void on_decline_click()
        {
            DecisionState = State.Declined;
            // The decline action runs before the dismiss begins.
            invoke_callback();
            dismiss(UISource.PopupConfirmationButtonDecline);

            if (PopupConfirmation.editor_on_popup_confirmation_decline_event != null)
            {
                if (Application.isEditor || GameplayAutomation.IsActive)
                {
                    PopupConfirmation.editor_on_popup_confirmation_decline_event(m_label_title.text, m_label_message_00.Length > 0 ? m_label_message_00[0].text : string.Empty);
                }
            }
        }

        public void invoke_callback()
        {
            if (DecisionState == State.Confirmed)
            {
                if (m_on_confirm != null)
                {
                    m_on_confirm();
                }
            }

            if (DecisionState == State.Declined)
            {
                if (m_on_decline != null)
                {
                    m_on_decline();
                }
            }

            // Cleared after running, so a second call does nothing until invoke_show sets new
            // actions.
            clear_callbacks();
        }

        public override bool navigate_backwards()
        {
            if (base.navigate_backwards())
            {
                on_decline_click();
                return true;
            }
            return false;
        }
    #endregion

    #region Virtual
        protected override void on_dismiss_start()
        {
            base.on_dismiss_start();

            if (!m_dismiss_on_confirm)
            {
                clear_callbacks();
            }
        }

        protected virtual void clear_callbacks()
        {
            m_on_confirm = null;
            m_on_decline = null;
        }
    #endregion

    #region Mutator
        private void invoke_show(Action on_confirm, Action on_decline, params object[] args)
        {
            DecisionState = State.Invalid;
            m_on_confirm = on_confirm;
            m_on_decline = on_decline;
            base.show(args);
        }
    #endregion

    #region Editor
        public static event Action<string, string> editor_on_popup_confirmation_confirm_event;
        public static event Action<string, string> editor_on_popup_confirmation_decline_event;
    #endregion

    #region Fields
        [SerializeField] private bool m_dismiss_on_confirm;
        [SerializeField] private UIButton m_button_confirm;
        private Action m_on_confirm;
        private Action m_on_decline;
    #endregion
}

/*
 * Confirming dismisses the popup and calls Main.save(true, true). On show, input stays disabled
 * for three seconds, so confirm cannot be pressed right away.
 */
using UnityEngine;

public class PopupCloudSaveConfirmation : PopupBase
{
    #region Events
        public void on_confirm_click()
        {
            dismiss(UISource.PopupCloudSaveConfirmationButtonConfirm);
            Main.save(true, true);
        }

        protected override void on_show_start()
        {
            base.on_show_start();
            disable_input(this);
            wait_to_enable_input(3.0f);
        }
    #endregion
}

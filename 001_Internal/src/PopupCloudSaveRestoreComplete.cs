/*
 * The quit button closes the application. Back navigation returns true without calling the base
 * implementation.
 */
using UnityEngine;

public class PopupCloudSaveRestoreComplete : PopupBase
{
    #region Events
        public void on_quit_click()
        {
            Application.Quit();
        }
    #endregion

    #region Virtual
        public override bool navigate_backwards()
        {
            return true;
        }
    #endregion
}

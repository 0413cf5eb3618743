/*
 * Login choice for tournaments: each button closes this popup and opens either the Facebook info
 * popup or the guest user-name popup.
 */
using UnityEngine;

public class PopupTournamentLogin : PopupBase
{
    #region Event Listeners

    public void on_facebook_click()
    {
        dismiss(UISource.PopupTournamentLoginButtonFacebook);
        PopupManager.show<PopupFacebookInfo>(UISource.PopupTournamentLoginButtonFacebook);
    }

    public void on_guest_click()
    {
        dismiss(UISource.PopupTournamentLoginButtonGuest);
        PopupManager.show<PopupTournamentUserName>(UISource.PopupTournamentLoginButtonGuest);
    }

    #endregion
}

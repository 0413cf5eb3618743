/*
 * Sends a Facebook app invite after checking, in order, for a network connection, a login and the
 * invite limit.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PopupFacebookInvite : PopupBase
{
	public void on_facebook_invite_click()
	{
		// The first failed check opens its own popup. Passing true tells PopupFacebookLimitReached
		// that the app-invite limit was hit.
		if (!NetworkStateManager.isConnected)
			PopupManager.show<PopupNoInternet>(UISource.PopupFacebookInviteButtonInvite);
		else if (!GCFacebookManager.Instance.IsLoggedIn)
			PopupManager.show<PopupFacebookInfo>(UISource.PopupFacebookInviteButtonInvite);
		else if (!FacebookRewardManager.can_send_invites())
			PopupManager.show<PopupFacebookLimitReached>(true, UISource.PopupFacebookInviteButtonInvite);
		else
			GCFacebookManager.Instance.show_app_invite_request(Localization.Get("DESCRIPTION_FACEBOOK_APP_INVITE"), Localization.Get("TITLE_FACEBOOK_APP_INVITE"), "AppInvite", null);
	}
}

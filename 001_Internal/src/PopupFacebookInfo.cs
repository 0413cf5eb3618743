/*
 * Explains Facebook login and shows either a login or a logout panel based on the current login
 * state. The buttons dismiss this popup and then start a connect or a logout.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFacebookInfo : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private GameObject m_display_login;
	[SerializeField] private GameObject m_display_logout;

#pragma warning restore 0649
	#endregion

	public void on_login_click()
	{
		// Dismisses first, then starts the connect flow through the base class helper.
		dismiss(UISource.PopupFacebookInfoButtonLogin);
		on_facebook_connect_click();
	}

	public void on_logout_click()
	{
		dismiss(UISource.PopupFacebookInfoButtonLogout);
		GCFacebookManager.Instance.logout();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Checked only at show time, so the panels do not follow a later login change.
		bool is_logged_in = GCFacebookManager.Instance.IsLoggedIn;
		NGUITools.SetActive(m_display_login, !is_logged_in);
		NGUITools.SetActive(m_display_logout, is_logged_in);
	}
}

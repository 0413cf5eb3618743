/*
 * Prompts the player to log in to Facebook for cloud saves, and closes itself if already logged
 * in.
 */
using System;

[Serializable]
public class PopupFacebookInfoCloudSave : PopupBase
{
	public void on_login_click()
	{
		dismiss(UISource.PopupFacebookInfoCloudSaveButtonLogin);
		on_facebook_connect_click();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Already logged in means there is nothing to offer, so the popup closes right away.
		if (GCFacebookManager.Instance.IsLoggedIn)
			dismiss(UISource.PopupFacebookInfoCloudSaveLoggedIn);
	}
}

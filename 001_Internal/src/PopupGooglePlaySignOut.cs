/// <summary>
/// Confirms signing out of Google Play Games. Declining, or navigating back when the base allows
/// it, returns to PopupGameSocial, while confirming dismisses the popup and calls logout.
/// </summary>
public class PopupGooglePlaySignOut : PopupBase
{
	public void on_decline_click()
	{
		dismiss(UISource.PopupGooglePlaySignOutButtonDecline);
		PopupManager.show<PopupGameSocial>(UISource.PopupGooglePlaySignOutButtonDecline);
	}

	public void on_sign_out_click()
	{
		dismiss(UISource.PopupGooglePlaySignOutButtonSignOut);
		GCGooglePlayGamesManager.Instance.logout();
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
}

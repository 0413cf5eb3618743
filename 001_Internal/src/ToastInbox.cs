/// <summary>
/// Points the player to pending Facebook requests and is relevant while the request list is
/// non-empty or a wait still runs. Clicking records the dismissal time, then shows a no-internet
/// popup when offline, the inbox screen when logged in, or a Facebook info popup otherwise.
/// </summary>
public class ToastInbox : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastInbox::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	public override void on_click()
	{
		base.on_click();

		// Dismiss for a day
		TimeDismissed = Main.CurrentTime;

		// Check for internet
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource.ToastInbox);
			return;
		}

		// Check if logged in
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			ScreenManager.show<ScreenFacebookInbox>(UISource.ToastInbox);
		}
		else
		{
			PopupManager.show<PopupFacebookInfo>(UISource.ToastInbox);
		}
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Return state
		return GCFacebookManager.Instance.Requests.Count > 0;
	}
}

using System;

/// <summary>
/// Sign-in to Game Center, the iOS game service. Game Center exists only on iOS, so on any other
/// platform a sign-in attempt fails and the player stays signed out.
/// </summary>
public static class GCGameCenterManager
{
	public static event Action on_login_complete_event;
	public static event Action on_login_failed_event;

	public static bool IsLoggedIn { get; private set; }

	/// <summary>
	/// With auto login on, a sign-in is attempted at once.
	/// </summary>
	public static void initialize(bool is_auto_login)
	{
		if (is_auto_login)
		{
			login();
		}
	}

	public static void login()
	{
		if (IsLoggedIn)
		{
			if (on_login_complete_event != null)
			{
				on_login_complete_event();
			}
			return;
		}

		// There is no Game Center outside iOS to sign in to.
		IsLoggedIn = false;
		if (on_login_failed_event != null)
		{
			on_login_failed_event();
		}
	}
}

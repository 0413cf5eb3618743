/*
 * Wraps platform sign-in behind one static API. iOS uses Game Center, Amazon has no backend, and
 * every other platform uses Google Play Games. setup() must run first: it hooks the backend's
 * result events and then initializes that backend with a persisted auto-login flag. Backend
 * results are forwarded to the two public events. Explicit login() turns the flag back on, while a
 * Google Play failure or logout turns it off.
 */
using UnityEngine;

public static class GameSocialManager
{
	public static event System.Action on_game_social_login_complete_event;
	public static event System.Action on_game_social_login_failed_event;

	private const string SAVE_KEY_AUTO_LOGIN = "GameSocialManager::AutoLogin";

	public static bool IsAutoLoginEnabled
	{
		get
		{
			// Defaults to true when nothing is saved, so a first launch initializes the backend
			// with auto sign-in.
			return SaveSystem.get_bool(SAVE_KEY_AUTO_LOGIN, true);
		}
		private set
		{
			SaveSystem.set_bool(SAVE_KEY_AUTO_LOGIN, value);
		}
	}

	public static bool IsLoggedIn
	{
		get
		{
			// Amazon builds have no sign-in backend here, so they always report not logged in.
			if(Platforms.IsAmazon)
			{
				return false;
			}
			else if(Platforms.IsiOS)
			{
				return GCGameCenterManager.IsLoggedIn;
			}
			else
			{
				// Any platform that is neither Amazon nor iOS is treated as Google Play Games.
				return GCGooglePlayGamesManager.Instance.IsLoggedIn;
			}
		}
	}

	public static void login()
	{
		// Stored before signing in so an explicit request re-enables auto sign-in for later
		// setup() calls, even after a Google Play failure or logout cleared it.
		IsAutoLoginEnabled = true;
		if(Platforms.IsiOS)
		{
			GCGameCenterManager.login();
		}
		else if(!Platforms.IsAmazon)
		{
			GCGooglePlayGamesManager.Instance.login(true);
		}
	}
		
	/// <summary>
	/// Listeners are added before Game Center or Google Play Games initializes so a sign-in result
	/// raised during initialize is not missed.
	/// </summary>
	public static void setup()
	{
		add_listeners();

		if(Platforms.IsiOS)
		{
			// After a Google Play failure or logout has saved false, initialization here starts
			// without auto sign-in.
			GCGameCenterManager.initialize(IsAutoLoginEnabled);
		}
		else if(!Platforms.IsAmazon)
		{
			GCGooglePlayGamesManager.Instance.initialize(IsAutoLoginEnabled);
		}
	}

	private static void add_listeners()
	{
		if(Platforms.IsAmazon)
		{
		}
		else if(Platforms.IsiOS)
		{
			GCGameCenterManager.on_login_complete_event += on_game_center_login_complete_listener;
			GCGameCenterManager.on_login_failed_event += on_game_center_login_failed_listener;
		}
		else
		{
			// Only Google Play Games gets a logout handler; Game Center results never change the
			// saved flag.
			GCGooglePlayGamesManager.on_login_complete_event += on_google_play_games_login_complete_listener;
			GCGooglePlayGamesManager.on_login_failed_event += on_google_play_games_login_failed_listener;
			GCGooglePlayGamesManager.on_logout_complete_event += on_google_play_games_logout_complete_listener;
		}
	}

	private static void remove_listeners()
	{
		// Unsubscribes from both backends whatever the platform; removing a handler that was never
		// added leaves a C# event unchanged.
		GCGameCenterManager.on_login_complete_event -= on_game_center_login_complete_listener;
		GCGameCenterManager.on_login_failed_event -= on_game_center_login_failed_listener;
		GCGooglePlayGamesManager.on_login_complete_event -= on_google_play_games_login_complete_listener;
		GCGooglePlayGamesManager.on_login_failed_event -= on_google_play_games_login_failed_listener;
		GCGooglePlayGamesManager.on_logout_complete_event -= on_google_play_games_logout_complete_listener;
	}

	private static void on_game_center_login_complete_listener()
	{
		// The public events are null while nothing subscribes, so each forwarder checks before
		// raising.
		if(on_game_social_login_complete_event != null)
		{
			on_game_social_login_complete_event();
		}
	}

	//
	// Private Member Functions
	//

	private static void on_game_center_login_failed_listener()
	{
		if(on_game_social_login_failed_event != null)
		{
			on_game_social_login_failed_event();
		}
	}

	private static void on_google_play_games_login_complete_listener()
	{
		if(on_game_social_login_complete_event != null)
		{
			on_game_social_login_complete_event();
		}
	}

	private static void on_google_play_games_login_failed_listener()
	{
		// A failed Google Play sign-in disables auto sign-in, so the next setup() will not retry
		// it silently.
		IsAutoLoginEnabled = false;
		if(on_game_social_login_failed_event != null)
		{
			on_game_social_login_failed_event();
		}
	}

	private static void on_google_play_games_logout_complete_listener()
	{
		// After logout, auto sign-in stays off until login() is called again.
		IsAutoLoginEnabled = false;
	}
}

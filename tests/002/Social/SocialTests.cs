/*
 * Drives the Facebook and Google Play Games login managers through failed sign-in, successful
 * sign-in, connection loss and logout, and records their static events in order. Each manager is
 * built or reset through a helper. The sign-in answers are set on the platform types before login
 * is called. Event handlers are removed in finally blocks because the events are static and
 * outlive each test instance. Leaderboard score posting is checked against the sign-in state.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Facebook and Google Play Games wrappers: signed out by default, signed in only by the test's
// own call to the sign-in stand-ins.
public class SocialTests : IDisposable
{
	/// <summary>
	/// Names of the raised events in order, so assertions can check both which fired and which
	/// fired last.
	/// </summary>
	private readonly List<string> m_events = new List<string>();

	public SocialTests()
	{
		World.start();
		World.set_connected(true);
	}

	public void Dispose()
	{
		// The static answers are reset so that the next test starts signed out.
		FB.TestLoginAnswer = null;
		FB.GraphResponder = null;
		PlayGamesPlatform.TestSignInAnswer = null;
		World.set_connected(false);
	}

	private static GCFacebookManager facebook()
	{
		// The manager is found by its object name and built only when absent, so a second call
		// reuses the existing one.
		if (GameObject.Find(GCFacebookManager.FACEBOOK_MANAGER_NAME) == null)
		{
			EngineLoop.Build(() => new GameObject(GCFacebookManager.FACEBOOK_MANAGER_NAME).AddComponent<GCFacebookManager>());
		}

		return GCFacebookManager.Instance;
	}

	/// <summary>A newly started Google Play Games manager (as loaded from its asset), signed out, with automatic sign-in allowed.</summary>
	public static GCGooglePlayGamesManager play_games()
	{
		// Signs out and drops the saved auto sign-in flag, then clears the static instance so that
		// Instance below loads a new manager from the registered resource instead of returning an
		// earlier one.
		PlayGamesPlatform.Instance.SignOut();
		PlayerPrefs.DeleteKey("GCGooglePlayGamesManager.AutoSignInAvailable");
		World.set_static(typeof(GCGooglePlayGamesManager), "s_instance", null);
		EngineLoop.RegisterResource(GCGooglePlayGamesManager.GAMES_MANAGER_NAME, ScriptableObject.CreateInstance<GCGooglePlayGamesManager>());
		return GCGooglePlayGamesManager.Instance;
	}

	[Fact]
	public void facebook_login_fails_while_signed_out_and_loads_the_user_once_signed_in()
	{
		World.app_ids("GooglePlay", new Dictionary<string, string> { { "facebook_id", "fb-app" } });
		GCFacebookManager manager = facebook();
		Action<string> failed = e => m_events.Add("failed");
		Action done = () => m_events.Add("logged in");
		Action out_done = () => m_events.Add("logged out");
		GCFacebookManager.on_login_failed_event += failed;
		GCFacebookManager.on_login_complete_event += done;
		GCFacebookManager.on_logout_complete_event += out_done;
		try
		{
			manager.initialize();
			Assert.True(manager.IsInitialized);
			manager.login();
			// No login answer is set yet, so the attempt fails; after six seconds exactly one
			// failure event is expected and the user id stays empty.
			World.seconds(6f);
			Assert.Equal(new[] { "failed" }, m_events);
			Assert.False(manager.IsLoggedIn);
			Assert.Equal(string.Empty, manager.UserID);

			FB.TestLoginAnswer = new AccessToken("token-1", "fb-1");
			// Only a /me? query gets the profile JSON; every other Graph query gets null.
			FB.GraphResponder = (query, method) => query.StartsWith("/me?")
				? "{\"id\":\"fb-1\",\"name\":\"Ann Lee\",\"first_name\":\"Ann\",\"last_name\":\"Lee\"}" : null;
			manager.login();
			World.seconds(1.5f);
			Assert.Equal("logged in", m_events[m_events.Count - 1]);
			Assert.True(manager.IsLoggedIn);
			Assert.Equal("fb-1", manager.UserID);
			Assert.Equal("token-1", manager.SessionToken);
			Assert.Equal("Ann Lee", manager.CurrentUser.FullName);
			// The signed-in user is also returned by get_friend under its own id, as the same
			// object.
			Assert.Same(manager.CurrentUser, manager.get_friend("fb-1"));

			// Losing the connection alone makes IsLoggedIn false; the connection is restored
			// before logout.
			World.set_connected(false);
			Assert.False(manager.IsLoggedIn);
			World.set_connected(true);

			manager.logout();
			World.seconds(1.5f);
			Assert.Equal("logged out", m_events[m_events.Count - 1]);
			Assert.Null(manager.CurrentUser);
			Assert.False(manager.IsLoggedIn);
		}
		finally
		{
			GCFacebookManager.on_login_failed_event -= failed;
			GCFacebookManager.on_login_complete_event -= done;
			GCFacebookManager.on_logout_complete_event -= out_done;
		}
	}

	[Fact]
	public void play_games_tries_silent_then_interactive_sign_in_and_reports_scores_only_when_signed_in()
	{
		World.app_ids("GooglePlay", new Dictionary<string, string>(),
			new Dictionary<string, List<string>> { { "google_play_games_leaderboards", new List<string> { "level_1:board-a", "broken" } } });
		GCGooglePlayGamesManager manager = play_games();
		Action failed = () => m_events.Add("failed");
		Action done = () => m_events.Add("logged in");
		GCGooglePlayGamesManager.on_login_failed_event += failed;
		GCGooglePlayGamesManager.on_login_complete_event += done;
		var leaderboards = new GooglePlayGamesLeaderboardsAdapter();
		leaderboards.init();
		try
		{
			// With true, initialize tries to sign in on its own; no answer is set, so after three
			// frames exactly one failure is recorded.
			manager.initialize(true);
			World.frames(3);
			Assert.Equal(new[] { "failed" }, m_events);
			Assert.False(manager.IsLoggedIn);
			// While signed out, posting must leave no reported score for board-a.
			leaderboards.post_score(new Dictionary<string, int> { { "level_1", 10 } });
			Assert.False(PlayGamesPlatform.Instance.ReportedScores.ContainsKey("board-a"));

			PlayGamesPlatform.TestSignInAnswer = new PlayGamesLocalUser("g-1", "Bo", "g-token");
			manager.login();
			World.frames(2);
			Assert.Equal("logged in", m_events[m_events.Count - 1]);
			Assert.True(manager.IsLoggedIn);
			Assert.Equal("g-token", manager.AccessToken);
			Assert.Equal("g-1", manager.CurrentUser.Id);

			// level_9 has no mapped board, so only level_1's 10 reaches board-a, and only once.
			leaderboards.post_score(new Dictionary<string, int> { { "level_1", 10 }, { "level_9", 5 } });
			World.frames(2);
			Assert.Equal(new List<long> { 10 }, PlayGamesPlatform.Instance.ReportedScores["board-a"]);

			manager.logout();
			Assert.False(manager.IsLoggedIn);
			Assert.Null(manager.CurrentUser);
		}
		finally
		{
			GCGooglePlayGamesManager.on_login_failed_event -= failed;
			GCGooglePlayGamesManager.on_login_complete_event -= done;
		}
	}
}

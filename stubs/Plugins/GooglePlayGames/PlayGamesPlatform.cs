// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames.PlayGamesPlatform), a sign-in,
// leaderboard and achievement service with no service behind it. It answers as signed out:
// Authenticate fails, unless a test's own call sets TestSignInAnswer first. While signed in it keeps
// the scores and achievement progress reported to it (ReportedScores, AchievementSteps,
// UnlockedAchievements, read by tests) and the screens it showed (ShownUI); while signed out every
// report fails and no screen shows. Activate makes it the engine's active social platform.
// As in the plugin, callbacks run on the next engine frame.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_instance;

		private readonly PlayGamesLocalUser m_local_user = new PlayGamesLocalUser(string.Empty, string.Empty, null);
		private PlayGamesLocalUser m_signed_in_user;

		private readonly Dictionary<string, List<long>> m_reported_scores = new Dictionary<string, List<long>>();
		private readonly Dictionary<string, int> m_achievement_steps = new Dictionary<string, int>();
		private readonly HashSet<string> m_unlocked_achievements = new HashSet<string>();
		private readonly List<string> m_shown_ui = new List<string>();

		private PlayGamesPlatform()
		{
		}

		/// <summary>Test hook: when set, Authenticate signs in as this user and answers success.</summary>
		public static PlayGamesLocalUser TestSignInAnswer { get; set; }

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}

				return s_instance;
			}
		}

		public ILocalUser localUser
		{
			get { return m_signed_in_user ?? m_local_user; }
		}

		/// <summary>Scores reported per leaderboard id, oldest first.</summary>
		public Dictionary<string, List<long>> ReportedScores
		{
			get { return m_reported_scores; }
		}

		/// <summary>Steps incremented per achievement id.</summary>
		public Dictionary<string, int> AchievementSteps
		{
			get { return m_achievement_steps; }
		}

		public HashSet<string> UnlockedAchievements
		{
			get { return m_unlocked_achievements; }
		}

		/// <summary>The plugin's screens shown, in order: "leaderboards", "leaderboard:&lt;id&gt;", "achievements".</summary>
		public List<string> ShownUI
		{
			get { return m_shown_ui; }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
		}

		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (TestSignInAnswer != null)
			{
				m_signed_in_user = TestSignInAnswer;
			}

			bool success = m_signed_in_user != null;
			answer(callback, success);
		}

		public bool IsAuthenticated()
		{
			return m_signed_in_user != null;
		}

		public void SignOut()
		{
			m_signed_in_user = null;
		}

		public string GetUserDisplayName()
		{
			return m_signed_in_user != null ? m_signed_in_user.userName : string.Empty;
		}

		public string GetAccessToken()
		{
			return m_signed_in_user != null ? m_signed_in_user.AccessToken : null;
		}

		/// <summary>The friends come with the signed-in user; loading fails while signed out.</summary>
		public void LoadFriends(ILocalUser user, Action<bool> callback)
		{
			answer(callback, IsAuthenticated());
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (IsAuthenticated())
			{
				List<long> scores;
				if (!m_reported_scores.TryGetValue(board, out scores))
				{
					scores = new List<long>();
					m_reported_scores[board] = scores;
				}

				scores.Add(score);
			}

			answer(callback, IsAuthenticated());
		}

		public void ShowLeaderboardUI()
		{
			show("leaderboards");
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			show("leaderboard:" + leaderboardId);
		}

		public void ShowAchievementsUI()
		{
			show("achievements");
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (IsAuthenticated())
			{
				m_achievement_steps[achievementID] = get_current_progress(achievementID) + steps;
			}

			answer(callback, IsAuthenticated());
		}

		/// <summary>A progress of 100 or more unlocks the achievement.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (IsAuthenticated() && progress >= 100.0)
			{
				m_unlocked_achievements.Add(achievementID);
			}

			answer(callback, IsAuthenticated());
		}

		public void reveal_achievement(string achievementID)
		{
		}

		/// <summary>The steps incremented so far; 0 while signed out or for an unknown achievement.</summary>
		public int get_current_progress(string achievementID)
		{
			int steps;
			if (!IsAuthenticated() || !m_achievement_steps.TryGetValue(achievementID, out steps))
			{
				return 0;
			}

			return steps;
		}

		private void show(string screen)
		{
			if (IsAuthenticated())
			{
				m_shown_ui.Add(screen);
			}
		}

		private static void answer(Action<bool> callback, bool success)
		{
			if (callback != null)
			{
				PluginFrames.next_frame(() => callback(success));
			}
		}
	}
}

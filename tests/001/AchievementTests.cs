using System;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements: a statistic reaching a tier's goal is found by the manager's poll, and claiming the
/// tier pays premium currency; the meta achievement goes to the platform's achievements manager
/// once the player is signed in to the games service.
/// </summary>
[Collection("Game")]
public class AchievementTests
{
	static Achievement find(string id)
	{
		return Array.Find(AchievementManager.Achievements, x => x.UniqueID == id);
	}

	static void claim_ready(Achievement achievement)
	{
		while (achievement.IsReady) achievement.claim();
	}

	/// <summary>Claims what is ready, then holds the premium that readies the premium achievement's next tier.</summary>
	static void ready_premium_tier(Achievement achievement)
	{
		claim_ready(achievement);
		CurrencyManager.add_amount(CurrencyType.Premium, Math.Max(1, achievement.TierGoal - achievement.TierProgress), CurrencySource.Debug);
		GameFixture.frames_until(() => achievement.IsReady);
	}

	/// <summary>The achievements screen over the map, as the achievement toast's tap opens it, and the achievement's row on it.</summary>
	static WidgetScrollableAchievement show_row(Achievement achievement)
	{
		UiTests.skip_intro();
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		ScreenManager.show<ScreenAchievements>(UISource.ToastAchievement);
		GameFixture.frames(30);
		var screen = Assert.IsType<ScreenAchievements>(ScreenManager.get_active());
		return Array.Find(screen.GetComponentsInChildren<WidgetScrollableAchievement>(), w => ((WidgetScrollableAchievement.WidgetData)w.Data).Achievement == achievement);
	}

	/// <summary>Whether the manager's poll has counted every tier whose goal is reached.</summary>
	static bool polled(Achievement achievement)
	{
		AchievementTier next = achievement.get_tier(achievement.TiersCompleted);
		return next == null || !next.IsGoalReached;
	}

	[Fact]
	public void a_tier_reached_in_play_is_found_by_the_poll_and_its_claim_pays_premium()
	{
		Achievement achievement = find("PremiumFromVideos");
		claim_ready(achievement);
		int tier = achievement.TierCurrent;

		CurrencyManager.add_amount(CurrencyType.PremiumVideo, Math.Max(1, achievement.TierGoal - achievement.TierProgress), CurrencySource.VideoIncent);
		GameFixture.frames_until(() => achievement.IsReady);

		Assert.True(achievement.IsReady);
		Assert.True(AchievementManager.NumUnclaimedAchievements >= 1);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		double reward = achievement.NextRewardAmount;
		achievement.claim();
		Assert.Equal(premium + reward, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(tier + 1, achievement.TierCurrent);
	}

	[Fact]
	public void tiers_passed_at_once_complete_one_a_poll_and_a_claim_with_none_ready_pays_nothing()
	{
		Achievement achievement = find("PremiumFromVideos");
		GameFixture.frames_until(() => polled(achievement));
		claim_ready(achievement);
		int completed = achievement.TiersCompleted;

		// Past the next three goals at once.
		CurrencyManager.add_amount(CurrencyType.PremiumVideo, achievement.get_tier(achievement.TierCurrent + 2).GoalValue, CurrencySource.VideoIncent);
		GameFixture.frames_until(() => achievement.TiersCompleted > completed);
		Assert.Equal(completed + 1, achievement.TiersCompleted);
		GameFixture.frames(61);
		Assert.Equal(completed + 2, achievement.TiersCompleted);

		claim_ready(achievement);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		int tier = achievement.TierCurrent;
		achievement.claim();
		Assert.Equal(premium, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(tier, achievement.TierCurrent);
	}

	[Fact]
	public void a_claim_pays_by_difficulty_and_tier()
	{
		// Sessions is Medium: tier 0 pays 10. Its first goal (1 session) is reached from the start.
		Achievement achievement = find("Sessions");
		GameFixture.frames_until(() => achievement.IsReady);
		Assert.Equal(0, achievement.TierCurrent);
		Assert.True(achievement.IsReady);
		Assert.Equal(10d, achievement.NextRewardAmount);
		achievement.claim();
		Assert.Equal(11d, achievement.NextRewardAmount);
	}

	[Fact]
	public void once_signed_in_a_claim_on_the_achievements_screen_completes_the_meta_achievement_on_the_platform()
	{
		const string META = "Master of the Universe";
		Achievement achievement = find("PremiumHeld");
		GameFixture.frames_until(() => AchievementsManager.Instance.get_current_achievement_status(META) != null);
		Assert.False(AchievementsManager.Instance.is_achievement_completed(META));

		const string AUTO_SIGN_IN = "GCGooglePlayGamesManager.AutoSignInAvailable";
		int auto_sign_in = PlayerPrefs.GetInt(AUTO_SIGN_IN, 1);
		PlayGamesPlatform.TestSignInAnswer = new PlayGamesLocalUser("player-1", "Player", "token");
		try {
			GameSocialManager.login();
			GameFixture.frames(5);
			Assert.True(GameSocialManager.IsLoggedIn);

			ready_premium_tier(achievement);
			Assert.True(achievement.IsReady);

			// The achievements screen, as the achievement toast's tap opens it; the ready row's tap
			// claims the tier.
			show_row(achievement).on_click();

			Assert.False(achievement.IsReady);
			Assert.True(AchievementsManager.Instance.is_achievement_completed(META));
			GameFixture.frames(2);
			Assert.Contains("achievement_master_of_the_universe", PlayGamesPlatform.Instance.UnlockedAchievements);
			UiTests.press_back();
			GameFixture.frames(20);
			Assert.IsType<ScreenMap>(ScreenManager.get_active());
		}
		finally {
			PlayGamesPlatform.TestSignInAnswer = null;
			GCGooglePlayGamesManager.Instance.logout();
			PlayerPrefs.SetInt(AUTO_SIGN_IN, auto_sign_in);
			GameFixture.frames(2);
			UiTests.back_to_map();
		}
	}

	[Fact]
	public void a_drag_on_the_achievements_list_brings_its_last_row_on_screen_and_a_touch_on_the_row_claims_it()
	{
		Achievement achievement = find("PremiumHeld");
		ready_premium_tier(achievement);
		int tier = achievement.TierCurrent;

		var row = show_row(achievement);
		try {
			// PremiumHeld's row is the list's last; its claim button is the row's touchable button.
			var claim = Array.Find(row.GetComponentsInChildren<UIButton>(), b => b.onClick.Count > 0);
			Func<Vector2> at = () => UIManager.Camera2D.WorldToScreenPoint(claim.transform.position);
			Func<bool> on_screen = () => at().x >= 0 && at().x <= Screen.width && at().y >= 0 && at().y <= Screen.height;
			var middle = new Vector2(Screen.width / 2f, Screen.height / 2f);

			// Dragged down to the list's top: the last row stands below the screen.
			UiTests.finger(middle, middle - new Vector2(0, 4000));
			Assert.False(on_screen());
			// Dragged up: it comes on screen, and a touch on it claims its tier.
			UiTests.finger(middle, middle + new Vector2(0, 4000));
			Assert.True(on_screen());
			UiTests.finger(at(), at());
			Assert.Equal(tier + 1, achievement.TierCurrent);
		} finally {
			UiTests.back_to_map();
		}
	}
}

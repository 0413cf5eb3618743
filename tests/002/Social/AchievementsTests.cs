/*
 * Checks that achievement progress set through AchievementsManager reaches the Play Games platform
 * as step counts and unlocks, and is read back after a simulated restart. The test signs in to
 * Play Games first. It then registers an adapter config under the asset name the manager loads and
 * initializes the manager with the Play Games adapter's name.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Achievements: AchievementsManager keeps the game's progress, saves it, and reports it to Google
// Play Games through its adapter (the adapters listed in the AchievementsAdapterConfig asset).
public class AchievementsTests : System.IDisposable
{
	public AchievementsTests()
	{
		World.start();
		World.set_connected(true);
	}

	public void Dispose()
	{
		// The sign-in answer is static on the platform, so it is cleared here to keep it out of
		// other tests.
		PlayGamesPlatform.TestSignInAnswer = null;
		World.set_connected(false);
	}

	[Fact]
	public void progress_goes_to_play_games_as_increments_up_to_the_target_and_is_kept_across_a_restart()
	{
		World.app_ids("GooglePlay", new Dictionary<string, string>(),
			new Dictionary<string, List<string>> { { "google_play_games_achievements", new List<string> { "hatch_10:gp-hatch", "first_egg:gp-first", "bad" } } });
		GCGooglePlayGamesManager play_games = SocialTests.play_games();
		PlayGamesPlatform.TestSignInAnswer = new PlayGamesLocalUser("g-2", "Cy", "token");
		play_games.initialize(false);
		play_games.login();
		World.frames(2);
		Assert.True(GCGooglePlayGamesManager.Instance.IsLoggedIn);

		AchievementsAdapterConfig config = ScriptableObject.CreateInstance<AchievementsAdapterConfig>();
		World.set(config, "m_achievements_adapters", new List<AchievementsAdapterBase> { ScriptableObject.CreateInstance<GooglePlayGamesAchievementsAdapter>() });
		EngineLoop.RegisterResource(AchievementsAdapterConfig.ASSET_FILE_NAME, config);
		AchievementsManager achievements = AchievementsManager.Instance;
		achievements.initialize(GooglePlayGamesAchievementsAdapter.ADAPTER_NAME);

		achievements.add_achievement("hatch_10", 10);
		achievements.update_progress("hatch_10", 3);
		// Progress is absolute, not added: 3 gives 3 steps and then 7 gives 7, not 10.
		Assert.Equal(3, PlayGamesPlatform.Instance.AchievementSteps["gp-hatch"]);
		achievements.update_progress("hatch_10", 7);
		Assert.Equal(7, PlayGamesPlatform.Instance.AchievementSteps["gp-hatch"]);
		achievements.update_progress("hatch_10", 15);
		// 15 against a target of 10 is capped at 10, and reaching the target completes the
		// achievement.
		Assert.Equal(10, PlayGamesPlatform.Instance.AchievementSteps["gp-hatch"]);
		Assert.True(achievements.is_achievement_completed("hatch_10"));

		achievements.add_achievement("first_egg", 1);
		// A target of 1 is reported as an unlock rather than as steps, so nothing is unlocked
		// until progress reaches 1.
		Assert.DoesNotContain("gp-first", PlayGamesPlatform.Instance.UnlockedAchievements);
		achievements.update_progress("first_egg", 1);
		Assert.Contains("gp-first", PlayGamesPlatform.Instance.UnlockedAchievements);

		// The next start reads the saved progress back.
		World.set_static(typeof(AchievementsManager), "s_achievements", new List<CyleBex.Achievement>());
		World.set_static(typeof(AchievementsManager), "s_is_initialized", false);
		achievements.initialize(GooglePlayGamesAchievementsAdapter.ADAPTER_NAME);
		Assert.Equal(10f, achievements.get_current_achievement_status("hatch_10").CurrentAmount);
		Assert.Equal(10f, achievements.get_current_achievement_status("hatch_10").TargetAmount);
		Assert.True(achievements.is_achievement_completed("first_egg"));
	}
}

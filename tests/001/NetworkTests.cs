using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using LeanplumSDK;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's network jobs from the start: Facebook sign-in (signed out until the test signs in),
/// the cloud save through the data portal's stand-in that follows it, and the metrics that the
/// game's MetricsManager sends on through Metrics to the Leanplum stand-in and its partner
/// milestones to the Tapjoy stand-in.
/// </summary>
[Collection("Game")]
public class NetworkTests
{
	const string PLAYER = "1001";

	/// <summary>Opens the settings screen from the HUD's game menu, as a player does.</summary>
	static ScreenSettings settings()
	{
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		HUD.Bottom.on_menu_click();
		GameFixture.frames(10);
		HUD.Bottom.GetComponentInChildren<WidgetGameMenu>().on_settings_click();
		GameFixture.frames(30);
		return Assert.IsType<ScreenSettings>(ScreenManager.get_active());
	}

	/// <summary>The settings' cloud save, confirmed: the game saves and posts its state to the server under the player's id.</summary>
	static void save_to_cloud(string player)
	{
		Main.IsSavingEnabled = true;
		settings().on_cloud_save_click();
		var confirmation = popup<PopupCloudSaveConfirmation>();
		GameFixture.frames_until(() => !confirmation.IsInputDisabled, 300);
		confirmation.on_confirm_click();
		Assert.True(GameFixture.frames_until(() => CloudSaveHandler.LastPostedCloudId == player && !CloudSaveHandler.PendingPost), "the save was not posted");
	}

	static T popup<T>() where T : PopupBase
	{
		Assert.True(GameFixture.frames_until(() => PopupManager.get_active() is T && !PopupManager.is_any_transitioning(), 300), typeof(T).Name + " did not come up");
		return (T)PopupManager.get_active();
	}

	[Fact]
	public void facebook_connects_from_the_settings_and_the_cloud_save_is_made_and_restored_through_the_server()
	{
		GameFixture.frames(1);
		Assert.False(FB.IsLoggedIn);
		int tracked = LeanplumFactory.SDK.TrackedEvents.Count;
		bool saving = Main.IsSavingEnabled;
		FB.TestLoginAnswer = new AccessToken("token", PLAYER);
		FB.GraphResponder = (query, method) => query.StartsWith("me") || query.StartsWith("/me") ? "{\"id\":\"" + PLAYER + "\",\"name\":\"Player One\"}" : "{\"data\":[]}";
		try {
			// The settings' Facebook button: the connecting popup, then the connected one once the login is back.
			settings().on_facebook_click();
			popup<PopupFacebookConnecting>();
			popup<PopupFacebookConnected>();
			Assert.True(GameFixture.frames_until(() => CloudSaveHandler.IsAvailable && !CloudSaveHandler.IsRequestingHeader), "the login did not complete");
			Assert.Equal(PLAYER, CloudSaveHandler.PrimaryId);
			Assert.Contains(LeanplumFactory.SDK.TrackedEvents.Skip(tracked), e => e.Name.Contains("Facebook") && e.Name.Contains("Login"));

			// The settings' cloud save: confirmed, the game saves and posts its state to the server.
			save_to_cloud(PLAYER);

			// The settings' cloud load: the restore popup fetches the posted save; taking the cloud's, confirmed, loads it.
			settings().on_cloud_load_click();
			var restore = popup<PopupCloudSaveRestore>();
			Assert.True(GameFixture.frames_until(() => CloudSaveHandler.HasCloudData), "the posted save did not come back");
			restore.on_cloud_click();
			var restore_confirmation = popup<PopupCloudSaveRestoreConfirmation>();
			GameFixture.frames_until(() => !restore_confirmation.IsInputDisabled, 300);
			restore_confirmation.on_confirm_click();
			popup<PopupCloudSaveRestoreComplete>();
		}
		finally {
			// The restore's popup asks the player to restart the game; the shared game goes on.
			PopupManager.dismiss_all();
			Main.IsSavingEnabled = saving;
			// The load paused the game and dropped its resume listener until that restart: the shared
			// game gets the listener back, as a restart subscribes it, and comes back to the foreground.
			if (Main.IsPaused) {
				SessionManager.OnApplicationResumeEvent += (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), typeof(Main).GetMethod("on_application_resume_listener", BindingFlags.NonPublic | BindingFlags.Static));
				EngineLoop.Pause(true);
				GameFixture.frames(2);
				EngineLoop.Pause(false);
				GameFixture.frames(2);
			}
			GCFacebookManager.Instance.logout();
			FB.TestLoginAnswer = null;
			FB.GraphResponder = null;
			GameFixture.frames_until(() => !FB.IsLoggedIn);
			UiTests.back_to_map();
		}
	}

	/// <summary>A cloud save outlives the run that made it: what the server takes is kept in its file beside the program, which its next start reads.</summary>
	[Fact]
	public void a_save_state_posted_to_the_server_is_kept_beside_it_for_its_next_start()
	{
		GameFixture.frames(1);
		string player = "kept-" + Guid.NewGuid().ToString("N");
		bool posted = false;
		Action on_posted = () => posted = true;
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_posted;
		try {
			GCCloudSaveManager.post_state(player, "CloudSaveZoo", Convert.ToBase64String(new byte[] { 1, 2, 3 }));
			Assert.True(GameFixture.frames_until(() => posted), "the save was not posted");
		}
		finally {
			GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_posted;
		}
		Assert.Contains(player, File.ReadAllText(DataPortalServer.Store));
	}

	[Fact]
	public void google_play_games_signs_in_only_with_an_answer_and_the_game_tracks_it()
	{
		GameFixture.frames(1);
		GameSocialManager.login();
		GameFixture.frames(3);
		Assert.False(GCGooglePlayGamesManager.Instance.IsLoggedIn);

		int tracked = LeanplumFactory.SDK.TrackedEvents.Count;
		GooglePlayGames.PlayGamesPlatform.TestSignInAnswer = new GooglePlayGames.PlayGamesLocalUser("g-1", "Player One", "token");
		try {
			GameSocialManager.login();
			Assert.True(GameFixture.frames_until(() => GCGooglePlayGamesManager.Instance.IsLoggedIn), "the sign-in did not complete");
			Assert.Contains(LeanplumFactory.SDK.TrackedEvents.Skip(tracked), e => e.Name.Contains("SignedIn") && e.Name.Contains("GooglePlayGames"));
		}
		finally {
			GooglePlayGames.PlayGamesPlatform.TestSignInAnswer = null;
			GCGooglePlayGamesManager.Instance.logout();
		}
	}

	[Fact]
	public void the_achievements_google_play_button_signs_in_and_its_popup_opens_the_leaderboards_and_achievements()
	{
		UiTests.skip_intro();
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		GCGooglePlayGamesManager.Instance.logout();
		GameFixture.frames(2);
		// The achievements screen, as the achievement toast's tap opens it.
		ScreenManager.show<ScreenAchievements>(UISource.ToastAchievement);
		GameFixture.frames(30);
		var screen = Assert.IsType<ScreenAchievements>(ScreenManager.get_active());
		GooglePlayGames.PlayGamesPlatform.TestSignInAnswer = new GooglePlayGames.PlayGamesLocalUser("g-2", "Player Two", "token");
		try {
			// The Google Play button signs in (the stand-in's sign-in answer) and then opens the game-social popup.
			screen.on_game_social_click();
			var social = popup<PopupGameSocial>();
			Assert.True(GameSocialManager.IsLoggedIn);
			var shown = GooglePlayGames.PlayGamesPlatform.Instance.ShownUI;
			int before = shown.Count;
			social.on_leaderboards_click();
			social.on_achievements_click();
			GameFixture.frames(5);
			Assert.Equal(new[] { "leaderboards", "achievements" }, shown.Skip(before));
			// Signed in, the popup stays up until back closes it, and back then leaves the achievements screen.
			Assert.Same(social, PopupManager.get_active());
			UiTests.press_back();
			Assert.False(PopupManager.is_any_active());
			UiTests.press_back();
			GameFixture.frames(20);
			Assert.IsType<ScreenMap>(ScreenManager.get_active());
		}
		finally {
			GooglePlayGames.PlayGamesPlatform.TestSignInAnswer = null;
			GCGooglePlayGamesManager.Instance.logout();
			UiTests.back_to_map();
		}
	}

	[Fact]
	public void reaching_player_level_3_sends_its_milestone_to_tapjoy_by_its_pay_per_action_id()
	{
		// A level at a time, as playing would: the level reached now or by an earlier test sent it.
		for (int i = 0; i < 5 && PlayerManager.Level < 3; i++) CurrencyManager.add_amount(CurrencyType.XP, PlayerManager.get_xp_required(), CurrencySource.Debug);
		Assert.True(GameFixture.frames_until(() => TapjoyUnity.Tapjoy.CompletedActions.Contains("action_player_level_03"), 300), "Tapjoy did not get PlayerLevel_03");
		UiTests.back_to_map();
	}

	[Fact]
	public void a_cloud_patch_posted_for_the_player_is_fetched_applied_once_and_cleared()
	{
		GameFixture.frames(1);
		string player = CloudPatchHandler.CloudPatchID;
		Assert.False(string.IsNullOrEmpty(player));
		bool available = false;
		Action on_available = () => available = true;
		CloudPatchHandler.on_cloud_patch_available_event += on_available;
		try {
			// The maker's support posts a patch for the player: a message and 100 soft currency.
			byte[] patch = SaveStateExporter.build_serialized_bytes(new Dictionary<string, int>(), new Dictionary<string, float>(),
				new Dictionary<string, double> { { "Soft", 100 } }, new Dictionary<string, string> { { CloudPatchHandler.SAVE_KEY_MESSAGE_TO_USER, "Sorry" } });
			bool posted = false;
			Action on_posted = () => posted = true;
			GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_posted;
			GCCloudSaveManager.post_state(player, "CloudPatchZoo", Convert.ToBase64String(patch));
			Assert.True(GameFixture.frames_until(() => posted), "the patch was not posted");
			GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_posted;

			// The game asks for patches (as at start and from the settings) and applies one (as the patch popup does).
			CloudPatchHandler.get_new_cloud_data();
			Assert.True(GameFixture.frames_until(() => available), "the patch was not fetched");
			Assert.Equal("Sorry", CloudPatchHandler.MessageToUser);
			var delta = Assert.Single(CloudPatchHandler.CurrencyDelta);
			Assert.Equal(CurrencyType.Soft, delta.CurrencyType);
			Assert.Equal(100, delta.Amount);
			CloudPatchHandler.load();
			Assert.False(CloudPatchHandler.IsCloudDataAvailable);

			// Applying it posted the cleared state: fetching again finds no patch.
			available = false;
			Assert.True(GameFixture.frames_until(() => !CloudPatchHandler.IsRequestingHeader));
			GameFixture.frames_until(() => false, 30);
			CloudPatchHandler.get_new_cloud_data();
			Assert.True(GameFixture.frames_until(() => !CloudPatchHandler.IsRequestingHeader));
			GameFixture.frames_until(() => available, 60);
			Assert.False(available);
		}
		finally {
			CloudPatchHandler.on_cloud_patch_available_event -= on_available;
		}
	}

	/// <summary>The restore popup opened while the patch's header is still on its way (the settings' dismiss asks for it once the player has sent feedback) shows the save made this session.</summary>
	[Fact]
	public void the_cloud_load_of_a_first_save_waits_out_the_patchs_header_and_shows_the_save()
	{
		GameFixture.frames(1);
		string player = "first-" + Guid.NewGuid().ToString("N");
		bool saving = Main.IsSavingEnabled;
		FB.TestLoginAnswer = new AccessToken("token", player);
		FB.GraphResponder = (query, method) => query.StartsWith("me") || query.StartsWith("/me") ? "{\"id\":\"" + player + "\",\"name\":\"Player Two\"}" : "{\"data\":[]}";
		try {
			settings().on_facebook_click();
			Assert.True(GameFixture.frames_until(() => CloudSaveHandler.IsAvailable && !CloudSaveHandler.IsRequestingHeader), "the login did not complete");
			save_to_cloud(player);

			// The server answers the patch's header only once the popup is up, as one over a network does.
			var settings_screen = settings();
			lock (typeof(DataPortalServer).GetField("m_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DataPortalServer.start())) {
				CloudPatchHandler.get_new_cloud_data();
				settings_screen.on_cloud_load_click();
				GameFixture.frames(10);
			}
			GameFixture.frames_until(() => CloudSaveHandler.HasCloudData || PopupManager.get_active() is PopupGenericMessage);
			Assert.IsType<PopupCloudSaveRestore>(PopupManager.get_active());
			Assert.True(CloudSaveHandler.HasCloudData);
		}
		finally {
			PopupManager.dismiss_all();
			Main.IsSavingEnabled = saving;
			GCFacebookManager.Instance.logout();
			FB.TestLoginAnswer = null;
			FB.GraphResponder = null;
			GameFixture.frames_until(() => !FB.IsLoggedIn);
			UiTests.back_to_map();
		}
	}
}

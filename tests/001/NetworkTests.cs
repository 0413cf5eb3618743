using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LeanplumSDK;
using Xunit;

/// <summary>
/// The game's network jobs from the start: Facebook sign-in (signed out until the test signs in),
/// the cloud save through the data portal's stand-in that follows it, and the metrics that the
/// game's MetricsManager sends on through Metrics to the Leanplum stand-in.
/// </summary>
[Collection("Game")]
public class NetworkTests
{
	const string PLAYER = "1001";

	[Fact]
	public void facebook_sign_in_tracks_the_login_and_the_cloud_save_round_trips_through_the_server()
	{
		GameFixture.frames(1);
		Assert.False(FB.IsLoggedIn);
		Assert.False(CloudSaveHandler.IsAvailable);
		int tracked = LeanplumFactory.SDK.TrackedEvents.Count;
		bool available = false;
		Action on_available = () => available = true;
		CloudSaveHandler.on_cloud_save_available_event += on_available;
		FB.TestLoginAnswer = new AccessToken("token", PLAYER);
		FB.GraphResponder = (query, method) => query.StartsWith("me") || query.StartsWith("/me") ? "{\"id\":\"" + PLAYER + "\",\"name\":\"Player One\"}" : "{\"data\":[]}";
		try {
			// As the Facebook connecting popup does.
			GCFacebookManager.Instance.login();
			Assert.True(GameFixture.frames_until(() => CloudSaveHandler.IsAvailable && !CloudSaveHandler.IsRequestingHeader), "the login did not complete");
			Assert.Equal(PLAYER, CloudSaveHandler.PrimaryId);
			Assert.Contains(LeanplumFactory.SDK.TrackedEvents.Skip(tracked), e => e.Name.Contains("Facebook") && e.Name.Contains("Login"));

			// The settings' cloud save: the game saves and posts its state; fetching it back finds it.
			Main.IsSavingEnabled = true;
			Main.save(true, true);
			Assert.True(GameFixture.frames_until(() => CloudSaveHandler.LastPostedCloudId == PLAYER && !CloudSaveHandler.PendingPost), "the save was not posted");
			CloudSaveHandler.get_new_cloud_data();
			Assert.True(GameFixture.frames_until(() => available), "the posted save did not come back");
			Assert.True(CloudSaveHandler.HasCloudData);
		}
		finally {
			CloudSaveHandler.on_cloud_save_available_event -= on_available;
			GCFacebookManager.Instance.logout();
			FB.TestLoginAnswer = null;
			FB.GraphResponder = null;
			GameFixture.frames_until(() => !FB.IsLoggedIn);
		}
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
}

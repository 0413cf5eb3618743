using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads through the game's own path: the game's ad profile (Resources/AdProfiles/GooglePlay) maps its
/// placements to the networks of the AdSystemConfig; the ad network's device plugin stand-in has no
/// fill unless the test's own hook (IronSourceDevicePlugin.TestNextAdFills) makes the next ad fill.
/// </summary>
[Collection("Game")]
public class AdTests
{
	/// <summary>Lets the ad network start (once the game is online) and any request in flight end.</summary>
	static void settle()
	{
		Assert.True(GameFixture.frames_until(() => IronSourceAdapter.IsInitialized), "the ad network did not start");
		Assert.True(GameFixture.frames_until(() => !AdSystem.IsBusy && UIManager.IncentRequester == null && !AdSystem.is_incentivized_active()));
	}

	[Fact]
	public void rewarded_video_is_counted_only_when_the_network_fills()
	{
		settle();
		// The requester: the map screen of the main scene.
		var screen = UnityEngine.Object.FindObjectOfType<ScreenManager>().GetComponentInChildren<ScreenMap>(true);
		Assert.NotNull(screen);
		int videos = IncentivizeManager.NumVideosWatched;

		// No fill: the network answers the request failed, the game tells the player no video is ready.
		UIManager.incent_redirect(screen, IncentType.Video);
		Assert.True(GameFixture.frames_until(() => UIManager.IncentRequester == null));
		Assert.True(PopupVideoNotReady.IsPending || PopupManager.is_active(typeof(PopupVideoNotReady)));
		Assert.Equal(videos, IncentivizeManager.NumVideosWatched);

		settle();
		IronSourceDevicePlugin.TestNextAdFills = true;
		UIManager.incent_redirect(screen, IncentType.Video);
		Assert.True(GameFixture.frames_until(() => UIManager.IncentRequester == null));
		Assert.Equal(videos + 1, IncentivizeManager.NumVideosWatched);
	}

	/// <summary>The counts of the game's daily caps after one more interstitial (a new 24-hour window when the last one is over).</summary>
	static int next_count(double seconds_remaining, int count)
	{
		return seconds_remaining > 0.0 ? count + 1 : 1;
	}

	[Fact]
	public void interstitial_counts_against_the_game_caps_only_when_shown_and_the_profile_limits_the_next()
	{
		settle();
		const string PLACEMENT = "GameStart_External_Internal";
		int global = AdManager.GlobalFrequencyCapInterstitialsShownCount;
		int external = AdManager.ExternalFrequencyCapInterstitialsShownCount;

		// No fill: the network fails, then the game's own interstitials (none for this placement).
		string failed = null;
		Action<string, string> on_failed = (provider, placement) => failed = placement;
		AdSystem.OnInterstitialFailedEvent += on_failed;
		try {
			Assert.True(AdSystem.show_interstitial(PLACEMENT));
			Assert.True(GameFixture.frames_until(() => failed != null));
		}
		finally {
			AdSystem.OnInterstitialFailedEvent -= on_failed;
		}
		Assert.Equal(PLACEMENT, failed);
		Assert.Equal("Failed", AdManager.LastStatus);
		Assert.Equal(global, AdManager.GlobalFrequencyCapInterstitialsShownCount);

		Assert.True(GameFixture.frames_until(() => !AdSystem.IsBusy));
		int expected_global = next_count(AdManager.GlobalFrequencyCapSecondsRemaining, global);
		int expected_external = next_count(AdManager.ExternalFrequencyCapSecondsRemaining, external);
		IronSourceDevicePlugin.TestNextAdFills = true;
		Assert.True(AdSystem.show_interstitial(PLACEMENT));
		Assert.True(GameFixture.frames_until(() => AdManager.LastStatus == "Dismissed"));
		Assert.Equal(expected_global, AdManager.GlobalFrequencyCapInterstitialsShownCount);
		Assert.Equal(expected_external, AdManager.ExternalFrequencyCapInterstitialsShownCount);
		Assert.True(AdManager.IsExternalInterstitialOnCooldown);

		// The profile's global limiter allows one interstitial a minute, whatever the placement.
		Assert.True(GameFixture.frames_until(() => !AdSystem.IsBusy));
		IronSourceDevicePlugin.TestNextAdFills = true;
		Assert.False(AdSystem.show_interstitial("ScreenMapShow_External_Internal"));
		IronSourceDevicePlugin.TestNextAdFills = false;
	}

	/// <summary>The profit boost's product offer, an interstitial of players from level 7 with less than 30 minutes of boost left, finds its product for the player's price tier.</summary>
	[Fact]
	public void the_profit_boost_product_offer_finds_its_product()
	{
		const string BOOST_END = "ProfitBoostManager::ProfitMultiplierEffectEarthTimeEnd";
		double end = SaveSystem.get_double(BOOST_END);
		UiTests.back_to_map();
		if (!(ScreenManager.get_active() is ScreenMap)) HUD.Bottom.on_map_click();
		EconomyTests.clear_tutorials();
		try {
			FeatureSetup.returning_player(7);
			SaveSystem.set_double(BOOST_END, Main.CurrentTime + 600);
			Assert.True(GameFixture.frames_until(() => new InternalInterstitialProfitBoostProduct().can_show(), 300), "the profit boost product offer cannot show");
		} finally {
			SaveSystem.set_double(BOOST_END, end);
			FeatureSetup.restore_player();
		}
	}

	[Fact]
	public void failed_free_candy_videos_start_the_cooldown_only_at_the_scene_threshold_of_failures()
	{
		const int THRESHOLD = 3; // IncentivizeManager.json
		Assert.Equal(0.0, IncentivizeManager.SecondsRemainingCooldownVideoFreeCandy);
		int failures = IncentivizeManager.VideoFailureCounterFreeCandy;
		for (int i = failures + 1; i < THRESHOLD; i++) {
			Assert.False(IncentivizeManager.complete(new VideoOfferFreeCandy(null), 0));
			Assert.Equal(0.0, IncentivizeManager.SecondsRemainingCooldownVideoFreeCandy);
		}
		var offer = new VideoOfferFreeCandy(null);
		Assert.False(IncentivizeManager.complete(offer, 0));
		Assert.Equal(VideoOfferStatus.Failure, offer.Status);
		Assert.True(IncentivizeManager.SecondsRemainingCooldownVideoFreeCandy > 0.0);
		Assert.False(IncentivizeManager.complete(offer, 1));
	}
}

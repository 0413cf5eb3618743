/*
 * Drives interstitials, rewarded video and banners through AdSystem with the shared Ads profile.
 * Tests play the networks' answers by sending their listener callbacks, with arguments of the form
 * provider_placementId. The test then checks the network calls recorded by AdWorld, the game
 * events collected here, and the metrics. Tests depend on the profile's priorities: the provider
 * with the larger Priority is asked first and the next one takes over when it fails.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Ads: interstitials, rewarded video and banners through AdSystem and its core, with the
// networks answering through their callbacks.
public class AdSystemTests : IDisposable
{
	/// <summary>
	/// Game-facing events in the order they arrive, each as one string, so a test can compare the
	/// whole sequence.
	/// </summary>
	private readonly List<string> m_events = new List<string>();
	/// <summary>
	/// The handlers are kept in fields so that Dispose removes the same delegate instances; the
	/// AdSystem events are static and would otherwise gather handlers from every earlier test.
	/// </summary>
	private readonly Action<string, string> m_displayed;
	private readonly Action<string, string> m_dismissed;
	private readonly Action<string, string> m_failed;
	private readonly AdSystemCore.RewardGrantedAction m_granted;
	private readonly AdSystemCore.RewardFailedAction m_reward_failed;

	public AdSystemTests()
	{
		MetricsWorld.start();
		AdWorld.fresh();
		m_displayed = (p, a) => m_events.Add("displayed " + p + " " + a);
		m_dismissed = (p, a) => m_events.Add("dismissed " + p + " " + a);
		m_failed = (p, a) => m_events.Add("failed " + p + " " + a);
		m_granted = (ref RewardInfo info) => m_events.Add("granted " + info.m_provider_name + " " + info.m_placement_alias + " " + info.m_placement_id + " " + info.m_reward_amount);
		m_reward_failed = (ref RewardInfo info) => m_events.Add("reward failed " + info.m_error_message);
		AdSystem.OnInterstitialDisplayedEvent += m_displayed;
		AdSystem.OnInterstitialDismissedEvent += m_dismissed;
		AdSystem.OnInterstitialFailedEvent += m_failed;
		// One handler serves both interstitial and rewarded failures, so both show up as "failed
		// provider placement".
		AdSystem.OnIncentivizedFailedEvent += m_failed;
		AdSystem.OnRewardGrantedEvent += m_granted;
		AdSystem.OnRewardFailedToGrantEvent += m_reward_failed;
	}

	public void Dispose()
	{
		AdSystem.OnInterstitialDisplayedEvent -= m_displayed;
		AdSystem.OnInterstitialDismissedEvent -= m_dismissed;
		AdSystem.OnInterstitialFailedEvent -= m_failed;
		AdSystem.OnIncentivizedFailedEvent -= m_failed;
		AdSystem.OnRewardGrantedEvent -= m_granted;
		AdSystem.OnRewardFailedToGrantEvent -= m_reward_failed;
		// Turns the banner off so the next test starts without one.
		AdSystem.disable_banner();
	}

	[Fact]
	public void interstitial_shows_over_the_banner_and_gives_it_back_on_dismiss()
	{
		AdSystem.set_banner_position(AdSystemBannerPosition.Top);
		Assert.True(AdSystem.enable_banner("main_banner"));
		AdSystem.show_banner();
		Assert.Equal("banner.enable Top pa", AdWorld.NetA.Calls[0]);
		Assert.True(AdSystem.BannerVisible);

		Assert.True(AdSystem.show_interstitial("level_end"));
		Assert.Contains("interstitial.show level_end a1", AdWorld.NetA.Calls);
		Assert.True(AdSystem.is_interstitial_active());
		Assert.False(AdSystem.BannerVisible);
		// Opening the interstitial hides the banner just before the show call to NetA.
		Assert.Equal("banner.hide", AdWorld.NetA.Calls[AdWorld.NetA.Calls.Count - 2]);

		AdWorld.NetA.send("interstitial_displayed_listener", "NetA_a1");
		AdWorld.NetA.send("track_interstitial_displayed_listener", "NetA_a1");
		// The displayed callback already clears IsBusy, before the ad is dismissed.
		Assert.False(AdSystem.IsBusy);
		var shown = MetricsWorld.last();
		Assert.Equal("CyleBex:Ads:Interstitial:Displayed", shown.Name);
		Assert.Equal("NetA", shown.Parameters["Provider"]);
		Assert.Equal("a1", shown.Parameters["Placement"]);
		AdWorld.NetA.send("interstitial_dismissed_listener", "NetA_a1");

		Assert.Equal(new[] { "displayed NetA a1", "dismissed NetA a1" }, m_events);
		Assert.False(AdSystem.is_interstitial_active());
		Assert.True(AdSystem.BannerVisible);
		// Dismissing brings the banner back with a show call to the same network.
		Assert.Equal("banner.show", AdWorld.NetA.Calls[AdWorld.NetA.Calls.Count - 1]);
	}

	[Fact]
	public void rewarded_video_grants_the_reward_the_network_reports()
	{
		// Secret is one of the extra data entries; the metric below does not carry it as a
		// separate parameter, only inside AdditionalData.
		AdSystem.show_incentivized("video", new Dictionary<string, string> { { "Source", "shop" }, { "Secret", "x" } });
		Assert.Equal(new[] { "video.show video av" }, AdWorld.NetA.Calls);
		Assert.True(AdSystem.is_incentivized_active());

		AdWorld.NetA.send("incentivized_displayed_listener", "NetA_av");
		AdWorld.NetA.send("incentivized_reward_granted_listener", @"{""GC_PROVIDER_NAME"":""NetA"",""GC_PLACEMENT_ALIAS"":""video"",""REWARD_AMOUNT"":""25""}");
		AdWorld.NetA.send("incentivized_dismissed_listener", "NetA_av");

		// The placement id av does not appear in the network's reward JSON; it comes from the
		// active placement.
		Assert.Equal(new[] { "granted NetA video av 25" }, m_events);
		Assert.False(AdSystem.is_incentivized_active());

		AdWorld.NetA.send("track_incentivized_reward_granted_listener", @"{""GC_PROVIDER_NAME"":""NetA"",""GC_PLACEMENT_ALIAS"":""video"",""REWARD_AMOUNT"":""25""}");
		var rewarded = MetricsWorld.last();
		Assert.Equal("CyleBex:Monetization:Video:RewardGranted", rewarded.Name);
		// The reward amount, sent as the string "25", is recorded as the metric's value 25.0.
		Assert.Equal(25.0, rewarded.Value);
		Assert.Equal("shop", rewarded.Parameters["Source"]);
		Assert.False(rewarded.Parameters.ContainsKey("Secret"));
		Assert.Contains("Secret", (string)rewarded.Parameters["AdditionalData"]);
	}

	[Fact]
	public void a_reward_amount_that_is_not_a_number_is_reported_as_a_failed_reward()
	{
		AdSystem.show_incentivized("video");
		// The amount "lots" cannot be parsed, so exactly one event arrives: a reward failure
		// instead of a grant.
		AdWorld.NetA.send("incentivized_reward_granted_listener", @"{""GC_PROVIDER_NAME"":""NetA"",""REWARD_AMOUNT"":""lots""}");

		Assert.Single(m_events);
		Assert.StartsWith("reward failed Reward string failed to parse", m_events[0]);
	}

	[Fact]
	public void a_failed_load_falls_to_the_next_priority_and_only_the_last_failure_reaches_the_game()
	{
		Assert.True(AdSystem.show_interstitial("level_end"));
		// NetA has priority 2 and fails first, so NetB, priority 1, gets the show. The game hears
		// nothing while a fallback remains.
		AdWorld.NetA.send("interstitial_failed_to_load_listener", "NetA_a1");
		Assert.Equal(new[] { "interstitial.show level_end b1" }, AdWorld.NetB.Calls);
		Assert.Empty(m_events);

		// A stale failure from a network that is no longer the one showing changes nothing.
		AdWorld.NetA.send("interstitial_failed_to_load_listener", "NetA_a1");
		Assert.Empty(m_events);

		// With no provider left, the failure reaches the game with NetB's names, and the ad is
		// neither active nor busy.
		AdWorld.NetB.send("interstitial_failed_to_load_listener", "NetB_b1");
		Assert.Equal(new[] { "failed NetB b1" }, m_events);
		Assert.False(AdSystem.is_interstitial_active());
		Assert.False(AdSystem.IsBusy);
	}

	[Fact]
	public void a_second_ad_waits_out_the_busy_window_and_disabled_interstitials_stay_off_until_balanced()
	{
		Assert.True(AdSystem.show_interstitial("level_end"));
		// A second show right after the first is refused while the system is busy; waiting longer
		// than AdSystemBusyTimeout clears that.
		Assert.False(AdSystem.show_interstitial("level_end"));
		World.seconds(AdSystem.AdSystemBusyTimeout + 0.5f);
		Assert.False(AdSystem.IsBusy);

		// Each refused show still opens a busy window, so the checks wait it out in between.
		AdSystem.disable_interstitials();
		AdSystem.disable_interstitials();
		AdSystem.enable_interstitials();
		Assert.False(AdSystem.show_interstitial("level_end"));
		World.seconds(AdSystem.AdSystemBusyTimeout + 0.5f);
		AdSystem.enable_interstitials();
		AdSystem.enable_interstitials();
		AdSystem.disable_interstitials();
		Assert.False(AdSystem.show_interstitial("level_end"));
		World.seconds(AdSystem.AdSystemBusyTimeout + 0.5f);
		AdSystem.enable_interstitials();
		Assert.True(AdSystem.show_interstitial("level_end"));
		// The displayed callback closes out the ad that was shown.
		AdWorld.NetA.send("interstitial_displayed_listener", "NetA_a1");
	}

	[Fact]
	public void a_banner_network_that_refuses_or_fails_hands_the_banner_to_the_next()
	{
		AdSystem.set_banner_position(AdSystemBannerPosition.Bottom);
		AdSystem.hide_banner();
		// NetA refuses the banner, so NetB, the next priority, receives it with its Params pb.
		// NetB then hides it, because hide_banner was called before.
		AdWorld.NetA.BannerAccepts = false;
		Assert.True(AdSystem.enable_banner("main_banner"));
		Assert.Equal(new[] { "banner.enable Bottom pb", "banner.hide" }, AdWorld.NetB.Calls);

		AdWorld.fresh();
		Assert.True(AdSystem.enable_banner("main_banner"));
		AdSystem.show_banner();
		// A load failure after the banner is shown disables NetA's banner. NetB then enables and
		// shows it, and the banner stays active.
		AdWorld.NetA.send("banner_failed_to_load_listener", "NetA_ab");
		Assert.Contains("banner.disable", AdWorld.NetA.Calls);
		Assert.Equal(new[] { "banner.enable Bottom pb", "banner.show" }, AdWorld.NetB.Calls);
		Assert.True(AdSystem.BannerActive);
	}

	[Fact]
	public void an_in_house_interstitial_shows_when_it_can_and_otherwise_hands_over_to_the_network()
	{
		// The house placement lists NoSuchAd first; only TestHouseAd can show here.
		InternalInterstitialAdapter.add_placement("house", new[] { "NoSuchAd", "TestHouseAd" });
		TestHouseAd.Available = true;
		Assert.True(AdSystem.show_interstitial("house_end"));
		Assert.True(InternalInterstitial.IsShowingAny);
		TestHouseAd.Last.dismiss();
		// The house ad reports InternalInterstitial as provider and the alias house_end, and NetA
		// is never called.
		Assert.Equal(new[] { "displayed InternalInterstitial house_end", "dismissed InternalInterstitial house_end" }, m_events);
		Assert.Empty(AdWorld.NetA.Calls);

		World.seconds(AdSystem.AdSystemBusyTimeout + 0.5f);
		// With the house ad unavailable, the show falls to NetA's placement a4, priority 1.
		TestHouseAd.Available = false;
		Assert.True(AdSystem.show_interstitial("house_end"));
		Assert.Equal(new[] { "interstitial.show house_end a4" }, AdWorld.NetA.Calls);
		AdWorld.NetA.send("interstitial_displayed_listener", "NetA_a4");
	}
}

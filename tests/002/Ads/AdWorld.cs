// Sets up the ad system once as the game has it: the AdSystemConfig asset lists the networks, the
// ad profiles are text assets under Resources/AdProfiles, and AdSystem.initialize attaches the core.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class AdWorld
{
	/// <summary>
	/// The placement ids are the second half of the callback arguments, for example NetA_a1. With
	/// several providers, the larger Priority is asked first.
	/// </summary>
	public const string PROFILE = @"{""Ads"":[
		{""GlobalLimiter.Interstitial"":[{""Timeout"":{""Seconds"":100000}}]},
		{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""level_end"",
			""Providers"":{""NetA"":{""Priority"":2,""PlacementID"":""a1""},""NetB"":{""Priority"":1,""PlacementID"":""b1""}}}},
		{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""capped"",""Limiter"":[{""MaxPerPeriod"":{""Times"":1,""Seconds"":60}}],
			""Providers"":{""NetA"":{""Priority"":1,""PlacementID"":""a2""}}}},
		{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""free"",""Limiter"":[{""IgnoreGlobal"":{}}],
			""Providers"":{""NetA"":{""Priority"":1,""PlacementID"":""a3""}}}},
		{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""once"",""Limiter"":[{""IgnoreGlobal"":{}},{""MaxPerPeriod"":{""Times"":1,""Seconds"":600}}],
			""Providers"":{""NetA"":{""Priority"":1,""PlacementID"":""a5""}}}},
		{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""house_end"",
			""Providers"":{""InternalInterstitial"":{""Priority"":2,""PlacementID"":""house""},""NetA"":{""Priority"":1,""PlacementID"":""a4""}}}},
		{""Mediation"":{""ServiceType"":""Incentivized"",""PlacementAlias"":""video"",
			""Providers"":{""NetA"":{""Priority"":1,""PlacementID"":""av""}}}},
		{""Mediation"":{""ServiceType"":""Banner"",""PlacementAlias"":""main_banner"",
			""Providers"":{""NetA"":{""Priority"":2,""PlacementID"":""ab"",""Params"":""pa""},""NetB"":{""Priority"":1,""PlacementID"":""bb"",""Params"":""pb""}}}}
	]}";

	public static TestAdNetwork NetA;
	public static TestAdNetwork NetB;

	/// <summary>
	/// Statics outlive each test, so config registration and AdSystem.initialize happen once per
	/// process; every later call only resets state.
	/// </summary>
	private static bool s_ready;

	/// <summary>The ad system with the "Ads" profile freshly loaded, nothing busy, no calls recorded.</summary>
	public static void fresh()
	{
		World.start();
		if (!s_ready)
		{
			s_ready = true;
			NetA = ScriptableObject.CreateInstance<TestAdNetwork>();
			NetA.Identity = "NetA";
			NetB = ScriptableObject.CreateInstance<TestAdNetwork>();
			NetB.Identity = "NetB";
			AdSystemConfig config = ScriptableObject.CreateInstance<AdSystemConfig>();
			// The config lists the two test networks and the in-house adapter; m_ad_sdks is
			// written through World.set.
			World.set(config, "m_ad_sdks", new List<AdWrapperBase> { NetA, NetB, ScriptableObject.CreateInstance<InternalInterstitialAdapter>() });
			EngineLoop.RegisterResource(AdSystemConfig.ASSET_FILE_NAME, config);
			register_profile("Ads", PROFILE);
			register_profile("Off", @"{""Off"":[]}");
			AdSystem.initialize();
		}

		// Switching to the empty Off profile and back to Ads makes Ads load again rather than
		// keeping the one an earlier test used.
		AdSystem.request_profile("Off");
		AdSystem.request_profile("Ads");
		// IsBusy is cleared through reflection so an earlier test's busy window does not refuse
		// this test's first show.
		typeof(AdSystem).GetProperty("IsBusy").SetValue(null, false);
		// An ad left open by an earlier test is closed.
		AdSystemCore core = GameObject.Find(AdSystem.AD_SYSTEM_MANAGER_NAME).GetComponent<AdSystemCore>();
		World.set(core, "m_interstitial_is_active", false);
		World.set(core, "m_incentivized_is_active", false);
		// Runs before the call lists are cleared, so banner calls made while resetting never show
		// up in a test's assertions.
		core.show_banner_internal();
		NetA.Calls.Clear();
		NetB.Calls.Clear();
		// A test may have set BannerAccepts to false, so both networks take banners again.
		NetA.BannerAccepts = true;
		NetB.BannerAccepts = true;
	}

	private static void register_profile(string name, string json)
	{
		TextAsset asset = new TextAsset(json);
		asset.name = name;
		// The path AdProfiles/name matches where the game loads profiles from, and the asset name
		// is set to the same name.
		EngineLoop.RegisterResource("AdProfiles/" + name, asset);
	}
}

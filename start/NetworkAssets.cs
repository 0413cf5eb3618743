// The contents of the Resources assets that the game's network parts load: the app's ids (AppIDs), the
// store's offers on the IAPManager prefab, the ad system's config (AdSystemConfig) and the achievements'
// adapters (AchievementsAdapterConfig), built in code as
// the engine would load them. Called from Scenes.register_assets, after the plain assets, which these
// replace.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NetworkAssets
{
	const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>The app's ids on its platform (Google Play): the store key, the ad network's app key, the bundle, the maker's app id and the cross promotion's attribution token.</summary>
	public static readonly Dictionary<string, string> APP_IDS = new Dictionary<string, string> {
		{ "package_bundle_id", "com.example.game" },
		{ "internal_cross_promotion_id", "game" },
		{ "crosspromo_attribution_token", "stand-in" },
		{ "internal_game_id", "game" },
		{ "android_public_key", "stand-in" },
		{ "ironsource_app_key", "stand-in" },
	};

	/// <summary>The app's id lists: the game's leaderboards and achievements as "its name:Google Play Games id", and the partner milestones that the game sends (player levels, animals acquired, the lineage's habitats unlocked) as "milestone:Tapjoy pay-per-action id".</summary>
	public static readonly Dictionary<string, List<string>> APP_ID_LISTS = new Dictionary<string, List<string>> {
		{ "google_play_games_leaderboards", new List<string> { "Lifetime Animals Acquired:leaderboard_lifetime_animals_acquired" } },
		{ "google_play_games_achievements", new List<string> { "Master of the Universe:achievement_master_of_the_universe" } },
		{ "tapjoy_pay_per_action_ids", new List<string> {
			"PlayerLevel_03:action_player_level_03", "PlayerLevel_04:action_player_level_04", "PlayerLevel_05:action_player_level_05", "PlayerLevel_10:action_player_level_10", "PlayerLevel_25:action_player_level_25",
			"AnimalsAcquired_03:action_animals_acquired_03", "AnimalsAcquired_04:action_animals_acquired_04", "AnimalsAcquired_05:action_animals_acquired_05", "AnimalsAcquired_20:action_animals_acquired_20", "AnimalsAcquired_30:action_animals_acquired_30",
			"HabitatUnlocked_1:action_habitat_unlocked_1", "HabitatUnlocked_2:action_habitat_unlocked_2", "HabitatUnlocked_3:action_habitat_unlocked_3", "HabitatUnlocked_4:action_habitat_unlocked_4",
			"HabitatUnlocked_5:action_habitat_unlocked_5", "HabitatUnlocked_6:action_habitat_unlocked_6", "HabitatUnlocked_7:action_habitat_unlocked_7", "HabitatUnlocked_8:action_habitat_unlocked_8" } },
	};

	/// <summary>The ids that the Amazon build reads (the Google store key and the id lists, Play Games' and Tapjoy's milestones, are read only on Google Play): the ad network's app key, the maker's app id and the cross promotion's attribution token.</summary>
	public static readonly Dictionary<string, string> APP_IDS_AMAZON = new Dictionary<string, string> {
		{ "internal_cross_promotion_id", "game" },
		{ "crosspromo_attribution_token", "stand-in" },
		{ "internal_game_id", "game" },
		{ "ironsource_app_key", "stand-in" },
	};

	public const string PLATFORM_NAME = "Android";
	public const string PLATFORM_NAME_AMAZON = "Amazon";

	/// <summary>The store build that the AppIDs asset is made for (the start program's --store): Google Play ("google", the default) or Amazon ("amazon").</summary>
	public static string Store = "google";

	/// <summary>The store's offers: name (the product type the game asks for), store SKU, USD price, premium currency (none for a pack that gives only its gifts).</summary>
	public static readonly (string name, string sku, string usd, int premium)[] OFFERS = {
		("CurrencyPremium50_USD01", "currencypremium50_usd01", "0.99", 50),
		("CurrencyPremium300_USD05", "currencypremium300_usd05", "4.99", 300),
		("CurrencyPremium720_USD10", "currencypremium720_usd10", "9.99", 720),
		("CurrencyPremium1500_USD20", "currencypremium1500_usd20", "19.99", 1500),
		("CurrencyPremium4000_USD50", "currencypremium4000_usd50", "49.99", 4000),
		("CurrencyPremium10000_USD100", "currencypremium10000_usd100", "99.99", 10000),
		("PackFortuneWheel", "packfortunewheel", "1.99", 0),
	};

	public static void register()
	{
		EngineLoop.RegisterResource(AppIDs.ASSET_FILE_NAME, () => Store == "amazon" ? app_ids(PLATFORM_NAME_AMAZON, APP_IDS_AMAZON, new Dictionary<string, List<string>>()) : app_ids(PLATFORM_NAME, APP_IDS, APP_ID_LISTS));
		EngineLoop.RegisterResource(IAPManager.IAP_ASSET_NAME, iap_manager);
		EngineLoop.RegisterResource(AdSystemConfig.ASSET_FILE_NAME, ad_system_config);
		EngineLoop.RegisterResource(AchievementsAdapterConfig.ASSET_FILE_NAME, achievements_adapter_config);
	}

	static UnityEngine.Object achievements_adapter_config()
	{
		var asset = ScriptableObject.CreateInstance<AchievementsAdapterConfig>();
		asset.name = AchievementsAdapterConfig.ASSET_FILE_NAME;
		((List<AchievementsAdapterBase>)Scenes.get(asset, "m_achievements_adapters")).Add(ScriptableObject.CreateInstance<GooglePlayGamesAchievementsAdapter>());
		return asset;
	}

	/// <summary>The AppIDs asset, with the ids under the given platform, which it answers as its own.</summary>
	public static AppIDs app_ids(string platform, Dictionary<string, string> ids, Dictionary<string, List<string>> id_lists)
	{
		var asset = ScriptableObject.CreateInstance<AppIDs>();
		asset.name = AppIDs.ASSET_FILE_NAME;
		Scenes.set(asset, "m_platform_name", platform);
		var pairs = (System.Collections.IList)Scenes.get(asset, "m_platforms_to_app_ids");
		var pair = Activator.CreateInstance(pairs.GetType().GetGenericArguments()[0], FIELDS, null, new object[] { platform }, null);
		var collection = Scenes.get(pair, "m_app_ids");
		var add = collection.GetType().GetMethod("add_app_id");
		foreach (var id in ids) {
			var app_id = new AppID(AppID.DataTypes.StringType, id.Key);
			app_id.StringID = id.Value;
			add.Invoke(collection, new object[] { app_id });
		}
		foreach (var id in id_lists) {
			var app_id = new AppID(AppID.DataTypes.StringListType, id.Key);
			app_id.StringListID = id.Value;
			add.Invoke(collection, new object[] { app_id });
		}
		pairs.Add(pair);
		return asset;
	}

	static UnityEngine.Object iap_manager()
	{
		var prefab = EngineLoop.CreatePrefab(IAPManager.IAP_ASSET_NAME);
		prefab.AddComponent<IAPManager>();
		foreach (var o in OFFERS) {
			var offer = prefab.AddComponent<IAPOffer>();
			Scenes.set(offer, "m_name", o.name);
			Scenes.set(offer, "m_offer_id", o.sku);
			Scenes.set(offer, "m_usd_price", o.usd);
			if (o.premium == 0) continue;
			var action = ScriptableObject.CreateInstance<IAPOfferActionCurrencyPremium>();
			action.name = o.name;
			action.initialize(o.premium.ToString());
			((List<IAPOfferAction>)Scenes.get(offer, "m_offer_actions")).Add(action);
		}
		return prefab;
	}

	/// <summary>The ad system's config: the ad networks the game's placements name (Tapjoy's offer wall, IronSource's videos and interstitials) and the game's own interstitials.</summary>
	static UnityEngine.Object ad_system_config()
	{
		var config = ScriptableObject.CreateInstance<AdSystemConfig>();
		config.name = AdSystemConfig.ASSET_FILE_NAME;
		var sdks = (List<AdWrapperBase>)Scenes.get(config, "m_ad_sdks");
		foreach (var sdk in new AdWrapperBase[] { ScriptableObject.CreateInstance<TapjoyAdapter>(), ScriptableObject.CreateInstance<IronSourceAdapter>(), ScriptableObject.CreateInstance<InternalInterstitialAdapter>() }) {
			sdk.name = sdk.GetType().Name;
			sdks.Add(sdk);
		}
		return config;
	}
}

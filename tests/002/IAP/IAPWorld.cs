// Builds the store as the game's scene holds it: an "IAPManager" object carrying the IAPOffer
// components (each with its offer actions), for the Google or the Amazon store as the AppIDs
// asset names the platform. Offer actions here are test doubles that count what they unlock.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[IAPOfferActionName("Coins")]
public class TestCoinsAction : IAPOfferActionConsumable
{
	public int Granted;
	public override bool initialize(string val) { return true; }
	public override void unlock_from_purchase() { Granted += 100; }
	public override int get_num_consumables() { return 100; }
}

[IAPOfferActionName("NoAds")]
public class TestNoAdsAction : IAPOfferActionEntitlement
{
	public bool Unlocked;
	public override bool initialize(string val) { return true; }
	public override void unlock_from_purchase() { Unlocked = true; }
	public override string get_entitlement_description() { return "No ads"; }
	public override bool unlock_from_update() { Unlocked = true; return true; }
	protected override bool is_entitlement_unlocked() { return Unlocked; }
}

public static class IAPWorld
{
	public static TestCoinsAction Coins;
	public static TestNoAdsAction NoAds;
	public static IAPOffer CoinsOffer;
	public static IAPOffer NoAdsOffer;
	public static IAPOffer BrokenOffer;

	/// <summary>A new store for the platform ("GooglePlay" or "Amazon"), initialized while online.</summary>
	public static IAPManager build(string platform)
	{
		World.start();
		World.app_ids(platform, new Dictionary<string, string> { { "android_public_key", "test-public-key" } });

		GameObject old = GameObject.Find("IAPManager");
		if (old != null)
		{
			Object.DestroyImmediate(old);
		}

		World.set_static(typeof(IAPManager), "s_instance", null);
		// The store plugins keep their listeners in static state: the old platform lets go of them.
		foreach (string e in new[] { "billingSupportedEvent", "billingNotSupportedEvent", "queryInventorySucceededEvent", "queryInventoryFailedEvent",
			"purchaseSucceededEvent", "purchaseFailedEvent", "consumePurchaseSucceededEvent", "consumePurchaseFailedEvent" })
		{
			World.set_static(typeof(GoogleIABManager), e, null);
		}

		foreach (string l in new[] { "m_product_data_listeners", "m_purchase_listeners", "m_user_data_listeners", "m_purchase_updates_listeners" })
		{
			World.set(com.amazon.device.iap.cpt.AmazonIapV2Impl.Instance, l, null);
		}

		GoogleIAB.TestNextPurchaseSucceeds = false;
		com.amazon.device.iap.cpt.AmazonIapV2Impl.TestNextPurchaseSucceeds = false;
		Singleton<IAPReceiptManager>.Instance.set_implementation(null);
		string receipts = Path.Combine(Application.persistentDataPath, "IAP");
		if (Directory.Exists(receipts))
		{
			Directory.Delete(receipts, true);
		}

		Coins = ScriptableObject.CreateInstance<TestCoinsAction>();
		NoAds = ScriptableObject.CreateInstance<TestNoAdsAction>();
		EngineLoop.Build(() =>
		{
			GameObject store = new GameObject("IAPManager");
			CoinsOffer = offer(store, "Coins", "com.game.coins", "1.99", Coins);
			NoAdsOffer = offer(store, "NoAds", "com.game.noads", "4.99", NoAds);
			BrokenOffer = offer(store, "Broken", string.Empty, "0.99", null);
			store.AddComponent<IAPManager>();
		});

		World.set_connected(true);
		IAPManager.Instance.initialize(false);
		return IAPManager.Instance;
	}

	private static IAPOffer offer(GameObject store, string name, string id, string usd, IAPOfferAction action)
	{
		IAPOffer offer = store.AddComponent<IAPOffer>();
		World.set(offer, "m_name", name);
		World.set(offer, "m_offer_id", id);
		World.set(offer, "m_usd_price", usd);
		if (action != null)
		{
			((List<IAPOfferAction>)World.get(offer, "m_offer_actions")).Add(action);
		}

		return offer;
	}
}

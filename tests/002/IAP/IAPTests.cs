/*
 * Each test builds the store with IAPWorld.build for one platform and buys through IAPWorld's
 * offers. It reads the results from the purchase events gathered in m_events, the granted items
 * and the pending receipts. The TestNextPurchaseSucceeds flags on GoogleIAB and AmazonIapV2Impl
 * are static, so a test that sets one without a purchase consuming it sets it back to false. The
 * handlers are added per test instance and removed in Dispose, which also leaves the connection
 * off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.amazon.device.iap.cpt;
using Xunit;

// In-app purchase through IAPManager and the offers, with the Google and Amazon billing
// stand-ins: unpaid by default, paid only where the test says so.
public class IAPTests : IDisposable
{
	private readonly List<string> m_events = new List<string>();
	private readonly Action<string> m_failed;
	private readonly Action<IAPOffer> m_succeeded;

	public IAPTests()
	{
		m_failed = reason => m_events.Add("failed " + reason);
		m_succeeded = offer => m_events.Add("succeeded " + offer.Name);
		IAPManager.on_purchase_failed_event += m_failed;
		IAPManager.on_purchase_successful_event += m_succeeded;
	}

	public void Dispose()
	{
		IAPManager.on_purchase_failed_event -= m_failed;
		IAPManager.on_purchase_successful_event -= m_succeeded;
		World.set_connected(false);
	}

	private static List<IAPReceipt> pending()
	{
		// A snapshot list of the receipt manager's pending receipts.
		return Singleton<IAPReceiptManager>.Instance.get_all_pending_receipts().ToList();
	}

	[Fact]
	public void google_store_refuses_an_unpaid_purchase_and_grants_a_paid_one_with_a_receipt()
	{
		IAPManager store = IAPWorld.build("GooglePlay");
		// Resets the made-purchase-ever flag so the false check below does not depend on earlier
		// tests.
		store.debug_reset_made_purchase_ever();
		Assert.True(store.Initialized);
		Assert.True(store.ReadyForPurchases);
		Assert.Equal(GoogleIAB.PLACEHOLDER_PRICE, IAPWorld.CoinsOffer.Price);

		// Without TestNextPurchaseSucceeds, the purchase fails after two frames with "User
		// canceled", grants nothing and leaves MadePurchaseEver false.
		ITransactionInfo unpaid = IAPWorld.CoinsOffer.purchase();
		World.frames(2);
		Assert.Equal(TransactionResult.Failed, unpaid.Status);
		Assert.Equal(new[] { "failed User canceled" }, m_events);
		Assert.Equal(0, IAPWorld.Coins.Granted);
		Assert.False(store.MadePurchaseEver);

		// Offline, so the receipt waits on disk for the validation server.
		World.set_connected(false);
		// The flag pays only the next purchase; it grants 100 coins and sets the purchase flags.
		GoogleIAB.TestNextPurchaseSucceeds = true;
		ITransactionInfo paid = IAPWorld.CoinsOffer.purchase();
		World.frames(2);
		Assert.Equal(TransactionResult.Successful, paid.Status);
		Assert.Equal("succeeded Coins", m_events.Last());
		Assert.Equal(100, IAPWorld.Coins.Granted);
		Assert.True(store.MadePurchaseEver);
		Assert.True(store.MadePurchaseThisSession);
		Assert.False(store.PurchaseInProgress);

		// The Purchase event reaches the Leanplum recorder with the offer name as info and the
		// 1.99 price as value, compared to six decimals.
		var store_purchase = LeanplumSDK.LeanplumFactory.SDK.TrackedEvents.Last(e => e.Name == "Purchase");
		Assert.Equal("Coins", store_purchase.Info);
		Assert.Equal(1.99, store_purchase.Value, 6);

		// Being offline, the receipt stays pending with the sku, the USD price, the store receipt
		// and the metrics data naming the offer.
		IAPReceipt receipt = Assert.Single(pending());
		Assert.Equal("com.game.coins", receipt.sku);
		Assert.Equal("1.99", receipt.usd_price);
		Assert.Contains("purchase_token", receipt.receipt);
		Assert.Equal("Coins", receipt.metrics_additional_data["Offer"]);
	}

	[Fact]
	public void amazon_store_refuses_an_unpaid_purchase_and_grants_a_paid_one_with_a_receipt()
	{
		IAPManager store = IAPWorld.build("Amazon");
		Assert.True(store.Initialized);

		IAPWorld.CoinsOffer.purchase();
		World.frames(2);
		// Amazon gives its own STATUS_FAILED text as the failure reason.
		Assert.Equal(new[] { "failed " + AmazonIapV2Impl.STATUS_FAILED }, m_events);
		Assert.Equal(0, IAPWorld.Coins.Granted);

		World.set_connected(false);
		AmazonIapV2Impl.TestNextPurchaseSucceeds = true;
		IAPWorld.CoinsOffer.purchase();
		World.frames(2);
		Assert.Equal("succeeded Coins", m_events.Last());
		Assert.Equal(100, IAPWorld.Coins.Granted);

		IAPReceipt receipt = Assert.Single(pending());
		// The Amazon receipt is JSON carrying the local user id and version "2.0".
		Dictionary<string, object> meta = receipt.receipt.dictionary_from_json();
		Assert.Equal(AmazonIapV2Impl.LOCAL_USER_ID, meta["user_id"]);
		Assert.Equal("2.0", meta["version"]);
	}

	[Fact]
	public void an_entitlement_is_sold_once_and_restored_from_the_store_on_the_next_start()
	{
		((List<GooglePurchase>)World.get_static(typeof(GoogleIAB), "s_owned")).Clear();
		// The owned list cleared just before is GoogleIAB's static inventory; it is emptied so
		// that purchases from earlier tests are not found here.
		IAPWorld.build("GooglePlay");
		World.set_connected(false);
		GoogleIAB.TestNextPurchaseSucceeds = true;
		IAPWorld.NoAdsOffer.purchase();
		World.frames(2);
		Assert.True(IAPWorld.NoAds.Unlocked);
		Assert.Equal("succeeded NoAds", m_events.Last());

		// Owned, so a second purchase stops before the store is asked.
		GoogleIAB.TestNextPurchaseSucceeds = true;
		// The offer returns null and the flag is still true, showing the store was never asked;
		// the flag is then cleared so it cannot pay for an unrelated purchase.
		Assert.Null(IAPWorld.NoAdsOffer.purchase());
		Assert.True(GoogleIAB.TestNextPurchaseSucceeds);
		GoogleIAB.TestNextPurchaseSucceeds = false;

		// The next start finds the purchase in the store's inventory and unlocks it again.
		IAPManager store = IAPWorld.build("GooglePlay");
		// Rebuilding finds NoAds in GoogleIAB's inventory and unlocks it again, sets
		// MadePurchaseEver, and grants no coins.
		Assert.True(IAPWorld.NoAds.Unlocked);
		Assert.True(store.MadePurchaseEver);
		Assert.Equal(0, IAPWorld.Coins.Granted);
	}

	[Fact]
	public void an_offer_without_a_store_id_fails_without_reaching_the_store()
	{
		IAPWorld.build("GooglePlay");
		string reason = null;
		IAPWorld.BrokenOffer.on_purchase_failed_event += (offer, error) => reason = error;
		GoogleIAB.TestNextPurchaseSucceeds = true;
		// An offer with no store id fails at once with a message naming the offer and returns
		// null, leaving the flag set, which is why the flag is reset after.
		Assert.Null(IAPWorld.BrokenOffer.purchase());
		Assert.Equal("No offer ID found for IAPOffer Broken", reason);
		Assert.True(GoogleIAB.TestNextPurchaseSucceeds);
		GoogleIAB.TestNextPurchaseSucceeds = false;
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// In-app purchase through the game's own path: the premium product of the shop buys its store offer
/// through IAPManager and the Google billing stand-in (which answers unpaid unless the test says),
/// the store's receipt goes to the data portal's stand-in for validation.
/// </summary>
[Collection("Game")]
public class PurchaseTests
{
	static ProductCurrencyPremium premium_product()
	{
		return ProductManager.get_product(ProductTypeIAP.CurrencyPremium50_USD01);
	}

	/// <summary>Runs frames until the condition holds (the store and the server answer off the frame loop).</summary>
	[Fact]
	public void premium_purchase_pays_only_when_the_store_takes_payment_and_its_receipt_validates()
	{
		Assert.True(GameFixture.frames_until(() => IAPManager.Instance.ReadyForPurchases), "the store did not become ready");
		var product = premium_product();
		Assert.NotNull(product.Offer);
		double before = CurrencyManager.get_amount(CurrencyType.Premium);

		string failure = null;
		Action<string> on_failed = reason => failure = reason;
		IAPHelper.on_iap_purchase_failed_event += on_failed;
		product.finalize_purchase(PurchaseType.Default);
		IAPHelper.on_iap_purchase_failed_event -= on_failed;
		Assert.NotNull(failure);
		Assert.Equal(before, CurrencyManager.get_amount(CurrencyType.Premium));

		IAPReceipt validated = null;
		ProductCurrencyPremium purchased = null;
		Action<IAPReceipt, IAPOffer> on_validated = (receipt, offer) => validated = receipt;
		Action<ProductCurrencyPremium, ValidationBehavior> on_purchased = (p, source) => purchased = p;
		IAPManager.on_receipt_validated_event += on_validated;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_purchased;
		try {
			GoogleIAB.TestNextPurchaseSucceeds = true;
			product.finalize_purchase(PurchaseType.Default);
			Assert.True(GameFixture.frames_until(() => validated != null), "the receipt was not validated");
		}
		finally {
			IAPManager.on_receipt_validated_event -= on_validated;
			ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_purchased;
		}
		Assert.Same(product, purchased);
		// The store's premium currency counts where the game's currencies hold it (CurrencyManager's data).
		double paid = CurrencyManager.is_valid(CurrencyType.PremiumIAP) ? product.get_amount(CurrencyType.Premium, false, true) : 0;
		Assert.Equal(before + paid, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(product.Offer.OfferID, validated.sku);
		Assert.True(IAPManager.Instance.MadePurchaseEver);
	}

	/// <summary>
	/// The receipt check: a store purchase token already validated under another receipt comes back
	/// from the server as a duplicate, the receipt is kept as invalid and the player is marked.
	/// </summary>
	[Fact]
	public void a_receipt_reusing_a_purchase_token_is_refused_and_the_player_marked()
	{
		Assert.True(GameFixture.frames_until(() => IAPManager.Instance.ReadyForPurchases), "the store did not become ready");
		IAPOffer offer = premium_product().Offer;
		string receipt = "{\"bundle_id\":\"" + AppIDs.PackageBundleID + "\",\"purchase_token\":\"" + Guid.NewGuid().ToString("N") + "\"}";
		IAPReceipt first = null, second = null;
		bool first_valid = false, second_valid = true;
		Action<IAPReceipt, IAPOffer> on_validated = (r, o) => { if (r == first) first_valid = true; if (r == second) second_valid = true; };
		Action<IAPReceipt> on_invalidated = r => { if (r == second) second_valid = false; };
		IAPReceiptManager.on_receipt_validated_event += on_validated;
		IAPReceiptManager.on_receipt_invalidated_event += on_invalidated;
		try {
			first = IAPReceiptManager.Instance.create_and_validate_receipt(receipt, offer.OfferID, offer, new Dictionary<string, string>(), null, IAPReceiptValidator.Platforms.Google);
			Assert.True(GameFixture.frames_until(() => first_valid), "the first receipt was not validated");
			second = IAPReceiptManager.Instance.create_and_validate_receipt(receipt, offer.OfferID, offer, new Dictionary<string, string>(), null, IAPReceiptValidator.Platforms.Google);
			Assert.True(GameFixture.frames_until(() => second.validation_status != IAPReceipt.ValidationStatus.Pending), "the second receipt was not answered");
		}
		finally {
			IAPReceiptManager.on_receipt_validated_event -= on_validated;
			IAPReceiptManager.on_receipt_invalidated_event -= on_invalidated;
		}
		Assert.Equal(IAPReceipt.ValidationStatus.Invalid, second.validation_status);
		Assert.False(second_valid);
		Assert.Contains(IAPManager.Instance.get_all_invalid_unconsumed_receipt_ids(), id => id == second.receipt_id);
		Assert.Equal("DuplicateReceipt", LeanplumSDK.LeanplumFactory.SDK.UserAttributes["Cheater"]);
	}
}

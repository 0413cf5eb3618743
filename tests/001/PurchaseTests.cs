using System;
using System.Collections.Generic;
using System.Linq;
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

	/// <summary>Taps the product's row in the shop, as opened from the premium currency's plus button.</summary>
	static void tap_in_shop(ProductCurrencyPremium product)
	{
		if (!ScreenManager.is_active<ScreenShop>()) {
			UiTests.back_to_map();
			HUD.Top.on_add_currency_premium_click();
			GameFixture.frames(30);
		}
		EconomyTests.up<WidgetProductIAP>(w => w.Product == product).on_purchase_click();
	}

	/// <summary>Buys the product through its widget, paid through the billing stand-in's hook; answers the validated receipt.</summary>
	static IAPReceipt buy_paid(System.Action tap)
	{
		IAPReceipt validated = null;
		Action<IAPReceipt, IAPOffer> on_validated = (receipt, offer) => validated = receipt;
		IAPManager.on_receipt_validated_event += on_validated;
		try {
			GoogleIAB.TestNextPurchaseSucceeds = true;
			tap();
			Assert.True(GameFixture.frames_until(() => validated != null), "the receipt was not validated");
		}
		finally {
			IAPManager.on_receipt_validated_event -= on_validated;
		}
		return validated;
	}

	[Fact]
	public void a_premium_pack_tapped_in_the_shop_pays_only_when_the_store_takes_payment_and_its_receipt_validates()
	{
		Assert.True(GameFixture.frames_until(() => IAPManager.Instance.ReadyForPurchases), "the store did not become ready");
		var product = premium_product();
		Assert.NotNull(product.Offer);
		double before = CurrencyManager.get_amount(CurrencyType.Premium);

		string failure = null;
		Action<string> on_failed = reason => failure = reason;
		IAPHelper.on_iap_purchase_failed_event += on_failed;
		tap_in_shop(product);
		IAPHelper.on_iap_purchase_failed_event -= on_failed;
		Assert.NotNull(failure);
		Assert.Equal(before, CurrencyManager.get_amount(CurrencyType.Premium));

		ProductCurrencyPremium purchased = null;
		Action<ProductCurrencyPremium, ValidationBehavior> on_purchased = (p, source) => purchased = p;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_purchased;
		IAPReceipt validated;
		try {
			validated = buy_paid(() => tap_in_shop(product));
		}
		finally {
			ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_purchased;
		}
		Assert.Same(product, purchased);
		Assert.Equal(before + product.get_amount(CurrencyType.Premium, false, true), CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(product.Offer.OfferID, validated.sku);
		Assert.True(IAPManager.Instance.MadePurchaseEver);
		UiTests.back_to_map();
	}

	[Fact]
	public void the_fortune_wheels_pack_bought_on_the_wheel_gives_its_tokens()
	{
		Assert.True(GameFixture.frames_until(() => IAPManager.Instance.ReadyForPurchases), "the store did not become ready");
		var wheel = EconomyTests.open_wheel();
		var pack = EconomyTests.up<WidgetProductIAP>(w => w.Product == ProductManager.ProductFortuneWheel);
		double tokens = CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel);

		buy_paid(pack.on_purchase_click);
		Assert.Equal(tokens + ProductManager.ProductFortuneWheel.get_amount(CurrencyType.TokenFortuneWheel), CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel));
		Assert.True(ProductManager.ProductFortuneWheel.get_amount(CurrencyType.TokenFortuneWheel) > 0);
		PopupManager.navigate_backwards();
		GameFixture.frames(10);
		wheel.on_dismiss_click();
		UiTests.back_to_map();
	}

	/// <summary>The premium subscription's offer, an interstitial of players from level 7 with no subscription running, waits only for its level (5).</summary>
	[Fact]
	public void the_subscription_offer_can_show_to_a_player_past_its_level()
	{
		UiTests.back_to_map();
		if (!(ScreenManager.get_active() is ScreenMap)) HUD.Bottom.on_map_click();
		EconomyTests.clear_tutorials();
		try {
			FeatureSetup.returning_player(7);
			Assert.True(GameFixture.frames_until(() => new InternalInterstitialCurrencyPremiumSubscription().can_show(), 300), "the subscription offer cannot show");
		} finally {
			FeatureSetup.restore_player();
		}
	}

	/// <summary>A finger's tap on the button through the UI camera and UICamera; answers whether its click reached the button.</summary>
	static bool touch(UIButton button)
	{
		Vector3 p = UIManager.Camera2D.WorldToScreenPoint(button.GetComponent<BoxCollider>().bounds.center);
		int clicks = 0;
		UICamera.VoidDelegate on_click = go => { if (go == button.gameObject) clicks++; };
		UICamera.onClick += on_click;
		try {
			UiTests.finger(p, p);
		}
		finally {
			UICamera.onClick -= on_click;
		}
		return clicks > 0;
	}

	/// <summary>
	/// The shop's list scrolls up and down in its panel: its soft-currency section button, tapped with
	/// the shop opened on the premium currency's first row, brings the soft currency's row from below
	/// the UI's screen onto it, where a finger's touch reaches its product's purchase button.
	/// </summary>
	[Fact]
	public void the_shops_soft_currency_button_brings_its_row_on_screen_where_a_touch_reaches_its_product()
	{
		UiTests.back_to_map();
		EconomyTests.clear_tutorials();
		HUD.Top.on_add_currency_premium_click();
		GameFixture.frames(30);
		var shop = Assert.IsType<ScreenShop>(ScreenManager.get_active());
		var product = ProductManager.get_product(ProductType.CurrencySoft_00);
		var button = EconomyTests.up<WidgetProductStandard>(w => w.Product == product).GetComponentsInChildren<UIButton>(true)
			.First(b => b.onClick.Any(d => d.methodName == "on_purchase_click"));
		Assert.False(button.IsOnScreen);

		shop.on_currency_soft_click();
		GameFixture.frames(60);
		Assert.True(button.IsOnScreen, "the soft currency's row is off the UI's screen");
		Assert.True(touch(button), "the touch did not reach the soft currency's purchase button");
		UiTests.back_to_map();
	}

	/// <summary>
	/// The offer that a not-enough popup shows, touched by a finger with its price in premium given
	/// (a price of 30 or more confirmed): answers the premium it cost.
	/// </summary>
	static double touch_offer(double price)
	{
		var offer = EconomyTests.up<WidgetProductCurrency>(w => w is WidgetProductCurrencyPerkExchange || w is WidgetProductCurrencySoftExchange);
		Assert.True(offer != null, "the popup offers nothing");
		CurrencyManager.add_amount(CurrencyType.Premium, price, CurrencySource.Debug);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		Assert.True(touch(offer.GetComponentsInChildren<UIButton>(true).First(b => b.onClick.Any(d => d.methodName == "on_purchase_click"))), "the touch did not reach the offer");
		(PopupManager.get_active() as PopupConfirmation)?.on_confirm_click();
		GameFixture.frames_until(() => CurrencyManager.get_amount(CurrencyType.Premium) < premium, 300);
		return premium - CurrencyManager.get_amount(CurrencyType.Premium);
	}

	/// <summary>
	/// Short of perk currency for a perk, its not-enough popup offers the shortfall for premium; the
	/// offer touched pays its price and the perk is bought.
	/// </summary>
	[Fact]
	public void short_of_perk_currency_a_perks_popup_offers_the_shortfall_for_premium_and_its_touch_buys_the_perk()
	{
		UiTests.skip_intro(() => { TutorialManager.skip<TutorialPerks_05>(); UiTests.skip_due_tutorials(); });
		UiTests.back_to_map();
		FeatureSetup.returning_player(ABVariables.PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT.Value);
		var perk = new[] { "1", "3", "2" }.Select(PerkManager.get_definition).FirstOrDefault(x => !PerkManager.is_active(x) && x.IsAvailable);
		// All bought by the shared game's tests: the save of a player who has not bought the last one.
		if (perk == null) SaveSystem.set_bool((perk = PerkManager.get_definition("2")).UniqueID, false);
		try {
			CurrencyManager.remove_amount(CurrencyType.Perk, CurrencyManager.get_amount(CurrencyType.Perk), CurrencySource.Debug);
			HUD.Bottom.on_perks_click();
			GameFixture.frames(30);
			var screen = ScreenManager.get<ScreenPerks>();
			screen.get_widget_perk(perk).on_show_info_click();
			GameFixture.frames(10);
			screen.WidgetPerkInfo.WidgetProduct.on_purchase_click();
			GameFixture.frames(10);
			Assert.True(PopupManager.is_active<PopupNotEnoughCurrencyPerk>());

			double shortfall = ProductPerk.get_price(perk).Amount, price = ProductCurrencyPerkExchange.get_currency_premium_conversion(shortfall);
			Assert.Equal(price, touch_offer(price));
			Assert.Equal(shortfall, ProductManager.ProductCurrencyPerkExchange.Shortfall);
			Assert.True(PerkManager.is_active(perk));
			Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.Perk));
		} finally {
			FeatureSetup.restore_player();
			UiTests.back_to_map();
		}
	}

	/// <summary>
	/// Short of soft currency for the perks screen's soft offer of perk currency, the soft popup
	/// offers the shortfall for premium; the offer touched pays its price and the perk currency is
	/// bought.
	/// </summary>
	[Fact]
	public void short_of_soft_currency_the_soft_popup_offers_the_shortfall_for_premium_and_its_touch_buys_the_product()
	{
		UiTests.skip_intro(() => { TutorialManager.skip<TutorialPerks_05>(); UiTests.skip_due_tutorials(); });
		UiTests.back_to_map();
		FeatureSetup.returning_player(ABVariables.PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT.Value);
		double soft = 0;
		try {
			HUD.Bottom.on_perks_click();
			GameFixture.frames(30);
			var product = ProductManager.ProductCurrencyPerkSoft;
			double perk = CurrencyManager.get_amount(CurrencyType.Perk), granted = product.Delta.Amount, shortfall = product.Price.Amount;
			CurrencyManager.remove_amount(CurrencyType.Soft, soft = CurrencyManager.get_amount(CurrencyType.Soft), CurrencySource.Debug);
			EconomyTests.up<WidgetProductCurrencyPerk>(w => w.Product == product).on_purchase_click();
			GameFixture.frames(10);
			Assert.True(PopupManager.is_active<PopupNotEnoughCurrencySoft>());

			// The zoo's profit may have come in since the soft was taken, so the shortfall is at most the price.
			double offered = ProductManager.ProductCurrencySoftExchange.Shortfall;
			Assert.InRange(offered, 1, shortfall);
			double price = ProductCurrencySoftExchange.get_currency_premium_conversion(offered);
			Assert.Equal(price, touch_offer(price));
			Assert.Equal(perk + granted, CurrencyManager.get_amount(CurrencyType.Perk));
		} finally {
			// The shared game's soft given back.
			CurrencyManager.add_amount(CurrencyType.Soft, soft, CurrencySource.Debug);
			FeatureSetup.restore_player();
			UiTests.back_to_map();
		}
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

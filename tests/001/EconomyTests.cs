/*
 * Tests for the game's economy, run on one shared running game. Some tests call the managers
 * directly (currencies, player level, products, rewards, daily gift, VIP, profit boost, fortune
 * wheel) and compare amounts before and after. Others tap the same handlers a player taps on
 * screens, widgets, toasts and popups, then let frames pass until the game reacts. Because every
 * test in the "Game" collection shares that state, each one reads its starting values first and
 * asserts on differences, not fixed totals. UI tests return to the map before and after. Event
 * listeners are always removed in finally blocks so they never outlive a test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Currencies and player level, shop products bought with game currency, rewards and crates, daily
/// gift, VIP, profit boost, fortune wheel, gacha and the message popup: each job through the handlers
/// a player taps (the shop's rows, the screens' buttons, a toast), then the rules under them through
/// the game's own managers, on the game as the start program starts it.
/// </summary>
[Collection("Game")]
public class EconomyTests
{
	/// <summary>
	/// Every test tops up a currency through this helper, which adds the amount with the Debug
	/// source before a purchase or spend.
	/// </summary>
	static void give(CurrencyType type, double amount)
	{
		CurrencyManager.add_amount(type, amount, CurrencySource.Debug);
	}

	/// <summary>The live component of the type that is up (active in the scene) and matches.</summary>
	internal static T up<T>(System.Func<T, bool> match = null) where T : Component
	{
		// Looks through every live component of type T and returns the first whose game object is
		// active in the hierarchy and which passes the optional filter. Hidden copies are skipped.
		// When nothing matches it returns null, which the frames_until predicates handle with ?.
		return Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy && (match == null || match(x)));
	}

	/// <summary>
	/// The intro taken down as the game's chain skip does (saving left as it was for the other tests)
	/// and the text of any other step tapped away, as a player moves on.
	/// </summary>
	internal static void clear_tutorials()
	{
		// The chain skip may change Main.IsSavingEnabled, so the flag is read before the skip and
		// written back after it.
		bool saving = Main.IsSavingEnabled;
		TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
		Main.IsSavingEnabled = saving;
		// At most five text steps are tapped, with 30 frames after each so the next step can
		// appear. The loop ends early once no tutorial is active, and it always ends even if steps
		// keep coming.
		for (int i = 0; i < 5 && TutorialManager.get_active() != null; i++) {
			TutorialManager.get_active().on_text_step_click();
			GameFixture.frames(30);
		}
	}

	/// <summary>The fortune wheel as its toast opens it, with a token to spin.</summary>
	internal static ScreenFortuneWheel open_wheel()
	{
		// Starts from the map with tutorials cleared, grants one wheel token, taps the wheel's
		// toast and returns the active ScreenFortuneWheel. The result is null if the wheel is not
		// up after 30 frames.
		UiTests.back_to_map();
		clear_tutorials();
		give(CurrencyType.TokenFortuneWheel, 1);
		HUD.Toaster.get<ToastFortuneWheel>().on_click();
		GameFixture.frames(30);
		return up<ScreenFortuneWheel>();
	}

	/// <summary>Taps spin and waits for the wheel to stop and pay.</summary>
	static void spin(ScreenFortuneWheel wheel)
	{
		// The flag is set by the static spin-complete event. The handler is removed in finally, so
		// a failed 900-frame wait does not leave it subscribed for later tests.
		bool complete = false;
		System.Action on_complete = () => complete = true;
		ScreenFortuneWheel.on_screen_fortune_wheel_spin_complete_event += on_complete;
		try {
			wheel.on_spin_click();
			Assert.True(GameFixture.frames_until(() => complete, 900), "the wheel did not stop");
		} finally {
			ScreenFortuneWheel.on_screen_fortune_wheel_spin_complete_event -= on_complete;
		}
	}

	[Fact]
	public void xp_raises_the_player_level_and_its_screen_shows_the_rewards_it_pays()
	{
		UiTests.back_to_map();
		clear_tutorials();
		// Level and premium are read first because the shared game may already be past level 1.
		// Granting exactly get_xp_required raises the level by one, and the listener keeps the new
		// level passed by the event.
		int level = PlayerManager.Level;
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		int raised = 0;
		System.Action<int, int> listener = (from, to) => raised = to;
		PlayerManager.on_player_level_changed_event += listener;
		try {
			give(CurrencyType.XP, PlayerManager.get_xp_required());
		} finally {
			PlayerManager.on_player_level_changed_event -= listener;
		}
		Assert.Equal(level + 1, PlayerManager.Level);
		Assert.Equal(level + 1, raised);
		// Only the step from level 1 to 2 has a known premium reward, so premium is checked only
		// there.
		if (level == 1) {
			// level 2's reward in the scene data: 5 premium (and a fortune wheel token)
			Assert.Equal(premium + 5, CurrencyManager.get_amount(CurrencyType.Premium));
		}

		// the screen shows every level gained since it last showed, with their rewards
		Assert.True(GameFixture.frames_until(() => up<ScreenPlayerLevelUp>()?.LevelNew > level, 600), "no level-up screen");
		var screen = up<ScreenPlayerLevelUp>();
		var rewards = new List<RewardBase>();
		// get_rewards fills the list with the rewards of every level from LevelPrevious to
		// LevelNew, and the screen should show one WidgetReward per reward.
		PlayerManager.get_rewards(screen.LevelPrevious, screen.LevelNew, ref rewards);
		Assert.True(GameFixture.frames_until(() => screen.GetComponentsInChildren<WidgetReward>().Length == rewards.Count, 300), "the rewards were not shown");
		screen.on_screen_click();
		screen.on_screen_click();
		UiTests.back_to_map();
	}

	[Fact]
	public void the_level_tables_give_levels_and_animal_level_up_xp()
	{
		// With no XP the player is level 1. Level 3 is reached at 30 XP but not at 29, and any
		// huge XP clamps to MaxLevel.
		Assert.Equal(1, PlayerManager.get_level_from_xp(0));
		Assert.Equal(2, PlayerManager.get_level_from_xp(29));
		Assert.Equal(3, PlayerManager.get_level_from_xp(30));
		Assert.Equal(PlayerManager.MaxLevel, PlayerManager.get_level_from_xp(1e9));
		// levels 4 and 5 pay 4*10 + 5*5, and level 5 passes the previous best of 4: 1*0.5*(5+4+1)
		Assert.Equal(70, PlayerManager.get_xp_animal_level_up(3, 5, 4));
		// When no level is gained (5 to 5, best already 5), no XP is paid.
		Assert.Equal(0, PlayerManager.get_xp_animal_level_up(5, 5, 5));
	}

	[Fact]
	public void a_profit_multiplier_grant_replaces_its_base_of_one()
	{
		// A multiplier of exactly 1 is replaced by the grant instead of added to. From 1, a grant
		// of 3 gives 3; from 3 it gives 6.
		double before = CurrencyManager.get_amount(CurrencyType.ProfitMultiplier);
		give(CurrencyType.ProfitMultiplier, 3);
		Assert.Equal(before == 1 ? 3 : before + 3, CurrencyManager.get_amount(CurrencyType.ProfitMultiplier));
	}

	[Fact]
	public void currency_removal_needs_a_spending_source_and_the_amount()
	{
		give(CurrencyType.CrateKey, 3);
		double keys = CurrencyManager.get_amount(CurrencyType.CrateKey);
		// Each failing call must leave the keys untouched. The final check, keys minus the 2 taken
		// by the one valid call, confirms this.
		Assert.False(CurrencyManager.remove_amount(CurrencyType.CrateKey, 1, CurrencySource.Achievement));
		Assert.False(CurrencyManager.remove_amount(CurrencyType.CrateKey, keys + 1, CurrencySource.ProductRewardCrate));
		Assert.False(CurrencyManager.remove_amount(new CurrencyDelta(CurrencyType.Premium, 1, CurrencySource.ProductRewardCrate)));
		Assert.True(CurrencyManager.remove_amount(CurrencyType.CrateKey, 2, CurrencySource.ProductRewardCrate));
		Assert.Equal(keys - 2, CurrencyManager.get_amount(CurrencyType.CrateKey));
	}

	[Fact]
	public void premium_is_spent_across_its_kinds()
	{
		// get_amount(Premium) reads the total across premium kinds. Spending that total leaves
		// Premium at 0 even though PremiumVideo was granted separately. Asking one more than the
		// total returns null.
		CurrencyManager.add_amount(CurrencyType.PremiumVideo, 4, CurrencySource.VideoIncent);
		give(CurrencyType.Premium, 3);
		double total = CurrencyManager.get_amount(CurrencyType.Premium);
		Assert.Null(CurrencyManager.remove_amount_currency_premium(total + 1, CurrencySource.ProductPerk));
		var receipt = CurrencyManager.remove_amount_currency_premium(total, CurrencySource.ProductPerk);
		// The receipt lists what was taken from each kind, and its amounts add up to the total
		// asked for.
		Assert.Equal(total, receipt.Sum(x => x.Amount));
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.Premium));
	}

	[Fact]
	public void a_shop_product_is_bought_with_game_currency()
	{
		var product = ProductManager.get<ProductCurrencyPerk>(x => x.ProductType == ProductType.CurrencyPerkPremium);
		// refresh runs before Price and Delta are read, so the values the test checks against are
		// current.
		product.refresh();
		CurrencyDelta price = product.Price;
		double granted = product.Delta.Amount;
		// All premium is spent first, so the first finalize_purchase cannot pay and must grant no
		// perk.
		CurrencyManager.remove_amount_currency_premium(CurrencyManager.get_amount(CurrencyType.Premium), CurrencySource.Debug);
		double perk = CurrencyManager.get_amount(CurrencyType.Perk);

		product.finalize_purchase(PurchaseType.Default);
		Assert.Equal(perk, CurrencyManager.get_amount(CurrencyType.Perk));

		// Exactly the price is given, so a successful purchase leaves premium at 0, adds
		// Delta.Amount of perk and counts one more purchase.
		give(CurrencyType.Premium, price.Amount);
		Assert.True(CurrencyManager.has_amount(price));
		int purchases = product.NumPurchases;
		product.finalize_purchase(PurchaseType.Default);
		Assert.Equal(perk + granted, CurrencyManager.get_amount(CurrencyType.Perk));
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(purchases + 1, product.NumPurchases);
	}

	[Fact]
	public void a_reward_crate_is_bought_with_keys_and_opens_to_a_reward()
	{
		var crate = ProductManager.get<ProductRewardCrate>(x => x.TierType == TierType.Bronze);
		// update_price runs before reading, and again after the purchase. The price rises with
		// PurchaseCounter, so the second read must be higher than the first.
		crate.update_price();
		double price = crate.Price.Amount;
		give(CurrencyType.CrateKey, price);
		double keys = CurrencyManager.get_amount(CurrencyType.CrateKey);
		int counter = crate.PurchaseCounter;

		crate.finalize_purchase(PurchaseType.Default);
		Assert.Equal(keys - price, CurrencyManager.get_amount(CurrencyType.CrateKey));
		Assert.Equal(counter + 1, crate.PurchaseCounter);
		crate.update_price();
		Assert.True(crate.Price.Amount > price);

		// The Bronze crate's random reward must be a currency reward. Its first claim pays
		// CurrencyDelta.Amount, and a second claim of the same reward returns false.
		var reward = crate.get_random_reward() as RewardCurrency;
		Assert.NotNull(reward);
		double before = CurrencyManager.get_amount(reward.CurrencyType);
		Assert.True(reward.claim());
		Assert.Equal(before + reward.CurrencyDelta.Amount, CurrencyManager.get_amount(reward.CurrencyType));
		Assert.False(reward.claim());
	}

	[Fact]
	public void reward_tiers_give_their_own_currencies()
	{
		// A Gold premium reward is between 20 and 50. TierType.None yields no reward at all.
		var reward = RewardManager.get_reward(TierType.Gold, CurrencyType.Premium, RewardSource.CrateKey);
		Assert.InRange(reward.CurrencyDelta.Amount, 20, 50);
		Assert.Null(RewardManager.get_reward(TierType.None, RewardSource.CrateKey));
		// The exchange reward is drawn randomly, so it is tried 20 times. It must never offer the
		// same currency it replaces.
		for (int i = 0; i < 20; i++) {
			var other = RewardManager.get_exchange_reward(reward, RewardSource.CrateKey) as RewardCurrency;
			Assert.NotEqual(CurrencyType.Premium, other.CurrencyType);
		}
	}

	[Fact]
	public void the_daily_gift_cycles_its_tiers_and_waits_for_midnight()
	{
		// Day indexes map to tiers: 0 is Bronze, 4 Silver, 6 Gold, and 7 is Bronze again.
		Assert.Equal(TierType.Bronze, DailyGiftManager.get_tier_type(0));
		Assert.Equal(TierType.Silver, DailyGiftManager.get_tier_type(4));
		Assert.Equal(TierType.Gold, DailyGiftManager.get_tier_type(6));
		Assert.Equal(TierType.Bronze, DailyGiftManager.get_tier_type(7));
		RewardCurrency collected = null;
		System.Action<RewardCurrency> listener = r => collected = r;
		DailyGiftManager.on_daily_gift_collected_event += listener;
		var gift = new RewardCurrency(CurrencyType.Soft, 10, RewardSource.DailyGift);
		try {
			// update_reward_data raises the collected event with the very same reward instance. It
			// also moves TimeAvailable to Main.Midnight, so the gift is unavailable and get_reward
			// returns null until then.
			DailyGiftManager.update_reward_data(gift);
		} finally {
			DailyGiftManager.on_daily_gift_collected_event -= listener;
		}
		Assert.Same(gift, collected);
		Assert.Equal(Main.Midnight, DailyGiftManager.TimeAvailable);
		Assert.False(DailyGiftManager.IsAvailable);
		Assert.Null(DailyGiftManager.get_reward());
	}

	[Fact]
	public void vip_points_raise_the_level_and_vip_time_runs_it()
	{
		// Granting 400 VIP points must bring the VIP level to at least 2.
		give(CurrencyType.VIP, 400);
		Assert.True(VIPManager.Level >= 2);
		double end = VIPManager.EndTime;
		double remaining = VIPManager.SecondsRemaining;
		// VIPTime is not kept as a balance; it is turned into seconds on EndTime. Here 2 units
		// give 7200 seconds. A running VIP is extended from its old end; otherwise the end is set
		// from now, within 10 seconds.
		give(CurrencyType.VIPTime, 2);
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.VIPTime));
		if (remaining > 0) Assert.Equal(end + 7200, VIPManager.EndTime, 3);
		else Assert.InRange(VIPManager.EndTime - Main.CurrentTime, 7190, 7200);
		Assert.True(VIPManager.SecondsRemaining > 0);
		Assert.Equal(VIPManager.CurrentLevel.CoefficientOfflineProfit, VIPManager.CoefficientOfflineProfit);
	}

	[Fact]
	public void a_profit_boost_multiplies_profit_for_its_duration()
	{
		// The time remaining is read before activation, and activation must add get_duration to
		// it, within 5 seconds.
		double remaining = ProfitBoostManager.get_seconds_remaining(LineageType.Earth);
		ProfitBoostManager.activate_boost(LineageType.Earth, ProfitBoostSource.Video);
		Assert.True(ProfitBoostManager.is_active(LineageType.Earth));
		Assert.InRange(ProfitBoostManager.get_seconds_remaining(LineageType.Earth) - remaining, ProfitBoostManager.get_duration(LineageType.Earth) - 5, ProfitBoostManager.get_duration(LineageType.Earth));
		// With a base of 1, the bonus at the current time equals the multiplier. One second past
		// the end, the base comes back unchanged.
		Assert.Equal(ProfitBoostManager.get_multiplier(LineageType.Earth), ProfitBoostManager.get_profit_bonus(LineageType.Earth, 1, Main.CurrentTime), 3);
		Assert.Equal(1, ProfitBoostManager.get_profit_bonus(LineageType.Earth, 1, ProfitBoostManager.get_time_end(LineageType.Earth) + 1));
	}

	[Fact]
	public void the_profit_boost_is_paid_with_a_token_before_premium()
	{
		// With no token held, the activation price is in premium. Once a token is held, the price
		// is one token.
		CurrencyManager.remove_all(CurrencyType.TokenProfitBoost, CurrencySource.Debug);
		var price = ProfitBoostManager.get_activation_price();
		Assert.Equal(CurrencyType.Premium, price.CurrencyType);
		give(CurrencyType.Premium, price.Amount);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		Assert.NotNull(CurrencyManager.remove_amount_currency_premium(price));
		Assert.Equal(premium - price.Amount, CurrencyManager.get_amount(CurrencyType.Premium));

		give(CurrencyType.TokenProfitBoost, 1);
		price = ProfitBoostManager.get_activation_price();
		Assert.Equal(CurrencyType.TokenProfitBoost, price.CurrencyType);
		Assert.True(CurrencyManager.remove_amount(price));
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.TokenProfitBoost));
	}

	[Fact]
	public void profit_boost_upgrades_raise_duration_and_multiplier_and_their_price()
	{
		var earth = LineageType.Earth;
		// The boost is activated first so there is an end time for the duration upgrade to push
		// back.
		ProfitBoostManager.activate_boost(earth, ProfitBoostSource.Video);
		double duration = ProfitBoostManager.get_duration(earth), multiplier = ProfitBoostManager.get_multiplier(earth, false);
		double price = ProfitBoostManager.get_duration_upgrade_price(earth).Amount;
		double end = ProfitBoostManager.get_time_end(earth);
		give(CurrencyType.Premium, price);
		// The upgrade price is paid here, separately from the upgrade calls.
		Assert.NotNull(CurrencyManager.remove_amount_currency_premium(ProfitBoostManager.get_duration_upgrade_price(earth)));
		ProfitBoostManager.upgrade_duration(earth);
		ProfitBoostManager.upgrade_multiplier(earth);
		Assert.Equal(duration + 600, ProfitBoostManager.get_duration(earth));
		Assert.Equal(end + 600, ProfitBoostManager.get_time_end(earth), 3);
		Assert.Equal(multiplier + 0.1, ProfitBoostManager.get_multiplier(earth, false), 3);
		// The duration upgrade price grows by 1 up to a cap of 10. A price of 3 becomes 4; a price
		// of 10 stays 10.
		Assert.Equal(System.Math.Min(price + 1, 10), ProfitBoostManager.get_duration_upgrade_price(earth).Amount);
	}

	[Fact]
	public void the_fortune_wheel_spends_a_token_for_a_prize()
	{
		FortuneWheelManager.get_rewards();
		CurrencyManager.remove_all(CurrencyType.TokenFortuneWheel, CurrencySource.Debug);
		// With no token there is no prize, and IndexOfReward stays -1.
		Assert.Null(FortuneWheelManager.get_reward_won());
		Assert.Equal(-1, FortuneWheelManager.IndexOfReward);

		give(CurrencyType.TokenFortuneWheel, 1);
		// preset and cooldown are read before the draw, because the draw spends the token and
		// changes both.
		bool preset = Statistics.get_num_spent(CurrencyType.TokenFortuneWheel) < RewardManager.PRESET_REWARDS.Length;
		int cooldown = FortuneWheelManager.JackpotCooldown;
		var prize = FortuneWheelManager.get_reward_won();
		Assert.NotNull(prize);
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel));
		Assert.InRange(FortuneWheelManager.IndexOfReward, 0, FortuneWheelManager.NUM_REWARDS - 1);
		// the jackpots (slots 0 and 6) wait out the preset spins and the cooldown, which each other prize counts down
		bool jackpot = FortuneWheelManager.IndexOfReward % 6 == 0;
		Assert.False(jackpot && (preset || cooldown > 0));
		// A jackpot sets the cooldown to 5; any other prize lowers it by one. For example, a
		// cooldown of 3 and a non-jackpot prize leave 2.
		Assert.Equal(jackpot ? 5 : cooldown - 1, FortuneWheelManager.JackpotCooldown);
		double before = CurrencyManager.get_amount(prize.CurrencyType);
		Assert.True(prize.claim());
		Assert.True(CurrencyManager.get_amount(prize.CurrencyType) > before);
	}

	[Fact]
	public void a_shop_row_sells_its_product_for_premium_and_short_of_premium_shows_the_popup()
	{
		UiTests.back_to_map();
		// The player is raised to the larger of the two level requirements, so both the
		// not-enough-premium popup and the gacha product apply. restore_player in finally puts the
		// shared game's player back.
		FeatureSetup.returning_player(System.Math.Max(ABVariables.PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT.Value, AnimalGachaManager.PlayerLevelRequirement));
		try {
			// With all premium spent, the first tap on the row cannot pay and must bring up
			// PopupNotEnoughCurrencyPremium instead.
			CurrencyManager.remove_amount_currency_premium(CurrencyManager.get_amount(CurrencyType.Premium), CurrencySource.Debug);
			HUD.Bottom.on_shop_click();
			GameFixture.frames(30);
			var row = up<WidgetProductStandard>(w => w.Product is ProductTokenGacha);
			row.on_purchase_click();
			GameFixture.frames(10);
			Assert.True(PopupManager.is_active<PopupNotEnoughCurrencyPremium>());
			PopupManager.navigate_backwards();
			GameFixture.frames(10);

			double tokens = CurrencyManager.get_amount(CurrencyType.TokenGachaBronze);
			// Exactly the price is given. No frames are waited after the tap, so the purchase is
			// checked right after the handler returns: one bronze token more and premium at 0.
			give(CurrencyType.Premium, row.Product.Price.Amount);
			row.on_purchase_click();
			Assert.Equal(tokens + 1, CurrencyManager.get_amount(CurrencyType.TokenGachaBronze));
			Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.Premium));
		} finally {
			FeatureSetup.restore_player();
			UiTests.back_to_map();
		}
	}

	[Fact]
	public void the_free_gacha_spin_tapped_on_the_gacha_screen_gives_an_animal()
	{
		UiTests.back_to_map();
		// A free-spin time of 0 makes the free spin due, so the bronze button offers it as Free.
		// After the spin that button's free spin is on cooldown.
		var bronze = open_gacha_without_tokens(0, PurchaseType.Free, out var screen);
		int animals = AnimalManager.NumAnimals;

		bronze.on_purchase_click();
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.True(bronze.Product.IsFreeSpinOnCooldown);
		collect_spin(screen);
	}

	/// <summary>
	/// The gacha screen opened from the HUD with no gacha tokens and the free spin due at free_spin_time;
	/// its bronze spin button shows the given purchase type.
	/// </summary>
	static WidgetProductGacha open_gacha_without_tokens(double free_spin_time, PurchaseType shown, out ScreenAnimalGacha screen)
	{
		// The saved free-spin time is written straight under the product's save key. Bronze tokens
		// are removed so the button cannot show a token spin.
		SaveSystem.set_double("ProductGacha::TimeAvailable", free_spin_time);
		CurrencyManager.remove_all(CurrencyType.TokenGachaBronze, CurrencySource.Debug);
		HUD.Bottom.on_gacha_click();
		GameFixture.frames(30);
		screen = up<ScreenAnimalGacha>();
		var bronze = up<WidgetProductGacha>(w => w.Product == ProductManager.ProductGachaBronze);
		Assert.Equal(shown, bronze.Product.get_active_purchase_type());
		return bronze;
	}

	/// <summary>The spin's showcase tapped through and its spin-again offer declined, back to the map.</summary>
	static void collect_spin(ScreenAnimalGacha screen)
	{
		// Waits 150 frames for the spin's showcase, taps the screen, then declines the spin-again
		// offer.
		GameFixture.frames(150);
		screen.on_screen_click();
		GameFixture.frames(60);
		screen.on_spin_again_cancel_click();
		GameFixture.frames(90);
		UiTests.back_to_map();
	}

	/// <summary>Once the guided first set is unlocked and spun past, a spin draws from the rarity puddles.</summary>
	[Fact]
	public void a_premium_gacha_spin_past_the_guided_first_set_gives_an_animal()
	{
		UiTests.back_to_map();
		// Every animal in GACHA_INITIAL_ANIMALS is unlocked, and the saved Earth bronze spin count
		// is raised to at least 4.
		foreach (AnimalType type in StringHelper.parse_enums<AnimalType>(ABVariables.GACHA_INITIAL_ANIMALS)) AnimalManager.unlock(type, AnimalUnlockType.Debug);
		SaveSystem.set_int("Statistics::NumGachaSpinsEarthBronze", System.Math.Max(4, Statistics.get_num_gacha_spins(LineageType.Earth, TierType.Bronze)));
		// Putting the free spin an hour away makes the bronze button show a Default purchase, paid
		// in premium.
		var bronze = open_gacha_without_tokens(Main.CurrentTime + 3600, PurchaseType.Default, out var screen);
		double price = bronze.Product.Price.Amount;
		give(CurrencyType.Premium, price);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		int animals = AnimalManager.NumAnimals;

		bronze.on_purchase_click();
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		// paid, not refunded (a level-up on the animal's XP may pay some premium back)
		Assert.True(CurrencyManager.get_amount(CurrencyType.Premium) < premium);
		collect_spin(screen);
	}

	[Fact]
	public void the_fortune_wheel_opened_from_its_toast_spins_a_token_into_its_prize()
	{
		var wheel = open_wheel();
		var rewards = FortuneWheelManager.get_rewards();
		// The amount of each distinct prize currency on the wheel is recorded, so whichever prize
		// wins can be compared with its own earlier amount.
		var before = rewards.Select(r => r.CurrencyType).Distinct().ToDictionary(t => t, t => CurrencyManager.get_amount(t));
		double tokens = CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel);

		var errors = new List<string>();
		// Errors and exceptions logged while the wheel spins and pays are collected, and the test
		// expects none.
		Application.LogCallback listener = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
		Application.logMessageReceived += listener;
		try {
			spin(wheel);
			GameFixture.frames(60);
		}
		finally { Application.logMessageReceived -= listener; }
		Assert.Empty(errors);
		Assert.Equal(tokens - 1, CurrencyManager.get_amount(CurrencyType.TokenFortuneWheel));
		// The winning slot is looked up by IndexOfReward in the same reward list read before the
		// spin.
		CurrencyType prize = rewards[FortuneWheelManager.IndexOfReward].CurrencyType;
		Assert.True(CurrencyManager.get_amount(prize) > before[prize]);
		wheel.on_dismiss_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}

	/// <summary>The wheel's spin step tombstones itself as the spin starts; the spin's end closes it.</summary>
	[Fact]
	public void the_wheels_spin_tutorial_step_closes_once_the_spin_completes()
	{
		// open_wheel may bring up its own tutorial step, so steps are cleared again. Step 01 is
		// reset and shown, so it is active even if an earlier test completed it.
		var wheel = open_wheel();
		// whatever step the wheel's opening brought up is taken down first
		clear_tutorials();
		GameFixture.frames(10);
		TutorialManager.reset<TutorialFortuneWheel_01>();
		TutorialManager.show<TutorialFortuneWheel_01>();
		GameFixture.frames(10);
		Assert.IsType<TutorialFortuneWheel_01>(TutorialManager.get_active());

		spin(wheel);
		GameFixture.frames(10);
		Assert.True(TutorialManager.is_complete<TutorialFortuneWheel_01>());
		Assert.False(TutorialManager.get_active() is TutorialFortuneWheel_01);
		wheel.on_dismiss_click();
		UiTests.back_to_map();
	}

	[Fact]
	public void a_reward_crate_bought_on_the_crates_screen_opens_to_its_reward()
	{
		UiTests.back_to_map();
		// The crates screen is shown directly, with the UI source of the festival launcher's
		// button.
		ScreenManager.show<ScreenRewardCrates>(UISource.ScreenFestivalLauncherButtonRewardCrates);
		GameFixture.frames(30);
		var widget = up<WidgetProductRewardCrate>(w => ((ProductRewardCrate)w.Data).TierType == TierType.Bronze);
		var crate = (ProductRewardCrate)widget.Data;
		// The crate's current price in keys is given, so the tap can pay for exactly one crate.
		give(CurrencyType.CrateKey, crate.Price.Amount);
		int counter = crate.PurchaseCounter;

		widget.on_purchase_click();
		Assert.Equal(counter + 1, crate.PurchaseCounter);
		// the reward is claimed at once; its popup shows when nothing covers the screen
		Assert.True(PopupReward.PendingReward != null || PopupManager.is_active<PopupReward>());
		Assert.True(PopupReward.PendingReward == null || PopupReward.PendingReward.IsClaimed);
		UiTests.back_to_map();
	}

	[Fact]
	public void the_vip_screen_opened_from_the_shop_lists_the_levels_ahead()
	{
		UiTests.back_to_map();
		HUD.Bottom.on_shop_click();
		GameFixture.frames(30);
		up<ScreenShop>().on_vip_click();
		GameFixture.frames(30);
		// The levels of the VIP rows that are up are collected in ascending order.
		var levels = Object.FindObjectsOfType<WidgetScrollableVIP>().Where(w => w.gameObject.activeInHierarchy).Select(w => ((WidgetScrollableVIP.WidgetData)w.Data).Level).OrderBy(x => x);
		// The list must run from the current level, or 1 when the level is 0, through MaxLevel. At
		// level 2 with MaxLevel 10 that is 2 to 10, nine rows.
		int first = System.Math.Max(1, VIPManager.Level);
		Assert.Equal(Enumerable.Range(first, VIPManager.MaxLevel - first + 1), levels);

		up<ScreenVIP>().on_dismiss_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}

	[Fact]
	public void the_profit_boost_popup_activates_a_boost_for_its_price()
	{
		UiTests.back_to_map();
		HUD.Top.on_profit_boost_click();
		GameFixture.frames(30);
		// The price is read after the popup opens and granted in its own currency, a token or
		// premium. The tap can then pay and must lengthen Earth's remaining boost time.
		var price = ProfitBoostManager.get_activation_price();
		give(price.CurrencyType, price.Amount);
		double remaining = ProfitBoostManager.get_seconds_remaining(LineageType.Earth);

		up<PopupProfitBoost>().on_purchase_click();
		Assert.True(ProfitBoostManager.get_seconds_remaining(LineageType.Earth) > remaining);
		UiTests.back_to_map();
	}

	[Fact]
	public void the_message_popup_shows_its_message()
	{
		PopupManager.show<PopupGenericMessage>("TITLE_ERROR", "ERROR_NO_INTERNET");
		GameFixture.frames(10);
		// The texts of all labels under the popup are gathered, and one of them must be the
		// message key passed to show.
		var message = up<PopupGenericMessage>().GetComponentsInChildren<UILabel>().Select(l => l.text);
		Assert.Contains("ERROR_NO_INTERNET", message);
		PopupManager.navigate_backwards();
		GameFixture.frames(10);
	}

	/// <summary>
	/// A drag of the candy's widget as the drag-drop item runs it: start, its center moved to the
	/// point (taken while the drag is up), drop.
	/// </summary>
	static void drag(WidgetCandy widget, System.Func<Vector3> point)
	{
		// The handlers are called by name through SendMessage. The widget is moved by point()
		// minus Center, so its center lands on the point. point is evaluated only after the drag
		// has started and frames have passed, because the sell zone is up only during a drag.
		widget.SendMessage("on_drag_drop_start");
		GameFixture.frames(5);
		widget.transform.position += point() - widget.Center;
		GameFixture.frames(10);
		widget.SendMessage("on_drag_drop_end");
		GameFixture.frames(30);
	}

	/// <summary>A candy of level 1 opened on the board, its widget resting in its socket.</summary>
	static Candy candy_on_board()
	{
		// A level-1 candy box is created and opened with a tap. Up to 300 frames are allowed for
		// its widget to settle in a socket.
		Candy candy = BoardManager.open_candy_box(BoardManager.create_candy_box(CandyManager.get_definition(1), CandySource.Debug), OpenType.Tap);
		Assert.True(GameFixture.frames_until(() => HUD.Bottom.get_widget_candy(candy)?.State == WidgetBoardObjectState.Resting, 300));
		return candy;
	}

	[Fact]
	public void a_candy_dropped_on_the_huds_sell_zone_is_sold_and_one_dropped_at_the_maps_centre_goes_back()
	{
		UiTests.back_to_map();
		clear_tutorials();
		ZooTests.clear_board();
		Candy candy = candy_on_board();
		int socket = candy.SocketIndex;
		var sold = new List<CurrencyDelta>();
		System.Action<Candy, CurrencyDelta> listener = (c, delta) => sold.Add(delta);
		CandyManager.on_candy_sold_event += listener;
		try {
			// Dropped at the middle of the screen, where the map centres its row (the board line): back in its socket.
			drag(HUD.Bottom.get_widget_candy(candy), () => UIManager.Camera2D.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0)));
			Assert.Empty(sold);
			Assert.True(GameFixture.frames_until(() => HUD.Bottom.get_widget_candy(candy)?.State == WidgetBoardObjectState.Resting, 300));
			Assert.Equal(socket, candy.SocketIndex);

			// Dropped onto the sell zone that the HUD shows while it is dragged: sold for soft currency
			// (the zoo's profit adds to soft meanwhile).
			double soft = CurrencyManager.get_amount(CurrencyType.Soft);
			// The drop point is the center of the sell widget's collider, read by reflection from
			// its non-public m_collider field.
			drag(HUD.Bottom.get_widget_candy(candy), () => ((BoxCollider2D)typeof(WidgetCandySell).GetField("m_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(up<WidgetCandySell>())).bounds.center);
			Assert.Single(sold);
			// Soft currency may grow by more than the sale, so at least the sale's amount must be
			// added. The sold candy no longer has a socket.
			Assert.True(CurrencyManager.get_amount(CurrencyType.Soft) >= soft + sold[0].Amount);
			Assert.Null(BoardManager.get_socket(candy));
		} finally {
			CandyManager.on_candy_sold_event -= listener;
		}
		UiTests.back_to_map();
	}

	[Fact]
	public void a_premium_video_watched_from_its_offer_comes_back_to_be_claimed()
	{
		UiTests.skip_intro(UiTests.skip_due_tutorials);
		// Before the offer is shown, the ad SDK must be initialized, AdSystem not busy and no
		// incent request pending.
		Assert.True(GameFixture.frames_until(() => IronSourceAdapter.IsInitialized && !AdSystem.IsBusy && UIManager.IncentRequester == null));
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		// Offered as the game's own interstitial offers it; watching closes the offer, the video fills.
		PopupManager.show<PopupVideoIncent>(new CurrencyDelta(CurrencyType.Premium, 3, CurrencySource.VideoIncent), UISource.InternalInterstitial);
		Assert.True(GameFixture.frames_until(() => PopupManager.is_active<PopupVideoIncent>() && !PopupManager.is_any_transitioning()));
		// The next ad is set to fill, so watching the video earns the reward.
		IronSourceDevicePlugin.TestNextAdFills = true;
		PopupManager.get_active().on_watch_video_click();
		Assert.True(GameFixture.frames_until(() => UIManager.IncentRequester == null));

		// The earned reward comes back (after any popup that the shared game left pending, closed
		// by the back key) and the back key claims it.
		Assert.True(UiTests.frames_until_tapping_tutorials_away(() => {
			// Any other idle popup is closed with the back key until the video offer is back and
			// not transitioning, for up to 600 frames.
			if (PopupManager.is_any_active() && !PopupManager.is_active<PopupVideoIncent>() && !PopupManager.is_any_transitioning()) UiTests.press_back();
			return PopupManager.is_active<PopupVideoIncent>() && !PopupManager.is_any_transitioning();
		}, 600), "the earned reward was not offered again");
		// Premium is read just before the back key claims the reward, which must add the 3 premium
		// offered at the start.
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		UiTests.press_back();
		Assert.True(GameFixture.frames_until(() => !PopupManager.is_active<PopupVideoIncent>()));
		Assert.Equal(premium + 3, CurrencyManager.get_amount(CurrencyType.Premium));
	}
}

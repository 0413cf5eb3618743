/*
 * Runs a time-limited coupon offer on premium currency packs, with all of its state kept in
 * SaveSystem. Listeners added by setup() count gacha spins, premium purchases and reward crate
 * claims against a randomly set threshold, and call select_coupon once a count reaches it.
 * select_coupon picks a coupon type and a price tier, then start() opens a 24-hour window. A
 * matching purchase goes through consume_coupon, and reset() then clears the offer and pushes
 * Cooldown out. Cooldown is what stops new thresholds being set, so offers are spaced apart.
 */
using System;
using UnityEngine;

public static class ProductCoupon
{
	private const string SAVE_KEY_COUPON_SOURCE = "ProductCoupon::CouponSource";
	private const string SAVE_KEY_COUPON_TYPE = "ProductCoupon::CouponType";
	private const string SAVE_KEY_NUM_COUPONS_OFFERED = "ProductCoupon::NumCouponsUsed";
	private const string SAVE_KEY_NUM_COUPONS_USED = "ProductCoupon::NumCouponsOffered";
	private const string SAVE_KEY_NUM_ANIMAL = "ProductCoupon::NumAnimal";
	private const string SAVE_KEY_NUM_IAP = "ProductCoupon::NumIAP";
	private const string SAVE_KEY_NUM_REWARD_CRATE = "ProductCoupon::NumReward";
	private const string SAVE_KEY_PRODUCT_TYPE = "ProductCoupon::ProductType";
	private const string SAVE_KEY_TIME_COOLDOWN = "ProductCoupon::TimeCooldown";
	private const string SAVE_KEY_TIME_END = "ProductCoupon::TimeEnd";

	private const string FIRST_COUPON_TYPE = "BOGO";

	/// <summary>
	/// Fourteen days in seconds. reset() adds this to EndTime, so an offer that starts at time T
	/// keeps new thresholds from being set until at least T plus 24 hours plus 14 days.
	/// </summary>
	private const double COOLDOWN_NEXT = 14.0 * TimeHelper.SECONDS_IN_DAY;
	private const double COOLDOWN_INSTALL = 14.0 * TimeHelper.SECONDS_IN_DAY;
	private const double COOLDOWN_IAP = TimeHelper.SECONDS_IN_DAY * 14.0;

	/// <summary>
	/// Each MIN and MAX pair is equal, so Random.Range with these int bounds returns that value,
	/// and the threshold is always exactly the current count plus this number.
	/// </summary>
	private const int NUM_GACHA_MIN = 3;
	private const int NUM_GACHA_MAX = 3;
	private const int NUM_IAP_MIN = 1;
	private const int NUM_IAP_MAX = 1;
	private const int NUM_REWARD_CRATES_MIN = 3;
	private const int NUM_REWARD_CRATES_MAX = 3;

	/// <summary>
	/// Number of PriceTier steps added to the chosen tier. BOGO keeps the player's tier, while a
	/// discount offers the tier above it.
	/// </summary>
	private const int PRICE_TIER_OFFSET_BOGO = 0;
	private const int PRICE_TIER_OFFSET_DISCOUNT = 1;

	private const bool IS_IAP_FIRST_PURCHASE = false;

	/// <summary>
	/// Weighted entry for the random coupon roll. Weight stays 0 until cache_weight runs, and any
	/// type other than BOGO or Discount keeps weight 0.
	/// </summary>
	private class CouponWeight : IWeightedObject
	{
		private const int WEIGHT_BOGO = 1;
		private const int WEIGHT_DISCOUNT = 1;

		public CouponType CouponType { get; set; }
		public int Weight { get; private set; }

		public void cache_weight()
		{
			Weight = 0;

			if (CouponType == CouponType.BOGO)
			{
				Weight = WEIGHT_BOGO;
			}
			else if (CouponType == CouponType.Discount)
			{
				Weight = WEIGHT_DISCOUNT;
			}
		}
	}

	/// <summary>
	/// Both weights are 1, so once cached a random roll picks BOGO and Discount with equal odds.
	/// </summary>
	private static ProductCoupon.CouponWeight[] s_coupon_weights = new ProductCoupon.CouponWeight[] {
			new ProductCoupon.CouponWeight { CouponType = CouponType.BOGO },
			new ProductCoupon.CouponWeight { CouponType = CouponType.Discount }
		};

	public static event System.Action<ProductCurrencyPremium> on_product_coupon_claimed_event = null;
	public static event System.Action on_product_coupon_start_event = null;

	/// <summary>
	/// Held only in memory, not saved. setup() looks it up again from Target after a load.
	/// </summary>
	public static ProductCurrencyPremium DiscountProduct { get; private set; }

	/// <summary>
	/// Time after which thresholds may be set again. A stored 0 means it was never set, and setup()
	/// relies on that to set its first value.
	/// </summary>
	public static double Cooldown
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_COOLDOWN);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_COOLDOWN, value);
		}
	}

	public static CouponSource CouponSource
	{
		get
		{
			return SaveSystem.get_enum<CouponSource>(SAVE_KEY_COUPON_SOURCE, CouponSource.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<CouponSource>(SAVE_KEY_COUPON_SOURCE, value);
		}
	}

	public static CouponType CouponType
	{
		get
		{
			return SaveSystem.get_enum<CouponType>(SAVE_KEY_COUPON_TYPE, CouponType.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<CouponType>(SAVE_KEY_COUPON_TYPE, value);
		}
	}

	public static double EndTime
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_END);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_END, value);
		}
	}

	/// <summary>
	/// An offer counts only if its type is valid, it has what it needs (a Target for BOGO, a
	/// resolved DiscountProduct for Discount), and time is left. Reading SecondsRemaining may reset
	/// an expired offer.
	/// </summary>
	public static bool IsAvailable
	{
		get
		{
			if (CouponType == CouponType.Invalid)
			{
				return false;
			}
			if (CouponType == CouponType.BOGO && Target == ProductTypeIAP.Invalid)
			{
				return false;
			}
			if (CouponType == CouponType.Discount && DiscountProduct == null)
			{
				return false;
			}

			return SecondsRemaining > 0.0;
		}
	}

	public static bool IsOnCooldown
	{
		get
		{
			return Cooldown > Main.CurrentTime;
		}
	}

	/// <summary>
	/// Falls back to int.MaxValue when the key is missing, but RemainingAnimals checks for the key
	/// itself before using it.
	/// </summary>
	public static int NumAnimals
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_ANIMAL, int.MaxValue);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_ANIMAL, value);
		}
	}

	public static int NumCouponsOffered
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_COUPONS_OFFERED);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_COUPONS_OFFERED, value);
		}
	}

	public static int NumCouponsUsed
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_COUPONS_USED);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_COUPONS_USED, value);
		}
	}

	public static int NumIAP
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_IAP, int.MaxValue);
		}
		// Writes only when no threshold is stored, so an existing threshold is never overwritten.
		// start() deletes the key to allow a new one.
		private set
		{
			if (!SaveSystem.has_key(SAVE_KEY_NUM_IAP))
			{
				SaveSystem.set_int(SAVE_KEY_NUM_IAP, value);
			}
		}
	}

	public static int NumRewardCrates
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATE, int.MaxValue);
		}
		private set
		{
			if (!SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE))
			{
				SaveSystem.set_int(SAVE_KEY_NUM_REWARD_CRATE, value);
			}
		}
	}

	public static int PlayerLevelRequirement
	{
		get
		{
			return ABVariables.PRODUCT_COUPON_PLAYER_LEVEL_REQUIREMENT.Value;
		}
	}

	/// <summary>
	/// Counts down to the next gacha-triggered coupon. With no threshold stored it returns
	/// int.MaxValue, so the trigger check `&lt;= 0` can never pass.
	/// </summary>
	public static int RemainingAnimals
	{
		get
		{
			if (SaveSystem.has_key(SAVE_KEY_NUM_ANIMAL))
			{
				return NumAnimals - Statistics.get_num_gacha_spins();
			}

			return int.MaxValue;
		}
	}

	public static int RemainingIAP
	{
		get
		{
			if (SaveSystem.has_key(SAVE_KEY_NUM_IAP))
			{
				return NumIAP - ProductManager.num_purchases<ProductCurrencyPremium>();
			}

			return int.MaxValue;
		}
	}

	public static int RemainingRewardCrates
	{
		get
		{
			if (SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE))
			{
				return NumRewardCrates - Statistics.NumRewardCrates;
			}

			return int.MaxValue;
		}
	}

	/// <summary>
	/// Reading this has a side effect: once EndTime has passed and a coupon type is still set, it
	/// calls reset(), which also extends Cooldown.
	/// </summary>
	public static double SecondsRemaining
	{
		get
		{
			if (EndTime > Main.CurrentTime)
			{
				return EndTime - Main.CurrentTime;
			}
			else if (CouponType != CouponType.Invalid)
			{
				reset();
			}

			return 0.0;
		}
	}

	public static ProductTypeIAP Target
	{
		get
		{
			return SaveSystem.get_enum<ProductTypeIAP>(SAVE_KEY_PRODUCT_TYPE, ProductTypeIAP.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<ProductTypeIAP>(SAVE_KEY_PRODUCT_TYPE, value);
		}
	}

	/// <summary>
	/// Must run on load before any offer logic, since it hooks up the listeners and re-resolves
	/// DiscountProduct.
	/// </summary>
	public static void setup()
	{
		add_listeners();

		if (Cooldown == 0.0)
		{
			Cooldown = Main.CurrentTime + COOLDOWN_NEXT;
		}

		// Also resets an offer that ran out while the game was closed, through the
		// SecondsRemaining getter.
		if (SecondsRemaining <= 0.0)
		{
			return;
		}

		// BOGO needs no DiscountProduct, only Target, which is already saved.
		if (CouponType == CouponType.BOGO)
		{
			return;
		}

		DiscountProduct = ProductManager.get_discounted_product(Target);
		if (DiscountProduct == null)
		{
			// reset(true) clears EndTime and skips the cooldown extension, so losing the product
			// does not count as a used offer.
			reset(true);
		}
	}

	/// <summary>
	/// Writes the saved state first, then checks it. If a product can't be found, reset(true)
	/// undoes the offer without starting a cooldown. The 24-hour window is measured from
	/// Main.CurrentTime.
	/// </summary>
	public static void start(ProductTypeIAP product_type, CouponType coupon_type, CouponSource coupon_source)
	{
		DiscountProduct = null;

		CouponSource = coupon_source;
		CouponType = coupon_type;
		Target = product_type;
		EndTime = Main.CurrentTime + TimeHelper.SECONDS_IN_HOUR * 24.0;

		ProductCurrencyPremium product_wanted = ProductManager.get_product(Target);
		if (product_wanted == null)
		{
			reset(true);
			return;
		}

		if (CouponType == CouponType.Discount)
		{
			DiscountProduct = ProductManager.get_discounted_product(Target);
			if (DiscountProduct == null)
			{
				reset(true);
				return;
			}
		}

		// Removing the thresholds makes each listener set a new one, based on the counts at that
		// time, once Cooldown allows it.
		SaveSystem.delete_key(SAVE_KEY_NUM_ANIMAL);
		SaveSystem.delete_key(SAVE_KEY_NUM_IAP);
		SaveSystem.delete_key(SAVE_KEY_NUM_REWARD_CRATE);

		NumCouponsOffered++;

		if (on_product_coupon_start_event != null)
		{
			on_product_coupon_start_event();
		}
	}

	private static void add_listeners()
	{
		// Removes the handlers before adding them, so calling setup() again never leaves a handler
		// subscribed twice.
		remove_listeners();

		ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_product_currency_premium_purchase_listener;
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	private static void remove_listeners()
	{
		ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_product_currency_premium_purchase_listener;
		RewardBase.on_reward_claim_event -= on_reward_claim_listener;
	}

	/// <summary>
	/// Redeems the coupon on a purchase. BOGO adds a second grant of the product's premium amount,
	/// but only when the bought product type equals Target. Discount only matches the same
	/// DiscountProduct instance. Any other purchase leaves the offer open.
	/// </summary>
	private static void consume_coupon(ProductCurrencyPremium product)
	{
		if (product == null)
		{
			return;
		}

		bool consumed = false;

		if (CouponType == CouponType.BOGO && product.ProductTypeIAP == Target)
		{
			CurrencyManager.add_amount(CurrencyType.PremiumIAP, product.get_amount(CurrencyType.Premium, true, true), CurrencySource.IAP);
			consumed = true;
		}
		else if (product == DiscountProduct)
		{
			consumed = true;
		}

		if (!consumed)
		{
			return;
		}

		// The claimed event fires before reset(), so its handlers can still read CouponType and
		// Target.
		if (on_product_coupon_claimed_event != null)
		{
			on_product_coupon_claimed_event(product);
		}

		NumCouponsUsed++;

		reset();
	}

	/// <summary>
	/// Marks the discounted product unavailable, then clears every offer field. With
	/// clear_end_time, EndTime goes to 0 and Cooldown is left alone. Otherwise Cooldown becomes at
	/// least EndTime plus 14 days and never moves earlier.
	/// </summary>
	private static void reset(bool clear_end_time = false)
	{
		if (DiscountProduct != null)
		{
			DiscountProduct.IsAvailable = false;
		}

		CouponSource = CouponSource.Invalid;
		CouponType = CouponType.Invalid;
		DiscountProduct = null;
		Target = ProductTypeIAP.Invalid;

		if (clear_end_time)
		{
			EndTime = 0.0;
		}
		else
		{
			Cooldown = Math.Max(Cooldown, EndTime + COOLDOWN_NEXT);
		}
	}

	/// <summary>
	/// Does nothing while an offer is live, below the level requirement, or during a premium
	/// currency sale.
	/// </summary>
	private static void select_coupon(CouponSource coupon_source)
	{
		if (IsAvailable)
		{
			return;
		}

		if (PlayerManager.Level < PlayerLevelRequirement)
		{
			return;
		}

		if (CurrencyPremiumSale.IsAvailable)
		{
			return;
		}

		CouponType coupon_type = CouponType.Invalid;

		// The very first offer uses the fixed type read from FIRST_COUPON_TYPE, and later offers
		// are rolled by weight.
		if (NumCouponsOffered == 0 && !string.IsNullOrEmpty(FIRST_COUPON_TYPE))
		{
			coupon_type = EnumHelper.get_coupon_type(FIRST_COUPON_TYPE);
		}

		if (coupon_type == CouponType.Invalid)
		{
			ProductCoupon.CouponWeight coupon_weight = WeightedObjectHelper.get_random_weighted_entry<ProductCoupon.CouponWeight>(s_coupon_weights);
			if (coupon_weight == null)
			{
				return;
			}

			coupon_type = coupon_weight.CouponType;
		}

		if (coupon_type == CouponType.Invalid)
		{
			return;
		}

		ProductCurrencyPremium[] products = ProductManager.get_products_iap_vanilla();
		PriceTier price_tier = ProductManager.get_price_tier();

		// A discount is never offered below tier Ten. For example, a player at tier Five gets a
		// Discount based on Ten, and the +1 offset then moves it to the next enum value after Ten.
		if (coupon_type == CouponType.Discount && price_tier < PriceTier.Ten)
		{
			price_tier = PriceTier.Ten;
		}

		int offset = coupon_type == CouponType.BOGO ? PRICE_TIER_OFFSET_BOGO : PRICE_TIER_OFFSET_DISCOUNT;

		// Adds the offset as an enum step, capped at Hundred.
		if (((int)price_tier + offset) < (int)PriceTier.Hundred)
		{
			price_tier = (price_tier + offset);
		}
		else
		{
			price_tier = PriceTier.Hundred;
		}

		// If the exact tier is missing, get_product moves up through the tiers until it finds a
		// product.
		ProductCurrencyPremium product = ProductCurrencyPremium.get_product(products, price_tier);
		if (product == null)
		{
			return;
		}

		start(product.ProductTypeIAP, coupon_type, coupon_source);
	}

	private static void on_animal_count_changed_listener(Animal animal, bool is_new_level, bool is_new_unlock, AnimalSource source)
	{
		// Only gacha sources in the enum range from GachaBronze to GachaGold count, so their enum
		// order matters.
		if (source < AnimalSource.GachaBronze || source > AnimalSource.GachaGold)
		{
			return;
		}

		if (RemainingAnimals <= 0)
		{
			select_coupon(CouponSource.Animal);
		}
		else if (!SaveSystem.has_key(SAVE_KEY_NUM_ANIMAL) && !IsOnCooldown)
		{
			// Sets the threshold only when none exists and the cooldown is over. For example, with
			// 10 spins so far it stores 13, and RemainingAnimals reaches 0 three spins later.
			NumAnimals = Statistics.get_num_gacha_spins() + UnityEngine.Random.Range(NUM_GACHA_MIN, NUM_GACHA_MAX);
		}
	}

	private static void on_product_currency_premium_purchase_listener(ProductCurrencyPremium product, ValidationBehavior source)
	{
		// A purchase either redeems the live offer, triggers a new one once RemainingIAP hits 0,
		// or sets the first threshold. Only one of these runs for each purchase.
		if (IsAvailable)
		{
			consume_coupon(product);
		}
		else if (RemainingIAP <= 0)
		{
			select_coupon(CouponSource.IAP);
		}
		else if (SaveSystem.has_key(SAVE_KEY_TIME_COOLDOWN) && !SaveSystem.has_key(SAVE_KEY_NUM_IAP) && !IsOnCooldown)
		{
			NumIAP = ProductManager.num_purchases<ProductCurrencyPremium>() + UnityEngine.Random.Range(NUM_IAP_MIN, NUM_IAP_MAX);
		}

		// Every premium purchase pushes Cooldown to at least 14 days from now, even the purchase
		// that just used a coupon.
		Cooldown = Math.Max(Cooldown, Main.CurrentTime + COOLDOWN_IAP);
	}

	private static void on_reward_claim_listener(RewardBase reward)
	{
		if (RemainingRewardCrates <= 0)
		{
			select_coupon(CouponSource.RewardCrate);
		}
		else if (!SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE) && !IsOnCooldown)
		{
			// Same threshold scheme as for animals, counted against Statistics.NumRewardCrates
			// with an offset of 3.
			NumRewardCrates = Statistics.NumRewardCrates + UnityEngine.Random.Range(NUM_REWARD_CRATES_MIN, NUM_REWARD_CRATES_MAX);
		}
	}
}

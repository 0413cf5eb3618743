/*
 * Runs a timed discount on silver and gold animal gacha pulls. The sale starts on its own once the
 * player has gone a week without a gacha purchase, a week without a sale, and three sessions since
 * the last purchase. setup subscribes to level and gacha-purchase events, decides the sale window,
 * and then gates it with check_requirements, which also stamps the last-sale time. Purchase time,
 * last-sale time and purchase session are stored through SaveSystem, so these cooldowns carry over
 * between runs. EndTime is held only in memory and is rebuilt on each setup.
 */
using System;

public static class AnimalGachaSale
{
	public const double NEW_USER_RESTRICTION_TIME = TimeHelper.SECONDS_IN_DAY * 7d; //604800d
	public const double PRICE_BRONZE = 10;
	public const double PRICE_SILVER = 25;
	public const double PRICE_GOLD = 250;
	public const int LEVEL_REQUIREMENT = 9;
	public const int TARGETING_CUTOFF_BOTTOM = 1;
	public const int TARGETING_CUTOFF_TOP = 149;
	public const bool TARGETING_SPIN_NONE = true;
	public const bool TARGETING_SPIN_MEDIUM = true;
	public const bool TARGETING_SPIN_HEAVY = true;

	private const double AUTO_DELAY_SALE = TimeHelper.SECONDS_IN_DAY * 7d; //604800d;
	private const double AUTO_DELAY_SPIN = TimeHelper.SECONDS_IN_DAY * 7d; //604800d;
	private const double AUTO_DURATION = TimeHelper.SECONDS_IN_DAY;
	private const int AUTO_SESSION_THRESHOLD = 3;
	private const string SAVE_KEY_SESSION_ANIMAL_PURCHASE = "AnimalGachaSale::SessionAnimalPurchase";
	private const string SAVE_KEY_TIME_ANIMAL_PURCHASE = "AnimalGachaSale::TimeAnimalPurchase";
	private const string SAVE_KEY_TIME_LAST_SALE = "AnimalGachaSale::TimeLastSale";
	public static event Action on_animal_start_event;
	private static readonly DateTime END_DATE = TimeHelper.DEFAULT_DATE;

	public static bool AreRequirementsMet { get; private set; }
	public static DateTime EndDate { get; private set; }
	public static double EndTime { get; private set; }

	public static bool IsAvailable
	{
		get { return SecondsRemaining > 0d; }
	}
	public static double SecondsRemaining
	{
		get
		{
			// Outside the requirements the sale reads as zero seconds. Once EndTime has passed the
			// value goes negative, which IsAvailable also treats as unavailable.
			if (AreRequirementsMet)
				return EndTime - Main.CurrentTime;
			else
				return 0d;
		}
	}
	/// <summary>
	/// Seconds left of the seven-day wait since the last gacha purchase, clamped at zero. With no
	/// stored purchase time the wait counts from install time.
	/// </summary>
	public static double SecondsRemainingAutoAnimalPurchase
	{
		get { return Math.Max(AUTO_DELAY_SALE - (Main.CurrentTime - TimeAnimalPurchase), 0d); }
	}
	public static double SecondsRemainingAutoLastSale
	{
		get { return Math.Max(AUTO_DELAY_SPIN - (Main.CurrentTime - TimeLastSale), 0d); }
	}
	/// <summary>
	/// Sessions left before the auto sale may start, clamped at zero. For example, session 12 with
	/// the last purchase in session 10 gives 3 - 2 = 1.
	/// </summary>
	public static int SessionsRemainingAuto
	{
		get { return UnityEngine.Mathf.Max(AUTO_SESSION_THRESHOLD - (Main.Session - SessionAnimalPurchase), 0); }
	}
	public static int SessionAnimalPurchase
	{
		get { return SaveSystem.get_int(SAVE_KEY_SESSION_ANIMAL_PURCHASE); }
		private set { SaveSystem.set_int(SAVE_KEY_SESSION_ANIMAL_PURCHASE, value); }
	}
	public static double TimeAnimalPurchase
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_ANIMAL_PURCHASE, Main.InstallTime); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_ANIMAL_PURCHASE, value); }
	}
	public static double TimeLastSale
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_LAST_SALE, Main.InstallTime); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_LAST_SALE, value); }
	}

	public static void setup()
	{
		add_listeners();
		EndDate = END_DATE;
		// The sale opens for one day from now only when all three cooldowns have reached zero;
		// otherwise EndDate stays at END_DATE.
		if (SecondsRemainingAutoAnimalPurchase == 0d && SecondsRemainingAutoLastSale == 0d && SessionsRemainingAuto == 0)
			EndDate = Main.Date.AddSeconds(AUTO_DURATION);
		// EndTime is the end date in seconds since Main.BASE_DATE, the same scale SecondsRemaining
		// compares against Main.CurrentTime.
		EndTime = (EndDate - Main.BASE_DATE).TotalSeconds;
		// Must run after the cooldown test. A successful check sets TimeLastSale to now, which
		// puts the last-sale cooldown back to seven days and would keep the sale from opening if
		// it were tested afterwards.
		check_requirements();
		if (IsAvailable && on_animal_start_event != null)
			on_animal_start_event();
	}

	public static void check_requirements()
	{
		AreRequirementsMet = false;

		if (PlayerManager.Level < LEVEL_REQUIREMENT)
			return;

		if (Main.SecondsSinceInstall < NEW_USER_RESTRICTION_TIME)
			return;

		//The code should still be here for testing purposes
		if (Statistics.NumCurrencyPremiumGacha < 1)
			AreRequirementsMet = true;
		else if (Statistics.NumCurrencyPremiumGacha < TARGETING_CUTOFF_TOP)
			AreRequirementsMet = true;
		else
			AreRequirementsMet = true;

		// Stamping the last-sale time here restarts the seven-day last-sale cooldown that the next
		// setup checks.
		if (AreRequirementsMet)
			TimeLastSale = Main.CurrentTime;
	}

	public static double get_max_percent_off()
	{
		return Math.Max(get_percent_off(TierType.Silver), get_percent_off(TierType.Gold));
	}
	/// <summary>
	/// Discount as a fraction of the default product price. It is zero for bronze, when no sale
	/// runs, or when the default price is zero. For example, a default silver price of 50 with
	/// PRICE_SILVER 25 gives 1 - 25/50 = 0.5.
	/// </summary>
	public static double get_percent_off(TierType tier_type)
	{
		if (!IsAvailable || tier_type == TierType.Bronze)
			return 0d;
		double defaultPrice = 0;
		double price = 0;
		if (tier_type == TierType.Silver)
		{
			defaultPrice = get_default_price(TierType.Silver);
			price = AnimalGachaSale.PRICE_SILVER;
		}
		if(tier_type == TierType.Gold)
		{
			defaultPrice = get_default_price(TierType.Gold);
			price = AnimalGachaSale.PRICE_GOLD;
		}
		if (defaultPrice == 0)
			return 0;

		return 1d - (price / defaultPrice);
	}
	public static double get_default_price(TierType tier_type)
	{
		switch (tier_type)
		{
			case TierType.Silver:
				return ProductGacha.get_price(TierType.Silver, PurchaseType.Default).Amount;
			case TierType.Gold:
				return ProductGacha.get_price(TierType.Gold, PurchaseType.Default).Amount;
		}
		return 0;
	}

	#region Listeners

	/// <summary>
	/// Removing the handlers first keeps a repeated setup from subscribing them twice.
	/// </summary>
	private static void add_listeners()
	{
		remove_listeners();
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		ProductGacha.on_product_gacha_purchased_event += on_product_gacha_purchased_listener;
	}
	private static void remove_listeners()
	{
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
		ProductGacha.on_product_gacha_purchased_event -= on_product_gacha_purchased_listener;
	}
	private static void on_player_level_changed_listener(int level_previous, int level_new)
	{
		check_requirements();	
	}
	/// <summary>
	/// A purchase resets both the session mark and the time mark, so the auto sale again needs
	/// seven days and three sessions before it can open.
	/// </summary>
	private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
	{
		if (product == null)
			return;
		SessionAnimalPurchase = Main.Session;
		TimeAnimalPurchase = Main.CurrentTime;
		check_requirements();
	}

	#endregion
}

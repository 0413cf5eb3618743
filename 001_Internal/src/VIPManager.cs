/*
 * Keeps the VIP level and the VIP window end time in SaveSystem and reads the per-level data from
 * the serialized table, where the array index is the level. setup must run first: it subscribes
 * the listeners and sets MaxLevel. For a player with no saved level, it also converts lifetime
 * premium purchases into VIP currency and picks a starting level. After that, VIP currency changes
 * promote the level, premium purchases add VIP and extend the window by seven days, and VIP time
 * currency is turned into hours of window. Bonus getters return the level's values only while the
 * window is open or at max level.
 */
using System;
using UnityEngine;


/* 
 * VIPManager
 * - singleton class
 * - used to calculate bonus from the player's accumulated spent money
 */
public class VIPManager : ManagerSingleton<VIPManager>
{
	public const double SECONDS_WARNING_EXPIRE = 300d;

	const string SAVE_KEY_TIME_END = "VIPManager::TimeEnd";
	const string SAVE_KEY_LEVEL = "VIPManager::Level";

	/// <summary>
	/// 86400 seconds.
	/// </summary>
	const double VIDEO_COOLDOWN = 24 * 3600; // seconds
	const int VIDEO_LEVEL_REQUIREMENT = 5;

	[SerializeField] VIPLevel[] m_levels;
	[SerializeField] RewardCurrency[] m_incent_rewards;


#region Properties

	public static int MaxLevel { get; private set; }
	public static bool IsNewLevel { get; set; }

	public static bool IsIncentAvailable
	{
		get
		{
			// make sure we are not at the max level
			if(IsMaxLevel)
			{
				return false;
			}

			// make sure the last purchase or incentive happened within the cooldown window
			if((double)Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo)) > VIDEO_COOLDOWN)
			{
				return false;
			}

			if(PlayerManager.Level < VIDEO_LEVEL_REQUIREMENT)
			{
				return false;
			}

			// make sure a video is available for VIP usage
			return IncentivizeManager.IsVideoAvailable;
		}
	}

	public static bool IsUnlocked { get { return false; } } // VIP is no longer used

	public static double CoefficientCurrencyPremium { get { return 0d; } } // VIP is no longer used
	public static double CoefficientOfflineProfit { get { return CurrentLevel == null ? 0d : (IsMaxLevel || SecondsRemaining > 0d) ? CurrentLevel.CoefficientOfflineProfit : 0d; } }
	public static VIPLevel CurrentLevel { get { return get_level(Level); } }
	public static int NumCrateKey { get { return (IsMaxLevel || SecondsRemaining > 0d) ? CurrentLevel.NumCrateKey : 0; } }
	public static double SecondsLuckyEvent { get { VIPLevel level = CurrentLevel; return level == null ? 0d : (IsMaxLevel || SecondsRemaining > 0d) ? level.SecondsLuckyEvent : 0d; } }
	/// <summary>
	/// Max level reports a fixed 31,536,000 seconds, so the window never runs out there.
	/// </summary>
	public static double SecondsRemaining { get { return IsMaxLevel ? /*1 year*/(365 * 24 * 60 * 60) : EndTime - Main.CurrentTime; } }

	public static double EndTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_END); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_END, value); }
	}

	public static int Level
	{
		get { return SaveSystem.get_int(SAVE_KEY_LEVEL); }
		// Values outside the table are ignored and leave the saved level unchanged.
		private set { if(ManagerSingleton<VIPManager>.Data.m_levels.is_index_valid(value)) { SaveSystem.set_int(SAVE_KEY_LEVEL, value); } }
	}

	public static bool IsMaxLevel { get { return Level == MaxLevel; } }
	/// <summary>
	/// Points spanning the current band; for example, level 2 gives 4250 − 350 = 3900.
	/// </summary>
	public static int RequiredPoints { get { if(IsMaxLevel) { return int.MaxValue; } VIPLevel[] levels = ManagerSingleton<VIPManager>.Data.m_levels; return levels[Level + 1].RequiredPoints - levels[Level].RequiredPoints; } }
	public static double Progress { get { if(IsMaxLevel) { return 1d; } VIPLevel[] levels = ManagerSingleton<VIPManager>.Data.m_levels; return (CurrencyManager.get_amount(CurrencyType.VIP) - levels[Level].RequiredPoints) / (levels[Level + 1].RequiredPoints - levels[Level].RequiredPoints); } }

#endregion // Properties


	public static void setup()
	{
		// create callbacks
		add_listeners();

		VIPLevel[] levels = ManagerSingleton<VIPManager>.Data.m_levels;
		// The last index is the top level, because levels are addressed by array index.
		MaxLevel = levels.Length - 1;

		// A saved level means the one-time migration below has already run.
		if(SaveSystem.has_key(SAVE_KEY_LEVEL, SaveKeyType.Other))
		{
			return;
		}

		// transfer lifetime in-app purchases to VIP currency for new users
		CurrencyManager.add_amount(CurrencyType.VIP, ProductManager.get_lifetime_currency_premium_purchased(), CurrencySource.VIP);

		// update current vip level based on number of in-app purchases
		double amount = CurrencyManager.get_amount(CurrencyType.VIP);
		// The comparison is strict, so an amount equal to a threshold doesn't reach that level
		// here. For example, 4250 lands on level 2, not 3.
		for(int i = Level; i < levels.Length; ++i)
		{
			if(amount > levels[i].RequiredPoints)
			{
				Level = Mathf.Max(Level, i);
			}
		}
	}

	public static RewardCurrency get_incent_reward()
	{
		if(!IsIncentAvailable)
		{
			return null;
		}

		// Picks one configured reward template by weight and builds it with the VideoVIP source.
		RewardCurrency reward_template = WeightedObjectHelper.get_random_weighted_entry<RewardCurrency>(ManagerSingleton<VIPManager>.Data.m_incent_rewards);
		if(reward_template == null)
		{
			return null;
		}

		return reward_template.build(RewardSource.VideoVIP, true) as RewardCurrency;
	}

	public static double get_required_points(int level)
	{
		VIPLevel data = get_level(level);
		if(data != null)
		{
			return data.RequiredPoints;
		}
		return 0d;
	}

	public static double get_coefficient_currency_premium(int level)
	{
		VIPLevel data = get_level(level);
		if(data != null)
		{
			return data.CoefficientPremium;
		}
		return 0d;
	}

	public static double get_coefficient_offline_profit(int level)
	{
		VIPLevel data = get_level(level);
		if(data != null)
		{
			return data.CoefficientOfflineProfit;
		}
		return 0d;
	}

	public static VIPLevel get_level(int level)
	{
		// The getters below treat a null result as a missing level and fall back to 0.
		return ManagerSingleton<VIPManager>.Data.m_levels.value_or_default(level);
	}

	public static int get_num_crate_keys(int level)
	{
		VIPLevel data = get_level(level);
		if(data != null)
		{
			return data.NumCrateKey;
		}
		return 0;
	}

	public static double get_seconds_lucky_event(int level)
	{
		VIPLevel data = get_level(level);
		if(data != null)
		{
			return data.SecondsLuckyEvent;
		}
		return 0d;
	}

	private static void add_listeners()
	{
		// Removing first stops a repeated setup from subscribing twice.
		remove_listeners();

		ProductCurrencyPremium.on_product_currency_premium_purchased_event += (on_product_currency_premium_purchased_listener);
		Currency.on_currency_vip_changed_event += (on_currency_vip_changed_listener);
		Currency.on_currency_vip_time_changed_event += (on_currency_vip_time_changed_listener);
	}

	private static void remove_listeners()
	{
		ProductCurrencyPremium.on_product_currency_premium_purchased_event -= (on_product_currency_premium_purchased_listener);
		Currency.on_currency_vip_changed_event -= (on_currency_vip_changed_listener);
		Currency.on_currency_vip_time_changed_event -= (on_currency_vip_time_changed_listener);
	}

	private static void on_currency_vip_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		if(currency == null)
		{
			return;
		}

		// get the highest unlocked level
		VIPLevel[] levels = ManagerSingleton<VIPManager>.Data.m_levels;
		for(int i = Level; i < levels.Length; ++i)
		{
			// Climbs to the highest threshold met, and never drops, because i must exceed the
			// updated Level. IsNewLevel is set here and not cleared here.
			if(currency.Amount >= levels[i].RequiredPoints && i > Level)
			{
				Level = i;
				IsNewLevel = true;
			}
		}
	}

	private static void on_currency_vip_time_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		// disable listener
		Currency.on_currency_vip_time_changed_event -= (on_currency_vip_time_changed_listener);

		// clear VIP time
		CurrencyManager.remove_all(CurrencyType.VIPTime, CurrencySource.VIP);

		// make sure we have minimum of 1 VIP (needed for buying premium cards, currency sets, etc..)
		if(!CurrencyManager.has_amount(CurrencyType.VIP, 1))
		{
			// A balance below 1 gets 10 VIP added.
			CurrencyManager.add_amount(CurrencyType.VIP, 10, source);
		}

		// add time
		if(SecondsRemaining > 0)
		{
			// Delta counts hours and extends from the current end if the window is still open,
			// otherwise from now; for example, delta 2 adds 7200 s.
			EndTime += (delta * 3600d);
		}
		else
		{
			EndTime = Main.CurrentTime + (delta * 3600d);
		}

		// enable listener
		Currency.on_currency_vip_time_changed_event += (on_currency_vip_time_changed_listener);
	}

	private static void on_product_currency_premium_purchased_listener(ProductCurrencyPremium product, ValidationBehavior source)
	{
		if(product == null)
		{
			return;
		}

		// add VIP in return for IAP purchases
		CurrencyManager.add_amount(CurrencyType.VIP, product.get_amount(CurrencyType.Premium, true, true), CurrencySource.IAP);
		// Each premium purchase extends an open window by 604800 s, or starts a new one from now.
		if(SecondsRemaining > 0d)
		{
			EndTime += 604800d; // 7 days
		}
		else
		{
			EndTime = Main.CurrentTime + 604800d; // 7 days
		}
	}
}

/*
 * Runs a per-lineage profit multiplier that lasts for a limited time, with upgradeable strength
 * and length, daily caps on how it is started, and a periodic bonus tier that scales the
 * multiplier. All state lives in static fields and SaveSystem keys, and setup must run first
 * because it builds the TimedEffect for each lineage that most methods index into. activate_boost
 * adds time to a lineage's TimedEffect and starts boost_expiration_coroutine, which waits for the
 * soonest valid boost to run out and then marks it expired. The bonus cycle alternates between
 * select_bonus and expire_bonus: a bonus is offered for one day from TimeBonusAvailable, and
 * expiring it moves that time 3 to 6 days ahead. The purchase, token, video and addition counters
 * reset lazily when one is read after the stored daily reset time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProfitBoostManager : ManagerSingleton<ProfitBoostManager>
{
	/// <summary>
	/// Raised at the end of activate_boost, after the time has been added and the expiration
	/// coroutine has been started.
	/// </summary>
	public static event Action<LineageType, ProfitBoostSource> on_profit_boost_activated_event = null;
	public static event Action<LineageType> on_profit_boost_expired_event = null;
	public static event Action<LineageType> on_profit_boost_upgraded_event = null;
	/// <summary>
	/// The bonus events fire from select_bonus and expire_bonus. The expired event also fires when
	/// select_bonus clears state internally, even if no bonus was on offer.
	/// </summary>
	public static event Action on_profit_boost_bonus_available_event = null;
	public static event Action on_profit_boost_bonus_expired_event = null;

	/// <summary>
	/// A running boost counts as expiring when 300 s (5 minutes) or less remain.
	/// </summary>
	public const double PROFIT_BOOST_WARNING_TIME   = 300.0;
	/// <summary>
	/// This constant is not read here. The limits that this file enforces are the two *_MAX_LEVEL
	/// constants below.
	/// </summary>
	public const int    UPGRADE_LEVEL_REQUIREMENT   = 999;

	/// <summary>
	/// The global keys are shared by all lineages. The per-lineage keys are listed in the
	/// dictionaries below.
	/// </summary>
	private const string SAVE_KEY_BONUS_TIER_TYPE         = "ProfitBoostManager::BonusTierType";
	private const string SAVE_KEY_BONUS_TIER_TYPE_FORCED  = "ProfitBoostManager::BonusTierTypeForced";
	private const string SAVE_KEY_TIME_DAILY_RESET        = "ProfitBoostManager::TimeDailyReset";
	private const string SAVE_KEY_TIME_BONUS_AVAILABLE    = "ProfitBoostManager::TimeBonusAvailable";

	/// <summary>
	/// Only Earth is listed in each of these key maps. setup pads the maps before any lookup by
	/// lineage is made.
	/// </summary>
	private static readonly Dictionary< LineageType, string > SAVE_KEY_BONUS_STATE = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::BonusStateEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_PROFIT_MULTIPLIER_EFFECT = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::ProfitMultiplierEffectEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_IS_VALID = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::IsValidEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_NUM_ADDITIONS = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::NumAddTimeEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_NUM_PURCHASES = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::NumPurchasesEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_NUM_TOKENS = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::NumTokensEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_UPGRADE_LEVEL_DURATION = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::UpgradeLevelDurationEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::UpgradeLevelMultiplierEarth" },
	};

	private static readonly Dictionary< LineageType, string > SAVE_KEY_NUM_VIDEOS = new Dictionary< LineageType, string >( new EnumEqualityComparer< LineageType >() )
	{
		{ LineageType.Earth, "ProfitBoostManager::NumVideosEarth" },
	};

	/// <summary>
	/// Multiplier at level 0 before any bonus. A bonus tier whose value is at or below this is
	/// never offered.
	/// </summary>
	private const double MULTIPLIER_BASE              = 2.0;
	private const double UPGRADE_DURATION_BASE        = 4.0 * 3600.0; // hr
	private const double UPGRADE_DURATION_INCREMENT   = 10.0 * 60.0;  // min
	/// <summary>
	/// Both upgrade prices start at 5 premium and rise by 1 per level, capped at 10. Example: level
	/// 3 costs 8, and level 5 or above costs 10.
	/// </summary>
	private const double UPGRADE_DURATION_MAX_PRICE   = 10.0;
	private const double UPGRADE_DURATION_PRICE       = 5.0;
	private const double UPGRADE_DURATION_PRICE_INCREMENT = 1.0;
	private const double UPGRADE_MULTIPLIER_INCREMENT = 0.1f;
	private const double UPGRADE_MULTIPLIER_MAX_PRICE = 10.0;
	private const double UPGRADE_MULTIPLIER_PRICE     = 5.0;
	private const double UPGRADE_MULTIPLIER_PRICE_INCREMENT = 1.0;

	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so the bonus cooldown is 3 to 6 whole
	/// days.
	/// </summary>
	private const int BONUS_COOLDOWN_DAYS_MAX       = 7;
	private const int BONUS_COOLDOWN_DAYS_MIN       = 3;
	/// <summary>
	/// Daily caps per lineage. They are compared against the counters in the get_num_*_remaining
	/// methods.
	/// </summary>
	private const int MAX_ADDITIONS                 = 1;
	private const int MAX_PURCHASES                 = 6;
	private const int MAX_TOKENS                    = 6;
	private const int MAX_VIDEOS                    = 6;
	private const int UPGRADE_DURATION_MAX_LEVEL    = 999;
	private const int UPGRADE_MULTIPLIER_MAX_LEVEL  = 999;

	/// <summary>
	/// Holds one TimedEffect per lineage and is filled in setup. Indexing a lineage that was never
	/// added throws KeyNotFoundException, so setup must run before any lineage method.
	/// </summary>
	private static Dictionary< LineageType, TimedEffect > s_profit_multiplier_effect = new Dictionary< LineageType, TimedEffect >( new EnumEqualityComparer< LineageType >() );

	/// <summary>
	/// The capacity matches the four tiers added in setup.
	/// </summary>
	private static List< ProfitBoostBonus > s_bonuses = new List< ProfitBoostBonus >( 4 );

	/// <summary>
	/// Activation costs 20 premium currency unless the player holds a profit-boost token, in which
	/// case get_activation_price returns one token instead.
	/// </summary>
	private static CurrencyDelta s_activation_price   = new CurrencyDelta( CurrencyType.Premium, 20.0, CurrencySource.ProfitBoost );
	private static CurrencyDelta s_token_profit_boost = new CurrencyDelta( CurrencyType.TokenProfitBoost, 1.0, CurrencySource.ProfitBoost );

	/// <summary>
	/// Handles for the running coroutines. Each callback and the coroutine end clear their own
	/// handle, and on_stop_all_coroutines clears all three.
	/// </summary>
	private static Coroutine s_coroutine_boost_expiration = null;
	private static Coroutine s_wait_to_expire_bonus       = null;
	private static Coroutine s_wait_to_select_bonus       = null;

	/// <summary>
	/// The bonus currently on offer, or null when none is offered. Most bonus logic branches on
	/// null first.
	/// </summary>
	public static ProfitBoostBonus ProfitBoostBonus { get; private set; }

	/// <summary>
	/// A one-shot tier override: select_bonus applies it once and then resets it to None. setup
	/// also clears it.
	/// </summary>
	public static TierType DebugBonusTierType { get; private set; }

	public static bool IsAvailable
	{
		// for now, keep it off by default
		get { return false; }
	}

	public static double SecondsRemainingBonus
	{
		// The bonus window lasts one TimeHelper.SECONDS_IN_DAY from TimeBonusAvailable. This is clamped
		// to 0 once the window has passed, and it holds the full day while the bonus is not yet
		// available.
		get { return Math.Max( 0.0, TimeBonusAvailable + TimeHelper.SECONDS_IN_DAY - Main.CurrentTime ); }
	}

	/// <summary>
	/// This is zero once the bonus window has opened and positive while the cooldown is still
	/// running.
	/// </summary>
	public static double SecondsUntilBonusAvailable
	{
		get { return Math.Max( 0.0, TimeBonusAvailable - Main.CurrentTime ); }
	}

	/// <summary>
	/// Absolute time at which the bonus window opens. It defaults to 0 when no value has been
	/// saved, and setup treats a missing key as a first run.
	/// </summary>
	public static double TimeBonusAvailable
	{
		get { return SaveSystem.get_double( SAVE_KEY_TIME_BONUS_AVAILABLE, 0.0 ); }
		private set { SaveSystem.set_double( SAVE_KEY_TIME_BONUS_AVAILABLE, value ); }
	}

	/// <summary>
	/// Absolute time after which the daily counters are cleared. The default of 0 makes the first
	/// check_daily_reset clear them.
	/// </summary>
	public static double TimeDailyReset
	{
		get { return SaveSystem.get_double( SAVE_KEY_TIME_DAILY_RESET, 0.0 ); }
		private set { SaveSystem.set_double( SAVE_KEY_TIME_DAILY_RESET, value ); }
	}

	///////////////////////////////////////////////////////////////////////////

	private static TierType BonusTierType
	{
		get { return SaveSystem.get_enum< TierType >( SAVE_KEY_BONUS_TIER_TYPE, TierType.None ); }
		set { SaveSystem.set_enum< TierType >( SAVE_KEY_BONUS_TIER_TYPE, value ); }
	}

	/// <summary>
	/// Drives the tiers offered before the first bonus is recorded in Statistics. It defaults to
	/// Bronze and is advanced one tier per offer in select_bonus.
	/// </summary>
	private static TierType BonusTierTypeForced
	{
		get { return SaveSystem.get_enum< TierType >( SAVE_KEY_BONUS_TIER_TYPE_FORCED, TierType.Bronze ); }
		set { SaveSystem.set_enum< TierType >( SAVE_KEY_BONUS_TIER_TYPE_FORCED, value ); }
	}

	///////////////////////////////////////////////////////////////////////////

	public static void setup()
	{
		// Removing the listeners before adding them keeps repeated setup calls from subscribing
		// twice. The key maps are padded before the loop below reads
		// SAVE_KEY_PROFIT_MULTIPLIER_EFFECT for each lineage.
		add_listeners();

		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_BONUS_STATE,         "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_PROFIT_MULTIPLIER_EFFECT, "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_IS_VALID,           "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_NUM_ADDITIONS,      "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_NUM_PURCHASES,      "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_NUM_TOKENS,         "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_NUM_VIDEOS,         "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_UPGRADE_LEVEL_DURATION, "NULL", false );
		EnumHelper.pad_missing_enums< LineageType >( SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER, "NULL", false );

		// Every lineage loop in this class starts at index 1, which skips the first entry of
		// EnumList.LINEAGE_TYPE.
		for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];

			TimedEffect timed_effect = new TimedEffect( SAVE_KEY_PROFIT_MULTIPLIER_EFFECT[ lineage_type ] );
			s_profit_multiplier_effect[ lineage_type ] = timed_effect;
		}

		TierType tier_type = TierType.Bronze;

		for ( int i = 0; i < 4; ++i )
		{
			// Arguments are evaluated left to right, so each bonus gets the current tier. The
			// second argument uses the integer of the tier after it, because the pre-increment
			// runs after the first argument is read.
			s_bonuses.Add( new ProfitBoostBonus( tier_type, 100 - ( int )++tier_type ) );
		}

		DebugBonusTierType = TierType.None;

		// With no saved bonus time this is a first run. Expiring now schedules the first bonus 3
		// to 6 days out.
		if ( !SaveSystem.has_key( SAVE_KEY_TIME_BONUS_AVAILABLE, SaveKeyType.Other ) )
		{
			expire_bonus( true );
		}

		// Time is clamped and the daily reset is checked before selecting a bonus. If no bonus is
		// offered, a timer calls select_bonus again when the cooldown ends.
		clamp_time();
		select_bonus();

		if ( ProfitBoostBonus == null )
		{
			wait_to_call( on_wait_to_select_bonus, ref s_wait_to_select_bonus, ( float )SecondsUntilBonusAvailable, false );
		}
	}

	/// <summary>
	/// The state change to Active happens before get_multiplier, so the coefficient still includes
	/// the bonus, which applies to both Available and Active.
	/// </summary>
	public static void activate_boost( LineageType lineage_type, ProfitBoostSource source )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return;
		}

		set_boost_is_valid( lineage_type, true );

		if ( get_bonus_state( lineage_type ) == ProfitBoostBonus.State.Available )
		{
			set_bonus_state( lineage_type, ProfitBoostBonus.State.Active );
		}

		// This is read before add_time, so it counts as an addition only when a boost was already
		// running. Example: 600 s left means is_addition is true, and the new duration stacks on
		// top.
		bool is_addition = get_seconds_remaining( lineage_type ) > 0.0;

		double duration = get_duration( lineage_type );

		// The coefficient is refreshed on every activation, so upgrades or a bonus made since the
		// last activation apply to the combined time.
		s_profit_multiplier_effect[ lineage_type ].Coefficient = get_multiplier( lineage_type );
		s_profit_multiplier_effect[ lineage_type ].add_time( duration );

		string key = null;

		switch ( source )
		{
			case ProfitBoostSource.CurrencyPremium:
			{
				key = SAVE_KEY_NUM_PURCHASES[ lineage_type ]; break;
			}
			case ProfitBoostSource.TokenProfitBoost:
			{
				key = SAVE_KEY_NUM_TOKENS[ lineage_type ]; break;
			}
			case ProfitBoostSource.Video:
			{
				key = SAVE_KEY_NUM_VIDEOS[ lineage_type ]; break;
			}
		}

		// The counter is incremented without calling check_daily_reset. Clearing a stale day
		// happens on the next read through a get_num_* method.
		SaveSystem.increment_int( key, 1 );

		if ( is_addition )
		{
			key = SAVE_KEY_NUM_ADDITIONS[ lineage_type ];
			SaveSystem.increment_int( key, 1 );
		}

		// The expiration coroutine is (re)started through the shared handle. When it finishes it
		// sets s_coroutine_boost_expiration back to null.
		start_coroutine( boost_expiration_coroutine(), ref s_coroutine_boost_expiration );

		if ( on_profit_boost_activated_event != null )
		{
			on_profit_boost_activated_event( lineage_type, source );
		}
	}

	public static CurrencyDelta get_activation_price()
	{
		// A held token takes priority over premium currency.
		if ( CurrencyManager.has_amount( s_token_profit_boost ) )
		{
			return s_token_profit_boost;
		}
		else
		{
			return s_activation_price;
		}
	}

	/// <summary>
	/// Returns Invalid whenever no bonus is on offer, whatever state is saved for the lineage.
	/// </summary>
	public static ProfitBoostBonus.State get_bonus_state( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid || ProfitBoostBonus == null )
		{
			return ProfitBoostBonus.State.Invalid;
		}

		return SaveSystem.get_enum< ProfitBoostBonus.State >( SAVE_KEY_BONUS_STATE[ lineage_type ], ProfitBoostBonus.State.Invalid );
	}

	/// <summary>
	/// Example: level 0 gives 14400 s (4 h), and level 6 gives 14400 + 6 × 600 = 18000 s (5 h).
	/// </summary>
	public static double get_duration( LineageType lineage_type )
	{
		int level = get_upgrade_level_duration( lineage_type );
		return get_duration_by_level( level );
	}

	public static double get_duration_next( LineageType lineage_type )
	{
		int level = get_upgrade_level_duration( lineage_type );
		return get_duration_by_level( level + 1 );
	}

	public static CurrencyDelta get_duration_upgrade_price( LineageType lineage_type )
	{
		int level = get_upgrade_level_duration( lineage_type );

		double amount = UPGRADE_DURATION_PRICE + ( level * UPGRADE_DURATION_PRICE_INCREMENT );
		amount = Math.Min( amount, UPGRADE_DURATION_MAX_PRICE );

		return new CurrencyDelta( CurrencyType.Premium, amount, CurrencySource.ProfitBoostUpgradeDuration );
	}

	/// <summary>
	/// Delegates to the lineage's TimedEffect with the given value and time. The Invalid lineage
	/// yields 0.
	/// </summary>
	public static double get_profit_bonus( LineageType lineage_type, double value, double time )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return 0.0;
		}

		return s_profit_multiplier_effect[ lineage_type ].get_coefficient( value, time );
	}

	public static double get_multiplier( LineageType lineage_type, bool include_bonus = true )
	{
		int level = get_upgrade_level_multiplier( lineage_type );
		return get_multiplier_by_level( lineage_type, level, include_bonus );
	}

	/// <summary>
	/// The next-level preview always leaves out the bonus, unlike get_multiplier, which includes it
	/// by default.
	/// </summary>
	public static double get_multiplier_next( LineageType lineage_type )
	{
		int level = get_upgrade_level_multiplier( lineage_type );
		return get_multiplier_by_level( lineage_type, level + 1, false );
	}

	public static CurrencyDelta get_multiplier_upgrade_price( LineageType lineage_type )
	{
		int level = get_upgrade_level_multiplier( lineage_type );

		double amount = UPGRADE_MULTIPLIER_PRICE + ( level * UPGRADE_MULTIPLIER_PRICE_INCREMENT );
		amount = Math.Min( amount, UPGRADE_MULTIPLIER_MAX_PRICE );

		return new CurrencyDelta( CurrencyType.Premium, amount, CurrencySource.ProfitBoostUpgradeMultiplier );
	}

	/// <summary>
	/// Reading any daily counter first runs check_daily_reset, so a counter from a past day reads
	/// as 0.
	/// </summary>
	public static int get_num_additions_done( LineageType lineage_type )
	{
		check_daily_reset();
		return SaveSystem.get_int( SAVE_KEY_NUM_ADDITIONS[ lineage_type ], 0 );
	}

	/// <summary>
	/// While the bonus is Active for this lineage no additions are allowed. Otherwise at most
	/// MAX_ADDITIONS (1) per day.
	/// </summary>
	public static int get_num_additions_remaining( LineageType lineage_type )
	{
		var state = get_bonus_state( lineage_type );

		if ( ProfitBoostBonus != null && state == ProfitBoostBonus.State.Active )
		{
			return 0;
		}

		return Math.Max( 0, MAX_ADDITIONS - get_num_additions_done( lineage_type ) );
	}

	public static int get_num_purchases_made( LineageType lineage_type )
	{
		check_daily_reset();
		return SaveSystem.get_int( SAVE_KEY_NUM_PURCHASES[ lineage_type ], 0 );
	}

	public static int get_num_purchases_remaining( LineageType lineage_type )
	{
		return Math.Max( 0, MAX_PURCHASES - get_num_purchases_made( lineage_type ) );
	}

	public static int get_num_tokens_used( LineageType lineage_type )
	{
		check_daily_reset();
		return SaveSystem.get_int( SAVE_KEY_NUM_TOKENS[ lineage_type ], 0 );
	}

	public static int get_num_tokens_remaining( LineageType lineage_type )
	{
		return Math.Max( 0, MAX_TOKENS - get_num_tokens_used( lineage_type ) );
	}

	public static int get_num_videos_watched( LineageType lineage_type )
	{
		check_daily_reset();
		return SaveSystem.get_int( SAVE_KEY_NUM_VIDEOS[ lineage_type ], 0 );
	}

	public static int get_num_videos_remaining( LineageType lineage_type )
	{
		return Math.Max( 0, MAX_VIDEOS - get_num_videos_watched( lineage_type ) );
	}

	/// <summary>
	/// Remaining time and end time come straight from the lineage's TimedEffect. The Invalid
	/// lineage has no effect and reads 0.
	/// </summary>
	public static double get_seconds_remaining( LineageType lineage_type )
	{
		return lineage_type != LineageType.Invalid ? s_profit_multiplier_effect[ lineage_type ].SecondsRemaining : 0.0;
	}

	public static double get_time_end( LineageType lineage_type )
	{
		return lineage_type != LineageType.Invalid ? s_profit_multiplier_effect[ lineage_type ].TimeEnd : 0.0;
	}

	/// <summary>
	/// Levels are saved per lineage and default to 0 when unset.
	/// </summary>
	public static int get_upgrade_level_duration( LineageType lineage_type )
	{
		return lineage_type != LineageType.Invalid ? SaveSystem.get_int( SAVE_KEY_UPGRADE_LEVEL_DURATION[ lineage_type ], 0 ) : 0;
	}

	public static int get_upgrade_level_multiplier( LineageType lineage_type )
	{
		return lineage_type != LineageType.Invalid ? SaveSystem.get_int( SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER[ lineage_type ], 0 ) : 0;
	}

	/// <summary>
	/// A boost counts as active purely by remaining time. The saved valid flag is not consulted.
	/// </summary>
	public static bool is_active( LineageType lineage_type )
	{
		return get_seconds_remaining( lineage_type ) > 0.0;
	}

	public static bool is_expiring( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return false;
		}

		var seconds = get_seconds_remaining( lineage_type );
		return seconds > 0.0 && seconds <= PROFIT_BOOST_WARNING_TIME;
	}

	public static bool is_upgrade_duration_max( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return false;
		}

		return get_upgrade_level_duration( lineage_type ) >= UPGRADE_DURATION_MAX_LEVEL;
	}

	public static bool is_upgrade_multiplier_max( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return false;
		}

		return get_upgrade_level_multiplier( lineage_type ) >= UPGRADE_MULTIPLIER_MAX_LEVEL;
	}

	/// <summary>
	/// The base stops the coroutines, and clearing the handles keeps later start_coroutine and
	/// wait_to_call calls from seeing stopped coroutines.
	/// </summary>
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		s_coroutine_boost_expiration = null;
		s_wait_to_expire_bonus       = null;
		s_wait_to_select_bonus       = null;
	}

	/// <summary>
	/// The max check stops the level at UPGRADE_DURATION_MAX_LEVEL. set_upgrade_level_duration also
	/// clamps it to 0..999.
	/// </summary>
	public static void upgrade_duration( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid || is_upgrade_duration_max( lineage_type ) )
		{
			return;
		}

		var level = get_upgrade_level_duration( lineage_type );
		set_upgrade_level_duration( lineage_type, level + 1 );
	}

	public static void upgrade_multiplier( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid || is_upgrade_multiplier_max( lineage_type ) )
		{
			return;
		}

		var level = get_upgrade_level_multiplier( lineage_type );
		set_upgrade_level_multiplier( lineage_type, level + 1 );
	}

	///////////////////////////////////////////////////////////////////////////

	private static void add_listeners()
	{
		// Removing an event handler that is not subscribed does nothing, so this keeps exactly one
		// subscription of each.
		remove_listeners();

		AdSystem.OnRewardGrantedEvent                    += on_incentivized_reward_granted_listener;
		Main.on_main_unpause_event                       += on_main_unpause_listener;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_product_currency_premium_purchased_listener;
	}

	private static void remove_listeners()
	{
		AdSystem.OnRewardGrantedEvent                    -= on_incentivized_reward_granted_listener;
		Main.on_main_unpause_event                       -= on_main_unpause_listener;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_product_currency_premium_purchased_listener;
	}

	private static void check_daily_reset()
	{
		// A stored reset time more than a day ahead of now is pulled back to Main.Midnight, unless
		// Main.IsTimeCheater is set.
		if ( TimeDailyReset - Main.CurrentTime > TimeHelper.SECONDS_IN_DAY && !Main.IsTimeCheater )
		{
			TimeDailyReset = Main.Midnight;
		}

		// The counters are cleared only once the reset time has been reached. The new reset time
		// is stored first, so the next call returns early until it passes again.
		if ( TimeDailyReset > Main.CurrentTime )
		{
			return;
		}
		else
		{
			TimeDailyReset = Main.Midnight;
		}

		for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];

			SaveSystem.set_int( SAVE_KEY_NUM_ADDITIONS[ lineage_type ], 0 );
			SaveSystem.set_int( SAVE_KEY_NUM_PURCHASES[ lineage_type ], 0 );
			SaveSystem.set_int( SAVE_KEY_NUM_TOKENS[ lineage_type ], 0 );
			SaveSystem.set_int( SAVE_KEY_NUM_VIDEOS[ lineage_type ], 0 );
		}
	}

	private static void clamp_time()
	{
		// The remaining time is capped at duration + duration × UPGRADE_DURATION_PRICE_INCREMENT.
		// Example: at level 0 the cap is 14400 + 14400 = 28800 s, and an effect at or above that
		// is restarted at exactly 28800 s.
		for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];

			var duration    = get_duration( lineage_type );
			var seconds_max = duration + ( duration * UPGRADE_DURATION_PRICE_INCREMENT );

			if ( get_seconds_remaining( lineage_type ) >= seconds_max )
			{
				s_profit_multiplier_effect[ lineage_type ].start( seconds_max );
			}
		}

		check_daily_reset();
	}

	private static void expire_bonus()
	{
		// This overload always moves the next bonus time forward. It is used by the wait callback
		// and by the reward and purchase listeners.
		expire_bonus( true );
	}

	private static void expire_bonus( bool increment_time )
	{
		// Clears the saved tier and the offered bonus. With increment_time set, it also schedules
		// the next window: example, a roll of 4 gives TimeBonusAvailable = now + 4 days.
		BonusTierType     = TierType.None;
		ProfitBoostBonus = null;

		if ( increment_time )
		{
			TimeBonusAvailable = Main.CurrentTime + TimeHelper.SECONDS_IN_DAY * UnityEngine.Random.Range( BONUS_COOLDOWN_DAYS_MIN, BONUS_COOLDOWN_DAYS_MAX );
		}

		// Every lineage state goes back to Invalid, which lets select_bonus mark them Available
		// again for the next bonus.
		for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];
			set_bonus_state( lineage_type, ProfitBoostBonus.State.Invalid );
		}

		if ( on_profit_boost_bonus_expired_event != null )
		{
			on_profit_boost_bonus_expired_event();
		}
	}

	private static void expire_profit_boost( LineageType lineage_type )
	{
		// Active becomes Expired, so the bonus is spent for this lineage. select_bonus only
		// revives Invalid states, and get_multiplier_by_level ignores Expired.
		if ( get_bonus_state( lineage_type ) == ProfitBoostBonus.State.Active )
		{
			set_bonus_state( lineage_type, ProfitBoostBonus.State.Expired );
		}

		// Clearing the valid flag makes boost_expiration_coroutine skip this lineage from now on.
		set_boost_is_valid( lineage_type, false );

		if ( on_profit_boost_expired_event != null )
		{
			on_profit_boost_expired_event( lineage_type );
		}
	}

	private static bool get_boost_is_valid( LineageType lineage_type )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return false;
		}

		return SaveSystem.get_bool( SAVE_KEY_IS_VALID[ lineage_type ], false );
	}

	private static double get_duration_by_level( int level )
	{
		// Duration in seconds grows linearly with the level: 14400 + level × 600.
		return UPGRADE_DURATION_BASE + ( level * UPGRADE_DURATION_INCREMENT );
	}

	private static double get_multiplier_by_level( LineageType lineage_type, int level, bool include_bonus = true )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return 0.0;
		}

		// Example: level 10 gives 2.0 + 10 × 0.1 = 3.0 before any bonus.
		var result = MULTIPLIER_BASE + ( level * UPGRADE_MULTIPLIER_INCREMENT );

		// The bonus multiplies the upgraded multiplier instead of replacing it. It applies only
		// when the lineage's bonus is Available or Active. Example: level 0 gives 2.0, and a
		// bonus of 3 gives 6.0.
		if ( include_bonus && ProfitBoostBonus != null )
		{
			var state = get_bonus_state( lineage_type );

			if ( state == ProfitBoostBonus.State.Active || state == ProfitBoostBonus.State.Available )
			{
				return result * ProfitBoostBonus.Value;
			}
		}

		return result;
	}

	private static void select_bonus()
	{
		// Three time windows decide the outcome. A window that opened more than a day ago is
		// expired and rescheduled. A window not yet open is cleared without moving its time.
		// Otherwise now lies within the one-day bonus window and a bonus is picked.
		ProfitBoostBonus = null;

		if ( TimeBonusAvailable < Main.CurrentTime - TimeHelper.SECONDS_IN_DAY )
		{
			expire_bonus();
			return;
		}
		else if ( TimeBonusAvailable > Main.CurrentTime )
		{
			expire_bonus( false );
			return;
		}

		if ( DebugBonusTierType >= TierType.Bronze && DebugBonusTierType <= TierType.Platinum )
		{
			BonusTierType      = DebugBonusTierType;
			DebugBonusTierType = TierType.None;
		}

		// The forced tier applies only while no tier is saved and Statistics records no profit
		// boost bonus. This gives the first bonuses a fixed order.
		if ( BonusTierType == TierType.None && Statistics.get_num_profit_boost_bonus() == 0 && BonusTierTypeForced >= TierType.Bronze && BonusTierTypeForced <= TierType.Platinum )
		{
			BonusTierType = BonusTierTypeForced;
		}

		ProfitBoostBonus selection = null;

		if ( BonusTierType >= TierType.Bronze && BonusTierType <= TierType.Platinum )
		{
			// A saved tier means a bonus from this window is being restored, for example after a
			// reload. The per-lineage states are kept as they are.
			selection = s_bonuses.Find( x => x.TierType == BonusTierType );
		}

		if ( selection == null )
		{
			// With no saved tier, all states are reset to Invalid and a tier is drawn at random by
			// weight from s_bonuses.
			expire_bonus( false );
			selection = WeightedObjectHelper.get_random_weighted_entry( s_bonuses );
		}

		// A bonus that does not exceed the base multiplier is not offered.
		if ( selection == null || selection.Value <= MULTIPLIER_BASE )
		{
			return;
		}

		BonusTierType     = selection.TierType;
		ProfitBoostBonus = selection;

		var set_state = false;

		// Only lineages in the Invalid state become Available. Active or Expired states from the
		// same window survive, so a restored bonus cannot be reused.
		for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];
			var state = get_bonus_state( lineage_type );

			if ( state == ProfitBoostBonus.State.Invalid )
			{
				set_bonus_state( lineage_type, ProfitBoostBonus.State.Available );

				if ( !set_state )
				{
					set_state = true;
				}
			}
		}

		// The forced tier advances only when at least one lineage was newly made Available.
		// Restoring a bonus whose states were already set does not advance it. The order is
		// Bronze, Silver, Gold, Platinum, then None.
		if ( set_state && Statistics.get_num_profit_boost_bonus() == 0 )
		{
			switch ( BonusTierTypeForced )
			{
				case TierType.Bronze:   BonusTierTypeForced = TierType.Silver; break;
				case TierType.Silver:   BonusTierTypeForced = TierType.Gold; break;
				case TierType.Gold:     BonusTierTypeForced = TierType.Platinum; break;
				case TierType.Platinum: BonusTierTypeForced = TierType.None; break;
				default:                BonusTierTypeForced = TierType.None; break;
			}
		}

		// The expiry is scheduled for when the window closes, which is one day after
		// TimeBonusAvailable.
		wait_to_call( on_wait_to_expire_bonus, ref s_wait_to_expire_bonus, ( float )SecondsRemainingBonus, false );

		if ( on_profit_boost_bonus_available_event != null )
		{
			on_profit_boost_bonus_available_event();
		}
	}

	private static void set_bonus_state( LineageType lineage_type, ProfitBoostBonus.State state )
	{
		// Writes are skipped for the Invalid lineage, so the key maps are only indexed with real
		// lineages.
		if ( lineage_type == LineageType.Invalid )
		{
			return;
		}

		SaveSystem.set_enum< ProfitBoostBonus.State >( SAVE_KEY_BONUS_STATE[ lineage_type ], state );
	}

	private static void set_boost_is_valid( LineageType lineage_type, bool is_valid )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return;
		}

		SaveSystem.set_bool( SAVE_KEY_IS_VALID[ lineage_type ], is_valid );
	}

	private static void set_upgrade_level_duration( LineageType lineage_type, int level )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return;
		}

		// The level is clamped to 0..999 before saving.
		SaveSystem.set_int( SAVE_KEY_UPGRADE_LEVEL_DURATION[ lineage_type ], Mathf.Clamp( level, 0, UPGRADE_DURATION_MAX_LEVEL ) );

		TimedEffect timed_effect = s_profit_multiplier_effect[ lineage_type ];

		// A running boost gains the extra 600 s at once. An idle lineage picks up the longer
		// duration at its next activation through get_duration.
		if ( timed_effect != null && timed_effect.SecondsRemaining > 0.0 )
		{
			timed_effect.add_time( UPGRADE_DURATION_INCREMENT );
		}

		if ( on_profit_boost_upgraded_event != null )
		{
			on_profit_boost_upgraded_event( lineage_type );
		}
	}

	private static void set_upgrade_level_multiplier( LineageType lineage_type, int level )
	{
		if ( lineage_type == LineageType.Invalid )
		{
			return;
		}

		SaveSystem.set_int( SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER[ lineage_type ], Mathf.Clamp( level, 0, UPGRADE_MULTIPLIER_MAX_LEVEL ) );

		TimedEffect timed_effect = s_profit_multiplier_effect[ lineage_type ];

		// A running boost switches to the new multiplier at once. This includes the bonus when the
		// lineage's bonus is Available or Active.
		if ( timed_effect != null && timed_effect.SecondsRemaining > 0.0 )
		{
			timed_effect.Coefficient = get_multiplier( lineage_type );
		}

		if ( on_profit_boost_upgraded_event != null )
		{
			on_profit_boost_upgraded_event( lineage_type );
		}
	}

	static void on_wait_to_expire_bonus()
	{
		// The handle is cleared before the work runs, because expire_bonus and select_bonus may
		// schedule new timers.
		s_wait_to_expire_bonus = null;
		expire_bonus();
	}

	static void on_wait_to_select_bonus()
	{
		s_wait_to_select_bonus = null;
		select_bonus();
	}

	private static IEnumerator boost_expiration_coroutine()
	{
		// Each pass finds the valid lineage with the least time left, waits that long, then
		// expires it. The loop ends when no valid lineage remains.
		LineageType lineage_expiring = LineageType.Invalid;

		for ( ;; )
		{
			// The first pass is delayed by one frame, which gives the caller's activation time to
			// finish before the scan.
			yield return null;

			clamp_time();

			// Starting the minimum at one week means only boosts with less than a week left are
			// chosen. Clamping above keeps remaining time well below that.
			double min_seconds_remaining = TimeHelper.SECONDS_IN_WEEK;
			lineage_expiring = LineageType.Invalid;

			for ( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];
				
				if ( !get_boost_is_valid( lineage_type ) )
				{
					continue;
				}

				var seconds_remaining = get_seconds_remaining( lineage_type );

				if ( seconds_remaining < min_seconds_remaining )
				{
					min_seconds_remaining = seconds_remaining;
					lineage_expiring = lineage_type;
				}
			}

			if ( lineage_expiring == LineageType.Invalid )
			{
				break;
			}

			// A valid lineage with no time left, for example after time passed while it was saved,
			// is expired without waiting.
			if ( min_seconds_remaining > 0.0 )
			{
				yield return TimeHelper.get_yield( min_seconds_remaining );
			}

			expire_profit_boost( lineage_expiring );
		}

		// On exit the daily reset is checked and the handle is cleared, so the next activation
		// starts a fresh coroutine.
		check_daily_reset();
		s_coroutine_boost_expiration = null;
	}

	private static void on_main_unpause_listener()
	{
		// After a pause the timers are re-armed from Main.CurrentTime. The coroutine rescans
		// boosts, and one of the two bonus timers is chosen depending on whether a bonus is on
		// offer.
		start_coroutine( boost_expiration_coroutine(), ref s_coroutine_boost_expiration );

		if ( ProfitBoostBonus == null )
		{
			wait_to_call( on_wait_to_select_bonus, ref s_wait_to_select_bonus, ( float )SecondsUntilBonusAvailable, false );
		}
		else
		{
			wait_to_call( on_wait_to_expire_bonus, ref s_wait_to_expire_bonus, ( float )SecondsRemainingBonus, false );
		}
	}

	private static void on_incentivized_reward_granted_listener( ref RewardInfo info )
	{
		// Only a positive reward granted while no bonus is on offer has an effect. It calls
		// expire_bonus, which moves TimeBonusAvailable to 3 to 6 days from now.
		if ( ProfitBoostBonus != null || info.m_reward_amount <= 0 )
		{
			return;
		}

		expire_bonus();
	}

	private static void on_product_currency_premium_purchased_listener( ProductCurrencyPremium product, ValidationBehavior source )
	{
		// A premium purchase while no bonus is on offer likewise moves the next bonus window to 3
		// to 6 days from now.
		if ( ProfitBoostBonus == null )
		{
			expire_bonus();
		}
	}
}

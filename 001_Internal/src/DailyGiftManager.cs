/*
 * Decides whether the daily gift can be claimed and which reward it gives, on a seven-day cycle
 * driven by Statistics.NumRewardCratesDailyGift. The day and tier come from that count, and
 * get_gift asks RewardManager for a reward with a chain of fallbacks. update_reward_data moves the
 * next availability to Main.Midnight and raises the collected event; it does not change the crate
 * count.
 */
using System;
using System.Linq;
using UnityEngine;

public static class DailyGiftManager
{
  public const int NUM_DAYS = 7;
  private const string SAVE_KEY_TIME_AVAILABLE = "DailyGiftManager::TimeAvailable";
  private const int MIN_SESSION = 2147483647;

  public static event Action< RewardCurrency > on_daily_gift_collected_event;

  /// <summary>
  /// All four conditions must hold, including SecondsRemaining strictly below 0 and clock drift
  /// under 86400 seconds, which is one day.
  /// </summary>
  public static bool IsAvailable
  {
    get
    {
      return Main.Session >= MIN_SESSION
          && AnimalManager.NumAnimals > 0
          && SecondsRemaining < 0
          && Main.SecondsOutOfSync < 60 * 60 * 24;
    }
  }

  public static int CurrentDay
  {
    get
    {
      return get_day( Statistics.NumRewardCratesDailyGift );
    }
  }

  public static TierType CurrentTierType
  {
    get
    {
      return get_tier_type( Statistics.NumRewardCratesDailyGift );
    }
  }

  public static double SecondsRemaining
  {
    get
    {
      // For a flagged time cheater, the earlier of Main.CurrentTimeDevice and Main.CurrentTime is
      // used and the result is clamped at 0, so IsAvailable, which needs a negative value, stays
      // false.
      return Main.IsTimeCheater ? Math.Max( 0, TimeAvailable - Math.Min( Main.CurrentTimeDevice, Main.CurrentTime ) ) : TimeAvailable - Main.CurrentTime;
    }
  }

  public static double TimeAvailable
  {
    get
    {
      return SaveSystem.get_double( SAVE_KEY_TIME_AVAILABLE, 0 );
    }
    private set
    {
      SaveSystem.set_double( SAVE_KEY_TIME_AVAILABLE, value );
    }
  }

  public static RewardBase get_reward()
  {
    if ( !IsAvailable )
    {
      return null;
    }
    RewardBase reward_base = get_gift();
    if ( reward_base == null )
    {
      return null;
    }
    return reward_base.build( RewardSource.DailyGift, true );
  }

  /// <summary>
  /// Wraps the count into the range 0 to 6; for example, 9 gifts collected gives day 2.
  /// </summary>
  public static int get_day( int num_gifts_collected )
  {
    int num_days = NUM_DAYS;
    return num_gifts_collected % num_days;
  }

  /// <summary>
  /// Uses the seven-day table: days 0 to 3 are Bronze, 4 and 5 are Silver, and 6 is Gold.
  /// </summary>
  public static TierType get_tier_type( int num_gifts_collected )
  {
    int day = get_day( num_gifts_collected );
    return get_gift_tier_7_days( day );
  }

  public static void update_reward_data( RewardCurrency reward )
  {
    TimeAvailable = Main.Midnight;
    if ( on_daily_gift_collected_event != null )
    {
      on_daily_gift_collected_event( reward );
    }
  }

  /// <summary>
  /// Three-day table; any index other than 0, 1 or 2 gives Invalid.
  /// </summary>
  private static TierType get_gift_tier_3_days( int day )
  {
    switch ( day )
    {
    case 0:
      return TierType.Bronze;
    case 1:
      return TierType.Silver;
    case 2:
      return TierType.Gold;
    }
    return TierType.Invalid;
  }

  /// <summary>
  /// Five-day table; any index outside 0 to 4 gives Invalid.
  /// </summary>
  private static TierType get_gift_tier_5_days( int day )
  {
    switch ( day )
    {
    case 0:
      return TierType.Bronze;
    case 1:
      return TierType.Bronze;
    case 2:
      return TierType.Silver;
    case 3:
      return TierType.Silver;
    case 4:
      return TierType.Gold;
    }
    return TierType.Invalid;
  }

  private static TierType get_gift_tier_7_days( int day )
  {
    switch ( day )
    {
    case 0:
      return TierType.Bronze;
    case 1:
      return TierType.Bronze;
    case 2:
      return TierType.Bronze;
    case 3:
      return TierType.Bronze;
    case 4:
      return TierType.Silver;
    case 5:
      return TierType.Silver;
    case 6:
      return TierType.Gold;
    }
    return TierType.Invalid;
  }

  /// <summary>
  /// Tries, in order: the preset currency for this crate count at the current tier, that currency
  /// with no tier, any reward at the current tier, then any Bronze reward. Once the count runs past
  /// PRESET_REWARDS, only the last two steps apply.
  /// </summary>
  private static RewardBase get_gift()
  {
    RewardBase reward_base    = null;
    TierType   current_tier   = CurrentTierType;
    if ( RewardManager.PRESET_REWARDS.is_index_valid( Statistics.NumRewardCratesDailyGift ) )
    {
      CurrencyType currency_type = RewardManager.PRESET_REWARDS[ Statistics.NumRewardCratesDailyGift ];
      reward_base     = RewardManager.get_reward( current_tier, currency_type, RewardSource.DailyGift );
      if ( reward_base == null )
      {
        reward_base     = RewardManager.get_reward( currency_type, RewardSource.DailyGift );
      }
    }
    if ( reward_base == null )
    {
      reward_base = RewardManager.get_reward( current_tier, RewardSource.DailyGift );
    }
    if ( reward_base == null && current_tier != TierType.Bronze )
    {
      reward_base = RewardManager.get_reward( TierType.Bronze, RewardSource.DailyGift );
    }
    return reward_base;
  }
}

/*
 * Keeps the live balance of each currency in a static map keyed by CurrencyType and sends every
 * add, remove, query and patch through it. setup must run first to fill the map, attach listeners
 * and start two coroutines. Premium currency is one pool spread over the types in
 * EnumList.CURRENCY_TYPE_PREMIUM: queries add those types together, and removal drains them in
 * list order. A removal needs a permitted source and, for non-soft currencies, must pass
 * is_amount_valid, which checks the balance against acquired-minus-spent statistics and may lower
 * it. One coroutine watches premium for sudden rises and sets a persistent cheater flag, and the
 * other resets daily amounts at midnight; each premium change is also logged to a bounded history.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class CurrencyManager : ManagerSingleton<CurrencyManager>
{
  /// <summary>
  /// A single premium rise of at least this size, either in one change event or within one polling
  /// interval, sets the cheater flag.
  /// </summary>
  private const double CURRENCY_PREMIUM_THRESHOLD = 29962.353;
  /// <summary>
  /// Upper cap applied to every CurrencyDelta amount, just below double.MaxValue.
  /// </summary>
  public const double MAX_VALUE = 1e+308;
  /// <summary>
  /// Size of the premium history array; once the last slot is in use, older lines are shifted out.
  /// </summary>
  private const int    NUM_CURRENCY_PREMIUM_HISTORY = 100;

  /// <summary>
  /// The placeholders are the amount, the source name and the resulting balance. Only the earned
  /// form adds a plus sign of its own.
  /// </summary>
  private const string CURRENCY_PREMIUM_TEMPLATE_EARNED = "+{0} from {1} [{2}]";
  private const string CURRENCY_PREMIUM_TEMPLATE_SPENT  = "{0} on {1} [{2}]";
  private const string SAVE_KEY_CURRENCY_PREMIUM_HISTORY = "CurrencyManager::PremiumHistory";
  private const string SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER = "CurrencyManager::IsPremiumCheater";
  private const string SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET = "CurrencyManager::TimeDailyCurrencyReset";

  [SerializeField]
  private Currency[]                                            m_currency                 = null;
  /// <summary>
  /// Filled by setup from the serialized m_currency array on Data. is_valid only tests membership
  /// here, and indexing with a type that is missing throws.
  /// </summary>
  private static Dictionary<CurrencyType, Currency>             s_currency                 = new Dictionary<CurrencyType, Currency>( default( EnumEqualityComparer< CurrencyType > ) );
  private static Coroutine                                      s_coroutine_poll           = null;
  private static Coroutine                                      s_coroutine_reset_daily_currency = null;
  private static string[]                                       s_currency_premium_history = null;
  private static int                                            s_currency_premium_history_index = 0;

  /// <summary>
  /// Kept in the save system, so once set it lasts across sessions; nothing in this class clears
  /// it.
  /// </summary>
  public static bool   IsCurrencyPremiumCheater
  {
    get
    {
      return SaveSystem.get_bool( SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER, false );
    }
    private set
    {
      SaveSystem.set_bool( SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER, value );
    }
  }

  /// <summary>
  /// Save-system time of the next daily reset. It reads 0 until first set, which
  /// reset_daily_currency_coroutine treats as older than the install time.
  /// </summary>
  public static double  TimeDailyCurrencyReset
  {
    get
    {
      return SaveSystem.get_double( SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET, 0 );
    }
    private set
    {
      SaveSystem.set_double( SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET, value );
    }
  }

  /// <summary>
  /// Raised by patch_amount with the type, the new amount and the signed change from the old
  /// amount.
  /// </summary>
  public static event Action< CurrencyType, double, double > on_currency_patch_event = null;

  public static void setup()
  {
    // Listeners are attached before any currency is set up, so premium change events raised during
    // setup are already logged.
    add_listeners();

    Currency[] currencies = Data.m_currency;

    for ( int i = 0; i < currencies.Length; ++i )
    {
      Currency currency = currencies[ i ];
      s_currency[ currency.CurrencyType ] = currency;
    }
    // A second pass is used so the map holds every currency before any Currency.setup runs.
    for ( int i = 0; i < currencies.Length; ++i )
    {
      Currency currency = Data.m_currency[ i ];
      currency.setup();

      // Profit multipliers are raised to at least 1 by calling Currency.patch_amount directly.
      // That call cannot raise on_currency_patch_event, since a C# event can only be invoked from
      // its own class.
      if ( currency.CurrencyType.is_profit_multiplier()
        && currency.Amount < 1 )
      {
        currency.patch_amount( 1 );
      }
    }

    load_currency_premium_history();

    start_coroutine( poll_coroutine(), ref s_coroutine_poll );
    start_coroutine( reset_daily_currency_coroutine(), ref s_coroutine_reset_daily_currency );
  }

  /// <summary>
  /// Adds the deltas one at a time in order. Null or invalid entries are skipped, and a null list
  /// does nothing.
  /// </summary>
  public static void add_amount( List< CurrencyDelta > list )
  {
    if ( list == null )
    {
      return;
    }
    for ( int i = 0; i < list.Count; ++i )
    {
      add_amount( list[ i ] );
    }
  }

  public static void add_amount( CurrencyDelta currency_delta )
  {
    if ( currency_delta == null )
    {
      return;
    }
    // Invalid deltas, including those with zero or negative amounts, are dropped without notice.
    if ( !currency_delta.IsValid )
    {
      return;
    }
    add_amount( currency_delta.CurrencyType, currency_delta.Amount, currency_delta.CurrencySource );
  }

  /// <summary>
  /// Only positive additions get through. Lowering a balance goes through remove_amount, with its
  /// source and consistency checks.
  /// </summary>
  public static void add_amount( CurrencyType currency_type, double delta, CurrencySource source )
  {
    if ( delta == 0 )
    {
      return;
    }
    if ( !is_valid( currency_type ) )
    {
      return;
    }
    if ( delta < 0 )
    {
      return;
    }
    // Festival currency is accepted only for the type FestivalManager reports as active; other
    // festival currencies are ignored.
    if ( currency_type.is_currency_festival() && currency_type != FestivalManager.ActiveCurrencyType )
    {
      return;
    }
    // A profit multiplier sitting at its floor of 1 has that 1 taken off the delta, so the first
    // addition replaces the floor instead of adding to it. At 1, adding 3 gives delta 2 and a
    // total of 3; at 2, adding 3 gives 5.
    if ( currency_type.is_profit_multiplier() )
    {
      delta -= get_amount( currency_type ) == 1d ? 1d : 0d;
    }
    s_currency[ currency_type ].change_amount( delta, source );
  }

  /// <summary>
  /// For any premium type this returns the pooled total of all premium types, not that type's own
  /// balance.
  /// </summary>
  public static double get_amount( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    if ( currency_type.is_currency_premium() )
    {
      return get_amount_currency_premium();
    }
    Currency currency = s_currency[ currency_type ];
    return currency.Amount;
  }

  public static double get_amount_currency_premium( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    if ( !currency_type.is_currency_premium() )
    {
      return 0;
    }
    Currency currency = s_currency[ currency_type ];
    return currency.Amount;
  }

  public static double get_amount_daily_lucky_event( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    return s_currency[ currency_type ].AmountDailyLuckyEvent;
  }

  /// <summary>
  /// Returns the stored amount without premium pooling, so each premium type reports its own
  /// balance.
  /// </summary>
  public static double get_amount_for_metrics( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    Currency currency = s_currency[ currency_type ];
    return currency.Amount;
  }

  public static double get_amount_max( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    return s_currency[ currency_type ].AmountMax;
  }

  public static double get_amount_start( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    return s_currency[ currency_type ].AmountStart;
  }

  /// <summary>
  /// Saves the history, then returns the live array itself; slots after the last entry are null.
  /// </summary>
  public static string[] get_currency_premium_history()
  {
    save_currency_premium_history();
    return s_currency_premium_history;
  }

  public static double get_limit_daily_lucky_event( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return 0;
    }
    return s_currency[ currency_type ].LimitDailyLuckyEvent;
  }

  /// <summary>
  /// A premium delta is checked against the whole premium pool; other types use the per-type check,
  /// which may first correct the balance.
  /// </summary>
  public static bool has_amount( CurrencyDelta delta )
  {
    if ( delta == null )
    {
      return false;
    }
    if ( !delta.IsValid )
    {
      return false;
    }
    if ( delta.IsCurrencyPremium )
    {
      return has_amount_currency_premium( delta );
    }
    return has_amount( delta.CurrencyType, delta.Amount );
  }

  public static bool has_amount( CurrencyType currency_type, double amount )
  {
    if ( !is_valid( currency_type ) )
    {
      return false;
    }
    if ( currency_type.is_currency_premium() )
    {
      return has_amount_currency_premium( amount );
    }
    // is_amount_valid runs first and can patch the balance and return false, so this query can
    // change non-soft balances.
    return is_amount_valid( currency_type ) && s_currency[ currency_type ].has_amount( amount );
  }

  public static bool is_amount_maxed( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return false;
    }
    bool maxed = s_currency[ currency_type ].IsMaxed;
    return maxed;
  }

  /// <summary>
  /// True if any registered currency of any type reports IsMaxed.
  /// </summary>
  public static bool is_any_amount_maxed()
  {
    foreach ( KeyValuePair< CurrencyType, Currency > kvp in s_currency )
    {
      if ( kvp.Value.IsMaxed )
      {
        return true;
      }
    }
    return false;
  }

  public static bool is_at_daily_limit_lucky_event( CurrencyType currency_type )
  {
    if ( !is_valid( currency_type ) )
    {
      return false;
    }
    return s_currency[ currency_type ].HasReachedDailyLimitLuckyEvent;
  }

  public static bool is_valid( CurrencyType currency_type )
  {
    if ( s_currency.ContainsKey( currency_type ) )
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Clears only the daily-reset handle, so the unpause listener can start that coroutine again.
  /// </summary>
  public override void on_stop_all_coroutines()
  {
    base.on_stop_all_coroutines();

    s_coroutine_reset_daily_currency = null;
  }

  /// <summary>
  /// The delta is taken before patching, so patching 50 to 80 reports amount 80 and delta 30. There
  /// are no source checks and no statistics updates here.
  /// </summary>
  public static void patch_amount( CurrencyType currency_type, double amount )
  {
    if ( !is_valid( currency_type ) )
    {
      return;
    }
    Currency currency = s_currency[ currency_type ];
    double   delta    = amount - currency.Amount;
    currency.patch_amount( amount );

    if ( on_currency_patch_event != null )
    {
      on_currency_patch_event( currency_type, amount, delta );
    }
  }

  public static bool remove_amount( CurrencyDelta delta )
  {
    if ( delta == null )
    {
      return false;
    }
    if ( !delta.IsValid )
    {
      return false;
    }
    if ( delta.IsCurrencyPremium )
    {
      // don't allow it here; force the user to remove the right amount if we remove things in pieces
      return false;
    }
    return remove_amount( delta.CurrencyType, delta.Amount, delta.CurrencySource );
  }

  /// <summary>
  /// Premium types are refused. A zero balance also returns false, because remove_amount rejects
  /// zero.
  /// </summary>
  public static bool remove_all( CurrencyType currency_type, CurrencySource source )
  {
    if ( !is_valid( currency_type ) )
    {
      return false;
    }
    if ( currency_type.is_currency_premium() )
    {
      return false;
    }
    double amount = s_currency[ currency_type ].Amount;
    return remove_amount( currency_type, amount, source );
  }

  /// <summary>
  /// Removes an amount equal to the CurrencyType.Premium balance alone, drawn from the premium
  /// types in list order, and returns the per-type deltas taken.
  /// </summary>
  public static List< CurrencyDelta > remove_all_currency_premium( CurrencySource source )
  {
    return remove_amount_currency_premium( s_currency[ CurrencyType.Premium ].Amount, source );
  }

  /// <summary>
  /// Returns true only when the whole amount was taken; if the balance is short, nothing changes
  /// and it returns false.
  /// </summary>
  public static bool remove_amount( CurrencyType currency_type, double amount, CurrencySource source )
  {
    if ( amount == 0 )
    {
      return false;
    }
    if ( amount < 0 )
    {
      return false;
    }
    // Only purchase, debug, unit-test, the VIP-time/VIP source pair, a festival clearing its own
    // currency, and the fortune wheel's and profit boost's own prices may remove currency.
    if ( !is_valid_for_removal( currency_type, source ) )
    {
      return false;
    }
    if ( currency_type.is_currency_premium() )
    {
      return false;
    }
    if ( !is_valid( currency_type ) )
    {
      return false;
    }
    // The consistency check can lower the balance and fail here, which blocks the removal even
    // when the earlier balance would have covered it.
    if ( !is_amount_valid( currency_type ) )
    {
      return false;
    }
    Currency currency = s_currency[ currency_type ];
    if ( currency.has_amount( amount ) )
    {
      currency.change_amount( -amount, source );
      return true;
    }
    return false;
  }

  public static List< CurrencyDelta > remove_amount_currency_premium( CurrencyDelta delta )
  {
    if ( delta == null )
    {
      return null;
    }
    if ( !delta.IsCurrencyPremium )
    {
      return null;
    }
    return remove_amount_currency_premium( delta.Amount, delta.CurrencySource );
  }

  /// <summary>
  /// A request above the pooled total returns null and removes nothing. Otherwise each premium type
  /// in list order gives up min(remaining, balance): with balances 30 and 50, removing 60 takes 30
  /// and then 30. A type with a zero balance still adds a zero entry while some amount remains.
  /// </summary>
  public static List< CurrencyDelta > remove_amount_currency_premium( double amount, CurrencySource source )
  {
    if ( amount == 0 )
    {
      return null;
    }
    if ( amount < 0 )
    {
      return null;
    }
    if ( amount > get_amount_currency_premium() )
    {
      return null;
    }
    List< CurrencyDelta > list = new List< CurrencyDelta >( 4 );

    for ( int i = 0; i < EnumList.CURRENCY_TYPE_PREMIUM.Length && amount > 0; ++i )
    {
      CurrencyType currency_type = EnumList.CURRENCY_TYPE_PREMIUM[ i ];

      Currency currency = s_currency[ currency_type ];
      if ( !is_valid_for_removal( currency_type, source ) )
      {
        return null;
      }
      double currency_amount = Math.Min( amount, currency.Amount );
      currency.change_amount( -currency_amount, source );
      amount -= currency_amount;
      list.Add( new CurrencyDelta( currency_type, currency_amount, source ) );
    }
    return list;
  }

  /// <summary>
  /// The add runs whether or not the removal worked, and add_amount ignores zero, so setting 0 only
  /// empties the balance when removal is allowed.
  /// </summary>
  public static void set_amount( CurrencyType currency_type, double amount, CurrencySource source )
  {
    remove_all( currency_type, source );
    add_amount( currency_type, amount, source );
  }

  /// <summary>
  /// Unsubscribes first so repeated setup calls never attach a listener twice; removing a handler
  /// that isn't attached does nothing.
  /// </summary>
  private static void add_listeners()
  {
    remove_listeners();
    Main.on_main_pause_event                += on_main_pause_listener;
    Main.on_main_unpause_event              += on_main_unpause_listener;
    Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
  }

  private static void remove_listeners()
  {
    Main    .on_main_pause_event                -= on_main_pause_listener;
    Main    .on_main_unpause_event              -= on_main_unpause_listener;
    Currency.on_currency_premium_changed_event  -= on_currency_premium_changed_listener;
  }

  /// <summary>
  /// Every premium type must be in the map, because the dictionary indexer throws for a missing
  /// key.
  /// </summary>
  private static double get_amount_currency_premium()
  {
    double currency_amount = 0;
    for ( int i = 0; i < EnumList.CURRENCY_TYPE_PREMIUM.Length; ++i )
    {
      CurrencyType currency_type = EnumList.CURRENCY_TYPE_PREMIUM[ i ];
      currency_amount += s_currency[ currency_type ].Amount;
    }
    return currency_amount;
  }

  private static bool has_amount_currency_premium( CurrencyDelta delta )
  {
    if ( delta == null )
    {
      return false;
    }
    if ( !delta.IsValid )
    {
      return false;
    }
    if ( !delta.IsCurrencyPremium )
    {
      return false;
    }
    return has_amount_currency_premium( delta.Amount );
  }

  /// <summary>
  /// Subtracts each premium balance from the request and reports success when the remainder is 0 or
  /// less: 60 against 30 and 50 leaves -20, which is true. If any premium type fails
  /// is_amount_valid, the whole check fails.
  /// </summary>
  private static bool has_amount_currency_premium( double amount )
  {
    for ( int i = 0; i < EnumList.CURRENCY_TYPE_PREMIUM.Length; ++i )
    {
      CurrencyType currency_type = EnumList.CURRENCY_TYPE_PREMIUM[ i ];
      if ( !is_amount_valid( currency_type ) )
      {
        return false;
      }
      amount -= s_currency[ currency_type ].Amount;
    }
    return amount <= 0;
  }

  /// <summary>
  /// Checks a balance against statistics. Soft currency, balances above 1e+13, and balances of 0 or
  /// at most max(10, AmountStart) pass without a check. Otherwise the floored acquired-plus-start
  /// minus spent is compared with the balance by MathHelperZoo.approximately, with minimum_currency
  /// as its third argument. On a mismatch the balance is lowered, never raised, the statistics are
  /// patched and false is returned.
  /// </summary>
  private static bool is_amount_valid( CurrencyType currency_type )
  {
    if ( currency_type.is_currency_soft() )
    {
      return true;
    }
    Currency currency = s_currency[ currency_type ];
    if ( currency.Amount > 1e+13 )
    {
      return true;
    }
    double minimum_currency = Math.Max( 10d, currency.AmountStart );
    if ( currency.Amount == 0 || currency.Amount <= minimum_currency )
    {
      return true;
    }
    double num_acquired = Math.Floor( Statistics.get_num_acquired( currency_type ) + currency.AmountStart );
    double num_spent    = Math.Floor( Statistics.get_num_spent   ( currency_type ) );
    double actual_amt   = Math.Floor( num_acquired - num_spent );
    if ( !MathHelperZoo.approximately( actual_amt, currency.Amount, minimum_currency ) )
    {
      // With start 10, acquired 200, spent 50 and a balance of 500, the computed figure is 160.
      // The balance becomes min(max(0, 160), 500) = 160 through the event-raising patch_amount,
      // and Statistics.patch_currency receives 50 + 160 = 210.
      patch_amount( currency_type, Math.Min( Math.Max(0, actual_amt ), currency.Amount ) );
      Statistics.patch_currency( currency_type, num_spent + currency.Amount );
      return false;
    }
    return true;
  }

  /// <summary>
  /// The festival currency's offset from FestivalChristmas is cast to FestivalType, so both enums
  /// must list festivals in the same order with the same spacing.
  /// </summary>
  private static bool is_valid_for_removal( CurrencyType currency_type, CurrencySource source )
  {
    // A festival clears its own currency as the next one begins (FestivalManager.clear_data).
    if ( currency_type.is_currency_festival() && source == EnumHelper.get_currency_source( (FestivalType)( currency_type - CurrencyType.FestivalChristmas ) ) )
    {
      return true;
    }
    if ( source.is_product() )
    {
      return true;
    }
    if ( source == CurrencySource.Debug || source == CurrencySource.UnitTest )
    {
      return true;
    }
    if ( currency_type == CurrencyType.VIPTime && source == CurrencySource.VIP )
    {
      return true;
    }
    switch ( source )
    {
      case CurrencySource.FortuneWheel:
      case CurrencySource.ProfitBoost:
      case CurrencySource.ProfitBoostUpgradeDuration:
      case CurrencySource.ProfitBoostUpgradeMultiplier:
        return true;
    }
    return false;
  }

  /// <summary>
  /// Rebuilds the history from one saved string split on '|', dropping empty pieces, and leaves the
  /// index at the number of lines read. A logged line that contains '|' would come back as two
  /// entries.
  /// </summary>
  private static void load_currency_premium_history()
  {
    s_currency_premium_history_index = 0;

    s_currency_premium_history = new string[ NUM_CURRENCY_PREMIUM_HISTORY ];

    string value = SaveSystem.get_string( SAVE_KEY_CURRENCY_PREMIUM_HISTORY, string.Empty );
    string[] lines = value.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
    for ( int i = 0; i < lines.Length; ++i )
    {
      string line = lines[ i ];
      if ( !string.IsNullOrEmpty( line ) )
      {
        s_currency_premium_history[ s_currency_premium_history_index++ ] = line;
      }
    }
  }

  /// <summary>
  /// Null slots join as empty text, which load's RemoveEmptyEntries then drops.
  /// </summary>
  private static void save_currency_premium_history()
  {
    SaveSystem.set_string( SAVE_KEY_CURRENCY_PREMIUM_HISTORY, string.Join( "|", s_currency_premium_history ) );
  }

  /// <summary>
  /// Takes the premium pool, waits TimeHelper.WAIT_FOR_SECOND and compares again. If the pool rose
  /// by at least the threshold, set_amount is called with the Patch source and the earlier value,
  /// and the cheater flag is set.
  /// </summary>
  private static IEnumerator poll_coroutine()
  {
    while ( true )
    {
      double currency_premium = get_amount( CurrencyType.Premium );
      yield return TimeHelper.WAIT_FOR_SECOND;
      if ( ( get_amount( CurrencyType.Premium ) - currency_premium ) >= CURRENCY_PREMIUM_THRESHOLD )
      {
        set_amount( CurrencyType.Premium, currency_premium, CurrencySource.Patch );
        IsCurrencyPremiumCheater = true;
      }
    }
  }

  /// <summary>
  /// After a short first wait, a reset time older than the install, including the default 0, is
  /// moved to Main.Midnight. Each loop waits only while that time is still ahead, so a midnight
  /// that passed while the app was closed resets at once. The loop then stores Main.Midnight again,
  /// resets each currency's daily amounts and yields one frame.
  /// </summary>
  private static IEnumerator reset_daily_currency_coroutine()
  {
    yield return TimeHelper.WAIT_FOR_SECONDS_05;

    if ( TimeDailyCurrencyReset < Main.InstallTime )
    {
      TimeDailyCurrencyReset = Main.Midnight;
    }

    while ( true )
    {
      if ( TimeDailyCurrencyReset > Main.CurrentTime )
      {
        yield return TimeHelper.get_yield( Main.SecondsUntilMidnight );
      }

      TimeDailyCurrencyReset = Main.Midnight;

      foreach ( KeyValuePair< CurrencyType, Currency > kvp in s_currency )
      {
        kvp.Value.reset_amount_daily();
      }

      yield return null;
    }

  }

  /// <summary>
  /// Sets the cheater flag when one change adds at least the threshold. While the clamped index is
  /// below the last slot, lines fill slots in order. Once it reaches the last slot, each new line
  /// shifts the array down by one, drops slot 0 and is written into the last slot.
  /// </summary>
  private static void on_currency_premium_changed_listener( Currency currency, double delta, CurrencySource source )
  {
    if ( delta >= CURRENCY_PREMIUM_THRESHOLD )
    {
      IsCurrencyPremiumCheater = true;
    }

    s_currency_premium_history_index = UnityEngine.Mathf.Clamp( s_currency_premium_history_index, 0, NUM_CURRENCY_PREMIUM_HISTORY-1 );
    // A delta of 0 or less picks the spent template; the last argument is the balance after the
    // change.
    string line = string.Format( delta > 0 ? CURRENCY_PREMIUM_TEMPLATE_EARNED : CURRENCY_PREMIUM_TEMPLATE_SPENT, delta.to_string( 2, true ), EnumCache.CURRENCY_SOURCE[ source ], currency.Amount );

    if ( s_currency_premium_history_index == NUM_CURRENCY_PREMIUM_HISTORY-1 )
    {
      string[] to = new string[ NUM_CURRENCY_PREMIUM_HISTORY ];
      System.Array.Copy( s_currency_premium_history, 1, to, 0, NUM_CURRENCY_PREMIUM_HISTORY-1 );
      s_currency_premium_history = to;
      s_currency_premium_history[ s_currency_premium_history_index ] = line;
    }
    else
    {
      s_currency_premium_history[ s_currency_premium_history_index++ ] = line;
    }
  }

  private static void on_main_pause_listener()
  {
    save_currency_premium_history();
  }

  /// <summary>
  /// Restarts the daily-reset coroutine so its wait is measured again from the time after the
  /// pause.
  /// </summary>
  private static void on_main_unpause_listener()
  {
    start_coroutine( reset_daily_currency_coroutine(), ref s_coroutine_reset_daily_currency );
  }
}

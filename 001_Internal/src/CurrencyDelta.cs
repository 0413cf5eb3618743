/*
 * Represents one currency change as an amount tagged with a currency type and a source, with
 * arithmetic operators that build new deltas and methods to save and load itself through the save
 * system. Every write to the amount goes through the private Amount setter, which caps it at
 * CurrencyManager.MAX_VALUE. The type-flag properties pass straight to extension methods on
 * CurrencyType. Operators that combine two deltas need the same type and source, and otherwise
 * return the shared INVALID instance. Save keys are built once from the first non-empty base key
 * given to load or save, and later calls that pass no key reuse them.
 */
using System;
using UnityEngine;

[Serializable]
public class CurrencyDelta
{
  public static readonly CurrencyDelta[] EMPTY_ARRAY     = new CurrencyDelta[0];
  private const          string          SAVE_KEY_AMOUNT = "Amount";

  /// <summary>
  /// Returned by the two-delta operators when the operands don't match; its zero amount and Invalid
  /// type and source make IsValid false.
  /// </summary>
  public static readonly CurrencyDelta INVALID = new CurrencyDelta(CurrencyType.Invalid, 0d, CurrencySource.Invalid);

  [SerializeField] private double         m_amount                = 0d;
  /// <summary>
  /// The per-field keys are the base key with a fixed suffix added, filled in by cache_save_keys;
  /// they stay null until a non-empty base is given.
  /// </summary>
  private                  string         m_save_key_amount       = null;
  private                  string         m_save_key_base         = null;
  private const            string         SAVE_KEY_CURRENCY_SOURCE = "CurrencySource";
  [SerializeField] private CurrencySource m_currency_source       = CurrencySource.Invalid;
  private                  string         m_save_key_currency_source = null;
  private const            string         SAVE_KEY_CURRENCY_TYPE  = "CurrencyType";
  [SerializeField] private CurrencyType   m_currency_type         = CurrencyType.Invalid;
  private                  string         m_save_key_currency_type = null;
  public double Amount
  {
    get
    {
      return m_amount;
    }
    private set
    {
      // Only the upper end is capped, so 2e308 is stored as 1e308 while -5 stays -5, and NaN
      // passes through because Math.Min returns NaN.
      m_amount = Math.Min( value, CurrencyManager.MAX_VALUE );
    }
  }

  public CurrencySource CurrencySource
  {
    get
    {
      return m_currency_source;
    }
    private set
    {
      m_currency_source = value;
    }
  }

  public CurrencyType CurrencyType
  {
    get
    {
      return m_currency_type;
    }
    private set
    {
      m_currency_type = value;
    }
  }

  public bool IsCurrencyFestival
  {
    get
    {
      return m_currency_type.is_currency_festival();
    }
  }

  public bool IsCurrencyPremium
  {
    get
    {
      return m_currency_type.is_currency_premium();
    }
  }

  public bool IsCurrencySoft
  {
    get
    {
      return m_currency_type.is_currency_soft();
    }
  }

  public bool IsProfitMultiplier
  {
    get
    {
      return m_currency_type.is_profit_multiplier();
    }
  }

  public bool IsQuest
  {
    get
    {
      return m_currency_type.is_quest();
    }
  }

  public bool IsToken
  {
    get
    {
      return m_currency_type.is_token();
    }
  }

  public bool IsTokenGacha
  {
    get
    {
      return m_currency_type.is_token_gacha();
    }
  }

  public bool IsValid
  {
    get
    {
      // All three must hold. A zero or negative amount fails, such as 4 minus 10, and so does an
      // Invalid type or source; NaN also fails because NaN > 0 is false.
      return m_amount > 0
          && m_currency_source != CurrencySource.Invalid
          && m_currency_type   != CurrencyType  .Invalid;
    }
  }

  /// <summary>
  /// Reads the amount, source and type under this base key; with a null or empty key nothing is
  /// loaded, and the field defaults of 0 and Invalid remain.
  /// </summary>
  public CurrencyDelta( string save_key_base )
  {
    load( save_key_base );
  }

  /// <summary>
  /// Copies the values but not the save keys, so the copy saves nowhere until it is given a base
  /// key.
  /// </summary>
  public CurrencyDelta( CurrencyDelta other )
  {
    Amount         = Math.Min( other.Amount, CurrencyManager.MAX_VALUE );
    CurrencySource = other.CurrencySource;
    CurrencyType   = other.CurrencyType;
  }

  public CurrencyDelta( CurrencyType currency_type, double change_amount, CurrencySource source )
  {
    Amount         = Math.Min( change_amount, CurrencyManager.MAX_VALUE );
    CurrencySource = source;
    CurrencyType   = currency_type;
  }

  /// <summary>
  /// Only type and source are compared, never amounts; with a null argument the property access
  /// throws.
  /// </summary>
  public static bool is_compatable( CurrencyDelta left_side, CurrencyDelta right_side )
  {
    if ( left_side.CurrencySource != right_side.CurrencySource )
    {
      return false;
    }
    if ( left_side.CurrencyType != right_side.CurrencyType )
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Each scalar operator keeps the left side's type and source and returns a new delta, leaving
  /// both operands unchanged; the result still passes the MAX_VALUE cap.
  /// </summary>
  public static CurrencyDelta operator +( CurrencyDelta left_side, double right_side )
  {
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount + right_side, left_side.CurrencySource );
  }

  /// <summary>
  /// Mismatched operands give INVALID instead of mixing currencies: 5 Premium from one source plus
  /// 5 Premium from another source is INVALID.
  /// </summary>
  public static CurrencyDelta operator +( CurrencyDelta left_side, CurrencyDelta right_side )
  {
    if ( !is_compatable( left_side, right_side ) )
    {
      return INVALID;
    }
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount + right_side.Amount, left_side.CurrencySource );
  }

  public static CurrencyDelta operator -( CurrencyDelta left_side, double right_side )
  {
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount - right_side, left_side.CurrencySource );
  }

  public static CurrencyDelta operator -( CurrencyDelta left_side, CurrencyDelta right_side )
  {
    if ( !is_compatable( left_side, right_side ) )
    {
      return INVALID;
    }
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount - right_side.Amount, left_side.CurrencySource );
  }

  public static CurrencyDelta operator *( CurrencyDelta left_side, double right_side )
  {
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount * right_side, left_side.CurrencySource );
  }

  public static CurrencyDelta operator *( CurrencyDelta left_side, CurrencyDelta right_side )
  {
    if ( !is_compatable( left_side, right_side ) )
    {
      return INVALID;
    }
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount * right_side.Amount, left_side.CurrencySource );
  }

  /// <summary>
  /// Dividing a positive amount by zero gives infinity, which the setter caps to MAX_VALUE; 0
  /// divided by 0 gives NaN, so the result is not valid.
  /// </summary>
  public static CurrencyDelta operator /( CurrencyDelta left_side, double right_side )
  {
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount / right_side, left_side.CurrencySource );
  }

  public static CurrencyDelta operator /( CurrencyDelta left_side, CurrencyDelta right_side )
  {
    if ( !is_compatable( left_side, right_side ) )
    {
      return INVALID;
    }
    return new CurrencyDelta( left_side.CurrencyType, left_side.Amount / right_side.Amount, left_side.CurrencySource );
  }

  /// <summary>
  /// Overwrites this instance in place but keeps its own cached save keys, so a later save with no
  /// argument writes the copied values under this instance's keys.
  /// </summary>
  public void copy( CurrencyDelta other )
  {
    Amount         = Math.Min( other.Amount, CurrencyManager.MAX_VALUE );
    CurrencySource = other.CurrencySource;
    CurrencyType   = other.CurrencyType;
  }

  /// <summary>
  /// If no amount is saved, the current Amount is kept. If no source or type is saved, each falls
  /// back to Invalid.
  /// </summary>
  public void load( string save_key_base = null )
  {
    cache_save_keys( save_key_base );

    if ( string.IsNullOrEmpty( m_save_key_base ) )
    {
      return;
    }
    Amount         = SaveSystem.get_double( m_save_key_amount        , Amount         );
    CurrencySource = SaveSystem.get_enum< CurrencySource >( m_save_key_currency_source, CurrencySource.Invalid );
    CurrencyType   = SaveSystem.get_enum< CurrencyType   >( m_save_key_currency_type  , CurrencyType  .Invalid );
  }

  /// <summary>
  /// Changes this delta in place and returns the new amount; the rounding is done by MathHelperZoo.
  /// </summary>
  public double round_to_multiple( int multiple )
  {
    Amount = MathHelperZoo.round_to_multiple( Amount, multiple );
    return Amount;
  }

  /// <summary>
  /// If no base is cached and none is passed, it returns without writing anything.
  /// </summary>
  public void save( string save_key_base = null )
  {
    cache_save_keys( save_key_base );

    if ( string.IsNullOrEmpty( m_save_key_base ) )
    {
      return;
    }
    SaveSystem.set_double( m_save_key_amount        , Amount         );
    SaveSystem.set_enum  ( m_save_key_currency_source, CurrencySource );
    SaveSystem.set_enum  ( m_save_key_currency_type  , CurrencyType   );
  }

  /// <summary>
  /// Only the first non-empty base is kept, and later calls with a different base are ignored. For
  /// base "Reward" the keys become "RewardAmount", "RewardCurrencySource" and "RewardCurrencyType".
  /// </summary>
  private void cache_save_keys( string save_key_base )
  {
    if ( string.IsNullOrEmpty( save_key_base ) )
    {
      return;
    }

    if ( !string.IsNullOrEmpty( m_save_key_base ) )
    {
      return;
    }

    m_save_key_base            = save_key_base;
    m_save_key_amount          = m_save_key_base + SAVE_KEY_AMOUNT;
    m_save_key_currency_source = m_save_key_base + SAVE_KEY_CURRENCY_SOURCE;
    m_save_key_currency_type   = m_save_key_base + SAVE_KEY_CURRENCY_TYPE;
  }
}

/*
 * Abstract flyoff carrying a currency type and a bonus flag, both set in the inspector and exposed
 * read-only. The type stays Invalid unless the inspector or a subclass assigns it.
 */
using UnityEngine;

public abstract class FlyoffCurrency : FlyoffBase
{
  #region Protected Serialized Inspector Fields

  [SerializeField]
  protected bool m_is_bonus = false;
  [SerializeField]
  protected CurrencyType m_currency_type = CurrencyType.Invalid;

  #endregion Protected Serialized Fields
  #region Properties

  public CurrencyType CurrencyType
  {
    get { return m_currency_type; }
  }

  public bool IsBonus
  {
    get { return m_is_bonus; }
  }

  #endregion Properties
}

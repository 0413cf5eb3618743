/*
 * Currency flyoff whose type is replaced on Awake by the festival manager's active currency,
 * overriding any inspector value before base.Awake runs.
 */
using UnityEngine;

public class FlyoffCurrencyFestival : FlyoffCurrency
{
  #region Main Thread Callbacks

  protected override void Awake()
  {
    m_currency_type = FestivalManager.ActiveCurrencyType;

    base.Awake();
  }

  #endregion Main Thread Callbacks
}

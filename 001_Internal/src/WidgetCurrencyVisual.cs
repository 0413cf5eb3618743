/*
 * Exposes a serialized currency type, Invalid unless set otherwise.
 */
using UnityEngine;

public class WidgetCurrencyVisual : WidgetBase
{
	[SerializeField]
	private CurrencyType m_currency_type = CurrencyType.Invalid;

	public CurrencyType CurrencyType => m_currency_type;
}

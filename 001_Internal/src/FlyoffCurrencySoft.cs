/*
 * Soft currency flyoff, adding nothing to FlyoffCurrency.
 */
using UnityEngine;

public class FlyoffCurrencySoft : FlyoffCurrency
{
}

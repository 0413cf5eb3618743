/*
 * Soft currency animal flyoff deriving from FlyoffVertical rather than FlyoffCurrency, with no
 * added members.
 */
using UnityEngine;

public class FlyoffCurrencySoftAnimal : FlyoffVertical
{
}

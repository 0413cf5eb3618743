/*
 * Base for consumable actions: no entitlement description, and unlock_from_update always returns
 * false.
 */
using UnityEngine;

public abstract class IAPOfferActionConsumable : IAPOfferAction
{
    public sealed override bool unlock_from_update() { return false; }
    public sealed override string get_entitlement_description() { return string.Empty; }
}

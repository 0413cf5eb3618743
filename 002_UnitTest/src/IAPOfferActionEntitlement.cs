/*
 * Base for entitlements: purchasable only while not yet unlocked, and always counted as zero
 * consumables.
 */
using UnityEngine;

public abstract class IAPOfferActionEntitlement : IAPOfferAction
{
    public sealed override bool can_purchase()
    {
        return !is_entitlement_unlocked();
    }

    public sealed override int get_num_consumables()
    {
        return 0;
    }

    protected abstract bool is_entitlement_unlocked();
}

/*
 * ScriptableObject base for one effect of an offer; IAPOffer calls these members to check
 * availability, grant a purchase and report consumables or entitlements, grouped by
 * get_attribute_name.
 */
using System;
using System.Reflection;
using UnityEngine;

public abstract class IAPOfferAction : ScriptableObject
{
    public virtual bool can_purchase()
    {
        return true;
    }

    public string get_attribute_name()
    {
        Type type = GetType();
        var attributes = Attribute.GetCustomAttributes(type, typeof(IAPOfferActionNameAttribute), false);

        // The attribute is looked up on the concrete type only (inherit is false) and allows one
        // use per class by default; without it the name is empty.
        if(attributes.Length != 1)
        {
            return string.Empty;
        }

        IAPOfferActionNameAttribute atb = attributes[0] as IAPOfferActionNameAttribute;
        return atb.OfferName;
    }

    public abstract bool initialize(string val);
    public abstract void unlock_from_purchase();
    public abstract int get_num_consumables();
    public abstract string get_entitlement_description();

    public abstract bool unlock_from_update();
}

/*
 * Class attribute giving an IAPOfferAction subclass the name that get_attribute_name reads back
 * and that offers use to group and filter actions.
 */
using System;
using UnityEngine;

[AttributeUsageAttribute(AttributeTargets.Class)] //Class-level only.
public class IAPOfferActionNameAttribute : System.Attribute
{
    private string m_offer_name = string.Empty;

    public IAPOfferActionNameAttribute(string name)
    {
        m_offer_name = name;
    }

    public string OfferName { get { return m_offer_name; } }
}

/*
 * Subscription IAP product in which only Subscription_00 is active: it alone has a currency
 * (premium), availability from CurrencyPremiumSubscription and an offer key, while other types
 * report Invalid, false or empty strings. A successful purchase starts the premium subscription
 * before handing over to the base IAP handler, then raises the subscription purchase event.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductSubscription : ProductIAP
{
	public override CurrencyType CurrencyType
	{
		get
		{
			if (m_product_type == ProductTypeIAP.Subscription_00)
			{
				return CurrencyType.Premium;
			}
			return CurrencyType.Invalid;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			if (m_product_type == ProductTypeIAP.Subscription_00)
			{
				return CurrencyPremiumSubscription.IsAvailable;
			}
			return false;
		}
	}

	protected override string OfferKey
	{
		get
		{
			if (m_product_type == ProductTypeIAP.Subscription_00)
			{
				return "Premium";
			}
			return string.Empty;
		}
	}

	protected override string OfferName
	{
		get
		{
			if (m_product_type == ProductTypeIAP.Subscription_00)
			{
				// Gives "PremiumSubscriptionA" for Subscription_00.
				return OfferKey + "SubscriptionA";
			}
			return string.Empty;
		}
	}

	protected override string SaleName
	{
		get
		{
			return string.Empty;
		}
	}

	public static event Action<ProductSubscription, ValidationBehavior> on_product_subscription_purchased_event;

	protected override void on_purchase_successful()
	{
		if (m_product_type == ProductTypeIAP.Subscription_00)
		{
			// The subscription starts before the base handler runs, and exceptions from that
			// handler are caught here and not passed on.
			CurrencyPremiumSubscription.start();
		}
		try
		{
			base.on_purchase_successful();
		}
		catch (Exception)
		{
		}
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductSubscription.on_product_subscription_purchased_event != null)
		{
			ProductSubscription.on_product_subscription_purchased_event(this, source);
		}
	}
}

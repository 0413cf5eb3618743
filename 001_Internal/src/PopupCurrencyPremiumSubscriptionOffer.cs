/*
 * Offers the premium currency subscription next to a standard premium currency pack, and records
 * whether the player turned it down. Each show clears that flag and fills both product widgets and
 * both descriptive labels.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupCurrencyPremiumSubscriptionOffer : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private UILabel m_label_daily;
	[SerializeField] private UILabel m_label_description;
	[SerializeField] private WidgetProductIAP m_widget_product_subscription;
	[SerializeField] private WidgetProductIAP m_widget_product_default;

#pragma warning restore 0649
	#endregion

	/// <summary>
	/// Set only when the player uses the dismiss button. Other ways of closing leave it false.
	/// </summary>
	public bool IsDeclined { get; private set; }

	public override void on_dismiss_click()
	{
		IsDeclined = true;
		base.on_dismiss_click();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Cleared on each show so an earlier decline does not carry over.
		IsDeclined = false;

		m_widget_product_subscription.populate(ProductManager.get_product(ProductTypeIAP.Subscription_00));
		m_widget_product_default.populate(ProductManager.get_product(ProductTypeIAP.CurrencyPremium720_USD10));
		UIHelper.set_loc(m_label_daily, "PHRASE_CURRENCY_PREMIUM_SUBSCRIPTION_DAILY", CurrencyPremiumSubscription.AmountPerDay);
		UIHelper.set_loc(m_label_description, "DESCRIPTION_PRODUCT_CURRENCY_PREMIUM_SUBSCRIPTION", CurrencyPremiumSubscription.AmountTotal);
	}

}

/*
 * Soft currency product worth a number of days of the best profit rate without timed bonuses. Both
 * its amount and its availability depend on that rate.
 */
using System;
using UnityEngine;

public class ProductCurrencySoft : ProductStandardCurrency
{
	[SerializeField]
	private int m_days;

	public static event System.Action<ProductCurrencySoft, ValidationBehavior> on_product_currency_soft_purchased_event;

	/// <summary>
	/// For example, 2.5 per second for 1 day is worth 2.5 × 86400 = 216000.
	/// </summary>
	public override double Amount { get { return HabitatManager.MaxProfitPerSecondNoTimedBonus * TimeHelper.SECONDS_IN_DAY * m_days; } }

	public override CurrencySource CurrencySource { get { return CurrencySource.ProductCurrencySoft; } }

	public override CurrencyType CurrencyType { get { return CurrencyType.Soft; } }

	/// <summary>
	/// The product can't be bought until there is some profit to scale from.
	/// </summary>
	public override bool IsAvailable { get { return HabitatManager.MaxProfitPerSecondNoTimedBonus > 0.0; } }

	public override void finalize_purchase(params object[] args)
	{
		// Sets the grant from the profit rate at the moment of purchase.
		Delta = new CurrencyDelta(CurrencyType, Amount, CurrencySource);

		base.finalize_purchase(args);
	}

	public override void localize_strings()
	{
		base.localize_strings();

		// The singular template is used for exactly one day and the plural template for any other
		// count.
		string template = m_days == 1 ? "DISPLAY_NAME_PRODUCT_CURRENCY_SOFT" : "DISPLAY_NAME_PLURAL_PRODUCT_CURRENCY_SOFT";

		m_display_name_localized = Localization.Format(template, m_days);

		localize_title(m_display_name_localized);
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_currency_soft_purchased_event != null)
		{
			on_product_currency_soft_purchased_event(this, source);
		}
	}
}

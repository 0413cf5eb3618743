/*
 * Sells Perk currency. The premium variant reads price and amount from a serialized table indexed
 * by purchase count, while the soft variant computes both from AB-tested base and coefficient
 * values that grow with each purchase. refresh() rebuilds m_price and Delta every time.
 */
using System;
using UnityEngine;

public class ProductCurrencyPerk : ProductStandardCurrency
{
	[Serializable]
	private class ConversionRatioDefinition
	{
		[SerializeField]
		private double m_price_amount;

		[SerializeField]
		private double m_purchase_amount;

		public double PriceAmount
		{
			get
			{
				return m_price_amount;
			}
		}

		public double PurchaseAmount
		{
			get
			{
				return m_purchase_amount;
			}
		}

		public ConversionRatioDefinition(double price_amount, double purchase_amount)
		{
			m_price_amount = price_amount;
			m_purchase_amount = purchase_amount;
		}
	}

	[SerializeField]
	private ConversionRatioDefinition[] m_conversion_ratios_premium;

	[SerializeField]
	[HideInInspector]
	private CurrencyType m_price_type = CurrencyType.Invalid;

	public static event System.Action<ProductCurrencyPerk, ValidationBehavior> on_product_currency_perk_purchased_event;

	public override double Amount { get { return 0.0; } }
	public override string ConfirmDescription_00 { get { return string.Empty; } }
	public override string ConfirmDescription_01 { get { return string.Empty; } }
	public override CurrencySource CurrencySource { get { return CurrencySource.ProductCurrencyPerk; } }
	public override bool IsAvailable { get { return true; } }

	/// <summary>
	/// Grows the price by a power of the purchase count, rounded down. For example, base 100,
	/// coefficient 1.5 and 2 purchases give floor(100 × 2.25) = 225.
	/// </summary>
	public static double calculate_price_amount_soft(int num_purchases, double price_base, double price_coefficient)
	{
		return Math.Floor(price_base * Math.Pow(price_coefficient, num_purchases));
	}

	/// <summary>
	/// Adds a term that grows with both the count and a power of it, rounded down. For example,
	/// base 10, addend 5, coefficient 1.1 and n = 2 give floor(10 + 5 × 2 × 1.21) = floor(22.1) =
	/// 22.
	/// </summary>
	public static double calculate_purchase_amount_soft(int num_purchases, double purchase_base, double purchase_addend, double purchase_coefficient)
	{
		return Math.Floor(
			purchase_base
			+ purchase_addend * num_purchases * Math.Pow(purchase_coefficient, num_purchases)
		);
	}

	public override void localize_strings()
	{
		base.localize_strings();

		m_display_name_localized = EnumCache.CURRENCY_TYPE[CurrencyType];
	}

	public override void refresh()
	{
		localize_strings();

		// Marks the price and Delta invalid first, so a missing table row or an unhandled
		// ProductType leaves the product unpriced instead of keeping an old price.
		m_price = CurrencyDelta.INVALID;
		Delta = CurrencyDelta.INVALID;

		int num_purchases = NumPurchases;

		if (ProductType == ProductType.CurrencyPerkPremium)
		{
			// The row for the current purchase count is looked up by that count.
			ConversionRatioDefinition conversion_ratio = m_conversion_ratios_premium.clamped_value_or_default(num_purchases);
			if (conversion_ratio == null)
			{
				return;
			}

			m_price = new CurrencyDelta(m_price_type, conversion_ratio.PriceAmount, CurrencySource.ProductCurrencyPerk);
			Delta = new CurrencyDelta(CurrencyType.Perk, conversion_ratio.PurchaseAmount, CurrencySource.ProductCurrencyPerk);
		}
		else if (ProductType == ProductType.CurrencyPerkSoft)
		{
			double price_base = ABVariables.PRODUCT_CURRENCY_PERK_SOFT_PRICE_BASE.Value;
			double price_coefficient = ABVariables.PRODUCT_CURRENCY_PERK_SOFT_PRICE_COEFFICIENT.Value;

			double purchase_base = ABVariables.PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_BASE.Value;
			double purchase_addend = ABVariables.PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_ADDEND.Value;
			double purchase_coefficient = ABVariables.PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_COEFFICIENT.Value;

			double price_amount = calculate_price_amount_soft(num_purchases, price_base, price_coefficient);
			double purchase_amount = calculate_purchase_amount_soft(num_purchases, purchase_base, purchase_addend, purchase_coefficient);

			m_price = new CurrencyDelta(m_price_type, price_amount, CurrencySource.ProductCurrencyPerk);
			Delta = new CurrencyDelta(CurrencyType.Perk, purchase_amount, CurrencySource.ProductCurrencyPerk);
		}
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_currency_perk_purchased_event != null)
		{
			on_product_currency_perk_purchased_event(this, source);
		}
	}
}

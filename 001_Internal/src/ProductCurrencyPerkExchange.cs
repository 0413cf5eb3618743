/*
 * Turns a Perk currency shortfall into a one-off premium currency price. The rate comes from the
 * premium Perk product's current price and amount, capped at the premium amount of the tier Five
 * pack. Setting Shortfall reprices the product, and finalize_purchase then grants exactly that
 * shortfall as Perk.
 */
using System;

public class ProductCurrencyPerkExchange : ProductStandardCurrency
{
	private const double CONVERSION_SECONDS = 5.0 * TimeHelper.SECONDS_IN_MINUTE;
	private const double CONVERSION_EXPONENT = 1.15;
	private const double DEFAULT_PRICE = 350.0;
	private const PriceTier PRICE_TIER_CAP = PriceTier.Five;

	/// <summary>
	/// Amount of Perk to buy. The setter reprices only when the value changes.
	/// </summary>
	private double m_shortfall;

	/// <summary>
	/// Cached cap on the premium price. double.MaxValue marks it as not yet loaded.
	/// </summary>
	private static double s_max_currency_conversion = double.MaxValue;

	public static event System.Action<ProductCurrencyPerkExchange, ValidationBehavior> on_product_currency_perk_exchange_purchased_event;

	public override double Amount { get { return 0.0; } }
	public override string ConfirmDescription_00 { get { return string.Empty; } }
	public override string ConfirmDescription_01 { get { return string.Empty; } }
	public override CurrencySource CurrencySource { get { return CurrencySource.ProductCurrencyPerkExchange; } }
	public override bool IsAvailable { get { return true; } }

	public double Shortfall
	{
		get
		{
			return m_shortfall;
		}
		set
		{
			if (value == m_shortfall)
			{
				return;
			}

			m_shortfall = value;

			double cost_premium = get_currency_premium_conversion(m_shortfall);

			m_price = new CurrencyDelta(CurrencyType.Premium, cost_premium, CurrencySource.ProductCurrencyPerkExchange);
		}
	}

	/// <summary>
	/// Returns -1 when there is no shortfall, no tier Five pack or no usable rate, and a Shortfall
	/// this small gives a -1 price. Otherwise the result is ceil(shortfall × cost / reward),
	/// clamped between 1 and the cap. For example, a shortfall of 10 with 3 premium for 4 Perk
	/// gives ceil(7.5) = 8.
	/// </summary>
	public static double get_currency_premium_conversion(double shortfall)
	{
		if (shortfall <= 0.0)
		{
			return -1.0;
		}

		// Loads the cap on first use. If the tier Five pack is missing, nothing is cached, so the
		// lookup is tried again on the next call.
		if (s_max_currency_conversion == double.MaxValue)
		{
			ProductCurrencyPremium[] products_iap = ProductManager.get_products_iap_vanilla();
			ProductCurrencyPremium comparison_product = products_iap.find(x => x.PriceTier == PriceTier.Five);
			if (comparison_product != null)
			{
				s_max_currency_conversion = comparison_product.get_amount(CurrencyType.Premium, true, false);
			}
			else
			{
				return -1.0;
			}
		}

		ProductCurrencyPerk product = ProductManager.ProductCurrencyPerkPremium;
		// Refreshes the perk product first so its Price and Delta match its current purchase
		// count.
		product.refresh();

		CurrencyDelta cost = product.Price;
		CurrencyDelta reward = product.Delta;

		if (cost == null || reward == null || reward.Amount <= 0.0)
		{
			return -1.0;
		}

		double value = shortfall * cost.Amount / reward.Amount;
		return Math.Max(1, Math.Min(s_max_currency_conversion, Math.Ceiling(value)));
	}

	public override void finalize_purchase(params object[] args)
	{
		// Grants the Perk that was actually short, set when the purchase completes.
		Delta = new CurrencyDelta(CurrencyType.Perk, Shortfall, CurrencySource);

		base.finalize_purchase(args);
	}

	public override void localize_strings()
	{
		base.localize_strings();
		m_display_name_localized = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[CurrencyType.Perk];
	}

	/// <summary>
	/// Only localizes. The price comes from the Shortfall setter, not from refresh.
	/// </summary>
	public override void refresh()
	{
		localize_strings();
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_currency_perk_exchange_purchased_event != null)
		{
			on_product_currency_perk_exchange_purchased_event(this, source);
		}
	}
}

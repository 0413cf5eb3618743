/*
 * Builds and grants the bonus bundle attached to a purchase. setup turns serialized product types,
 * animal types and currency amounts into a product list and a set of currency types, and counts
 * the items to show. get_amount and get_currencys read that state, so appraise can price the
 * bundle and activate can pay it out. Validity depends on the gift type, with sale gifts tied to
 * CurrencyPremiumSale availability; amounts, appraisal and activation yield nothing while the gift
 * is invalid. setup must run before the other methods, since it replaces the arrays they read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GiftWithPurchase : MonoBehaviour
{
	[SerializeField] private GiftWithPurchaseType m_gift_with_purchase_type;
	[SerializeField] private AnimalType[] m_animal_types;
	[SerializeField] private ProductType[] m_product_types;
	[SerializeField] private CurrencyDelta[] m_resources;
	/// <summary>
	/// Null until setup or clear assigns it; add_amount and add_unique_currency_type do nothing
	/// while it is null.
	/// </summary>
	private CurrencyType[] m_currency_types;
	private ProductStandard[] m_products;

	public GiftWithPurchaseType GiftWithPurchaseType { get { return m_gift_with_purchase_type; } }
	public ProductStandard[] Products { get { return m_products; } }
	public int NumItems { get; private set; }
	public bool IsValid
	{
		get
		{
			if (m_gift_with_purchase_type == GiftWithPurchaseType.Sale)
				return CurrencyPremiumSale.IsAvailable;
			else
				return m_gift_with_purchase_type != GiftWithPurchaseType.Invalid;
		}
	}

	public bool setup()
	{
		// The arrays are reset first. A missing product or animal definition returns false partway
		// through, leaving only what was added so far.
		m_currency_types = new CurrencyType[0];
		m_products = new ProductStandard[0];
		bool has_currency_soft = false;
		bool has_profit_multiplier = false;

		for (int i = 0; i < m_product_types.Length; ++i)
		{
			ProductStandard product = ProductManager.get_product(m_product_types[i]);
			if(product == null)
				return false;
			// A soft-currency or profit-multiplier product registers the active currency type of
			// every lineage. The flag set here later keeps those types from being counted a second
			// time.
			if (product is ProductCurrencySoft)
			{
				add_unique_currency_type(LineageManager.ActiveCurrencySoft);
				has_currency_soft = true;
			}
			else if (product is ProductProfitMultiplier)
			{
				add_unique_currency_type(LineageManager.ActiveCurrencyProfitMultipler);
				has_profit_multiplier = true;
			}
			m_products.add_unique(product, ref m_products);
		}

		for (int i = 0; i < m_resources.Length; ++i)
		{
			CurrencyType currency_type = m_resources[i].CurrencyType;
			if (currency_type == CurrencyType.Invalid)
				continue;
			// Festival currencies are swapped for the active festival currency, and the resource
			// entry is rewritten so that later amount lookups match that type.
			if(EnumHelper.is_currency_festival(currency_type))
			{
				currency_type = FestivalManager.ActiveCurrencyType;
				m_resources[i] = new CurrencyDelta(currency_type, m_resources[i].Amount, CurrencySource.ProductPack);
			}
			EnumHelper.add_unique_enum(m_currency_types, currency_type, ref m_currency_types);
		}

		for (int i = 0; i < m_animal_types.Length; ++i)
		{
			AnimalDefinition definition = AnimalManager.get_definition(m_animal_types[i]);
			if (definition == null)
				return false;
			ProductAnimal product = null;
			// An animal already present as a product is reused; otherwise a ProductAnimal is
			// created as a child object and bound to the definition.
			for (int j = 0; j < m_products.Length; ++j)
			{
				ProductStandard p = m_products[j];
				if (p is ProductAnimal && ((ProductAnimal)p).Definition == definition)
				{
					product = p as ProductAnimal;
					break;
				}
			}
			if (product == null)
			{
				product = NGUITools.AddChild<ProductAnimal>(this.gameObject);
				product.set_animal(definition);
				m_products.add_unique(product, ref m_products);
			}
		}

		// The item count is the number of products plus each currency type not already shown by a
		// matching product. For example, two products plus premium and one soft currency covered
		// by a soft-currency product give 3.
		NumItems = m_products.Length;

		for (int i = 0; i < m_currency_types.Length; ++i)
		{
			CurrencyType currency_type = m_currency_types[i];
			if (EnumHelper.is_currency_soft(currency_type) && has_currency_soft)
				continue;
			if (EnumHelper.is_profit_multiplier(currency_type) && has_profit_multiplier)
				continue;
			++NumItems;
		}

		return true;
	}
	public void clear()
	{
		m_currency_types = CurrencyEnums.EMPTY_CURRENCY_TYPE;
		m_resources = CurrencyDelta.EMPTY_ARRAY;
		m_products = ProductStandard.EMPTY_ARRAY;
	}
	public void add_amount(CurrencyType currency_type, double amount, CurrencySource source)
	{
		if (currency_type == CurrencyType.Invalid || amount == 0d || m_currency_types == null)
			return;
		m_resources.add_unique(new CurrencyDelta(currency_type, amount, source), ref m_resources);
		EnumHelper.add_unique_enum(m_currency_types, currency_type, ref m_currency_types);
	}
	/// <summary>
	/// Sums the matching resource entries plus the amounts of matching soft-currency or
	/// profit-multiplier products. Premium gets the VIP bonus when include_vip is set, so 100
	/// premium with a coefficient of 0.25 becomes 125, and the result is rounded up.
	/// </summary>
	public double get_amount(CurrencyType currency_type, bool include_vip = true)
	{
		if (!IsValid)
			return 0d;
		double amount = 0d;
		foreach (CurrencyDelta delta in m_resources)
		{
			if (delta.CurrencyType == currency_type)
				amount += delta.Amount;
		}
		for (int i = 0; i < m_products.Length; ++i)
		{
			ProductStandard product = m_products[i];
			if (EnumHelper.is_currency_soft(currency_type) && product is ProductCurrencySoft)
				amount += ((ProductCurrencySoft)product).Amount;
			else if (EnumHelper.is_profit_multiplier(currency_type) && product is ProductProfitMultiplier)
				amount += ((ProductProfitMultiplier)product).Amount;
		}
		if (currency_type == CurrencyType.Premium && include_vip)
			amount += (VIPManager.CoefficientCurrencyPremium * amount);
		return Math.Ceiling(amount);
	}
	public List<CurrencyDelta> get_currencys()
	{
		List<CurrencyDelta> currencys = new List<CurrencyDelta>(m_currency_types.Length);
		for (int i = 0; i < m_currency_types.Length; ++i)
		{
			CurrencyType currency_type = m_currency_types[i];
			LineageType lineage_type = EnumHelper.get_lineage_type(currency_type);
			// Currencies tied to a lineage other than the active one are left out, as are
			// currencies with no positive amount.
			if (lineage_type != LineageType.Invalid && lineage_type != LineageManager.ActiveLineageType)
				continue;
			double amount = get_amount(currency_type, true);
			if (amount > 0d)
				currencys.Add(new CurrencyDelta(currency_type, amount, CurrencySource.GiftWithPurchase));
		}
		return currencys;
	}
	/// <summary>
	/// Values the bundle by multiplying the premium currency in the payout, and the premium price
	/// of each product, by the rate from ProductManager.calculate_price_per_currency_premium.
	/// </summary>
	public double appraise()
	{
		if (!IsValid)
			return 0d;
		double price = 0d;
		double conversion_rate = ProductManager.calculate_price_per_currency_premium();
		List<CurrencyDelta> currencys = get_currencys();
		for (int i = 0; i < currencys.Count; ++i)
		{
			CurrencyDelta delta = currencys[i];
			if(delta.CurrencyType == CurrencyType.Premium)
				price += (delta.Amount * conversion_rate);
		}
		for (int i = 0; i < m_products.Length; ++i)
		{
			ProductStandard product = m_products[i];
			if (product.Price.CurrencyType == CurrencyType.Premium)
				price += (product.Price.Amount * conversion_rate);
		}
		return price;
	}
	/// <summary>
	/// Pays out the currency list first, then completes each product's purchase with the given
	/// source and true as its extra arguments.
	/// </summary>
	public void activate(ValidationBehavior source)
	{
		if (!IsValid)
			return;
		List<CurrencyDelta> currencys = get_currencys();
		CurrencyManager.add_amount(currencys);
		for (int i = 0; i < m_products.Length; ++i)
		{
			ProductStandard product = m_products[i];
			product.finalize_purchase(source, true);
		}
	}
	private void add_unique_currency_type(CurrencyType currency_type)
	{
		if (m_currency_types == null || currency_type == CurrencyType.Invalid)
			return;
		EnumHelper.add_unique_enum(m_currency_types, currency_type, ref m_currency_types);
	}
	/// <summary>
	/// Registers the currency type for each lineage in the dictionary, skipping invalid ones.
	/// </summary>
	private void add_unique_currency_type(Dictionary<LineageType, CurrencyType> dictionary)
	{
		if (dictionary == null)
			return;
		foreach (KeyValuePair<LineageType, CurrencyType> kvp in dictionary)
			add_unique_currency_type(kvp.Value);
	}
}

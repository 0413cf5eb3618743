/*
 * Premium currency in-app products, which ProductCoupon relies on. get_product finds a product for
 * a price tier, moving up a tier when one is missing. setup and setup_gifts record pack gift
 * counts and the first animal gift. A successful purchase grants the premium amount and raises
 * on_product_currency_premium_purchased_event.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductCurrencyPremium : ProductIAP
{
	public static readonly ProductCurrencyPremium[] EMPTY_ARRAY = new ProductCurrencyPremium[0];

	/// <summary>
	/// A public static delegate field, not an event, so subscribers add and remove handlers with +=
	/// and -=.
	/// </summary>
	public static System.Action<ProductCurrencyPremium, ValidationBehavior> on_product_currency_premium_purchased_event = null;

	private const string OFFER_KEY = "CurrencyPremium";

	[SerializeField]
	private LineageType m_lineage_type = LineageType.Invalid;

	public AnimalDefinition AnimalDefinition { get; private set; }
	public bool IsFestival { get; private set; }
	public int NumGifts { get; private set; }
	public double PreviousDelta { get; private set; }

	public override LineageType LineageType { get { return m_lineage_type; } }
	public override CurrencyType CurrencyType { get { return CurrencyType.Premium; } }
	public bool IsPack { get { return EnumHelper.is_product_iap_pack(m_product_type); } }
	public bool IsStarterPack { get { return EnumHelper.is_product_iap_starter_pack(m_product_type); } }
	public bool IsVanilla { get { return EnumHelper.is_product_iap_vanilla(m_product_type); } }
	public bool IsVanillaDiscount { get { return EnumHelper.is_product_iap_discount(m_product_type); } }
	protected override string OfferKey { get { return OFFER_KEY; } }
	protected override string OfferName
	{
		get
		{
			string product_type_iap_name = null;
			EnumCache.PRODUCT_TYPE_IAP.TryGetValue(m_product_type, out product_type_iap_name);

			return product_type_iap_name;
		}
	}
	protected override string SaleName { get { return string.Empty; } }

	/// <summary>
	/// Starts at the given tier and steps up one enum value at a time until a product matches.
	/// After checking Hundred it stops, returning null if nothing matched.
	/// </summary>
	public static ProductCurrencyPremium get_product(ProductCurrencyPremium[] list, PriceTier price_tier)
	{
		if (list == null || list.Length == 0)
		{
			return null;
		}

		ProductCurrencyPremium product = null;
		do
		{
			product = list.find(x => x.PriceTier == price_tier);

			if (price_tier < PriceTier.Hundred)
			{
				price_tier++;
			}
			else
			{
				break;
			}
		} while (product == null); //Go to next product if null.

		return product;
	}

	public override void setup()
	{
		base.setup();

		// Every product starts unavailable after setup, until other code sets IsAvailable.
		IsAvailable = false;

		IsFestival = EnumHelper.is_product_iap_festival(m_product_type);

		if (IsPack || IsStarterPack)
		{
			if (!Gifts.is_null_or_empty())
			{
				GiftWithPurchase gift = Gifts.find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
				// Counts only the items of the Pack gift, and is 0 when a pack has no such gift.
				NumGifts = gift != null ? gift.NumItems : 0;
			}
		}
	}

	protected override ABVariableInt get_abv(GiftWithPurchaseType gift_with_purchase_type)
	{
		ABVariableInt abv = null;
		string product_type_iap_name = string.Empty;

		// A discounted product uses its vanilla name with "Discount" removed. Products that are
		// neither discounted nor vanilla use the name of the vanilla product at the same price
		// tier.
		if (IsVanillaDiscount)
		{
			product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[m_product_type].Replace("Discount", string.Empty);
		}
		else if (IsVanilla)
		{
			product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[m_product_type];
		}
		else
		{
			switch (PriceTier)
			{
				case PriceTier.One:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium50_USD01];
					break;
				case PriceTier.Five:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium300_USD05];
					break;
				case PriceTier.Ten:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium720_USD10];
					break;
				case PriceTier.Twenty:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium1500_USD20];
					break;
				case PriceTier.Fifty:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium4000_USD50];
					break;
				case PriceTier.Hundred:
					product_type_iap_name = EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium10000_USD100];
					break;
			}
		}

		return abv;
	}

	public override void localize_strings()
	{
		base.localize_strings();

		string localization_template = null;
		// A "NULL" template means no custom name, so the base name is kept.
		if (StringCache.KEYS_DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM.TryGetValue(ProductTypeIAP, out localization_template) && localization_template != "NULL")
		{
			if (EnumHelper.is_product_iap_festival(m_product_type))
			{
				// Festival products put the active festival's display name into the template.
				m_display_name_localized = Localization.Format(localization_template, StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);
			}
			else
			{
				m_display_name_localized = Localization.Get(localization_template);
			}
		}
	}

	protected override void on_purchase_successful()
	{
		// Grants the premium amount before the base purchase handling runs.
		CurrencyManager.add_amount(CurrencyType.PremiumIAP, get_amount(CurrencyType.Premium, false, true), CurrencySource.IAP);
		try
		{
			base.on_purchase_successful();
		}
		catch (Exception e)
		{}
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_currency_premium_purchased_event != null)
		{
			on_product_currency_premium_purchased_event(this, source);
		}
	}

	protected override void setup_gifts()
	{
		base.setup_gifts();

		setup_gift(GiftWithPurchaseType.Generic);
		setup_gift(GiftWithPurchaseType.Sale);

		// Stops at the first ProductAnimal found in any gift, so only one AnimalDefinition is
		// recorded.
		for (int i = 0; i < Gifts.Length && AnimalDefinition == null; ++i)
		{
			GiftWithPurchase gift = Gifts[i];

			if (gift == null || gift.Products == null)
			{
				continue;
			}

			for (int j = 0; j < gift.Products.Length; ++j)
			{
				ProductAnimal product = gift.Products[j] as ProductAnimal;
				if (product != null)
				{
					AnimalDefinition = product.Definition;
					break;
				}
			}
		}
	}
}

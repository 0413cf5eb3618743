using UnityEngine;

/// <summary>
/// Base for products priced by a CurrencyDelta and bought with in-game currency. Price returns the
/// sale price while the product is on sale and that price is valid, otherwise m_price;
/// DisplayPrice, IsAboveThreshold and the confirmation texts all read it. Subclasses call
/// finalize_purchase_price to charge the player, grant their contents only when it returns true,
/// and then call the base finalize_purchase. refresh stores IsAvailable in WasAvailable, so
/// IsNewlyAvailable reports a change since the last refresh.
/// </summary>
public abstract class ProductStandard : ProductBase
{
	[SerializeField]
	protected CurrencyDelta m_price;

	[SerializeField]
	protected CurrencyDelta m_price_sale;

	protected string m_confirm_title;

	public static readonly ProductStandard[] EMPTY_ARRAY = new ProductStandard[0];

	[SerializeField]
	protected ProductType m_product_type = ProductType.Invalid;

	public abstract double Amount { get; }

	public virtual string ConfirmDescription_00
	{
		get
		{
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_GENERIC_00", new object[2]
			{
				m_display_name_localized,
				StringHelper.build_string(Price)
			});
		}
	}

	public virtual string ConfirmDescription_01
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string ConfirmTitle
	{
		get
		{
			return m_confirm_title;
		}
	}

	public abstract CurrencySource CurrencySource { get; }

	public virtual CurrencyType CurrencyType
	{
		get
		{
			return CurrencyType.Invalid;
		}
	}

	public override string DisplayPrice
	{
		get
		{
			if (Price == null)
			{
				return Localization.Get("LABEL_BUY");
			}
			return StringHelper.to_string(Price.Amount);
		}
	}

	public bool IsAboveThreshold
	{
		get
		{
			if (Price == null)
			{
				return false;
			}
			if (Price.CurrencyType == CurrencyType.Premium)
			{
				// Only premium prices of 30 or more count.
				return Price.Amount >= 30.0;
			}
			return false;
		}
	}

	public virtual bool IsAffectedByPerk { get; protected set; }

	public bool IsNewlyAvailable
	{
		get
		{
			if (!IsAvailable)
			{
				return false;
			}
			return !WasAvailable;
		}
	}

	public override LineageType LineageType
	{
		get
		{
			return LineageManager.ActiveLineageType;
		}
	}

	public System.Collections.Generic.List<CurrencyDelta> CurrencyPremiumReceipt { get; protected set; }

	protected CurrencyDelta PriceCached { get; private set; }

	public virtual CurrencyDelta Price
	{
		get
		{
			if (IsOnSale && m_price_sale.IsValid)
			{
				return m_price_sale;
			}
			return m_price;
		}
	}

	public virtual CurrencyDelta PriceDefault
	{
		get
		{
			return m_price;
		}
	}

	public virtual CurrencyDelta PriceSale
	{
		get
		{
			return m_price_sale;
		}
	}

	public ProductType ProductType
	{
		get
		{
			return m_product_type;
		}
		protected set
		{
			// Only AnimalCustom is stored; any other value leaves the type unchanged.
			if (value == ProductType.AnimalCustom)
			{
				m_product_type = value;
			}
		}
	}

	public bool WasAvailable { get; set; }

	public override void setup()
	{
		base.setup();
		// Keeps a separate copy of m_price as it stands when setup runs.
		PriceCached = new CurrencyDelta(m_price);
	}

	public override string get_sprite_name()
	{
		return SpriteHelper.get_sprite_name(m_product_type);
	}

	public override void refresh()
	{
		base.refresh();
		WasAvailable = IsAvailable;
	}

	protected bool finalize_purchase_price(params object[] args)
	{
		// Cleared first so a receipt from an earlier purchase never outlives a failed or free one.
		CurrencyPremiumReceipt = null;
		PurchaseType enum_ = ZooHelper.get_enum(args, PurchaseType.Invalid);
		// Free and gift purchases succeed without any availability check or charge.
		if (enum_ == PurchaseType.Free || enum_ == PurchaseType.Gift)
		{
			return true;
		}
		if (!IsAvailable)
		{
			return false;
		}
		// A CurrencyDelta in args overrides Price; premium currency goes through a path that
		// returns a receipt, and success means that receipt is non-null.
		CurrencyDelta currencyDelta = ZooHelper.get<CurrencyDelta>(args) ?? Price;
		if (currencyDelta == null || !currencyDelta.IsValid)
		{
			return false;
		}
		if (currencyDelta.IsCurrencyPremium)
		{
			CurrencyPremiumReceipt = CurrencyManager.remove_amount_currency_premium(currencyDelta);
			return CurrencyPremiumReceipt != null;
		}
		return CurrencyManager.remove_amount(currencyDelta);
	}

	protected void localize_title(string display_name_localized)
	{
		m_confirm_title = Localization.Format("TITLE_CONFIRM_PURCHASE", new object[1] { display_name_localized });
	}
}

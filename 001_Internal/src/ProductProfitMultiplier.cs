/*
 * Sells a fixed amount of the active lineage's profit-multiplier currency. Its currency type,
 * display name, title and confirmation texts all follow LineageManager's active lineage, so they
 * change when the lineage does. finalize_purchase charges the price first and, unless the purchase
 * is a gift, adds m_amount before running the base flow.
 */
using System;
using UnityEngine;

public class ProductProfitMultiplier : ProductStandardCurrency
{
	[SerializeField]
	private double m_amount;

	public override double Amount
	{
		get
		{
			return m_amount;
		}
	}

	public override string ConfirmDescription_00
	{
		get
		{
			string item = StringHelper.build_string(CurrencyType, m_amount);
			return Localization.Format(StringHelper.build_key("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_MULTIPLIER_00", LineageManager.ActiveLineageType), new object[2]
			{
				item,
				StringHelper.build_string(Price)
			});
		}
	}

	public override string ConfirmDescription_01
	{
		get
		{
			double amount = CurrencyManager.get_amount(CurrencyType);
			// Previews the balance after buying: e.g. m_amount 2 with a current balance of 3 shows
			// 5, but a balance of 1 or less is ignored and shows just 2.
			double num = m_amount + ((amount > 1.0) ? amount : 0.0);
			string item = StringHelper.build_string(CurrencyType, num);
			return Localization.Format(StringHelper.build_key("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_MULTIPLIER_01", LineageManager.ActiveLineageType), new object[1] { item });
		}
	}

	public override CurrencySource CurrencySource
	{
		get
		{
			return CurrencySource.ProductProfitMultiplier;
		}
	}

	public override CurrencyType CurrencyType
	{
		get
		{
			return LineageManager.ActiveCurrencyProfitMultipler;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return true;
		}
	}

	public static event Action<ProductProfitMultiplier, ValidationBehavior> on_product_profit_multiplier_purchased_event;

	public override void finalize_purchase(params object[] args)
	{
		if (finalize_purchase_price(args))
		{
			PurchaseType enum_ = ZooHelper.get_enum(args, PurchaseType.Invalid);
			// Gifts skip the grant here yet still reach the base purchase flow.
			if (enum_ != PurchaseType.Gift)
			{
				CurrencyManager.add_amount(CurrencyType, m_amount, CurrencySource);
			}
			base.finalize_purchase(args);
		}
	}

	public override void localize_strings()
	{
		base.localize_strings();
		// Both strings use the lineage-specific key and the amount, overwriting whatever the base
		// call left in these fields.
		m_display_name_localized = Localization.Format(StringHelper.build_key("DISPLAY_NAME_PRODUCT_PROFIT_MULTIPLIER", LineageManager.ActiveLineageType), new object[1] { m_amount });
		m_confirm_title = Localization.Format(StringHelper.build_key("TITLE_CONFIRM_PRODUCT_PROFIT_MULTIPLIER", LineageManager.ActiveLineageType), new object[1] { m_amount });
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductProfitMultiplier.on_product_profit_multiplier_purchased_event != null)
		{
			ProductProfitMultiplier.on_product_profit_multiplier_purchased_event(this, source);
		}
	}
}

/*
 * Prices, sells and activates perks, charging perk currency. The static helpers work from a
 * PerkDefinition: calculate_price_amount applies any product-price perk discount and rounds up,
 * get_price wraps that result as a CurrencyDelta, and can_afford checks the player's balance
 * against it. finalize_purchase reads the definition from the purchase arguments and charges that
 * price through the base class. Only after a successful charge does it activate the perk and run
 * the base purchase flow, which ends in send_product_purchased_event raising the perk event.
 */
using System;
using UnityEngine;

public class ProductPerk : ProductStandard
{
	public PerkDefinition Definition { get; private set; }

	public override double Amount
	{
		get
		{
			return 1.0;
		}
	}

	public override string ConfirmDescription_00
	{
		get
		{
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PERK", new object[1] { m_display_name_localized });
		}
	}

	public override string ConfirmDescription_01
	{
		get
		{
			return string.Empty;
		}
	}

	public override CurrencySource CurrencySource
	{
		get
		{
			return CurrencySource.ProductPerk;
		}
	}

	public override string DisplayName
	{
		get
		{
			if (Definition != null)
			{
				return Definition.DisplayName;
			}
			// With no definition the name falls back to the cached text for PerkType, which is
			// then PerkType.Invalid.
			return EnumCache.PERK_TYPE[PerkType];
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return true;
		}
	}

	public PerkType PerkType
	{
		get
		{
			if (Definition != null)
			{
				return Definition.PerkType;
			}
			return PerkType.Invalid;
		}
	}

	public static event Action<ProductPerk, ValidationBehavior> on_product_perk_purchased_event;

	public static double calculate_price_amount(PerkDefinition definition)
	{
		bool is_affected_by_perk;
		return calculate_price_amount(definition, out is_affected_by_perk);
	}

	public static double calculate_price_amount(PerkDefinition definition, out bool is_affected_by_perk)
	{
		is_affected_by_perk = false;
		if (definition == null)
		{
			return 0.0;
		}
		double amount = definition.Price.Amount;
		double total_value = PerkManager.get_total_value(PerkType.PriceProduct, ProductType.Perk);
		// Only a total strictly between 0 and 1 counts as a discount; e.g. price 10 with total
		// 0.75 gives 7.5, rounded up to 8, with the flag set, while a total of 0 or 1 leaves the
		// price at 10.
		if (total_value > 0.0 && total_value < 1.0)
		{
			amount *= total_value;
			is_affected_by_perk = true;
		}
		return Math.Ceiling(amount);
	}

	public static bool can_afford(PerkDefinition definition)
	{
		if (definition == null)
		{
			return false;
		}
		// Root definitions count as affordable without any balance check.
		return definition.IsRoot || CurrencyManager.has_amount(CurrencyType.Perk, calculate_price_amount(definition));
	}

	public static CurrencyDelta get_price(PerkDefinition definition)
	{
		if (definition == null)
		{
			return CurrencyDelta.INVALID;
		}
		return new CurrencyDelta(CurrencyType.Perk, calculate_price_amount(definition), CurrencySource.ProductPerk);
	}

	public static CurrencyDelta get_price(PerkDefinition definition, out bool is_affected_by_perk)
	{
		is_affected_by_perk = false;
		if (definition == null)
		{
			return CurrencyDelta.INVALID;
		}
		double num = calculate_price_amount(definition, out is_affected_by_perk);
		return new CurrencyDelta(CurrencyType.Perk, num, CurrencySource.ProductPerk);
	}

	public override void finalize_purchase(params object[] args)
	{
		Definition = ZooHelper.get<PerkDefinition>(args);
		// The perk price is handed in so finalize_purchase_price can charge it instead of falling
		// back to Price; the perk is activated only when that charge succeeds.
		if (Definition != null && finalize_purchase_price(get_price(Definition), args))
		{
			PerkManager.activate(Definition);
			base.finalize_purchase(args);
		}
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductPerk.on_product_perk_purchased_event != null)
		{
			ProductPerk.on_product_perk_purchased_event(this, source);
		}
	}
}

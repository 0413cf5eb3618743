/*
 * Upgrades a candy: the buyer pays the price of a base definition and receives a box of the
 * upgraded definition. Pricing and per-level counts reuse ProductCandy's static methods. Only the
 * currency source differs, ProductCandyUpgrade instead of ProductCandy.
 */
using System;
using UnityEngine;

public class ProductCandyUpgrade : ProductStandard
{
	public static event Action<ProductCandyUpgrade, ValidationBehavior> on_product_candy_upgrade_purchased_event;

	/// <summary>
	/// Both definitions are set only from a video offer inside finalize_purchase and persist
	/// afterwards. A later call without an offer therefore reuses the last pair.
	/// </summary>
	public CandyDefinition DefinitionPrice
	{
		get;
		private set;
	}

	public CandyDefinition DefinitionReward
	{
		get;
		private set;
	}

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
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_CANDY", new object[] { m_display_name_localized });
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
			return global::CurrencySource.ProductCandyUpgrade;
		}
	}

	public override int PlayerLevelRequirement
	{
		get
		{
			return ABVariables.PRODUCT_CANDY_PLAYER_LEVEL_REQUIREMENT.Value;
		}
	}

	public static double calculate_price_amount(CandyDefinition definition, int amount = 1)
	{
		return ProductCandy.calculate_price_amount(definition, amount);
	}

	public static double calculate_price_amount(CandyDefinition definition, out bool is_affected_by_perk)
	{
		return ProductCandy.calculate_price_amount(definition, out is_affected_by_perk);
	}

	public static double calculate_price_amount(CandyDefinition definition, int amount, out bool is_affected_by_perk)
	{
		return ProductCandy.calculate_price_amount(definition, amount, out is_affected_by_perk);
	}

	public static int get_num_purchases(CandyDefinition definition)
	{
		return ProductCandy.get_num_purchases(definition);
	}

	public static int get_num_purchases(int level)
	{
		return ProductCandy.get_num_purchases(level);
	}

	public static CurrencyDelta get_price(CandyDefinition definition)
	{
		bool flag;
		return ProductCandyUpgrade.get_price(definition, out flag);
	}

	/// <summary>
	/// Same amount as a plain candy of that level; only the currency source tag changes.
	/// </summary>
	public static CurrencyDelta get_price(CandyDefinition definition, out bool is_affected_by_perk)
	{
		return ProductCandy.get_price(definition, global::CurrencySource.ProductCandyUpgrade, out is_affected_by_perk);
	}

	public override void finalize_purchase(params object[] args)
	{
		VideoOfferProductCandyUpgrade _videoOfferProductCandyUpgrade = ZooHelper.get<VideoOfferProductCandyUpgrade>(args);
		// A video offer in args replaces this source with its own.
		CandySource candySource = ZooHelper.get_enum(args, CandySource.Invalid);
		if (_videoOfferProductCandyUpgrade != null)
		{
			this.DefinitionPrice = _videoOfferProductCandyUpgrade.DefinitionBase;
			this.DefinitionReward = _videoOfferProductCandyUpgrade.DefinitionUpgraded;
			candySource = _videoOfferProductCandyUpgrade.CandySource;
		}
		if (this.DefinitionPrice == null || this.DefinitionReward == null)
		{
			return;
		}
		if (!base.finalize_purchase_price(new object[] { ProductCandyUpgrade.get_price(this.DefinitionPrice), args }))
		{
			return;
		}
		// The base definition's level is counted, so an upgrade raises the next price of that base
		// candy as well.
		ProductCandy.increment_num_purchases(this.DefinitionPrice);
		BoardManager.create_candy_box(this.DefinitionReward, candySource);
		// Receives the caller's args unchanged, so the created box is not passed on.
		base.finalize_purchase(args);
	}

	public override void localize_strings()
	{
		base.localize_strings();
		m_display_name_localized = EnumCache.CURRENCY_TYPE[this.CurrencyType];
	}

	public override void refresh()
	{
		localize_strings();
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductCandyUpgrade.on_product_candy_upgrade_purchased_event != null)
		{
			ProductCandyUpgrade.on_product_candy_upgrade_purchased_event(this, source);
		}
	}
}

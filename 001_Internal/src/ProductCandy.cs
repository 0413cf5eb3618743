/*
 * Sells candy for soft currency at a price that grows exponentially with how often that candy
 * level has been bought. Counts are stored per candy level under static keys, so every instance,
 * and ProductCandyUpgrade, shares them. finalize_purchase charges the price, raises the count and
 * creates a candy box. It then passes the box through base.finalize_purchase to
 * send_product_purchased_event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ProductCandy : ProductStandard
{
	/// <summary>
	/// {0} is filled with the candy level, giving one key per level.
	/// </summary>
	private const string SAVE_KEY_NUM_PURCHASES = "ProductCandy::NumPurchases{0}";

	[SerializeField]
	private int m_player_level_requirement_queue;

	/// <summary>
	/// Built on first use for levels 1 through NumCandyDefinitions.
	/// </summary>
	private static Dictionary<int, string> s_save_keys_num_purchases;

	public static event Action<ProductCandy, CandyBox, ValidationBehavior> on_product_candy_purchased_event;

	public CandyDefinition Definition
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
			return global::CurrencySource.ProductCandy;
		}
	}

	public override int PlayerLevelRequirement
	{
		get
		{
			return ABVariables.PRODUCT_CANDY_PLAYER_LEVEL_REQUIREMENT.Value;
		}
	}

	/// <summary>
	/// Reads the serialized field of the ProductManager.ProductCandy instance rather than this one,
	/// so every candy product reports that single value.
	/// </summary>
	public virtual int PlayerLevelRequirementQueue
	{
		get
		{
			return ProductManager.ProductCandy.m_player_level_requirement_queue;
		}
	}

	public ProductCandy()
	{
	}

	public static double calculate_price_amount(CandyDefinition definition, int amount = 1)
	{
		bool flag;
		return ProductCandy.calculate_price_amount(definition, amount, out flag);
	}

	public static double calculate_price_amount(CandyDefinition definition, out bool is_affected_by_perk)
	{
		return ProductCandy.calculate_price_amount(definition, 1, out is_affected_by_perk);
	}

	/// <summary>
	/// Sums PriceBase * PriceCoefficient^(n) for n from the current count upward, one term per
	/// unit. E.g. base 10, coefficient 2, 3 prior purchases, amount 2: 80 + 160 = 240.
	/// </summary>
	public static double calculate_price_amount(CandyDefinition definition, int amount, out bool is_affected_by_perk)
	{
		is_affected_by_perk = false;
		if (definition == null)
		{
			return 0;
		}
		int numPurchases = ProductCandy.get_num_purchases(definition);
		double priceCoefficient = 0;
		for (int i = 0; i < amount; i++)
		{
			priceCoefficient += definition.PriceBase * Math.Pow(definition.PriceCoefficient, numPurchases + i);
		}
		double totalValue = PerkManager.get_total_value(PerkType.PriceProduct, global::ProductType.Candy);
		// Only a perk value strictly between 0 and 1 discounts; 0 or anything from 1 up is
		// ignored. A value of 0.5 turns 240 into 120.
		if (totalValue > 0 && totalValue < 1)
		{
			priceCoefficient *= totalValue;
			is_affected_by_perk = true;
		}
		// Rounds up, so 120.3 becomes 121.
		return Math.Ceiling(priceCoefficient);
	}

	/// <summary>
	/// The level count is fixed when the cache is first built.
	/// </summary>
	private static void cache_save_keys()
	{
		int numCandyDefinitions = CandyManager.NumCandyDefinitions;
		ProductCandy.s_save_keys_num_purchases = new Dictionary<int, string>(numCandyDefinitions);
		for (int i = 1; i <= numCandyDefinitions; i++)
		{
			ProductCandy.s_save_keys_num_purchases[i] = string.Format(SAVE_KEY_NUM_PURCHASES, i);
		}
	}

	public static int get_num_purchases(CandyDefinition definition)
	{
		if (definition == null)
		{
			return 0;
		}
		return ProductCandy.get_num_purchases(definition.Level);
	}

	public static int get_num_purchases(int level)
	{
		string str = ProductCandy.get_save_key_num_purchases(level);
		return SaveSystem.get_int(str, 0);
	}

	public static CurrencyDelta get_price(CandyDefinition definition)
	{
		bool flag;
		return ProductCandy.get_price(definition, out flag);
	}

	public static CurrencyDelta get_price(CandyDefinition definition, out bool is_affected_by_perk)
	{
		return ProductCandy.get_price(definition, global::CurrencySource.ProductCandy, out is_affected_by_perk);
	}

	public static CurrencyDelta get_price(CandyDefinition definition, CurrencySource currency_source, out bool is_affected_by_perk)
	{
		is_affected_by_perk = false;
		if (definition == null)
		{
			return CurrencyDelta.INVALID;
		}
		double num = ProductCandy.calculate_price_amount(definition, out is_affected_by_perk);
		return new CurrencyDelta(global::CurrencyType.Soft, num, currency_source);
	}

	private static string get_save_key_num_purchases(CandyDefinition definition)
	{
		return definition != null ? ProductCandy.get_save_key_num_purchases(definition.Level) : string.Empty;
	}

	/// <summary>
	/// A level outside the cached range yields null instead of a key.
	/// </summary>
	private static string get_save_key_num_purchases(int level)
	{
		if (ProductCandy.s_save_keys_num_purchases == null)
		{
			ProductCandy.cache_save_keys();
		}
		if (!ProductCandy.s_save_keys_num_purchases.ContainsKey(level))
		{
			return null;
		}
		return ProductCandy.s_save_keys_num_purchases[level];
	}

	public static void increment_num_purchases(CandyDefinition definition)
	{
		string str = ProductCandy.get_save_key_num_purchases(definition);
		SaveSystem.set_int(str, SaveSystem.get_int(str, 0) + 1);
	}

	/// <summary>
	/// Nothing is counted unless the definition is present and the price is paid. The count rises
	/// before the box is created, and the box is put into the base args so
	/// send_product_purchased_event can read it.
	/// </summary>
	public override void finalize_purchase(params object[] args)
	{
		Definition = ZooHelper.get<CandyDefinition>(args);
		CandySource candySource = ZooHelper.get_enum(args, CandySource.Invalid);
		if (Definition == null)
		{
			return;
		}
		if (!base.finalize_purchase_price(new object[] { ProductCandy.get_price(Definition), args }))
		{
			return;
		}
		ProductCandy.increment_num_purchases(Definition);
		CandyBox candyBox = BoardManager.create_candy_box(Definition, candySource);
		base.finalize_purchase(new object[] { candyBox, args });
	}

	public override void localize_strings()
	{
		base.localize_strings();
		// The display name comes from the cached name of this product's currency type.
		m_display_name_localized = EnumCache.CURRENCY_TYPE[this.CurrencyType];
	}

	public override void refresh()
	{
		localize_strings();
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		CandyBox candyBox = ZooHelper.get<CandyBox>(args);
		if (ProductCandy.on_product_candy_purchased_event != null)
		{
			ProductCandy.on_product_candy_purchased_event(this, candyBox, source);
		}
	}
}

/*
 * Sells bronze, silver or gold reward crates for crate keys, at a price that rises with each
 * purchase and resets on a timer. The purchase counter and timer live in the save system under
 * keys built per tier in setup, which must come before update_price since both properties read
 * those keys. update_price derives the price from the tier's base price, the counter and perk
 * discounts. finalize_purchase increments the counter after a successful charge. Rewards and their
 * odds come from RewardManager for the crate's tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductRewardCrate : ProductStandard
{
	private const double COEFFICIENT_BRONZE = 2.23;

	private const double COEFFICIENT_SILVER = 1.511;

	private const double COEFFICIENT_GOLD = 1.506;

	private const double PRICE_BRONZE = 9.0;

	private const double PRICE_SILVER = 99.0;

	private const double PRICE_GOLD = 199.0;

	private const string SAVE_KEY_COUNTER = "ProductRewardCrate::Counter{0}";

	private const string SAVE_KEY_NUM_BRONZE = "ProductRewardCrate::NumSoftOneFive";

	private const string SAVE_KEY_TIMER = "ProductRewardCrate::Timer{0}";

	private string m_save_key_purchase_counter;

	private string m_save_key_purchase_timer;

	[SerializeField]
	private TierType m_tier_type = TierType.Invalid;

	public override double Amount
	{
		get
		{
			return 1.0;
		}
	}

	public override CurrencySource CurrencySource
	{
		get
		{
			return CurrencySource.ProductRewardCrate;
		}
	}

	public int PurchaseCounter
	{
		get
		{
			return SaveSystem.get_int(m_save_key_purchase_counter);
		}
		private set
		{
			SaveSystem.set_int(m_save_key_purchase_counter, value);
		}
	}

	public double PurchaseTimer
	{
		get
		{
			return SaveSystem.get_double(m_save_key_purchase_timer);
		}
		private set
		{
			SaveSystem.set_double(m_save_key_purchase_timer, value);
		}
	}

	public TierType TierType
	{
		get
		{
			return m_tier_type;
		}
	}

	public static event Action<ProductRewardCrate, ValidationBehavior> on_product_reward_crate_purchased_event;

	public override void setup()
	{
		m_save_key_purchase_counter = string.Format(SAVE_KEY_COUNTER, EnumCache.TIER_TYPE[TierType]);
		m_save_key_purchase_timer = string.Format(SAVE_KEY_TIMER, EnumCache.TIER_TYPE[TierType]);
		update_price();
		clamp_tier_type();
		base.setup();
	}

	public override void finalize_purchase(params object[] args)
	{
		if (finalize_purchase_price(args))
		{
			// Raising the counter changes m_price only once update_price runs again.
			PurchaseCounter++;
			base.finalize_purchase(args);
		}
	}

	public override string get_probability_info(bool hide_zero_weights = true)
	{
		return RewardManager.get_probability_info(m_tier_type, hide_zero_weights);
	}

	public RewardBase get_random_reward()
	{
		return RewardManager.get_reward(m_tier_type, RewardSource.CrateKey, new List<CurrencyType> { CurrencyType.TokenQuest });
	}

	public void update_price()
	{
		IsAffectedByPerk = false;
		// Seconds until the stored timer; a timer more than a day ahead is pulled back to
		// Main.Midnight unless the player is flagged as a time cheater, and a lapsed timer also
		// resets the counter to 0.
		double num = PurchaseTimer - Main.CurrentTime;
		if (num > 86400.0 && !Main.IsTimeCheater)
		{
			PurchaseTimer = Main.Midnight;
		}
		if (num < 0.0)
		{
			PurchaseTimer = Main.Midnight;
			PurchaseCounter = 0;
		}
		double price = m_price.Amount;
		double coefficient = 1.0;
		switch (TierType)
		{
		case TierType.Bronze:
			price = PRICE_BRONZE;
			coefficient = COEFFICIENT_BRONZE;
			break;
		case TierType.Silver:
			price = PRICE_SILVER;
			coefficient = COEFFICIENT_SILVER;
			break;
		case TierType.Gold:
			price = PRICE_GOLD;
			coefficient = COEFFICIENT_GOLD;
			break;
		}
		// Each earlier purchase multiplies the base by the tier coefficient: bronze after two
		// purchases is 9 × 2.23² ≈ 44.76, which becomes 45 before any perk.
		price *= Math.Pow(coefficient, PurchaseCounter);
		price = apply_perk(TierType.Global, price);
		price = apply_perk(m_tier_type, price);
		m_price = new CurrencyDelta(CurrencyType.CrateKey, Math.Ceiling(price), CurrencySource.ProductRewardCrate);
	}

	private double apply_perk(TierType tier_type, double price)
	{
		double total_value = PerkManager.get_total_value(PerkType.PriceProduct, ProductType);
		if (total_value > 0.0 && total_value < 1.0)
		{
			price *= total_value;
			IsAffectedByPerk = true;
		}
		return price;
	}

	private void clamp_tier_type()
	{
		switch (m_tier_type)
		{
		default:
			m_tier_type = TierType.Bronze;
			break;
		case TierType.Bronze:
		case TierType.Silver:
		case TierType.Gold:
			break;
		}
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductRewardCrate.on_product_reward_crate_purchased_event != null)
		{
			ProductRewardCrate.on_product_reward_crate_purchased_event(this, source);
		}
	}
}

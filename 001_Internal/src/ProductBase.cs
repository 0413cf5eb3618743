/*
 * Abstract base for shop products. It holds display and shop settings set in the inspector, and it
 * records purchase counts and purchase times in SaveSystem. setup must run first, because it
 * builds the per-product save keys from m_save_key_base; until then those key fields are null. It
 * then copies legacy values into the new keys and localizes the display strings. finalize_purchase
 * activates the attached gifts, updates the saved counters and hands off to the subclass's
 * send_product_purchased_event.
 */
using System;
using UnityEngine;

public abstract class ProductBase : ValidationBehavior, IGameObjectRename, ISortable
{
	[HideInInspector]
	[SerializeField]
	protected string m_save_key_base;

	[SerializeField]
	protected ResourceID m_widget_id;

	[SerializeField]
	protected string m_display_name;

	[SerializeField]
	protected int m_sort_weight;

	[SerializeField]
	protected bool m_is_visible_in_shop;

	[SerializeField]
	protected bool m_best_deal;

	[SerializeField]
	protected bool m_is_coming_soon;

	[SerializeField]
	protected bool m_most_popular;

	[SerializeField]
	protected int m_player_level_requirement;

	[SerializeField]
	protected string m_display_bonus_key;

	[SerializeField]
	protected string m_display_bonus_value;

	/// <summary>
	/// Set only by localize_strings when both the bonus key and the bonus value are non-empty;
	/// otherwise it stays null and DisplayBonus returns an empty string.
	/// </summary>
	protected string m_display_bonus_localized;

	protected string m_display_name_localized;

	/// <summary>
	/// Filled on the first read of Gifts with every GiftWithPurchase component on this GameObject
	/// and cached from then on, so components added later are not picked up.
	/// </summary>
	private GiftWithPurchase[] m_gifts;

	/// <summary>
	/// This and the five keys below are each SaveKeyBase plus a fixed suffix, assigned in setup.
	/// </summary>
	private string m_save_key_num_purchases;

	private string m_save_key_num_purchases_free;

	private string m_save_key_num_purchases_sale;

	private string m_save_key_time_purchased;

	private string m_save_key_time_purchased_free;

	private string m_save_key_time_purchased_sale;

	public abstract string DisplayPrice { get; }

	public virtual string DisplayBonus
	{
		get
		{
			if (string.IsNullOrEmpty(m_display_bonus_localized))
			{
				return string.Empty;
			}
			return m_display_bonus_localized;
		}
	}

	public virtual string DisplayName
	{
		get
		{
			if (string.IsNullOrEmpty(m_display_name_localized))
			{
				return m_display_name;
			}
			return m_display_name_localized;
		}
	}

	public GiftWithPurchase[] Gifts
	{
		get
		{
			if (m_gifts == null)
			{
				m_gifts = GetComponents<GiftWithPurchase>();
			}
			return m_gifts;
		}
	}

	/// <summary>
	/// Coming-soon blocks availability whatever the level; otherwise the player level must reach
	/// the requirement, e.g. level 5 against a requirement of 5 is available.
	/// </summary>
	public virtual bool IsAvailable
	{
		get
		{
			if (IsComingSoon)
			{
				return false;
			}
			return PlayerManager.Level >= PlayerLevelRequirement;
		}
		set
		{
		}
	}

	public bool IsBestDeal
	{
		get
		{
			return m_best_deal;
		}
		set
		{
			m_best_deal = value;
		}
	}

	public bool IsComingSoon
	{
		get
		{
			return m_is_coming_soon;
		}
	}

	public override bool IsCustomNamed
	{
		get
		{
			return true;
		}
	}

	public virtual bool IsOnSale
	{
		get
		{
			return false;
		}
	}

	public bool IsPopular
	{
		get
		{
			return m_most_popular;
		}
		set
		{
			m_most_popular = value;
		}
	}

	public bool IsVisibleInShop
	{
		get
		{
			return m_is_visible_in_shop;
		}
	}

	public virtual LineageType LineageType
	{
		get
		{
			return global::LineageType.Invalid;
		}
	}

	/// <summary>
	/// Read from SaveSystem on every access, 0 when the key is absent; the private setter means
	/// only finalize_purchase changes it.
	/// </summary>
	public int NumPurchases
	{
		get
		{
			return SaveSystem.get_int(m_save_key_num_purchases, 0);
		}
		private set
		{
			SaveSystem.set_int(m_save_key_num_purchases, value);
		}
	}

	public int NumPurchasesFree
	{
		get
		{
			return SaveSystem.get_int(m_save_key_num_purchases_free, 0);
		}
		private set
		{
			SaveSystem.set_int(m_save_key_num_purchases_free, value);
		}
	}

	public int NumPurchasesSale
	{
		get
		{
			return SaveSystem.get_int(m_save_key_num_purchases_sale, 0);
		}
		private set
		{
			SaveSystem.set_int(m_save_key_num_purchases_sale, value);
		}
	}

	public virtual int PlayerLevelRequirement
	{
		get
		{
			return m_player_level_requirement;
		}
	}

	public string SaveKeyBase
	{
		get
		{
			return m_save_key_base;
		}
	}

	public int SortWeight
	{
		get
		{
			return m_sort_weight;
		}
		set
		{
			m_sort_weight = value;
		}
	}

	public double TimePurchased
	{
		get
		{
			return SaveSystem.get_double(m_save_key_time_purchased, 0d);
		}
		private set
		{
			SaveSystem.set_double(m_save_key_time_purchased, value);
		}
	}

	public double TimePurchasedFree
	{
		get
		{
			return SaveSystem.get_double(m_save_key_time_purchased_free, 0d);
		}
		private set
		{
			SaveSystem.set_double(m_save_key_time_purchased_free, value);
		}
	}

	public double TimePurchasedSale
	{
		get
		{
			return SaveSystem.get_double(m_save_key_time_purchased_sale, 0d);
		}
		private set
		{
			SaveSystem.set_double(m_save_key_time_purchased_sale, value);
		}
	}

	/// <summary>
	/// The ID is the save key base itself, so two products with the same base would also share
	/// every saved counter.
	/// </summary>
	public string UniqueID
	{
		get
		{
			return SaveKeyBase;
		}
	}

	public ResourceID WidgetID
	{
		get
		{
			return m_widget_id;
		}
	}

	protected ProductBase()
	{
	}

	/// <summary>
	/// Keys are built before patch because patch copies old values into them; localization runs
	/// last.
	/// </summary>
	public virtual void setup()
	{
		add_listeners();
		m_save_key_num_purchases = SaveKeyBase + "NumPurchases";
		m_save_key_num_purchases_free = SaveKeyBase + "NumPurchasesFree";
		m_save_key_num_purchases_sale = SaveKeyBase + "NumPurchasesSale";
		m_save_key_time_purchased = SaveKeyBase + "LastPurchaseDate";
		m_save_key_time_purchased_free = SaveKeyBase + "LastPurchaseDateFree";
		m_save_key_time_purchased_sale = SaveKeyBase + "LastPurchaseDateSale";
		patch();
		localize_strings();
	}

	/// <summary>
	/// Gifts activate for every purchase type. A Gift purchase then returns before any counter or
	/// event. A Free purchase adds to the total and the free counters but never to the sale ones,
	/// even while IsOnSale is true. Other purchases add to the sale counters only when on sale.
	/// </summary>
	public virtual void finalize_purchase(params object[] args)
	{
		ValidationBehavior validationBehavior = ZooHelper.get<ValidationBehavior>(args);
		PurchaseType purchaseType = ZooHelper.get_enum(args, PurchaseType.Invalid);
		for (int i = 0; i < Gifts.Length; i++)
		{
			if (Gifts[i] != null)
			{
				Gifts[i].activate(validationBehavior);
			}
		}
		if (purchaseType == PurchaseType.Gift)
		{
			return;
		}
		NumPurchases++;
		TimePurchased = Main.CurrentTime;
		if (purchaseType == PurchaseType.Free)
		{
			NumPurchasesFree++;
			TimePurchasedFree = Main.CurrentTime;
		}
		else if (IsOnSale)
		{
			NumPurchasesSale++;
			TimePurchasedSale = Main.CurrentTime;
		}
		// The event goes out only after every counter and timestamp has been written.
		send_product_purchased_event(validationBehavior, args);
	}

	public virtual string get_probability_info(bool hide_zero_weights = true)
	{
		return string.Empty;
	}

	public virtual string get_sprite_name()
	{
		return "IconCurrencyPremium00";
	}

	public virtual string get_unavailable_text()
	{
		return StringHelper.get_error_locked(PlayerLevelRequirement);
	}

	public virtual void localize_strings()
	{
		if (string.IsNullOrEmpty(m_display_bonus_key) || string.IsNullOrEmpty(m_display_bonus_value))
		{
			return;
		}
		m_display_bonus_localized = Localization.Format(m_display_bonus_key, new object[] { m_display_bonus_value });
	}

	public virtual void refresh()
	{
	}

	/// <summary>
	/// Only a ProductCurrencyPerk of type CurrencyPerkPremium is affected: values under fixed older
	/// key names are copied into this product's current keys using CopyOld.
	/// </summary>
	private void patch()
	{
		ProductCurrencyPerk productCurrencyPerk = this as ProductCurrencyPerk;
		if (productCurrencyPerk != null && productCurrencyPerk.ProductType == ProductType.CurrencyPerkPremium)
		{
			SaveSystem.patch_int("ProductCurrencyPerkCurrencyPerkNumPurchases", m_save_key_num_purchases, SavePatchType.CopyOld);
			SaveSystem.patch_int("ProductCurrencyPerkCurrencyPerkNumPurchasesSale", m_save_key_num_purchases_sale, SavePatchType.CopyOld);
			SaveSystem.patch_key<System.DateTime>("ProductCurrencyPerkCurrencyPerkLastPurchaseDateNoSale", m_save_key_time_purchased, SaveKeyType.Other, SavePatchType.CopyOld);
			SaveSystem.patch_key<System.DateTime>("ProductCurrencyPerkCurrencyPerkLastPurchaseDateSale", m_save_key_time_purchased_sale, SaveKeyType.Other, SavePatchType.CopyOld);
		}
	}

	/// <summary>
	/// Clears first so that an override registering handlers does not add them twice when setup
	/// runs again.
	/// </summary>
	protected virtual void add_listeners()
	{
		remove_listeners();
	}

	protected virtual void remove_listeners()
	{
	}

	protected abstract void send_product_purchased_event(ValidationBehavior source, params object[] args);
}

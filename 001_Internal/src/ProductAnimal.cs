/*
 * Sells a single animal for premium currency. refresh resolves the animal definition, builds
 * per-animal save keys and prices the animal with any product-price perk. finalize_purchase
 * charges the price, counts the purchase in a daily counter and creates the animal. set_animal
 * binds a custom definition for products outside the gacha lineup. The daily counter and its
 * expiry time are saved per animal UniqueID and are cleared once the expiry passes.
 */
using System;
using UnityEngine;

public class ProductAnimal : ProductStandard
{
	private const string SAVE_KEY_COUNT = "ProductAnimal::Count{0}";
	private const string SAVE_KEY_TIME = "ProductAnimal::Time{0}";

	public static event Action<ProductAnimal, ValidationBehavior> on_product_animal_purchased_event;

	private string m_save_key_count;
	private string m_save_key_time;

	public AnimalDefinition Definition { get; private set; }
	public bool IsFancy { get; private set; }
	public override double Amount { get { return 1d; } }
	public AnimalType AnimalType { get { return Definition != null ? Definition.AnimalType : AnimalType.Invalid; } }
	public override string ConfirmDescription_00
	{
		get
		{
			bool is_unlocked = AnimalManager.is_unlocked(AnimalType);
			string s = Localization.Get(is_unlocked ? "DESCRIPTION_CONFIRM_PURCHASE_ANIMAL_01" : "DESCRIPTION_CONFIRM_PURCHASE_ANIMAL_00");
			return string.Format(s, Definition.DisplayName, StringHelper.build_string(Price, 0, 2, true));
		}
	}
	public override string ConfirmDescription_01 { get { return string.Empty; } }
	public override CurrencySource CurrencySource { get { return CurrencySource.ProductAnimal; } }
	public int DailyCounter
	{
		get { return SaveSystem.get_int(m_save_key_count); }
		private set { SaveSystem.set_int(m_save_key_count, value); }
	}
	public override string DisplayName { get { return Definition != null ? Definition.DisplayName : Localization.Get("LABEL_ANIMALS"); } }
	public override bool IsAvailable { get { return Definition != null; } }
	public override LineageType LineageType { get { return Definition != null ? Definition.LineageType : LineageType.Invalid; } }
	
	public override void refresh()
	{
        base.refresh();

        // Custom products keep the definition given to set_animal, while others look it up from
        // their product type. Without a definition, refresh stops after the base refresh.
        if (ProductType != ProductType.AnimalCustom) //only want to use the product type def on product designed for it
        {
            Definition = ProductStandardManager.get_animal_definition(ProductType);
        }

        if (Definition == null)
            return;

		m_display_name_localized = m_confirm_title = Definition.DisplayName;
		set_keys();
		update_price();
	}

	public override void finalize_purchase(params object[] args)
	{
		if (Definition == null)
			return;

		if (!finalize_purchase_price(args))
			return;

		// The first purchase in a window sets its expiry one day ahead; later purchases only raise
		// the counter by Amount, which is 1.
		if (DailyCounter == 0)
			SaveSystem.set_double(m_save_key_time, Main.CurrentTime + TimeHelper.SECONDS_IN_DAY);
		DailyCounter += (int)Amount;

		AnimalManager.create_animal(Definition, IsFancy, AnimalSource.Product);

		base.finalize_purchase(args);
	}

	public void set_animal(AnimalDefinition definition)
	{
		if (definition == null)
			return;

		//we don't want to mess with the animal gacha lineup
		if (ProductType >= ProductType.Animal_00 && ProductType <= ProductType.Animal_05)
			return;

        // Switching to AnimalCustom stops refresh from replacing this definition with the
        // product-type lookup.
        ProductType = ProductType.AnimalCustom;
		Definition = definition;
		refresh();
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_animal_purchased_event != null)
			on_product_animal_purchased_event(this, source);
	}
	private void set_keys()
	{
		m_save_key_count = string.Format(SAVE_KEY_COUNT, Definition.UniqueID);
		m_save_key_time = string.Format(SAVE_KEY_TIME, Definition.UniqueID);
		// A stored expiry earlier than now drops both keys, which restarts the daily counter.
		if (SaveSystem.get_double(m_save_key_time) - Main.CurrentTime < 0d)
		{
			SaveSystem.delete_key(m_save_key_count, SaveKeyType.Other);
			SaveSystem.delete_key(m_save_key_time, SaveKeyType.Other);
		}
	}
	private void update_price()
	{
		double cost = PriceCached.Amount;
		IsAffectedByPerk = false;
		double value = PerkManager.get_total_value(PerkType.PriceProduct, ProductType);
		// Only a perk value strictly between 0 and 1 scales the cost. For example, a cost of 200
		// with a value of 0.8 becomes 160, which is then rounded to a whole premium amount.
		if (value > 0f && value < 1f)
		{
			cost *= value;
			IsAffectedByPerk = true;
		}
		m_price = new CurrencyDelta(CurrencyType.Premium, Math.Round(cost), CurrencySource);
	}
}

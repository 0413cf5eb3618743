using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Soft-currency egg purchase whose price grows with each purchase made for the same rarity range.
/// </summary>
public class ProductEgg : ProductStandard
{
    private const CurrencyType PRICE_CURRENCY_TYPE = CurrencyType.Soft;
    private const string SAVE_KEY_NUM_PURCHASES = "ProductEgg::NumPurchases{0}";

    [SerializeField] private Rarity m_rarity_min = Rarity.Invalid;
    [SerializeField] private Rarity m_rarity_max = Rarity.Invalid;

    private static Dictionary<Rarity, Dictionary<Rarity, string>> s_save_keys_num_purchases = null;

    public static event Action<ProductEgg, ValidationBehavior> on_product_egg_purchased_event;

    public EggDefinition Definition { get; private set; }

    public override double Amount { get { return 1d; } }

    public override string ConfirmDescription_00 { get { return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_EGG", m_display_name_localized); } }

    public override string ConfirmDescription_01 { get { return string.Empty; } }

    // CURRENCY_SOURCE
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductEgg; } }

    public override bool IsAvailable { get { return true; } }

    public Rarity RarityMax { get { return m_rarity_max; } }

    public Rarity RarityMin { get { return m_rarity_min; } }

    public static double calculate_price_amount(EggDefinition definition, int amount = 1)
    {
        bool is_affected_by_perk; return calculate_price_amount(definition, amount, out is_affected_by_perk);
    }

    public static double calculate_price_amount(EggDefinition definition, out bool is_affected_by_perk)
    {
        return calculate_price_amount(definition, 1, out is_affected_by_perk);
    }

    /// <summary>
    /// Price of the next amount eggs: sum of PriceBase * PriceCoefficient^(num_purchases + i),
    /// scaled by the egg price perk, then rounded up. With base 100, coefficient 2, two prior
    /// purchases and amount 2: 400 + 800 = 1200; a perk of 0.75 gives 900.
    /// </summary>
    public static double calculate_price_amount(EggDefinition definition, int amount, out bool is_affected_by_perk)
    {
        is_affected_by_perk = false;

        if (definition == null)
        {
            return 0d;
        }

        int num_purchases = get_num_purchases(definition);
        double amount_total = 0d;

        // Each egg in a bulk purchase is priced at the count it would have after the ones before
        // it.
        for (int i = 0; i < amount; i++)
        {
            amount_total += definition.PriceBase * Math.Pow(definition.PriceCoefficient, num_purchases + i);
        }

        double perk_price_egg = PerkManager.get_total_value(PerkType.PriceProduct, ProductType.Egg);

        // Only a perk strictly between 0 and 1 applies, so 0 or values of 1 and above leave the
        // price unchanged.
        if (0d < perk_price_egg && perk_price_egg < 1d)
        {
            amount_total *= perk_price_egg;
            is_affected_by_perk = true;
        }

        // Rounded up, so a discount never yields a fractional price.
        return Math.Ceiling(amount_total);
    }

    public static bool can_afford(EggDefinition definition)
    {
        if (definition == null)
        {
            return false;
        }

        return CurrencyManager.has_amount(PRICE_CURRENCY_TYPE, calculate_price_amount(definition, 1));
    }

    /// <summary>
    /// Purchase counts are shared by every egg definition with the same rarity range.
    /// </summary>
    public static int get_num_purchases(EggDefinition definition)
    {
        return ((definition == null) ? 0 : get_num_purchases(definition.RarityMin, definition.RarityMax));
    }

    public static int get_num_purchases(Rarity rarity_min, Rarity rarity_max)
    {
        string save_key = get_save_key_num_purchases(rarity_min, rarity_max);
        return SaveSystem.get_int(save_key, 0);
    }

    public static CurrencyDelta get_price(EggDefinition definition)
    {
        if (definition == null)
        {
            return CurrencyDelta.INVALID;
        }

        return new CurrencyDelta(PRICE_CURRENCY_TYPE, calculate_price_amount(definition, 1), CurrencySource.ProductEgg);
    }

    public static CurrencyDelta get_price(EggDefinition definition, out bool is_affected_by_perk)
    {
        is_affected_by_perk = false;

        if (definition == null)
        {
            return CurrencyDelta.INVALID;
        }

        double amount = calculate_price_amount(definition, out is_affected_by_perk);
        return new CurrencyDelta(PRICE_CURRENCY_TYPE, amount, CurrencySource.ProductEgg);
    }

    private static void cache_save_keys()
    {
        // This function is effectively preemptively and redundantly caching all combinations of Rarity save keys.
        int num_rarities = EnumList.RARITY.Length;
        // Only pairs with max at or after min in EnumList.RARITY are cached; any other pair yields
        // a null key.
        s_save_keys_num_purchases = new Dictionary<Rarity, Dictionary<Rarity, string>>(num_rarities);

        for (int min = 0; min < num_rarities; min++)
        {
            Rarity min_rarity = EnumList.RARITY[min];
            Dictionary<Rarity, string> save_keys_sub = new Dictionary<Rarity, string>(num_rarities);
            s_save_keys_num_purchases[min_rarity] = save_keys_sub;

            for (int max = min; max < num_rarities; max++)
            {
                Rarity max_rarity = EnumList.RARITY[max];
                // The key is formatted from max_rarity alone, so ranges sharing a max rarity share
                // one purchase counter.
                save_keys_sub[max_rarity] = string.Format(SAVE_KEY_NUM_PURCHASES, EnumCache.RARITY[max_rarity]);
            }
        }
    }

    private static string get_save_key_num_purchases(EggDefinition definition)
    {
        return ((definition == null) ? string.Empty : get_save_key_num_purchases(definition.RarityMin, definition.RarityMax));
    }

    /// <summary>
    /// Builds the key table on first use.
    /// </summary>
    private static string get_save_key_num_purchases(Rarity rarity_min, Rarity rarity_max)
    {
        if (s_save_keys_num_purchases == null)
        {
            cache_save_keys();
        }

        if (!s_save_keys_num_purchases.ContainsKey(rarity_min) || !s_save_keys_num_purchases[rarity_min].ContainsKey(rarity_max))
        {
            return null;
        }

        return s_save_keys_num_purchases[rarity_min][rarity_max];
    }

    public override void finalize_purchase(params object[] args)
    {
        Definition = ZooHelper.get<EggDefinition>(args);

        if (Definition == null)
        {
            Log.error("No egg definition or egg tuple definition exists for '{0}'", DisplayName);
            return;
        }

        // The counter is only bumped once the price is paid, so a failed payment leaves the next
        // price unchanged.
        if (!finalize_purchase_price(get_price(Definition), args))
        {
            return;
        }

        // Incrementing this raises the price of every later egg in this rarity range.
        string save_key = get_save_key_num_purchases(Definition);
        SaveSystem.set_int(save_key, SaveSystem.get_int(save_key, 0) + 1);

        // EGG_SOURCE
        EggSource egg_source = ZooHelper.get_enum<EggSource>(args, EggSource.Invalid);
        BoardManager.create_egg_box(Definition, 1, egg_source);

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
        if (on_product_egg_purchased_event != null)
        {
            on_product_egg_purchased_event(this, source);
        }
    }
}

/*
 * A festival crate in the bronze, silver or gold tier that yields one weighted random reward from
 * its serialized animal and currency rewards, which setup merges into one pool. The sale state is
 * a saved flag. It turns on during the last two days of an active festival if no crate was bought
 * after the festival became active, and it is recomputed on each festival state change. Debug
 * overrides in RewardManager can steer a single draw and are cleared on every draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductFestivalCrate : ProductStandard
{
    #region CONSTANTS
    private const string SAVE_KEY_IS_ON_SALE = "ProductFestivalCrate::IsOnSale";
    #endregion CONSTANTS

    #region FIELDS
    [SerializeField]
    private RewardAnimal[] m_animals;
    [HideInInspector]
    [SerializeField]
    private TierType m_tier_type = TierType.Invalid;
    [SerializeField]
    private RewardCurrency[] m_rewards;
    /// <summary>
    /// The merged pool is built in setup, with animals first and then currencies. It feeds both the
    /// random draw and the probability text.
    /// </summary>
    private RewardBase[] m_all_rewards;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductFestivalCrate, ValidationBehavior> on_product_festival_crate_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    public override double Amount { get { return 1; } }
    public override string ConfirmDescription_00 { get { return string.Empty; } }
    public override string ConfirmDescription_01 { get { return string.Empty; } }
    public static bool IsCratesOnSale
    {
        get
        {
            // Once saved as true, the sale stays on even after a purchase, until the festival
            // state listener writes a new value.
            if (SaveSystem.get_bool(SAVE_KEY_IS_ON_SALE))
            {
                return true;
            }

            if (is_sale_available())
            {
                // The sale state is saved as soon as it is first detected, which latches it.
                SaveSystem.set_bool(SAVE_KEY_IS_ON_SALE, true);
                return true;
            }

            return false;
        }
    }
    public override bool IsOnSale { get { return IsCratesOnSale; } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductFestivalCrate; } }
    public TierType TierType { get { return m_tier_type; } }
    #endregion PROPERTIES

    #region METHODS
    public override void setup()
    {
        base.setup();

        // The tier is clamped before anything else, so TierType and the display name never see an
        // unsupported tier.
        clamp_tier_type();

        List<RewardBase> all_rewards = new List<RewardBase>(m_animals.Length + m_rewards.Length);
        for (int animal_index = 0; animal_index < m_animals.Length; ++animal_index)
        {
            all_rewards.Add(m_animals[animal_index]);
        }

        for (int reward_index = 0; reward_index < m_rewards.Length; ++reward_index)
        {
            all_rewards.Add(m_rewards[reward_index]);
        }

        m_all_rewards = all_rewards.ToArray();
    }

    public override void finalize_purchase(params object[] args)
    {
        if (!finalize_purchase_price(args))
        {
            return;
        }

        base.finalize_purchase(args);
    }

    public override string get_probability_info(bool hide_zero_weights = true)
    {
        return ZooHelper.get_probability_info(m_all_rewards, hide_zero_weights);
    }

    public RewardBase get_random_reward()
    {
        RewardBase reward = null;

        // A debug currency type limits the draw to currency rewards of that type. If this yields
        // null, the full-pool draw below is used.
        if (RewardManager.DebugCurrencyType != CurrencyType.Invalid)
        {
            RewardCurrency[] rewards = CollectionHelper.find_all(m_rewards, x => x.CurrencyType == RewardManager.DebugCurrencyType);
            reward = WeightedObjectHelper.get_random_weighted_entry(rewards);
        }

        // The debug animal override runs after the currency override, so when both are set the
        // animal draw wins.
        if (RewardManager.DebugIsAnimal)
        {
            reward = WeightedObjectHelper.get_random_weighted_entry(m_animals);
        }

        // Overrides are cleared whatever the outcome, so each one affects only a single draw.
        RewardManager.clear_overrides();

        if (reward == null)
        {
            reward = WeightedObjectHelper.get_random_weighted_entry(m_all_rewards);
        }

        if (reward == null)
        {
            return null;
        }

        // The chosen template is built with the festival's active reward source, and the built
        // reward is returned rather than the serialized entry.
        return reward.build(FestivalManager.ActiveRewardSource);
    }
    
    public override void localize_strings()
    {
        base.localize_strings();

        // Silver Gong Bell Festival Crate
        m_display_name_localized = Localization.Format("DISPLAY_NAME_PRODUCT_FESTIVAL_CRATE", StringCache.DISPLAY_NAMES_TIER_TYPE[m_tier_type], StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
    }

    private static bool is_sale_available()
    {
        // A sale is possible only while the festival is active and at most two days (172800
        // seconds) remain.
        if (FestivalManager.FeatureState != FeatureState.Active || FestivalManager.SecondsRemaining > TimeHelper.SECONDS_IN_DAY * 2)
        {
            return false;
        }

        if (SaveSystem.get_bool(SAVE_KEY_IS_ON_SALE))
        {
            return true;
        }

        // Any crate bought on a date later than the festival's activation date rules out the sale.
        // For example, activation on day D and a purchase on D+1 return false.
        foreach (ProductFestivalCrate product in ProductManager.get<ProductFestivalCrate>())
        {
            if (Main.get_date(product.TimePurchased) > FestivalManager.DateActive)
            {
                return false;
            }
        }

        return true;
    }

    private void on_festival_state_changed_listener()
    {
        // Each festival state change overwrites the saved flag, which is the only place shown that
        // can turn a latched sale off.
        SaveSystem.set_bool(SAVE_KEY_IS_ON_SALE, is_sale_available());
    }

    private void clamp_tier_type()
    {
        switch (m_tier_type)
        {
            case TierType.Bronze:
            case TierType.Silver:
            case TierType.Gold:
                break;
            default:
                // Invalid and any other tier fall back to Bronze.
                m_tier_type = TierType.Bronze;
                break;
        }
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_festival_crate_purchased_event != null)
        {
            on_product_festival_crate_purchased_event(this, source);
        }
    }
    #endregion METHODS
}

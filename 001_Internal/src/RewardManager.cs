/*
 * Central lookup for random rewards. Each getter finds a tier definition in the serialized
 * m_definitions array and builds the chosen reward for a given source. The exchange helpers reroll
 * a currency reward with its own currency blacklisted. The incentive variant first checks crate
 * count, player level, a cooldown since the latest purchase, offer wall or video, and video
 * availability. Static debug overrides can force a currency or an animal on the next pick and are
 * cleared as soon as they are read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RewardManager : ManagerSingleton<RewardManager>
{
    public static CurrencyType  DebugCurrencyType   { get; private set; }
    public static bool          DebugIsAnimal       { get; private set; }
    const string SAVE_KEY_NUM_REWARDS_EXCHANGED = "RewardManager::NumRewardsExchanged";

    public static bool IsIncentAvailable
    {
        get
        {
            // Incentives need at least seven reward crates and player level five.
            if (Statistics.NumRewardCrates < MIN_INCENT_NUM)
                return false;

            if (PlayerManager.Level < VIDEO_LEVEL_REQUIREMENT)
                return false;

            List<double> last_reward_times = new List<double> { ProductManager.LastPurchaseTime, IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo };
            // Max takes the most recent of the three timestamps, so the 24-hour cooldown runs from
            // whichever of purchase, offer wall or video came last.
            double shortest_cooldown = last_reward_times.Max();
            if (Main.CurrentTime - shortest_cooldown < VIDEO_COOLDOWN)
                return false;

            return IncentivizeManager.IsVideoAvailable;
        }
    }

    public static int NumRewardsExchanged
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_EXCHANGED, 0); }
        set { SaveSystem.set_int(SAVE_KEY_NUM_REWARDS_EXCHANGED, value); }
    }

    const double VIDEO_COOLDOWN         = 24.0 * 60.0 * 60.0;
    const int VIDEO_LEVEL_REQUIREMENT                                       = 5;
    const int MIN_INCENT_NUM            = 7;

    [SerializeField]
    private RewardTierDefinition[] m_definitions = null;

    public static void setup()
    {
        clear_overrides();
    }

    public static void clear_overrides()
    {
        DebugCurrencyType = CurrencyType.Invalid;
        DebugIsAnimal     = false;
    }

    public static RewardBase get_exchange_reward(RewardCurrency reward, RewardSource source)
    {
        if (reward == null || source == RewardSource.Invalid)
            return null;

        // Blacklisting the current currency keeps the reroll from returning the same currency
        // type.
        List<CurrencyType> blacklist = new List<CurrencyType> { reward.CurrencyType };
        return get_reward(reward.TierType, source, blacklist);
    }

    public static RewardBase get_incent_exchange_reward(RewardCurrency reward, RewardSource source)
    {
        if (!IsIncentAvailable)
            return null;

        // VIP and VIP time rewards are never exchanged through an incentive.
        switch (reward.CurrencyType)
        {
            case CurrencyType.VIPTime:
            case CurrencyType.VIP:              return null;
        }

        // The reward's own source decides whether it qualifies. The passed source is only used to
        // build the replacement.
        switch (reward.RewardSource)
        {
            case RewardSource.CrateKey:
            case RewardSource.DailyGift:
            case RewardSource.QuestCrate:       return get_exchange_reward(reward, source);
            default:                            return null;
        }
    }

    public static string get_probability_info(TierType tier_type, bool hide_zero_weights = true)
    {
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
            return string.Empty;

        RewardTierDefinition definition = ManagerSingleton<RewardManager>.Data.m_definitions.find(x => x.TierType == tier_type);
        if (definition == null)
            return string.Empty;

        return definition.get_probability_info(hide_zero_weights);
    }

    public static RewardBase get_reward(TierType tier_type, RewardSource source, List<CurrencyType> blacklist = null)
    {
        if (tier_type == TierType.Invalid || tier_type == TierType.None || source == RewardSource.Invalid)
            return null;

        RewardBase reward = null;
        // A debug currency is tried first and cleared whether or not it matched. If it yields
        // nothing, the normal random roll follows.
        if(DebugCurrencyType != CurrencyType.Invalid)
        {
            reward = get_reward(tier_type, DebugCurrencyType, source);
            clear_overrides();
        }

        if (reward != null)
            return reward.build(source);

        RewardTierDefinition definition = ManagerSingleton<RewardManager>.Data.m_definitions.find(x => x.TierType == tier_type);
        if (definition == null)
            return null;

        // DebugIsAnimal is read for this roll and then reset, so it affects one pick only.
        reward = definition.get_random_reward(blacklist, DebugIsAnimal);
        clear_overrides();

        if (reward == null)
            return null;

        return reward.build(source);
    }

    public static RewardCurrency get_reward(TierType tier_type, CurrencyType currency_type, RewardSource source)
    {
        if (tier_type == TierType.Invalid || tier_type == TierType.None || currency_type == CurrencyType.Invalid || source == RewardSource.Invalid)
            return null;

        RewardTierDefinition definition = ManagerSingleton<RewardManager>.Data.m_definitions.find(x => x.TierType == tier_type);
        if (definition == null)
            return null;

        RewardCurrency reward = definition.get_reward(currency_type);
        if (reward == null)
            return null;

        // The as cast yields null if the built reward is not a currency reward.
        return reward.build(source) as RewardCurrency;
    }

    public static RewardCurrency get_reward(CurrencyType currency_type, RewardSource source)
    {
        if (currency_type == CurrencyType.Invalid || source == RewardSource.Invalid)
            return null;

        // Tiers are tried in array order. The first tier with a nonzero-weight entry for this
        // currency supplies the reward.
        foreach (RewardTierDefinition definition in ManagerSingleton<RewardManager>.Data.m_definitions)
        {
            RewardCurrency reward = get_reward(definition.TierType, currency_type, source);
            if (reward != null)
                return reward;
        }

        return null;
    }

    /// <summary>
    /// Fixed sequence of seven entries. Premium, TokenProfitBoost and TokenGachaBronze each appear
    /// twice and Soft once.
    /// </summary>
    public static readonly CurrencyType[] PRESET_REWARDS = new CurrencyType[]
    {
        CurrencyType.TokenGachaBronze,
        CurrencyType.Premium,
        CurrencyType.TokenProfitBoost,
        CurrencyType.Soft,
        CurrencyType.Premium,
        CurrencyType.TokenProfitBoost,
        CurrencyType.TokenGachaBronze,
    };
}

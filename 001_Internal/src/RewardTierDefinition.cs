/*
 * Holds one tier's weighted animal and currency rewards and picks from them. A random pick is a
 * two-stage weighted draw. One candidate is drawn from the currencies, filtered by an optional
 * blacklist, and one from the animals. One of those two is then drawn by weight. In animal mode,
 * the animal pool is tried alone before falling back to that draw. The combined list used for
 * probability info is built lazily and kept in m_all_rewards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class RewardTierDefinition : DefinitionBase
{
    [SerializeField]
    private TierType m_tier_type = TierType.Invalid;

    [SerializeField]
    private RewardAnimal[] m_animals;
    [SerializeField]
    private RewardCurrency[] m_rewards;
    RewardBase[] m_all_rewards;

    public override string DisplayName { get { return EnumCache.TIER_TYPE[m_tier_type]; } }
    public override int SortWeight     { get { return (int)m_tier_type;                 } set { } }
    public TierType TierType           { get { return m_tier_type;                      } }
    public override string UniqueID    { get { return EnumCache.TIER_TYPE[m_tier_type]; } }

    public string get_probability_info(bool hide_zero_weights = true)
    {
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
            return string.Empty;

        // The combined array is built on first use, animals before currencies, and reused
        // afterwards.
        if (m_all_rewards.is_null_or_empty())
        {
            List<RewardBase> rewards = new List<RewardBase>(m_animals.Length + m_rewards.Length);
            for (int i = 0; i < m_animals.Length; i++)
                rewards.Add(m_animals[i]);
    
            for (int i = 0; i < m_rewards.Length; i++)
                rewards.Add(m_rewards[i]);
      
            m_all_rewards = rewards.ToArray();
        }

        return ZooHelper.get_probability_info(m_all_rewards, hide_zero_weights);
    }

    public RewardBase get_random_reward()
    {
        return get_random_reward(null, false);
    }

    public RewardBase get_random_reward(bool is_animal)
    {
        return get_random_reward(null, is_animal);
    }

    public RewardBase get_random_reward(List<CurrencyType> blacklist, bool is_animal)
    {
        if (is_animal)
        {
            // If this draw returns null, animal mode falls through to the mixed draw below.
            RewardAnimal animal_reward = WeightedObjectHelper.get_random_weighted_entry(m_animals);
            if (animal_reward != null)
                return animal_reward;
        }

        //Filter currency rewards if necessary
        //Always grabbing these currency rewards to offset any bias towards animals for new players
        RewardCurrency[] currencies = ZooHelper.is_null_empty(blacklist) ? m_rewards : m_rewards.find_all(x => blacklist.IndexOf(x.CurrencyType) < 0);
        
        // The outer draw weighs the drawn currency against the drawn animal, using each
        // candidate's own weight.
        RewardBase[] rewards = new RewardBase[]
        {
            WeightedObjectHelper.get_random_weighted_entry(currencies),
            WeightedObjectHelper.get_random_weighted_entry(m_animals),
        };

        return WeightedObjectHelper.get_random_weighted_entry(rewards);
    }

    public RewardCurrency get_reward(CurrencyType currency_type)
    {
        // While GrasslandMeadow is the highest unlocked Earth habitat, profit boost tokens are
        // swapped for Soft currency.
        if (currency_type == CurrencyType.TokenProfitBoost)
        {
            if (HabitatManager.get_max_habitat_unlocked(LineageType.Earth) == HabitatType.GrasslandMeadow)
                currency_type = CurrencyType.Soft;
        }

        WeightedObjectHelper.cache_weights(m_rewards);
        // An entry whose cached weight is zero counts as absent, so a disabled currency returns
        // null.
        return m_rewards.find(x => x.CurrencyType == currency_type && x.Weight != 0);
    }

    public RewardBase get_reward(string unique_id)
    {
        if (string.IsNullOrEmpty(unique_id))
            return null;

        RewardBase reward = null;

        // Animals are searched first, so an ID found in both pools resolves to the animal.
        reward = m_animals.find(x => x.UniqueID == unique_id);
        if (reward != null)
            return reward;

        return m_rewards.find(x => x.UniqueID == unique_id);
    }
}

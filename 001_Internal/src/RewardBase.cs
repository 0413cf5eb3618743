/*
 * Base for reward templates that carry a weight and tier and are built into fresh claimable
 * copies. build<T> creates the copy and copies source, weight and tier, adding a festival currency
 * bonus while festivals are active; subclasses then copy their own fields and set IsBuilt. claim
 * works once per built copy, and the static combine merges matching rewards in a list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public abstract class RewardBase : DefinitionBase, IWeightedObject
{
    [SerializeField] protected int m_weight = 0;
    [SerializeField] protected TierType m_tier_type = TierType.Invalid;

    public static event Action<RewardBase> on_reward_claim_event;

    public CurrencyDelta CurrencyFestivalDelta { get; protected set; }
    public RewardSource RewardSource { get; protected set; }
    public int Weight { get; protected set; }
    public bool IsBuilt { get; protected set; }
    public bool IsClaimed { get; protected set; }
    public bool IsQuest { get { return EnumHelper.is_quest(RewardSource); } }
    public override int SortWeight { get { return m_weight; } set { } }
    public TierType TierType { get { return m_tier_type; } }
    public override string UniqueID { get { return null; } }

    protected RewardBase() : base()
    {
        
    }

    public virtual RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        return null;
    }

    public T build<T>(RewardSource source, bool has_bonus_currency_festival = true) where T : RewardBase, new()
    {
        if(source == RewardSource.Invalid) return null;

        // Weight is the runtime weight, so the copy reflects cache_weight only if that ran on this
        // template.
        T reward = new T() { RewardSource = source, Weight = Weight, m_tier_type = m_tier_type, m_weight = m_weight };
        if(has_bonus_currency_festival && FestivalManager.FeatureState == FeatureState.Active)
        {
            reward.CurrencyFestivalDelta = FestivalManager.get_currency_festival(this);
        }
        return reward;
    }

    public virtual void cache_weight()
    {
        Weight = m_weight;
    }

    public virtual bool claim()
    {
        if(!IsBuilt) return false;
        if(IsClaimed) return false;

        // The reward is marked claimed before the bonus is paid and the event is raised, so
        // listeners see a claimed reward.
        IsClaimed = true;
        if(CurrencyFestivalDelta != null) CurrencyManager.add_amount(CurrencyFestivalDelta);
        if(on_reward_claim_event != null) on_reward_claim_event(this);
        return true;
    }

    public virtual bool combine(RewardBase other, out RewardBase result)
    {
        result = null;
        return false;
    }

    public static void combine(RewardBase reward, ref List<RewardBase> list)
    {
        // A null list is created here. The reward merges into the first entry whose combine
        // accepts it and replaces that entry; otherwise it is appended. The base combine accepts
        // nothing, so types that do not override it are always appended.
        if(list == null) list = new List<RewardBase>(3);

        for(int i = 0; i < list.Count; ++i)
        {
            RewardBase result;
            if (list[i].combine(reward, out result))
            {      
                list[i] = result;
                return;
            }
        }
        list.Add(reward);
    }

    public static void combine(IList<RewardBase> rewards, ref List<RewardBase> list)
    {
        for (int i = 0; i < rewards.Count; ++i) combine(rewards[i], ref list);
    }

    protected virtual void clamp_tier_type()
    {
        // Any value outside the five listed tiers, Invalid included, becomes Bronze.
        switch (m_tier_type)
        {
             case TierType.Bronze:
             case TierType.Silver: 
             case TierType.Gold: 
             case TierType.Platinum:
             case TierType.Global: 
                 break;
             default: m_tier_type = TierType.Bronze; break;
        }
    }
}

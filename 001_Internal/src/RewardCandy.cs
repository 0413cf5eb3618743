/*
 * Rewards an amount of candy whose level is chosen at build time relative to the highest merge
 * level on the board. The built copy creates the candy boxes when claimed.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardCandy : RewardBase
{
    [SerializeField] private int m_amount = 0;
    [SerializeField] private int m_level_delta = 0;

    public int Level { get; private set; }
    public CandyDefinition Definition { get; private set; }
    
    public int Amount { get { return m_amount; } }
    public override string DisplayName { get { return Localization.Get(m_amount == 1 ? "DISPLAY_NAME_CANDY" : "DISPLAY_NAME_PLURAL_CANDY"); } }
    public int LevelDelta { get { return m_level_delta; } }
    public override string UniqueID { get { return m_unique_id; } }

    public RewardCandy() : base()
    {
        
    }

    public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        RewardCandy reward = build<RewardCandy>(source, has_bonus_currency_festival);
        reward.m_amount = m_amount;
        reward.m_level_delta = m_level_delta;
        reward.build_candy();
        reward.IsBuilt = true;

        return reward;
    }

    public override bool claim()
    {
        if(!IsBuilt) return false;
        if(IsClaimed) return false;

        // Uses the Definition fixed when the copy was built, not the board's current state.
        BoardManager.create_candy_box(Definition, m_amount, CandySource.Reward);
        return base.claim();
    }

    public override bool combine(RewardBase other, out RewardBase result)
    {
        result = null;
        RewardCandy reward_candy = other as RewardCandy;
        // Only rewards with the same tier and level offset merge; amounts add and the lower weight
        // is kept.
        if(reward_candy == null || reward_candy.m_tier_type != m_tier_type || reward_candy.m_level_delta != m_level_delta) return false;

        result = new RewardCandy() { m_tier_type = m_tier_type, m_weight = Mathf.Min(m_weight, reward_candy.m_weight),
            m_amount = m_amount + reward_candy.m_amount, m_level_delta = m_level_delta };
        return true;
    }

    private void build_candy()
    {
        // Offset from the current maximum and clamped to valid candy levels: with a maximum of 7,
        // an offset of -2 gives level 5 and an offset of -10 gives 1.
        Level = Mathf.Clamp(BoardManager.MaxMergeLevelAvailable + m_level_delta, 1, CandyManager.NumCandyDefinitions);
        Definition = CandyManager.get_definition(Level);
    }
}

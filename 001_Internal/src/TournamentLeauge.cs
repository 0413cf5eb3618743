using System;

/*
Simple defintion of the leagues in the game for tournaments.
These specify profit bounds, the type of person you get ( silver, gold, platinum )
and what rewards are handed out at the end.
Rewards are based on percentiles
*/

[System.Serializable]
public class TournamentLeauge : DefinitionBase
{
    [UnityEngine.SerializeField]
    private TierType m_tier_type = TierType.Invalid;
    public TierType TierType { get { return m_tier_type; } }

    [UnityEngine.SerializeField]
    private SubTier m_sub_tier = SubTier.Invalid;
    public SubTier SubTier { get { return m_sub_tier; } }

    /// <summary>
    /// Valid leagues run from the silver tier through Platinum and need a sub-tier of at least
    /// _01.
    /// </summary>
    public bool IsValid { get { return ( (int)TierType >= (int)TierType.Silver && (int)TierType <= (int)TierType.Platinum && (int)SubTier >= (int)SubTier._01 ); } }

    [UnityEngine.SerializeField]
    private double m_profit_min = 0;
    public double ProfitMin { get { return m_profit_min; } }

    [UnityEngine.SerializeField]
    private double m_profit_max = 0;
    public double ProfitMax { get { return m_profit_max; } }
    
    [UnityEngine.SerializeField]
    private TournamentReward[] m_tournament_rewards = null;
    public TournamentReward[] TournamentRewards { get { return m_tournament_rewards; } }

    public override string DisplayName { get { return base.DisplayName; } }
    private int m_sort_weight = 0;
    /// <summary>
    /// Sort weight is the exponent of the upper profit bound, computed once; a result of 0 or less
    /// is recomputed on each read.
    /// </summary>
    public override int SortWeight { get { if (m_sort_weight <= 0) m_sort_weight = MathHelperZoo.get_exponent(m_profit_max); return m_sort_weight; } set { } }

    public void build_rewards()
    {
        for( int i = 0; i < m_tournament_rewards.Length; ++i )
            m_tournament_rewards[ i ].build();
    }

    public bool contains_profit( double profit_per_second )
    {
        // Ranges are half-open, so a profit equal to one league's max falls into the next league.
        return profit_per_second >= m_profit_min && profit_per_second < m_profit_max;
    }

    public TournamentReward get_reward( Percentile percentile )
    {
        for( int i = 0; i < m_tournament_rewards.Length; ++i )
        {
            var tr = m_tournament_rewards[ i ];
            // The first reward whose percentile matches is returned; null means no prize for that
            // place.
            if( tr.Percentile == percentile )
                return tr;
        }
        return null;
    }
}

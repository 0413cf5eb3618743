/*
 * Groups a tournament's leagues and its animal pool, and finds a league either by profit range or
 * by tier and sub-tier. Reward lookups go through get_league by tier and sub-tier, then through
 * that league's percentile search. When no league matches, a single-reward lookup returns null and
 * a reward list returns an empty array. build_rewards forwards to every league, which builds each
 * of its rewards.
 */
using System;
using UnityEngine;

/*
The set of leagues that people begin in for 
a particular tournament.
*/

[System.Serializable]
public class TournamentDefinition : DefinitionLineageSpecific
{
    [SerializeField]
    private TournamentAnimalPool m_tournament_animals = null;
    [SerializeField]
    private TournamentLeauge[] m_tournament_leagues = null;

    public void build_rewards()
    {
        for (int i = 0; i < m_tournament_leagues.Length; ++i)
            m_tournament_leagues[i].build_rewards();
    }

    public TournamentLeauge get_league( double profit_per_second )
    {
        for (int i = 0; i < m_tournament_leagues.Length; ++i)
        {
            var lg = m_tournament_leagues[i];
            // Leagues are checked in array order. The first whose [min, max) range holds the
            // profit is returned, and a profit outside every range gives null.
            if( lg.contains_profit( profit_per_second ) )
                return lg;
        }
        return null;
    }

    public TournamentLeauge get_league( TierType tier_type, SubTier sub_tier )
    {
        for (int i = 0; i < m_tournament_leagues.Length; ++i)
        {
            var lg = m_tournament_leagues[i];
            if( lg.TierType == tier_type && lg.SubTier == sub_tier )
                return lg;
        }
        return null;
    }

    public AnimalDefinition get_random_animal_definition( Percentile percentile )
    {
        return m_tournament_animals.get_random_animal_definition( percentile );
    }

    public TournamentReward get_reward( TournamentLeauge league, Percentile percentile )
    {
        if( league == null )
            return null;
        // Looks the league up again by tier and sub-tier, so the rewards come from this
        // definition's league with that pair.
        return get_reward( league.TierType, league.SubTier, percentile );
    }
    
    public TournamentReward get_reward( TierType tier_type, SubTier sub_tier, Percentile percentile )
    {
        var league = get_league( tier_type, sub_tier );
        if( league == null )
            return null;
        return league.get_reward( percentile );
    }
    
    public TournamentReward[] get_rewards( TournamentLeauge league )
    {
        // A null league gives the shared empty array rather than null.
        if( league == null )
            return TournamentReward.EMPTY_ARRAY;
        
        return get_rewards( league.TierType, league.SubTier );
    }

    public TournamentReward[] get_rewards( TierType tier_type, SubTier sub_tier )
    {
        var league = get_league( tier_type, sub_tier );
        if( league == null )
            return TournamentReward.EMPTY_ARRAY;
        
        return league.TournamentRewards;
    }
}

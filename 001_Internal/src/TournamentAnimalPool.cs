/*
 * Maps each Percentile to a bucket of weighted animal rewards and returns a random animal
 * definition from the matching bucket. Only the first bucket with the requested percentile is
 * used. A missing bucket or an empty draw returns null.
 */
using System;
using UnityEngine;

/*
Definition to split up animals possible in tournament into
buckets representing 1st etc place
*/

[System.Serializable]
public class TournamentAnimalPool
{
    [SerializeField]
    private Puddle[] m_puddles = null;

    public AnimalDefinition get_random_animal_definition( Percentile percentile )
    {
        for (int i = 0; i < m_puddles.Length; ++i)
        {
            var puddle = m_puddles[i];
            if (puddle.Percentile == percentile)
                return puddle.get_random_animal_definition();
        }
        return null;
    }

    [System.Serializable]
    private class Puddle : DefinitionBase
    {
        [SerializeField]
        private Percentile m_percentile = Percentile.Invalid; 
        public Percentile Percentile { get { return m_percentile; } }

        [SerializeField]
        private RewardAnimal[] m_animals = null;

        public override string DisplayName { get { return Localization.Get( StringCache.KEYS_DISPLAY_NAME_PERCENTILE[ m_percentile ] ); } }
        public override int SortWeight { get { return (int)m_percentile; } set { } }

        public AnimalDefinition get_random_animal_definition()
        {
            RewardAnimal animal = WeightedObjectHelper.get_random_weighted_entry(m_animals);
            // A null draw gives null rather than a definition.
            return animal != null ? animal.Definition : null;
        }
    }
}

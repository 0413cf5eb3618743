/*
 * Holds one animal category's weight for weighted picks. Weight changes only when cache_weight
 * runs, after WeightBonus or egg-chance perks change.
 */
using System;

public class AnimalCategoryWeight : IWeightedObject {
	public Int32 Weight { get; private set; }
	public Int32 WeightBonus { get; set; }
	public AnimalCategory AnimalCategory { get { return m_animal_category; } }

	private Int32 m_weight;
	private AnimalCategory m_animal_category = AnimalCategory.Invalid;

	public AnimalCategoryWeight(AnimalCategory animal_category, Int32 weight) {
		m_animal_category = animal_category;
		Weight = m_weight = weight;
		WeightBonus = 0;
	}

	public void cache_weight() {
		Weight = m_weight + WeightBonus;
		Double changeInOdds = PerkManager.get_total_value(PerkType.EggChance, m_animal_category);
		if (changeInOdds > 1.0) {
			// Base 10, bonus 2 and perk 1.5 give 18. A perk of 1 or less leaves 12.
			Weight = (Int32)(Weight * changeInOdds);
		}
	}
}

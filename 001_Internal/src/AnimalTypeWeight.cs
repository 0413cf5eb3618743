using System;

/// <summary>
/// An animal type that an egg may hatch, with its draw weight; the bonus is added before the
/// EggChance perk scales it.
/// </summary>
public class AnimalTypeWeight : IWeightedObject {
	public Int32 Weight { get; private set; }
	public Int32 WeightBonus { get; set; }
	public AnimalType AnimalType { get { return m_animal_type; } }

	private Int32 m_weight;
	private AnimalType m_animal_type = AnimalType.Invalid;

	public AnimalTypeWeight(AnimalType animal_type, Int32 weight) {
		m_animal_type = animal_type;
		Weight = m_weight = weight;
		WeightBonus = 0;
	}

	/// <summary>
	/// Call after changing WeightBonus; the scaled result is truncated to an integer.
	/// </summary>
	public void cache_weight() {
		Weight = m_weight + WeightBonus;
		Double changeInOdds = PerkManager.get_total_value(PerkType.EggChance, m_animal_type);
		if (changeInOdds > 1.0) {
			Weight = (Int32)(Weight * changeInOdds);
		}
	}
}

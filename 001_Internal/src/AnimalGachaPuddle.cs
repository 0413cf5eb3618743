/*
 * Groups the gacha entries of one rarity by lineage and works out how much weight that rarity
 * group gets on the current spin. The constructor buckets the entries once per lineage type, and
 * entries whose lineage is Invalid go into every bucket. calculate_weight gathers spin state from
 * AnimalGachaManager and Statistics into a WeightFactors value, which applies a rarity-five
 * cooldown and a decay for repeated minimum-rarity results. It then returns zero if the current
 * lineage has no weighted entries. cache_weight stores that result in Weight, and
 * get_random_weighted_entry picks from the current lineage's bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// This class holds a group (puddle) of weighted gacha entries.
public class AnimalGachaPuddle : IWeightedObject {
	private const int GACHA_THRESHOLD_RARITY_FIVE_BRONZE = 20;
	private const int GACHA_THRESHOLD_RARITY_FIVE_SILVER = 15;
	private const int GACHA_THRESHOLD_RARITY_FIVE_GOLD = 10;

	/// <summary>
	/// Maps each lineage type to the entries of this puddle's rarity that may appear for it; it is
	/// built once in the constructor and never changed.
	/// </summary>
	private Dictionary<LineageType, AnimalGachaEntry[]> m_entries_per_lineage;

	public AnimalGachaPuddle(Rarity rarity, AnimalGachaEntry[] entries) {
		// Set first because is_match, used by the filter below, compares each entry's rarity with
		// this property.
		Rarity = rarity;

		LineageType[] lineage_types = EnumList.LINEAGE_TYPE;
		m_entries_per_lineage = new Dictionary<LineageType, AnimalGachaEntry[]>(lineage_types.Length - 1);
		for (int i = 0; i < lineage_types.Length; ++i) {
			LineageType lineage_type = lineage_types[i];
			m_entries_per_lineage.Add(lineage_type, Array.FindAll(entries, x => is_match(x, lineage_type)));
		}
	}

	public Rarity Rarity { get; private set; }
	public int Weight { get; private set; }

	/// <summary>
	/// Weight is a snapshot of the manager's state at call time, so it must be refreshed after that
	/// state changes.
	/// </summary>
	public void cache_weight() {
		AnimalGachaWeightReason _;
		Weight = calculate_weight(out _);
	}

	public int calculate_weight(out AnimalGachaWeightReason reason) {
		TierType spinType = AnimalGachaManager.CurrentSpinType;
		int weight = new WeightFactors() {
			DecayConsecutiveRarity_01 = AnimalGachaManager.DecayConsecutiveRarity_01,
			DecayConsecutiveRarity_03 = AnimalGachaManager.DecayConsecutiveRarity_03,
			NextValidLifetimeSpinsRarity_05_Bronze = AnimalGachaManager.NextValidLifetimeSpinsRarity_05_Bronze,
			NextValidLifetimeSpinsRarity_05_Silver = AnimalGachaManager.NextValidLifetimeSpinsRarity_05_Silver,
			NextValidLifetimeSpinsRarity_05_Gold = AnimalGachaManager.NextValidLifetimeSpinsRarity_05_Gold,
			NumConsecutiveRarity_01 = AnimalGachaManager.NumConsecutiveRarity_01,
			NumConsecutiveRarity_03 = AnimalGachaManager.NumConsecutiveRarity_03,

			LifetimeSpins = Statistics.get_num_gacha_spins(AnimalGachaManager.CurrentLineageType),
			Rarity = Rarity,
			RarityMin = AnimalGachaManager.get_rarity_min(spinType),
			SpinType = spinType,
			WeightBase = AnimalGachaManager.get_weight_base(spinType, Rarity),
			WeightBaseTotal = AnimalGachaManager.get_weight_base_total(spinType),
		}.calculate_weight(out reason);

		// Do not return a weight if we have no valid candidates for this lineage type.
		if (!m_entries_per_lineage.ContainsKey(AnimalGachaManager.CurrentLineageType)) {
			reason |= AnimalGachaWeightReason.Empty;
			return 0;
		}

		AnimalGachaEntry[] entries = m_entries_per_lineage[AnimalGachaManager.CurrentLineageType];
		// A positive weight from the factors is still replaced by zero here, and Empty is added to
		// any cooldown or decay reasons already set.
		if (entries == null || entries.Length == 0 || entries.get_total_weight() == 0) {
			reason |= AnimalGachaWeightReason.Empty;
			return 0;
		}

		return weight;
	}

	/// <summary>
	/// Returns null only when the lineage has no key; an existing but empty bucket is passed on to
	/// the picker as is.
	/// </summary>
	public AnimalGachaEntry get_random_weighted_entry() {
		LineageType lineage_type = AnimalGachaManager.CurrentLineageType;
		if (!m_entries_per_lineage.ContainsKey(lineage_type)) {
			return null;
		}
		return m_entries_per_lineage[lineage_type].get_random_weighted_entry<AnimalGachaEntry>();
	}

	/// <summary>
	/// An entry with lineage Invalid matches every lineage, as long as its rarity equals this
	/// puddle's.
	/// </summary>
	private bool is_match(AnimalGachaEntry entry, LineageType lineage_type) {
		AnimalDefinition definition = entry.Definition;
		return definition.Rarity == Rarity && (definition.LineageType == lineage_type || definition.LineageType == LineageType.Invalid);
	}

	public struct WeightFactors {
		public float DecayConsecutiveRarity_01;
		public float DecayConsecutiveRarity_03;
		public int NextValidLifetimeSpinsRarity_05_Bronze;
		public int NextValidLifetimeSpinsRarity_05_Silver;
		public int NextValidLifetimeSpinsRarity_05_Gold;
		public int NumConsecutiveRarity_01;
		public int NumConsecutiveRarity_03;

		public int LifetimeSpins;
		public Rarity Rarity;
		public Rarity RarityMin;
		public TierType SpinType;
		public int WeightBase;
		public int WeightBaseTotal;

		public int calculate_weight() {
			AnimalGachaWeightReason _;
			return calculate_weight(out _);
		}

		public int calculate_weight(out AnimalGachaWeightReason reason) {
			reason = AnimalGachaWeightReason.None;
			int weight = WeightBase;

			// Cooldown logic.
			if (Rarity == global::Rarity._05) {
				// For example, on a Silver spin with LifetimeSpins 12 and a Silver threshold of
				// 15, the weight becomes 0. At 15 spins or more, the base weight is kept.
				if (
					(SpinType == TierType.Bronze && LifetimeSpins < NextValidLifetimeSpinsRarity_05_Bronze) ||
					(SpinType == TierType.Silver && LifetimeSpins < NextValidLifetimeSpinsRarity_05_Silver) ||
					(SpinType == TierType.Gold && LifetimeSpins < NextValidLifetimeSpinsRarity_05_Gold)
				) {
					reason |= AnimalGachaWeightReason.IsOnCooldownRarity_05;
					weight = 0;
				}
			}

			// Decay logic.
			float weight_percent = 0;
			// Decay applies only when this rarity is the spin's minimum rarity, and only for
			// rarities _01 and _03.
			if (RarityMin == Rarity) {
				switch (Rarity) {
				case global::Rarity._01: weight_percent = NumConsecutiveRarity_01 * DecayConsecutiveRarity_01; break;
				case global::Rarity._03: weight_percent = NumConsecutiveRarity_03 * DecayConsecutiveRarity_03; break;
				}
			}

			if (weight_percent > 0) {
				reason |= AnimalGachaWeightReason.Decay;
				int weight_total = WeightBaseTotal;
				// The reduction is a share of the total base weight, not of this rarity's own
				// weight. For example, a total of 1000, 3 consecutive results and a decay of 0.05
				// give 150, so a base of 600 drops to 450. The result is clamped at 0.
				int weight_reduction_decay = Mathf.RoundToInt(weight_total * weight_percent);
				weight = Mathf.Max(0, weight - weight_reduction_decay);
			}

			return weight;
		}
	}
}

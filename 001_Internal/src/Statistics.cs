/*
 * Stores gameplay and currency statistics as counters in SaveSystem and provides getters that read
 * them or add them up. setup subscribes handlers to game events, then fills dictionaries that map
 * enum values (lineage, currency, habitat, egg, animal category, animal type, tier) to save-key
 * strings, and runs patch last. Each event handler turns one event into counter changes through
 * increment_value, which reads the stored value, adds a delta and writes the result back. Getters
 * read one key with a default of 0, or loop over enum lists and add up the keys they visit, and
 * get_statistic maps a StatisticType to one of those reads. Two in-memory caches keep the
 * max-level animal type and the most profitable habitat per lineage, next to their saved keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Every key table below starts empty. Indexing a table before setup has filled it throws
/// KeyNotFoundException, so setup must run before any getter or handler that uses a built key.
/// </summary>
public static class Statistics {
	// public method
	public static void setup() {
		add_listeners();

		// Currency keys must exist before patch runs, because patch reads the Perk entries of
		// these tables.
		build_save_keys_currency();
		build_save_keys_eggs();
		build_save_keys_percentile();
		build_save_keys_quest();
		// Every entry of EnumList.LINEAGE_TYPE gets keys, including the one at index 0. The
		// lineage's cached name is appended so keys differ per lineage: a lineage string "X" gives
		// "Statistics::MaxLevelAnimalX".
		for(int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i) {
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			string lineage_string = EnumCache.LINEAGE_TYPE[lineage_type];

			// The same base, stem and lineage-string pattern is used for every per-lineage key
			// below, so two stems must never produce the same text for different lineages.
			SAVE_KEY_MAX_LEVEL_ANIMAL[lineage_type] = string.Format("{0}MaxLevelAnimal{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_MAX_LEVEL_ANIMAL_TYPE[lineage_type] = string.Format("{0}MaxLevelAnimalType{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_MAX_PROFIT_HABITAT_TYPE[lineage_type] = string.Format("{0}MaxProfitHabitatType{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL[lineage_type] = string.Format("{0}NumAnimalLevelsTotal{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED[lineage_type] = string.Format("{0}NumAnimalsAcquired{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_ANIMALS_LEVEL_UP[lineage_type] = string.Format("{0}NumAnimalsLevelUp{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_ANIMALS_UNLOCKED[lineage_type] = string.Format("{0}NumAnimalsUnlocked{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_GACHA_SPINS[lineage_type] = string.Format("{0}NumGachaSpins{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_PROFIT_BOOST[lineage_type] = string.Format("{0}NumProfitBoost{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_PROFIT_BOOST_BONUS[lineage_type] = string.Format("{0}NumProfitBoostBonus{1}", SAVE_KEY_BASE, lineage_string);
			SAVE_KEY_NUM_LUCKY_EVENTS_COLLECTED[lineage_type] = string.Format("{0}NumLuckyEventsCollected{1}", SAVE_KEY_BASE, lineage_string);

			// The inner per-category, per-type and per-tier tables for this lineage are created
			// here, before build_save_keys_tier_type and build_save_keys_animal write into them.
			// Calling those helpers first would index a lineage entry that does not exist yet.
			SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_CATEGORY[lineage_type] = new Dictionary<AnimalCategory, string>(EnumEqualityComparer<AnimalCategory>.m_instance);
			SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_TYPE[lineage_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_CATEGORY[lineage_type] = new Dictionary<AnimalCategory, string>(EnumEqualityComparer<AnimalCategory>.m_instance);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE[lineage_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE_FANCY[lineage_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_CATEGORY[lineage_type] = new Dictionary<AnimalCategory, string>(EnumEqualityComparer<AnimalCategory>.m_instance);
			SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_TYPE[lineage_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_CATEGORY[lineage_type] = new Dictionary<AnimalCategory, string>(EnumEqualityComparer<AnimalCategory>.m_instance);
			SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_TYPE[lineage_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_GACHA_SPINS_TYPE[lineage_type] = new Dictionary<TierType, string>(EnumEqualityComparer<TierType>.m_instance);
			SAVE_KEY_NUM_TIER_TYPE_UNLOCK[lineage_type] = new Dictionary<TierType, string>(EnumEqualityComparer<TierType>.m_instance);

			// The lineage string is passed down so the nested keys share the same lineage suffix
			// as the flat keys built above.
			build_save_keys_tier_type(lineage_type, lineage_string);
			build_save_keys_animal(lineage_type, lineage_string);
		}

		// patch runs last because it needs SAVE_KEY_CURRENCY_ACQUIRED, SAVE_KEY_CURRENCY_MAX and
		// SAVE_KEY_CURRENCY_SPENT to already hold entries for CurrencyType.Perk.
		patch();
	}
	/// <summary>
	/// Reports whether a statistic can be read without a lineage. It is called directly, or by
	/// is_statistic_supported when the lineage is LineageType.Invalid. Soft currency and profit
	/// statistics are not listed, because their currency type depends on a lineage.
	/// </summary>
	public static bool is_statistic_supported_globaly(StatisticType statistic_type) {
		switch(statistic_type) {
		// lineage
		case StatisticType.AnimalLevelsTotal:			                return true;
		case StatisticType.AnimalLevelsTotalByCategory:                 return true;
		case StatisticType.AnimalLevelsTotalByType:		                return true;
		case StatisticType.AnimalsAcquired:		                        return true;
		case StatisticType.AnimalsLeveledUp:		                    return true;
		case StatisticType.AnimalsLeveledUpByCategory:                  return true;
		case StatisticType.AnimalsLeveledUpByType:		                return true;
		case StatisticType.AnimalsUnlocked:		                        return true;
		case StatisticType.NumQuestsComplete:                           return true;
		case StatisticType.NumRewardCrates:                             return true;
		case StatisticType.NumRewardCratesGold:                         return true;
		case StatisticType.NumVideosCompleted:                          return true;
		case StatisticType.SecondsInGame:                               return true;
		case StatisticType.SecondsSinceInstall:                         return true;
		case StatisticType.Session:                                     return true;
		case StatisticType.CollectedLuckyEvents:						return true;
		// currency
		case StatisticType.AcquiredCurrencyPremium:						return true;
		case StatisticType.SpentCurrencyPremium:						return true;
		case StatisticType.CurrentCurrencyPremium:						return true;
		case StatisticType.MaxCurrencyPremium:							return true;

		// nothing found
		default:														return false;
		}
	}
	/// <summary>
	/// An Invalid lineage falls back to the global list. For a real lineage, the list adds soft
	/// currency, profit multiplier and profit-per-second statistics, and drops the quest, crate,
	/// video, time and session counts. For example, NumQuestsComplete is supported globally but not
	/// per lineage.
	/// </summary>
	public static bool is_statistic_supported(LineageType lineage_type, StatisticType statistic_type) {
		if(lineage_type == LineageType.Invalid) {
			return is_statistic_supported_globaly(statistic_type);
		}

		switch(statistic_type) {
		// lineage
		case StatisticType.AnimalLevelsTotal:			                return true;
		case StatisticType.AnimalLevelsTotalByCategory:                 return true;
		case StatisticType.AnimalLevelsTotalByType:		                return true;
		case StatisticType.AnimalsAcquired:		                        return true;
		case StatisticType.AnimalsLeveledUp:		                    return true;
		case StatisticType.AnimalsLeveledUpByCategory:                  return true;
		case StatisticType.AnimalsLeveledUpByType:		                return true;
		case StatisticType.AnimalsUnlocked:		                        return true;
		case StatisticType.CollectedLuckyEvents:                        return true;
		// profit/currency
		case StatisticType.AcquiredCurrencyPremium:						return true;
		case StatisticType.AcquiredCurrencySoft:						return true;
		case StatisticType.AcquiredProfitMultiplier:					return true;
		case StatisticType.SpentCurrencyPremium:						return true;
		case StatisticType.SpentCurrencySoft:							return true;
		case StatisticType.SpentProfitMultiplier:						return true;
		case StatisticType.CurrentCurrencyPremium:						return true;
		case StatisticType.CurrentCurrencySoft:							return true;
		case StatisticType.CurrentProfitMultiplier:						return true;
		case StatisticType.CurrentProfitSoft:							return true;
		case StatisticType.MaxCurrencyPremium:							return true;
		case StatisticType.MaxCurrencySoft:								return true;
		case StatisticType.MaxProfitMultiplier:							return true;
		case StatisticType.MaxProfitSoft:								return true;
		// nothing found
		default:														return false;
		}
	}
	/// <summary>
	/// Lineage-free read. Current premium currency comes from CurrencyManager, acquired, max and
	/// spent amounts come from the currency keys, animal counts are totals over all lineages, and
	/// the remaining counters come from the properties at the end of the class. A type with no case
	/// returns 0, which looks the same as a counter that is zero.
	/// </summary>
	public static double get_statistic(StatisticType statistic_type) {
		switch(statistic_type) {
		// premium currency
		case StatisticType.CurrentCurrencyPremium:						return CurrencyManager.get_amount(CurrencyType.Premium);
		case StatisticType.AcquiredCurrencyPremium:						return get_num_acquired(CurrencyType.Premium);
		case StatisticType.MaxCurrencyPremium:							return get_max_amount(CurrencyType.Premium);
		case StatisticType.SpentCurrencyPremium:						return get_num_spent(CurrencyType.Premium);
		// lucky events
		case StatisticType.CollectedLuckyEvents:						return get_num_lucky_events_collected();
		// lineage
		case StatisticType.AnimalLevelsTotal:							return get_num_animal_levels_total();
		case StatisticType.AnimalsAcquired:								return get_num_animals_acquired();
		case StatisticType.AnimalsLeveledUp:
		case StatisticType.AnimalsLeveledUpByCategory:
		case StatisticType.AnimalsLeveledUpByType:
		case StatisticType.AnimalsUnlocked:								return get_num_animals_unlocked();
		case StatisticType.NumQuestsComplete:							return NumQuestsComplete;
		case StatisticType.NumRewardCrates:								return NumRewardCrates;
		case StatisticType.NumRewardCratesGold:							return NumRewardCratesGold;
		case StatisticType.NumVideosCompleted:							return NumVideosCompleted;
		case StatisticType.SecondsInGame:								return Main.SecondsInGame;
		case StatisticType.SecondsSinceInstall:							return Main.SecondsSinceInstall;
		case StatisticType.Session:										return Main.Session;
		// nothing found
		default:														return 0;
		}
	}
	/// <summary>
	/// Lineage-specific read. The premium variants ignore the lineage and read the same keys as the
	/// global overload. Soft currency and profit multiplier resolve to the lineage's own currency
	/// type through EnumHelper. A type with no case returns 0.
	/// </summary>
	public static double get_statistic(LineageType lineage_type, StatisticType statistic_type) {
		switch(statistic_type) {
		case StatisticType.AcquiredCurrencyPremium:						return get_num_acquired(CurrencyType.Premium);
		case StatisticType.AcquiredCurrencyPremiumIAP:					return get_num_acquired(CurrencyType.PremiumIAP);
		case StatisticType.AcquiredCurrencyPremiumTapjoy:				return get_num_acquired(CurrencyType.PremiumTapjoy);
		case StatisticType.AcquiredCurrencyPremiumVideo:				return get_num_acquired(CurrencyType.PremiumVideo);
		case StatisticType.AcquiredCurrencySoft:						return get_num_acquired(EnumHelper.get_currency_type_soft(lineage_type));
		case StatisticType.AcquiredProfitMultiplier:					return get_num_acquired(EnumHelper.get_currency_type_profit_multiplier(lineage_type));
		case StatisticType.AnimalsAcquired:								return get_num_animals_acquired(lineage_type);
		case StatisticType.AnimalsUnlocked:								return get_num_animals_unlocked(lineage_type);
		case StatisticType.CollectedLuckyEvents:						return get_num_lucky_events_collected(lineage_type);
		case StatisticType.CurrentCurrencyPremium:						return CurrencyManager.get_amount(CurrencyType.Premium);
		case StatisticType.CurrentCurrencyPremiumIAP:					return CurrencyManager.get_amount(CurrencyType.PremiumIAP);
		case StatisticType.CurrentCurrencyPremiumTapjoy:				return CurrencyManager.get_amount(CurrencyType.PremiumTapjoy);
		case StatisticType.CurrentCurrencyPremiumVideo:					return CurrencyManager.get_amount(CurrencyType.PremiumVideo);
		case StatisticType.CurrentCurrencySoft:							return CurrencyManager.get_amount(EnumHelper.get_currency_type_soft(lineage_type));
		case StatisticType.CurrentProfitMultiplier:						return CurrencyManager.get_amount(EnumHelper.get_currency_type_profit_multiplier(lineage_type));
		case StatisticType.CurrentProfitSoft:							return get_current_profit_per_second(lineage_type);
		case StatisticType.MaxCurrencyPremium:							return get_max_amount(CurrencyType.Premium);
		case StatisticType.MaxCurrencyPremiumIAP:						return get_max_amount(CurrencyType.PremiumIAP);
		case StatisticType.MaxCurrencyPremiumTapjoy:					return get_max_amount(CurrencyType.PremiumTapjoy);
		case StatisticType.MaxCurrencyPremiumVideo:						return get_max_amount(CurrencyType.PremiumVideo);
		case StatisticType.MaxCurrencySoft:								return get_max_amount(EnumHelper.get_currency_type_soft(lineage_type));
		case StatisticType.MaxProfitMultiplier:							return get_max_amount(EnumHelper.get_currency_type_profit_multiplier(lineage_type));
		case StatisticType.MaxProfitSoft:								return HabitatManager.get_max_profit_per_second_no_timed_bonus(lineage_type);
		case StatisticType.SpentCurrencyPremium:						return get_num_spent(CurrencyType.Premium);
		case StatisticType.SpentCurrencyPremiumIAP:						return get_num_spent(CurrencyType.PremiumIAP);
		case StatisticType.SpentCurrencyPremiumTapjoy:					return get_num_spent(CurrencyType.PremiumTapjoy);
		case StatisticType.SpentCurrencyPremiumVideo:					return get_num_spent(CurrencyType.PremiumVideo);
		case StatisticType.SpentCurrencySoft:							return get_num_spent(EnumHelper.get_currency_type_soft(lineage_type));
		case StatisticType.SpentProfitMultiplier:						return get_num_spent(EnumHelper.get_currency_type_profit_multiplier(lineage_type));

		default:														return 0;
		}
	}
	/// <summary>
	/// Profit values are asked of HabitatManager at call time and are never stored here.
	/// </summary>
	public static double get_current_profit_per_second(LineageType lineage_type) {
		return HabitatManager.get_profit_per_second_no_timed_bonus(lineage_type);
	}
	public static int get_highest_level_animal(LineageType lineage_type) {
		return HabitatManager.get_highest_level_animal(lineage_type);
	}
	/// <summary>
	/// The highest amount ever held. update_currency writes it when a gain on a currency that is
	/// not maxed pushes Amount above the stored value. Reads 0 if it was never written.
	/// </summary>
	public static double get_max_amount(CurrencyType currency_type) {
		return SaveSystem.get_double(SAVE_KEY_CURRENCY_MAX[currency_type], 0.0);
	}
	/// <summary>
	/// Reads the cache first. The saved enum is loaded only when the lineage has no cache entry or
	/// the cached value is Invalid, so an Invalid result is read from SaveSystem again on every
	/// call. on_animal_level_changed_listener replaces the entry when it finds a more profitable
	/// habitat.
	/// </summary>
	public static HabitatType get_max_profit_per_second_habitat_type(LineageType lineage_type) {
		if(!s_max_profit_per_second_habitat_type.ContainsKey(lineage_type) || s_max_profit_per_second_habitat_type[lineage_type] == HabitatType.Invalid) {
			s_max_profit_per_second_habitat_type[lineage_type] = SaveSystem.get_enum(SAVE_KEY_MAX_PROFIT_HABITAT_TYPE[lineage_type], HabitatType.Invalid);
		}

		return s_max_profit_per_second_habitat_type[lineage_type];
	}
	/// <summary>
	/// The level half of the max-level record; update_max_level_animal writes it together with the
	/// animal type.
	/// </summary>
	public static int get_max_level_animal(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_MAX_LEVEL_ANIMAL[lineage_type], 0);
	}
	/// <summary>
	/// Same caching pattern as get_max_profit_per_second_habitat_type. update_max_level_animal
	/// keeps the cache and the saved key in step.
	/// </summary>
	public static AnimalType get_max_level_animal_type(LineageType lineage_type) {
		AnimalType animal_type = AnimalType.Invalid;
		if(!s_max_level_animal_type.TryGetValue(lineage_type, out animal_type) || animal_type == AnimalType.Invalid) {
			s_max_level_animal_type[lineage_type] = SaveSystem.get_enum(SAVE_KEY_MAX_LEVEL_ANIMAL_TYPE[lineage_type], AnimalType.Invalid);
		}

		return s_max_level_animal_type[lineage_type];
	}
	/// <summary>
	/// A null animal counts as 0. Otherwise the result is a total over all lineages for the
	/// animal's type, and the fancy flag is ignored.
	/// </summary>
	public static int get_num_acquired(Animal animal) {
		if(animal == null) {
			return 0;
		}

		return get_num_animals_acquired(animal.AnimalType, false);
	}
	public static int get_num_acquired(AnimalType animal_type, bool is_fancy = false) {
		return get_num_animals_acquired(animal_type, is_fancy);
	}
	/// <summary>
	/// Lifetime acquired total for the currency. update_currency adds to it, and patch_currency can
	/// overwrite it.
	/// </summary>
	public static double get_num_acquired(CurrencyType currency_type) {
		return SaveSystem.get_double(SAVE_KEY_CURRENCY_ACQUIRED[currency_type], 0.0);
	}
	/// <summary>
	/// Per-player-level currency counters are deleted by reset_level_stats whenever the player
	/// level changes, and a deleted key reads as 0.
	/// </summary>
	public static double get_num_acquired_this_player_level(CurrencyType currency_type) {
		return SaveSystem.get_double(SAVE_KEY_CURRENCY_ACQUIRED_THIS_PLAYER_LEVEL[currency_type], 0.0);
	}
	/// <summary>
	/// Total over all lineages. The Invalid lineage's counter is added first, then the loop adds
	/// entries from index 1 onward, so the loop never reads the entry at index 0 of
	/// EnumList.LINEAGE_TYPE.
	/// </summary>
	public static int get_num_animal_levels_total() {
		int value = get_num_animal_levels_total(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animal_levels_total(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	/// <summary>
	/// Lineage total of level differences, written by on_animal_level_changed_listener.
	/// </summary>
	public static int get_num_animal_levels_total(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL[lineage_type], 0);
	}
	/// <summary>
	/// The category and type variants index two tables, so both the lineage and the category or
	/// type must have had keys built in setup.
	/// </summary>
	public static int get_num_animal_levels_total(LineageType lineage_type, AnimalCategory animal_category) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_CATEGORY[lineage_type][animal_category], 0);
	}
	public static int get_num_animal_levels_total(LineageType lineage_type, AnimalType animal_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_TYPE[lineage_type][animal_type], 0);
	}
	/// <summary>
	/// Uses the same seed-then-loop summing as get_num_animal_levels_total, over the acquired
	/// counters.
	/// </summary>
	public static int get_num_animals_acquired() {
		int value = get_num_animals_acquired(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_acquired(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_animals_acquired(AnimalCategory animal_category) {
		int value = get_num_animals_acquired(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_acquired(EnumList.LINEAGE_TYPE[ii], animal_category); }
		return value;
	}
	public static int get_num_animals_acquired(AnimalType animal_type, bool is_fancy = false) {
		int value = get_num_animals_acquired(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_acquired(EnumList.LINEAGE_TYPE[ii], animal_type, is_fancy); }
		return value;
	}
	/// <summary>
	/// on_animal_acquired_listener increments this under the lineage that is active when the animal
	/// is acquired.
	/// </summary>
	public static int get_num_animals_acquired(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_ACQUIRED[lineage_type], 0);
	}
	public static int get_num_animals_acquired(LineageType lineage_type, AnimalCategory animal_category) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_CATEGORY[lineage_type][animal_category], 0);
	}
	/// <summary>
	/// Fancy counts use a separate key set. on_animal_acquired_listener increments both the plain
	/// key and the fancy key for a fancy animal, so the plain count already includes fancy ones.
	/// </summary>
	public static int get_num_animals_acquired(LineageType lineage_type, AnimalType animal_type, bool is_fancy = false) {
		if(is_fancy) {
			return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE_FANCY[lineage_type][animal_type], 0);
		}

		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE[lineage_type][animal_type], 0);
	}
	/// <summary>
	/// Hatch totals come from the habitat-by-animal keys. A lineage adds up the habitats
	/// LineageManager lists for it, a habitat adds up every animal type from index 1, and an animal
	/// type adds up every habitat from index 1.
	/// </summary>
	public static int get_num_animals_hatched() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_hatched(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_animals_hatched(LineageType lineage_type) {
		int num_animals_hatched = 0;
		// The habitat list comes from LineageManager, so a habitat missing from every lineage's
		// list is left out of the lineage totals but still counted by the per-animal-type
		// overload.
		HabitatType[] sorted_array = LineageManager.get_habitat_types(lineage_type);
		for(int ii = 0; ii < sorted_array.Length; ++ii) {
			num_animals_hatched += get_num_animals_hatched(sorted_array[ii]);
		}
		return num_animals_hatched;
	}
	public static int get_num_animals_hatched(HabitatType habitat_type) {
		int num_animals_hatched = 0;
		// Starting at index 1 leaves out the first animal type in the list, even though
		// build_save_keys_eggs built a key for it.
		for(int ii = 1; ii < EnumList.ANIMAL_TYPE.Length; ++ii) {
			AnimalType animal_type = EnumList.ANIMAL_TYPE[ii];
			num_animals_hatched += SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_HATCHED[habitat_type][animal_type], 0);
		}
		return num_animals_hatched;
	}
	/// <summary>
	/// Loops over all habitats in EnumList.HABITAT_TYPE from index 1, without going through any
	/// lineage.
	/// </summary>
	public static int get_num_animals_hatched(AnimalType animal_type) {
		int num_animals_hatched = 0;
		for(int ii = 1; ii < EnumList.HABITAT_TYPE.Length; ++ii) {
			HabitatType habitat_type = EnumList.HABITAT_TYPE[ii];
			num_animals_hatched += SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_HATCHED[habitat_type][animal_type], 0);
		}
		return num_animals_hatched;
	}
	public static int get_num_animals_level_up() {
		int value = get_num_animals_unlocked(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_level_up(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_animals_level_up(AnimalCategory animal_category) {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_level_up(EnumList.LINEAGE_TYPE[ii], animal_category); }
		return value;
	}
	public static int get_num_animals_level_up(AnimalType animal_type) {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_level_up(EnumList.LINEAGE_TYPE[ii], animal_type); }
		return value;
	}
	/// <summary>
	/// The per-lineage level-up total is rebuilt from the per-category keys, starting at category
	/// index 1, rather than read from SAVE_KEY_NUM_ANIMALS_LEVEL_UP.
	/// </summary>
	public static int get_num_animals_level_up(LineageType lineage_type) {
		int value = 0;
		for(int ii = 1; ii < EnumList.ANIMAL_CATEGORY.Length; ++ii) { value += get_num_animals_level_up(lineage_type, EnumList.ANIMAL_CATEGORY[ii]); }
		return value;
	}
	/// <summary>
	/// Written by on_animal_level_changed_listener, which adds 1 per level-change event no matter
	/// how many levels were gained.
	/// </summary>
	public static int get_num_animals_level_up(LineageType lineage_type, AnimalCategory animal_category) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_CATEGORY[lineage_type][animal_category], 0);
	}
	public static int get_num_animals_level_up(LineageType lineage_type, AnimalType animal_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_TYPE[lineage_type][animal_type], 0);
	}
	public static int get_num_animals_unlocked() {
		int value = get_num_animals_unlocked(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_unlocked(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_animals_unlocked(AnimalCategory animal_category) {
		int value = get_num_animals_unlocked(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_unlocked(EnumList.LINEAGE_TYPE[ii], animal_category); }
		return value;
	}
	public static int get_num_animals_unlocked(AnimalType animal_type) {
		int value = get_num_animals_unlocked(LineageType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_animals_unlocked(EnumList.LINEAGE_TYPE[ii], animal_type); }
		return value;
	}
	/// <summary>
	/// on_animal_type_unlocked_listener increments this once per unlock event, for the lineage that
	/// is active at that moment.
	/// </summary>
	public static int get_num_animals_unlocked(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_UNLOCKED[lineage_type], 0);
	}
	public static int get_num_animals_unlocked(LineageType lineage_type, AnimalCategory animal_category) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_CATEGORY[lineage_type][animal_category], 0);
	}
	public static int get_num_animals_unlocked(LineageType lineage_type, AnimalType animal_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_TYPE[lineage_type][animal_type], 0);
	}
	/// <summary>
	/// A null egg or definition counts as 0. Otherwise the egg type selects the key.
	/// </summary>
	public static int get_num_egg_boxes(Egg egg) {
		if(egg == null) {
			return 0;
		}

		return get_num_egg_boxes(egg.EggType);
	}
	public static int get_num_egg_boxes(EggDefinition definition) {
		if(definition == null) {
			return 0;
		}

		return get_num_egg_boxes(definition.EggType);
	}
	/// <summary>
	/// Number of egg boxes of this type created on the board, counted by
	/// on_egg_box_created_listener.
	/// </summary>
	public static int get_num_egg_boxes(EggType egg_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_EGG_BOXES[egg_type], 0);
	}
	public static int get_num_egg_boxes_skipped(Egg egg) {
		if(egg == null) {
			return 0;
		}

		return get_num_egg_boxes_skipped(egg.EggType);
	}
	public static int get_num_egg_boxes_skipped(EggDefinition definition) {
		if(definition == null) {
			return 0;
		}

		return get_num_egg_boxes_skipped(definition.EggType);
	}
	/// <summary>
	/// Counts the egg boxes created since the last box of this type. Each box creation adds 1 to
	/// every type after index 0, then resets the created type to 0. For example, boxes of types A,
	/// B, B leave A at 2 and B at 0. A type with no stored value reads 999. After the first box of
	/// any type, increment_value stores 1 for it, because it starts from a default of 0.
	/// </summary>
	public static int get_num_egg_boxes_skipped(EggType egg_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_EGG_BOXES_SKIPPED[egg_type], 999);
	}
	/// <summary>
	/// Starts with the count of the HabitatType.Invalid habitat across all egg types, then adds
	/// each lineage's habitat totals.
	/// </summary>
	public static int get_num_eggs_hatched() {
		int value = get_num_eggs_hatched(HabitatType.Invalid);
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_eggs_hatched(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_eggs_hatched(LineageType lineage_type) {
		int num_eggs_hatched = 0;
		HabitatType[] sorted_array = LineageManager.get_habitat_types(lineage_type);
		for(int ii = 0; ii < sorted_array.Length; ++ii) {
			num_eggs_hatched += get_num_eggs_hatched(sorted_array[ii]);
		}
		return num_eggs_hatched;
	}
	/// <summary>
	/// Adds up every egg type from index 1 for the habitat. The keys are written by
	/// on_egg_hatched_listener using the egg's own habitat.
	/// </summary>
	public static int get_num_eggs_hatched(HabitatType habitat_type) {
		int num_eggs_hatched = 0;
		for(int ii = 1; ii < EnumList.EGG_TYPE.Length; ++ii) {
			EggType egg_type = EnumList.EGG_TYPE[ii];
			num_eggs_hatched += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_HATCHED[habitat_type][egg_type], 0);
		}
		return num_eggs_hatched;
	}
	public static int get_num_eggs_hatched(EggType egg_type) {
		int num_eggs_hatched = 0;
		for(int ii = 1; ii < EnumList.HABITAT_TYPE.Length; ++ii) {
			HabitatType habitat_type = EnumList.HABITAT_TYPE[ii];
			num_eggs_hatched += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_HATCHED[habitat_type][egg_type], 0);
		}
		return num_eggs_hatched;
	}
	/// <summary>
	/// Counts only egg types that EnumHelper.is_basic accepts, each added up over habitats from
	/// index 1.
	/// </summary>
	public static int get_num_eggs_hatched_basic() {
		int value = 0;
		for(int ii = 1; ii < EnumList.EGG_TYPE.Length; ++ii) {
			EggType egg_type = EnumList.EGG_TYPE[ii];
			if(!EnumHelper.is_basic(egg_type)) continue;

			value += get_num_eggs_hatched(egg_type);
		}
		return value;
	}
	/// <summary>
	/// Incubation counts are added up the same way as hatch counts: lineage, then habitat, then egg
	/// type. The keys are written by on_egg_incubation_listener.
	/// </summary>
	public static int get_num_eggs_incubated() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_eggs_incubated(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_eggs_incubated(LineageType lineage_type) {
		int num_eggs_hatched = 0;
		HabitatType[] sorted_array = LineageManager.get_habitat_types(lineage_type);
		for(int ii = 0; ii < sorted_array.Length; ++ii) {
			num_eggs_hatched += get_num_eggs_incubated(sorted_array[ii]);
		}
		return num_eggs_hatched;
	}
	public static int get_num_eggs_incubated(HabitatType habitat_type) {
		int num_eggs_hatched = 0;
		for(int ii = 1; ii < EnumList.EGG_TYPE.Length; ++ii) {
			EggType egg_type = EnumList.EGG_TYPE[ii];
			num_eggs_hatched += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_INCUBATED[habitat_type][egg_type], 0);
		}
		return num_eggs_hatched;
	}
	public static int get_num_eggs_incubated(EggType egg_type) {
		int num_eggs_hatched = 0;
		for(int ii = 1; ii < EnumList.HABITAT_TYPE.Length; ++ii) {
			HabitatType habitat_type = EnumList.HABITAT_TYPE[ii];
			num_eggs_hatched += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_INCUBATED[habitat_type][egg_type], 0);
		}
		return num_eggs_hatched;
	}
	/// <summary>
	/// Socket counts are added up the same way. The keys are written by
	/// on_egg_habitat_changed_listener each time an egg changes habitat.
	/// </summary>
	public static int get_num_eggs_socketed() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_eggs_socketed(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_eggs_socketed(LineageType lineage_type) {
		int num_eggs_acquired = 0;
		HabitatType[] sorted_array = LineageManager.get_habitat_types(lineage_type);
		for(int ii = 0; ii < sorted_array.Length; ++ii) {
			num_eggs_acquired += get_num_eggs_socketed(sorted_array[ii]);
		}
		return num_eggs_acquired;
	}
	public static int get_num_eggs_socketed(HabitatType habitat_type) {
		int num_eggs_acquired = 0;
		for(int ii = 1; ii < EnumList.EGG_TYPE.Length; ++ii) {
			EggType egg_type = EnumList.EGG_TYPE[ii];
			num_eggs_acquired += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_SOCKETED[habitat_type][egg_type], 0);
		}
		return num_eggs_acquired;
	}
	public static int get_num_eggs_socketed(EggType egg_type) {
		int num_eggs_acquired = 0;
		for(int ii = 1; ii < EnumList.HABITAT_TYPE.Length; ++ii) {
			HabitatType habitat_type = EnumList.HABITAT_TYPE[ii];
			num_eggs_acquired += SaveSystem.get_int(SAVE_KEY_NUM_EGGS_SOCKETED[habitat_type][egg_type], 0);
		}
		return num_eggs_acquired;
	}
	/// <summary>
	/// Gacha spin totals come from on_product_gacha_purchased_listener, keyed by the product's
	/// lineage, and by its tier for the two-argument overload.
	/// </summary>
	public static int get_num_gacha_spins() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_gacha_spins(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_gacha_spins(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_GACHA_SPINS[lineage_type], 0);
	}
	/// <summary>
	/// The tier counter is a share of the lineage counter, because each purchase increments both.
	/// </summary>
	public static int get_num_gacha_spins(LineageType lineage_type, TierType spin_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_GACHA_SPINS_TYPE[lineage_type][spin_type], 0);
	}
	/// <summary>
	/// Lucky-event totals are incremented by on_lucky_event_accepted_listener under the event's own
	/// lineage.
	/// </summary>
	public static int get_num_lucky_events_collected() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_lucky_events_collected(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_lucky_events_collected(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_LUCKY_EVENTS_COLLECTED[lineage_type], 0);
	}
	/// <summary>
	/// Adds up lineages from index 1. The bonus counter below counts only the activations made
	/// while the lineage's bonus was Active, so it is never larger than this one for the same
	/// lineage.
	/// </summary>
	public static int get_num_profit_boost() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_profit_boost(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_profit_boost(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_PROFIT_BOOST[lineage_type], 0);
	}
	public static int get_num_profit_boost_bonus() {
		int value = 0;
		for(int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ++ii) { value += get_num_profit_boost_bonus(EnumList.LINEAGE_TYPE[ii]); }
		return value;
	}
	public static int get_num_profit_boost_bonus(LineageType lineage_type) {
		return SaveSystem.get_int(SAVE_KEY_NUM_PROFIT_BOOST_BONUS[lineage_type], 0);
	}
	/// <summary>
	/// Per-category quest completions, incremented by on_quest_complete_listener together with the
	/// overall quest count.
	/// </summary>
	public static int get_num_quest_complete(QuestCategory quest_category) {
		return SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE_CATEGORY[quest_category], 0);
	}
	/// <summary>
	/// Rare total adds the counters of the four rare quest categories. For example, 2 bronze and 1
	/// gold give 3.
	/// </summary>
	public static int get_num_quest_complete_rare() {
		return
			get_num_quest_complete(QuestCategory.RareBronze) +
			get_num_quest_complete(QuestCategory.RareSilver) +
			get_num_quest_complete(QuestCategory.RareGold) +
			get_num_quest_complete(QuestCategory.RarePlatinum);

	}
	/// <summary>
	/// Total spent. update_currency adds -delta to it on every negative change. Reads 0 if nothing
	/// was ever spent.
	/// </summary>
	public static double get_num_spent(CurrencyType currency_type) {
		return SaveSystem.get_double(SAVE_KEY_CURRENCY_SPENT[currency_type], 0.0);
	}
	public static double get_num_spent_this_player_level(CurrencyType currency_type) {
		return SaveSystem.get_double(SAVE_KEY_CURRENCY_SPENT_THIS_PLAYER_LEVEL[currency_type], 0.0);
	}
	/// <summary>
	/// True once at least one animal of the category or type has been counted as acquired. Both
	/// overloads use the totals over all lineages.
	/// </summary>
	public static bool is_acquired(AnimalCategory animal_category) {
		return get_num_animals_acquired(animal_category) > 0;
	}
	public static bool is_acquired(AnimalType animal_type) {
		return get_num_animals_acquired(animal_type, false) > 0;
	}
	/// <summary>
	/// Overwrites the acquired total for a currency with the given value instead of adding to it.
	/// </summary>
	public static void patch_currency(CurrencyType currency_type, double num_acquired) {
		SaveSystem.set_double(SAVE_KEY_CURRENCY_ACQUIRED[currency_type], num_acquired);
	}
	/// <summary>
	/// Takes a signed change. A gain adds to the acquired total, a loss adds its size to the spent
	/// total, and a zero delta changes neither. For example, delta -30 adds 30 to spent. A null
	/// currency returns before anything is written.
	/// </summary>
	public static void update_currency(Currency currency, double delta, CurrencySource source) {
		if(currency == null) {
			return;
		}

		CurrencyType currency_type = currency.CurrencyType;
		if(delta > 0) {
			// When the currency is at its cap, the acquired total is set to AmountMax instead of
			// growing by delta, and the max-amount key is not touched.
			if(currency.IsMaxed) {
				SaveSystem.set_double(SAVE_KEY_CURRENCY_ACQUIRED[currency_type], currency.AmountMax);
			}
			else {
				increment_value(SAVE_KEY_CURRENCY_ACQUIRED[currency_type] ,      delta);
				// The stored max is compared with currency.Amount as it stands during this call.
				// For example, with a stored max of 100, an Amount of 120 stores 120 and an Amount
				// of 90 leaves 100.
				if(currency.Amount > get_max_amount(currency_type)) {
					SaveSystem.set_double(SAVE_KEY_CURRENCY_MAX[currency_type], currency.Amount);
				}
			}
		}
		else if(delta < 0) {
			increment_value(SAVE_KEY_CURRENCY_SPENT[currency_type]            ,   -delta);
		}

		// special case
		if(source == CurrencySource.Tapjoy) {
			increment_value(SAVE_KEY_NUM_ACQUIRED_OFFERWALL_THIS_PLAYER_LEVEL,      delta);
		}
		else if(source == CurrencySource.PushNotificationRefund) {
			increment_value(SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND,                   delta);
		}
		else if(source == CurrencySource.ProductGacha && currency_type == CurrencyType.Premium) {
			increment_value(SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA,                    delta);
		}
		else if(source == CurrencySource.Facebook && currency_type == CurrencyType.CrateKey) {
			increment_value(SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK,               delta);
		}
	}

	// private methods
	private static void add_listeners() {
		// Removing first means a second setup call leaves each handler subscribed only once,
		// because removing a delegate that is not subscribed does nothing.
		remove_listeners();

		AdSystem.OnRewardGrantedEvent +=
			on_incentivized_award_points_listener;

		Animal.on_animal_acquired_event +=
			on_animal_acquired_listener;
		Animal.on_animal_level_changed_event +=
			on_animal_level_changed_listener;
		AnimalManager.on_animal_type_unlocked_event +=
			on_animal_type_unlocked_listener;

		Egg.on_egg_habitat_changed_event +=
			on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event +=
			on_egg_hatched_listener;
		Egg.on_egg_incubation_event +=
			on_egg_incubation_listener;

		GCFacebookManager.on_app_request_completed_event +=
			on_app_request_completed_listener;

		LuckyEventManager.on_lucky_event_accepted_event +=
			on_lucky_event_accepted_listener;

		BoardManager.on_candy_box_created_event +=
			on_candy_box_created_listener;
		BoardManager.on_egg_box_created_event +=
			on_egg_box_created_listener;

		PlayerManager.on_player_level_changed_event +=
			on_player_level_changed_listener;

		ProductGacha.on_product_gacha_purchased_event +=
			on_product_gacha_purchased_listener;

		ProfitBoostManager.on_profit_boost_activated_event +=
			on_profit_boost_activated_listener;
			
		Quest.on_quest_complete_event +=
			on_quest_complete_listener;

		RewardBase.on_reward_claim_event +=
			on_reward_claim_listener;

		TournamentReward.on_tournament_reward_claim_event +=
			on_tournament_reward_claim_listener;
	}
	/// <summary>
	/// Detaches the same handlers add_listeners attaches, so the two lists have to be kept in step
	/// whenever an event is added.
	/// </summary>
	private static void remove_listeners() {
		AdSystem.OnRewardGrantedEvent -=
			on_incentivized_award_points_listener;

		Animal.on_animal_acquired_event -=
			on_animal_acquired_listener;
		Animal.on_animal_level_changed_event -=
			on_animal_level_changed_listener;
		AnimalManager.on_animal_type_unlocked_event -=
			on_animal_type_unlocked_listener;

		Egg.on_egg_habitat_changed_event -=
			on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event -=
			on_egg_hatched_listener;
		Egg.on_egg_incubation_event -=
			on_egg_incubation_listener;

		GCFacebookManager.on_app_request_completed_event -=
			on_app_request_completed_listener;

		LuckyEventManager.on_lucky_event_accepted_event -=
			on_lucky_event_accepted_listener;

		BoardManager.on_candy_box_created_event -=
			on_candy_box_created_listener;
		BoardManager.on_egg_box_created_event -=
			on_egg_box_created_listener;

		PlayerManager.on_player_level_changed_event -=
			on_player_level_changed_listener;

		ProductGacha.on_product_gacha_purchased_event -=
			on_product_gacha_purchased_listener;

		ProfitBoostManager.on_profit_boost_activated_event -=
			on_profit_boost_activated_listener;

		Quest.on_quest_complete_event -=
			on_quest_complete_listener;

		RewardBase.on_reward_claim_event -=
			on_reward_claim_listener;

		TournamentReward.on_tournament_reward_claim_event -=
			on_tournament_reward_claim_listener;
	}
	/// <summary>
	/// Builds keys for every category and animal type in their lists, including index 0, into the
	/// inner tables setup created for this lineage. Each key is base, then stat name, then lineage
	/// string, then category or type string.
	/// </summary>
	private static void build_save_keys_animal(LineageType lineage_type, string lineage_string) {
		for(int ii = 0; ii < EnumList.ANIMAL_CATEGORY.Length; ++ii) {
			AnimalCategory animal_category = EnumList.ANIMAL_CATEGORY[ii];
			string category_string = EnumCache.ANIMAL_CATEGORY[animal_category];

			SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_CATEGORY[lineage_type][animal_category] = string.Format("{0}NumAnimalLevelsTotalByCategory{1}{2}", SAVE_KEY_BASE, lineage_string, category_string);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_CATEGORY[lineage_type][animal_category] = string.Format("{0}NumAnimalsAcquiredByCategory{1}{2}", SAVE_KEY_BASE, lineage_string, category_string);
			SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_CATEGORY[lineage_type][animal_category] = string.Format("{0}NumAnimalsLevelUpByCategory{1}{2}", SAVE_KEY_BASE, lineage_string, category_string);
			SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_CATEGORY[lineage_type][animal_category] = string.Format("{0}NumAnimalsUnlockedByCategory{1}{2}", SAVE_KEY_BASE, lineage_string, category_string);
		}

		for(int ii = 0; ii < EnumList.ANIMAL_TYPE.Length; ++ii) {
			AnimalType animal_type = EnumList.ANIMAL_TYPE[ii];
			string type_string = EnumCache.ANIMAL_TYPE[animal_type];

			SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_TYPE[lineage_type][animal_type] = string.Format("{0}NumAnimalLevelsTotalByType{1}{2}", SAVE_KEY_BASE, lineage_string, type_string);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE[lineage_type][animal_type] = string.Format("{0}NumAnimalsAcquiredByType{1}{2}", SAVE_KEY_BASE, lineage_string, type_string);
			SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE_FANCY[lineage_type][animal_type] = string.Format("{0}NumAnimalsAcquiredByTypeFancy{1}{2}", SAVE_KEY_BASE, lineage_string, type_string);
			SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_TYPE[lineage_type][animal_type] = string.Format("{0}NumAnimalsLevelUpByType{1}{2}", SAVE_KEY_BASE, lineage_string, type_string);
			SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_TYPE[lineage_type][animal_type] = string.Format("{0}NumAnimalsUnlockedByType{1}{2}", SAVE_KEY_BASE, lineage_string, type_string);
		}
	}
	/// <summary>
	/// Five keys per currency type, including index 0. For example, a currency string "C" gives
	/// "Statistics::AcquiredC", "Statistics::AcquiredLevelC", "Statistics::MaxAmountC",
	/// "Statistics::SpentC" and "Statistics::SpentLevelC".
	/// </summary>
	private static void build_save_keys_currency() {
		for(int ii = 0; ii < EnumList.CURRENCY_TYPE.Length; ++ii) {
			CurrencyType currency_type = EnumList.CURRENCY_TYPE[ii];
			string currency_string = EnumCache.CURRENCY_TYPE[currency_type];

			SAVE_KEY_CURRENCY_ACQUIRED[currency_type] = string.Format("{0}Acquired{1}", SAVE_KEY_BASE, currency_string);
			SAVE_KEY_CURRENCY_ACQUIRED_THIS_PLAYER_LEVEL[currency_type] = string.Format("{0}AcquiredLevel{1}", SAVE_KEY_BASE, currency_string);
			SAVE_KEY_CURRENCY_MAX[currency_type] = string.Format("{0}MaxAmount{1}", SAVE_KEY_BASE, currency_string);
			SAVE_KEY_CURRENCY_SPENT[currency_type] = string.Format("{0}Spent{1}", SAVE_KEY_BASE, currency_string);
			SAVE_KEY_CURRENCY_SPENT_THIS_PLAYER_LEVEL[currency_type] = string.Format("{0}SpentLevel{1}", SAVE_KEY_BASE, currency_string);
		}
	}
	/// <summary>
	/// A new inner table is created for each habitat, then filled with one key per animal type and
	/// one per egg type. Key text is base, then stat name, then habitat string, then animal or egg
	/// string.
	/// </summary>
	private static void build_save_keys_eggs() {
		for(int ii = 0; ii < EnumList.HABITAT_TYPE.Length; ++ii) {
			HabitatType habitat_type = EnumList.HABITAT_TYPE[ii];
			string habitat_string = EnumCache.HABITAT_TYPE[habitat_type];

			SAVE_KEY_NUM_ANIMALS_HATCHED[habitat_type] = new Dictionary<AnimalType, string>(EnumEqualityComparer<AnimalType>.m_instance);
			SAVE_KEY_NUM_EGGS_HATCHED[habitat_type] = new Dictionary<EggType, string>(EnumEqualityComparer<EggType>.m_instance);
			SAVE_KEY_NUM_EGGS_INCUBATED[habitat_type] = new Dictionary<EggType, string>(EnumEqualityComparer<EggType>.m_instance);
			SAVE_KEY_NUM_EGGS_SOCKETED[habitat_type] = new Dictionary<EggType, string>(EnumEqualityComparer<EggType>.m_instance);

			for(int jj = 0; jj < EnumList.ANIMAL_TYPE.Length; ++jj) {
				AnimalType animal_type = EnumList.ANIMAL_TYPE[jj];
				string animal_string = EnumCache.ANIMAL_TYPE[animal_type];

				SAVE_KEY_NUM_ANIMALS_HATCHED[habitat_type][animal_type] = string.Format("{0}NumAnimalsHatched{1}{2}", SAVE_KEY_BASE, habitat_string, animal_string);
			}
			for(int kk = 0; kk < EnumList.EGG_TYPE.Length; ++kk) {
				EggType egg_type = EnumList.EGG_TYPE[kk];
				string egg_string = EnumCache.EGG_TYPE[egg_type];

				// These two tables are keyed by egg type only, so each habitat pass writes the
				// same strings again. After the loop they hold one entry per egg type.
				SAVE_KEY_NUM_EGG_BOXES[egg_type] = string.Format("{0}NumEggBoxes{1}", SAVE_KEY_BASE, egg_string);
				SAVE_KEY_NUM_EGG_BOXES_SKIPPED[egg_type] = string.Format("{0}NumEggBoxesSkipped{1}", SAVE_KEY_BASE, egg_string);
				SAVE_KEY_NUM_EGGS_HATCHED[habitat_type][egg_type] = string.Format("{0}NumEggsHatched{1}{2}", SAVE_KEY_BASE, habitat_string, egg_string);
				SAVE_KEY_NUM_EGGS_INCUBATED[habitat_type][egg_type] = string.Format("{0}NumEggsIncubated{1}{2}", SAVE_KEY_BASE, habitat_string, egg_string);
				SAVE_KEY_NUM_EGGS_SOCKETED[habitat_type][egg_type] = string.Format("{0}NumEggsSocketed{1}{2}", SAVE_KEY_BASE, habitat_string, egg_string);
			}
		}
	}
	private static void build_save_keys_percentile() {
		for(int ii = 0; ii < EnumList.PERCENTILE.Length; ++ii) {
			Percentile percentile = EnumList.PERCENTILE[ii];
			string percentile_string = EnumCache.PERCENTILE[percentile];

			EnumHelper.pad_missing_enums(SAVE_KEY_TOURNAMENT_PERCENTILE, string.Empty, false);
		}
	}
	private static void build_save_keys_quest() {
		for(int ii = 0; ii < EnumList.QUEST_CATEGORY.Length; ++ii) {
			QuestCategory quest_category = EnumList.QUEST_CATEGORY[ii];
			string quest_category_string = EnumCache.QUEST_CATEGORY[quest_category];

			EnumHelper.pad_missing_enums(SAVE_KEY_NUM_QUESTS_COMPLETE_CATEGORY, string.Empty, false);
		}
	}
	/// <summary>
	/// The tier string is appended after the lineage string, under the stems NumGachaSpins and
	/// NumTierTypeUnlock.
	/// </summary>
	private static void build_save_keys_tier_type(LineageType lineage_type, string lineage_string) {
		for(int ii = 0; ii < EnumList.TIER_TYPE.Length; ++ii) {
			TierType tier_type = EnumList.TIER_TYPE[ii];
			string tier_string = EnumCache.TIER_TYPE[tier_type];

			SAVE_KEY_NUM_GACHA_SPINS_TYPE[lineage_type][tier_type] = string.Format("{0}NumGachaSpins{1}{2}", SAVE_KEY_BASE, lineage_string, tier_string);
			SAVE_KEY_NUM_TIER_TYPE_UNLOCK[lineage_type][tier_type] = string.Format("{0}NumTierTypeUnlock{1}{2}", SAVE_KEY_BASE, lineage_string, tier_string);
		}
	}
	/// <summary>
	/// Read-add-write helpers. The overload is chosen by the static type of delta: a literal or int
	/// uses the int store, and a double uses the double store. Each missing key starts from 0.
	/// </summary>
	private static void increment_value(string save_key, int delta = 1) {
		SaveSystem.set_int(save_key,  SaveSystem.get_int(save_key, 0)    + delta);
	}
	private static void increment_value(string save_key, double delta) {
		SaveSystem.set_double(save_key,  SaveSystem.get_double(save_key, 0.0)  + delta);
	}
	private static void increment_value(string save_key, float delta) {
		SaveSystem.set_float(save_key,  SaveSystem.get_float(save_key, 0.0f)   + delta);
	}
	/// <summary>
	/// Each call gives SaveSystem a fixed key string, the key the getters read, and
	/// SavePatchType.CopyOld. The Perk currency entries must already be in their tables, which
	/// setup ensures by calling this last.
	/// </summary>
	private static void patch() {
		SaveSystem.patch_int   ("Statistics::NumCreatedCandyBoxesRandom",    SAVE_KEY_NUM_RANDOM_CANDY_BOX,                       SavePatchType.CopyOld);
		SaveSystem.patch_double("Statistics::AcquiredPerkBadge",             SAVE_KEY_CURRENCY_ACQUIRED[CurrencyType.Perk],       SavePatchType.CopyOld);
		SaveSystem.patch_double("Statistics::MaxAmountPerkBadge",            SAVE_KEY_CURRENCY_MAX[CurrencyType.Perk],            SavePatchType.CopyOld);
		SaveSystem.patch_double("Statistics::SpentPerkBadge",                SAVE_KEY_CURRENCY_SPENT[CurrencyType.Perk],          SavePatchType.CopyOld);
	}
	/// <summary>
	/// Runs on every player level change and deletes each per-level key, so its getter falls back
	/// to 0. Null or empty strings in the currency tables are skipped rather than passed to
	/// delete_key.
	/// </summary>
	private static void reset_level_stats() {
		foreach(KeyValuePair<CurrencyType, string> pair in SAVE_KEY_CURRENCY_ACQUIRED_THIS_PLAYER_LEVEL) {
			if(string.IsNullOrEmpty(pair.Value)) continue;
			SaveSystem.delete_key(pair.Value, SaveKeyType.Other);
		}
		foreach(KeyValuePair<CurrencyType, string> pair in SAVE_KEY_CURRENCY_SPENT_THIS_PLAYER_LEVEL) {
			if(string.IsNullOrEmpty(pair.Value)) continue;
			SaveSystem.delete_key(pair.Value, SaveKeyType.Other);
		}

		SaveSystem.delete_key(SAVE_KEY_NUM_ACQUIRED_OFFERWALL_THIS_PLAYER_LEVEL, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_THIS_PLAYER_LEVEL, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_NUM_IRON_SOURCE_POINTS_THIS_PLAYER_LEVEL, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_NUM_TAPJOY_POINTS_THIS_PLAYER_LEVEL, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_PLAYER_LEVEL, SaveKeyType.Other);
	}
	/// <summary>
	/// Only a strictly higher level replaces the record, so an animal that only matches the current
	/// max leaves the recorded type as it is. For example, with a stored max of 5, a new level of 5
	/// does nothing, while level 6 stores 6 and this animal's type.
	/// </summary>
	private static void update_max_level_animal(Animal animal) {
		if(animal == null) {
			return;
		}

		LineageType lineage_type = animal.LineageType;
		int level = animal.Level;
		AnimalType animal_type = animal.AnimalType;

		// largest
		if(level > get_max_level_animal(lineage_type)) {
			SaveSystem.set_int(SAVE_KEY_MAX_LEVEL_ANIMAL[lineage_type],      level);

			// The cache and the saved key are written together, so get_max_level_animal_type
			// returns the new type without reloading.
			s_max_level_animal_type[lineage_type] = animal_type;
			SaveSystem.set_enum(SAVE_KEY_MAX_LEVEL_ANIMAL_TYPE[lineage_type],   animal_type);
		}
	}

	// events
	private static void on_app_request_completed_listener(List<string> friend_ids, string app_request_type) {
		// Counts only requests whose type string equals the cached name of CurrencyType.CrateKey.
		if(EnumCache.CURRENCY_TYPE[CurrencyType.CrateKey] == app_request_type) {
			increment_value(SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY);
		}
	}
	/// <summary>
	/// Zero or negative rewards are ignored. Offerwall rewards count one point for IronSource or
	/// Tapjoy depending on IncentivizeManager.LastIncentType, and any other incent type counts
	/// nothing. Rewards that are not from an offerwall count as a completed video. Each case
	/// increments both a lifetime counter and a per-player-level counter.
	/// </summary>
	private static void on_incentivized_award_points_listener(ref RewardInfo info) {
		if(info.m_reward_amount <= 0) return;

		if(info.m_is_offerwall) {
			if(IncentivizeManager.LastIncentType == IncentType.IronSource) {
				increment_value(SAVE_KEY_NUM_IRON_SOURCE_POINTS,                1);
				increment_value(SAVE_KEY_NUM_IRON_SOURCE_POINTS_THIS_PLAYER_LEVEL, 1);
			}
			else if(IncentivizeManager.LastIncentType == IncentType.Tapjoy) {
				increment_value(SAVE_KEY_NUM_TAPJOY_POINTS,                     1);
				increment_value(SAVE_KEY_NUM_TAPJOY_POINTS_THIS_PLAYER_LEVEL,      1);
			}
		}
		else {
			increment_value(SAVE_KEY_NUM_VIDEOS_COMPLETED,                      1);
			increment_value(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_PLAYER_LEVEL,      1);
		}
	}
	/// <summary>
	/// A null animal changes no counter.
	/// </summary>
	private static void on_animal_acquired_listener(Animal animal) {
		if(animal == null) { return; }

		// Records the type of the first tutorial-sourced animal. Later tutorial animals do not
		// overwrite it once it is no longer Invalid.
		if(TutorialAnimalType == AnimalType.Invalid && animal.AnimalSource == AnimalSource.Tutorial) {
			TutorialAnimalType = animal.AnimalType;
		}

		// Acquisition counts go to the lineage LineageManager reports as active, whereas level
		// changes use the animal's own LineageType.
		LineageType lineage_type = LineageManager.ActiveLineageType;
		AnimalCategory animal_category = animal.AnimalCategory;
		AnimalType animal_type = animal.AnimalType;

		increment_value  (SAVE_KEY_NUM_ANIMALS_ACQUIRED[lineage_type],                      1);
		increment_value  (SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_CATEGORY[lineage_type][animal_category], 1);
		increment_value  (SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE[lineage_type][animal_type],     1);
		// A fancy animal is counted in both the plain key and the fancy key.
		if(animal.IsFancy) {
			increment_value(SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE_FANCY[lineage_type][animal_type],       1);
		}

		// A newly acquired animal can set the max-level record immediately.
		update_max_level_animal(animal);
	}
	/// <summary>
	/// Null data or a null animal leaves every counter untouched.
	/// </summary>
	private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data) {
		if(animal_level_data == null) { return; }

		Animal animal = animal_level_data.Animal;
		int level_previous = animal_level_data.LevelPrevious;
		int level_new = animal_level_data.LevelNew;

		if(animal == null) { return; }

		AnimalCategory animal_category = animal.AnimalCategory;
		AnimalType animal_type = animal.AnimalType;
		LineageType lineage_type = animal.LineageType;
		HabitatType habitat_type = animal.HabitatType;

		// Level totals add the level difference, while level-up counters add 1 per event. For
		// example, going from level 3 to 5 adds 2 to each total and 1 to each level-up counter. A
		// drop in level would subtract from the totals.
		int delta = level_new - level_previous;

		// Timestamp read by SecondsSinceAnimalLevelUp.
		SaveSystem.set_double(SAVE_KEY_SECONDS_ANIMAL_LEVEL_UP,                 Main.SecondsInGame);
		increment_value(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL[lineage_type],              delta);
		increment_value(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_CATEGORY[lineage_type][animal_category], delta);
		increment_value(SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_TYPE[lineage_type][animal_type],         delta);
		increment_value(SAVE_KEY_NUM_ANIMALS_LEVEL_UP[lineage_type],                    1);
		increment_value(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_CATEGORY[lineage_type][animal_category],    1);
		increment_value(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_TYPE[lineage_type][animal_type],            1);
		// Per-player-level counter, deleted by reset_level_stats and read through
		// NumAnimalLevelUpThisPlayerLevel.
		increment_value(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_THIS_PLAYER_LEVEL,   1);

		update_max_level_animal(animal);

		// most profitable habitat
		HabitatType max_profit_per_second_habitat_type = get_max_profit_per_second_habitat_type(lineage_type);
		// Compares the current profit of the levelled animal's habitat with that of the recorded
		// habitat. Only a strictly higher profit replaces the record, in both the cache and the
		// saved key.
		if(habitat_type != max_profit_per_second_habitat_type && HabitatManager.get_profit_per_second(habitat_type) > HabitatManager.get_profit_per_second(max_profit_per_second_habitat_type)) {
			s_max_profit_per_second_habitat_type[lineage_type] = habitat_type;
			SaveSystem.set_enum(SAVE_KEY_MAX_PROFIT_HABITAT_TYPE[lineage_type], habitat_type);
		}
	}
	/// <summary>
	/// Unlock counts use the active lineage and the category that EnumHelper derives from the
	/// animal type.
	/// </summary>
	private static void on_animal_type_unlocked_listener(AnimalType animal_type) {
		LineageType lineage_type = LineageManager.ActiveLineageType;
		AnimalCategory animal_category = EnumHelper.get_animal_category(animal_type);

		increment_value(SAVE_KEY_NUM_ANIMALS_UNLOCKED[lineage_type],                1);
		increment_value(SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_CATEGORY[lineage_type][animal_category], 1);
		increment_value(SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_TYPE[lineage_type][animal_type],         1);
	}
	/// <summary>
	/// Only candy boxes with a Random source are counted.
	/// </summary>
	private static void on_candy_box_created_listener(BoardSocket socket, CandyBox candy_box) {
		if(socket == null || candy_box == null) { return; }
			
		if(candy_box.CandySource == CandySource.Random) {
			increment_value(SAVE_KEY_NUM_RANDOM_CANDY_BOX);
		}
	}
	/// <summary>
	/// A null socket or box skips all counting, including the skipped-box bookkeeping.
	/// </summary>
	private static void on_egg_box_created_listener(BoardSocket socket, EggBox egg_box) {
		if(socket == null || egg_box == null) { return; }

		// source
		if(egg_box.EggSource == EggSource.Random) {
			increment_value(SAVE_KEY_NUM_RANDOM_EGG_BOX);
		}

		// num egg boxes
		for(int ii = 1; ii < EnumList.EGG_TYPE.Length; ++ii) { 
			EggType egg_type = EnumList.EGG_TYPE[ii];
			increment_value(SAVE_KEY_NUM_EGG_BOXES_SKIPPED[egg_type], 1);
		}
		// The created type is counted and reset after the loop, so its skipped counter ends at 0
		// rather than 1.
		increment_value(SAVE_KEY_NUM_EGG_BOXES[egg_box.EggType], 1);
		SaveSystem.set_int(SAVE_KEY_NUM_EGG_BOXES_SKIPPED[egg_box.EggType], 0);
	}
	/// <summary>
	/// Animal hatch keys use the animal's habitat and egg hatch keys use the egg's habitat, so the
	/// two can land under different habitats.
	/// </summary>
	private static void on_egg_hatched_listener(Egg egg, Animal animal) {
		if(egg == null || animal == null) { return; }

		increment_value(SAVE_KEY_NUM_ANIMALS_HATCHED[animal.HabitatType][animal.AnimalType], 1);
		increment_value(SAVE_KEY_NUM_EGGS_HATCHED[egg.HabitatType][egg.EggType], 1);
	}
	private static void on_egg_incubation_listener(Egg egg) {
		if(egg == null) { return; }

		increment_value(SAVE_KEY_NUM_EGGS_INCUBATED[egg.HabitatType][egg.EggType], 1);
	}
	/// <summary>
	/// Each habitat change of an egg counts as one socketing under the habitat the egg has after
	/// the change.
	/// </summary>
	private static void on_egg_habitat_changed_listener(Egg egg) {
		if(egg == null) { return; }

		increment_value(SAVE_KEY_NUM_EGGS_SOCKETED[egg.HabitatType][egg.EggType], 1);
	}
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event) {
		if(lucky_event == null) { return; }

		// Calling increment_value without a delta uses the int overload's default of 1.
		increment_value(SAVE_KEY_NUM_LUCKY_EVENTS_COLLECTED[lucky_event.LineageType]);
	}
	/// <summary>
	/// Each completion adds 1 to the overall count and 1 to its category's count.
	/// </summary>
	private static void on_quest_complete_listener(Quest quest) {
		if(quest == null) { return; }

		increment_value(SAVE_KEY_NUM_QUESTS_COMPLETE, 1);
		increment_value(SAVE_KEY_NUM_QUESTS_COMPLETE_CATEGORY[quest.QuestCategory], 1);
	}
	/// <summary>
	/// Resets the per-level counters, then stamps the level start so SecondsThisPlayerLevel starts
	/// again from 0.
	/// </summary>
	private static void on_player_level_changed_listener(int level_previous, int level_new) {
		reset_level_stats();

		SaveSystem.set_double(SAVE_KEY_SECONDS_PLAYER_LEVEL_START, Main.SecondsInGame);
	}
	/// <summary>
	/// Each purchase counts one spin for the product's lineage, both overall and for its tier. The
	/// validation source is not used.
	/// </summary>
	private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source) {
		if(product == null) { return; }

		increment_value(SAVE_KEY_NUM_GACHA_SPINS[product.LineageType], 1);
		increment_value(SAVE_KEY_NUM_GACHA_SPINS_TYPE[product.LineageType][product.TierType], 1);
	}
	/// <summary>
	/// Every activation counts. The bonus counter also counts when the lineage's bonus state is
	/// Active at that moment.
	/// </summary>
	private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source) {
		increment_value(SAVE_KEY_NUM_PROFIT_BOOST[lineage_type], 1);
		if(ProfitBoostManager.get_bonus_state(lineage_type) == ProfitBoostBonus.State.Active) {
			increment_value(SAVE_KEY_NUM_PROFIT_BOOST_BONUS[lineage_type], 1);
		}
	}
	/// <summary>
	/// Rewards from tournaments or the fortune wheel return before anything is counted. Tournament
	/// rewards are counted by on_tournament_reward_claim_listener instead.
	/// </summary>
	private static void on_reward_claim_listener(RewardBase reward) {
		if(reward == null || reward.RewardSource == RewardSource.Tournament || reward.RewardSource == RewardSource.FortuneWheel) {
			return;
		}

		// Every other reward adds 1 to the total. A gold-tier reward also adds to the gold
		// counter, and one source counter is added when the source has a case below.
		increment_value(SAVE_KEY_NUM_REWARDS);
		if(reward.TierType == TierType.Gold) {
			increment_value(SAVE_KEY_NUM_REWARDS_TIER_GOLD);
		}

		switch(reward.RewardSource) {
		case RewardSource.DailyGift:    increment_value(SAVE_KEY_NUM_REWARDS_DAILY_GIFT); break;
		case RewardSource.FortuneWheel: increment_value(SAVE_KEY_NUM_REWARDS_FORTUNE_WHEEL); break;
		case RewardSource.Quest:        increment_value(SAVE_KEY_NUM_REWARDS_QUEST); break;
		case RewardSource.QuestCrate:   increment_value(SAVE_KEY_NUM_REWARDS_QUEST_CRATE); break;
		case RewardSource.QuestDaily:   increment_value(SAVE_KEY_NUM_REWARDS_QUEST_DAILY); break;
		}
	}
	private static void on_tournament_reward_claim_listener(TournamentReward tournament_reward) {
		if(tournament_reward == null) { return; }

		increment_value(SAVE_KEY_NUM_TOURNAMENT_REWARD);
		// The percentile bucket is read from TournamentManager when the reward is claimed, not
		// from the reward itself.
		increment_value(SAVE_KEY_TOURNAMENT_PERCENTILE[TournamentManager.CurrentPercentile]);
	}

	/// <summary>
	/// Read-only views over counters. Each returns the stored value, or 0 when the key is missing.
	/// </summary>
	public static int NumAcquiredCrateKeyFacebook =>
		SaveSystem.get_int(SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK, 0);
	public static double NumAcquiredOfferWallThisPlayerLevel =>
		SaveSystem.get_double(SAVE_KEY_NUM_ACQUIRED_OFFERWALL_THIS_PLAYER_LEVEL, 0.0);
	public static int NumAnimalLevelUpThisPlayerLevel =>
		SaveSystem.get_int(SAVE_KEY_NUM_ANIMALS_LEVEL_UP_THIS_PLAYER_LEVEL, 0);
	public static int NumRandomCandyBox =>
		SaveSystem.get_int(SAVE_KEY_NUM_RANDOM_CANDY_BOX, 0);
	public static int NumRandomEggBox =>
		SaveSystem.get_int(SAVE_KEY_NUM_RANDOM_EGG_BOX, 0);

	public static int NumCurrencyPremiumGacha =>
		SaveSystem.get_int(SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA, 0);
	public static int NumCurrencyPremiumRefund =>
		SaveSystem.get_int(SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND, 0);
	public static int NumIronSourcePoints =>
		SaveSystem.get_int(SAVE_KEY_NUM_IRON_SOURCE_POINTS, 0);
	public static int NumIronSourcePointsThisPlayerLevel =>
		SaveSystem.get_int(SAVE_KEY_NUM_IRON_SOURCE_POINTS_THIS_PLAYER_LEVEL, 0);
	/// <summary>
	/// Adds the IronSource and Tapjoy lifetime counters. The per-level version below adds their
	/// per-level counterparts.
	/// </summary>
	public static int NumOfferWallPoints =>
		NumIronSourcePoints + NumTapjoyPoints;
	public static int NumOfferWallsCompletedThisPlayerLevel =>
		NumIronSourcePointsThisPlayerLevel + NumTapjoyPointsThisPlayerLevel;
	public static int NumTapjoyPoints =>
		SaveSystem.get_int(SAVE_KEY_NUM_TAPJOY_POINTS, 0);
	public static int NumTapjoyPointsThisPlayerLevel =>
		SaveSystem.get_int(SAVE_KEY_NUM_TAPJOY_POINTS_THIS_PLAYER_LEVEL, 0);

	public static int NumQuestsComplete =>
		SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE, 0);
	public static int NumRewardCratesDailyGift =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_DAILY_GIFT, 0);
	public static int NumRewardCratesGold =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_TIER_GOLD, 0);
	public static int NumRewardQuest =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_QUEST, 0);
	public static int NumRewardQuestCrate =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_QUEST_CRATE, 0);
	public static int NumRewardQuestDaily =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_QUEST_DAILY, 0);
	/// <summary>
	/// Counts every claimed reward except tournament and fortune-wheel ones. get_statistic exposes
	/// it as NumRewardCrates.
	/// </summary>
	public static int NumRewardCrates =>
		SaveSystem.get_int(SAVE_KEY_NUM_REWARDS, 0);
	public static int NumSentRequestsCrateKey =>
		SaveSystem.get_int(SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY, 0);
	public static int NumTournamentRewards =>
		SaveSystem.get_int(SAVE_KEY_NUM_TOURNAMENT_REWARD, 0);
	public static int NumVideosCompleted =>
		SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS_COMPLETED, 0);
	public static int NumVideosCompletedThisPlayerLevel =>
		SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_PLAYER_LEVEL, 0);

	/// <summary>
	/// Game seconds elapsed since the stored stamp. If the stamp was never written, the default of
	/// 0 makes this equal to Main.SecondsInGame.
	/// </summary>
	public static double SecondsSinceAnimalLevelUp =>
		Main.SecondsInGame - SaveSystem.get_double(SAVE_KEY_SECONDS_ANIMAL_LEVEL_UP, 0.0);
	/// <summary>
	/// Stamped by on_player_level_changed_listener, so before the first level change this counts
	/// from 0 game seconds.
	/// </summary>
	public static double SecondsThisPlayerLevel =>
		Main.SecondsInGame - SaveSystem.get_double(SAVE_KEY_SECONDS_PLAYER_LEVEL_START, 0.0);

	/// <summary>
	/// Stored as an enum in SaveSystem and set only by on_animal_acquired_listener. Reads Invalid
	/// until a tutorial-sourced animal is acquired.
	/// </summary>
	public static AnimalType TutorialAnimalType {
		get { return SaveSystem.get_enum(SAVE_KEY_TUTORIAL_ANIMAL_TYPE, AnimalType.Invalid); }
		private set { SaveSystem.set_enum(SAVE_KEY_TUTORIAL_ANIMAL_TYPE, value); }
	}

	// members
	private const string SAVE_KEY_BASE = "Statistics::";
	/// <summary>
	/// Public, unlike the other key tables, and also written through patch_currency. All tables use
	/// the shared EnumEqualityComparer for their enum keys.
	/// </summary>
	public static readonly Dictionary<CurrencyType,        string>          SAVE_KEY_CURRENCY_ACQUIRED = new Dictionary<CurrencyType,       string>(EnumEqualityComparer<CurrencyType>.m_instance);
	private static readonly Dictionary<CurrencyType,       string>          SAVE_KEY_CURRENCY_ACQUIRED_THIS_PLAYER_LEVEL = new Dictionary<CurrencyType,       string>(EnumEqualityComparer<CurrencyType>.m_instance);
	private static readonly Dictionary<CurrencyType,       string>          SAVE_KEY_CURRENCY_MAX = new Dictionary<CurrencyType,       string>(EnumEqualityComparer<CurrencyType>.m_instance);
	private static readonly Dictionary<CurrencyType,       string>          SAVE_KEY_CURRENCY_SPENT = new Dictionary<CurrencyType,       string>(EnumEqualityComparer<CurrencyType>.m_instance);
	private static readonly Dictionary<CurrencyType,       string>          SAVE_KEY_CURRENCY_SPENT_THIS_PLAYER_LEVEL = new Dictionary<CurrencyType,       string>(EnumEqualityComparer<CurrencyType>.m_instance);
	/// <summary>
	/// Per-lineage flat keys, filled in setup's lineage loop.
	/// </summary>
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_MAX_LEVEL_ANIMAL = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_MAX_LEVEL_ANIMAL_TYPE = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_ANIMALS_ACQUIRED = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_ANIMALS_LEVEL_UP = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_ANIMALS_UNLOCKED = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	/// <summary>
	/// The egg-box tables are keyed only by egg type, although they are built inside the habitat
	/// loop of build_save_keys_eggs.
	/// </summary>
	private static readonly Dictionary<EggType,            string>          SAVE_KEY_NUM_EGG_BOXES = new Dictionary<EggType,            string>(EnumEqualityComparer<EggType>.m_instance);
	private static readonly Dictionary<EggType,            string>          SAVE_KEY_NUM_EGG_BOXES_SKIPPED = new Dictionary<EggType,            string>(EnumEqualityComparer<EggType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_GACHA_SPINS = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_LUCKY_EVENTS_COLLECTED = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_PROFIT_BOOST = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_NUM_PROFIT_BOOST_BONUS = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        string>          SAVE_KEY_MAX_PROFIT_HABITAT_TYPE = new Dictionary<LineageType,        string>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<QuestCategory,      string>          SAVE_KEY_NUM_QUESTS_COMPLETE_CATEGORY = new Dictionary<QuestCategory,      string>(EnumEqualityComparer<QuestCategory>.m_instance);
	private static readonly Dictionary<Percentile,         string>          SAVE_KEY_TOURNAMENT_PERCENTILE = new Dictionary<Percentile,         string>(EnumEqualityComparer<Percentile>.m_instance);

	/// <summary>
	/// Two-level tables. The outer entry per lineage or habitat is created in setup or
	/// build_save_keys_eggs, and the inner entries are then filled per category, animal type, egg
	/// type or tier.
	/// </summary>
	private static readonly Dictionary<LineageType,        Dictionary<AnimalCategory, string>> SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_CATEGORY = new Dictionary<LineageType,        Dictionary<AnimalCategory, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_BY_TYPE = new Dictionary<LineageType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalCategory, string>> SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_CATEGORY = new Dictionary<LineageType,        Dictionary<AnimalCategory, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE = new Dictionary<LineageType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMALS_ACQUIRED_BY_TYPE_FANCY = new Dictionary<LineageType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<HabitatType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMALS_HATCHED = new Dictionary<HabitatType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<HabitatType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalCategory, string>> SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_CATEGORY = new Dictionary<LineageType,        Dictionary<AnimalCategory, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMALS_LEVEL_UP_BY_TYPE = new Dictionary<LineageType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalCategory, string>> SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_CATEGORY = new Dictionary<LineageType,        Dictionary<AnimalCategory, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<AnimalType, string>>     SAVE_KEY_NUM_ANIMALS_UNLOCKED_BY_TYPE = new Dictionary<LineageType,        Dictionary<AnimalType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<HabitatType,        Dictionary<EggType, string>>        SAVE_KEY_NUM_EGGS_HATCHED = new Dictionary<HabitatType,        Dictionary<EggType, string>>(EnumEqualityComparer<HabitatType>.m_instance);
	private static readonly Dictionary<HabitatType,        Dictionary<EggType, string>>        SAVE_KEY_NUM_EGGS_INCUBATED = new Dictionary<HabitatType,        Dictionary<EggType, string>>(EnumEqualityComparer<HabitatType>.m_instance);
	private static readonly Dictionary<HabitatType,        Dictionary<EggType, string>>        SAVE_KEY_NUM_EGGS_SOCKETED = new Dictionary<HabitatType,        Dictionary<EggType, string>>(EnumEqualityComparer<HabitatType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<TierType, string>>       SAVE_KEY_NUM_GACHA_SPINS_TYPE = new Dictionary<LineageType,        Dictionary<TierType, string>>(EnumEqualityComparer<LineageType>.m_instance);
	private static readonly Dictionary<LineageType,        Dictionary<TierType, string>>       SAVE_KEY_NUM_TIER_TYPE_UNLOCK = new Dictionary<LineageType,        Dictionary<TierType, string>>(EnumEqualityComparer<LineageType>.m_instance);

	/// <summary>
	/// In-memory caches of saved enums. They are not readonly because entries are replaced at
	/// runtime, and they start empty and fill on first read or first update.
	/// </summary>
	private static Dictionary<LineageType, HabitatType> s_max_profit_per_second_habitat_type = new Dictionary<LineageType, HabitatType>(EnumEqualityComparer<LineageType>.m_instance);
	private static Dictionary<LineageType, AnimalType> s_max_level_animal_type              = new Dictionary<LineageType, AnimalType>(EnumEqualityComparer<LineageType>.m_instance);

	/// <summary>
	/// Fixed keys written out in full, with the same "Statistics::" prefix that SAVE_KEY_BASE gives
	/// the built keys.
	/// </summary>
	private const string SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK = "Statistics::NumAcquiredCrateKeyFacebook";
	private const string SAVE_KEY_NUM_ACQUIRED_OFFERWALL_THIS_PLAYER_LEVEL = "Statistics::NumAcquiredOfferwallThisPlayerLevel";
	private const string SAVE_KEY_NUM_ANIMALS_LEVEL_UP_GACHA = "Statistics::NumAnimalsLevelUpGachEarth";
	private const string SAVE_KEY_NUM_ANIMALS_LEVEL_UP_SHOP = "Statistics::NumAnimalsLevelUpShop";
	private const string SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA = "Statistics::NumPremiumGachEarth";
	private const string SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND = "Statistics::NumPremiumRefund";
	private const string SAVE_KEY_NUM_ANIMAL_LEVELS_TOTAL_THIS_PLAYER_LEVEL = "Statistics::NumAnimalLevelsTotalThisPlayerLevel";
	private const string SAVE_KEY_NUM_ANIMALS_LEVEL_UP_THIS_PLAYER_LEVEL = "Statistics::NumAnimalsLevelUpThisPlayerLevel";
	private const string SAVE_KEY_NUM_IRON_SOURCE_POINTS = "Statistics::NumIronSourcePoints";
	private const string SAVE_KEY_NUM_IRON_SOURCE_POINTS_THIS_PLAYER_LEVEL = "Statistics::NumIronSourcePointsLevel";
	private const string SAVE_KEY_NUM_QUESTS_COMPLETE = "Statistics::NumQuestsComplete";
	private const string SAVE_KEY_NUM_RANDOM_CANDY_BOX = "Statistics::NumRandomCandyBox";
	private const string SAVE_KEY_NUM_RANDOM_EGG_BOX = "Statistics::NumRandomEggBox";
	private const string SAVE_KEY_NUM_REWARDS = "Statistics::NumRewards";
	private const string SAVE_KEY_NUM_REWARDS_DAILY_GIFT = "Statistics::NumRewardsDailyGift";
	private const string SAVE_KEY_NUM_REWARDS_FORTUNE_WHEEL = "Statistics::NumRewardsFortuneWheel";
	private const string SAVE_KEY_NUM_REWARDS_QUEST = "Statistics::NumRewardsQuest";
	private const string SAVE_KEY_NUM_REWARDS_QUEST_CRATE = "Statistics::NumRewardsQuestCrate";
	private const string SAVE_KEY_NUM_REWARDS_QUEST_DAILY = "Statistics::NumRewardsQuestDaily";
	private const string SAVE_KEY_NUM_REWARDS_TIER_GOLD = "Statistics::NumRewardsCratesGold";
	private const string SAVE_KEY_NUM_REWARDS_TOURNAMENT = "Statistics::NumRewardTournament";
	private const string SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY = "Statistics::NumSentRequestsCrateKey";
	private const string SAVE_KEY_NUM_TAPJOY_POINTS = "Statistics::NumTapjoyPoints";
	private const string SAVE_KEY_NUM_TAPJOY_POINTS_THIS_PLAYER_LEVEL = "Statistics::NumTapjoyPointsLevel";
	private const string SAVE_KEY_NUM_TOURNAMENT_REWARD = "Statistics::NumTournamentReward";
	private const string SAVE_KEY_NUM_VIDEOS_COMPLETED = "Statistics::NumVideosCompleted";
	private const string SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_PLAYER_LEVEL = "Statistics::NumVideosCompletedThisPlayerLevel";
	private const string SAVE_KEY_SECONDS_ANIMAL_LEVEL_UP = "Statistics::SecondsAnimalUpgrade";
	private const string SAVE_KEY_SECONDS_PLAYER_LEVEL_START = "Statistics::SecondsLevelStart";
	private const string SAVE_KEY_TUTORIAL_ANIMAL_TYPE = "Statistics::TutorialAnimalType";
}

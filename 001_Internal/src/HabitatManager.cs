using System;
using System.Collections.Generic;
using UnityEngine;

public class HabitatManager : ManagerSingleton<HabitatManager> {
    #region Constants

    public const int NUM_SOCKETS_ANIMAL = 4;
    public const int NUM_SOCKETS_EGG = 1;
    /// <summary>
    /// Sockets unlocked with every habitat; sockets from this index up to NUM_SOCKETS_ANIMAL - 1
    /// need to be bought.
    /// </summary>
    public const int NUM_SOCKETS_START = 3;

    private const string SAVE_KEY_IS_HABITAT_UPGRADE_UNLOCKED = "HabitatManager::IsHabitatUpgradeUnlocked";
    private const string SAVE_KEY_PREVIOUS_TICK_TIME = "HabitatManager::PreviousSessionTime";
    private const string SAVE_KEY_TIME_UNLOCKED = "HabitatManager::TimeUnlocked{0}";
    private const string SAVE_KEY_UNLOCKED_HABITAT_MAX = "HabitatManager::UnlockedHabitatMax{0}";
    private const string SAVE_KEY_UNLOCKED_SOCKETS = "HabitatManager::UnlockedSockets{0}";

    private const string SAVE_KEY_UNLOCKED_HABITAT_PATTERN = "HabitatManager::UnlockedHabitat";
    private const string SAVE_KEY_UNLOCKED_HABITAT_FOREST_OAK = "HabitatManager::UnlockedHabitatForestOak";
    private const string SAVE_KEY_UNLOCKED_HABITAT_FOREST_PINE = "HabitatManager::UnlockedHabitatForestPine";
    private const string SAVE_KEY_UNLOCKED_HABITAT_FOREST_AUTUMN = "HabitatManager::UnlockedHabitatForestAutumn";
    private const string SAVE_KEY_UNLOCKED_HABITAT_GRASSLAND = "HabitatManager::UnlockedHabitatGrassland";
    private const string SAVE_KEY_UNLOCKED_HABITAT_MEADOW = "HabitatManager::UnlockedHabitatMeadow";
    private const string SAVE_KEY_UNLOCKED_SOCKETS_FOREST_OAK = "HabitatManager::UnlockedSocketsForestOak";
    private const string SAVE_KEY_UNLOCKED_SOCKETS_FOREST_PINE = "HabitatManager::UnlockedSocketsForestPine";
    private const string SAVE_KEY_UNLOCKED_SOCKETS_FOREST_AUTUMN = "HabitatManager::UnlockedSocketsForestAutumn";
    private const string SAVE_KEY_UNLOCKED_SOCKETS_GRASSLAND = "HabitatManager::UnlockedSocketsGrassland";
    private const string SAVE_KEY_UNLOCKED_SOCKETS_MEADOW = "HabitatManager::UnlockedSocketsMeadow";

    /// <summary>
    /// Seconds between profit ticks.
    /// </summary>
    private const float SECONDS_UPDATE_DELAY = 0.25f;
    /// <summary>
    /// Absences shorter than this many seconds do not count as offline: no offline event and no VIP
    /// offline bonus.
    /// </summary>
    private const double SECONDS_THRESHOLD = 90d;

    #endregion

    /// <summary>True if the player level is high enough to unlock more than one habitat.</summary>
    public static bool IsMultiHabitatUnlocked { get { return PlayerManager.Level >= PlayerLevelRequirement; } }

    /// <summary>
    /// This is whether or not you've unlocked the ability to expand.
    /// Each individual habitat may not actually be expanded.
    /// </summary>
    public static bool IsHabitatUpgradeUnlocked {
        get { return SaveSystem.get_bool(SAVE_KEY_IS_HABITAT_UPGRADE_UNLOCKED, false); }
        private set { SaveSystem.set_bool(SAVE_KEY_IS_HABITAT_UPGRADE_UNLOCKED, value); }
    }

    /// Total number of animal sockets for all unlocked habitats of the current lineage.
    public static int NumSocketsAnimal { get { return s_num_sockets_animal[LineageManager.ActiveLineageType]; } }
    /// <summary>Total number of empty animal sockets for all unlocked habitats of the current lineage.</summary>
    public static int NumSocketsAnimalEmpty { get { return s_num_sockets_animal_empty[LineageManager.ActiveLineageType]; } }

    public static int NumHabitats { get; private set; }

    /// <summary>If you are at this level or higher, then you can unlock a 2nd habitat for the current lineage.</summary>
    public static int PlayerLevelRequirement { get { return ABVariables.PRODUCT_HABITAT_PLAYER_LEVEL_REQUIREMENT.Value; } }
    /// <summary>When habitat expansion is unlocked via player unlock. Habitat expansion is the ability to unlock more sockets in any habitat.</summary>
    public static int PlayerLevelRequirementHabitatUpgrade { get { return Data.m_player_level_requirement_habitat_upgrade; } }

    /// <summary>Current rate of earning for the active lineage.</summary>
    public static double ProfitPerSecond { get { var profit_info = get_profit_info(); return (profit_info != null) ? profit_info.ProfitPerSecond : 0; } }
    /// <summary>True current rate of earning, not affected by coefficient from timed bonus items like forage.</summary>
    public static double ProfitPerSecondNoTimedBonus { get { var profit_info = get_profit_info(); return (profit_info != null) ? profit_info.ProfitPerSecondNoTimedBonus : 0; } }
    /// <summary>Highest ever rate of earning for the active lineage.</summary>
    public static double MaxProfitPerSecond { get { var profit_info = get_profit_info(); return (profit_info != null) ? profit_info.MaxProfitPerSecond : 0; } }
    /// <summary>Highest ever rate of earning, not affected by coefficient from timed bonus items like forage.</summary>
    public static double MaxProfitPerSecondNoTimedBonus { get { var profit_info = get_profit_info(); return (profit_info != null) ? profit_info.MaxProfitPerSecondNoTimedBonus : 0; } }

    #region Event Callbacks

    /// <summary>Listen for when the value of an habitat offline profit changes.</summary>
    public static event Action<LineageType, double, double> on_habitat_offline_profit_event;
    /// <summary>Listen for when the value of an habitat profit has changed.</summary>
    public static event Action<LineageType, double, double> on_habitat_profit_changed_event;
    /// <summary>Listen for when a socket has been unlocked.</summary>
    public static event Action<HabitatType> on_habitat_socket_unlocked_event;
    /// <summary>Listen for when an habitat has been unlocked.</summary>
    public static event Action<HabitatType> on_habitat_unlocked_event;

    #endregion

    #region Fields

    /// <summary>
    /// Reused scratch list of split times for each habitat in Update, so a tick allocates nothing.
    /// </summary>
    private static List<double> s_extra_times = new List<double>(2);
    private static Dictionary<HabitatType, Animal[]> s_habitat_animals = new Dictionary<HabitatType, Animal[]>(default(EnumEqualityComparer<HabitatType>));
    private static Dictionary<HabitatType, HabitatDefinition> s_habitat_definitions = new Dictionary<HabitatType, HabitatDefinition>(default(EnumEqualityComparer<HabitatType>));
    private static Dictionary<LineageType, HabitatDefinition[]> s_habitat_definitions_lineage = new Dictionary<LineageType, HabitatDefinition[]>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<HabitatType, Egg> s_habitat_eggs = new Dictionary<HabitatType, Egg>(default(EnumEqualityComparer<HabitatType>));
    private static Dictionary<LineageType, ProfitInfo> s_lineage_profit_info = new Dictionary<LineageType, ProfitInfo>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<LineageType, HabitatType> s_max_habitat_types_lineage = new Dictionary<LineageType, HabitatType>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<LineageType, int> s_num_sockets_animal = new Dictionary<LineageType, int>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<LineageType, int> s_num_sockets_animal_empty = new Dictionary<LineageType, int>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<LineageType, string> s_save_keys_max_habitat_type = new Dictionary<LineageType, string>(default(EnumEqualityComparer<LineageType>));
    private static Dictionary<HabitatType, string> s_save_keys_time_unlocked = new Dictionary<HabitatType, string>(default(EnumEqualityComparer<HabitatType>));
    private static Dictionary<HabitatType, string> s_save_keys_unlocked_sockets = new Dictionary<HabitatType, string>(default(EnumEqualityComparer<HabitatType>));
    private static Dictionary<CurrencyType, List<TimedEffect>> s_timed_effects = new Dictionary<CurrencyType, List<TimedEffect>>(default(EnumEqualityComparer<CurrencyType>));
    private static float s_update_delay = 0f;

    #endregion

    #region Setup

    [SerializeField] private int m_player_level_requirement_habitat_upgrade;
    [SerializeField] private HabitatDefinitionLineage[] m_habitat_definitions;

    /// <summary>Setup</summary>
    public static void setup() {
        // add_listeners removes the handlers first, so calling setup more than once does not
        // subscribe twice.
        add_listeners();
        setup_definitions();

        // Save keys are built per type from the format strings, so renaming an enum cached name
        // changes the key and orphans saved progress.
        for (int i = 0; i < EnumList.HABITAT_TYPE.Length; ++i) {
            var habitat_type = EnumList.HABITAT_TYPE[i];
            s_save_keys_time_unlocked[habitat_type] = string.Format(SAVE_KEY_TIME_UNLOCKED, EnumCache.HABITAT_TYPE[habitat_type]);
            s_save_keys_unlocked_sockets[habitat_type] = string.Format(SAVE_KEY_UNLOCKED_SOCKETS, EnumCache.HABITAT_TYPE[habitat_type]);
        }

        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i) {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            s_save_keys_max_habitat_type[lineage_type] = string.Format(SAVE_KEY_UNLOCKED_HABITAT_MAX, EnumCache.LINEAGE_TYPE[lineage_type]);
            s_lineage_profit_info[lineage_type] = new ProfitInfo(lineage_type);
        }

        // Patching needs the per-habitat save keys built just above, so it must run after both
        // loops.
        patch();

        // Earth's first habitat is always unlocked on setup; unlock_habitat returns early when it
        // is already unlocked, so repeated setup does not reset its timestamp.
        unlock_habitat(LineageManager.get_habitat_type_first(LineageType.Earth));
        count_sockets();
    }

    #endregion

    #region Coefficients

    /// <summary>Add an habitat (habitat type) coefficient to be consumed after the current animal coefficient.</summary>
    public static void add_timed_effect_coefficient(CurrencyType currency_type, TimedEffect timed_effect) {
        // Expired or null effects are ignored, and add_unique prevents the same effect from being
        // counted twice.
        if (timed_effect == null || timed_effect.SecondsRemaining <= 0) { return; }

        List<TimedEffect> timed_effects = null;
        if (!s_timed_effects.TryGetValue(currency_type, out timed_effects) || timed_effects == null) {
            timed_effects = new List<TimedEffect>();
            s_timed_effects[currency_type] = timed_effects;
        }

        // Expired effects are pruned on each add so the list does not grow over a long session.
        timed_effects.RemoveAll(x => x.SecondsRemaining <= 0);
        timed_effects.add_unique(timed_effect);
    }

    /// <summary>Get the time based profit coefficient to take affect this Update. Currently only profit forage uses this method.</summary>
    public static double get_timed_effect_coefficient(CurrencyType currency_type) {
        List<TimedEffect> timed_effects = null;
        if (!s_timed_effects.TryGetValue(currency_type, out timed_effects)) {
            return 1;
        }

        double current_time = Main.CurrentTime;
        // Coefficients from all active effects are summed, not multiplied; each effect is queried
        // with base 1. Two effects each returning 1.5 give 3.0.
        double coefficient = 0;
        for (int i = 0; i < timed_effects.Count; i++) {
            // value_or_default covers a null slot in the list, which is skipped.
            TimedEffect time_based_effect = timed_effects.value_or_default(i);
            if (time_based_effect != null) {
                coefficient += time_based_effect.get_coefficient(1, current_time);
            }
        }

        // A total of 1 or less is taken as "no active bonus": expired entries are pruned and the
        // neutral 1 is returned. A list with no effects at all also ends here with 1.
        if (coefficient <= 1) {
            timed_effects.RemoveAll(x => x.SecondsRemaining <= 0);
            coefficient = 1;
        }

        return coefficient;
    }

    #endregion

    #region Methods

    /// <summary>Assign the specified animal to an habitat of the specified type.</summary>
    public static bool assign_habitat(Animal animal, HabitatType habitat_type) {
        if (animal == null || habitat_type == HabitatType.Invalid) {
            return false;
        }

        // Reassigning to the current habitat is rejected, so an animal cannot be moved to a
        // different socket within the same habitat this way.
        if (animal.HabitatType == habitat_type) {
            return false;
        }

        int socket = -1;
        // The first empty unlocked socket is found before the animal leaves its old habitat, so a
        // failed assign leaves the animal where it was.
        var animals = get_empty_socket(habitat_type, out socket);
        if (!animals.is_index_valid(socket)) {
            return false;
        }

        // Clears the old slot so the animal never sits in two habitats at once.
        remove_animal(animal);

        animals[socket] = animal;
        animal.assign_habitat(habitat_type);

        count_sockets();

        return true;
    }

    /// <summary>Assign the specified egg to an habitat of the specified type.</summary>
    public static bool assign_habitat(Egg egg, HabitatType habitat_type) {
        if (egg == null || habitat_type == HabitatType.Invalid) {
            return false;
        }

        if (egg.HabitatType == habitat_type) {
            return false;
        }

        if (get_num_sockets_unlocked(habitat_type) <= 0) {
            return false;
        }
        // A null entry is seeded so the indexer read below cannot throw for a habitat that never
        // had an egg.
        if (!s_habitat_eggs.ContainsKey(habitat_type)) {
            s_habitat_eggs[habitat_type] = null;
        }
        if (s_habitat_eggs[habitat_type] != null) {
            return false;
        }

        // The egg leaves its old habitat before the new assignment is tried. If egg.assign_habitat
        // then fails, the egg ends up in no habitat.
        remove_egg(egg);

        if (!egg.assign_habitat(habitat_type)) {
            return false;
        }

        s_habitat_eggs[habitat_type] = egg;

        return true;
    }

    /// <summary>Assign the specified animal to the first available animal habitat socket.</summary>
    public static bool assign_habitat_first_available(Animal animal) {
        HabitatType habitat_type;
        int socket;
        var animals = get_empty_socket(LineageManager.ActiveLineageType, out habitat_type, out socket);
        if (!animals.is_index_valid(socket)) {
            return false;
        }

        // Goes through assign_habitat, which looks up the first free socket of that habitat again
        // and returns false if the animal already lives there.
        return assign_habitat(animal, habitat_type);
    }

    /// <summary>Get the animal hosted by the specified habitat type at the specified socket.</summary>
    public static Animal get_animal(HabitatType habitat_type, int index) {
        var animals = get_animals(habitat_type);
        return animals.value_or_default(index);
    }

    /// <summary>Get the animal categories in the specifeid habitat type.</summary>
    public static AnimalCategory[] get_animal_categories(HabitatType habitat_type) {
        var animals = get_animals(habitat_type);
        var animal_categories = new AnimalCategory[animals.Length];
        for (int i = 0; i < animals.Length; ++i) {
            var animal = animals[i];
            animal_categories[i] = (animal != null) ? animal.AnimalCategory : AnimalCategory.Invalid;
        }
        return animal_categories;
    }

    /// <summary>Get the animal types in the specifeid habitat type.</summary>
    public static AnimalType[] get_animal_types(HabitatType habitat_type) {
        var animals = get_animals(habitat_type);
        var animal_types = new AnimalType[animals.Length];
        for (int i = 0; i < animals.Length; ++i) {
            var animal = animals[i];
            animal_types[i] = (animal != null) ? animal.AnimalType : AnimalType.Invalid;
        }
        return animal_types;
    }

    /// <summary>Get the base animal types in the specifeid habitat type.</summary>
    public static List<AnimalType> get_animal_types_base(HabitatType habitat_type) {
        var animals = get_animals(habitat_type);
        var animal_types = new List<AnimalType>(animals.Length);
        for (int i = 0; i < animals.Length; ++i) {
            var animal = animals[i];
            if (animal == null) { continue; }
            if (animal.IsHybrid) {
                animal_types.AddRange(animal.BaseTypes);
            }
            else {
                animal_types.Add(animal.AnimalType);
            }
        }
        return animal_types;
    }

    /// <summary>Get the animal types that are allowed in the specified habitat type.</summary>
    public static AnimalType[] get_animal_types_unlocked(HabitatType habitat_type) {
        HabitatDefinition definition = get_definition(habitat_type);
        return (definition != null) ? definition.AnimalTypesUnlocked : AnimalEnums.EMPTY_ANIMAL_TYPE;
    }

    /// <summary>Get the animals hosted by the specified habitat type.</summary>
    public static Animal[] get_animals(HabitatType habitat_type) {
        Animal[] animals = null;
        // The socket array is created lazily with the full socket count, including locked sockets.
        // refresh clears the cache, so arrays are rebuilt.
        if (s_habitat_animals.TryGetValue(habitat_type, out animals) && animals != null) {
            return animals;
        }

        int num_sockets = get_num_sockets(habitat_type);
        animals = new Animal[num_sockets];
        s_habitat_animals[habitat_type] = animals;

        return animals;
    }

    /// <summary>Get the baby profit coefficient at time.</summary>
    public static double get_baby_coefficient(HabitatType habitat_type, double time) {
        double seconds_remaining = 0;
        var coefficient = get_baby_coefficient(habitat_type, time, out seconds_remaining);
        // Returns 0, not 1, when no baby bonus is running at that time, so callers can tell "no
        // bonus" apart from a neutral multiplier.
        return (seconds_remaining > 0) ? coefficient : 0;
    }

    /// <summary>Get the animal baby profit coefficient for the specified habitat, if it's active.</summary>
    public static double get_baby_coefficient(HabitatType habitat_type, out double seconds_remaining) {
        seconds_remaining = 0;
        return get_baby_coefficient(habitat_type, Main.CurrentTime, out seconds_remaining);
    }

    /// <summary>Get the baby profit coefficient at time.</summary>
    public static double get_baby_coefficient(HabitatType habitat_type, double time, out double seconds_remaining) {
        double coefficient = 1;

        seconds_remaining = 0;

        var animals = get_animals(habitat_type);
        foreach (var animal in animals) {
            if (animal == null) { continue; }
            var baby_coefficient = animal.BabyProfitCoefficient;
            if (baby_coefficient <= 1) { continue; }
            // Only bonuses active at the given time count, from birth through the bonus end
            // inclusive. Among those, the largest coefficient wins and its remaining seconds are
            // reported; bonuses do not stack.
            if (time < animal.BirthTime || time > animal.TimeBabyProfitEnds) { continue; }
            if (baby_coefficient > coefficient) {
                coefficient = baby_coefficient;
                // The remaining seconds come from the animal itself, not from the given time.
                seconds_remaining = animal.SecondsRemainingBabyProfit;
            }
        }

        return coefficient;
    }

    /// <summary>Get the seconds remaining for a baby coefficient bonus.</summary>
    public static double get_baby_seconds_remaining(HabitatType habitat_type) {
        double seconds_remaining = 0;
        get_baby_coefficient(habitat_type, out seconds_remaining);
        return seconds_remaining;
    }

    /// <summary>Get the habitat definition for the specified habitat type.</summary>
    public static HabitatDefinition get_definition(HabitatType habitat_type) {
        if (habitat_type == HabitatType.Invalid) {
            return null;
        }
        HabitatDefinition definition = null;
        s_habitat_definitions.TryGetValue(habitat_type, out definition);
        return definition;
    }

    /// <summary>Get the egg assigned to the specified habitat type.</summary>
    public static Egg get_egg(HabitatType habitat_type) {
        Egg egg = null;
        s_habitat_eggs.TryGetValue(habitat_type, out egg);
        return egg;
    }

    /// <summary>Get the habitat type that currently has an empty animal socket for the active lineage.</summary>
    public static HabitatType get_habitat_with_empty_socket() {
        return get_habitat_with_empty_socket(LineageManager.ActiveLineageType);
    }

    /// <summary>Get the habitat type that currently has an empty animal socket for the specified lineage.</summary>
    public static HabitatType get_habitat_with_empty_socket(LineageType lineage_type) {
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        if (habitat_types.is_null_empty()) {
            return HabitatType.Invalid;
        }

        for (int i = 0; i < habitat_types.Length; ++i) {
            var habitat_type = habitat_types[i];
            if (is_socket_animal_available(habitat_type)) {
                return habitat_type;
            }
        }
        return HabitatType.Invalid;
    }

    /// <summary>Get the habitat type that currently has an available egg socket for the active lineage.</summary>
    public static HabitatType get_habitat_with_available_socket_egg() {
        return get_habitat_with_available_socket_egg(LineageManager.ActiveLineageType);
    }

    /// <summary>Get the habitat type that currently has an available egg socket for the specified lineage.</summary>
    public static HabitatType get_habitat_with_available_socket_egg(LineageType lineage_type) {
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        if (habitat_types.is_null_empty()) {
            return HabitatType.Invalid;
        }

        for (int i = 0; i < habitat_types.Length; ++i) {
            var habitat_type = habitat_types[i];
            if (get_num_sockets_unlocked(habitat_type) <= 0) { continue; }
            if (get_egg(habitat_type) != null) { continue; }
            if (get_num_animals(habitat_type) <= 0) { continue; }
            return habitat_type;
        }
        return HabitatType.Invalid;
    }

    /// <summary>Get the habitat types that currently have an available egg socket for the active lineage.</summary>
    public static HabitatType[] get_habitats_with_available_socket_egg() {
        return get_habitats_with_available_socket_egg(LineageManager.ActiveLineageType);
    }

    /// <summary>Get the habitat types that currently have an available egg socket for the specified lineage.</summary>
    public static HabitatType[] get_habitats_with_available_socket_egg(LineageType lineage_type) {
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        if (habitat_types.is_null_empty()) {
            return HabitatEnums.EMPTY_HABITAT_TYPE;
        }

        var valid_habitat_types = new List<HabitatType>(habitat_types.Length);
        for (int i = 0; i < habitat_types.Length; ++i) {
            var habitat_type = habitat_types[i];
            if (get_num_sockets_unlocked(habitat_type) <= 0) { continue; }
            if (get_egg(habitat_type) != null) { continue; }
            if (get_num_animals(habitat_type) <= 0) { continue; }
            valid_habitat_types.Add(habitat_type);
        }
        return valid_habitat_types.ToArray();
    }

    /// <summary>Get the level of the highest leveled animal for the specified lineage.</summary>
    public static int get_highest_level_animal(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        int level = 0;
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        foreach (var habitat_type in habitat_types) {
            var animals = get_animals(habitat_type);
            foreach (var animal in animals) {
                if (animal != null) {
                    level = Math.Max(level, animal.Level);
                }
            }
        }

        return level;
    }

    /// <summary>Get the habitat maturation coefficient. No longer used.</summary>
    public static double get_maturation(HabitatType habitat_type) {
        return 1;
    }

    /// <summary>Get the overall maximum habitat unlocked across all lineages.</summary>
    public static HabitatType get_max_habitat_unlocked() {
        // The cache is filled lazily on first use and again when a habitat is unlocked.
        if (s_max_habitat_types_lineage.is_null_or_empty()) {
            get_max_habitats();
        }

        LineageType lineage_type_max = LineageType.Invalid;
        HabitatType habitat_type_max = HabitatType.Invalid;
        // Starting at 1 skips the first enum entry (Invalid), which is also the case in the other
        // lineage loops. Among lineages with any unlock, the highest lineage enum value wins, not
        // the highest habitat value.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i) {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            var habitat_type = get_max_habitat_unlocked(lineage_type);
            if (habitat_type != HabitatType.Invalid && lineage_type > lineage_type_max) {
                lineage_type_max = lineage_type;
                habitat_type_max = habitat_type;
            }
        }

        return habitat_type_max;
    }

    /// <summary>Get the max habitat unlocked for the specified lineage.</summary>
    public static HabitatType get_max_habitat_unlocked(LineageType lineage_type) {
        if (s_max_habitat_types_lineage.is_null_or_empty()) {
            get_max_habitats();
        }
        HabitatType max_habitat_type = HabitatType.Invalid;
        s_max_habitat_types_lineage.TryGetValue(lineage_type, out max_habitat_type);
        return max_habitat_type;
    }

    /// <summary>Get the max habitat unlocked for the specified lineage.</summary>
    public static int get_max_habitat_unlocked_index(LineageType lineage_type) {
        HabitatType max_habitat_type = get_max_habitat_unlocked(lineage_type);
        return LineageManager.get_index_in_lineage(max_habitat_type);
    }

    /// <summary>Get the max profit per second for the specified lineage.</summary>
    public static double get_max_profit_per_second(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        var profit_info = get_profit_info(lineage_type);
        return (profit_info != null) ? profit_info.MaxProfitPerSecond : 0;
    }

    /// <summary>Get the max profit per second for the specified currency type.</summary>
    public static double get_max_profit_per_second(CurrencyType currency_type) {
        if (currency_type == CurrencyType.Soft) {
            return get_max_profit_per_second(LineageType.Earth);
        }
        return 0;
    }

    /// <summary>Get the max profit per second for the specified lineage, no timed bonus items like forage.</summary>
    public static double get_max_profit_per_second_no_timed_bonus(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        var profit_info = get_profit_info(lineage_type);
        return (profit_info != null) ? profit_info.MaxProfitPerSecondNoTimedBonus : 0;
    }

    /// <summary>Get the max profit per second for the specified currency type, no timed bonus items like forage.</summary>
    public static double get_max_profit_per_second_no_timed_bonus(CurrencyType currency_type) {
        if (currency_type == CurrencyType.Soft) {
            return get_max_profit_per_second_no_timed_bonus(LineageType.Earth);
        }
        return 0;
    }

    /// <summary>Get the minimum habitat unlockable.</summary>
    public static HabitatType get_min_habitat_unlockable(LineageType lineage_type) {
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        foreach (var habitat_type in habitat_types) {
            if (is_unlockable(habitat_type)) {
                return habitat_type;
            }
        }
        return HabitatType.Invalid;
    }

    /// <summary>Get the number of animals in the specified habitat type.</summary>
    public static int get_num_animals(HabitatType habitat_type) {
        var animals = get_animals(habitat_type);
        int num_animals = 0;
        for (int i = 0; i < animals.Length; ++i) {
            if (animals[i] != null) { ++num_animals; }
        }
        return num_animals;
    }

    /// <summary>Get the number of habitats without an egg in the specified lineage.</summary>
    public static int get_num_habitats_egg_empty(LineageType lineage_type) {
        int count = 0;
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        foreach (var habitat_type in habitat_types) {
            if (get_num_sockets(habitat_type) > 0 && get_egg(habitat_type) == null) {
                ++count;
            }
        }
        return count;
    }

    /// <summary>Get the total number of habitats unlocked for the specified lineage.</summary>
    public static int get_num_habitats_unlocked(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        int num_habitats = 0;
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        foreach (var habitat_type in habitat_types) {
            if (get_num_sockets(habitat_type) > 0 && is_unlocked(habitat_type)) {
                ++num_habitats;
            }
        }

        return num_habitats;
    }

    /// <summary>Get the total number of sockets in the specified habitat type.</summary>
    public static int get_num_sockets(HabitatType habitat_type) {
        // Every habitable habitat has the same fixed four sockets; locked ones still count here.
        return (habitat_type.is_habitable()) ? NUM_SOCKETS_ANIMAL : 0;
    }

    /// <summary>Get the number of empty sockets in the specified habitat type.</summary>
    public static int get_num_sockets_empty(HabitatType habitat_type) {
        if (!habitat_type.is_habitable()) {
            return 0;
        }

        int sockets_empty = 0;
        for (int i = 0; i < NUM_SOCKETS_ANIMAL; ++i) {
            if (is_socket_empty(habitat_type, i)) {
                ++sockets_empty;
            }
        }
        return sockets_empty;
    }

    /// <summary>Get the total number of sockets locked in the specified habitat type.</summary>
    public static int get_num_sockets_locked(HabitatType habitat_type) {
        if (!habitat_type.is_habitable()) {
            return 0;
        }

        return get_num_sockets(habitat_type) - get_num_sockets_unlocked(habitat_type);
    }

    /// <summary>Get the total number of sockets unlocked in the specified habitat type.</summary>
    public static int get_num_sockets_unlocked(HabitatType habitat_type) {
        if (!habitat_type.is_habitable()) {
            return 0;
        }

        if (!is_unlocked(habitat_type)) {
            return 0;
        }
        // The first NUM_SOCKETS_START sockets come with the habitat; each later socket is counted
        // only if saved as unlocked. For example, a saved value of 4 gives 3 + 1 = 4.
        int num_sockets = NUM_SOCKETS_START;
        for (int i = num_sockets; i < NUM_SOCKETS_ANIMAL; ++i) {
            if (is_socket_unlocked(habitat_type, i)) {
                ++num_sockets;
            }
        }
        return num_sockets;
    }

    /// <summary>Get the offline profit value, as a base currency, for the specified lineage.</summary>
    public static double get_offline_profit(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        var profit_info = get_profit_info(lineage_type);
        return (profit_info != null) ? profit_info.OfflineProfit : 0;
    }

    /// <summary>Get the profit per second for the specified habitat type.</summary>
    public static double get_profit_per_second(HabitatType habitat_type) {
        double profit = 0;
        var animals = get_animals(habitat_type);
        foreach (var animal in animals) {
            if (animal != null) {
                profit += animal.ProfitPerSecond;
            }
            // The sum is capped at 1e+308 and the loop stops there, so the total never overflows
            // to infinity.
            if (profit > 1e+308) {
                profit = 1e+308;
                break;
            }
        }
        return profit;
    }

    /// <summary>Get the profit per second for the specified lineage.</summary>
    public static double get_profit_per_second(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        var profit_info = get_profit_info(lineage_type);
        return (profit_info != null) ? profit_info.ProfitPerSecond : 0;
    }

    /// <summary>Get the profit per second for the specified habitat type, no timed bonus like forage.</summary>
    public static double get_profit_per_second_no_timed_bonus(HabitatType habitat_type) {
        double profit_no_timed_bonus = 0;
        var animals = get_animals(habitat_type);
        foreach (var animal in animals) {
            if (animal != null) {
                profit_no_timed_bonus += animal.ProfitPerSecondNoTimedBonus;
            }
            if (profit_no_timed_bonus > 1e+308) {
                profit_no_timed_bonus = 1e+308;
                break;
            }
        }
        return profit_no_timed_bonus;
    }

    /// <summary>Get the profit per second for the specified lineage, no timed bonus like forage.</summary>
    public static double get_profit_per_second_no_timed_bonus(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return 0;
        }

        var profit_info = get_profit_info(lineage_type);
        return (profit_info != null) ? profit_info.ProfitPerSecondNoTimedBonus : 0;
    }

    /// <summary>Get the sprite name for the specified habitat type.</summary>
    public static string get_sprite_name(HabitatType habitat_type) {
        var definition = get_definition(habitat_type);
        return (definition != null) ? definition.SpriteName : string.Empty;
    }

    /// <summary>Get the small sprite name for the specified habitat type.</summary>
    public static string get_sprite_name_small(HabitatType habitat_type) {
        var definition = get_definition(habitat_type);
        return (definition != null) ? definition.SpriteNameSmall : string.Empty;
    }

    /// <summary>Get when the specified habitat type was unlocked.</summary>
    public static double get_time_unlocked(HabitatType habitat_type) {
        // -1 marks a habitat that can never be unlocked or whose lineage is locked; a saved value
        // of 0 means not unlocked yet.
        if (habitat_type == HabitatType.Invalid || habitat_type == HabitatType.ComingSoon) {
            return -1;
        }
        // The visitor center counts as unlocked from install time.
        if (habitat_type == HabitatType.VisitorCenter) {
            return Main.InstallTime;
        }

        var lineage_type = habitat_type.get_lineage_type();
        if (!LineageManager.is_lineage_unlocked(lineage_type)) {
            return -1;
        }

        string save_key = string.Empty;
        s_save_keys_time_unlocked.TryGetValue(habitat_type, out save_key);
        return SaveSystem.get_double(save_key, 0);
    }

    /// <summary>True if this habitat type currently has a baby profit coefficient / bonus (baby event running).</summary>
    public static bool is_baby_coefficient_active(HabitatType habitat_type) {
        var animals = get_animals(habitat_type);
        foreach (var animal in animals) {
            if (animal == null) { continue; }
            if (animal.BabyProfitCoefficient > 1 && animal.SecondsRemainingBabyProfit > 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>True if any animal in the specified lineage type has a baby coefficient.</summary>
    public static bool is_baby_coefficient_active(LineageType lineage_type) {
        if (lineage_type == LineageType.Invalid) {
            return false;
        }

        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        for (int i = 0; i < habitat_types.Length; ++i) {
            if (is_baby_coefficient_active(habitat_types[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>True if all unlocked sockets of the habitat are full.</summary>
    public static bool is_full(HabitatType habitat_type) {
        int num_sockets = get_num_sockets_unlocked(habitat_type);
        if (num_sockets <= 0) {
            return false;
        }

        int num_animals = get_num_animals(habitat_type);
        return num_animals >= num_sockets;
    }

    /// <summary>True if this socket is not occupied by an animal.</summary>
    public static bool is_socket_empty(HabitatType habitat_type, int socket) {
        if (!is_socket_valid(habitat_type, socket)) {
            return false;
        }
        if (!is_unlocked(habitat_type)) {
            return false;
        }
        if (!is_socket_unlocked(habitat_type, socket)) {
            return false;
        }
        var animals = get_animals(habitat_type);
        return animals[socket] == null;
    }

    /// <summary>True if any socket is unlockable.</summary>
    public static bool is_socket_unlockable(HabitatType habitat_type) {
        if (!IsHabitatUpgradeUnlocked || !is_unlocked(habitat_type)) {
            return false;
        }

        // Scanning starts at 2, and sockets below NUM_SOCKETS_START are always unlocked, so in
        // effect only socket 3 can be unlockable.
        for (int i = 2; i < NUM_SOCKETS_ANIMAL; ++i) {
            if (is_socket_valid(habitat_type, i) && !is_socket_unlocked(habitat_type, i)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>True if the habitat type has at least one empty animal socket.</summary>
    public static bool is_socket_animal_available(HabitatType habitat_type) {
        if (!is_unlocked(habitat_type)) {
            return false;
        }

        var animals = get_animals(habitat_type);
        for (int i = 0; i < animals.Length; ++i) {
            if (animals[i] == null && is_socket_unlocked(habitat_type, i)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>True if this socket is unlocked.</summary>
    public static bool is_socket_unlocked(HabitatType habitat_type, int socket) {
        if (!is_unlocked(habitat_type)) {
            return false;
        }
        if (!is_socket_valid(habitat_type, socket)) {
            return false;
        }
        if (socket < NUM_SOCKETS_START) {
            return true;
        }

        string save_key = string.Empty;
        s_save_keys_unlocked_sockets.TryGetValue(habitat_type, out save_key);
        // The saved value is a socket count, not an index, and defaults to NUM_SOCKETS_START. For
        // example, a saved 4 unlocks socket 3.
        return socket < SaveSystem.get_int(save_key, NUM_SOCKETS_START);
    }

    /// <summary>True if socket is valid.</summary>
    public static bool is_socket_valid(HabitatType habitat_type, int socket) {
        return socket >= 0 && socket < get_num_sockets(habitat_type);
    }

    /// <summary>True if the last habitat of the specified lineage is unlocked.</summary>
    public static bool is_final_habitat_unlocked(LineageType lineage_type) {
        return is_unlocked(LineageManager.get_habitat_type_last(lineage_type));
    }

    /// <summary>If true, this habitat has a transition sequence (event).</summary>
    public static bool is_transition(HabitatType habitat_type) {
        return habitat_type == HabitatType.PortalToXYZ;
    }

    /// <summary>True if the specified habitat is unlocked.</summary>
    public static bool is_unlocked(HabitatDefinition definition) {
        if (definition == null) {
            return false;
        }
        return is_unlocked(definition.HabitatType);
    }

    /// <summary>True if the specified habitat is unlocked.</summary>
    public static bool is_unlocked(HabitatType habitat_type) {
        double time_unlocked = get_time_unlocked(habitat_type);
        // A timestamp in the future does not count as unlocked yet, so a save written with a later
        // clock stays locked until that time.
        return time_unlocked > 0 && time_unlocked <= Main.CurrentTime;
    }

    /// <summary>True if the specified habitat is newly unlocked.</summary>
    public static bool is_unlocked_recently(HabitatDefinition definition, double seconds_threshold) {
        if (definition == null) {
            return false;
        }
        return is_unlocked_recently(definition.HabitatType, seconds_threshold);
    }

    /// <summary>True if the specified habitat is newly unlocked.</summary>
    public static bool is_unlocked_recently(HabitatType habitat_type, double seconds_threshold) {
        double time_unlocked = get_time_unlocked(habitat_type);
        if (time_unlocked <= 0) {
            return false;
        }
        // True while fewer than seconds_threshold seconds have passed since the unlock; a missing
        // or non-positive timestamp is never recent.
        return (Main.CurrentTime - time_unlocked) < seconds_threshold;
    }

    /// <summary>True if the specified habitat is unlockable.</summary>
    public static bool is_unlockable(HabitatType habitat_type) {
        if (habitat_type == HabitatType.Invalid || habitat_type == HabitatType.ComingSoon || habitat_type == HabitatType.VisitorCenter) {
            return false;
        }
        var lineage_type = habitat_type.get_lineage_type();
        if (!LineageManager.is_lineage_unlocked(lineage_type)) {
            return false;
        }
        if (is_unlocked(habitat_type)) {
            return false;
        }
        // Habitats unlock in lineage order: one is unlockable only when the habitat before it is
        // unlocked.
        var previous_habitat_type = LineageManager.get_previous(habitat_type);
        return is_unlocked(previous_habitat_type);
    }

    /// <summary>True if the habitat type has an egg assigned.</summary>
    public static bool has_egg(HabitatType habitat_type) {
        return get_egg(habitat_type) != null;
    }

    /// <summary>Refresh.</summary>
    public static void refresh() {
        // Remove all animals from habitats before re-assigning them with the AnimalManager.
        s_habitat_animals.Clear();

        var animals = AnimalManager.get_animal_collection();
        var eggs = EggManager.get_eggs();

        // Animals are placed in collection order into the first free unlocked socket of their
        // saved habitat. Any beyond the unlocked sockets are dropped from the arrays.
        for (int i = 0; i < animals.Count; ++i) {
            assign_animal(animals[i]);
        }
        // Eggs are not cleared first. An existing egg entry blocks assign_egg for that habitat, so
        // only the first egg per habitat is kept.
        for (int i = 0; i < eggs.Count; ++i) {
            assign_egg(eggs[i]);
        }

        count_sockets();

        NumHabitats = get_num_habitats_unlocked(LineageManager.ActiveLineageType);
    }

    /// <summary>Remove an animal from an habitat.</summary>
    public static bool remove_animal(Animal animal) {
        if (animal == null) {
            return false;
        }

        var animals = get_animals(animal.HabitatType);
        for (int i = 0; i < animals.Length; ++i) {
            if (animals[i] != animal) { continue; }

            // The animal's habitat is cleared first; the socket counts are then recomputed so
            // NumSocketsAnimalEmpty stays in step.
            animal.remove_habitat();
            animals[i] = null;

            count_sockets();

            return true;
        }
        return false;
    }

    /// <summary>Remove an egg from the habitat.</summary>
    public static bool remove_egg(Egg egg) {
        if (egg == null) {
            return false;
        }

        // Only the egg actually held by its habitat is removed; a stale egg reference leaves the
        // slot alone.
        if (egg != get_egg(egg.HabitatType)) {
            return false;
        }

        s_habitat_eggs[egg.HabitatType] = null;

        return true;
    }

    /// <summary>Unlock the specified habitat.</summary>
    public static void unlock_habitat(HabitatType habitat_type) {
        if (habitat_type == HabitatType.Invalid || habitat_type == HabitatType.ComingSoon) {
            return;
        }

        if (is_unlocked(habitat_type)) {
            return;
        }

        string save_key = string.Empty;
        s_save_keys_time_unlocked.TryGetValue(habitat_type, out save_key);
        // The unlock is recorded as a timestamp, not a flag; is_unlocked and the "recently
        // unlocked" check both read it.
        SaveSystem.set_double(save_key, Main.CurrentTime);

        var animal_types = HabitatManager.get_animal_types_unlocked(habitat_type);
        // Unlocking a habitat also unlocks the animal types it allows.
        foreach (var animal_type in animal_types) {
            AnimalManager.unlock(animal_type, AnimalUnlockType.Habitat);
        }

        count_sockets();
        get_max_habitats();

        NumHabitats = get_num_habitats_unlocked(LineageManager.ActiveLineageType);

        if (on_habitat_unlocked_event != null) {
            on_habitat_unlocked_event(habitat_type);
        }
    }

    /// <summary>Unlock a socket in the specified habitat type.</summary>
    public static void unlock_socket(HabitatType habitat_type) {
        if (habitat_type == HabitatType.Invalid || get_num_sockets(habitat_type) <= 0) {
            return;
        }

        string save_key = string.Empty;
        s_save_keys_unlocked_sockets.TryGetValue(habitat_type, out save_key);
        // Clamping keeps the count within 3 to 4, so a missing key, where the default is 0, starts
        // from NUM_SOCKETS_START and the first unlock writes 4.
        int num_sockets_unlocked = Mathf.Clamp(SaveSystem.get_int(save_key, 0), NUM_SOCKETS_START, NUM_SOCKETS_ANIMAL);
        // At the socket limit this does nothing and raises no event.
        if (num_sockets_unlocked >= NUM_SOCKETS_ANIMAL) {
            return;
        }

        SaveSystem.set_int(save_key, num_sockets_unlocked + 1);

        count_sockets();

        if (on_habitat_socket_unlocked_event != null) {
            on_habitat_socket_unlocked_event(habitat_type);
        }
    }

    #endregion

    #region Internal

    /// <summary>Add listeners.</summary>
    private static void add_listeners() {
        remove_listeners();

        Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
        Egg.on_egg_hatched_event += on_egg_hatched_listener;
        LineageManager.on_lineage_changed_event += on_lineage_changed_listener;
        Main.on_main_pause_event += on_game_paused_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
    }

    /// <summary>Remove listeners.</summary>
    private static void remove_listeners() {
        Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
        Egg.on_egg_hatched_event -= on_egg_hatched_listener;
        LineageManager.on_lineage_changed_event -= on_lineage_changed_listener;
        Main.on_main_pause_event -= on_game_paused_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
    }

    /// <summary>Assign the specified animal to an habitat of the specified type.</summary>
    private static void assign_animal(Animal animal) {
        if (animal == null) {
            return;
        }

        int socket = -1;
        // Uses the animal's saved habitat type and does not call animal.assign_habitat, because
        // this only rebuilds the cache from existing state.
        var animals = get_empty_socket(animal.HabitatType, out socket);
        if (!animals.is_index_valid(socket)) {
            return;
        }

        animals[socket] = animal;
    }

    /// <summary>Assign the specified egg to an habitat of the specified type.</summary>
    private static void assign_egg(Egg egg) {
        if (egg == null) {
            return;
        }

        var habitat_type = egg.HabitatType;
        // The lookup uses the egg's habitat; a locked or invalid habitat has no unlocked sockets,
        // so the egg is not placed.
        if (get_num_sockets_unlocked(habitat_type) <= 0) {
            return;
        }
        if (get_egg(habitat_type) != null) {
            return;
        }

        s_habitat_eggs[habitat_type] = egg;
    }

    /// <summary>Count habitat sockets for all lineages.</summary>
    private static void count_sockets() {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i) {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            count_sockets(lineage_type);
        }
    }

    /// <summary>Count habitat sockets for the specified lineage.</summary>
    private static void count_sockets(LineageType lineage_type) {
        var habitat_types = LineageManager.get_habitat_types(lineage_type);
        // Totals are reset before summing, so repeat calls never double count.
        s_num_sockets_animal[lineage_type] = 0;
        s_num_sockets_animal_empty[lineage_type] = 0;

        for (int i = 0; i < habitat_types.Length; ++i) {
            var habitat_type = habitat_types[i];
            s_num_sockets_animal[lineage_type] += get_num_sockets_unlocked(habitat_type);
            s_num_sockets_animal_empty[lineage_type] += get_num_sockets_empty(habitat_type);
        }
    }

    /// <summary>Get the first empty animal socket for the specified habitat type.</summary>
    private static Animal[] get_empty_socket(HabitatType habitat_type, out int socket) {
        var animals = get_animals(habitat_type);

        socket = -1;
        for (int i = 0; i < animals.Length; ++i) {
            if (animals[i] == null && is_socket_unlocked(habitat_type, i)) {
                socket = i;
                break;
            }
        }

        return animals;
    }

    /// <summary>Get first available animal socket from the specified lineage.</summary>
    private static Animal[] get_empty_socket(LineageType lineage_type, out HabitatType habitat_type, out int socket_index) {
        var habitats = LineageManager.get_habitat_types(lineage_type);
        habitat_type = HabitatType.Invalid;
        socket_index = -1;

        // Habitats are searched in lineage order, and the first unlocked empty socket wins.
        for (int i = 0; i < habitats.Length; ++i) {
            habitat_type = habitats[i];
            if (!is_unlocked(habitat_type)) { continue; }

            var animals = get_animals(habitat_type);
            for (int j = 0; j < animals.Length; ++j) {
                if (animals[j] == null && is_socket_unlocked(habitat_type, j)) {
                    socket_index = j;
                    return animals;
                }
            }
        }

        // Resets the out values, since the loop leaves habitat_type set to the last habitat it
        // tried.
        habitat_type = HabitatType.Invalid;
        socket_index = -1;
        return null;
    }

    /// <summary>Get max unlocked habitat type in all lineages.</summary>
    private static void get_max_habitats() {
        // We can't just use the enums as sequential. Have to take the save file into consideration.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i) {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            string save_key_max_habitat = string.Empty;
            s_save_keys_max_habitat_type.TryGetValue(lineage_type, out save_key_max_habitat);
            s_max_habitat_types_lineage[lineage_type] = SaveSystem.get_enum<HabitatType>(save_key_max_habitat, lineage_type == LineageType.Earth ? HabitatType.GrasslandMeadow : HabitatType.Invalid);
        }

        for (int i = 1; i < EnumList.HABITAT_TYPE.Length; ++i) {
            var habitat_type = EnumList.HABITAT_TYPE[i];
            var lineage_type = habitat_type.get_lineage_type();
            if (habitat_type == HabitatType.ComingSoon ||  !is_unlocked(habitat_type)) { continue; }
            if (LineageManager.get_index_in_lineage(habitat_type) > LineageManager.get_index_in_lineage(s_max_habitat_types_lineage[lineage_type])) { s_max_habitat_types_lineage[lineage_type] = habitat_type; }
        }

        // Invalid gets an explicit entry so lookups for it hit the cache and return Invalid.
        s_max_habitat_types_lineage[LineageType.Invalid] = HabitatType.Invalid;
    }

    /// <summary>Get profit info for the active lineage.</summary>
    private static ProfitInfo get_profit_info() {
        return get_profit_info(LineageManager.ActiveLineageType);
    }

    /// <summary>Get profit info for the specified lineage.</summary>
    private static ProfitInfo get_profit_info(LineageType lineage_type) {
        ProfitInfo profit_info = null;
        // A missing lineage gets a fresh entry on demand, so the profit getters never see null
        // here.
        if (!s_lineage_profit_info.TryGetValue(lineage_type, out profit_info)) {
            profit_info = new ProfitInfo(lineage_type);
            s_lineage_profit_info[lineage_type] = profit_info;
        }
        return profit_info;
    }

    /// <summary>Patch save data.</summary>
    private static void patch() {
        // Only patch once.
        if (!SaveSystem.has_key(SAVE_KEY_UNLOCKED_HABITAT_MEADOW, SaveKeyType.Other)) {
            return;
        }

        if (SaveSystem.get_bool(SAVE_KEY_UNLOCKED_HABITAT_FOREST_OAK, false)) {
            // Each old per-habitat unlock flag becomes an unlock timestamp of "now" on the new
            // habitat it maps to. The original unlock time is not kept.
            SaveSystem.set_double(s_save_keys_time_unlocked[HabitatType.JungleAmazon], Main.CurrentTime);
        }
        if (SaveSystem.get_bool(SAVE_KEY_UNLOCKED_HABITAT_FOREST_PINE, false)) {
            SaveSystem.set_double(s_save_keys_time_unlocked[HabitatType.SavannahTree], Main.CurrentTime);
        }
        if (SaveSystem.get_bool(SAVE_KEY_UNLOCKED_HABITAT_FOREST_AUTUMN, false)) {
            SaveSystem.set_double(s_save_keys_time_unlocked[HabitatType.MountainPurple], Main.CurrentTime);
        }
        if (SaveSystem.get_bool(SAVE_KEY_UNLOCKED_HABITAT_GRASSLAND, false)) {
            SaveSystem.set_double(s_save_keys_time_unlocked[HabitatType.TundraDusk], Main.CurrentTime);
        }
        if (SaveSystem.get_bool(SAVE_KEY_UNLOCKED_HABITAT_MEADOW, false)) {
            SaveSystem.set_double(s_save_keys_time_unlocked[HabitatType.GrasslandMeadow], Main.CurrentTime);
        }

        // Old socket-unlock values are copied onto the new per-habitat socket keys before the old
        // keys are removed below.
        SaveSystem.patch_bool(SAVE_KEY_UNLOCKED_SOCKETS_FOREST_OAK, s_save_keys_unlocked_sockets[HabitatType.JungleAmazon], SavePatchType.CopyOld);
        SaveSystem.patch_bool(SAVE_KEY_UNLOCKED_SOCKETS_FOREST_PINE, s_save_keys_unlocked_sockets[HabitatType.SavannahTree], SavePatchType.CopyOld);
        SaveSystem.patch_bool(SAVE_KEY_UNLOCKED_SOCKETS_FOREST_AUTUMN, s_save_keys_unlocked_sockets[HabitatType.MountainPurple], SavePatchType.CopyOld);
        SaveSystem.patch_bool(SAVE_KEY_UNLOCKED_SOCKETS_GRASSLAND, s_save_keys_unlocked_sockets[HabitatType.TundraDusk], SavePatchType.CopyOld);
        SaveSystem.patch_bool(SAVE_KEY_UNLOCKED_SOCKETS_MEADOW, s_save_keys_unlocked_sockets[HabitatType.GrasslandMeadow], SavePatchType.CopyOld);

        // This must stay last; it removes the marker key above, and running it earlier would lose
        // the data the copies read.
        SaveSystem.delete_matching_keys(SAVE_KEY_UNLOCKED_HABITAT_PATTERN);
    }

    /// <summary>Process first tick for the specified lineage.</summary>
    private static void process_first_tick(ProfitInfo profit_info, double profit, double time_delta) {
        // Reports offline profit once after a return. Absences under 90 seconds produce no event,
        // and no second event is sent within 90 seconds of the previous one.
        if (profit_info == null || !profit_info.IsFirstTick) {
            return;
        }

        if ((Main.CurrentTime - profit_info.TimePaused) < SECONDS_THRESHOLD) {
            return;
        }
        if (profit_info.TimeEventSent > 0 && (Main.CurrentTime - profit_info.TimeEventSent) < SECONDS_THRESHOLD) {
            return;
        }

        // The offline figure is the whole first-tick profit, including the VIP offline bonus added
        // in Update.
        profit_info.OfflineProfit = profit;
        profit_info.TimeEventSent = Main.CurrentTime;
        if (on_habitat_offline_profit_event != null) {
            on_habitat_offline_profit_event(profit_info.LineageType, profit_info.OfflineProfit, time_delta);
        }
    }

    /// <summary>Setup habitat definitions so that they are accessible by type and lineage.</summary>
    private static void setup_definitions() {
        // Reads the serialized definitions from the singleton's data asset; the lookups by type
        // and by lineage are filled from it.
        var definitions = ManagerSingleton<HabitatManager>.Data.m_habitat_definitions;
        for (int i = 0; i < definitions.Length; ++i) {
            var lineage_definitions = definitions[i];
            // Definitions of lineages that are not available are never registered, so
            // get_definition returns null for those habitats.
            if (!LineageManager.is_lineage_available(lineage_definitions.LineageType)) { continue; }
            s_habitat_definitions_lineage[lineage_definitions.LineageType] = lineage_definitions.Definitions;
            foreach (var definition in lineage_definitions.Definitions) {
                s_habitat_definitions[definition.HabitatType] = definition;
            }
        }
    }

    /// <summary>Listen for when an egg's habitat changes.</summary>
    private static void on_egg_habitat_changed_listener(Egg egg) {
        assign_egg(egg);
    }

    /// <summary>Listen for when an egg hatches.</summary>
    private static void on_egg_hatched_listener(Egg egg, Animal animal) {
        var habitat_type = egg.HabitatType;
        // Habitat upgrades unlock for good once an egg hatches in a habitat that still has locked
        // sockets and no empty unlocked one. The |= means the flag is never turned off again.
        IsHabitatUpgradeUnlocked |= get_num_sockets_locked(habitat_type) > 0 && !(get_num_sockets_empty(habitat_type) > 0);

        remove_egg(egg);
    }

    /// <summary>Listen for when game is paused.</summary>
    private static void on_game_paused_listener() {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i) {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            var profit_info = get_profit_info(lineage_type);
            if (profit_info == null) { continue; }

            // Marking every lineage as first-tick makes the next Update treat the elapsed time as
            // offline. TimePaused is used to measure how long the absence was.
            profit_info.IsFirstTick = true;
            profit_info.TimePaused = Main.CurrentTime;
        }
    }

    /// <summary>Listen for when the player's lineage changes.</summary>
    private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type) {
        if (previous_lineage_type == LineageType.Invalid) {
            return;
        }

        // Indexes directly rather than through get_profit_info, so a lineage missing from setup
        // would throw here. Only the lineage being left is marked as paused.
        var profit_info = s_lineage_profit_info[previous_lineage_type];
        profit_info.IsFirstTick = true;
        profit_info.TimePaused = Main.CurrentTime;
    }

    /// <summary>Listen for when the player's level changes.</summary>
    private static void on_player_level_changed_listener(int level_previous, int level_new) {
        // The flag only ever goes from false to true; dropping below the level requirement later
        // never relocks upgrades.
        IsHabitatUpgradeUnlocked |= level_new >= ManagerSingleton<HabitatManager>.Data.m_player_level_requirement_habitat_upgrade;
    }

    /// <summary>Update profit calculation for the active lineage.</summary>
    private void Update() {
        if (Main.IsPaused || !Main.IsGameInitialized) {
            return;
        }

        // Profit is evaluated every SECONDS_UPDATE_DELAY seconds instead of every frame, and each
        // tick uses the real elapsed game time, so skipping frames does not lose earnings.
        s_update_delay -= Time.deltaTime;
        if (s_lineage_profit_info == null || s_update_delay > 0) { return; }

        var lineage_type_active = LineageManager.ActiveLineageType;
        var habitat_types = LineageManager.get_habitat_types(lineage_type_active);
        var currency_type = lineage_type_active.get_currency_type_soft();

        var profit_info = get_profit_info(lineage_type_active);

        // The delay is reset before the null check, so ticks stay about 0.25 seconds apart even
        // when there is no profit info.
        s_update_delay = SECONDS_UPDATE_DELAY;

        if (profit_info == null) {
            return;
        }

        double profit = 0;

        // Keep track of whether or not profit per second changed this Update.
        double profit_per_second_previous = profit_info.ProfitPerSecond;

        // When the time-cheat flag is set, the tick uses the earlier of device time and game time,
        // so moving the clock forward cannot inflate the elapsed time used for earnings.
        var current_time = Main.IsTimeCheater ? Math.Min(Main.CurrentTimeDevice, Main.CurrentTime) : Main.CurrentTime;
        // Clamped at zero so a clock that moved backwards yields no negative delta; the tick still
        // runs but adds no offline bonus.
        var time_delta = Math.Max(0, current_time - profit_info.PreviousTickTime);
        var profit_boost_time_end = ProfitBoostManager.get_time_end(lineage_type_active);
        // The boost ended this tick only if its end time lies strictly between the previous tick
        // and now. For example, with the previous tick at 100, an end at 105 and now at 110, this
        // is true; an end at 95 or 115 is false.
        var event_boost_finished = (profit_boost_time_end < current_time && profit_boost_time_end > profit_info.PreviousTickTime);
        var is_first_tick = profit_info.IsFirstTick;
        var is_profit_per_second_dirty = false;

        // Per-second rates are rebuilt from zero each tick by summing the animals;
        // profit_per_second_previous above keeps the old value for the change check.
        profit_info.ProfitPerSecond = 0;
        profit_info.ProfitPerSecondNoTimedBonus = 0;

        for (int i = 0; i < habitat_types.Length; ++i) {
            var habitat_type = habitat_types[i];
            var animals = get_animals(habitat_type);

            s_extra_times.Clear();

            // Check baby event timestamps.
            var baby_profit_time_end = 0d;
            foreach (var baby_animal in animals) {
                if (baby_animal == null) { continue; }
                if (baby_animal.TimeBabyProfitEnds < current_time && baby_animal.TimeBabyProfitEnds > profit_info.PreviousTickTime) {
                    baby_profit_time_end = Math.Max(baby_profit_time_end, baby_animal.TimeBabyProfitEnds);
                }
            }
            // A baby bonus that ran out between the previous tick and now adds a split point, so
            // earnings before the end use the boosted rate and earnings after it do not.
            if (baby_profit_time_end < current_time && baby_profit_time_end > profit_info.PreviousTickTime) {
                s_extra_times.Add(baby_profit_time_end);
            }

            // Add in the extra time we need to calculate.
            if (event_boost_finished) {
                s_extra_times.Add(profit_boost_time_end);
            }

            // Split points must be ticked in ascending time order, because each animal tick
            // advances from its own last tick time.
            if (s_extra_times.Count > 1) {
                s_extra_times.Sort();
            }

            for (int j = 0, j_count = animals.Length; j < j_count; ++j) {
                var animal = animals[j];
                if (animal == null) { continue; }

                if (!is_profit_per_second_dirty && animal.IsDirty) {
                    is_profit_per_second_dirty = true;
                }

                // These are from any other special events running.
                for (int k = 0; k < s_extra_times.Count; ++k) {
                    // Ticks to just before each split point, 0.01 seconds early, so the span up to
                    // the end is still counted at the boosted rate. The final tick to current_time
                    // covers the rest.
                    profit += animal.tick(s_extra_times[k] - 0.01, is_first_tick);
                }
                if (s_extra_times.Count > 0) {
                    // After split ticks the animal's cached rate may be stale, so it is marked
                    // dirty to force a recompute on the final tick.
                    animal.set_dirty();
                }

                profit += animal.tick(current_time, is_first_tick);
                profit_info.ProfitPerSecond += animal.ProfitPerSecond;
                profit_info.ProfitPerSecondNoTimedBonus += animal.ProfitPerSecondNoTimedBonus;

                if (animal.IsPreviousDirty) {
                    animal.save_previous_tick();
                }
            }
        }

        // On the first tick after a pause or a lineage switch, any positive delta counts as
        // offline time. Otherwise the VIP offline bonus applies only when more than 90 seconds
        // passed, so ordinary 0.25 second ticks never get it.
        var time_delta_limit = (profit_info.IsFirstTick) ? 0 : SECONDS_THRESHOLD;
        // Skipped when profit is already at the cap, so the multiplication cannot overflow to
        // infinity.
        if (time_delta > time_delta_limit && profit < 1e+308) {
            profit += (profit * VIPManager.CoefficientOfflineProfit);
        }

        // Profit and rates are capped at 1e+308, just under double.MaxValue, so later sums stay
        // finite.
        profit = Math.Min(1e+308, profit);
        profit_info.ProfitPerSecond = Math.Min(profit_info.ProfitPerSecond, 1e+308);
        profit_info.ProfitPerSecondNoTimedBonus = Math.Min(profit_info.ProfitPerSecondNoTimedBonus, 1e+308);
        profit_info.PreviousTickTime = current_time;

        // The first tick is excluded so a catch-up tick after a pause cannot set a new maximum
        // rate.
        if (profit_info.ProfitPerSecond > profit_info.MaxProfitPerSecond && !profit_info.IsFirstTick) {
            profit_info.MaxProfitPerSecond = profit_info.ProfitPerSecond;
        }
        if (profit_info.ProfitPerSecondNoTimedBonus > profit_info.MaxProfitPerSecondNoTimedBonus && !profit_info.IsFirstTick) {
            profit_info.MaxProfitPerSecondNoTimedBonus = profit_info.ProfitPerSecondNoTimedBonus;
        }

        // Once the currency is maxed, this tick's profit is dropped rather than banked, and the
        // previous balance and rate snapshots keep their old values.
        if (!CurrencyManager.is_amount_maxed(currency_type)) {
            CurrencyManager.add_amount(currency_type, profit, CurrencySource.Animal);
            profit_info.PreviousTickBalance = CurrencyManager.get_amount(currency_type);
            profit_info.PreviousTickProfitPerSecond = profit_info.ProfitPerSecondNoTimedBonus;
        }

        // The offline event must run before IsFirstTick is cleared, because process_first_tick
        // returns early unless the flag is set.
        if (profit_info.IsFirstTick) {
            process_first_tick(profit_info, profit, time_delta);
            profit_info.IsFirstTick = false;
        }

        // The change event fires only if some animal was dirty or the total rate actually changed.
        // This keeps listeners from being called four times a second for nothing.
        if (!is_profit_per_second_dirty && profit_info.ProfitPerSecond == profit_per_second_previous) {
            return;
        }
        if (on_habitat_profit_changed_event != null) {
            on_habitat_profit_changed_event(lineage_type_active, profit_per_second_previous, profit_info.ProfitPerSecond);
        }
    }

    #endregion
}

using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Handles all perks related code.
/// </summary>
public class PerkManager : ManagerSingleton<PerkManager>
{
    #region Static

    #region Properties

    public static PerkDefinition RootDefinition {
        get; private set;
    }

    public static bool IsUnlocked {
        // This depends on both the player level and the A/B variable, so it can change at runtime
        // without any perk state changing.
        get { return (PlayerManager.Level >= PlayerLevelRequirement); }
    }

    public static int PlayerLevelRequirement {
        // The cast assumes the variable is registered as an int. A different type would throw
        // InvalidCastException.
        get { return ABVariables.PERK_PLAYER_LEVEL_REQUIREMENT.Value; }
    }

    #endregion
    #endregion

    #region Events

    public static event Action<PerkDefinition> on_perk_activated_event;

    public static event Action on_perks_reset_event;

    #endregion

    #region Static

    #region Public

    /// <summary>
    /// Sets up all static data in the manager.
    /// </summary>
    public static void setup()
    {
        // Listeners are set up before definitions are built, so nothing fired during
        // setup_definitions is missed.
        add_listeners();
        setup_definitions();
    }

    /// <summary>
    /// Activates the given definition.
    /// </summary>
    /// <param name="definition">   The definition </param>
    public static void activate(PerkDefinition definition)
    {
        // Activation is idempotent. Re-activating an active perk does not raise the event a second
        // time.
        if (definition == null || is_active(definition)) {
            return;
        }

        // The active flag is stored under the definition's UniqueID, so changing a UniqueID drops
        // that perk's saved state.
        SaveSystem.set_bool(definition.UniqueID, true);

        if (on_perk_activated_event != null) {
            on_perk_activated_event(definition);
        }
    }

    /// <summary>
    /// Gets a perk definition by the given hex value.
    /// </summary>
    /// <param name="hex_value">    The hex value </param>
    /// <returns>   The perk definition </returns>
    public static PerkDefinition get_definition(string hex_value)
    {
        PerkDefinition definition = null;
        // This returns null for an unknown hex. It depends on setup() having filled the map;
        // before that the map is null.
        s_definition_map_hex.TryGetValue(hex_value, out definition);
        return definition;
    }

    /// <summary>
    /// Gets all perk definitions of a particular lineage type.
    /// </summary>
    /// <param name="lineage_type"> Lineage type </param>
    /// <returns>   The definitions </returns>
    public static PerkDefinition[] get_definitions(LineageType lineage_type)
    {
        // This returns a shared empty array, not null, so callers can loop without a null check.
        // They must not write into it.
        if (s_definition_map_lineage.is_null_or_empty()) {
            return PerkDefinition.EMPTY_ARRAY;
        }

        PerkDefinition[] definitions = null;
        s_definition_map_lineage.TryGetValue(lineage_type, out definitions);

        if (definitions.is_null_or_empty()) {
            return PerkDefinition.EMPTY_ARRAY;
        }

        return definitions;
    }

    /// <summary>
    /// Gets all perk definitions which have the corresponding perk_type.
    /// </summary>
    /// <param name="perk_type">    Perk type </param>
    /// <returns>   The definitions </returns>
    public static PerkDefinition[] get_definitions(PerkType perk_type)
    {
        // This scans every definition instead of using s_definition_map, so a new array is built
        // on each call.
        if (perk_type == PerkType.Invalid) {
            return PerkDefinition.EMPTY_ARRAY;
        }

        var definitions = new List<PerkDefinition>();
        for (int i = 0; i < s_definitions.Length; ++i) {
            var definition = s_definitions[i];
            if (definition.PerkType == perk_type) {
                definitions.Add(definition);
            }
        }

        return definitions.ToArray();
    }

    /// <summary>
    /// Gets perk definitions which have requirements w/ the given hex value.
    /// </summary>
    /// <param name="hex_value">    Hex value </param>
    /// <returns>   The definitions </returns>
    public static List<PerkDefinition> get_definitions_with_requirement(string hex_value)
    {
        var definitions = new List<PerkDefinition>();
        for (int i = 0; i < s_definitions.Length; ++i) {
            var definition = s_definitions[i];
            if (definition.has_requirement(hex_value)) {
                definitions.Add(definition);
            }
        }

        return definitions;
    }

    /// <summary>
    /// Gets the number of active perks.
    /// </summary>
    /// <param name="currency_type">    The currency type </param>
    /// <returns>   Number of purchased perks </returns>
    public static int get_num_perks_active(CurrencyType currency_type)
    {
        return get_num_perks_active(EnumHelper.get_lineage_type(currency_type));
    }

    /// <summary>
    /// Gets the number of active perks.
    /// </summary>
    /// <param name="lineage_type"> The lineage type </param>
    /// <returns>   Number of purchased perks </returns>
    public static int get_num_perks_active(LineageType lineage_type) {
        int num = 0;

        PerkDefinition[] definitions = get_definitions(lineage_type);
        // get_definitions never returns null, so this guard only catches a lineage with no perks.
        if (ZooHelper.is_null_empty(definitions)) {
            return 0;
        }

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            if (is_active(definition)) {
                ++num;
            }
        }

        return num;
    }

    /// <summary>
    /// Gets the number of available perks.
    /// </summary>
    /// <param name="currency_type">    The currency type </param>
    /// <returns>   Number of perks </returns>
    public static int get_num_perks_available(CurrencyType currency_type)
    {
        return get_num_perks_available(EnumHelper.get_lineage_type(currency_type));
    }

    /// <summary>
    /// Gets the number of available perks.
    /// </summary>
    /// <param name="lineage_type"> Lineage type </param>
    /// <returns>   Number of perks </returns>
    public static int get_num_perks_available(LineageType lineage_type)
    {
        // Nothing counts as available until the player reaches the perk level requirement.
        if (!PerkManager.IsUnlocked) {
            return 0;
        }

        int num = 0;

        PerkDefinition[] definitions = get_definitions(lineage_type);
        if (ZooHelper.is_null_empty(definitions)) {
            return 0;
        }

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            // An entry counts only if it is not yet active, is marked available, and can be
            // afforded right now.
            if (is_active(definition) || !definition.IsAvailable) {
                continue;
            }

            if (ProductPerk.can_afford(definition)) {
                ++num;
            }
        }

        return num;
    }

    /// <summary>
    /// Gets the number of inactive perks.
    /// </summary>
    /// <param name="currency_type">    The currency type </param>
    /// <returns>   Number of inactive perks </returns>
    public static int get_num_perks_inactive(CurrencyType currency_type)
    {
        return get_num_perks_inactive(EnumHelper.get_lineage_type(currency_type));
    }

    /// <summary>
    /// Gets the number of inactive perks.
    /// </summary>
    /// <param name="lineage_type"> Lineage type </param>
    /// <returns>   Number of inactive perks </returns>
    public static int get_num_perks_inactive(LineageType lineage_type) {
        int num = 0;

        PerkDefinition[] definitions = get_definitions(lineage_type);
        if (ZooHelper.is_null_empty(definitions)) {
            return 0;
        }

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            if (!is_active(definition)) {
                ++num;
            }
        }

        return num;
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type)
    {
        // Invalid filters act as wildcards for filtered perks only, because a perk is skipped only
        // when it declares that filter and the value does not match. A perk that is restricted by
        // animal type, for example, will not count when animal_type is Invalid, unless is_relevant
        // accepts Invalid.
        return get_total_value(perk_type, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, AnimalType.Invalid, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="animal">       The animal </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, Animal animal)
    {
        // An animal supplies every filter except tier, so perks restricted by tier never apply to
        // this overload.
        HabitatCategory category = EnumHelper.get_habitat_category(animal.HabitatType);
        return get_total_value(perk_type, animal.LineageType, category, animal.HabitatType,
            animal.AnimalCategory, animal.AnimalType, animal.Rarity, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">        The perk type </param>
    /// <param name="animal_category">  The animal category </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, AnimalCategory animal_category)
    {
        return get_total_value(perk_type, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            animal_category, AnimalType.Invalid, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="animal_type">  The animal type </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, AnimalType animal_type)
    {
        return get_total_value(perk_type, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, animal_type, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="egg">          The egg </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, Egg egg)
    {
        var habitat_category = EnumHelper.get_habitat_category(egg.HabitatType);
        // Eggs are matched on their minimum rarity, and animal category and type are left as
        // Invalid.
        return get_total_value(perk_type, egg.LineageType, habitat_category, egg.HabitatType,
            AnimalCategory.Invalid, AnimalType.Invalid, egg.RarityMin, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="lineage_type"> The lineage type </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, LineageType lineage_type)
    {
        return get_total_value(perk_type, lineage_type, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, AnimalType.Invalid, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="tier_type">    The tier type </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, TierType tier_type)
    {
        return get_total_value(perk_type, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, AnimalType.Invalid, Rarity.Invalid, tier_type);
    }

    /// <summary>
    /// Gets the total value of all active perks of a particular perk type.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <param name="product_type"> The product type </param>
    /// <returns>   The total value of the perk </returns>
    public static double get_total_value(PerkType perk_type, ProductType product_type)
    {
        // Product perks check only PerkType and is_relevant(product_type). The other filter flags
        // are not tested here, and an Invalid perk or product always returns 0.
        if (perk_type == PerkType.Invalid ||
            product_type == ProductType.Invalid) {
            return 0.0;
        }

        var definitions = get_definitions(LineageManager.ActiveLineageType);
        if (ZooHelper.is_null_empty(definitions)) {
            return 0.0;
        }

        bool is_additive = EnumHelper.is_additive(perk_type);
        // Additive types start from 0 and sum their values. Others start from 1 and multiply, e.g.
        // two active 0.9 perks give 0.81, and no matching perk gives 1.0.
        double total_value = is_additive ? 0.0 : 1.0;

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            if (definition.PerkType != perk_type || !is_active(definition)) {
                continue;
            }

            if (!definition.is_relevant(product_type)) {
                continue;
            }

            if (is_additive) {
                total_value += definition.Value;
            }
            else {
                total_value *= definition.Value;
            }
        }

        return total_value;
    }

    /// <summary>
    /// Returns true if any of the given conditions are satisfied.
    /// </summary>
    /// <param name="perk_types">   The perk types </param>
    /// <returns>   true if any are satisfied, false otherwise </returns>
    public static bool is_any_active(PerkType[] perk_types)
    {
        return is_any_active(perk_types, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, AnimalType.Invalid, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Returns true if the given condition is satisfied.
    /// </summary>
    /// <param name="definition">   The definition </param>
    /// <returns>   true if satisfied, false otherwise </returns>
    public static bool is_active(PerkDefinition definition)
    {
        if (definition == null) {
            return false;
        }

        // Only the saved flag decides this. Lineage, availability and the level requirement are
        // not checked.
        return SaveSystem.get_bool(definition.UniqueID, false);
    }

    /// <summary>
    /// Returns true if the given condition is satisfied.
    /// </summary>
    /// <param name="perk_type">    The perk type </param>
    /// <returns>   true if satisfied, false otherwise </returns>
    public static bool is_active(PerkType perk_type)
    {
        return is_active(perk_type, LineageManager.ActiveLineageType, HabitatCategory.Invalid, HabitatType.Invalid,
            AnimalCategory.Invalid, AnimalType.Invalid, Rarity.Invalid, TierType.Invalid);
    }

    /// <summary>
    /// Gets if any perks can be afforded for the given lineage_type.
    /// </summary>
    /// <param name="lineage_type"> The lineage type </param>
    /// <returns>   true if the perk is affordable, false otherwise </returns>
    public static bool is_perk_affordable(LineageType lineage_type) {

        PerkDefinition[] definitions = get_definitions(lineage_type);
        if (ZooHelper.is_null_empty(definitions)) {
            return false;
        }

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            if (is_active(definition) || !definition.IsAvailable) {
                continue;
            }

            if (ProductPerk.can_afford(definition)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Localizes all strings for the manager
    /// </summary>
    public static void localize_strings()
    {
        for (int i = 0; i < s_definitions.Length; ++i) {
            s_definitions[i].localize_strings();
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// Adds all event listeners.
    /// </summary>
    private static void add_listeners()
    {
        // This clears first so that calling setup() more than once does not add duplicate
        // subscriptions.
        remove_listeners();
    }

    /// <summary>
    /// Alters the given definitions based on the given text.
    /// </summary>
    /// <param name="map">      Map </param>
    /// <param name="text">     Text </param>
    private static void alter_definitions(Dictionary<string, PerkDefinition> map, string text)
    {
        // Each entry separated by '|' must split into exactly 13 comma-separated fields. Any other
        // count, or an id not in the map, is skipped without an error.
        const int Perk_Parts_Count = 13;
        var perk_definitions = StringHelper.split_list(text, '|');
        for (int i = 0; i < perk_definitions.Length; ++i) {
            var values = StringHelper.split_list_element(perk_definitions[i], ',');
            if (values.Length != Perk_Parts_Count) {
                continue;
            }

            // The first field is matched against the hex map keys, so it must be the perk's Hex
            // value.
            var definition_id = values[0];
            if (!map.ContainsKey(definition_id)) {
                continue;
            }

            var definition = map[definition_id];
            var alteration = new PerkDefinitionAlteration();
            alteration.PerkType = EnumHelper.get_perk_type(values[1]);
            // A failed parse leaves the field at 0.0 instead of skipping the entry, so a malformed
            // number still reaches alter().
            double.TryParse(values[2], out alteration.Value);
            double.TryParse(values[3], out alteration.PriceAmount);
            // The list fields inside an entry use ':' as their separator, so names must not
            // contain ':', ',' or '|'.
            alteration.AnimalCategories = StringHelper.split_list(values[4], ':').Select<string, AnimalCategory>(EnumHelper.get_animal_category).ToArray();
            alteration.AnimalTypes = StringHelper.split_list(values[5], ':').Select<string, AnimalType>(EnumHelper.get_animal_type).ToArray();
            alteration.HabitatTypes = StringHelper.split_list(values[6], ':').Select<string, HabitatType>(EnumHelper.get_habitat_type).ToArray();
            alteration.ProductTypes = StringHelper.split_list(values[7], ':').Select<string, ProductType>(EnumHelper.get_product_type).ToArray();
            alteration.Rarities = StringHelper.split_list(values[8], ':').Select<string, Rarity>(EnumHelper.get_rarity).ToArray();
            alteration.TierTypes = StringHelper.split_list(values[9], ':').Select<string, TierType>(EnumHelper.get_tier_type).ToArray();
            alteration.LocalizationKeyDisplayName = values[10];
            alteration.LocalizationKeyDescription = values[11];
            alteration.PerkCategory = EnumHelper.get_perk_category(values[12]);
            definition.alter(alteration);
        }
    }

    /// <summary>
    /// Assigns a sort weight to the definitions within this branch
    /// </summary>
    /// <param name="definition">       Perk definition </param>
    /// <param name="sort_weight">      Sort weight </param>
    private static void assign_sort_weight(PerkDefinition definition, int sort_weight)
    {
        // The post-increment means every child gets the parent's weight plus one, so the weight
        // equals the depth in the tree. Siblings share a weight, e.g. the root is 0, its branches
        // are 1 and their branches are 2.
        definition.SortWeight = sort_weight++;

        var branches = definition.Branches;
        for (var i = 0; i < branches.Length; ++i) {
            // This recursion has no cycle guard, so the Branches graph must be a tree reachable
            // from the root.
            assign_sort_weight(branches[i], sort_weight);
        }
    }

    /// <summary>
    /// Gets the total value of a particular perk type.
    /// </summary>
    /// <param name="perk_type">            The perk type </param>
    /// <param name="lineage_type">         The lineage type </param>
    /// <param name="habitat_category">     The habitat category </param>
    /// <param name="habitat_type">         The habitat type </param>
    /// <param name="animal_category">      The animal category </param>
    /// <param name="animal_type">          The animal type </param>
    /// <param name="rarity">               The rarity type </param>
    /// <param name="tier_type">            The tier type </param>
    /// <returns>   The total value of the perk </returns>
    private static double get_total_value(PerkType perk_type, LineageType lineage_type, HabitatCategory habitat_category,
        HabitatType habitat_type, AnimalCategory animal_category, AnimalType animal_type, Rarity rarity, TierType tier_type)
    {
        if (perk_type == PerkType.Invalid) {
            return 0.0;
        }

        var definitions = get_definitions(lineage_type);
        if (ZooHelper.is_null_empty(definitions)) {
            return 0.0;
        }

        bool is_additive = EnumHelper.is_additive(perk_type);
        double total_value = is_additive ? 0.0 : 1.0;

        for (int i = 0; i < definitions.Length; ++i) {
            var definition = definitions[i];
            if (definition.PerkType != perk_type || !is_active(definition)) {
                continue;
            }

            // Each filter applies only when the definition has that flag set. Unflagged dimensions
            // do not restrict the match.
            if (definition.IsAnimalCategory && !definition.is_relevant(animal_category)) {
                continue;
            }

            if (definition.IsAnimalType && !definition.is_relevant(animal_type)) {
                continue;
            }

            if (definition.IsHabitatCategory && !definition.is_relevant(habitat_category)) {
                continue;
            }

            if (definition.IsHabitatType && !definition.is_relevant(habitat_type)) {
                continue;
            }

            if (definition.IsRarity && !definition.is_relevant(rarity)) {
                continue;
            }

            if (definition.IsTierType && !definition.is_relevant(tier_type)) {
                continue;
            }

            if (is_additive) {
                total_value += definition.Value;
            }
            else {
                total_value *= definition.Value;
            }
        }

        return total_value;
    }

    /// <summary>
    /// Returns true if any of the given conditions are satisfied.
    /// </summary>
    /// <param name="perk_types">       The perk types </param>
    /// <param name="lineage_type">     The lineage type </param>
    /// <param name="habitat_category"> The habitat category </param>
    /// <param name="habitat_type">     The habitat type </param>
    /// <param name="animal_category">  The animal category </param>
    /// <param name="animal_type">      The animal type </param>
    /// <param name="rarity">           The rarity type </param>
    /// <param name="tier_type">        The tier type </param>
    /// <returns>   true if any are satisfied, false otherwise </returns>
    private static bool is_any_active(PerkType[] perk_types, LineageType lineage_type, HabitatCategory habitat_category,
        HabitatType habitat_type, AnimalCategory animal_category, AnimalType animal_type, Rarity rarity, TierType tier_type)
    {
        if (ZooHelper.is_null_empty(perk_types)) {
            return false;
        }

        for (int i = 0; i < perk_types.Length; ++i) {
            if (is_active(perk_types[i], lineage_type, habitat_category, habitat_type, animal_category, animal_type, rarity, tier_type)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the given condition is satisfied.
    /// </summary>
    /// <param name="perk_type">        The perk type </param>
    /// <param name="lineage_type">     The lineage type </param>
    /// <param name="habitat_category"> The habitat category </param>
    /// <param name="habitat_type">     The habitat type </param>
    /// <param name="animal_category">  The animal category </param>
    /// <param name="animal_type">      The animal type </param>
    /// <param name="rarity">           The rarity type </param>
    /// <param name="tier_type">        The tier type </param>
    /// <returns>   true if satisfied, false otherwise </returns>
    private static bool is_active(PerkType perk_type, LineageType lineage_type, HabitatCategory habitat_category,
        HabitatType habitat_type, AnimalCategory animal_category, AnimalType animal_type, Rarity rarity, TierType tier_type)
    {
        double total_value = get_total_value(perk_type, lineage_type, habitat_category, habitat_type, animal_category, animal_type, rarity, tier_type);
        if (EnumHelper.is_additive(perk_type)) {
            // A perk type counts as active when its combined total differs from the identity: 0
            // for additive types, 1 for multiplicative ones. An active perk whose value equals the
            // identity, or perks that cancel each other out, read as inactive.
            return (total_value != 0.0);
        }

        return (total_value != 1.0);
    }

    /// <summary>
    /// Removes all event listeners.
    /// </summary>
    private static void remove_listeners()
    {
    }

    /// <summary>
    /// Sets up all perk definitions.
    /// </summary>
    private static void setup_definitions()
    {
        // All maps are rebuilt from scratch on each call. Readers see the new instances only after
        // this returns.
        var manager = Data;
        RootDefinition = null;

        var lineage_map = new Dictionary<PerkType, List<PerkDefinition>>(new EnumEqualityComparer<PerkType>());

        s_definition_map_hex = new Dictionary<string, PerkDefinition>(100);
        s_definition_map_lineage = new Dictionary<LineageType, PerkDefinition[]>(new EnumEqualityComparer<LineageType>());
        s_definition_map = new Dictionary<PerkType, PerkDefinition[]>(new EnumEqualityComparer<PerkType>());

        var definitions = new List<PerkDefinition>(100);
        var arr_def_lineage = manager.m_definitions_per_lineage;
        for (int i = 0; i < arr_def_lineage.Length; ++i) {
            var definition = arr_def_lineage[i];
            // If two entries share a lineage type, the later one replaces the earlier in this map,
            // but both still go into s_definitions.
            s_definition_map_lineage[definition.LineageType] = definition.Definitions;
            definitions.AddRange(definition.Definitions);
        }

        s_definitions = definitions.ToArray();
        for (int i = 0; i < s_definitions.Length; ++i) {
            var definition = s_definitions[i];
            var perk_type = definition.PerkType;

            List<PerkDefinition> definition_list = null;
            if (!lineage_map.TryGetValue(perk_type, out definition_list) || definition_list == null) {
                definition_list = new List<PerkDefinition>(10);
                lineage_map[perk_type] = definition_list;
            }

            definition_list.Add(definition);
        }

        foreach (var kv_pair in lineage_map) {
            s_definition_map[kv_pair.Key] = kv_pair.Value.ToArray();
        }

        for (int i = 0; i < s_definitions.Length; ++i) {
            var definition = s_definitions[i];
            // Each definition's own setup runs before Hex is read and before alterations are
            // applied, so anything derived there comes from the asset values.
            definition.setup();

            // The first definition marked IsRoot wins. If none is marked, RootDefinition stays
            // null and assign_sort_weight below will fail.
            if (RootDefinition == null && definition.IsRoot) {
                RootDefinition = definition;
            }

            // If two definitions share a Hex, the later one replaces the earlier, and only that
            // later one can be found or altered.
            s_definition_map_hex[definition.Hex] = definition;
        }

        // Remote alterations are applied after the maps are built, so a changed PerkType does not
        // move a definition between s_definition_map lists.
        alter_definitions(s_definition_map_hex, ABVariables.PERK_DEFINITIONS.Value);

        // Assign sort weights
        assign_sort_weight(RootDefinition, 0);
    }

    [UnityEngine.SerializeField]
    private PerkDefinitionLineage[] m_definitions_per_lineage = null;

    /// <summary>
    /// Map between hex value and the perk definition.
    /// </summary>
    private static Dictionary<string, PerkDefinition> s_definition_map_hex = null;

    /// <summary>
    /// Map between lineage type and the perks available.
    /// </summary>
    private static Dictionary<LineageType, PerkDefinition[]> s_definition_map_lineage = null;

    /// <summary>
    /// All perk definitions.
    /// </summary>
    private static PerkDefinition[] s_definitions = null;

    /// <summary>
    /// Map between perk type and the perk definitions.
    /// </summary>
    private static Dictionary<PerkType, PerkDefinition[]> s_definition_map = null;

    #endregion
    #endregion
}

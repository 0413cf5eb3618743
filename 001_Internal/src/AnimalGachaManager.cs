/*
 * Picks animals for gacha spins and shop offers. setup builds static tables from every animal
 * definition: per-tier weight totals, display showcases sorted by sort weight, five rarity puddles
 * that each get the full entry list, and a guided first set parsed from an AB variable. It must
 * run before any draw or showcase query. award_animal checks the lineage and tier, may take an
 * entry from the first set, and otherwise draws a puddle and then an entry. It then creates and
 * houses the animal and updates the saved streak counters and cooldowns. Shop picks share
 * CurrentLineageType with can_add_to_shop and save a date per animal that blocks it from being
 * offered again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimalGachaManager : ManagerSingleton<AnimalGachaManager>
{
    private const String SAVE_KEY_CONSECUTIVE_RARITY_01 = "AnimalGachaManager::ConsecutiveRarity_01";
    private const String SAVE_KEY_CONSECUTIVE_RARITY_03 = "AnimalGachaManager::ConsecutiveRarity_03";
    private const String SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_BRONZE = "AnimalGachaManager::NextValidLifetimeSpinsRarity_05_Bronze";
    private const String SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_SILVER = "AnimalGachaManager::NextValidLifetimeSpinsRarity_05_Silver";
    private const String SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_GOLD = "AnimalGachaManager::NextValidLifetimeSpinsRarity_05_Gold";
    private const String SAVE_KEY_SHOP_DATE = "AnimalGachaManager::ShopDate{0}";

    /// <summary>
    /// These tables stay null until setup fills them. Any method that reads s_pool, s_first_entries
    /// or a showcase before then throws a NullReferenceException.
    /// </summary>
    private static AnimalGachaEntry[] s_entries = null;
    private static AnimalGachaEntry[] s_first_entries = null;
    private static AnimalGachaPuddle[] s_pool = null;
    private static AnimalGachaEntry[] s_showcase_bronze = null;
    private static AnimalGachaEntry[] s_showcase_silver = null;
    /// <summary>
    /// Each total is the sum of the five per-rarity weights of its tier. For example, bronze
    /// weights 50, 30, 12, 6 and 2 give 100. These totals are computed once in setup, so changing a
    /// weight field at runtime does not update them.
    /// </summary>
    private static Int32 s_weight_total_bronze = 0;
    private static Int32 s_weight_total_silver = 0;
    private static Int32 s_weight_total_gold = 0;

    [HideInInspector]
    [SerializeField]
    private Int32 m_weight_silver_rarity_01 = 0;

    [HideInInspector]
    [SerializeField]
    private Int32 m_weight_silver_rarity_02 = 0;

    /// <summary>
    /// These are spins added to the lifetime spin count after a rarity-05 award; set_cooldowns uses
    /// them to compute the next valid spin for each tier.
    /// </summary>
    [SerializeField]
    private Int32 m_cooldown_spins_rarity_05_bronze = 0;

    [SerializeField]
    private Int32 m_cooldown_spins_rarity_05_silver = 0;

    [SerializeField]
    private Int32 m_cooldown_spins_rarity_05_gold = 0;

    /// <summary>
    /// These are the defaults the NextValidLifetimeSpins properties return while no value has been
    /// saved yet, before the first rarity-05 award.
    /// </summary>
    [SerializeField]
    private Int32 m_first_valid_lifetime_spins_rarity_05_bronze = 0;

    [SerializeField]
    private Int32 m_first_valid_lifetime_spins_rarity_05_silver = 0;

    [SerializeField]
    private Int32 m_first_valid_lifetime_spins_rarity_05_gold = 0;

    /// <summary>
    /// These are the base rarity weights per tier. get_weight_base and get_weight_base_total return
    /// them, and setup sums them.
    /// </summary>
    [SerializeField]
    private Int32 m_weight_bronze_rarity_01 = 0;

    [SerializeField]
    private Int32 m_weight_bronze_rarity_02 = 0;

    [SerializeField]
    private Int32 m_weight_bronze_rarity_03 = 0;

    [SerializeField]
    private Int32 m_weight_bronze_rarity_04 = 0;

    [SerializeField]
    private Int32 m_weight_bronze_rarity_05 = 0;

    [SerializeField]
    private Int32 m_weight_silver_rarity_03 = 0;

    [SerializeField]
    private Int32 m_weight_silver_rarity_04 = 0;

    [SerializeField]
    private Int32 m_weight_silver_rarity_05 = 0;

    [SerializeField]
    private Int32 m_weight_gold_rarity_01 = 0;

    [SerializeField]
    private Int32 m_weight_gold_rarity_02 = 0;

    [SerializeField]
    private Int32 m_weight_gold_rarity_03 = 0;

    [SerializeField]
    private Int32 m_weight_gold_rarity_04 = 0;

    [SerializeField]
    private Int32 m_weight_gold_rarity_05 = 0;

    /// <summary>
    /// This class only exposes these tuning values through static properties. It never reads them
    /// itself.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    private Single m_decay_consecutive_rarity_01 = 0;

    [Range(0, 1)]
    [SerializeField]
    private Single m_decay_consecutive_rarity_03 = 0;

    [Range(0, 1)]
    [SerializeField]
    private Single m_near_miss_chance = 0;

    [Range(0, 1)]
    [SerializeField]
    private Single m_threshold_percent_acquired_non_duplicate = 0;

    /// <summary>
    /// The steps run in order. Totals come first, then the entries; the showcases and puddles are
    /// built from those entries. parse_entries runs last because it looks up animals in s_entries.
    /// Calling setup again rebuilds every table from fresh entries.
    /// </summary>
    public static void setup()
    {
        s_weight_total_bronze = Data.m_weight_bronze_rarity_01 + Data.m_weight_bronze_rarity_02 + Data.m_weight_bronze_rarity_03 + Data.m_weight_bronze_rarity_04 + Data.m_weight_bronze_rarity_05;
        s_weight_total_silver = Data.m_weight_silver_rarity_01 + Data.m_weight_silver_rarity_02 + Data.m_weight_silver_rarity_03 + Data.m_weight_silver_rarity_04 + Data.m_weight_silver_rarity_05;
        s_weight_total_gold = Data.m_weight_gold_rarity_01 + Data.m_weight_gold_rarity_02 + Data.m_weight_gold_rarity_03 + Data.m_weight_gold_rarity_04 + Data.m_weight_gold_rarity_05;

        AnimalDefinition[] animal_definitions = AnimalManager.get_definitions(x => true);
        s_entries = animal_definitions.Select(x => new AnimalGachaEntry(x)).ToArray();
        s_showcase_bronze = s_entries.Where(x => x.Definition.IsInGachaPoolBronze).ToArray();
        s_showcase_silver = s_entries.Where(x => x.Definition.IsInGachaPoolSilver).ToArray();
        // Sorting is ascending by each definition's showcase sort weight. Array.Sort is not
        // stable, so entries with equal weights can come out in any order.
        Array.Sort(s_showcase_bronze, compare_showcase_bronze);
        Array.Sort(s_showcase_silver, compare_showcase_silver);

        s_pool = new AnimalGachaPuddle[]
        {
            new AnimalGachaPuddle(Rarity._01, s_entries),
            new AnimalGachaPuddle(Rarity._02, s_entries),
            new AnimalGachaPuddle(Rarity._03, s_entries),
            new AnimalGachaPuddle(Rarity._04, s_entries),
            new AnimalGachaPuddle(Rarity._05, s_entries)
        };

        // Names in the variable that match no definition are dropped. The first set can therefore
        // be shorter than the list, or empty.
        s_first_entries = parse_entries(s_entries, ABVariables.GACHA_INITIAL_ANIMALS.Value);
    }

    public static Animal AwardedAnimal { get; private set; }
    public static AnimalGachaEntry SelectedEntry { get; private set; }
    public static LineageType CurrentLineageType { get; private set; }
    public static TierType CurrentSpinType { get; private set; }

    public static Double CooldownFreeSpin { get { return ABVariables.GACHA_FREE_SPIN_COOLDOWN.Value; } }
    public static Single DecayConsecutiveRarity_01 { get { return Data.m_decay_consecutive_rarity_01; } }
    public static Single DecayConsecutiveRarity_03 { get { return Data.m_decay_consecutive_rarity_03; } }
    /// <summary>
    /// The feature counts as unlocked if the player meets the level requirement, holds at least one
    /// token of any tier, or has ever spun.
    /// </summary>
    public static Boolean IsUnlocked
    {
        get
        {
            if (PlayerManager.Level >= PlayerLevelRequirement)
                return true;

            if (CurrencyManager.has_amount(CurrencyType.TokenGachaBronze, 1))
                return true;

            if (CurrencyManager.has_amount(CurrencyType.TokenGachaSilver, 1))
                return true;

            if (CurrencyManager.has_amount(CurrencyType.TokenGachaGold, 1))
                return true;

            return Statistics.get_num_gacha_spins() > 0;
        }
    }
    public static Single NearMissChance { get { return Data.m_near_miss_chance; } }
    /// <summary>
    /// Each getter falls back to the serialized first-valid value when nothing has been saved, so
    /// the first rarity-05 gate comes from configuration. After that, set_cooldowns writes the
    /// value.
    /// </summary>
    public static Int32 NextValidLifetimeSpinsRarity_05_Bronze { get { return SaveSystem.get_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_BRONZE, Data.m_first_valid_lifetime_spins_rarity_05_bronze); } set { SaveSystem.set_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_BRONZE, value); } }
    public static Int32 NextValidLifetimeSpinsRarity_05_Silver { get { return SaveSystem.get_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_SILVER, Data.m_first_valid_lifetime_spins_rarity_05_silver); } set { SaveSystem.set_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_SILVER, value); } }
    public static Int32 NextValidLifetimeSpinsRarity_05_Gold { get { return SaveSystem.get_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_GOLD, Data.m_first_valid_lifetime_spins_rarity_05_gold); } set { SaveSystem.set_int(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_RARITY_05_GOLD, value); } }
    /// <summary>
    /// These streak counters persist across sessions. Bronze spins update the rarity-01 streak and
    /// silver spins update the rarity-03 streak; gold spins touch neither.
    /// </summary>
    public static Int32 NumConsecutiveRarity_01 { get { return SaveSystem.get_int(SAVE_KEY_CONSECUTIVE_RARITY_01, 0); } set { SaveSystem.set_int(SAVE_KEY_CONSECUTIVE_RARITY_01, value); } }
    public static Int32 NumConsecutiveRarity_03 { get { return SaveSystem.get_int(SAVE_KEY_CONSECUTIVE_RARITY_03, 0); } set { SaveSystem.set_int(SAVE_KEY_CONSECUTIVE_RARITY_03, value); } }
    public static Int32 PlayerLevelRequirement { get { return ABVariables.GACHA_PLAYER_LEVEL_REQUIREMENT.Value; } }
    /// <summary>
    /// Returns null when no entry is selected, for example after a failed award.
    /// </summary>
    public static AnimalDefinition SelectedDefinition { get { return SelectedEntry == null ? null : SelectedEntry.Definition; } }
    public static AnimalGachaEntry[] ShowcaseBronze { get { return s_showcase_bronze; } }
    public static AnimalGachaEntry[] ShowcaseSilver { get { return s_showcase_silver; } }     
    public static Single ThresholdPercentAcquiredNonDuplicate { get { return Data.m_threshold_percent_acquired_non_duplicate; } }

    /// <summary>
    /// Returns false without changing any state when the lineage is Invalid or the tier is outside
    /// Bronze..Gold; that check relies on the enum order of TierType. Otherwise it clears
    /// SelectedEntry before choosing, so a leftover entry from an earlier spin can never be awarded
    /// again. If nothing can be selected, it returns false after CurrentSpinType and
    /// CurrentLineageType have already changed.
    /// </summary>
    public static Boolean award_animal(LineageType lineage_type, TierType spin_type)
    {
        if (lineage_type == LineageType.Invalid)
            return false;

        if (spin_type < TierType.Bronze || TierType.Gold < spin_type)
            return false;

        CurrentSpinType = spin_type;
        SelectedEntry = null;
        CurrentLineageType = lineage_type;
        // Only Earth bronze draws follow the fixed first set. The entry at the current spin count
        // is taken, or the first earlier entry whose animal is still locked. Once the spin count
        // passes the set's length, only locked animals are taken. When all of them are unlocked,
        // SelectedEntry stays null and the weighted draw below runs.
        if (CurrentLineageType == LineageType.Earth && CurrentSpinType == TierType.Bronze)
        {
            Int32 spins = Statistics.get_num_gacha_spins(CurrentLineageType, TierType.Bronze);
            // Worked case: with 2 earlier Earth bronze spins and the first two set entries already
            // unlocked, the loop stops at index 2, because i equals the spin count.
            for (Int32 i = 0; i < s_first_entries.Length; ++i)
            {
                AnimalGachaEntry entry = s_first_entries[i];
                if (i == spins || !AnimalManager.is_unlocked(entry.Definition))
                {
                    SelectedEntry = entry;
                    break;
                }
            }
        }

        // select_animal keeps an entry that the first set already chose. It only draws from the
        // pool when SelectedEntry is still null.
        select_animal();
        if (SelectedEntry == null)
            return false;

        AwardedAnimal = AnimalManager.create_animal(SelectedDefinition, get_animal_source(CurrentSpinType));
        HabitatManager.assign_habitat_first_available(AwardedAnimal);

        switch (CurrentSpinType)
        {
            case TierType.Bronze:
            {
                // Bronze streak example: a streak of 2 followed by another rarity-01 result gives
                // 3, and any other rarity resets it to 0.
                if (SelectedDefinition.Rarity == Rarity._01)
                    ++NumConsecutiveRarity_01;
                else
                    NumConsecutiveRarity_01 = 0;

                break;
            }
            case TierType.Silver:
            {
                if (SelectedDefinition.Rarity == Rarity._03)
                    ++NumConsecutiveRarity_03;
                else
                    NumConsecutiveRarity_03 = 0;

                break;
            }
        }
        // Cooldowns are applied after the streak update and always after a successful award,
        // whatever the tier.
        set_cooldowns(CurrentLineageType, SelectedDefinition.Rarity, SelectedEntry);
        return true;
    }
    /// <summary>
    /// Returns the showcase index of a random entry whose rarity matches, and hands the showcase
    /// back through the out parameter. Gold and any other tier have no showcase, so they give -1
    /// and a null showcase.
    /// </summary>
    private static Int32 get_random_showcase_index(TierType spin_type, Rarity rarity, out AnimalGachaEntry[] showcase)
    {
        switch (spin_type)
        {
            case TierType.Bronze:
                showcase = s_showcase_bronze;
                break;
            case TierType.Silver:
                showcase = s_showcase_silver;
                break;
            default:
                showcase = null;
                return -1;
        }

        AnimalGachaEntry[] results = Array.FindAll(showcase, x => x.Definition.Rarity == rarity);
        AnimalGachaEntry entry = results.get_random_entry();
        return Array.IndexOf(showcase, entry);
    }
    /// <summary>
    /// The index points at a random showcase entry of the same rarity as center, not necessarily
    /// center itself. Left and right are random entries with the rarities of the slots on either
    /// side of that index. Center is removed first and left is removed before right is picked, so
    /// the three always differ. The entry at the returned index stays eligible for either side.
    /// </summary>
    public static Int32 get_random_showcase_index(TierType spin_type, AnimalGachaEntry center, out AnimalGachaEntry left, out AnimalGachaEntry right)
    {
        left = null;
        right = null;

        AnimalGachaEntry[] showcase;
        // A -1 result returns at once, with left and right still null.
        Int32 random_index = get_random_showcase_index(spin_type, center.Definition.Rarity, out showcase);
        if (random_index == -1)
            return random_index;

        Int32 left_index = ZooHelper.mod(random_index - 1, showcase.Length);
        Int32 right_index = ZooHelper.mod(random_index + 1, showcase.Length);
        Rarity left_rarity = showcase[left_index].Definition.Rarity;
        Rarity right_rarity = showcase[right_index].Definition.Rarity;
        
        List<AnimalGachaEntry> temp_showcase = new List<AnimalGachaEntry>(showcase);
        temp_showcase.Remove(center);
        left = temp_showcase.Where(x => x.Definition.Rarity == left_rarity).ToArray().get_random_entry();
        temp_showcase.Remove(left);
        right = temp_showcase.Where(x => x.Definition.Rarity == right_rarity).ToArray().get_random_entry();
        return random_index;
    }
    /// <summary>
    /// Silver and Gold share the same minimum rarity. Unknown tiers give Invalid.
    /// </summary>
    public static Rarity get_rarity_min(TierType tier_type)
    {
        switch (tier_type)
        {
            case TierType.Bronze: return Rarity._01;
            case TierType.Silver: return Rarity._03;
            case TierType.Gold: return Rarity._03;
            default: return Rarity.Invalid;
        }
    }
    /// <summary>
    /// Unknown tiers and rarities give weight 0 instead of throwing.
    /// </summary>
    public static Int32 get_weight_base(TierType spin_type, Rarity rarity)
    {
        switch (spin_type)
        {
            case TierType.Bronze: return get_weight_base_bronze(rarity);
            case TierType.Silver: return get_weight_base_silver(rarity);
            case TierType.Gold: return get_weight_base_gold(rarity);
            default: return 0;
       }
    }
    public static Int32 get_weight_base_bronze(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity._01: return Data.m_weight_bronze_rarity_01;
            case Rarity._02: return Data.m_weight_bronze_rarity_02;
            case Rarity._03: return Data.m_weight_bronze_rarity_03;
            case Rarity._04: return Data.m_weight_bronze_rarity_04;
            case Rarity._05: return Data.m_weight_bronze_rarity_05;
            default: return 0;
        }
    }
    public static Int32 get_weight_base_silver(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity._01: return Data.m_weight_silver_rarity_01;
            case Rarity._02: return Data.m_weight_silver_rarity_02;
            case Rarity._03: return Data.m_weight_silver_rarity_03;
            case Rarity._04: return Data.m_weight_silver_rarity_04;
            case Rarity._05: return Data.m_weight_silver_rarity_05;
            default: return 0;
        }
    }
    public static Int32 get_weight_base_gold(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity._01: return Data.m_weight_gold_rarity_01;
            case Rarity._02: return Data.m_weight_gold_rarity_02;
            case Rarity._03: return Data.m_weight_gold_rarity_03;
            case Rarity._04: return Data.m_weight_gold_rarity_04;
            case Rarity._05: return Data.m_weight_gold_rarity_05;
            default: return 0;
        }
    }
    public static Int32 get_weight_base_total(TierType spin_type)
    {
        switch (spin_type)
        {
            case TierType.Bronze: return s_weight_total_bronze;
            case TierType.Silver: return s_weight_total_silver;
            case TierType.Gold: return s_weight_total_gold;
            default: return 0;
        }
    }
    /// <summary>
    /// This sets CurrentLineageType before filtering, because can_add_to_shop reads it. The call
    /// therefore also changes the lineage that award_animal left behind. Callers grow the
    /// exclusions list themselves to avoid offering duplicates in one shop.
    /// </summary>
    public static AnimalDefinition get_definition_for_shop(LineageType lineage_type, Rarity animal_rarity, List<AnimalDefinition> exclusions)
    {
        AnimalDefinition definition = null;

        CurrentLineageType = lineage_type;
        switch (CurrentLineageType)
        {
            case LineageType.Earth:
            {
                // Earth shop picks first offer a still-locked animal from the guided first set
                // that matches the rarity. They return early, so no shop date is stored and the
                // weekly lockout never applies to them.
                AnimalGachaEntry entry = CollectionHelper.find(s_first_entries, x => !AnimalManager.is_unlocked(x.Definition) && x.Definition.Rarity == animal_rarity && !exclusions.Contains(x.Definition));
                if (entry != null)
                    return entry.Definition;
                break;
            }
        }
        // The first attempt honours each animal's shop lockout. If every candidate is locked out,
        // the saved shop dates are deleted and the same filter runs again, ignoring the lockout.
        definition = AnimalManager.get_definition_random(x => can_add_to_shop(x, animal_rarity) && !exclusions.Contains(x));
        
        if(definition == null)
        {
            // Need to reset animals in shop cooldown
            SaveSystem.delete_matching_keys(SAVE_KEY_SHOP_DATE);
            definition = AnimalManager.get_definition_random(x => can_add_to_shop(x, animal_rarity) && !exclusions.Contains(x));
        }

        // Saving the current time starts this animal's lockout. When both attempts find nothing,
        // the method returns null and saves nothing.
        if (definition != null)
            SaveSystem.set_double(String.Format(SAVE_KEY_SHOP_DATE, definition.UniqueID), Main.CurrentTime);

        return definition;
    }
    public static AnimalSource get_animal_source(TierType spin_type)
    {
        switch (spin_type)
        {
            case TierType.Bronze:   return AnimalSource.GachaBronze;
            case TierType.Silver:   return AnimalSource.GachaSilver;
            case TierType.Gold:     return AnimalSource.GachaGold;
            default:                return AnimalSource.Invalid;
        }
    }
    /// <summary>
    /// Returns the fraction of showcase animals acquired at least once. For example, 3 of 8 gives
    /// 0.375. Gold, unknown tiers and an empty showcase give 0.
    /// </summary>
    public static Single calculate_percent_acquired(TierType spin_type)
    {
        AnimalGachaEntry[] showcase;
        switch (spin_type)
        {
            case TierType.Bronze:
                showcase = s_showcase_bronze;
                break;
            case TierType.Silver:
                showcase = s_showcase_silver;
                break;
            default:
                return 0;
        }

        if (showcase.is_null_empty())
            return 0;

        Int32 acquired = 0;
        for (Int32 i = 0; i < showcase.Length; ++i)
        {
            if (Statistics.get_num_animals_acquired(showcase[i].AnimalType, false) > 0)
                ++acquired;
        }

        Single percent = (Single)acquired / showcase.Length;
        return percent;
    }

    /// <summary>
    /// Checks are applied in order: the animal must already be unlocked or be unlockable through
    /// the shop, match the rarity, be available, and belong to the current lineage or to none
    /// (Invalid). Its last shop date must also be at least 604800 time units old, which is seven
    /// days in seconds.
    /// </summary>
    private static Boolean can_add_to_shop(AnimalDefinition definition, Rarity rarity)
    {
        if (definition == null)
            return false;

        if (!AnimalManager.is_unlocked(definition) && !definition.is_unlocked_by(AnimalUnlockType.Shop))
            return false;

        if (definition.Rarity != rarity)
            return false;

        if (!definition.IsAvailable)
            return false;

        if (definition.LineageType != LineageType.Invalid && definition.LineageType != CurrentLineageType)
            return false;

        // An animal never offered has a saved date of 0. With a date of 1000, the animal stays
        // blocked while CurrentTime is below 605800.
        if (SaveSystem.get_double(String.Format(SAVE_KEY_SHOP_DATE, definition.UniqueID), 0) + 7 * 24 * 60 * 60 > Main.CurrentTime)
            return false;

        return true;
    }
    private static Int32 compare_showcase_bronze(AnimalGachaEntry x, AnimalGachaEntry y)
    {
        return x.Definition.GachaShowcaseSortWeightBronze.CompareTo(y.Definition.GachaShowcaseSortWeightBronze);
    }
    private static Int32 compare_showcase_silver(AnimalGachaEntry x, AnimalGachaEntry y)
    {
        return x.Definition.GachaShowcaseSortWeightSilver.CompareTo(y.Definition.GachaShowcaseSortWeightSilver);
    }
    /// <summary>
    /// Splits the text on '|', trims each name, and keeps the matching entries in text order.
    /// Unknown names are skipped and repeated names are kept, so an entry can appear twice.
    /// </summary>
    private static AnimalGachaEntry[] parse_entries(AnimalGachaEntry[] entries, String text)
    {
        String[] strings = text.Split(new Char[] { '|' });
        List<AnimalGachaEntry> array = new List<AnimalGachaEntry>(strings.Length);

        for (Int32 i = 0; i < strings.Length; ++i)
        {
            String s = strings[i].Trim();
            AnimalType animal_type = EnumHelper.get_animal_type(s);
            AnimalGachaEntry found = CollectionHelper.find(entries, x => x.Definition.AnimalType == animal_type);
            
            if (found == null)
                continue;

            array.Add(found);
        }

        return array.ToArray();
    }
    /// <summary>
    /// This is a two-stage draw: first a rarity puddle, then an entry within it. A null puddle
    /// leaves SelectedEntry null, which makes award_animal fail.
    /// </summary>
    private static void select_animal()
    {
        if (SelectedEntry != null)
            return;

        AnimalGachaPuddle puddle = s_pool.get_random_weighted_entry();
        if (puddle == null)
        {
            return;
        }

        AnimalGachaEntry entry = puddle.get_random_weighted_entry();
        SelectedEntry = entry;
    }
    /// <summary>
    /// valid_spins is one more than the lineage's lifetime spin count. For example, 40 spins and a
    /// bronze cooldown of 25 store 66. A rarity-05 award resets the gates for all three tiers at
    /// once, while the per-entry cooldown is set on every award.
    /// </summary>
    private static void set_cooldowns(LineageType lineage_type, Rarity rarity, AnimalGachaEntry entry)
    {
        Int32 valid_spins = 1 + Statistics.get_num_gacha_spins(lineage_type);

        if (rarity == Rarity._05)
        {
            NextValidLifetimeSpinsRarity_05_Bronze = valid_spins + Data.m_cooldown_spins_rarity_05_bronze;
            NextValidLifetimeSpinsRarity_05_Silver = valid_spins + Data.m_cooldown_spins_rarity_05_silver;
            NextValidLifetimeSpinsRarity_05_Gold = valid_spins + Data.m_cooldown_spins_rarity_05_gold;
        }

        entry.set_cooldowns(valid_spins);
    }
}

/*
 * Tracks candy and candy box objects in static lists whose slots map to saved hex IDs, creates new
 * ones in free slots and removes them in batches. setup rebuilds those lists from the save and
 * applies price coefficients; refresh then derives the highest unlocked candy from the best animal
 * level, clamps the quick-buy choice and starts the spawn loop. Animal level changes can unlock
 * candies and move the quick-buy selection. The spawn loop raises IsSpawnReady after a randomized
 * cooldown, and creating a candy or box, or queueing one, lowers it again. Selling credits soft
 * currency and queues the candy for destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CandyManager : ManagerSingleton<CandyManager>
{
    private const string SAVE_KEY_CANDY_LEVEL_REACHED = "CandyManager::CandyLevelReached";
    private const string SAVE_KEY_IS_UNLOCKED_CANDY_VIEWED = "CandyManager::HasNewlyUnlockedCandy";
    private const string SAVE_KEY_IS_RANDOM_CANDY_UNLOCKED = "CandyManager::IsRandomCandyUnlocked";
    /// <summary>
    /// Saved counts of hex IDs handed out so far; setup uses them as the number of slots to
    /// rebuild, and create_candy and create_candy_box pass these keys to get_available_hex.
    /// </summary>
    private const string SAVE_KEY_NUM_HEX_VALUES_CANDY = "CandyManager::NumHexValuesCandy";
    private const string SAVE_KEY_NUM_HEX_VALUES_CANDY_BOX = "CandyManager::NumHexValuesCandyBox";
    private const string SAVE_KEY_QUICK_BUY_SELECTED_LEVEL = "CandyManager::QuickBuySelectedLevel";

    /// <summary>
    /// A product display range holds up to this many unlocked levels, ending at the highest
    /// unlocked one, within a window of up to the total count below; see
    /// get_range_near_current_level.
    /// </summary>
    private const int PRODUCT_DISPLAY_IDEAL_NUM_CANDIES_UNLOCKED = 25;
    private const int PRODUCT_DISPLAY_IDEAL_NUM_CANDIES_TOTAL = 30;

    public static event Action on_candy_unlocked_event;
    public static event Action<Candy, CurrencyDelta> on_candy_sold_event;
    public static event Action on_quick_buy_selected_level_changed_event;

    public static CandyDefinition DefinitionMaxUnlocked { get; private set; }
    public static CandyDefinition DefinitionMinLocked { get; private set; }
    /// <summary>
    /// Set by the spawn loop once its cooldown has passed, and cleared whenever a candy or box is
    /// created or a candy is queued, so at most one spawn is pending at a time.
    /// </summary>
    public static bool IsSpawnReady { get; private set; }

    public static int CandyLevelReached
    {
        // Only merges raise this value (see create_candy); it defaults to 1 on a fresh save.
        get { return SaveSystem.get_int(SAVE_KEY_CANDY_LEVEL_REACHED, 1); }
        private set { SaveSystem.set_int(SAVE_KEY_CANDY_LEVEL_REACHED, value); }
    }

    public static bool IsUnlockedCandyViewed
    {
        get { return SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED_CANDY_VIEWED, false); }
        set { SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED_CANDY_VIEWED, value); }
    }

    public static bool IsRandomCandyUnlocked
    {
        // Computed from the player level on every read; the saved key for this flag is only
        // touched by patch.
        get { return Data.m_player_level_requirement_random_candy <= PlayerManager.Level; }
    }

    public static int NumCandyDefinitions
    {
        get { return Data.m_definitions.Length; }
    }

    public static int PlayerLevelRequirementRandomCandy
    {
        get { return Data.m_player_level_requirement_random_candy; }
    }

    public static int QuickBuySelectedLevel
    {
        get { return SaveSystem.get_int(SAVE_KEY_QUICK_BUY_SELECTED_LEVEL, 1); }
        private set { SaveSystem.set_int(SAVE_KEY_QUICK_BUY_SELECTED_LEVEL, value); }
    }

    public static CandyDefinition QuickBuySelectedDefinition
    {
        get { return get_definition(QuickBuySelectedLevel); }
    }

    private static int NumHexValuesCandy
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_HEX_VALUES_CANDY, 0); }
    }

    private static int NumHexValuesCandyBox
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_HEX_VALUES_CANDY_BOX, 0); }
    }

    [SerializeField]
    private int m_animal_level_requirement_auto_select_quick_buy;
    [SerializeField]
    private int m_available_product_subtrahend;
    [SerializeField]
    private double m_coefficient_candy_sell;
    [SerializeField]
    private bool m_is_active_auto_select_quick_buy_level;
    [SerializeField]
    private int m_player_level_requirement_random_candy;
    [SerializeField]
    private double m_spawn_cooldown_multiplier_min;
    [SerializeField]
    private double m_spawn_cooldown_multiplier_max;

    [SerializeField]
    private CandyDefinition[] m_definitions;

    /// <summary>
    /// Slot lists: s_candies and s_hex_values_candy stay parallel, index i holding the candy (or
    /// null when free) and its hex ID; the box lists work the same way. The to_destroy lists
    /// collect objects for the next batch destroy.
    /// </summary>
    private static List<Candy> s_candies_to_destroy;
    private static List<CandyBox> s_candy_boxes;
    private static List<CandyBox> s_candy_boxes_to_destroy;
    private static Coroutine s_coroutine_online;
    private static List<Candy> s_candies;
    private static List<string> s_hex_values_candy;
    private static List<string> s_hex_values_candy_box;
    private static Coroutine s_wait_to_destroy_candy;
    private static Coroutine s_wait_to_destroy_candy_boxes;

    private static void add_listeners()
    {
        // Removing first keeps a repeated setup from subscribing the handlers twice.
        remove_listeners();
        Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
        QueueManager.on_queue_candy_changed_event += on_queue_candy_changed_listener;
    }

    private static int calculate_highest_available_product_level(int max_level_animal)
    {
        // With a subtrahend of 2, animal level 5 gives candy level 3; animal level 1 gives -1,
        // which clamps to 1, and a result past the last definition clamps to the definition count.
        return Mathf.Clamp(max_level_animal - Data.m_available_product_subtrahend, 1, NumCandyDefinitions);
    }

    private static void clamp_quick_buy_selected_level()
    {
        int min;
        int max;
        get_range_product_candy(out min, out max);
        // The lower bound comes from the product display range but the upper bound is the highest
        // unlocked level, so a choice above what is unlocked falls back to it;
        // set_quick_buy_selected_level drops values outside 1 to NumCandyDefinitions.
        set_quick_buy_selected_level(Mathf.Clamp(QuickBuySelectedLevel, min, get_max_level_unlocked()));
    }

    private static void destroy_candy()
    {
        // An empty queue means nothing to do; the lists are only created by destroy.
        if (ZooHelper.is_null_empty(s_candies_to_destroy))
        {
            return;
        }

        for (var i = 0; i < s_candies_to_destroy.Count; i++)
        {
            var candy = s_candies_to_destroy[i];
            candy.destroy();
        }

        // After the destroy calls, every slot whose candy no longer has a Definition is set to
        // null, not just the queued ones, so create_candy can reuse it, since it only fills null
        // slots.
        for (var i = 0; i < s_candies.Count; i++)
        {
            var candy_new = s_candies[i];
            if (candy_new != null && candy_new.Definition == null)
            {
                s_candies[i] = null;
            }
        }

        s_candies_to_destroy.Clear();
    }

    private static void destroy_candy_boxes()
    {
        if (ZooHelper.is_null_empty(s_candy_boxes_to_destroy))
        {
            return;
        }

        for (var i = 0; i < s_candy_boxes_to_destroy.Count; i++)
        {
            var candy_box = s_candy_boxes_to_destroy[i];
            candy_box.destroy();
        }

        // Same slot release as for candies: boxes left without a Definition free their slot.
        for (var i = 0; i < s_candy_boxes.Count; i++)
        {
            var candy_box_new = s_candy_boxes[i];
            if (candy_box_new != null && candy_box_new.Definition == null)
            {
                s_candy_boxes[i] = null;
            }
        }

        s_candy_boxes_to_destroy.Clear();
    }

    private static void find_min_max(int max_level_animal)
    {
        DefinitionMaxUnlocked = null;
        DefinitionMinLocked = null;
        // DefinitionMinLocked is the level just above the highest unlocked; when that level has no
        // definition it is whatever get_definition returns, and get_min_level_locked treats null
        // as one past the last level.
        var level = calculate_highest_available_product_level(max_level_animal);
        DefinitionMaxUnlocked = get_definition(level);
        DefinitionMinLocked = get_definition(level + 1);
    }

    private static float get_online_interval()
    {
        // A negative perk total is ignored, so perks can only shorten the cooldown.
        var perk_value_bonus = Math.Max(0.0, PerkManager.get_total_value(PerkType.CandySpawnTime));

        var interval_min_unmodified = (double)ABVariables.CANDY_SPAWN_COOLDOWN_MIN.Value;
        var interval_max_unmodified = (double)ABVariables.CANDY_SPAWN_COOLDOWN_MAX.Value;
        var interval_min = interval_min_unmodified - perk_value_bonus;
        var interval_max = interval_max_unmodified - perk_value_bonus;

        var cap_min = (double)ABVariables.CANDY_SPAWN_COOLDOWN_MIN_CAP.Value;
        var cap_max = (double)ABVariables.CANDY_SPAWN_COOLDOWN_MAX_CAP.Value;

        const int SECONDS_IN_MINUTE = 60;
        // Session time counts only in whole minutes: 150 seconds gives 120. Longer sessions
        // lengthen the cooldown through the multipliers.
        var modifier_session_length = SECONDS_IN_MINUTE *
                                      Math.Floor(Main.SecondsCurrentSession / SECONDS_IN_MINUTE);
        var min_modifier_total =
            Data.m_spawn_cooldown_multiplier_min * modifier_session_length;
        var max_modifier_total =
            Data.m_spawn_cooldown_multiplier_max * modifier_session_length;

        var interval_min_modified = interval_min + min_modifier_total;
        var interval_max_modified = interval_max + max_modifier_total;
        // Trace with min/max 30/60, perk 5, a 150-second session, multipliers 0.1/0.2 and caps
        // 40/70: 25/55, plus 12/24, gives 37/79, capped to 37/70, so the result lies between 37
        // and 70 seconds.
        var interval_min_capped = Math.Min(cap_min, interval_min_modified);
        var interval_max_capped = Math.Min(cap_max, interval_max_modified);

        var interval_random = Random.Range((float)interval_min_capped, (float)interval_max_capped);
        return interval_random;
    }

    private static void on_wait_to_destroy_candy()
    {
        s_wait_to_destroy_candy = null;
        destroy_candy();
    }

    private static void on_wait_to_destroy_candy_boxes()
    {
        s_wait_to_destroy_candy_boxes = null;
        destroy_candy_boxes();
    }

    private static void patch()
    {
        SaveSystem.patch_int("CandyManager::NumCandies", SAVE_KEY_NUM_HEX_VALUES_CANDY, SavePatchType.CopyOld);
        SaveSystem.patch_int("CandyManager::NumCandyBoxes", SAVE_KEY_NUM_HEX_VALUES_CANDY_BOX, SavePatchType.CopyOld);
        SaveSystem.patch_bool("Merge::IsRandomSpawningUnlocked", SAVE_KEY_IS_RANDOM_CANDY_UNLOCKED, SavePatchType.CopyOld);
    }

    private static IEnumerator online_coroutine()
    {
        var is_infinite = true;
        while (is_infinite)
        {
            // Polls every tenth of a second while a spawn is pending or the queue is full.
            yield return TimeHelper.WAIT_FOR_DECISECOND;

            if (IsSpawnReady || QueueManager.IsMaxed)
            {
                continue;
            }

            // While random candy is locked by player level the loop waits an extra second between
            // checks.
            if (!IsRandomCandyUnlocked)
            {
                yield return TimeHelper.WAIT_FOR_SECOND;
                continue;
            }

            // The cooldown starts as soon as the spawn is flagged, so the next flag needs both the
            // interval to pass and the flag to have been cleared by a create or queue.
            IsSpawnReady = true;
            yield return TimeHelper.get_yield(get_online_interval());
        }

        s_coroutine_online = null;
    }

    private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
    {
        if (animal_level_data == null)
        {
            return;
        }

        var level_new = animal_level_data.LevelNew;
        var level_max_previous = animal_level_data.LevelMaxPrevious;
        // level_max is the best level this animal has reached, counting the new one.
        var level_max = Mathf.Max(level_new, level_max_previous);
        // Unlocking runs before the quick-buy checks so that get_max_level_unlocked below already
        // reflects a new candy.
        var is_candy_unlocked = unlock_candy(level_new);

        // With auto-select off, or before any animal reaches the required level, the selection is
        // only kept within range.
        if (!Data.m_is_active_auto_select_quick_buy_level ||
            level_max < Data.m_animal_level_requirement_auto_select_quick_buy)
        {
            clamp_quick_buy_selected_level();
            return;
        }

        // Once the requirement was already met before this change, the selection only jumps when a
        // new candy was unlocked; the first time the requirement is reached it is set to the
        // highest unlocked level.
        if (level_max_previous >= Data.m_animal_level_requirement_auto_select_quick_buy && !is_candy_unlocked)
        {
            // Do not change the quick buy selected candy
            return;
        }

        set_quick_buy_selected_level(get_max_level_unlocked());
    }

    private static bool unlock_candy(int level_animal)
    {
        // For example, with a subtrahend of 2 and highest unlocked level 3, animal level 5 gives 3
        // and returns false, while level 6 gives 4 and unlocks.
        var level = calculate_highest_available_product_level(level_animal);
        var level_max_unlocked_current = get_max_level_unlocked();
        // An equal or lower level is treated as nothing new. Only a strictly higher level
        // unlocks a candy and raises the event.
        if (level <= level_max_unlocked_current)
        {
            // Nothing new is unlocked
            return false;
        }

        // Recomputed from this animal level, which is known to give a higher level than the
        // current maximum.
        find_min_max(level_animal);
        // Marks the new candy as not yet seen before listeners run.
        IsUnlockedCandyViewed = false;

        if (on_candy_unlocked_event != null)
        {
            on_candy_unlocked_event();
        }

        return true;
    }

    private static void on_queue_candy_changed_listener(QueuedCandy queued_candy, bool is_queued)
    {
        if (is_queued)
        {
            // A queued candy uses up the pending spawn; removal from the queue leaves the flag
            // unchanged.
            IsSpawnReady = false;
        }
    }

    private static void remove_listeners()
    {
        Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
        QueueManager.on_queue_candy_changed_event -= on_queue_candy_changed_listener;
    }

    public static void setup()
    {
        add_listeners();

        // Old save keys are copied into the current ones before the hex counts are read below.
        patch();

        // Comma-style list of doubles from an AB variable, indexed by candy level minus one;
        // definitions with no matching entry keep their serialized coefficient.
        var abs_product_candy_price_coefficient = StringHelper.parse_doubles(ABVariables.PRODUCT_CANDY_PRICE_COEFFICIENT);
        foreach (var definition in Data.m_definitions)
        {
            var index_definition = definition.Level - 1;
            if (abs_product_candy_price_coefficient.is_index_valid(index_definition))
            {
                definition.PriceCoefficient = abs_product_candy_price_coefficient[index_definition];
            }
        }

        // One slot per saved hex ID, so indexes line up with hex values 0 to count minus one.
        var capacity_candies = NumHexValuesCandy;
        s_candies = new List<Candy>(capacity_candies);
        s_hex_values_candy = new List<string>(capacity_candies);

        var capacity_candy_boxes = NumHexValuesCandyBox;
        s_candy_boxes = new List<CandyBox>(capacity_candy_boxes);
        s_hex_values_candy_box = new List<string>(capacity_candy_boxes);
        
        for (var i = 0; i < capacity_candies; i++)
        {
            var hex = StringHelper.to_hex(i);

            s_hex_values_candy.Add(hex);
            var candy = new Candy(hex);
            // Candies that load with no socket or at level 0 are destroyed and leave a null slot
            // that can be reused.
            if (candy.SocketIndex == -1 || candy.Level == 0)
            {
                // Candy is not available, remove it immediately
                candy.destroy();
                candy = null;
            }
            s_candies.Add(candy);
        }

        for (var i = 0; i < capacity_candy_boxes; i++)
        {
            var hex = StringHelper.to_hex(i);
            s_hex_values_candy_box.Add(hex);
            var candy_box = new CandyBox(hex);
            // Boxes are only checked for a socket; a box may have no definition and then yields a
            // random candy.
            if (candy_box.SocketIndex == -1)
            {
                // CandyBox is not available, remove it immediately
                candy_box.destroy();
                candy_box = null;
            }
            s_candy_boxes.Add(candy_box);
        }

        // Starts from animal level 1; refresh recomputes this from the real best animal level.
        find_min_max(1);
    }

    public static Candy create_candy(int level, CandySource source)
    {
        var definition = get_definition(level);
        return definition == null ? null : create_candy(definition, source);
    }

    public static Candy create_candy(CandyDefinition definition, CandySource source)
    {
        if (definition == null)
        {
            return null;
        }

        var index = 0;
        var hex = ZooHelper.get_available_hex(s_candies, s_hex_values_candy, SAVE_KEY_NUM_HEX_VALUES_CANDY,
            out index);
        // No candy is made when no valid free slot or hex ID is found, so callers must handle
        // null.
        if (!s_candies.is_index_valid(index) ||
            string.IsNullOrEmpty(hex) ||
            s_candies[index] != null)
        {
            return null;
        }

        var candy = new Candy(definition, hex, source);
        s_candies[index] = candy;
        // Any new candy uses up the pending spawn, whatever its source.
        IsSpawnReady = false;
        // Only merged candies raise CandyLevelReached; spawned or bought ones do not.
        if (source == CandySource.Merge &&
            definition.Level > CandyLevelReached)
        {
            CandyLevelReached = definition.Level;
        }

        return candy;
    }

    public static Candy create_candy(CandyBox candy_box)
    {
        if (candy_box == null)
        {
            return null;
        }

        // A box built without a definition produces a random level through create_candy_random.
        if (candy_box.Definition == null)
        {
            return create_candy_random(candy_box.CandySource);
        }

        return create_candy(candy_box.Definition, candy_box.CandySource);
    }

    public static CandyBox create_candy_box(CandyDefinition definition, CandySource source)
    {
        var index = 0;
        // Same slot search and failure rules as create_candy; the definition may be null here.
        var hex = ZooHelper.get_available_hex(s_candy_boxes, s_hex_values_candy_box, SAVE_KEY_NUM_HEX_VALUES_CANDY_BOX, out index);
        if (!s_candy_boxes.is_index_valid(index) || 
            string.IsNullOrEmpty(hex) || 
            s_candy_boxes[index] != null)
        {
            return null;
        }

        var candy_box = new CandyBox(definition, hex, source);
        s_candy_boxes[index] = candy_box;
        IsSpawnReady = false;

        return candy_box;
    }

    public static Candy create_candy_random(CandySource source)
    {
        return create_candy(get_random_candy_level(), source);
    }

    public static void destroy(Candy candy)
    {
        if (candy == null)
        {
            return;
        }

        if (s_candies_to_destroy == null)
        {
            s_candies_to_destroy = new List<Candy>(1);
        }

        // A candy already queued is ignored, so calling destroy twice is harmless.
        if (s_candies_to_destroy.Contains(candy))
        {
            return;
        }

        s_candies_to_destroy.Add(candy);
        // The candy is only queued here; destroy_candy runs the batch when wait_to_call invokes
        // on_wait_to_destroy_candy, which first clears the stored handle.
        wait_to_call(on_wait_to_destroy_candy, ref s_wait_to_destroy_candy, 0f, false);
    }

    public static void destroy(CandyBox candy_box)
    {
        if (candy_box == null)
        {
            return;
        }

        if (s_candy_boxes_to_destroy == null)
        {
            s_candy_boxes_to_destroy = new List<CandyBox>(1);
        }

        if (s_candy_boxes_to_destroy.Contains(candy_box))
        {
            return;
        }

        s_candy_boxes_to_destroy.Add(candy_box);
        // Same queued batch as for candies, through its own handle.
        wait_to_call(on_wait_to_destroy_candy_boxes, ref s_wait_to_destroy_candy_boxes, 0f, false);
    }

    public static Candy find_highest_level_candy(int min_level = 1)
    {
        Candy found = null;
        var level_highest = min_level;
        for (var i = 0; i < s_candies.Count; i++)
        {
            var candy = s_candies[i];
            if (candy == null)
            {
                continue;
            }

            var candy_level = candy.Level;
            // Candies below min_level are skipped and, because of <=, the later slot wins a tie;
            // null means nothing qualifies.
            if (level_highest <= candy_level)
            {
                found = candy;
                level_highest = candy_level;
            }
        }

        return found;
    }

    public static int get_animal_level_requirement(CandyDefinition definition)
    {
        if (definition == null)
        {
            // A missing definition needs an unreachable level.
            return int.MaxValue;
        }

        return get_animal_level_requirement(definition.Level);
    }

    public static int get_animal_level_requirement(int candy_level)
    {
        // Inverse of calculate_highest_available_product_level without its clamping: candy level 3
        // with subtrahend 2 needs animal level 5.
        return candy_level + Data.m_available_product_subtrahend;
    }

    public static Candy get_candy_at_socket(int socket_index)
    {
        for (var i = 0; i < s_candies.Count; i++)
        {
            var candy = s_candies[i];
            if (candy == null || candy.SocketIndex != socket_index)
            {
                continue;
            }

            return candy;
        }

        return null;
    }

    public static CandyBox get_candy_box_at_socket(int socket_index)
    {
        for (var i = 0; i < s_candy_boxes.Count; i++)
        {
            var candy_box = s_candy_boxes[i];
            if (candy_box == null || candy_box.SocketIndex != socket_index)
            {
                continue;
            }

            return candy_box;
        }

        return null;
    }

    public static CandyDefinition get_definition(Candy candy)
    {
        return candy == null ? null : get_definition(candy.Level);
    }

    public static CandyDefinition get_definition(int level)
    {
        // Levels start at 1, so level 1 is element 0; values outside the array go through
        // value_or_default.
        var index = level - 1;
        return Data.m_definitions.value_or_default(index);
    }

    public static CandyDefinition[] get_definitions(int range_min, int range_max)
    {
        // Bounds are clamped to existing levels, and an inverted range returns an empty array
        // instead of failing.
        range_min = Mathf.Max(range_min, 1);
        range_max = Mathf.Min(range_max, Data.m_definitions.Length);

        if (range_max < range_min)
        {
            return new CandyDefinition[0];
        }

        var range = new CandyDefinition[range_max - range_min + 1];
        for (var i = 0; i < range.Length; i++)
        {
            range[i] = get_definition(range_min + i);
        }

        return range;
    }

    public static CandyDefinition[] get_definitions_product_candy()
    {
        int min;
        int max;
        get_range_product_candy(out min, out max);
        var to_return = get_definitions(min, max);
        return to_return;
    }

    public static int get_max_level_unlocked()
    {
        // 0 means nothing is unlocked yet.
        return DefinitionMaxUnlocked != null ? DefinitionMaxUnlocked.Level : 0;
    }

    public static int get_min_level_locked()
    {
        return DefinitionMinLocked != null ? DefinitionMinLocked.Level : Data.m_definitions.Length + 1;
    }

    public static int get_random_candy_level()
    {
        var range_random_min = ABVariables.CANDY_SPAWN_LEVEL_MIN.Value;
        var range_random_max = ABVariables.CANDY_SPAWN_LEVEL_MAX.Value;

        var level_max = get_max_level_unlocked();
        // Random.Range with ints excludes its maximum, hence the +1. With highest unlocked level
        // 10 and AB range 1 to 3 this gives 7 to 9.
        var level = level_max - Random.Range(range_random_min, range_random_max + 1);

        var perk_value_candy_box_level = PerkManager.get_total_value(PerkType.CandyBoxLevel);
        // Perk totals of 1 or less add nothing; a total of 2 moves 7 to 9 up to 9 to 11.
        if (perk_value_candy_box_level > 1)
        {
            level += perk_value_candy_box_level.to_int();
        }

        // The result never exceeds the highest unlocked level, so 11 becomes 10.
        var level_clamped = Mathf.Clamp(level, 1, level_max);
        return level_clamped;
    }

    public static void get_range_near_current_level(int ideal_num_unlocked, int ideal_num_total,
        out int range_min, out int range_max)
    {
        var level = get_max_level_unlocked();
        // With highest unlocked 40 and ideals 25 and 30, the range is 16 to 45, trimmed to the
        // definition count; with highest unlocked 10 it starts at 1 and ends at 30.
        range_min = Mathf.Max(1, 1 + level - ideal_num_unlocked);
        range_max = Mathf.Min(NumCandyDefinitions, range_min + ideal_num_total - 1);
    }

    public static void get_range_product_candy(out int range_min, out int range_max)
    {
        get_range_near_current_level(PRODUCT_DISPLAY_IDEAL_NUM_CANDIES_UNLOCKED,
            PRODUCT_DISPLAY_IDEAL_NUM_CANDIES_TOTAL,
            out range_min, out range_max);
    }

    public static bool is_product_available(CandyDefinition definition)
    {
        return definition != null && definition.Level <= get_max_level_unlocked();
    }

    public static void refresh()
    {
        // Min and max are recomputed before clamping, because the clamp reads the highest unlocked
        // level.
        find_min_max(Statistics.get_max_level_animal(LineageManager.ActiveLineageType));
        clamp_quick_buy_selected_level();

        // The handle is passed by ref so it stays tracked in s_coroutine_online.
        start_coroutine(online_coroutine(), ref s_coroutine_online);
    }

    public static CurrencyDelta sell_candy(Candy candy)
    {
        if (candy == null)
        {
            return CurrencyDelta.INVALID;
        }

        // The price of one candy scaled by the sell coefficient, paid in the soft currency of the
        // active lineage.
        var amount = ProductCandy.calculate_price_amount(candy.Definition, 1);
        amount *= Data.m_coefficient_candy_sell;
        var to_give = new CurrencyDelta(LineageManager.ActiveCurrencySoft, amount, CurrencySource.Candy);
        CurrencyManager.add_amount(to_give);

        // The candy is queued for destruction before the sold event, so listeners receive the
        // candy and the amount paid.
        destroy(candy);

        if (on_candy_sold_event != null)
        {
            on_candy_sold_event(candy, to_give);
        }

        return to_give;
    }

    public static void set_quick_buy_selected_level(int level)
    {
        // Levels outside 1 to NumCandyDefinitions are ignored, and an unchanged level raises no
        // event.
        if (level < 1 || NumCandyDefinitions < level)
        {
            return;
        }

        if (level == QuickBuySelectedLevel)
        {
            return;
        }

        QuickBuySelectedLevel = level;

        if (on_quick_buy_selected_level_changed_event != null)
        {
            on_quick_buy_selected_level_changed_event();
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // Handles are cleared so later refresh and destroy calls start new coroutines instead of
        // relying on stopped ones.
        s_coroutine_online = null;
        s_wait_to_destroy_candy = null;
        s_wait_to_destroy_candy_boxes = null;
    }
}

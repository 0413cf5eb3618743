/*
 * Tracks the player's level from the XP currency, grants XP for animal, egg and merge-combo
 * events, and keeps a user ID and display name in SaveSystem. setup must run first: it subscribes
 * the listeners, attaches remote-config rewards and XP thresholds to the serialized level table,
 * fills in a missing ID or name, and allocates the buffer that claim_rewards reuses. refresh
 * builds the sorted gameplay-system list that get_systems reads. XP gained by the listeners goes
 * through CurrencyManager, and the Currency XP-changed event re-runs update_level, which raises
 * on_player_level_changed_event and leads to the new levels' rewards being claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager :
        ManagerSingleton<PlayerManager> {
    public const string DEFAULT_USER_NAME   = "Player";
    public const string DEFAULT_USER_PREFIX = "Player#";
    public const string SAVE_KEY_LEVEL      = "Player::Level";
    private const string SAVE_KEY_USER_ID   = "Player::UserID";
    private const string SAVE_KEY_USER_NAME = "Player::UserName";

    private static List<RewardBase> s_rewards;
    private static GameplaySystem[] s_systems = null;

    public static event Action<int, int> on_player_level_changed_event;

    [Serializable] private class XPRewardData {
        public float AnimalAcquired;
        public float EggHatch;
    }

    /// <summary>
    /// Each level gained starts from this coefficient, divided by the reduction base once per
    /// further level and floored at the minimum; see get_xp_animal_level_up.
    /// </summary>
    [SerializeField] private double m_animal_level_up_xp_reward_coefficient;
    [SerializeField] private double m_animal_level_up_xp_reward_reduction_base;
    [SerializeField] private double m_animal_level_up_xp_reward_coefficient_minimum;
    /// <summary>
    /// Multiplies the sum of level numbers above the animal's previous maximum; see
    /// get_xp_animal_level_up_bonus.
    /// </summary>
    [SerializeField] private double m_animal_level_up_xp_bonus_coefficient;
    [SerializeField] private XPRewardData m_xp_reward_data_rarity_01;
    [SerializeField] private XPRewardData m_xp_reward_data_rarity_02;
    [SerializeField] private XPRewardData m_xp_reward_data_rarity_03;
    [SerializeField] private XPRewardData m_xp_reward_data_rarity_04;
    [SerializeField] private XPRewardData m_xp_reward_data_rarity_05;
    /// <summary>
    /// get_rewards and update_level index this table by level number, and the scans stop at the
    /// first requirement not met, so XPRequirement must rise with the index.
    /// </summary>
    [SerializeField] private PlayerLevel[] m_levels;

    /// <summary>
    /// Set by the animal level listener before it awards XP, so it holds the maximum from the
    /// latest level change.
    /// </summary>
    public static int MaxAnimalLevelPrevious { get; private set; }

    public static bool IsMaxLevel {
        get { return Level >= MaxLevel; }
    }

    /// <summary>
    /// Stored in SaveSystem, defaulting to 1. The setter only writes higher values, so the level
    /// never drops: assigning 3 while 5 is saved is ignored.
    /// </summary>
    public static int Level {
        get { return SaveSystem.get_int(SAVE_KEY_LEVEL, 1); }
        private set {
            if (value > Level) {
                SaveSystem.set_int(SAVE_KEY_LEVEL, value);
            }
        }
    }

    public static int MaxLevel {
        get { return Data.m_levels.last().Level; }
    }

    public static string UserID {
        get { return SaveSystem.get_string(SAVE_KEY_USER_ID, string.Empty); }
    }

    public static string UserName {
        get { return SaveSystem.get_string(SAVE_KEY_USER_NAME, string.Empty); }
    }

    public static void setup() {
        add_listeners();

        // Levels with no parsed entry get null from TryGetValue, and that null is passed on to
        // level.setup.
        var map_level_to_additional_rewards = parse_additional_rewards(ABVariables.PLAYER_LEVEL_REWARDS.Value);
        var xp_requirements = ABVariables.PLAYER_LEVEL_XP_REQUIREMENTS.parse_doubles();
        foreach (PlayerLevel level in Data.m_levels) {
            List<RewardBase> additional_rewards;
            map_level_to_additional_rewards.TryGetValue(level.Level, out additional_rewards);
            level.setup(additional_rewards);

            // The requirement list starts at level 2, so level 2 reads element 0. Indices out of
            // range keep the serialized requirement.
            int index = level.Level - 2;
            if (xp_requirements.is_index_valid(index)) {
                level.XPRequirement = xp_requirements[index];
            }
        }

        // Only filled in when nothing is saved. set_user_id returns early during an active or
        // concluding tournament enrollment, so the ID can stay empty.
        if (string.IsNullOrEmpty(UserID)) {
            set_user_id();
        }

        if (string.IsNullOrEmpty(UserName)) {
            set_user_name(DEFAULT_USER_NAME);
        }

        // The buffer reused by claim_rewards; get_rewards replaces a null list with a new one.
        s_rewards = new List<RewardBase>(3);
    }

    /// <summary>
    /// Returns the Level of the last entry whose requirement is met, scanning from the start. With
    /// requirements 0, 100, 250 for levels 1 to 3, an XP of 120 gives 2; if the first entry is
    /// unmet the result is 1.
    /// </summary>
    public static int get_level_from_xp(double xp) {
        PlayerLevel[] levels = Data.m_levels;

        int index = 1;
        for (int i = 0; i < levels.Length; ++i) {
            PlayerLevel level = levels[i];
            if (xp >= level.XPRequirement) {
                index = level.Level;
            } else {
                break;
            }
        }

        return index;
    }

    public static double get_xp_animal_level_up(AnimalLevelDelta animal_level_data) {
        int previous = animal_level_data.LevelPrevious;
        int new_level = animal_level_data.LevelNew;
        int max_previous = animal_level_data.LevelMaxPrevious;
        return get_xp_animal_level_up(previous, new_level, max_previous);
    }

    /// <summary>
    /// Each gained level adds its level number times a factor that shrinks per step. Example:
    /// coefficient 10, base 2, minimum 3, from 4 to 7 gives 5*10 + 6*5 + 7*3 = 101, since 2.5 is
    /// raised to the minimum 3. A difference of zero or less adds only the bonus.
    /// </summary>
    public static double get_xp_animal_level_up(int level_previous, int level_new, int level_max) {
        double xp = 0;

        double coefficient = Data.m_animal_level_up_xp_reward_coefficient;
        double reduction_base = Data.m_animal_level_up_xp_reward_reduction_base;
        double coefficient_minimum = Data.m_animal_level_up_xp_reward_coefficient_minimum;
        int difference = level_new - level_previous;

        int start = level_previous + 1;
        for (int i = 0; i < difference; ++i) {
            xp += (start + i) * Math.Max(coefficient / Math.Pow(reduction_base, i), coefficient_minimum);
        }

        double bonus = get_xp_animal_level_up_bonus(level_new, level_max);
        xp += bonus;

        // Rounds half up to a whole value, so 101.5 becomes 102.
        return Math.Floor(xp + 0.5);
    }

    public static double get_xp_animal_level_up_bonus(AnimalLevelDelta animal_level_data) {
        int new_level = animal_level_data.LevelNew;
        int max_previous = animal_level_data.LevelMaxPrevious;
        return get_xp_animal_level_up_bonus(new_level, max_previous);
    }

    /// <summary>
    /// n is the number of levels above the old maximum, or 0. n*(level+level_max+1)/2 is the sum of
    /// those level numbers: max 5, new 8 gives 3*0.5*14 = 21 = 6+7+8, times the coefficient.
    /// </summary>
    public static double get_xp_animal_level_up_bonus(int level, int level_max) {
        int n = Mathf.Max(0, level - level_max);
        return Data.m_animal_level_up_xp_bonus_coefficient * n * 0.5 * (level + level_max + 1);
    }

    public static void get_rewards(int level_previous, int level_new, ref List<RewardBase> list) {
        if (list == null) {
            list = new List<RewardBase>(3);
        }
        // Cleared so a reused list keeps no rewards from an earlier call.
        list.Clear();

        PlayerLevel[] levels = Data.m_levels;
        // Indexes m_levels directly by level number, from the level after level_previous up to
        // level_new inclusive. combine merges each level's rewards into the list.
        for (int level = level_previous + 1; level <= level_new; ++level) {
            RewardBase.combine(levels[level].Rewards, ref list);
        }

        // Each merged reward is replaced by its built form, tagged as a player level-up reward.
        for (int i = 0; i < list.Count; ++i) {
            list[i] = list[i].build(RewardSource.LevelUpPlayer, true);
        }
    }

    public static void get_systems(int level_previous, int level_new, ref List<SystemType> list) {
        if (list == null) {
            list = new List<SystemType>(3);
        }
        list.Clear();

        // s_systems starts null and is only assigned by refresh, so refresh has to run first.
        for (int i = 0; i < s_systems.Length; ++i) {
            GameplaySystem system = s_systems[i];
            if (system.is_newly_unlocked(level_previous, level_new)) {
                list.Add(system.SystemType);
            }
        }
    }

    public static double get_xp_progress(out int level, out double xp_requirement) {
        return get_xp_progress(CurrencyManager.get_amount(CurrencyType.XP), out level, out xp_requirement);
    }

    /// <summary>
    /// Here level is the array index of the last met requirement, 0 if none is met. Requirements 0,
    /// 100, 250 with xp 160 give index 1, a return of 60 and xp_requirement 150. When no next entry
    /// exists, the next requirement counts as 0.
    /// </summary>
    public static double get_xp_progress(double xp, out int level, out double xp_requirement) {
        PlayerLevel[] levels = Data.m_levels;
        
        level = 0;
        for (int i = 0; i < levels.Length; ++i) {
            PlayerLevel current = levels[i];
            if (xp >= current.XPRequirement) {
                level = i;
            } else {
                break;
            }
        }

        double xp_level = levels[level].XPRequirement;
        double xp_next = levels.is_index_valid(level + 1) ? levels[level + 1].XPRequirement : 0;

        xp_requirement = xp_next - xp_level;
        return xp - xp_level;
    }

    /// <summary>
    /// XP still missing for the next level, based on the saved Level and the current XP amount.
    /// </summary>
    public static double get_xp_required() {
        return get_xp_requirement_next() - CurrencyManager.get_amount(CurrencyType.XP);
    }

    public static double get_xp_requirement(int level) {
        // Levels 1 and below need no XP. Entries missing from the table also give 0.
        if (level <= 1) {
            return 0;
        }

        PlayerLevel current_level = Data.m_levels.value_or_default(level);
        return (current_level != null) ? current_level.XPRequirement : 0;
    }

    public static double get_xp_requirement_next() {
        return get_xp_requirement(Level + 1);
    }

    public static bool is_valid_user_name(string value) {
        if (string.IsNullOrEmpty(value)) {
            return false;
        }

        value = value.Trim();
        if (string.IsNullOrEmpty(value)) {
            return false;
        }

        // The length is checked after trimming, so "  ab  " is too short.
        if (value.Length < 3) {
            return false;
        }

        value = value.ToLower();
        // Lowercases both sides, so a banned word anywhere inside the name, in any case, rejects
        // it.
        for (int i = 0; i < StringBanned.LIST.Length; ++i) {
            string banned = StringBanned.LIST[i].ToLower();
            if (value.Contains(banned)) {
                return false;
            }
        }

        return true;
    }

    public static void refresh() {
        // Each system takes its unlock level from its own manager at the time of the call, so
        // refresh has to be re-run for changed requirements to take effect.
        s_systems = new[] {
            GameplaySystem.create(SystemType.AnimalGacha, AnimalGachaManager.PlayerLevelRequirement),
            GameplaySystem.create(SystemType.Eggs, EggManager.PlayerLevelRequirement),
            GameplaySystem.create(SystemType.LuckyEvents, LuckyEventManager.PlayerLevelRequirement),
            GameplaySystem.create(SystemType.Perks, PerkManager.PlayerLevelRequirement),
            GameplaySystem.create(SystemType.ProductCandy, ProductManager.get_player_level_requirement<ProductCandy>()),
            GameplaySystem.create(SystemType.ProductCandyQueue, ProductManager.get_player_level_requirement_queue<ProductCandy>()),
            GameplaySystem.create(SystemType.RandomCandy, CandyManager.PlayerLevelRequirementRandomCandy),
            GameplaySystem.create(SystemType.MergeCombo, BoardManager.PlayerLevelRequirementMergeCombo),
            GameplaySystem.create(SystemType.HabitatUpgrade, HabitatManager.PlayerLevelRequirementHabitatUpgrade)
        };

        // Sorted by ascending unlock level, so get_systems reports newly unlocked systems in that
        // order.
        Array.Sort(s_systems, (x, y) => x.PlayerLevelRequirement.CompareTo(y.PlayerLevelRequirement));
    }

    public static void set_user_name(string value = DEFAULT_USER_NAME) {
        if (TournamentManager.IsEnrolled) { // Prevent setting user name when control is with tournament.
            if (TournamentManager.FeatureState == FeatureState.Active ||
                TournamentManager.FeatureState == FeatureState.Concluding) {
                return;
            }
        }

        // A valid name other than the default is saved as given. For the default or an invalid
        // name, a Facebook first name replaces it, with the last name's initial and a period added
        // when present. Without one, the trimmed value is stored.
        value = value.Trim();
        if (value != DEFAULT_USER_NAME && is_valid_user_name(value)) {
            SaveSystem.set_string(SAVE_KEY_USER_NAME, value);
            return;
        }

        GCFacebookFriend friend = GCFacebookManager.Instance.CurrentUser;
        if (friend != null && !string.IsNullOrEmpty(friend.FirstName)) {
            if (string.IsNullOrEmpty(friend.LastName)) {
                value = friend.FirstName;
            } else {
                value = string.Format("{0} {1}.", friend.FirstName, friend.LastName[0]);
            }
        }

        SaveSystem.set_string(SAVE_KEY_USER_NAME, value);
    }

    private static void add_listeners() {
        // Unsubscribing first keeps repeated setup calls from attaching each handler twice.
        remove_listeners();

        Animal.on_animal_acquired_event     += on_animal_acquired_listener;
        Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
        BoardManager.on_merge_combo_ended_event += on_merge_combo_ended_listener;
        Currency.on_currency_xp_changed_event += on_currency_xp_changed_listener;
        Egg.on_egg_hatched_event            += on_egg_hatched_listener;
        GCFacebookManager.on_login_complete_event += on_login_complete_listener;
    }

    private static void remove_listeners() {
        Animal.on_animal_acquired_event     -= on_animal_acquired_listener;
        Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
        BoardManager.on_merge_combo_ended_event -= on_merge_combo_ended_listener;
        Currency.on_currency_xp_changed_event -= on_currency_xp_changed_listener;
        Egg.on_egg_hatched_event            -= on_egg_hatched_listener;
        GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
    }

    private static void claim_rewards(int level_previous) {
        // Uses the shared s_rewards buffer created in setup. Claims the rewards of every level
        // above level_previous up to the saved Level.
        get_rewards(level_previous, Level, ref s_rewards);
        for (int i = 0; i < s_rewards.Count; ++i) {
            s_rewards[i].claim();
        }
    }

    private static double get_xp_animal_acquired(Animal animal) {
        // No XP when the animal count is exactly one, or when this animal has been acquired more
        // than once.
        if ((animal == null) || (AnimalManager.NumAnimals == 1)) {
            return 0;
        }

        if (Statistics.get_num_acquired(animal) > 1) {
            return 0;
        }

        XPRewardData data = get_xp_reward_data(animal);
        return (data != null) ? data.AnimalAcquired : 0;
    }

    private static double get_xp_egg_hatch(Animal animal) {
        XPRewardData data = get_xp_reward_data(animal);
        return (data != null) ? data.EggHatch : 0;
    }

    private static XPRewardData get_xp_reward_data(Animal animal) {
        if (animal == null) {
            return null;
        }

        return get_xp_reward_data(animal.Rarity);
    }

    /// <summary>
    /// Unlisted rarities fall back to the rarity 01 data.
    /// </summary>
    private static XPRewardData get_xp_reward_data(Rarity rarity) {
        switch (rarity) {
            case Rarity._01: return Data.m_xp_reward_data_rarity_01;
            case Rarity._02: return Data.m_xp_reward_data_rarity_02;
            case Rarity._03: return Data.m_xp_reward_data_rarity_03;
            case Rarity._04: return Data.m_xp_reward_data_rarity_04;
            case Rarity._05: return Data.m_xp_reward_data_rarity_05;
            default:         return Data.m_xp_reward_data_rarity_01;
        }
    }

    /// <summary>
    /// Expects '|'-separated tokens of "level,type,value". Tokens with a wrong field count, an
    /// unparsable number or an unknown type are skipped. Several tokens for one level build up a
    /// list, so "5,BoardSocket,2|5,TokenGachaBronze,10" gives level 5 two rewards.
    /// </summary>
    private static Dictionary<int, List<RewardBase>> parse_additional_rewards(string text) {
        if (string.IsNullOrEmpty(text)) {
            return new Dictionary<int, List<RewardBase>>();
        }

        string[] tokens = text.Split('|');
        Dictionary<int, List<RewardBase>> map = new Dictionary<int, List<RewardBase>>(tokens.Length);
        for (int i = 0; i < tokens.Length; ++i) {
            string data = tokens[i];

            string[] entries = data.Split(',');
            if (entries.Length != 3) {
                continue;
            }

            string level_str = entries[0];
            string type      = entries[1];
            string value_str = entries[2];

            int level;
            if (!int.TryParse(level_str, out level)) {
                continue;
            }

            double value;
            if (!double.TryParse(value_str, out value)) {
                continue;
            }

            RewardBase reward;
            switch (type) {
                case "BoardSocket":
                    reward = RewardBoardSocket.create(value.to_int(), 999);
                    break;
                case "TokenGachaBronze":
                    reward = RewardCurrency.create(CurrencyType.TokenGachaBronze, value, TierType.Invalid, 999);
                    break;
                default:
                    continue;
            }

            List<RewardBase> rewards = null;
            if (!map.TryGetValue(level, out rewards) || (rewards == null)) {
                rewards = new List<RewardBase>(tokens.Length);
                map[level] = rewards;
            }

            rewards.Add(reward);
        }

        return map;
    }

    private static void set_user_id() {
        if (TournamentManager.IsEnrolled) { // Prevent setting user id when control is with tournament.
            if (TournamentManager.FeatureState == FeatureState.Active ||
                TournamentManager.FeatureState == FeatureState.Concluding) {
                return;
            }
        }

        // When logged in to Facebook, the Facebook user ID overwrites any saved ID. Otherwise an
        // existing ID is kept.
        if (GCFacebookManager.Instance.IsLoggedIn && (GCFacebookManager.Instance.CurrentUser != null)) {
            if (UserID == GCFacebookManager.Instance.UserID) {
                return;
            }

            SaveSystem.set_string(SAVE_KEY_USER_ID, GCFacebookManager.Instance.UserID);
            return;
        }

        if (!string.IsNullOrEmpty(UserID)) {
            return;
        }

        string id = string.Empty;
        if (DeviceUtilities.AdvertiserID != "00000000-0000-0000-0000-000000000000") {
            id = DeviceUtilities.AdvertiserID;
        }

        // If the advertiser ID was not taken, a random GUID string is stored instead.
        if (string.IsNullOrEmpty(id)) {
            id = Guid.NewGuid().ToString();
        }

        SaveSystem.set_string(SAVE_KEY_USER_ID, id);
    }

    private static void update_level() {
        int level_previous = Level;

        double xp = CurrencyManager.get_amount(CurrencyType.XP);
        PlayerLevel[] levels = Data.m_levels;
        // Starts at index Level, the entry after the current level in level-number indexing. It
        // keeps scanning past unmet requirements, and the setter ignores any lower value.
        for (int i = Level; i < levels.Length; ++i) {
            PlayerLevel level = levels.value_or_default(i);
            if (level == null) {
                break;
            }

            if (level.XPRequirement <= xp) {
                Level = level.Level;
            }
        }

        // The event fires only when the level actually rose, carrying the old and new level.
        if (level_previous == Level) {
            return;
        }

        if (on_player_level_changed_event != null) {
            on_player_level_changed_event(level_previous, Level);
        }
    }

    #region Listeners

    private static void on_animal_acquired_listener(Animal animal) {
        double delta = get_xp_animal_acquired(animal);
        if (delta <= 0) {
            return;
        }

        CurrencyManager.add_amount(CurrencyType.XP, delta, CurrencySource.AnimalUnlock);
    }

    private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data) {
        if (animal_level_data == null) {
            return;
        }
        // Recorded before the XP is computed, so readers see the maximum that this change started
        // from.
        MaxAnimalLevelPrevious = animal_level_data.LevelMaxPrevious;
        double xp = get_xp_animal_level_up(animal_level_data);
        if (xp > 0) {
            CurrencyManager.add_amount(CurrencyType.XP, xp, CurrencySource.AnimalLevelUp);
        }
    }

    private static void on_currency_xp_changed_listener(Currency currency, double delta, CurrencySource source) {
        int level = Level;

        // The level is read before and after the update. Rewards are then claimed for every level
        // gained in one step, even if several levels were crossed.
        update_level();

        if (level < Level) {
            claim_rewards(level);
        }
    }

    private static void on_egg_hatched_listener(Egg egg, Animal animal) {
        double delta = get_xp_egg_hatch(animal);
        if (delta <= 0) {
            return;
        }

        CurrencyManager.add_amount(CurrencyType.XP, delta, CurrencySource.EggHatch);
    }

    private static void on_login_complete_listener() {
        // After a Facebook login, the ID switches to the Facebook user ID and the name is rebuilt
        // from the Facebook profile.
        set_user_id();
        set_user_name(DEFAULT_USER_NAME);
    }

    private static void on_merge_combo_ended_listener(BoardSocket socket, int length, double bonus, int highest_level) {
        // The combo bonus is added directly as XP when positive.
        if (bonus <= 0) {
            return;
        }

        CurrencyManager.add_amount(CurrencyType.XP, bonus, CurrencySource.MergeCombo);
    }

    #endregion
}

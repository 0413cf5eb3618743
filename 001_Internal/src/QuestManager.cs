/*
 * Runs the quest system as a static facade over one singleton data asset. setup builds category,
 * point and goal tables from the serialized definitions, restores active quests from numbered save
 * keys, and queues a delayed assign_quests pass. Almost all persistent state lives in SaveSystem
 * behind the properties, so each getter reads storage and each setter writes it. assign_quests
 * fills quest slots per category and reschedules itself through queue_assign_quests on one shared
 * coroutine handle. The event listeners feed game actions into update_quest_progress, and the
 * claim handler advances the story, event and festival indices. setup must run before any member
 * that reads ActiveQuests or the static tables.
 */
using System;
using UnityEngine;

public class QuestManager : ManagerSingleton<QuestManager>
{
    /// <summary>
    /// Number of save slots for active quests. setup reads exactly this many keys, and
    /// save_active_quests writes this many, blanking the slots past the end of ActiveQuests. Quests
    /// beyond this count are not written.
    /// </summary>
    public const int MAX_QUEST_COUNT = 12;
    public const int MAX_QUEST_COUNT_STANDARD = 4;

    /// <summary>
    /// Format for per-slot keys; {0} gets the slot index padded to two digits, so slot 3 becomes
    /// "QuestManager::ActiveQuest03".
    /// </summary>
    private const string SAVE_KEY_ACTIVE_QUESTS = "QuestManager::ActiveQuest{0}";
    private const string SAVE_KEY_CURRENT_DAILY_REWARD = "QuestManager::CurrentDailyReward";
    private const string SAVE_KEY_CURRENT_INDEX_EVENT = "QuestManager::CurrentIndexEvent";
    private const string SAVE_KEY_CURRENT_INDEX_FESTIVAL = "QuestManager::CurrentIndexFestival";
    private const string SAVE_KEY_CURRENT_INDEX_STORY = "QuestManager::CurrentIndexStory";
    private const string SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH = "QuestManager::NumAccelerateQuestRefresh";
    private const string SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY = "QuestManager::NumAccelerateRewardDaily";
    private const string SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD = "QuestManager::NumQuestsCompleteStandard";
    private const string SAVE_KEY_NUM_REFRESH_LIFETIME = "QuestManager::NumRefreshLifetime";
    private const string SAVE_KEY_NUM_REWARDS_COLLECTED = "QuestManager::NumRewardsCollected";
    private const string SAVE_KEY_POINTS = "QuestManager::Points";
    private const string SAVE_KEY_TIER_TYPE_REWARD = "QuestManager::TierTypeReward";
    private const string SAVE_KEY_TIME_ACCELERATE_RESET = "QuestManager::TimeAccelerateReset";
    private const string SAVE_KEY_TIME_DAILY_AVAILABLE = "QuestManager::TimeDailyAvailable";
    private const string SAVE_KEY_TIME_DAILY_RESET = "QuestManager::TimeDailyReset";
    private const string SAVE_KEY_TIME_QUEST_RARE = "QuestManager::TimeQuestRare";
    private const string SAVE_KEY_TIME_QUEST_REFRESH = "QuestManager::TimeQuestRefresh";
    private const string SAVE_KEY_USED_CURRENCY_PREMIUM = "QuestManager::UsedPremium";
    private const string SAVE_KEY_USED_TOKEN_QUEST = "QuestManager::UsedTokenQuest";
    private const string SAVE_KEY_USED_TOKEN_QUEST_REFRESH = "QuestManager::UsedTokenQuestRefresh";

    /// <summary>
    /// Delay in seconds used when a pass should run almost at once, such as after setup or a
    /// feature state change, rather than at the next timer deadline.
    /// </summary>
    private const double DELAY_OVERRIDE = 0.1;
    private const int COOLDOWN = 2;
    /// <summary>
    /// Rare cooldown range in days. Both values go to the integer overload of
    /// UnityEngine.Random.Range, whose upper bound is exclusive, so the cooldown is 5 to 9 whole
    /// days.
    /// </summary>
    private const int COOLDOWN_RARE_MIN = 5;
    private const int COOLDOWN_RARE_MAX = 10;

    /// <summary>
    /// get_refresh_price offers this one-token cost when the player holds a token, and otherwise
    /// falls back to the 15 premium price below.
    /// </summary>
    private readonly static CurrencyDelta TOKEN_REFRESH = new CurrencyDelta(CurrencyType.TokenQuestRefresh, 1d, CurrencySource.QuestRefresh);
    private readonly static CurrencyDelta REFRESH_PRICE = new CurrencyDelta(CurrencyType.Premium, 15d, CurrencySource.QuestRefresh);

    /// <summary>
    /// Indexed by NumRewardsCollected after update_reward_data increments it. The first three
    /// collections therefore pick index 1 (Bronze), 2 (Silver) and 3 (Gold). From the fourth
    /// collection onward the index is out of range and a weighted random tier is used.
    /// </summary>
    private readonly static TierType[] FIRST_TIER_TYPE = new TierType[] { TierType.Bronze, TierType.Bronze, TierType.Silver, TierType.Gold };
    
    
    [NonSerialized]
    private static System.Collections.Generic.Dictionary<QuestCategory, QuestDefinition[]> s_quests_category = null;
    [NonSerialized]
    private static System.Collections.Generic.Dictionary<QuestCategory, double> s_quest_points = null;
    [NonSerialized]
    private static System.Collections.Generic.Dictionary<TierType, double> s_quest_point_goals = null;
    [NonSerialized]
    private static QuestDefinitionCategory[] s_category_rare = null;
    [NonSerialized]
    private static QuestDefinition[] s_definitions = null;

    [NonSerialized]
    private static string[] s_save_keys_active_quests = new string[MAX_QUEST_COUNT];

    [NonSerialized]
    private static QuestMetaData s_meta_data = new QuestMetaData();

    [NonSerialized]
    private static UnityEngine.Coroutine s_wait_to_assign_quests = null;


    [SerializeField]
    private QuestDefinitionCategory[] m_definitions = null;
    [SerializeField]
    private RewardTierDefinition[] m_rewards_daily = null;
    [SerializeField]
    private QuestTier[] m_quest_tiers = null;

    [SerializeField]
    private int m_limit_quest_refresh = 0;
    /// <summary>
    /// Daily cap on daily reward accelerations, compared against NumAccelerateRewardDaily.
    /// </summary>
    [SerializeField]
    private int m_limit_reward_reward = 0;
    /// <summary>
    /// Quest points granted on each daily reward claim.
    /// </summary>
    [SerializeField]
    private int m_rewards_daily_points = 0;

    /// <summary>
    /// Point goals for the Bronze, Silver and Gold crates, copied into s_quest_point_goals by
    /// build_data.
    /// </summary>
    [SerializeField]
    private int m_quest_points_bronze = 0;
    [SerializeField]
    private int m_quest_points_silver = 0;
    [SerializeField]
    private int m_quest_points_gold = 0;

    /// <summary>
    /// Default number of seconds the parameterless accelerate overloads take off the matching
    /// timer.
    /// </summary>
    [SerializeField]
    private int m_seconds_accelerate_refresh = 0;
    [SerializeField]
    private int m_seconds_accelerate_reward = 0;
    [SerializeField]
    private int m_seconds_quest_refresh = 0;

    /// <summary>
    /// Raised when the quest point balance reaches the goal for the current crate tier.
    /// </summary>
    public static event Action on_quest_reward_available_event = null;
    /// <summary>
    /// Raised at the end of every assign_quests pass that gets past the availability check.
    /// </summary>
    public static event Action on_quest_selected_event = null;


    /// <summary>
    /// Created in setup with an initial capacity of 6, so it is null until setup runs.
    /// assign_quests and remove_expired_quests rebuild it in place.
    /// </summary>
    public static System.Collections.Generic.List<Quest> ActiveQuests { get; private set; }
    /// <summary>
    /// setup resets these overrides to Invalid. When one is set, it forces the rare category in
    /// assign_quests, the quest type in get_quest, or the next crate tier in update_reward_data.
    /// </summary>
    public static QuestCategory DebugQuestCategoryRare { get; private set; }
    public static QuestType DebugQuestType { get; private set; }
    public static TierType DebugTierType { get; private set; }
    
    /// <summary>
    /// Position in the daily reward cycle. update_reward_daily_data moves it 0 to 1 to 2, sets it
    /// to -1 after the third claim, and refresh_daily_timers sets it back to 0 at the next daily
    /// reset.
    /// </summary>
    public static int CurrentDailyReward
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_DAILY_REWARD, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_DAILY_REWARD, value);
        }
    }
    /// <summary>
    /// Index into the VideoEvent definitions. It advances when a video event quest is claimed and
    /// goes back to 0 when that feature state becomes Invalid.
    /// </summary>
    public static int CurrentIndexEvent
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_EVENT, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_EVENT, value);
        }
    }
    /// <summary>
    /// Index into the festival definitions, shared by every festival category. It goes back to 0
    /// when the festival state becomes Invalid.
    /// </summary>
    public static int CurrentIndexFestival
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_FESTIVAL, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_FESTIVAL, value);
        }
    }
    /// <summary>
    /// Index into the Story definitions, used by get_quest_linear and IsStoryComplete.
    /// </summary>
    public static int CurrentIndexStory
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_STORY, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_STORY, value);
        }
    }
    public static string DescriptionUnavailable
    {
        get
        {
            // Empty string when the system is available; otherwise the localized locked-feature
            // text.
            return (IsAvailable) ? (string.Empty) : (Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING"));
        }
    }
    /// <summary>
    /// Returns false, so every member gated on it takes its unavailable branch. That includes
    /// assign_quests, refresh_quests, update_quest_progress, get_reward and the availability
    /// checks.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            return (false);
        }
    }
    public static bool IsAvailableAccelerateQuestRefresh
    {
        get
        {
            // Runs the midnight reset first, so a counter left over from the previous day is
            // zeroed before it is compared with the cap.
            refresh_daily_timers();

            return (IsAvailable && NetworkStateManager.isConnected && NumAccelerateQuestRefresh < ManagerSingleton<QuestManager>.Data.m_limit_quest_refresh);
        }
    }
    public static bool IsAvailableAccelerateRewardDaily
    {
        get
        {
            // Same order as above: reset the daily counters, then compare against the reward
            // acceleration cap.
            refresh_daily_timers();

            return (IsAvailable && NetworkStateManager.isConnected && NumAccelerateRewardDaily < ManagerSingleton<QuestManager>.Data.m_limit_reward_reward);
        }
    }
    public static bool IsRewardAvailable
    { 
        get
        {
            // Compares the QuestPoint balance with the goal for the current crate tier. A tier
            // whose goal was padded to 0 is reached at any non-negative balance.
            return(IsAvailable && CurrencyManager.get_amount(CurrencyType.QuestPoint) >= s_quest_point_goals[TierTypeReward]);
        }
    }
    public static bool IsRewardDailyAvailable
	{
		get
		{
            // Open only while the cycle is not finished (-1) and the timer has elapsed. Reading
            // SecondsRemainingRewardDaily also runs refresh_daily_timers as a side effect.
            return (IsAvailable && CurrentDailyReward != -1 && SecondsRemainingRewardDaily <= 0d);
		}
	}
    public static bool IsStoryComplete
    {
        get
        {
            // The story is complete once the saved index reaches the number of Story definitions.
            // For example, with 8 definitions, an index of 8 or more counts as complete.
            return (CurrentIndexStory >= s_quests_category[QuestCategory.Story].Length);
        }
    }
    /// <summary>
    /// Standard quests claimed in the current refresh cycle. assign_quests subtracts this from the
    /// unlocked count, so a claimed standard slot stays empty until the cycle resets it to 0.
    /// </summary>
    public static int NumQuestsCompleteStandard
	{
		get
		{
            return SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD, 0);
		}
        private set
		{
            SaveSystem.set_int(SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD, value);
		}
	}
	public static int NumQuestPointDaily
	{
		get
		{
            // Same value update_reward_daily_data adds to the QuestPoint balance on each daily
            // claim.
            return ManagerSingleton<QuestManager>.Data.m_rewards_daily_points;
		}
	}
    public static int NumRewardsCollected
    {
        get
        {
            // Crate rewards collected over the save's lifetime; it selects the next tier from
            // FIRST_TIER_TYPE.
            return SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_COLLECTED, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_REWARDS_COLLECTED, value);
        }
    }
    public static int NumRefreshesLifetime
    {
        get
        {
            // Incremented by refresh_quests and never reset.
            return SaveSystem.get_int(SAVE_KEY_NUM_REFRESH_LIFETIME, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_REFRESH_LIFETIME, value);
        }
    }
    public static int NumAccelerateQuestRefresh
    {
        get
        {
            // Quest refresh accelerations used today; refresh_daily_timers zeroes it after the
            // reset time passes.
            return SaveSystem.get_int(SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH, value);
        }
    }
    public static int NumAccelerateRewardDaily
    {
        get
        {
            // Daily reward accelerations used today, reset together with the quest refresh
            // counter.
            return SaveSystem.get_int(SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY, value);
        }
    }
    public static int PlayerLevelRequirement
    {
        get
        {
            return 999;
        }
    }
    public static double SecondsRemainingRewardDaily
    {
        get
        {
            // Resets the daily timers before measuring, so a cycle ended at midnight shows 0
            // remaining rather than a stale wait.
            refresh_daily_timers();

            // Clamped at 0, so callers can test "<= 0" for ready.
            return (Math.Max(0d, TimeDailyRewardAvailable - Main.CurrentTime));
        }
    }
    public static double SecondsAccelerateRefresh
    {
        get
        {
            return (ManagerSingleton<QuestManager>.Data.m_seconds_accelerate_refresh);
        }
    }
    public static double SecondsAccelerateReward
    {
        get
        {
            return (ManagerSingleton<QuestManager>.Data.m_seconds_accelerate_reward);
        }
    }
    public static double SecondsRemainingQuestRare
    {
        get
        {
            // Stays positive while no cooldown is saved, because TimeRareAvailable then defaults
            // to a year ahead.
            return Math.Max(0d, TimeRareAvailable - Main.CurrentTime);
        }
    }
    public static double SecondsRemainingQuestRefresh
    {
        get
        {
            // Zero once the cycle end has passed, and also when refresh_quests sets the end time
            // to 0.
            return (Math.Max(0d, TimeQuestRefresh - Main.CurrentTime));
        }
    }
	public static TierType TierTypeReward
    {
        get
        {
            // Tier of the next quest crate; Bronze when nothing has been saved yet.
            return (SaveSystem.get_enum<TierType>(SAVE_KEY_TIER_TYPE_REWARD, TierType.Bronze));
        }
        private set
        {
            SaveSystem.set_enum<TierType>(SAVE_KEY_TIER_TYPE_REWARD, value);
        }
    }
    /// <summary>
    /// Tier of the first active rare quest in list order, or Invalid when none is active.
    /// </summary>
    public static TierType TierTypeRare
    {
        get
        {
            for(int i = 0, count = ActiveQuests.Count; i < count; ++i)
            {
                switch(ActiveQuests[i].QuestCategory)
                {
                    case (QuestCategory.RareBronze):
                        return TierType.Bronze;
                    case (QuestCategory.RareSilver):
                        return TierType.Silver;
                    case (QuestCategory.RareGold):
                        return TierType.Gold;
                    case (QuestCategory.RarePlatinum):
                        return TierType.Platinum;
                }
            }

            return (TierType.Invalid);
        }
    }    
    public static double TimeDailyRewardAvailable
	{
		get
		{
            // Absolute time, on the same clock as Main.CurrentTime, when the next daily reward may
            // be claimed.
            return (SaveSystem.get_double(SAVE_KEY_TIME_DAILY_AVAILABLE, 0d));
		}
		private set
		{
            SaveSystem.set_double(SAVE_KEY_TIME_DAILY_AVAILABLE, value);
		}
	}
    public static double TimeDailyRewardReset
    {
        get
        {
            // Next daily reset boundary, set to Main.Midnight each time refresh_daily_timers
            // resets.
            return (SaveSystem.get_double(SAVE_KEY_TIME_DAILY_RESET, 0d));
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_DAILY_RESET, value);
        }
    }
    public static double TimeQuestRefresh
    {
        get
        {
            // Absolute end of the current refresh cycle. 0 makes the cycle count as already
            // expired.
            return SaveSystem.get_double(SAVE_KEY_TIME_QUEST_REFRESH, 0d);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_QUEST_REFRESH, value);
        }
    }
    public static double TimeRareAvailable
    {
        get
        {
            // When nothing is saved, the default is computed at each read as one year from now, so
            // a new save never reaches the rare cooldown until set_time_available_rare writes a
            // real time.
            return SaveSystem.get_double(SAVE_KEY_TIME_QUEST_RARE, Main.CurrentTime+TimeHelper.SECONDS_IN_YEAR);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_QUEST_RARE, value);
        }
    }
    public static double TimeAccelerateReset
    {
        get
        {
            // Boundary after which the daily acceleration counters are zeroed.
            return SaveSystem.get_double(SAVE_KEY_TIME_ACCELERATE_RESET, 0d);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_ACCELERATE_RESET, value);
        }
    }
    /// <summary>
    /// Returns a 0 to 1 ratio, not a percentage. For example, goals 10 and 5 with progress 4 and 5
    /// give 9 / 15 = 0.6. Max(1, goal) makes an empty list return 0 instead of dividing by zero.
    /// </summary>
    public static double TotalProgressPercent
    {
        get
        {
            double goal_total = 0d;
            double progress_total = 0d;

            Quest quest = null;
            for(int i = 0; i < ActiveQuests.Count; ++i)
            {
                quest = ActiveQuests[i];
                if(quest != (null))
                {
                    goal_total += quest.Goal;
                    progress_total += quest.Progress;
                }
            }

            return (progress_total/Math.Max(1d, goal_total));
        }
    }
    public static bool UsedPremium
    {
        get
        {
            // Set when premium currency refreshed the quests or completed a quest. get_reward then
            // excludes premium from the next crate, and update_reward_data clears the flag.
            return (SaveSystem.get_bool(SAVE_KEY_USED_CURRENCY_PREMIUM, false));
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_CURRENCY_PREMIUM, value);
        }
    }
    public static bool UsedTokenQuest
    {
        get
        {
            // Set when a quest was completed with a quest token; it excludes that token from the
            // next crate.
            return (SaveSystem.get_bool(SAVE_KEY_USED_TOKEN_QUEST, false));
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_TOKEN_QUEST, value);
        }
    }
    public static bool UsedTokenQuestRefresh
    {
        get
        {
            // Set when a refresh token paid for a refresh; it excludes that token from the next
            // crate.
            return SaveSystem.get_bool(SAVE_KEY_USED_TOKEN_QUEST_REFRESH, false);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_TOKEN_QUEST_REFRESH, value);
        }
    }


    /// <summary>
    /// Order matters: listeners are attached first, build_data fills the tables the restore loop
    /// searches, and only then is the list created and refilled.
    /// </summary>
    public static void setup()
    {
        add_listeners();

        ManagerSingleton<QuestManager>.Data.build_data();

        DebugQuestCategoryRare = QuestCategory.Invalid;
        DebugQuestType = QuestType.Invalid;
        DebugTierType = TierType.Invalid;

        ActiveQuests = new System.Collections.Generic.List<Quest>(6);

		for(int i = 0; i < MAX_QUEST_COUNT; ++i)
		{
            // The keys are built here and nowhere else, so save_active_quests needs setup to have
            // run first.
            s_save_keys_active_quests[i] = String.Format(SAVE_KEY_ACTIVE_QUESTS, i.ToString("00"));

			string quest_id = SaveSystem.get_string(s_save_keys_active_quests[i], string.Empty);
			if(string.IsNullOrEmpty(quest_id))
			{
				continue;
			}

			// Saved IDs that no longer match any definition are skipped, so the quest in that slot
			// is dropped and the next save overwrites it.
			QuestDefinition definition = CollectionHelper.find<QuestDefinition>(s_definitions, delegate(QuestDefinition x) 
			{
				return (x.UniqueID == quest_id);
			});
			if(definition == null)
			{
				continue;
			}

			// Restored quests are only constructed; unlike activate_quest, there is no activate()
			// or localize_strings call here.
			Quest quest = new Quest(definition);
			ActiveQuests.Add(quest);
		}

		queue_assign_quests(DELAY_OVERRIDE);
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

		// Drops the handle to a coroutine that was just stopped, so the next queue_assign_quests
		// starts a new wait.
		s_wait_to_assign_quests = (null);
    }


    #region Methods
    /// <summary>
    /// Uses the serialized default amount; the daily cap is not checked here but in
    /// IsAvailableAccelerateQuestRefresh.
    /// </summary>
    public static bool accelerate_quest_refresh()
    {
        return accelerate_quest_refresh((double)(ManagerSingleton<QuestManager>.Data.m_seconds_accelerate_refresh));
    }
    /// <summary>
    /// Fails for a non-positive amount or when the cycle has already ended. Otherwise it counts the
    /// use and moves the cycle end earlier. For example, with 3600 seconds left and 1800 taken off,
    /// 1800 remain; if more is taken off than remains, the end falls into the past.
    /// </summary>
    public static bool accelerate_quest_refresh(double seconds)
	{
        if (seconds <= 0d) 
        {
            return false;
        }

		if(SecondsRemainingQuestRefresh <= 0d)
		{
			return false;
		}

		NumAccelerateQuestRefresh++;

		TimeQuestRefresh -= seconds;
		// With an override of 0, queue_assign_quests waits for the nearer of the rare and refresh
		// timers, so a cycle that has just ended is handled at once.
		queue_assign_quests(0d);

		return true;
	}

    public static bool accelerate_reward_daily()
    {
        return accelerate_reward_daily((double)(ManagerSingleton<QuestManager>.Data.m_seconds_accelerate_reward));
    }
    /// <summary>
    /// Same pattern for the daily reward timer. Nothing is queued, because the daily reward is
    /// polled through SecondsRemainingRewardDaily rather than scheduled.
    /// </summary>
    public static bool accelerate_reward_daily(double seconds)
	{
        if (seconds <= 0d) 
        {
            return false;
        }

		if(SecondsRemainingRewardDaily <= 0d)
		{
			return false;
		}

		NumAccelerateRewardDaily++;
		TimeDailyRewardAvailable -= seconds;

		return true;
	}

    /// <summary>
    /// Counts active quests in one category, skipping null entries, and returns 0 for a null or
    /// empty list.
    /// </summary>
    public static int get_num_active(QuestCategory quest_category)
    {
        if(CollectionExtensions.is_null_or_empty<Quest>(ActiveQuests))
        {
            return 0;
        }

        int quest_count = 0;

        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            Quest quest = ActiveQuests[i];
            if((quest != null) && (quest.QuestCategory == quest_category))
            {
                quest_count++;
            }
        }

        return quest_count;
    }
    /// <summary>
    /// Returns how many slots a category may hold. Invalid gives 0. A rare category gives 1 only
    /// once its cooldown has passed. Standard gives 1 only after the story is complete. Every other
    /// category gives 1.
    /// </summary>
    public static int get_num_unlocked(QuestCategory quest_category)
	{
		if(quest_category == QuestCategory.Invalid)
		{
			return 0;
		}

		if(EnumHelper.is_rare(quest_category))
		{
			return (TimeRareAvailable > Main.CurrentTime) ? (0) : (1);
		}

		switch(quest_category)
		{
            case (QuestCategory.Standard):
            {
                int story_complete = (IsStoryComplete) ? (1) : (0);

                return (story_complete);
            }

			default:
			{
				return (1);
			}
		}
	}

    public static double get_quest_points(QuestCategory quest_category)
    {
        // Uses the indexer, so it relies on build_data having filled the table.
        return s_quest_points[quest_category];
    }
	public static double get_quest_points_required()
	{
		return (get_quest_points_required(TierTypeReward));
	}
    public static double get_quest_points_required(TierType tier_type)
    {
        return s_quest_point_goals[tier_type];
    }

    /// <summary>
    /// Uses the refresh token while the player holds at least one; otherwise charges the premium
    /// price.
    /// </summary>
    public static CurrencyDelta get_refresh_price()
    {
        return ((CurrencyManager.has_amount(TOKEN_REFRESH))
            ? (TOKEN_REFRESH)
            : (REFRESH_PRICE));
    }

    /// <summary>
    /// Builds the quest crate for the current tier. Each currency that was used during the run, and
    /// both token types while Statistics.NumRewardQuestCrate is 0, are excluded from the roll.
    /// add_unique keeps each currency in the list only once.
    /// </summary>
    public static RewardBase get_reward()
    {
        if((!IsAvailable) || (TierTypeReward == TierType.Invalid))
        {
            return null;
        }

        System.Collections.Generic.List<CurrencyType> exclusions = new System.Collections.Generic.List<CurrencyType>(3);

        if(UsedPremium)
        {
            exclusions.add_unique(CurrencyType.Premium);
        }

        if(UsedTokenQuest)
        {
            exclusions.add_unique(CurrencyType.TokenQuest);
        }

        if(UsedTokenQuestRefresh)
        {
            exclusions.add_unique(CurrencyType.TokenQuestRefresh);
        }

        if(Statistics.NumRewardQuestCrate == 0)
        {
            exclusions.add_unique(CurrencyType.TokenQuest);
            exclusions.add_unique(CurrencyType.TokenQuestRefresh);
        }

        return RewardManager.get_reward(TierTypeReward, RewardSource.QuestCrate, exclusions);
    }
	/// <summary>
	/// Picks the tier from the quest's rare category, with Bronze for any other category. It then
	/// finds the reward table for the quest's category and that tier. Without a table, a generic
	/// quest reward is drawn for the tier. Otherwise it uses the reward matching quest.RewardID, or
	/// a random entry when there is no match. RewardManager overrides are cleared first.
	/// </summary>
	public static RewardBase get_reward(Quest quest)
    {
        CurrencyType currency_type_override = CurrencyType.Invalid;
        if(RewardManager.DebugCurrencyType != (CurrencyType.Invalid))
        {
            currency_type_override = RewardManager.DebugCurrencyType;
        }

        bool animal_override = RewardManager.DebugIsAnimal;

        RewardManager.clear_overrides();

        TierType tier_type = TierType.Bronze;
        switch(quest.QuestCategory)
        {
            case (QuestCategory.RareBronze):
            {
                tier_type = TierType.Bronze;
            } break;
            case (QuestCategory.RareSilver):
            {
                tier_type = TierType.Silver;
            } break;
            case (QuestCategory.RareGold):
            {
                tier_type = TierType.Gold;
            } break;
            case (QuestCategory.RarePlatinum):
            {
                tier_type = TierType.Platinum;
            } break;
        }

        QuestDefinitionCategory quest_definition_category = CollectionHelper.find<QuestDefinitionCategory>(ManagerSingleton<QuestManager>.Data.m_definitions, delegate(QuestDefinitionCategory x)
        {
            return x.QuestCategory == quest.QuestCategory;
        });

        RewardTierDefinition rewards_tier_definition = CollectionHelper.find<RewardTierDefinition>(quest_definition_category.Rewards, delegate(RewardTierDefinition x)
        {
            return x.TierType == tier_type;
        });
        if(rewards_tier_definition == (null))
        {
            return (RewardManager.get_reward(tier_type, RewardSource.Quest, null));
        }

        RewardBase reward = rewards_tier_definition.get_reward(quest.RewardID);
        if(reward == (null))
        {
            reward = rewards_tier_definition.get_random_reward();
        }
        if(reward == (null))
        {
            return (null);
        }

        return (reward.build(RewardSource.Quest, false));
	}
	/// <summary>
	/// Returns null while the timer is running or no Global table exists. Otherwise it draws a
	/// random daily reward, passing the debug animal flag read before the overrides are cleared.
	/// </summary>
	public static RewardBase get_reward_daily()
	{
		if(SecondsRemainingRewardDaily > 0d)
		{
			return (null);
		}

		RewardTierDefinition rewards_tier_definition = CollectionHelper.find<RewardTierDefinition>(ManagerSingleton<QuestManager>.Data.m_rewards_daily, delegate(RewardTierDefinition x)
        {
            return x.TierType == TierType.Global;
        });
        if(rewards_tier_definition == (null))
        {
            return null;
        }

        bool animal_override = RewardManager.DebugIsAnimal;

        RewardManager.clear_overrides();

		RewardBase reward = rewards_tier_definition.get_random_reward(animal_override);
        if(reward == (null))
        {
            return (null);
        }

		return (reward.build(RewardSource.QuestDaily, true));
	}
    /// <summary>
    /// False for a null quest or an empty list; otherwise checks list membership.
    /// </summary>
    public static bool is_active(Quest quest)
    {
        if((quest == (null)) || (CollectionExtensions.is_null_or_empty<Quest>(ActiveQuests)))
        {
            return false;
        }

        return ActiveQuests.Contains(quest);
    }
    /// <summary>
    /// Matches by the definition's QuestType, so any active quest of that type counts, even one in
    /// another category. activate_quest relies on this to avoid duplicate types.
    /// </summary>
    public static bool is_active(QuestDefinition definition)
    {
        if((definition == (null)) || (CollectionExtensions.is_null_or_empty<Quest>(ActiveQuests)))
        {
            return false;
        }

        return (is_active(definition.QuestType));
    }
    /// <summary>
    /// Assumes setup has created ActiveQuests; there is no null check here.
    /// </summary>
    public static bool is_active(QuestCategory quest_category)
    {
        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            if(ActiveQuests[i].QuestCategory == quest_category)
            {
                return true;
            }
        }

        return false;
    }
    public static bool is_active(QuestType quest_type)
    {
        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            if(ActiveQuests[i].QuestType == quest_type)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// True if any active quest reports IsRare.
    /// </summary>
    public static bool is_active_rare()
	{
            for(int i = 0; i < ActiveQuests.Count; ++i)
            {
                if(ActiveQuests[i].IsRare)
                {
                    return true;
                }
            }

            return false;
	}

    public static void localize_strings()
    {
        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            ActiveQuests[i].localize_strings();
        }
    }

    /// <summary>
    /// Records which currency paid, then zeroes the cycle end. The assign_quests call below
    /// therefore starts a new cycle and resets the standard count. Active quests stay unless
    /// remove_expired_quests drops them.
    /// </summary>
    public static void refresh_quests(CurrencyType currency_type)
    {
        if(!IsAvailable)
        {
            return;
        }

        if(currency_type == CurrencyType.Premium)
        {
            UsedPremium = true;
        }
        else if(currency_type == CurrencyType.TokenQuestRefresh)
        {
            UsedTokenQuestRefresh = true;
        }

        TimeQuestRefresh = 0d;
        NumRefreshesLifetime++;

        assign_quests();
    }

    /// <summary>
    /// Called after a crate is collected. It counts the collection, clears all three exclusion
    /// flags, and picks the next tier from the debug override, the fixed sequence, or a weighted
    /// draw, in that order.
    /// </summary>
    public static void update_reward_data(RewardCurrency reward)
    {
        if(reward == (null))
        {
            return;
        }

        NumRewardsCollected++;

        UsedPremium = false;
        UsedTokenQuest = false;
        UsedTokenQuestRefresh = false;

        if(DebugTierType != TierType.Invalid)
        {
            TierTypeReward = DebugTierType;
            return;
        }

        if(ListExtensions.is_index_valid<TierType>(QuestManager.FIRST_TIER_TYPE, (NumRewardsCollected)))
        {
            TierTypeReward = QuestManager.FIRST_TIER_TYPE[NumRewardsCollected];
            return;
        }

        QuestTier quest_tier = WeightedObjectHelper.get_random_weighted_entry<QuestTier>(ManagerSingleton<QuestManager>.Data.m_quest_tiers);

        TierTypeReward = quest_tier.TierType;
    }
    /// <summary>
    /// Adds the daily points, then steps the three-claim cycle. Claims 1 and 2 open the next reward
    /// SECONDS_IN_DAY / 6 later, which is four hours for an 86400-second day. The third claim sets
    /// the index to -1 and pushes availability a year ahead until the midnight reset reopens it.
    /// </summary>
    public static void update_reward_daily_data(RewardCurrency reward)
    {
        if(reward == (null))
        {
            return;
        }

        CurrencyManager.add_amount(CurrencyType.QuestPoint, ManagerSingleton<QuestManager>.Data.m_rewards_daily_points, CurrencySource.QuestDaily);

        // CurrentDailyReward is 2 only on the third claim of the day.
        if(CurrentDailyReward == (2))
        {
            TimeDailyRewardAvailable = (Main.CurrentTime + TimeHelper.SECONDS_IN_YEAR);

            CurrentDailyReward = -1;
        }
        else
        {
            CurrentDailyReward = CurrentDailyReward + 1;

            TimeDailyRewardAvailable = (Main.CurrentTime + (TimeHelper.SECONDS_IN_DAY/6d));
        }
    }
    #endregion

    #region Methods Private
    /// <summary>
    /// Detaches first, so calling setup again never subscribes the same handler twice.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();

        Animal.on_animal_acquired_event += on_animal_acquired_listener;
		Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		Main.on_main_unpause_event += on_main_unpause_listener;
        Currency.on_currency_crate_key_changed_event += on_currency_crate_key_changed_listener;
        Currency.on_currency_festival_changed_event += on_currency_festival_changed_listener;
		Currency.on_currency_premium_changed_event += on_currency_premium_changed_listener;
        Currency.on_currency_quest_point_changed_event += on_currency_quest_point_changed_listener;
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
        Quest.on_quest_complete_event += on_quest_complete_listener;
        Quest.on_quest_rewards_claimed_event += on_quest_rewards_claimed_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
        TournamentManager.on_tournament_enroll_event += on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }
    private static void remove_listeners()
    {
        Animal.on_animal_acquired_event -= on_animal_acquired_listener;
		Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
        FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
		Main.on_main_unpause_event -= on_main_unpause_listener;
        Currency.on_currency_crate_key_changed_event -= on_currency_crate_key_changed_listener;
        Currency.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
		Currency.on_currency_premium_changed_event -= on_currency_premium_changed_listener;
        Currency.on_currency_quest_point_changed_event -= on_currency_quest_point_changed_listener;
		ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event -= on_profit_boost_upgraded_listener;
        Quest.on_quest_complete_event -= on_quest_complete_listener;
        Quest.on_quest_rewards_claimed_event -= on_quest_rewards_claimed_listener;
        RewardBase.on_reward_claim_event -= on_reward_claim_listener;
        TournamentManager.on_tournament_enroll_event -= on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
    }

    /// <summary>
    /// get_quest may return null; the overload below ignores it.
    /// </summary>
    private static void activate_quest(QuestCategory quest_category)
    {
        activate_quest(get_quest(quest_category));
    }
	/// <summary>
	/// Skips a null definition or one whose QuestType is already active. It calls activate() and
	/// localize_strings before adding the quest to the list.
	/// </summary>
	private static void activate_quest(QuestDefinition definition)
	{
		if((definition == (null)) || (is_active(definition)))
		{
			return;
		}

		Quest quest = new Quest(definition);

		quest.activate();

		quest.localize_strings();

		ActiveQuests.Add(quest);

		// An active rare quest pushes the rare timer a year ahead, so no second rare is rolled.
		// The real cooldown is set when the quest expires or is claimed.
		if(quest.IsRare)
		{
			TimeRareAvailable = (Main.CurrentTime + TimeHelper.SECONDS_IN_YEAR);
		}
	}
    /// <summary>
    /// Refills quest slots. It first corrects or renews the refresh cycle, then drops dead quests,
    /// rolls a rare category, and tops up each eligible category to its unlocked count. Finally it
    /// saves the slots, schedules the next pass and raises on_quest_selected_event.
    /// </summary>
    private static void assign_quests()
	{
		if(!IsAvailable)
		{
			return;
		}

		// If the cycle end is more than one full cycle ahead, it is pulled back to now plus one
		// cycle. For example, with a 3600-second cycle and an end 7200 seconds away, the end
		// becomes 3600 seconds away. The clamp is not applied when Main.IsTimeCheater is set.
		if((TimeQuestRefresh - Main.CurrentTime) > ManagerSingleton<QuestManager>.Data.m_seconds_quest_refresh)
		{
			if(!Main.IsTimeCheater)
			{
				TimeQuestRefresh = (Main.CurrentTime + ManagerSingleton<QuestManager>.Data.m_seconds_quest_refresh);
			}
		}

		// When the cycle has ended, a new one starts, and the standard completion count goes back
		// to 0, which reopens the standard slot.
		if(SecondsRemainingQuestRefresh <= 0d)
		{
			TimeQuestRefresh = (Main.CurrentTime + ManagerSingleton<QuestManager>.Data.m_seconds_quest_refresh);

			NumQuestsCompleteStandard = 0;
		}

		remove_expired_quests();

		// A rare category is rolled only when the cooldown has elapsed; otherwise Invalid matches
		// no rare category and every rare category is skipped below.
		QuestCategory quest_category_rare = (SecondsRemainingQuestRare <= 0d) ? (WeightedObjectHelper.get_random_weighted_entry<QuestDefinitionCategory>(s_category_rare).QuestCategory) : (QuestCategory.Invalid);
		if(DebugQuestCategoryRare != QuestCategory.Invalid)
		{
			quest_category_rare = DebugQuestCategoryRare;
		}

		for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; ++i)
		{
			QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

			if(EnumHelper.is_rare(quest_category))
			{
				if(quest_category != (quest_category_rare))
				{
					continue;
				}
			}

			// Festival categories are kept only while the festival feature is active and the
			// category's festival type matches the running one.
			if(EnumHelper.is_festival(quest_category))
			{
				if(FestivalManager.FeatureState != FeatureState.Active)
				{
					continue;
				}

				if(EnumHelper.get_festival_type(quest_category) != FestivalManager.ActiveFestivalType)
				{
					continue;
				}
			}

			if(quest_category == QuestCategory.VideoEvent)
			{
				if(VideoEventManager.FeatureState != (FeatureState.Active))
				{
					continue;
				}
			}

			int unlocked = get_num_unlocked(quest_category);
			if(quest_category == QuestCategory.Standard)
			{
				// For example, with the story complete, Standard unlocks 1 slot; after one claim
				// this cycle, 1 - 1 = 0 and the category is skipped.
				unlocked -= NumQuestsCompleteStandard;
			}
			if(unlocked <= 0)
			{
				continue;
			}

			// Subtracts quests already active in this category. The result may go below zero, in
			// which case the loop below adds nothing.
			for(int j = 0; j < ActiveQuests.Count; ++j)
			{
				if(ActiveQuests[j].QuestCategory == quest_category)
				{
					unlocked--;
				}
			}

			for(int j = 0; j < unlocked; ++j)
			{
				// activate_quest can add nothing (null definition or duplicate type), so fewer
				// quests than the count may be added.
				activate_quest(quest_category);
			}
		}

		save_active_quests();
		// With no override, the next pass waits for the nearer of the timers measured after this
		// pass.
		queue_assign_quests();

		if(on_quest_selected_event != null)
		{
			on_quest_selected_event();
		}
	}
	/// <summary>
	/// Runs on the singleton data instance and fills the static tables. Each category's lineages
	/// are flattened into both a per-category array sorted by weight and the global definition
	/// list, and rare categories are collected for the weighted roll.
	/// </summary>
	private void build_data()
    {
        System.Collections.Generic.List<QuestDefinitionCategory> rare_category_list = new System.Collections.Generic.List<QuestDefinitionCategory>(4);
        System.Collections.Generic.List<QuestDefinition> definition_list = new System.Collections.Generic.List<QuestDefinition>(50);

        s_quests_category = new System.Collections.Generic.Dictionary<QuestCategory, QuestDefinition[]>(new EnumEqualityComparer<QuestCategory>());
        s_quest_points = new System.Collections.Generic.Dictionary<QuestCategory, double>(new EnumEqualityComparer<QuestCategory>());
        for(int i = 0; i < m_definitions.Length; ++i)
        {
            QuestDefinitionCategory definition_category = m_definitions[i];

            System.Collections.Generic.List<QuestDefinition> quest_definition_list = new System.Collections.Generic.List<QuestDefinition>(30);

            foreach(QuestDefinitionLineage lineage in definition_category.DefinitionsLineage)
            {
                definition_list.AddRange(lineage.Definitions);
                quest_definition_list.AddRange(lineage.Definitions);
            }
            SortingHelper.sort<QuestDefinition>(quest_definition_list, SortType.Weight, true);

            s_quest_points[definition_category.QuestCategory] = definition_category.QuestPoints;

            s_quests_category[definition_category.QuestCategory] = quest_definition_list.ToArray();

            if(definition_category.IsRare)
            {
                rare_category_list.Add(definition_category);
            }
        }
        s_category_rare = rare_category_list.ToArray();

        // Adds Invalid with an empty array so code that looks up Invalid finds an entry.
        s_quests_category[QuestCategory.Invalid] = QuestDefinition.EMPTY_ARRAY;

        s_definitions = definition_list.ToArray();

        s_quest_point_goals = new System.Collections.Generic.Dictionary<TierType, double>()
		{
			{TierType.Bronze, m_quest_points_bronze},
			{TierType.Silver, m_quest_points_silver},
			{TierType.Gold, m_quest_points_gold},
		};

		// Fills enum values that have no entry with 0, so the indexers in get_quest_points and
		// get_quest_points_required find every key.
		EnumHelper.pad_missing_enums<QuestCategory>(s_quest_points, 0d, false);
		EnumHelper.pad_missing_enums<TierType>(s_quest_point_goals, 0d, false);
    }
    private static void clear_quest(QuestCategory quest_category)
    {
        ActiveQuests.RemoveAll(delegate(Quest x)
        {
            return (x.QuestCategory == quest_category);
        });
    }
	/// <summary>
	/// Story, VideoEvent and festival categories advance through their definitions in order. Any
	/// other category draws a weighted random definition, or the first one of DebugQuestType when
	/// that override is set and found. It returns null for a category with no table.
	/// </summary>
	private static QuestDefinition get_quest(QuestCategory quest_category)
	{
		switch(quest_category)
		{
			case (QuestCategory.Story):
			case (QuestCategory.VideoEvent):
			{
				return (get_quest_linear(quest_category));
			}

			default:
			{
				if(EnumHelper.is_festival(quest_category))
				{
					return (get_quest_linear(quest_category));
				}

				QuestDefinition[] definitions = null;
				if(!s_quests_category.TryGetValue(quest_category, out definitions))
				{
					return null;
				}

				QuestDefinition definition = null;
				if(DebugQuestType != QuestType.Invalid)
				{
					definition = CollectionHelper.find<QuestDefinition>(definitions, delegate(QuestDefinition x)
					{
						return (x.QuestType == DebugQuestType);
					});
				}

				if(definition == (null))
				{
					definition = WeightedObjectHelper.get_random_weighted_entry<QuestDefinition>(definitions);
				}

				return (definition);
			}
		}
	}
	/// <summary>
	/// Starts at the saved index for the category, skips null entries, writes the index of the
	/// entry it returns back to storage, and returns null once the array is exhausted. For example,
	/// at index 2 with entry 2 null and entry 3 present, the index becomes 3 and entry 3 is
	/// returned.
	/// </summary>
	private static QuestDefinition get_quest_linear(QuestCategory quest_category)
    {
        QuestDefinition[] definitions = null;
        if(!s_quests_category.TryGetValue(quest_category, out definitions))
        {
            return null;
        }

        int index = -1;
        switch(quest_category)
        {
            case (QuestCategory.Story):
            {
                index = CurrentIndexStory;
            } break;
            case (QuestCategory.VideoEvent):
            {
                index = CurrentIndexEvent;
            } break;
        }

		if(EnumHelper.is_festival(quest_category))
		{
			index = CurrentIndexFestival;
		}

        // A category that matches none of the index sources keeps -1 and yields no quest.
        if(index < 0)
        {
            return null;
        }

        for(; index < definitions.Length; ++index)
        {
            QuestDefinition definition = ListExtensions.value_or_default<QuestDefinition>(definitions, index);
            if(definition == (null))
            {
                continue;
            }

            switch(quest_category)
            {
                case (QuestCategory.Story):
                {
                    CurrentIndexStory = index;
                } break;
                case (QuestCategory.VideoEvent):
                {
                    CurrentIndexEvent = index;
                } break;
            }

			if(EnumHelper.is_festival(quest_category))
			{
				CurrentIndexFestival = index;
			}

            return definition;
        }

        return null;
    }
    private static void on_wait_to_assign_quests()
    {
        // The handle is cleared before assign_quests runs, because that call schedules the next
        // wait into the same handle.
        s_wait_to_assign_quests = null;

        assign_quests();
    }
    /// <summary>
    /// A positive override is used as is. Otherwise the delay is the nearer of the rare and refresh
    /// deadlines, then shortened to the soonest deadline of any unfinished timed quest. For
    /// example, with rare 5000, refresh 1200 and a timed quest at 300, the wait is 300 seconds.
    /// </summary>
    private static void queue_assign_quests(double overide = 0d)
    {
        double assign_seconds = ((overide > 0d) ? (overide) : (Math.Min((SecondsRemainingQuestRare), (SecondsRemainingQuestRefresh))));

        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            Quest quest = ActiveQuests[i];
            if (quest.IsTimed
                && quest.SecondsRemaining < assign_seconds
                && quest.Progress < quest.Goal)
            {
                assign_seconds = quest.SecondsRemaining;
            }
        }

        // The delay is cast to float for the coroutine wait.
        ManagerSingleton<QuestManager>.wait_to_call(on_wait_to_assign_quests, ref s_wait_to_assign_quests, (float)(assign_seconds), false);
    }
    /// <summary>
    /// Once the acceleration reset time has passed, it zeroes both daily counters and moves the
    /// boundary to the next midnight.
    /// </summary>
    private static void refresh_daily_timers()
    {
        if(TimeAccelerateReset < Main.CurrentTime)
        {
            NumAccelerateQuestRefresh = 0;
            NumAccelerateRewardDaily = 0;

            TimeAccelerateReset = Main.Midnight;
        }
        if(TimeAccelerateReset < Main.CurrentTime)
        {
            NumAccelerateQuestRefresh = 0;
            NumAccelerateRewardDaily = 0;

            TimeAccelerateReset = Main.Midnight;
        }

        // A daily reset more than a day ahead is pulled back to the next midnight, unless
        // Main.IsTimeCheater is set.
        if(TimeDailyRewardReset - Main.CurrentTime > TimeHelper.SECONDS_IN_DAY)
		{
			if(!Main.IsTimeCheater)
			{
				TimeDailyRewardReset = Main.Midnight;
			}
		}

		// Once midnight has passed, the daily reward opens immediately and the three-claim cycle
		// restarts at 0.
		if(TimeDailyRewardReset < Main.CurrentTime)
		{
			TimeDailyRewardAvailable = Main.CurrentTime;
			TimeDailyRewardReset = Main.Midnight;

			CurrentDailyReward = 0;
		}
    }
    /// <summary>
    /// Rebuilds ActiveQuests from a copy. It drops null quests and quests with a zero goal, drops
    /// unfinished quests that have expired or whose definition is no longer available, and starts
    /// the rare cooldown when an expired quest was rare. Finished quests stay until claimed.
    /// </summary>
    private static void remove_expired_quests()
	{
		Quest[] quests = ActiveQuests.ToArray();

		Quest quest = null;

		ActiveQuests.Clear();

		for(int i = 0; i < quests.Length; ++i)
		{
			quest = quests[i];
			if((quest == (null)) || (quest.Goal == 0d))
			{
				continue;
			}

			if(quest.IsExpired && quest.Progress < quest.Goal)
			{
				if(quest.IsRare)
				{
					set_time_available_rare();
				}

				continue;
			}

            if(!quest.is_definition_available() && quest.Progress < quest.Goal)
            {
                continue;
            }

			ActiveQuests.Add(quest);
		}
	}
	/// <summary>
	/// Writes one key per slot. Slots past the end of the list get an empty string, so quests
	/// removed since the last save are not restored.
	/// </summary>
	private static void save_active_quests()
	{
		for(int i = 0; i < MAX_QUEST_COUNT; ++i)
		{
			Quest quest = ListExtensions.value_or_default<Quest>(ActiveQuests, i);

			SaveSystem.set_string(s_save_keys_active_quests[i], (quest != (null)) ? (quest.DefinitionID) : (string.Empty));
		}
	}
    private static void set_time_available_rare()
    {
        // Random.Range with ints excludes the max, so the cooldown is 5 to 9 days. For example, a
        // roll of 7 sets the time to now plus seven days.
        TimeRareAvailable = (Main.CurrentTime + (UnityEngine.Random.Range(COOLDOWN_RARE_MIN, COOLDOWN_RARE_MAX) * TimeHelper.SECONDS_IN_DAY));
    }

    /// <summary>
    /// Fills empty slots first, then packs the active festival type and the caller's argument array
    /// into the shared metadata. Each active quest that reports itself relevant then receives the
    /// metadata's Delta, and the metadata is cleared afterwards.
    /// </summary>
    private static void update_quest_progress(QuestType quest_type, params object[] args)
    {
        if(!IsAvailable)
        {
            return;
        }
        
        if(CollectionExtensions.is_null_or_empty<Quest>(ActiveQuests))
        {
            assign_quests();
        }

        // The caller's arguments are nested as the second element, not spread after the festival
        // type.
        s_meta_data.set(quest_type, new object[]
        {
            FestivalManager.ActiveFestivalType,
            args
        });
        
        for(int i = 0; i < ActiveQuests.Count; ++i)
        {
            Quest quest = ActiveQuests[i];
            if(quest == (null))
            {
                continue;
            }

            if(!quest.is_relevant(s_meta_data))
            {
                continue;
            }
            
            quest.update_progress(s_meta_data.Delta);
        }

        s_meta_data.clear();
    }
    #endregion

    #region Callbacks
	/// <summary>
	/// Before counting the purchase, it refills slots when none are active or when the standard
	/// category is below its unlocked count minus this cycle's completions. Then it reports one
	/// purchase with the animal's lineage, habitat, category and type.
	/// </summary>
	private static void on_animal_acquired_listener(Animal animal)
	{
        if(animal == (null))
        {
            return;
        }

        if(CollectionExtensions.is_null_or_empty<Quest>(ActiveQuests))
        {
            assign_quests();
        }
        else if(get_num_active(QuestCategory.Standard) < (get_num_unlocked(QuestCategory.Standard) - NumQuestsCompleteStandard))
        {
            assign_quests();
        }

        AnimalCategory animal_category = animal.AnimalCategory;
        AnimalType animal_type = animal.AnimalType;

		update_quest_progress(QuestType.PurchaseAnimal, new object[]
		{
            animal.LineageType,
			animal.HabitatType,
            animal_category,
            animal_type,
            1d
		});
	}
	/// <summary>
	/// Reports an upgrade with the animal's lineage, habitat, category and type; it adds no amount,
	/// unlike most other reports.
	/// </summary>
	private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
	{
        if(animal_level_data == null)
        {
            return;
        }

        Animal animal = animal_level_data.Animal;
        if(animal == (null))
        {
            return;
        }

        AnimalCategory animal_category = animal.AnimalCategory;
        AnimalType animal_type = animal.AnimalType;

		update_quest_progress(QuestType.UpgradeAnimal, new object[]
		{
            animal.LineageType,
			animal.HabitatType,
            animal_category,
			animal_type
		});
	}
    /// <summary>
    /// A positive delta counts as keys acquired. Any other delta, zero included, counts as keys
    /// spent, with the sign flipped so the reported amount is not negative.
    /// </summary>
    private static void on_currency_crate_key_changed_listener(Currency currency, double delta, CurrencySource source)
    {
		if(delta > 0d)
		{
			update_quest_progress(QuestType.AcquireCrateKeys, new object[]
			{
                LineageManager.ActiveLineageType,
                delta
			});
		}
		else
		{
			update_quest_progress(QuestType.SpendCrateKeys, new object[]
			{
                LineageManager.ActiveLineageType,
				-delta
			});
		}
    }
    /// <summary>
    /// Only gains of festival currency are reported; spending is ignored.
    /// </summary>
    private static void on_currency_festival_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        if(delta > 0d)
		{
			update_quest_progress(QuestType.AcquireCurrencyFestival, new object[]
			{
                LineageManager.ActiveLineageType,
				delta
			});
		}
    }
    /// <summary>
    /// Gains and spending of premium currency go to separate quest types, with spending reported as
    /// a positive amount.
    /// </summary>
    private static void on_currency_premium_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		if(delta > 0d)
		{
			update_quest_progress(QuestType.AcquireCurrencyPremium, new object[]
			{
                LineageManager.ActiveLineageType,
				delta
			});
		}
		else
		{
            update_quest_progress(QuestType.SpendCurrencyPremium, new object[]
			{
                LineageManager.ActiveLineageType,
				-delta
			});
		}
    }
	/// <summary>
	/// Resets the shared festival index when the feature becomes Invalid, so the next festival
	/// starts at its first definition.
	/// </summary>
	private static void on_festival_state_changed_listener()
	{
		if(FestivalManager.FeatureState == FeatureState.Invalid)
		{
            CurrentIndexFestival = 0;
		}

		queue_assign_quests(DELAY_OVERRIDE);
	}

	/// <summary>
	/// Runs the midnight reset on resume, then reschedules assignment, because timers may have run
	/// out while paused.
	/// </summary>
	private static void on_main_unpause_listener()
	{
        refresh_daily_timers();

		queue_assign_quests(DELAY_OVERRIDE);
	}
	/// <summary>
	/// Raises the event whenever the balance changes while at or above the goal for the current
	/// tier, so it can fire more than once before the crate is taken.
	/// </summary>
	private static void on_currency_quest_point_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		if(currency == (null))
		{
			return;
		}

		if(currency.Amount < get_quest_points_required())
		{
			return;
		}
		
		if(on_quest_reward_available_event != (null))
		{   
    		on_quest_reward_available_event();
		}
	}
	/// <summary>
	/// Reports one accepted lucky event, plus a doubled event when IsDoubled is set, plus a
	/// maturation profit event for the ProfitPerAnimal type.
	/// </summary>
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		if(lucky_event == (null))
		{
			return;
		}

        LineageType lineage_type = lucky_event.LineageType;

		update_quest_progress(QuestType.LuckyEvent, new object[]
		{
            lineage_type,
			1d
		});

		if(lucky_event.IsDoubled)
		{
			update_quest_progress(QuestType.LuckyEventDouble, new object[]
			{
                lineage_type,
				1d
			});
		}

		LuckyEventType lucky_event_type = lucky_event.LuckyEventType;
		switch(lucky_event_type)
		{
			case (LuckyEventType.ProfitPerAnimal):
			{
				update_quest_progress(QuestType.LuckyEventMaturationProfit, new object[]
				{
                    lineage_type,
					1d
				});
			} break;
		}
	}
    private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        update_quest_progress(QuestType.ProfitBoostActivated, new object[]
        {
            lineage_type,
            1d
        });
    }
    private static void on_profit_boost_upgraded_listener(LineageType lineage_type)
    {
        update_quest_progress(QuestType.ProfitBoostUpgraded, new object[]
        {
            lineage_type,
            1d
        });
    }

    /// <summary>
    /// Records how the quest was finished, so get_reward can exclude that currency from the next
    /// crate.
    /// </summary>
    private static void on_quest_complete_listener(Quest quest)
    {
        if(quest == (null))
        {
            return;
        }

        if(quest.QuestCompletionType == QuestCompletionType.Premium)
        {
            UsedPremium = true;
        }
        else if(quest.QuestCompletionType == QuestCompletionType.TokenQuest)
        {
            UsedTokenQuest = true;
        }
    }
    /// <summary>
    /// Runs only for a valid quest that is still active. It advances the linear index for story,
    /// video event or festival quests before assign_quests runs, so the next pick is the following
    /// definition. It starts the rare cooldown after the last story quest or a rare quest, counts
    /// standard claims, and then refills the slots.
    /// </summary>
    private static void on_quest_rewards_claimed_listener(Quest quest)
    {
        if(quest == (null))
        {
            return;
        }

        if(quest.QuestCategory == QuestCategory.Invalid)
        {
            return;
        }

        if(!ActiveQuests.Contains(quest))
        {
            return;
        }

        switch(quest.QuestCategory)
        {
            case (QuestCategory.Story):
            {
                CurrentIndexStory += 1;
            } break;
            case (QuestCategory.VideoEvent):
            {
                CurrentIndexEvent += 1;
            } break;
        }

		if(quest.IsFestival)
		{
			CurrentIndexFestival += 1;
		}

        // Finishing the story starts the first rare cooldown; until then TimeRareAvailable stays a
        // year ahead.
        if(quest.IsStory && IsStoryComplete)
        {
            set_time_available_rare();
        }

        if(quest.IsRare)
        {
            set_time_available_rare();
        }

        if(quest.IsStandard)
        {
            NumQuestsCompleteStandard++;
        }

        ActiveQuests.Remove(quest);

        assign_quests();
    }
    /// <summary>
    /// Reports rewards from crate keys, the fortune wheel and festival sources. Video event rewards
    /// count only while that feature is active and its type is FortuneWheel. The early return does
    /// not skip the festival report above it.
    /// </summary>
    private static void on_reward_claim_listener(RewardBase reward)
    {
        switch(reward.RewardSource)
        {
            case (RewardSource.CrateKey):
            {
                update_quest_progress(QuestType.RewardViaCrateKey, new object[]
                {
                    LineageManager.ActiveLineageType,
                    reward.TierType,
                    1d
                });
            } break;
            case (RewardSource.FortuneWheel):
            {
                update_quest_progress(QuestType.RewardViaForturneWheel, new object[]
                {
                    LineageManager.ActiveLineageType,
                    reward.TierType,
                    1d
                });
            } break;
        }

		if(EnumHelper.is_festival(reward.RewardSource))
		{
			update_quest_progress(QuestType.RewardViaFestival, new object[]
			{
                LineageManager.ActiveLineageType,
				reward.TierType,
				1d
			});
		}

        if(VideoEventManager.FeatureState != (FeatureState.Active))
        {
            return;
        }

        if(reward.RewardSource == (RewardSource.VideoEvent))
        {
            VideoEventType video_event_type = VideoEventManager.ActiveVideoEventType;
            switch(video_event_type)
            {
                case(VideoEventType.FortuneWheel):
                {
                    update_quest_progress(QuestType.RewardViaVideoEvent, new object[]
                    {
                        LineageManager.ActiveLineageType,
                        1d
                    });
                } break;
            }
        }
    }
    private static void on_tournament_enroll_listener()
    {
        update_quest_progress(QuestType.TournamentEnroll, new object[]
        {
            LineageManager.ActiveLineageType,
            1d
        });
    }
    /// <summary>
    /// A tournament state change alters no quest data here; it only schedules an assignment pass
    /// soon.
    /// </summary>
    private static void on_tournament_state_changed_listener()
    {
        queue_assign_quests(DELAY_OVERRIDE);
    }
    /// <summary>
    /// Resets the event index when the video event feature becomes Invalid, then reschedules
    /// assignment so VideoEvent slots follow the new state.
    /// </summary>
    private static void on_video_event_state_changed_listener()
    {
        if(VideoEventManager.FeatureState == (FeatureState.Invalid))
        {
            CurrentIndexEvent = 0;
        }

        queue_assign_quests(DELAY_OVERRIDE);
    }
    #endregion
}

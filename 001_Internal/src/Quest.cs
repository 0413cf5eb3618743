/*
 * Tracks one player quest built from a QuestDefinition. All of its changing state lives in
 * SaveSystem under keys derived from the definition's ID: goal, progress, currency type,
 * completion type, reward ID, activation time and expiry time. Callers construct it, then call
 * activate() to reset that saved state, fill type-specific goal and progress values from the game
 * managers, and set any deadline. Gameplay then feeds update_progress(), or the player calls
 * skip() or complete_now_video(). Each of these completion paths raises on_quest_complete_event,
 * and claim_rewards() pays out the lazily built Reward plus quest points.
 */
using System;

public class Quest : ISortable
{
    /// <summary>
    /// Base premium cost of a skip; SkipPrice keeps its currency type and scales its Amount by the
    /// share of progress still missing.
    /// </summary>
    public static readonly CurrencyDelta QUEST_SKIP_PRICE = new CurrencyDelta(CurrencyType.Premium, 5, CurrencySource.QuestSkip);

    /// <summary>
    /// Each saved value is stored under this prefix plus the definition ID plus one suffix below,
    /// so two Quest objects with the same definition read and write the same saved state.
    /// </summary>
    const string SAVE_KEY_PREFIX                = "Quest::";
    const string SAVE_KEY_GOAL                  = "Goal";
    const string SAVE_KEY_COMPLETION_TYPE       = "CompletionType";
    const string SAVE_KEY_CURRENCY_TYPE         = "CurrencyType";
    const string SAVE_KEY_PROGRESS              = "Progress";
    const string SAVE_KEY_PROGRESS_INITIAL      = "ProgressInitial";
    const string SAVE_KEY_PROGRESS_SEEN         = "ProgressLastSeen";
    const string SAVE_KEY_REWARD_ID             = "RewardID";
    const string SAVE_KEY_TIME_ACTIVATED        = "TimeActivated";
    const string SAVE_KEY_TIME_EXPIRES          = "TimeExpires";

    private QuestDefinition     m_definition;
    private CurrencyDelta       m_quest_points;
    private RewardBase          m_reward;
    /// <summary>
    /// Cached localized text, filled on the first read of Description or by localize_strings().
    /// </summary>
    private string              m_description;
    /// <summary>
    /// Full save keys, built once in cache_save_keys(); they stay null when the definition is null.
    /// </summary>
    private string              m_save_key_completion_type;
    private string              m_save_key_goal;
    private string              m_save_key_progress_initial;
    private string              m_save_key_currency_type;
    private string              m_save_key_progress;
    private string              m_save_key_progress_seen;
    private string              m_save_key_reward_id;
    private string              m_save_key_time_activated;
    private string              m_save_key_time_expires;

    public AnimalCategory AnimalCategory
    {
        get { return m_definition != null ? m_definition.AnimalCategory : AnimalCategory.Invalid; }
    }

    public AnimalType AnimalType
    {
        get { return m_definition != null ? m_definition.AnimalType : AnimalType.Invalid; }
    }

    /* OPTIONAL; currency type to sell if QuestType.AcquireCurrency*, currency type to spend if QuestType.SpendCurrency* */
    public CurrencyType CurrencyType
    {
        // Kept in save data rather than read from the definition because activate() resolves some
        // types at activation time, such as the festival's active currency.
        get                 { return SaveSystem.get_enum(m_save_key_currency_type, CurrencyType.Invalid); }
        set                 { SaveSystem.set_enum(m_save_key_currency_type, value); }
    }

    // used by save key accessors
    public string DefinitionID
    {
        get { return m_definition != null ? m_definition.UniqueID : string.Empty; }
    }

    public int DefinitionWeight
    {
        get
        {
            if(m_definition == null)
                return 0;

            // we need to call this before quest generation so the weight sent on stack is always valid
            m_definition.cache_weight();

            // Weight is 0 whenever the definition is currently unavailable, because cache_weight()
            // resets it before checking availability.
            return m_definition.Weight;
        }
    }

    public string Description
    {
        get
        {
            // Localizes lazily; if the lookup yields an empty string, it is retried on every read.
            if(string.IsNullOrEmpty(m_description))
                localize_strings();

            return m_description;
        }
    }

    public string DisplayName
    {
        get { return m_definition != null ? m_definition.DisplayName : string.Empty; }
    }

    /* OPTIONAL; number of seconds in which the object is active, if timed */
    public double Duration
    {
        get { return m_definition != null ? m_definition.Duration : 0; }
    }

    public FestivalType FestivalType
    {
        get { return EnumHelper.get_festival_type(QuestCategory); }
    }

    public double Goal
    {
        get         { return SaveSystem.get_double(m_save_key_goal, 0); }
        // Rounds up, so a definition value of 2.3 stores a goal of 3.
        private set { SaveSystem.set_double(m_save_key_goal, Math.Ceiling(value)); }
    }

    public bool IsExpired
    {
        // Untimed quests never expire; timed ones expire once the current time passes TimeExpires.
        get { return IsTimed && SecondsExpired > 0; }
    }

    public bool IsFestival
    {
        get { return EnumHelper.is_festival(QuestCategory); }
    }

    public bool IsRare
    {
        get { return EnumHelper.is_rare(QuestCategory); }
    }

    public bool IsStandard
    {
        get { return m_definition != null && m_definition.QuestCategory == QuestCategory.Standard; }
    }

    public bool IsStory
    {
        get { return m_definition != null && m_definition.QuestCategory == QuestCategory.Story; }
    }

    public bool IsTimed
    {
        // A stored expiry of 0 means the quest has no deadline.
        get { return TimeExpires != 0; }
    }

    public HabitatType HabitatType
    {
        get { return m_definition != null ? m_definition.HabitatType : HabitatType.Invalid; }
    }

    public LineageType LineageType
    {
        get { return m_definition != null ? m_definition.LineageType : LineageType.Invalid; }
    }

    public string LocalizationKey
    {
        get { return m_definition != null ? m_definition.LocalizationKey : string.Empty; }
    }

    public double Progress
    {
        get         { return SaveSystem.get_double(m_save_key_progress, 0); }
        // Floors, then clamps to Goal, so Goal must be set first. With Goal 10, assigning 12.7
        // stores 10 and assigning 4.9 stores 4.
        private set { SaveSystem.set_double(m_save_key_progress, Math.Min(Math.Floor(value), Goal)); }
    }

    public double ProgressInitial
    {
        get         { return SaveSystem.get_double(m_save_key_progress_initial, 0); }
        // Baseline captured at activation; SkipPrice uses it so that only progress made since then
        // lowers the price.
        private set { SaveSystem.set_double(m_save_key_progress_initial, value);    }
    }

    /* OPTIONAL; the last progress value the player has seen; stored so we can tell when to display quest progress updates, for example */
    public double ProgressLastSeen
    {
        // Defaults to -1, meaning no progress has been seen yet; update_progress() always raises
        // the progress event while it is -1.
        get         { return SaveSystem.get_double(m_save_key_progress_seen, -1);   }
        private set { SaveSystem.set_double(m_save_key_progress_seen, value);       }
    }

    public QuestCategory QuestCategory
    {
        get { return m_definition != null ? m_definition.QuestCategory : QuestCategory.Invalid; }
    }

    public QuestCompletionType QuestCompletionType
    {
        get         { return SaveSystem.get_enum(m_save_key_completion_type, QuestCompletionType.Invalid);  }
        private set { SaveSystem.set_enum(m_save_key_completion_type, value); }
    }

    /* OPTIONAL; QP that will be awarded on completion */
    public CurrencyDelta QuestPoints
    {
        get
        {
            // Built once per instance from the quest-point amount for this category, then reused.
            if(m_quest_points == null)
                m_quest_points = new CurrencyDelta(CurrencyType.QuestPoint, QuestManager.get_quest_points(QuestCategory), CurrencySource.Quest); // lazy init

            return m_quest_points;
        }
    }

    public QuestType QuestType
    {
        get { return m_definition != null ? m_definition.QuestType : QuestType.Invalid; }
    }

    /* OPTIONAL; if this quest is completed (by any means), the reward we give out (ex. a newly created crate object); this object is not persisted across sessions */
    public RewardBase Reward
    {
        get
        {
            // Built at most once per instance; activate() clears it so that a new reward is made
            // for the next run.
            if(m_reward == null && m_definition != null)
            {
                var reward_override = m_definition.RewardOverride;

                // A valid RewardOverride on the definition takes precedence over the reward
                // QuestManager picks for this quest.
                m_reward = reward_override.IsValid ? reward_override.build(RewardSource.Quest, false) : QuestManager.get_reward(this);

                // Records the reward's ID in save data, or an empty string if no reward was
                // produced.
                RewardID = m_reward != null ? m_reward.UniqueID : string.Empty;
            }

            return m_reward;
        }
    }

    public string RewardID
    {
        get         { return SaveSystem.get_string(m_save_key_reward_id, string.Empty);   }
        private set { SaveSystem.set_string(m_save_key_reward_id, value);   }
    }

    public double SecondsActive
    {
        // Clamped at zero, so a clock behind TimeActivated yields 0 rather than a negative
        // duration.
        get { return Math.Max(0, Main.CurrentTime - TimeActivated); }
    }

    public double SecondsExpired
    {
        get { return IsTimed ? Math.Max(0, Main.CurrentTime - TimeExpires) : 0; }
    }

    public double SecondsRemaining
    {
        // For an untimed quest TimeExpires is 0, so this is 0.
        get { return Math.Max(0, TimeExpires - Main.CurrentTime); }
    }

    public CurrencyDelta SkipPrice
    {
        get
        {
            // Example with a base price of 5, ProgressInitial 0 and Goal 10: Progress 4 gives
            // ceil(5 * 0.6) = 3, and Progress 9 gives ceil(0.5) = 1. A finished quest costs 1.
            double price = Progress >= Goal ? 1 : Math.Ceiling((double)QUEST_SKIP_PRICE.Amount * (1.0 - (Progress - ProgressInitial) / (Goal - ProgressInitial)));

            return new CurrencyDelta(QUEST_SKIP_PRICE.CurrencyType, price, CurrencySource.QuestSkip);
        }
    }

    /// <summary>
    /// Percent complete truncated to an int; for example, Progress 4 of Goal 10 gives 40.
    /// </summary>
    public int SortWeight { get { return (int)(Progress * 100.0f / Goal); } }

    public TierType TierType
    {
        get { return m_definition != null ? m_definition.TierType : TierType.Invalid; }
    }

    public double TimeActivated
    {
        get         { return SaveSystem.get_double(m_save_key_time_activated, 0);   }
        private set { SaveSystem.set_double(m_save_key_time_activated, value);      }
    }

    public double TimeExpires
    {
        get         { return SaveSystem.get_double(m_save_key_time_expires, 0); }
        private set
        {
            double expires = TimeExpires;

            // Once a deadline is stored, later assignments can only move it earlier, so when
            // several steps in activate() set one, the earliest wins. Assigning 0 over a positive
            // deadline stores 0, which is how activate() clears it.
            if(expires != 0)
                value = Math.Min(value, expires);

            SaveSystem.set_double(m_save_key_time_expires, value);
        }
    }

    // the actual delegates
    public static event Action<Quest> on_quest_activated_event = delegate { };
    /// <summary>
    /// Each of these static events starts with an empty handler, so raising one needs no null
    /// check.
    /// </summary>
    public static event Action<Quest> on_quest_complete_event = delegate { };
    public static event Action<Quest> on_quest_progress_event = delegate { };
    public static event Action<Quest> on_quest_rewards_claimed_event = delegate { };

    //-------------------------------------------------------------------------

    public Quest(QuestDefinition definition)
    {
        m_definition = definition;

        // Only derives the save keys and neither resets nor writes saved state. A freshly
        // constructed quest reflects whatever was saved under its definition ID until activate()
        // is called.
        cache_save_keys();
    }

    public void activate()
    {
        // Without a definition there are no save keys, so nothing is reset.
        if(m_definition == null)
            return;

        // Set before any Progress assignment, because the Progress setter clamps to the current
        // Goal.
        Goal = m_definition.Value;
        Progress = 0;
        ProgressLastSeen = -1f;
        CurrencyType = CurrencyType.Invalid;
        QuestCompletionType = QuestCompletionType.Invalid;
        TimeActivated = Main.CurrentTime;
        // Clears the previous deadline before the steps below, which can only shorten it.
        TimeExpires = 0;
        // Drops the cached reward so a fresh one is built on next access.
        m_reward = null;

        // cache type-specific data
        switch(QuestType)
        {
            case QuestType.AcquireCrateKeys:                        CurrencyType = CurrencyType.CrateKey;                   break;
            case QuestType.AcquireCurrencyFestival:                 CurrencyType = FestivalManager.ActiveCurrencyType;      break;
            case QuestType.AcquireCurrencyPremium:                  CurrencyType = CurrencyType.Premium;                    break;
            case QuestType.SpendCrateKeys:                          CurrencyType = CurrencyType.CrateKey;                   break;
            case QuestType.SpendCurrencyPremium:                    CurrencyType = CurrencyType.Premium;                    break;
        }

        // These helpers may overwrite Goal, Progress or TimeExpires with values read from live
        // game state.
        switch(QuestType)
        {
            case QuestType.PurchaseAnimal:                          cache_values_purchase_animal();                         break;
            case QuestType.RewardViaVideoEvent:                     cache_values_reward_via_video_event();                  break;
            case QuestType.TournamentEnroll:                        cache_values_tournament_enroll();                       break;
            case QuestType.UpgradeAnimal:                           cache_values_upgrade_animal();                          break;
        }

        // Taken after the type-specific step, so progress that already exists, such as an animal's
        // current level, becomes the baseline.
        ProgressInitial = Progress;

        if(IsRare && Duration > 0f)
        {
            // rare quests can expire independently of end-of-week rollover
            TimeExpires = Main.CurrentTime + Duration;
        }

        if(EnumHelper.is_festival(QuestCategory))
        {
            // Festival quests end when the festival reaches its Concluding state, unless an
            // earlier deadline was already set.
            TimeExpires = Main.CurrentTime + FestivalManager.get_seconds_until_state(FeatureState.Concluding);
        }

        on_quest_activated_event(this);
    }

    public void cache_progress_seen()
    {
        ProgressLastSeen = Progress;
    }

    public void claim_rewards()
    {
        if(QuestPoints == null || Reward == null)
            return;

        // Quest points are added only when the reward claim succeeds, but the claimed event is
        // raised either way.
        if(Reward.claim())
            CurrencyManager.add_amount(QuestPoints);

        on_quest_rewards_claimed_event(this);
    }

    public void complete_now_video()
    {
        // Completes the quest without charging any currency and records video as the completion
        // path.
        QuestCompletionType = QuestCompletionType.Video;
        Progress = Goal;

        on_quest_complete_event(this);
    }

    public bool is_definition_available()
    {
        return m_definition != null && m_definition.is_available();
    }

    public bool is_relevant(QuestMetaData meta_data)
    {
        // A quest matches when its type equals the event's type and every filter it sets matches.
        // A filter left Invalid, or a tier of Global, accepts any value; a quest with only
        // LineageType set matches any animal of that lineage.
        if(meta_data == null || QuestType != meta_data.QuestType)
            return false;

        if(TierType != TierType.Invalid && TierType != TierType.Global && TierType != meta_data.TierType)
            return false;

        if(LineageType != LineageType.Invalid && LineageType != meta_data.LineageType)
            return false;

        if(HabitatType != HabitatType.Invalid && HabitatType != meta_data.HabitatType)
            return false;

        if(AnimalCategory != AnimalCategory.Invalid && AnimalCategory != meta_data.AnimalCategory)
            return false;

        if(AnimalType != AnimalType.Invalid && AnimalType != meta_data.AnimalType)
            return false;

        return true;
    }

    public void localize_strings()
    {
        m_description = QuestLocalization.get_description(this);
    }

    public void skip()
    {
        // Finished quests are not charged again.
        if(Progress >= Goal)
            return;

        // A quest token is spent first, and only if that fails is the progress-scaled SkipPrice
        // taken. If both fail, the quest is left unchanged.
        if(CurrencyManager.remove_amount(CurrencyType.TokenQuest, 1, CurrencySource.QuestSkip))
            QuestCompletionType = QuestCompletionType.TokenQuest;
        else if(CurrencyManager.remove_amount(SkipPrice))
            QuestCompletionType = QuestCompletionType.Premium;
        else
            return;

        Progress = Goal;

        on_quest_complete_event(this);
    }

    public void update_progress(double delta)
    {
        // Progress on a finished quest is ignored, so completion fires only once through this
        // path.
        if(Progress >= Goal)
            return;

        // Goes through the Progress setter, so the sum is floored and capped: Goal 10, Progress 9
        // and delta 3 store 10 and complete the quest.
        Progress += delta;

        // Raises the progress event when nothing has been seen yet or when delta * Goal exceeds
        // 0.25, for example delta 1 with Goal 10.
        if(ProgressLastSeen == -1 || ((delta * Goal) > 0.25f))
            on_quest_progress_event(this);

        if(Progress < Goal)
            return;

        QuestCompletionType = QuestCompletionType.Gameplay;

        on_quest_complete_event(this);
    }

    //-------------------------------------------------------------------------

    private void cache_save_keys()
    {
        // With no definition, every key stays null.
        if(m_definition == null)
            return;

        string key_prefix = SAVE_KEY_PREFIX + DefinitionID;

        m_save_key_goal                 = key_prefix + SAVE_KEY_GOAL;
        // The completion type is stored under the suffix written here; changing it would leave
        // values saved under the old key unread.
        m_save_key_completion_type      = key_prefix + "WasCompletedEarly";
        m_save_key_currency_type        = key_prefix + SAVE_KEY_CURRENCY_TYPE;
        m_save_key_progress             = key_prefix + SAVE_KEY_PROGRESS;
        m_save_key_progress_initial     = key_prefix + SAVE_KEY_PROGRESS_INITIAL;
        m_save_key_progress_seen        = key_prefix + SAVE_KEY_PROGRESS_SEEN;
        m_save_key_reward_id            = key_prefix + SAVE_KEY_REWARD_ID;
        m_save_key_time_activated       = key_prefix + SAVE_KEY_TIME_ACTIVATED;
        m_save_key_time_expires         = key_prefix + SAVE_KEY_TIME_EXPIRES;
    }

    //--------------------------------------------------------------
    private void cache_values_purchase_animal()
    {
        // Progress starts at the animal's current level, capped at the goal.
        Progress = AnimalManager.get_animal(AnimalType).Level;
    }

    //--------------------------------------------------------------
    private void cache_values_reward_via_video_event()
    {
        // The quest ends when the current video event ends, and progress starts from the videos
        // already watched.
        TimeExpires = Main.CurrentTime + VideoEventManager.SecondsRemaining;
        Progress = VideoEventManager.NumVideosWatched;
    }

    //--------------------------------------------------------------
    private void cache_values_tournament_enroll()
    {
        // The quest ends when the tournament reaches its Scoring state.
        TimeExpires = Main.CurrentTime + TournamentManager.get_seconds_until_state(FeatureState.Scoring);
    }

    //--------------------------------------------------------------
    private void cache_values_upgrade_animal()
    {
        // For a single animal, the definition value is an absolute target level. For a lineage
        // roll-up, it is a number of levels to gain over the current best: highest level 7 and
        // value 3 give Goal 10 and Progress 7.
        if(AnimalType != AnimalType.Invalid)   // single animal
        {
            Goal = m_definition.Value;
            Progress = AnimalManager.get_animal(AnimalType).Level;
        }
        else    // lineage roll-up
        {
            int level = HabitatManager.get_highest_level_animal(LineageType);

            Goal = level + m_definition.Value;
            Progress = level;
        }
    }
}

/*
 * Holds the serialized data for one kind of quest: filters for animal, lineage, habitat and tier,
 * plus goal value, duration, sort weight, selection weights and an optional reward override, which
 * Quest reads through its getters. is_available() decides whether the quest can be offered now,
 * checking category rules first and then per-type conditions against the game managers.
 * cache_weight() turns that into a selection Weight, which is 0 whenever the quest is unavailable.
 * Quest.DefinitionWeight calls cache_weight() before reading Weight, so the value reflects current
 * state.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestDefinition: DefinitionBase, IWeightedObject
{
    /// <summary>
    /// Shared empty array for places that need no definitions, so no new one is allocated.
    /// </summary>
    public static readonly QuestDefinition[] EMPTY_ARRAY = new QuestDefinition[]{ };

    [SerializeField]                  private AnimalCategory            m_animal_category = AnimalCategory.Invalid;
    [SerializeField]                  private AnimalType                m_animal_type     = AnimalType.Invalid;
    [HideInInspector, SerializeField] private LineageType               m_lineage_type    = LineageType.Invalid;
    [HideInInspector, SerializeField] private QuestCategory             m_quest_category  = QuestCategory.Invalid;
    [SerializeField]                  private QuestType                 m_quest_type      = QuestType.Invalid;
    [SerializeField]                  private HabitatCategory           m_habitat_category = HabitatCategory.Invalid;
    [SerializeField]                  private HabitatType               m_habitat_type     = HabitatType.Invalid;
    [SerializeField]                  private TierType                  m_tier_type       = TierType.Invalid;
    [SerializeField]                  private string                    m_display_name;
    [SerializeField]                  private string                    m_localization_key;
    [SerializeField]                  private double                    m_duration;
    [SerializeField]                  private double                    m_value;
    [SerializeField]                  private double                    m_sort_weight;
    /// <summary>
    /// Base selection weight; cache_weight() replaces it with the festival weight while a festival
    /// is Active or Concluding.
    /// </summary>
    [SerializeField]                  private int                       m_weight;                   // runtime
    [SerializeField]                  private int                       m_weight_festival;          // runtime
    [SerializeField]                  private RewardCurrency            m_reward_override;          // runtime

    /// <summary>
    /// Unity does not serialize this auto-property; it stays 0 until cache_weight() runs and then
    /// holds the last computed value.
    /// </summary>
    public int Weight { get; private set; } // cached

    public override string DisplayName
    {
        get { return m_display_name; }
    }

    public double Duration
    {
        get { return m_duration; }
    }

    public FestivalType FestivalType
    {
        get { return EnumHelper.get_festival_type(m_quest_category); }
    }

    public AnimalCategory AnimalCategory
    {
        get { return m_animal_category; }
    }

    public AnimalType AnimalType
    {
        get { return m_animal_type; }
    }

    public bool IsFestival
    {
        get { return EnumHelper.is_festival(m_quest_category); }
    }

    public bool IsRare
    {
        get { return EnumHelper.is_rare(m_quest_category); }
    }

    public bool IsStandard
    {
        get { return m_quest_category == QuestCategory.Standard; }
    }

    public bool IsStory
    {
        get { return m_quest_category == QuestCategory.Story; }
    }

    public HabitatCategory HabitatCategory
    {
        get { return m_habitat_category; }
    }

    public HabitatType HabitatType
    {
        get { return m_habitat_type; }
    }

    public LineageType LineageType
    {
        get { return m_lineage_type; }
    }

    public string LocalizationKey
    {
        get { return m_localization_key; }
    }

    public QuestCategory QuestCategory
    {
        get { return m_quest_category; }
    }

    public QuestType QuestType
    {
        get { return m_quest_type; }
    }

    public RewardCurrency RewardOverride
    {
        get { return m_reward_override; }
    }

    public override int SortWeight
    {
        // Truncates the serialized double; assignments are ignored.
        get { return (int)m_sort_weight; }
        set { }
    }

    public TierType TierType
    {
        get { return m_tier_type; }
    }

    public double Value
    {
        get { return m_value; }
    }

    //-------------------------------------------------------------------------

    public void cache_weight()
    {
        // reset
        Weight = 0;

        // Weight was reset just before, so an unavailable definition reports 0 rather than a stale
        // value.
        if(!is_available())
            return;

        // set
        int weight = m_weight;

        // Example: base weight 10 and festival weight 30 give 30 while the festival is Active or
        // Concluding and 10 otherwise; a festival weight of 0 always keeps the base weight.
        if(m_weight_festival > 0 && FestivalManager.IsAvailable)
        {
            if(FestivalManager.FeatureState == FeatureState.Active || FestivalManager.FeatureState == FeatureState.Concluding)
                weight = m_weight_festival;
        }

        Weight = weight;
    }

    /// <summary>
    /// Story quests pass without any other check. The general rules run next, and any failing one
    /// rejects the quest before the per-type switch.
    /// </summary>
    public bool is_available()
    {
        // all-criteria
        if(m_quest_category == QuestCategory.Story)
            return true;

        if(m_quest_category == QuestCategory.VideoEvent && VideoEventManager.FeatureState != FeatureState.Active)
            return false;

        // A lineage-specific quest needs at least one habitat unlocked in that lineage.
        if(m_lineage_type != LineageType.Invalid && HabitatManager.get_max_habitat_unlocked(m_lineage_type) == HabitatType.Invalid)   // lineage not started
            return false;

        // Festival quests need the festival to be Active, not merely Concluding, and their
        // festival type to be the one running.
        if(IsFestival && (FestivalManager.FeatureState != FeatureState.Active || FestivalType != FestivalManager.ActiveFestivalType))
            return false;

        // Only one standard quest of a given type may be active at a time.
        if(m_quest_category == QuestCategory.Standard && QuestManager.is_active(m_quest_type))
            return false;

        // quest-specific


        switch(m_quest_type)
        {
            case QuestType.AcquireCrateKeys:                    if(!is_available_acquire_crate_keys())      return false;    break;

            case QuestType.LuckyEvent:
            case QuestType.LuckyEventDouble:
            // The three lucky-event types share one condition: at least one lucky event has been
            // collected.
            case QuestType.LuckyEventMaturationProfit:      if(Statistics.get_num_lucky_events_collected() == 0)    return false; break;

            case QuestType.ProfitBoostActivated:                if(Statistics.get_num_profit_boost() == 0)  return false;    break;

            case QuestType.ProfitBoostUpgraded:                 if(!is_available_profit_boost_upgraded())   return false;    break;

            case QuestType.PurchaseAnimal:                      if(!is_available_purchase_animal())         return false;    break;

            case QuestType.RewardViaCrateKey:                   if(!is_available_reward_via_crate_key())    return false;    break;

            case QuestType.RewardViaForturneWheel:              if(!FortuneWheelManager.IsAvailable)        return false;    break;

            case QuestType.RewardViaVideoEvent:                 if(!VideoEventManager.IsAvailable)          return false;    break;

            case QuestType.TournamentEnroll:                    if(!is_available_tournament_enroll())       return false;    break;

            case QuestType.UpgradeAnimal:                       if(!is_available_upgrade_animal())          return false;    break;
        }

        return true;
    }

    //-------------------------------------------------------------------------

    private bool is_available_acquire_crate_keys()
    {
        // Needs the reward manager available and at least one crate key acquired before.
        return FacebookRewardManager.IsAvailable && Statistics.get_num_acquired(CurrencyType.CrateKey) > 0;
    }

    private bool is_available_profit_boost_upgraded()
    {
        if(Statistics.get_num_profit_boost() == 0)
            return false;

        return (!ProfitBoostManager.is_upgrade_duration_max(m_lineage_type)) && (!ProfitBoostManager.is_upgrade_multiplier_max(m_lineage_type));
    }

    private bool is_available_purchase_animal()
    {
        if(Statistics.is_acquired(m_animal_type))
            return false;

        // Offered only if the animal one position earlier in the AnimalType enum has a level above
        // 0, so that enum's order defines the purchase chain.
        return (AnimalManager.get_animal((AnimalType)((int)m_animal_type - 1)).Level > 0);
    }

    private bool is_available_reward_via_crate_key()
    {
        return FacebookRewardManager.IsAvailable && Statistics.get_num_acquired(CurrencyType.CrateKey) > 0;
    }

    private bool is_available_tournament_enroll()
    {
        // Enrollment is checked only while the tournament is Active or Concluding, and passes
        // LineageType.Invalid rather than this definition's lineage.
        return (TournamentManager.FeatureState == FeatureState.Active || TournamentManager.FeatureState == FeatureState.Concluding) ? TournamentManager.is_enroll_available(LineageType.Invalid) : false;
    }

    private bool is_available_upgrade_animal()
    {
        // A specific animal must already be owned; lineage roll-ups with no animal type always
        // pass this check.
        if(m_animal_type != AnimalType.Invalid)
        {
            if(!Statistics.is_acquired(m_animal_type))
                return false;
        }

        return true;
    }
}

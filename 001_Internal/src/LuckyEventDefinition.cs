using UnityEngine;

/// <summary>
/// Serialized reward template. A random weighted pick among these templates decides which
/// LuckyEvent appears on the board.
/// </summary>
[System.Serializable]
public class LuckyEventDefinition : DefinitionBase, IWeightedObject
{
    [SerializeField] private double m_duration;

    [SerializeField] private float m_value_aux;
    [SerializeField] private float m_value_min;
    [SerializeField] private float m_value_max;

    [SerializeField] private int m_weight;

    /// <summary>
    /// The per-type suffix is appended in setup(). Each event type keeps its own decline counter
    /// under this prefix.
    /// </summary>
    private const string SAVE_KEY_NUM_DECLINE_INCENT = "LuckyEventManager::NumDeclineIncent";
    private string m_save_key_num_decline_incent;

    [SerializeField] private LuckyEventType m_lucky_event_type = LuckyEventType.Invalid;
    [SerializeField] private TierType m_tier_type = TierType.Invalid;

    /// <summary>
    /// Gets the weight.
    /// </summary>
    public int Weight { get; private set; }
    /// <summary>
    /// Gets the lucky event type.
    /// </summary>
    public LuckyEventType LuckyEventType { get { return m_lucky_event_type; } }
    /// <summary>
    /// Gets the tier type.
    /// </summary>
    public TierType TierType { get { return m_tier_type; } }
    /// <summary>
    /// Gets the duration.
    /// </summary>
    public double Duration { get { return m_duration; } }
    /// <summary>
    /// Gets the value aux.
    /// </summary>
    public float ValueAux { get { return m_value_aux; } }
    /// <summary>
    /// Gets the value min.
    /// </summary>
    public float ValueMin { get { return m_value_min; } }
    /// <summary>
    /// Gets the value max.
    /// </summary>
    public float ValueMax { get { return m_value_max; } }
    /// <summary>
    /// Gets the display name.
    /// </summary>
    public override string DisplayName { get { return string.Format("{0}:{1}", EnumCache.LUCKY_EVENT_TYPE[m_lucky_event_type], EnumCache.TIER_TYPE[m_tier_type]); } }
    /// <summary>
    /// Gets a value indicating that the lucky event type is candy in nature.
    /// </summary>
    public bool IsCandy { get { return EnumHelper.is_candy(m_lucky_event_type); } }
    /// <summary>
    /// Gets a value indicating that the lucky event type is currency in nature.
    /// </summary>
    public bool IsCurrency { get { return EnumHelper.is_currency(m_lucky_event_type); } }
    /// <summary>
    /// Gets a value indicating that the lucky event type is an egg in nature.
    /// </summary>
    public bool IsEgg { get { return EnumHelper.is_egg(m_lucky_event_type); } }
    /// <summary>
    /// Gets a value indicating that the lucky event type is instant in nature.
    /// </summary>
    public bool IsInstant { get { return EnumHelper.is_instant(m_lucky_event_type); } }
    /// <summary>
    /// Gets the number of times the user has declined to opt in for a lucky event.
    /// </summary>
    private int NumDeclineIncent
    {
        get
        {
            // Depends on setup() having built the key first. Before that, the key is still null.
            return SaveSystem.get_int(m_save_key_num_decline_incent);
        }
        set
        {
            SaveSystem.set_int(m_save_key_num_decline_incent, value);
        }
    }

    public void setup()
    {
        // Must run before any decline is counted, so that each type writes under its own key.
        m_save_key_num_decline_incent = SAVE_KEY_NUM_DECLINE_INCENT + EnumCache.LUCKY_EVENT_TYPE[LuckyEventType];
    }
    /// <summary>
    /// Prepare the <see cref="IWeightedObject.Weight"/>.
    /// </summary>
    public void cache_weight()
    {
        // A weight of 0 keeps this definition out of the weighted pick for as long as the
        // condition holds, until the next time this method runs.
        Weight = 0;
        if (m_lucky_event_type == LuckyEventType.CurrencyPremium && CurrencyManager.is_at_daily_limit_lucky_event(CurrencyType.Premium))
        {
            return;
        }

        if (m_lucky_event_type == LuckyEventType.CurrencyPerk && !PerkManager.IsUnlocked)
        {
            return;
        }

        // The serialized weight is used only for types not listed in the switch. The listed types
        // take their weight from the test variables instead.
        Weight = m_weight;
        switch (m_lucky_event_type)
        {
            case LuckyEventType.CandyPlural:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_CANDY_PLURAL;
                break;
            case LuckyEventType.CandySingle:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_CANDY_SINGLE;
                break;
            case LuckyEventType.CurrencyPerk:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_CURRENCY_PERK;
                break;
            case LuckyEventType.CurrencyPremium:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_CURRENCY_PREMIUM;
                break;
            case LuckyEventType.CurrencySoft:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_CURRENCY_SOFT;
                break;
            case LuckyEventType.MergeComboXP:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_MERGE_COMBO_XP;
                break;
            case LuckyEventType.ProfitPerAnimal:
                Weight = ABVariables.LUCKY_EVENT_WEIGHT_PROFIT_PER_ANIMAL;
                break;
        }
    }
    /// <summary>
    /// Gets a unique value within the min and max range (inclusive and rounded up).
    /// </summary>
    /// <returns>A value within the inclusive min and max range, rounded up.</returns>
    public double get_random_value()
    {
        // Random.Range on floats is inclusive at both ends, and the ceiling turns the result into
        // a whole number. For example, a range of 3 to 7 gives 3 to 7, and a roll of 4.2 becomes
        // 5.
        return Mathf.Ceil(Random.Range(m_value_min, m_value_max));
    }
    /// <summary>
    /// Increments the number of times the user has declined to opt in.
    /// </summary>
    public void increment_decline_incent()
    {
        // Each increment is a read followed by a write through SaveSystem, so the count is
        // persisted immediately.
        NumDeclineIncent += 1;
    }
}

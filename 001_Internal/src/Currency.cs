/*
 * Describes one currency type whose balance and daily lucky-event total live in the save under
 * keys built from a serialized base key. setup must run first, since it builds those keys, caps
 * the maximum and repairs a NaN balance. change_amount clamps to the maximum, updates the
 * lucky-event total and statistics, then send_events raises the event for the type's group and,
 * for gains, a general added event. Amount reads the stored value floored, so the small random
 * fraction stored with gains never shows.
 */
using System;
using UnityEngine;

[Serializable]
public class Currency : DefinitionBase
{
    /// <summary>
    /// Static events shared by all currencies; each handler gets the currency, the signed delta and
    /// its source.
    /// </summary>
    public static event Action<Currency, double, CurrencySource> on_currency_added_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_crate_key_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_festival_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_perk_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_premium_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_profit_multiplier_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_quest_point_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_soft_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_token_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_vip_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_vip_time_changed_event = null;
    public static event Action<Currency, double, CurrencySource> on_currency_xp_changed_event = null;

    public static CurrencyType DEFAULT_CURRENCY_TYPE_FESTIVAL = CurrencyType.FestivalEaster;

    private const string SAVE_KEY_AMOUNT = "Amount";
    private const string SAVE_KEY_LUCKY_EVENT = "LuckyEvent";

    [SerializeField]
    protected double m_amount_start;
    [SerializeField]
    protected double m_amount_max;
    [SerializeField]
    protected double m_daily_limit_lucky_event;
    [SerializeField]
    private string m_save_key_base;

    private string m_save_key_amount;
    private string m_save_key_amount_daily_lucky_event;

    [SerializeField]
    protected CurrencyType m_currency_type = CurrencyType.Invalid;

    /// <summary>
    /// Source of the tiny fraction of at most 0.001 added to stored amounts on gains and patches.
    /// </summary>
    private static readonly System.Random Rand = new System.Random();

    public Currency(CurrencyType currency_type)
    {
        // The type passed in is only stored while editing outside play mode; otherwise the
        // serialized value is kept.
        if (Application.isEditor && !Application.isPlaying)
        {
            m_currency_type = currency_type;
        }
    }

    public override string DisplayName
    {
        // Before the game is initialized the raw enum name is shown instead of the cached display
        // name.
        get { return Main.IsGameInitialized ? StringCache.DISPLAY_NAMES_CURRENCY_TYPE[m_currency_type] : EnumCache.CURRENCY_TYPE[m_currency_type]; }
    }

    public bool IsCurrencyFestival
    {
        get { return EnumHelper.is_currency_festival(m_currency_type); }
    }

    public bool IsCurrencyPremium
    {
        get { return EnumHelper.is_currency_premium(m_currency_type); }
    }

    public bool IsCurrencySoft
    {
        get { return EnumHelper.is_currency_soft(m_currency_type); }
    }

    public bool IsProfitMultiplier
    {
        get { return EnumHelper.is_profit_multiplier(m_currency_type); }
    }

    public bool IsQuest
    {
        get { return EnumHelper.is_quest(m_currency_type); }
    }

    public bool IsToken
    {
        get { return EnumHelper.is_token(m_currency_type); }
    }

    public bool IsTokenGacha
    {
        get { return EnumHelper.is_token_gacha(m_currency_type); }
    }

    public override string UniqueID
    {
        get { return m_save_key_base; }
    }

    public override int SortWeight
    {
        get { return (int)m_currency_type; }
        // The setter is empty, so sort order always follows the currency type value.
        set { }
    }

    public CurrencyType CurrencyType
    {
        get { return m_currency_type; }
    }

    public double Amount
    {
        get
        {
            var amount = SaveSystem.get_double(m_save_key_amount, m_amount_start);
            // Stored 4.0007 reads as 4 and anything below 1, such as 0.9, reads as 0. A NaN passes
            // through, since it is not below 1 and flooring keeps it NaN.
            return amount < 1.0 ? 0 : Math.Floor(amount);
        }
        private set { SaveSystem.set_double(m_save_key_amount, value); }
    }

    public double AmountDailyLuckyEvent
    {
        get { return SaveSystem.get_double(m_save_key_amount_daily_lucky_event, 0); }
        private set { SaveSystem.set_double(m_save_key_amount_daily_lucky_event, value); }
    }

    public double AmountStart
    {
        get { return m_amount_start; }
    }

    public double AmountMax
    {
        get { return m_amount_max; }
        set { m_amount_max = value; }
    }

    public bool IsMaxed
    {
        get { return Amount >= AmountMax; }
    }

    public bool HasReachedDailyLimitLuckyEvent
    {
        // A limit of 0 or less means no limit, so this stays false.
        get { return LimitDailyLuckyEvent > 0 ? AmountDailyLuckyEvent >= LimitDailyLuckyEvent : false; }
    }

    public double LimitDailyLuckyEvent
    {
        get { return m_daily_limit_lucky_event; }
    }

    public virtual void setup()
    {
        // Both save keys depend on the base key, so Amount and AmountDailyLuckyEvent can only be
        // used after setup.
        m_save_key_amount = m_save_key_base + SAVE_KEY_AMOUNT;
        m_save_key_amount_daily_lucky_event = m_save_key_base + SAVE_KEY_LUCKY_EVENT;

        // Caps the maximum at 1e+308.
        m_amount_max = Math.Min(m_amount_max, 1e+308);
        patch();
        
        // A NaN balance is replaced by the largest amount recorded for this type in Statistics.
        if (double.IsNaN(Amount))
        {
            patch_amount(Statistics.get_max_amount(m_currency_type));
        }
    }

    public void reset_amount_daily()
    {
        AmountDailyLuckyEvent = 0;
    }

    public void patch_amount(double amount)
    {
        // Overwrites the balance; the added fraction is hidden by the floor in Amount.
        Amount = amount + Rand.NextDouble() * 0.001;
    }

    public bool has_amount(double quantity)
    {
        return Amount >= quantity;
    }

    public virtual void change_amount(double delta, CurrencySource source)
    {
        // A zero delta changes nothing and raises no events.
        if (delta == 0)
        {
            return;
        }

        // Compares against AmountMax - delta so a gain that would pass the maximum stores exactly
        // the maximum, even if the current amount is already above it.
        if (Amount > AmountMax - delta)
        {
            Amount = AmountMax;
        }
        else if (delta > 0)
        {
            // Adds to the floored reading, so any earlier stored fraction is dropped: stored
            // 5.0007 plus 3 becomes 8 plus a new fraction.
            Amount += delta + Rand.NextDouble() * 0.001;
        }
        else
        {
            Amount += delta;
        }

        // Only gains from lucky events count toward the daily limit; reset_amount_daily sets the
        // total back to 0.
        if (delta > 0 &&
            source == CurrencySource.LuckyEvent)
        {
            AmountDailyLuckyEvent += delta;
        }

        // Statistics are updated with the requested delta, even when the balance was clamped to
        // the maximum.
        Statistics.update_currency(this, delta, source);

        send_events(delta, source);
    }

    private void patch()
    {
        // Only the Perk currency copies its balance from an older save key, which needs
        // m_save_key_amount from setup.
        if (m_currency_type == CurrencyType.Perk)
        {
            SaveSystem.patch_double("CurrencyPerkBadgeAmount", m_save_key_amount, SavePatchType.CopyOld);
        }
    }

    private void send_events(double delta, CurrencySource source)
    {
        // Each type raises the event of its group: the festival, premium and token cases share one
        // event each; types without a case raise only the added event below.
        switch (m_currency_type)
        {
            case CurrencyType.CrateKey:
                if (on_currency_crate_key_changed_event != null)
                {
                    on_currency_crate_key_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.FestivalChristmas:
            case CurrencyType.FestivalEaster:
            case CurrencyType.FestivalFathersDay:
            case CurrencyType.FestivalHalloween:
            case CurrencyType.FestivalIndependenceDay:
            case CurrencyType.FestivalLaborDay:
            case CurrencyType.FestivalSpring:
            case CurrencyType.FestivalStPatricks:
            case CurrencyType.FestivalSummer:
            case CurrencyType.FestivalSuperBowl:
            case CurrencyType.FestivalThanksgiving:
            case CurrencyType.FestivalValentines:
                if (on_currency_festival_changed_event != null)
                {
                    on_currency_festival_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.Perk:
                if (on_currency_perk_changed_event != null)
                {
                    on_currency_perk_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.Premium:
            case CurrencyType.PremiumIAP:
            case CurrencyType.PremiumTapjoy:
            case CurrencyType.PremiumVideo:
                if (on_currency_premium_changed_event != null)
                {
                    on_currency_premium_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.Soft:
                if (on_currency_soft_changed_event != null)
                {
                    on_currency_soft_changed_event(this, delta, source);
                }
                // Soft currency earned from animals returns here and never raises
                // on_currency_added_event.
                if (source == CurrencySource.Animal)
                {
                    return;
                }
                break;

            case CurrencyType.ProfitMultiplier:
                if (on_currency_profit_multiplier_changed_event != null)
                {
                    on_currency_profit_multiplier_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.QuestPoint:
                if (on_currency_quest_point_changed_event != null)
                {
                    on_currency_quest_point_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.TokenProfitBoost:
            case CurrencyType.TokenQuest:
            case CurrencyType.TokenQuestRefresh:
            case CurrencyType.TokenProductCurrencySoft:
            case CurrencyType.TokenFortuneWheel:
            case CurrencyType.TokenGachaBronze:
            case CurrencyType.TokenGachaSilver:
            case CurrencyType.TokenGachaGold:
                if (on_currency_token_changed_event != null)
                {
                    on_currency_token_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.VIP:
                if (on_currency_vip_changed_event != null)
                {
                    on_currency_vip_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.VIPTime:
                if (on_currency_vip_time_changed_event != null)
                {
                    on_currency_vip_time_changed_event(this, delta, source);
                }
                break;

            case CurrencyType.XP:
                if (on_currency_xp_changed_event != null)
                {
                    on_currency_xp_changed_event(this, delta, source);
                }
                break;

            default:
                break;
        }

        // Spends and other negative deltas skip the added event.
        if (delta <= 0.0)
        {
            return;
        }

        if (on_currency_added_event != null)
        {
            on_currency_added_event(this, delta, source);
        }
    }
}

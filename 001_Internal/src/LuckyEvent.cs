using System;
using UnityEngine;

/// <summary>
/// A randomly chosen board reward. Its payout fields are derived values that are recalculated by
/// cache() whenever the doubling choice changes, while the rolled base amount is kept.
/// </summary>
public class LuckyEvent
{
    private LuckyEventDefinition m_definition;
    /// <summary>
    /// Holds the first random roll, so accepting or declining the doubling offer recomputes from
    /// the same base instead of rerolling. A value of 0 means "not rolled yet".
    /// </summary>
    private double m_base_amount;

    /// <summary>
    /// Creates a new instance of <see cref="LuckyEvent"/>.
    /// </summary>
    /// <param name="definition">Lucky event definition to pull data from.</param>
    /// <param name="lineage_type">Lineage context to use when capturing habitat bonuses.</param>
    public LuckyEvent(LuckyEventDefinition definition, LineageType lineage_type)
    {
        // With a null definition, every cached field stays at its default, the Is* flags report
        // false, and get_description returns "NULL".
        if (definition == null)
        {
            return;
        }

        LineageType = lineage_type;
        m_definition = definition;
        cache();
    }

    /// <summary>
    /// Gets the amount. This value is cached after each call to <see cref="apply_incent"/>.
    /// </summary>
    public double Amount { get; private set; }
    /// <summary>
    /// Gets the currency delta. This value is cached after each call to <see cref="apply_incent"/>.
    /// </summary>
    public CurrencyDelta CurrencyDelta { get; private set; }
    /// <summary>
    /// Gets the candy definition. This value is cached after each call to <see cref="apply_incent"/>.
    /// </summary>
    public CandyDefinition CandyDefinition { get; private set; }
    /// <summary>
    /// Gets the duration. This value is cached after each call to <see cref="apply_incent"/>.
    /// </summary>
    public double Duration { get; private set; }
    /// <summary>
    /// Gets the egg definition. This value is cached after each call to <see cref="apply_incent"/>.
    /// </summary>
    public EggDefinition EggDefinition { get; private set; }
    /// <summary>
    /// Gets a value indicating that the reward has been claimed.
    /// </summary>
    public bool IsClaimed { get; private set; }
    /// <summary>
    /// Gets a value indicating that the reward amount has been incentivized.
    /// </summary>
    public bool IsDoubled { get; private set; }
    /// <summary>
    /// Gets a value indicating that the reward is candy in nature.
    /// </summary>
    public bool IsCandy { get { return m_definition != null ? m_definition.IsCandy : false; } }
    /// <summary>
    /// Gets a value indicating that the reward is currency in nature.
    /// </summary>
    public bool IsCurrency { get { return m_definition != null ? m_definition.IsCurrency : false; } }
    /// <summary>
    /// Gets a value indicating that the reward is an egg in nature.
    /// </summary>
    public bool IsEgg { get { return m_definition != null ? m_definition.IsEgg : false; } }
    /// <summary>
    /// Gets a value indicating that the reward is instant.
    /// </summary>
    public bool IsInstant { get { return m_definition != null ? m_definition.IsInstant : false; } }
    /// <summary>
    /// Gets the lineage that the reward should use (currently only used for habitat bonuses).
    /// Calculated at board generation.
    /// </summary>
    public LineageType LineageType { get; private set; }
    /// <summary>
    /// Gets the lucky event type.
    /// </summary>
    public LuckyEventType LuckyEventType { get { return m_definition != null ? m_definition.LuckyEventType : LuckyEventType.Invalid; } }
    /// <summary>
    /// Gets the tier type.
    /// </summary>
    public TierType TierType { get { return m_definition != null ? m_definition.TierType : TierType.Invalid; } }
    /// <summary>
    /// Gets or sets the board socket.
    /// </summary>
    public BoardSocket Socket { get; set; }

    /// <summary>
    /// Perform the lucky event should the event be an instant reward.
    /// </summary>
    /// <returns>A value indicating success.</returns>
    public bool claim()
    {
        // Timed boosts are never claimed here. This path only pays out candy, currency and egg
        // rewards.
        if (!IsInstant)
        {
            return false;
        }

        // Guards against paying the same reward twice. IsClaimed is never reset.
        if (IsClaimed)
        {
            return false;
        }

        // At most one of these three payloads is set, because cache() clears them all and each
        // cache step returns early unless the event is of its own kind.
        if (CandyDefinition != null)
        {
            QueueManager.enqueue(CandyDefinition, Amount.to_int(), CandySource.LuckyEvent);
        }

        if (CurrencyDelta != null)
        {
            CurrencyManager.add_amount(CurrencyDelta);
        }

        if (EggDefinition != null)
        {
            BoardManager.create_egg_box(EggDefinition, Amount.to_int(), EggSource.LuckyEvent);
        }

        IsClaimed = true;
        return IsClaimed;
    }
    /// <summary>
    /// Apply an incentive to the lucky event.
    /// </summary>
    /// <param name="is_incentivized">Indicates an incentivized instance.</param>
    public void apply_incent(bool is_incentivized)
    {
        if (m_definition == null)
        {
            return;
        }

        // Only a decline is counted and persisted. Accepting changes IsDoubled but leaves the
        // counter untouched.
        if (!is_incentivized)
        {
            m_definition.increment_decline_incent();
        }

        IsDoubled = is_incentivized;
        // The rebuild reuses m_base_amount. Only the doubling, the current unlock level and the
        // current bonuses can change the result.
        cache();
    }
    /// <summary>
    /// Gets the description text of this instance and its current values.
    /// </summary>
    /// <returns>A localized description string of this instance and its current values.</returns>
    public string get_description()
    {
        if (m_definition == null)
        {
            return "NULL";
        }
        // An Amount between 0 and 1 never occurs for candy, because the amount is rounded up and
        // the single case uses a base of 1. So one of these two branches applies whenever candy is
        // set.
        if (CandyDefinition != null && Amount == 1)
        {
            return Localization.Get("DESCRIPTION_YOU_GET_CANDY");
        }
        if (CandyDefinition != null && Amount > 1)
        {
            return Localization.Format("DESCRIPTION_YOU_GET_CANDY_PLURAL", Amount.to_int());
        }
        if (CurrencyDelta != null)
        {
            return Localization.Format("DESCRIPTION_YOU_GET", StringHelper.build_string(CurrencyDelta));
        }
        if (EggDefinition != null)
        {
            return Localization.Format("DESCRIPTION_YOU_GET_EGG");
        }
        if (LuckyEventType == LuckyEventType.MergeComboXP)
        {
            return Localization.Format("DESCRIPTION_YOU_GET_MERGE_XP", Amount.to_string(), StringHelper.build_timer(Duration));
        }
        if (LuckyEventType == LuckyEventType.ProfitPerAnimal)
        {
            return Localization.Format("DESCRIPTION_YOU_GET_PROFIT_MULTIPLIER", Amount.to_string(), StringHelper.build_timer(Duration));
        }

        return m_definition.DisplayName;
    }

    private void cache()
    {
        // Every derived field is reset first, so a stale payload from an earlier call cannot
        // survive into claim() or get_description().
        Amount = 0;
        Duration = 0;
        CandyDefinition = null;
        CurrencyDelta = null;
        EggDefinition = null;

        cache_candy();
        cache_currency_delta();
        cache_duration();
        cache_egg();
    }
    private void cache_candy()
    {
        if (m_definition == null || !IsCandy)
        {
            return;
        }

        var max_level_unlocked = CandyManager.get_max_level_unlocked();
        var shift = m_definition.ValueAux.to_int();

        // For types other than CandyPlural and CandySingle the base stays 0. In that case it is
        // rolled again on every call.
        if (m_base_amount == 0)
        {
            switch (LuckyEventType)
            {
                case LuckyEventType.CandyPlural:
                    m_base_amount = m_definition.get_random_value();
                    break;
                case LuckyEventType.CandySingle:
                    m_base_amount = 1;
                    break;
            }
        }

        // Plural rewards give candy some levels below the highest unlocked level, and single
        // rewards give candy above it. For example, with max level 5 and ValueAux 2, plural gives
        // level 3 and single gives level 7.
        switch (LuckyEventType)
        {
            case LuckyEventType.CandyPlural:
                max_level_unlocked -= shift;
                break;
            case LuckyEventType.CandySingle:
                max_level_unlocked += shift;
                break;
        }

        Amount = m_base_amount;

        if (IsDoubled)
        {
            Amount *= 2;
        }

        // Clamped so that a large downward shift still points at level 1 rather than at zero or a
        // negative level.
        max_level_unlocked = Mathf.Max(1, max_level_unlocked);

        Amount = Math.Ceiling(Amount); // Round up to nearest int
        CandyDefinition = CandyManager.get_definition(max_level_unlocked);
    }
    private void cache_currency_delta()
    {
        if (m_definition == null || !IsCurrency)
        {
            return;
        }

        var currency_type = CurrencyType.Invalid;
        switch (LuckyEventType)
        {
            case LuckyEventType.CurrencyPerk:
                currency_type = CurrencyType.Perk;
                break;
            case LuckyEventType.CurrencyPremium:
                currency_type = CurrencyType.Premium;
                break;
            case LuckyEventType.CurrencySoft:
                currency_type = LineageManager.ActiveCurrencySoft;
                break;
        }

        if (currency_type == CurrencyType.Invalid)
        {
            return;
        }

        // The base is rolled only once. The currency scaling below is recomputed live on every
        // call.
        if (m_base_amount == 0)
        {
            m_base_amount = m_definition.get_random_value();
        }

        var is_soft = EnumHelper.is_currency_soft(currency_type);
        Amount = m_base_amount;

        if (is_soft)
        {
            // Soft currency scales with current income. For example, a base of 30 with 10 profit
            // per second gives 300.
            Amount *= HabitatManager.get_profit_per_second(LineageType);
        }

        if (currency_type == CurrencyType.Perk)
        {
            var product = ProductManager.ProductCurrencyPerkPremium;
            product.refresh();

            var price = product.Price;
            var delta = product.Delta;

            // Converts the roll at the perk product's exchange rate, delta divided by price. A
            // missing or zero price leaves the amount unchanged instead of dividing by zero.
            Amount *= delta != null && price != null && price.Amount > 0 ? delta.Amount / price.Amount : 1;
        }

        // The floor of 1 is applied before doubling, so a doubled reward is at least 2.
        Amount = Math.Max(1, Amount);
        if (IsDoubled)
        {
            Amount *= 2;
        }

        var bonus_coeff = LuckyEventManager.get_bonus_coefficient_value(LineageType);
        // Coefficients of 1 or less are ignored, so a bonus can raise the reward but never reduce
        // it.
        if (bonus_coeff > 1)
        {
            Amount *= bonus_coeff;
        }

        // Rounded up only here, after all multipliers, so fractional intermediate values are kept
        // until the end.
        CurrencyDelta = new CurrencyDelta(currency_type, Math.Ceiling(Amount), CurrencySource.LuckyEvent);
    }
    private void cache_duration()
    {
        // Applies to every non-instant type and gives the strength and length of a timed boost.
        if (m_definition == null || IsInstant)
        {
            return;
        }

        if (m_base_amount == 0)
        {
            m_base_amount = m_definition.get_random_value();
        }

        Amount = m_base_amount;
        Duration = m_definition.Duration;

        var bonus_coeff = LuckyEventManager.get_bonus_coefficient_value(LineageType);
        if (bonus_coeff > 1)
        {
            Amount *= bonus_coeff;
        }

        // The VIP seconds are added before the duration coefficient is applied, so they get
        // multiplied too. For example, (60 + 30) × 1.5 = 135.
        Duration += VIPManager.SecondsLuckyEvent;
        bonus_coeff = LuckyEventManager.get_bonus_coefficient_duration(LineageType);

        if (bonus_coeff > 1)
        {
            Duration *= bonus_coeff;
        }

        // Unlike currency, the boost is doubled after the bonus is applied. Multiplication gives
        // the same result either way, but the floors below are applied only once at the end.
        if (IsDoubled)
        {
            Amount *= 2;
        }

        // A boost always has strength at least 2 and lasts at least 10 seconds, whatever the
        // definition holds.
        Amount = Math.Max(2, Math.Ceiling(Amount));
        Duration = Math.Max(10, Math.Ceiling(Duration));
    }
    private void cache_egg()
    {
        if (m_definition == null || !IsEgg)
        {
            return;
        }

        // The egg count is fixed at 1, or 2 when doubled. No random roll or bonus applies.
        Amount = IsDoubled ? 2 : 1;

        EggDefinition = EggManager.get_definition(EggType.Basic_01_02);
    }
}

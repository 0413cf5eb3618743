/*
 * Rewards an amount of one currency, drawn between a minimum and a maximum and then scaled by
 * habitat profit and perks. Templates come from serialized data or create, and build turns them
 * into built copies; the three argument constructors build themselves directly. build_currency
 * fixes the final CurrencyDelta, which claim pays out and DisplayName formats.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardCurrency : RewardBase
{
    [SerializeField] private double m_min_value = 0.0;
    [SerializeField] private double m_max_value = 0.0;
    [SerializeField] private CurrencyType m_currency_type = CurrencyType.Invalid;

    public CurrencyDelta CurrencyDelta { get; private set; }
    public bool IsAffectedByPerk { get; private set; }
    public CurrencyType CurrencyType { get { return m_currency_type; } }
    /// <summary>
    /// A template is usable only with a known type, a positive minimum and a maximum at least as
    /// large.
    /// </summary>
    public bool IsValid { get { return m_currency_type != CurrencyType.Invalid && m_min_value > 0d && m_max_value >= m_min_value; } }
    public override string DisplayName
    {
        get
        {
            // Builds a delta on first display, even on a template, and keeps it. The type name is
            // the fallback, in plural when the minimum exceeds one.
            if (CurrencyDelta == null) build_currency(false);
            if(CurrencyDelta != null) return StringHelper.build_string(CurrencyDelta, 0, 2, true);
            return (m_min_value > 1d ? StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[m_currency_type] : StringCache.DISPLAY_NAMES_CURRENCY_TYPE[m_currency_type]);
        }
    }
    public double MinValue { get { return m_min_value; } }
    public double MaxValue { get { return m_max_value; } }
    public override string UniqueID
    {
        get
        {
            if (string.IsNullOrEmpty(m_unique_id))
            {
                // Built once from the tier name and the editor display name with whitespace
                // removed, then cached.
                m_unique_id = string.Format("{0}RewardCurrency{1}", EnumCache.TIER_TYPE[m_tier_type], StringHelper.remove_whitespace(m_editor_display_name));
            }
            return m_unique_id;
        }
    }

    public RewardCurrency() : base()
    {
        
    }

    public RewardCurrency(CurrencyDelta currency_delta, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false) : this()
    {
        // RewardSource is set before build_currency because it selects the tutorial path and the
        // currency source.
        RewardSource = source;
        m_tier_type = tier_type;
        if (currency_delta != null)
        {
            m_currency_type = currency_delta.CurrencyType;
            m_min_value = m_max_value = currency_delta.Amount;
        }
        build_currency(has_bonus_currency_festival);
        IsBuilt = true;
    }

    public RewardCurrency(CurrencyType currency_type, double amount, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false) : this()
    {
        RewardSource = source;
        m_currency_type = currency_type;
        m_min_value = m_max_value = amount;
        m_tier_type = tier_type;
        build_currency(has_bonus_currency_festival);
        IsBuilt = true;
    }

    public RewardCurrency(RewardCurrency template, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false, bool auto_convert = true) : this()
    {
        RewardSource = source;
        m_tier_type = tier_type;
        if (template != null)
        {
            m_currency_type = template.CurrencyType;
            m_min_value = template.m_min_value;
            m_max_value = template.m_max_value;
            m_weight = template.m_weight;
        }
        // Generic festival, soft and profit multiplier types are replaced by the ones active for
        // the current festival or lineage.
        if (auto_convert)
        {
            if (EnumHelper.is_currency_festival(m_currency_type)) m_currency_type = FestivalManager.ActiveCurrencyType;
            else if (EnumHelper.is_currency_soft(m_currency_type)) m_currency_type = LineageManager.ActiveCurrencySoft;
            else if (EnumHelper.is_profit_multiplier(m_currency_type)) m_currency_type = LineageManager.ActiveCurrencyProfitMultipler;
        }
        build_currency(has_bonus_currency_festival);
        IsBuilt = true;
    }

    public static RewardCurrency create(CurrencyType currency_type, double amount, TierType tier_type, int weight)
    {
        // Returns an unbuilt template with a fixed amount; call build to get a claimable copy.
        RewardCurrency reward = new RewardCurrency() { m_currency_type = currency_type, m_min_value = amount, m_max_value = amount, m_tier_type = tier_type, m_weight = weight };
        return reward;
    }

    public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        RewardCurrency reward = build<RewardCurrency>(source, has_bonus_currency_festival);
        reward.m_currency_type = m_currency_type;
        reward.m_min_value = m_min_value;
        reward.m_max_value = m_max_value;
        // This recomputes the festival bonus from the new copy and replaces the one build<T> took
        // from the template.
        reward.build_currency(has_bonus_currency_festival);
        reward.IsBuilt = true;

        return reward;
    }

    public override void cache_weight()
    {
        // Weight stays zero for profit boost tokens while Earth's highest unlocked habitat is
        // GrasslandMeadow, and for quest tokens before any quest reward. It also stays zero for
        // VIP time without a VIP level, at max level or with time left; for VIP at max level; for
        // festival currency outside an active festival; and for a lineage currency of an inactive
        // lineage.
        Weight = 0;
        if (m_currency_type == CurrencyType.TokenProfitBoost && HabitatManager.get_max_habitat_unlocked(LineageType.Earth) == HabitatType.GrasslandMeadow) return;
        if (m_currency_type == CurrencyType.TokenQuest && Statistics.NumRewardQuest == 0) return;
        if (m_currency_type == CurrencyType.TokenQuestRefresh && Statistics.NumRewardQuest == 0) return;
        if (m_currency_type == CurrencyType.VIPTime) { if (VIPManager.Level == 0 || VIPManager.IsMaxLevel || VIPManager.SecondsRemaining > 0d) return; }
        if (m_currency_type == CurrencyType.VIP && VIPManager.IsMaxLevel) return;
        if (EnumHelper.is_currency_festival(m_currency_type) && FestivalManager.FeatureState != FeatureState.Active) return;

        LineageType currency_lineage_type = EnumHelper.get_lineage_type(m_currency_type);
        if (currency_lineage_type != LineageType.Invalid && currency_lineage_type != LineageManager.ActiveLineageType) return;

        base.cache_weight();
    }

    public override bool claim()
    {
        if (IsClaimed) return false;
        // Checks CurrencyDelta rather than IsBuilt. The amount is added before base.claim runs its
        // own checks and pays any festival bonus.
        if (CurrencyDelta == null) return false;

        CurrencyManager.add_amount(CurrencyDelta);
        return base.claim();
    }

    public override bool combine(RewardBase other, out RewardBase result)
    {
        result = null;
        RewardCurrency reward_currency = other as RewardCurrency;
        if (reward_currency == null || reward_currency.m_tier_type != m_tier_type || reward_currency.m_currency_type != m_currency_type) return false;

        // Ranges add element by element, so 10–20 plus 5–5 gives 15–25, and the lower weight is
        // kept; the result is an unbuilt template.
        result = new RewardCurrency() { m_tier_type = m_tier_type, m_weight = Mathf.Min(m_weight, reward_currency.m_weight),
            m_currency_type = m_currency_type, m_min_value = m_min_value + reward_currency.m_min_value, m_max_value = m_max_value + reward_currency.m_max_value };
        return true;
    }

    private double apply_perk(TierType tier_type, RewardSource source, double amount)
    {
        PerkType perk_type = EnumHelper.get_perk_type(source, m_currency_type);
        double perk_value = PerkManager.get_total_value(perk_type, tier_type);
        // A value above 1 multiplies; a value strictly between 0 and 1 adds that fraction; exactly
        // 1, or anything at or below 0, leaves the amount unchanged. So 100 becomes 200 at 2.0,
        // becomes 125 at 0.25 and stays 100 at 1.0.
        if (perk_value > 1d)
        {
            amount *= perk_value;
            IsAffectedByPerk = true;
        }
        else if (perk_value > 0d && perk_value < 1d)
        {
            amount += amount * perk_value;
            IsAffectedByPerk = true;
        }
        return amount;
    }

    private void build_currency(bool has_bonus_currency_festival)
    {
        // The festival bonus is taken before a festival type is swapped for the active one.
        if (has_bonus_currency_festival && FestivalManager.FeatureState == FeatureState.Active) CurrencyFestivalDelta = FestivalManager.get_currency_festival(this);
        if (EnumHelper.is_currency_festival(m_currency_type)) m_currency_type = FestivalManager.ActiveCurrencyType;
        // Tutorial rewards pay the rounded-up maximum, with no random draw, habitat scaling or
        // perks.
        if (RewardSource == RewardSource.Tutorial)
        {
            CurrencyDelta = new CurrencyDelta(m_currency_type, Math.Ceiling(m_max_value), EnumHelper.get_currency_source(RewardSource));
            return;
        }
        double amount = (m_min_value != m_max_value ? UnityEngine.Random.Range((float)m_min_value, (float)m_max_value) : m_max_value);
        // Soft currency becomes a multiple of the best profit per second, never below 2.
        if(EnumHelper.is_currency_soft(m_currency_type))
        {
            amount *= HabitatManager.get_max_profit_per_second(m_currency_type);
            amount = Math.Max(2d, amount);
        }
        amount = apply_perk(TierType.Global, RewardSource, amount);
        // Global perks apply first, then the tier's perks. For example, 10 soft at 3.5 per second
        // is 35; a Global perk of 0.2 makes 42; a tier perk of 2.0 makes 84; Math.Ceiling keeps
        // 84.
        amount = apply_perk(m_tier_type, RewardSource, amount);
        CurrencyDelta = new CurrencyDelta(m_currency_type, Math.Ceiling(amount), EnumHelper.get_currency_source(RewardSource));
    }
}

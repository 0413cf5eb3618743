/*
 * A weighted profit-boost choice for one tier. The constructor fixes the tier and weight, Value
 * maps the tier to a fixed boost, and DisplayName looks up the cached name for that tier.
 */
using UnityEngine;

public class ProfitBoostBonus : IWeightedObject {
    public enum State {
        Invalid = -1,
        Active = 0,
        Available = 1,
        Expired = 2,
    }
    
    private int m_weight;
    private TierType m_tier_type = TierType.Invalid;
    
    public ProfitBoostBonus(TierType tier_type, int weight) {
        m_tier_type     = tier_type;
        m_weight    = weight;
    }

    public string DisplayName {
        get { return StringCache.DISPLAY_NAMES_PROFIT_BOOST_BONUS[m_tier_type]; }
    }

    public TierType TierType {
        get { return m_tier_type; }
    }
    
    /// <summary>
    /// Bronze to Platinum give 2.5, 5, 7.5 and 10. Any other tier, including Invalid, gives 0.
    /// </summary>
    public double Value {
        get {
            switch (m_tier_type) {
                case TierType.Bronze: return 2.5;
                case TierType.Silver: return 5.0;
                case TierType.Gold: return 7.5;
                case TierType.Platinum: return 10.0;
                default: return 0.0;
            }
        }
    }

    public int Weight {
        get { return m_weight; }
    }

    public void cache_weight() {
    }
}

/*
 * Defines an egg reward. build copies the serialized amount and egg type into a new instance and
 * resolves its egg definition. claim then places egg boxes on the board. combine merges two
 * matching rewards into a new, unbuilt one. Call build before claim, because claim rejects unbuilt
 * instances and uses the Definition that build sets.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class RewardEgg : RewardBase
{
    public EggDefinition Definition    { get; private set; }

    [SerializeField]
    private int m_amount = 0;
    public int Amount              { get { return m_amount; } }

    [SerializeField]
    private EggType m_egg_type = EggType.Invalid;

    /// <summary>
    /// Only an amount of exactly 1 uses the singular key. Zero and larger amounts use the plural
    /// key.
    /// </summary>
    public override string DisplayName { get { return Localization.Get(m_amount == 1 ? "DISPLAY_NAME_EGG" : "DISPLAY_NAME_PLURAL_EGG"); } }
    public override string UniqueID    { get { return "Egg";                                                                          } }

    /* FUNCTIONS */
    public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        RewardEgg reward    = build<RewardEgg>(source, has_bonus_currency_festival);
        reward.m_amount     = m_amount;
        reward.m_egg_type   = m_egg_type;
        // Resolves Definition from the copied egg type, so this must follow the m_egg_type
        // assignment.
        reward.build_egg();

        reward.IsBuilt      = true;

        return reward;
    }

    public override bool claim()
    {
        if (!this.IsBuilt)
            return false;

        if (this.IsClaimed)
            return false;

        // One egg box is created per egg in the amount (at least one); the base claim then records the
        // claim state.
        for (int i = 0; i < Mathf.Max(1, m_amount); i++)
            BoardManager.create_egg_box(Definition, EggSource.Reward);

        return base.claim();
    }

    public override bool combine(RewardBase other, out RewardBase result)
    {
        result = null;

        RewardEgg other_egg = other as RewardEgg;

        // Only rewards with the same tier and egg type merge. Any other input leaves result null.
        if (other_egg == null || other_egg.m_tier_type != m_tier_type || other_egg.m_egg_type != m_egg_type)
            return false;

        result              = new RewardEgg
        {
            m_amount        = this.m_amount + other_egg.m_amount,
            m_egg_type      = this.m_egg_type,
            m_tier_type     = this.m_tier_type,
            m_weight        = Mathf.Min(this.m_weight, other_egg.m_weight)
        };

        return true;
    }

    private void build_egg()
    {
        Definition = EggManager.get_definition(m_egg_type);
    }
}

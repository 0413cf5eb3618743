/*
 * Grants an animal of a fixed type or, when the type is Invalid, a random animal whose definition
 * the caller supplies. The serialized instance is a template. build returns a new built copy that
 * carries the resolved animal type, and claim on that copy creates the animal.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardAnimal : RewardBase
{
    private AnimalDefinition m_animal_definition = null;
    [SerializeField] private AnimalType m_animal_type = AnimalType.Invalid;

    public bool IsFancy { get; private set; }

    public override string DisplayName { get { return StringCache.DISPLAY_NAMES_ANIMAL_TYPE[m_animal_type]; } }

    public AnimalDefinition Definition
    {
        get
        {
            // Resolved lazily from the type and cached; a random template has no definition until
            // one is supplied.
            if (m_animal_definition == null && !IsRandom) m_animal_definition = AnimalManager.get_definition(m_animal_type);
            return m_animal_definition;
        }
    }

    public bool IsRandom { get { return m_animal_type == AnimalType.Invalid; } }

    public RewardAnimal() : base()
    {
        
    }

    public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        AnimalDefinition definition = Definition;

        RewardAnimal reward = build<RewardAnimal>(source, has_bonus_currency_festival);
        // The definition's type takes precedence, so a random template built with a supplied
        // definition yields a copy with a fixed type.
        reward.m_animal_type = definition != null ? definition.AnimalType : m_animal_type;
        reward.IsBuilt = true;

        return reward;
    }

    public RewardAnimal build(AnimalType animal_type, RewardSource source)
    {
        // Swaps in the requested type, builds, then restores the type and cached definition so
        // this template is unchanged.
        AnimalType previous_type = m_animal_type;
        AnimalDefinition previous_definition = m_animal_definition;
        m_animal_type = animal_type;
        m_animal_definition = null;
        RewardAnimal reward = build(source) as RewardAnimal;
        m_animal_type = previous_type;
        m_animal_definition = previous_definition;
        return reward;
    }

    public RewardAnimal build(AnimalDefinition definition, RewardSource source)
    {
        // Only a random template takes the supplied definition, and the definition stays cached
        // here after the build. For a fixed-type template the argument is ignored.
        if(IsRandom) m_animal_definition = definition;
        return build(source) as RewardAnimal;
    }

    public override void cache_weight()
    {
        // Weight stays zero when there is no definition, when its lineage is locked, or when it
        // belongs to a festival other than the active one.
        Weight = 0;
        if (Definition == null) return;
        if (Definition.LineageType != LineageType.Invalid && !LineageManager.is_lineage_unlocked(Definition.LineageType)) return;
        if (Definition.FestivalType != FestivalType.Invalid && Definition.FestivalType != FestivalManager.ActiveFestivalType) return;
        base.cache_weight();
    }

    public override bool claim()
    {
        if (IsClaimed) return false;
        if (!IsBuilt) return false;
        if (Definition == null) return false;
        AnimalManager.create_animal(Definition, IsFancy, EnumHelper.get_animal_source(RewardSource));
        return base.claim();
    }

    public int get_animal_count()
    {
        // Each path returns 1.
        if (RewardSource == RewardSource.Tutorial) return 1;

        if (EnumHelper.is_festival(RewardSource) && Definition.FestivalType != FestivalType.Invalid && !Definition.IsGacha) return 1;

        return 1;
    }

    protected override void clamp_tier_type()
    {
        // When no tier is set, rarity maps to a tier: _01 gives Bronze, _02 and _03 Silver, _04
        // and _05 Gold. Any other rarity falls to Bronze in the base clamp.
        if (m_tier_type == TierType.Invalid && Definition != null)
        {
            switch (Definition.Rarity)
            {
                case Rarity._01: m_tier_type = TierType.Bronze; break;
                case Rarity._02: m_tier_type = TierType.Silver; break;
                case Rarity._03: m_tier_type = TierType.Silver; break;
                case Rarity._04: m_tier_type = TierType.Gold; break;
                case Rarity._05: m_tier_type = TierType.Gold; break;
            }
        }
        base.clamp_tier_type();
    }
}

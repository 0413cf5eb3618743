/*
 * Stores a quest's typed parameters picked out of a loose argument list, and defines a weighted
 * quest tier. QuestMetaData is refilled through set or reset through clear. QuestTier reports
 * Weight as zero until cache_weight copies in the serialized weight.
 */
using System;
using UnityEngine;

public class QuestMetaData
{
    public FestivalType FestivalType { get; private set; }
    public AnimalCategory AnimalCategory { get; private set; }
    public AnimalType AnimalType { get; private set; }
    public HabitatType HabitatType { get; private set; }
    public LineageType LineageType { get; private set; }
    public QuestType QuestType { get; private set; }
    public TierType TierType { get; private set; }
    public double Delta { get; private set; }

    public QuestMetaData()
    {
        
    }

    /// <summary>
    /// Returns every field to Invalid and Delta to zero, so a reused instance keeps nothing from
    /// its previous quest.
    /// </summary>
    public void clear()
    {
        FestivalType = FestivalType.Invalid;
        AnimalCategory = AnimalCategory.Invalid;
        AnimalType = AnimalType.Invalid;
        HabitatType = HabitatType.Invalid;
        LineageType = LineageType.Invalid;
        QuestType = QuestType.Invalid;
        TierType = TierType.Invalid;
        Delta = 0d;
    }

    /// <summary>
    /// Each enum field is read from args through ZooHelper, with Invalid passed as its default;
    /// QuestType comes from the parameter instead.
    /// </summary>
    public void set(QuestType quest_type, params object[] args)
    {
        QuestType = quest_type;
        FestivalType = ZooHelper.get_enum(args, FestivalType.Invalid);
        AnimalCategory = ZooHelper.get_enum(args, AnimalCategory.Invalid);
        AnimalType = ZooHelper.get_enum(args, AnimalType.Invalid);
        HabitatType = ZooHelper.get_enum(args, HabitatType.Invalid);
        LineageType = ZooHelper.get_enum(args, LineageType.Invalid);
        TierType = ZooHelper.get_enum(args, TierType.Invalid);
        Delta = ZooHelper.get_double(args, -1, -1d);
        // A double lookup that yields zero or less falls back to an integer lookup, so Delta can
        // come from either numeric type.
        if(Delta <= 0d) Delta = ZooHelper.get_int(args, -1, -1);
    }
}

[Serializable]
public class QuestTier : DefinitionBase, IWeightedObject
{
    [SerializeField] private int m_weight = 0;
    [SerializeField] private TierType m_tier_type = TierType.Invalid;

    public QuestTier()
    {
        
    }

    /// <summary>
    /// Stays zero until cache_weight runs; m_weight is only the serialized source.
    /// </summary>
    public int Weight { get; private set; }
    public TierType TierType { get { return m_tier_type; } }
    /// <summary>
    /// Orders tiers by the numeric value of their tier enum; assignments are ignored.
    /// </summary>
    public override int SortWeight { get { return (int)m_tier_type; } set { } }
    public void cache_weight() { Weight = m_weight; }
}

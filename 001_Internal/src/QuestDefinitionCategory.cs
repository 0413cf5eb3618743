/*
 * Serialized settings for one quest category: its quest-point award, selection weight, reward
 * tiers, and the per-lineage groups of quest definitions. Both its ID and its display name come
 * from the EnumCache name of the category, and it sorts by the category's enum value.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestDefinitionCategory : DefinitionBase, IWeightedObject
{
    [SerializeField]                  private QuestCategory                 m_quest_category = QuestCategory.Invalid;
    [SerializeField]                  private int                           m_quest_points;
    [SerializeField]                  private int                           m_weight;
    [SerializeField]                  private QuestDefinitionLineage[]      m_definitions_lineage;
    [SerializeField]                  private RewardTierDefinition[]        m_rewards;          // runtime

    public override string DisplayName
    {
        get { return UniqueID; }
    }

    public QuestDefinitionLineage[] DefinitionsLineage
    {
        get { return m_definitions_lineage; }
    }

    public bool IsRare
    {
        get { return EnumHelper.is_rare(m_quest_category); }
    }

    public QuestCategory QuestCategory
    {
        get { return m_quest_category; }
    }

    public int QuestPoints
    {
        get { return m_quest_points; }
    }

    public RewardTierDefinition[] Rewards
    {
        get { return m_rewards; }
    }

    public override int SortWeight
    {
        get { return (int)m_quest_category; }
        set { }
    }

    //--------------------------------------------------------------
    public override string UniqueID
    {
        // The ID depends only on the category, so two entries with the same category share an ID.
        get { return EnumCache.QUEST_CATEGORY[m_quest_category]; }
    }

    public int Weight
    {
        // Returned as serialized; cache_weight() does nothing for categories.
        get { return m_weight; }
    }

    //--------------------------------------------------------------
    public void cache_weight()
    {
    }
}

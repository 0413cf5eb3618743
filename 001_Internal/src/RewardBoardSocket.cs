/*
 * Rewards a number of board sockets. A template is built into a copy that adds its amount to the
 * board when claimed, and it merges with other socket rewards of the same tier.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardBoardSocket : RewardBase
{
    [SerializeField] private int m_amount = 0;

    public int Amount { get { return m_amount; } }
    public override string DisplayName { get { return Localization.Get("DISPLAY_NAME_MERGE_SOCKET"); } }
    public override string UniqueID { get { return m_unique_id; } }

    public RewardBoardSocket() : base()
    {
        
    }

    public static RewardBoardSocket create(int amount, int weight)
    {
        RewardBoardSocket reward = new RewardBoardSocket() { m_amount = amount, m_weight = weight };
        return reward;
    }

    public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
    {
        RewardBoardSocket reward = build<RewardBoardSocket>(source, has_bonus_currency_festival);
        reward.m_amount = m_amount;
        reward.IsBuilt = true;

        return reward;
    }

    public override bool claim()
    {
        if(!IsBuilt) return false;
        if(IsClaimed) return false;

        BoardManager.add_sockets(m_amount);
        return base.claim();
    }

    public override bool combine(RewardBase other, out RewardBase result)
    {
        result = null;
        RewardBoardSocket reward_socket = other as RewardBoardSocket;
        if(reward_socket == null || reward_socket.m_tier_type != m_tier_type) return false;

        // The merge is a new unbuilt template: amounts add and the lower weight is kept, so 2
        // sockets at weight 10 plus 3 at weight 5 give 5 sockets at weight 5.
        result = new RewardBoardSocket() { m_tier_type = m_tier_type, m_weight = Mathf.Min(m_weight, reward_socket.m_weight),
            m_amount = m_amount + reward_socket.m_amount };
        return true;
    }
}

/*
 * Holds one player level: its number, XP requirement and serialized reward arrays. Calling setup
 * merges the board-socket, candy and currency rewards with any extra ones into a single
 * weight-sorted array that Rewards then exposes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a player level
/// </summary>
[Serializable]
public class PlayerLevel : DefinitionBase
{
    #region Properties

    public override string DisplayName {
        get { return m_display_name; }
    }

    public int Level {
        get { return m_level; }
    }

    public RewardBase[] Rewards {
        get { return m_rewards; }
    }

    public double XPRequirement {
        get { return m_xp_requirement; }
        set { m_xp_requirement = value; }
    }

    /// <summary>
    /// Sorting follows the level number, and the setter discards any value assigned to it.
    /// </summary>
    public override int SortWeight {
        get { return m_level; }
        set { }
    }

    #endregion

    #region Public

    /// <summary>
    /// Sets up the player level.
    /// </summary>
    /// <param name="additional_rewards">   Additional rewards not found in the level asset </param>
    public PlayerLevel setup(List<RewardBase> additional_rewards)
    {
        var rewards = new List<RewardBase>(3);
        // List.AddRange throws on a null collection, so all three serialized reward arrays must be
        // non-null before setup runs.
        rewards.AddRange(m_rewards_board_socket);
        rewards.AddRange(m_rewards_candy);
        rewards.AddRange(m_rewards_currency);
        if (additional_rewards != null) {
            rewards.AddRange(additional_rewards);
        }

        // Each reward caches its weight before the sort compares Weight; List.Sort is unstable, so
        // rewards with equal weight may come out in any order.
        rewards.ForEach(x => x.cache_weight());
        rewards.Sort((x, y) => x.Weight.CompareTo(y.Weight));
        m_rewards = rewards.ToArray();
        return this;
    }

    #endregion

    #region Private

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    private int m_level = 0;

    [UnityEngine.SerializeField]
    private double m_xp_requirement = 0;
    [UnityEngine.SerializeField]
    private RewardBoardSocket[] m_rewards_board_socket = null;
    [UnityEngine.SerializeField]
    private RewardCandy[] m_rewards_candy = null;
    [UnityEngine.SerializeField]
    private RewardCurrency[] m_rewards_currency = null;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    private string m_display_name = string.Empty;

    /// <summary>
    /// Not serialized, so Rewards returns null until setup fills it.
    /// </summary>
    private RewardBase[] m_rewards = null;

    #endregion
}

/*
 * Defines one tiered achievement whose progress is read from the statistics of its tiers, and
 * whose state is two persisted counters: tiers reached and tiers claimed. setup() must run first,
 * since it builds the save keys that both counters read and write, and it hands the lineage down
 * to each tier. A poller calls check_tier_progress() to move the reached count forward. claim()
 * then pays premium currency for the oldest unclaimed tier and moves the claimed count forward.
 * Two static events report each completed tier and each claim.
 */
using UnityEngine;

using System;

/// <summary>
/// Achievements correspond to statistics. Attempting to claim an achievement whose goal value has not yet been met
/// will result in a claim operation to simply be ignored.
/// </summary>
[Serializable]
public class Achievement : DefinitionLineageSpecific
{
	/// <summary>
	/// Also the cap for IsComplete and claim(); the reward tables below hold one entry per tier.
	/// </summary>
	public const int NUM_TIERS = 5;
	#region Data

	private const string SAVE_KEY_PREFIX = "Achievement::";
	private const double ACHIEVEMENT_REWARD_COEFFICIENT = 1.0d;

	[SerializeField] private Difficulty m_difficulty;
	[SerializeField] private string m_save_key_id;
	[SerializeField] private string m_display_name;
	[SerializeField] private string m_sprite;
	[SerializeField] private int m_sort_weight;

	[SerializeField] private AchievementTier[] m_tiers;

	#endregion

	#region Implementation

	/// <summary>
	/// Indexed by TierCurrent, so the reward for a tier rises with both difficulty and tier.
	/// </summary>
	private static readonly int[] ACHIEVEMENT_REWARDS_EASY = { 5, 6, 7, 8, 9 };
	private static readonly int[] ACHIEVEMENT_REWARDS_MEDIUM = { 10, 11, 12, 13, 14 };
	private static readonly int[] ACHIEVEMENT_REWARDS_HARD = { 15, 16, 17, 18, 19 };

	/// <summary>
	/// Handlers receive the achievement and the zero-based tier index that was just completed or
	/// claimed.
	/// </summary>
	public static event Action<Achievement, int> on_achievement_tier_complete_event = null;
	public static event Action<Achievement, int> on_achievement_claimed_event = null;

	#endregion

	#region Properties

	public string SaveKeyTierCurrent { get; private set; }
	public string SaveKeyTiersCompleted { get; private set; }
	/// <summary>
	/// Returns empty once TierCurrent runs past the last tier, for example after every tier has
	/// been claimed.
	/// </summary>
	public string Description				{ get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) == true ? m_tiers[TierCurrent].Description : string.Empty; } }
	public override string DisplayName 		{ get { return m_display_name; } }
	/// <summary>
	/// TierCurrent counts claimed tiers, so this is true only when all five tiers have been
	/// claimed, not just reached.
	/// </summary>
	public bool IsComplete					{ get { return TierCurrent >= NUM_TIERS; } }
	/// <summary>
	/// True while at least one tier has been reached but not yet claimed, for example TierCurrent 1
	/// and TiersCompleted 3.
	/// </summary>
	public bool IsReady						{ get { return TierCurrent < TiersCompleted; } }
	public double NextRewardAmount
	{
		get
		{
			if(ListExtensions.is_index_valid(m_tiers, TierCurrent) == false)
			{
				return 0.0d;
			}

			// Only Earth and Invalid lineages pay a reward, and every other lineage yields 0.
			switch(m_lineage_type)
			{
				case LineageType.Earth:
				case LineageType.Invalid:
				{
					// Stays 1 if the difficulty matches none of the cases below, which gives a
					// reward of 1.
					double reward_multiplier = 1.0d;
						
					switch(m_difficulty)
					{
						case Difficulty.Easy:
						{
							reward_multiplier = ACHIEVEMENT_REWARDS_EASY[TierCurrent];
							break;
						}
							
						case Difficulty.Medium:
						{
							reward_multiplier = ACHIEVEMENT_REWARDS_MEDIUM[TierCurrent];
							break;
						}
							
						case Difficulty.Hard:
						{
							reward_multiplier = ACHIEVEMENT_REWARDS_HARD[TierCurrent];
							break;
						}
					}

					// For example, Medium at tier 2 gives 12 * 1.0, which ceils to 12, and Max(1,
					// 12) returns 12; the Max keeps the reward at least the coefficient.
					return Math.Max(ACHIEVEMENT_REWARD_COEFFICIENT, Math.Ceiling(reward_multiplier * ACHIEVEMENT_REWARD_COEFFICIENT));
				}

				default:
				{
					return 0.0d;
				}
			}
		}
	}
	/// <summary>
	/// The setter is empty, so assigned values are ignored.
	/// </summary>
	public override int SortWeight			{ get { return m_sort_weight; } set { } }
	public string Sprite					{ get { return m_sprite; } }
	public double TierGoal					{ get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) == true ? m_tiers[TierCurrent].GoalValue : 0; } }
	public double TierProgress				{ get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) == true ? m_tiers[TierCurrent].Progress : 0.0d; } }
	/// <summary>
	/// The value lives only in SaveSystem under the key built in setup(), and reads before setup()
	/// use a key that is not yet set.
	/// </summary>
	public int TierCurrent					{ get { return SaveSystem.get_int(SaveKeyTierCurrent, 0); } private set { SaveSystem.set_int(SaveKeyTierCurrent, value); } }
	public int TiersCompleted				{ get { return SaveSystem.get_int(SaveKeyTiersCompleted, 0); } private set { SaveSystem.set_int(SaveKeyTiersCompleted, value); } }
	public override string UniqueID			{ get { return m_save_key_id; } }

	#endregion

	public void setup()
	{
		// For an id of "a1", this gives "Achievement::a1TierCurrent".
		SaveKeyTierCurrent = SAVE_KEY_PREFIX + m_save_key_id + "TierCurrent";
		SaveKeyTiersCompleted = SAVE_KEY_PREFIX + m_save_key_id + "TiersCompleted";

		for(int i = 0; i < m_tiers.Length; ++i)
		{
			m_tiers[i].setup(this.LineageType);
		}
	}

	public void check_tier_progress()
	{
		// Tests only the next unreached tier, so a pass advances at most one tier even when
		// several goals are already met.
		bool can_increment = ListExtensions.is_index_valid(m_tiers, TiersCompleted) == true && m_tiers[TiersCompleted].IsGoalReached == true;

		if(can_increment == false)
		{
			return;
		}

		TiersCompleted++;

		if(on_achievement_tier_complete_event != null)
		{
			// Passes the index of the tier just reached; for example, 2 becomes 3, and the event
			// receives 2.
			on_achievement_tier_complete_event(this, TiersCompleted - 1);
		}
	}

	public void claim()
	{
		if(IsReady == false)
		{
			return;
		}

		int current_tier = TierCurrent;

		// Guards the reward table index even when IsReady holds.
		if(current_tier >= NUM_TIERS)
		{
			return;
		}

		// add rewards
		CurrencyManager.add_amount(CurrencyType.Premium, NextRewardAmount, CurrencySource.Achievement);

		// iterate to next tier
		TierCurrent++;

		if(on_achievement_claimed_event != null)
		{
			on_achievement_claimed_event(this, current_tier);
		}
	}

	public AchievementTier get_tier(int index)
	{
		return m_tiers.value_or_default(index);
	}

	public void localize_strings()
	{
		for(int i = 0; i < m_tiers.Length; ++i)
		{
			m_tiers[i].localize_strings();
		}
	}
}

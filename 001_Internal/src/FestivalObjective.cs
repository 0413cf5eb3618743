/*
 * Holds one serialized festival objective and its sub-objectives, each paying a reward built from
 * its animal entry when that has a UniqueID and from its currency entry otherwise. Claim flags
 * live in SaveSystem under keys formed by appending the serialized key to a base key.
 * Sub-objectives nest under their objective's full key. A sub-objective's progress is the festival
 * currency amount over its goal, and an objective's progress is the fraction of its sub-objectives
 * that are full. setup must run first, since it sets the keys, the currency type and the rewards.
 * After that, reward claim events mark the matching objective or sub-objective as claimed.
 */
using System;
using UnityEngine;

[Serializable]
public class FestivalObjective : DefinitionBase
{
	[Serializable]
	public class SubObjective : DefinitionBase
	{
		public RewardBase Reward { get; private set; }

		public Double Goal { get { return m_goal; } }

		public Boolean IsClaimed { get { return SaveSystem.get_bool(m_save_key_is_claimed); } set { SaveSystem.set_bool(m_save_key_is_claimed, value); } }
		public Boolean IsRewardReady { get { return (IsClaimed == false && Reward.IsClaimed == false && Progress >= 1.0f); } }
		/// <summary>
		/// Example: 75 of the festival currency against a goal of 150 gives 0.5; a goal of 0 or
		/// less divides by 1 instead.
		/// </summary>
		public Single Progress { get { if (IsClaimed == true) return 1f; return Mathf.Clamp01((Single)(CurrencyManager.get_amount(m_currency_type) / ((m_goal > 0) ? m_goal : 1))); } }

		/// <summary>
		/// The goal is truncated to an integer for sorting; assignments are ignored.
		/// </summary>
		public override Int32 SortWeight { get { return (Int32)m_goal; } set { } }

		[SerializeField]
		RewardCurrency m_reward = null;

		[SerializeField]
		RewardAnimal m_reward_animal = null;

		[SerializeField]
		Double m_goal = 0;

		[SerializeField]
		String m_save_key = null;

		String m_save_key_is_claimed = null;

		CurrencyType m_currency_type = CurrencyType.Invalid;

		public void setup(FestivalType festival_type, String save_key_base)
		{
			m_currency_type = EnumHelper.get_currency_type(festival_type);
			// The base passed in is the parent objective's full key, so each sub flag is unique
			// per objective.
			m_save_key_is_claimed = save_key_base + m_save_key;

			build_reward();
		}

		void build_reward()
		{
			if (String.IsNullOrEmpty(m_reward_animal.UniqueID))
				Reward = m_reward.build(FestivalManager.ActiveRewardSource);
			else
				Reward = m_reward_animal.build(FestivalManager.ActiveRewardSource);
		}

		public void clear_data(String save_key_base)
		{
			// The key is rebuilt the same way as in setup, so clearing works even if setup never
			// ran.
			m_save_key_is_claimed = save_key_base + m_save_key;
			SaveSystem.delete_key(m_save_key_is_claimed, SaveKeyType.Other);
		}
	}

	public RewardBase Reward { get; private set; }

	//BaseClass
	public override String UniqueID { get { return m_save_key; } }

	public override Int32 SortWeight { get { return m_sort_weight; } set { } }
	public override String DisplayName { get { if (Reward == null) build_reward(); return (Reward != null) ? Reward.DisplayName : "TODO"; } }

	public Boolean IsEverythingClaimed { get { if (IsClaimed == false) return false; for (Int32 i = 0; i < m_sub_objectives.Length; ++i) { if (m_sub_objectives[i].IsClaimed == false) return false; } return true; } }
	public Boolean IsClaimed { get { return SaveSystem.get_bool(m_save_key_is_claimed); } private set { SaveSystem.set_bool(m_save_key_is_claimed, value); } }
	public Boolean IsRewardReady { get { return (IsClaimed == false && Reward.IsClaimed == false && Progress >= 1f); } }
	public Single Progress
	{
		get
		{
			if (IsClaimed == true)
				return 1;
			else if (m_sub_objectives.Length == 0)
				return 0;

			Int32 complete = 0;

			for (Int32 i = 0; i < m_sub_objectives.Length; ++i)
			{
				if (m_sub_objectives[i].Progress >= 1)
					++complete;
			}

			// Example: 2 of 3 full sub-objectives gives about 0.667.
			return Mathf.Clamp01((Single)complete / (Single)m_sub_objectives.Length);
		}
	}
	public Double Requirement { get { return m_requirement; } }

	public SubObjective[] SubObjectives { get { return m_sub_objectives; } }

	[SerializeField]
	RewardCurrency m_reward = null;

	[SerializeField]
	RewardAnimal m_reward_animal = null;

	[SerializeField]
	String m_save_key = null;
	
	[SerializeField]
	Double m_requirement = 0;

	[SerializeField]
	SubObjective[] m_sub_objectives = null;

	String m_save_key_is_claimed = null;

	Int32 m_sort_weight = 0;

	public void setup(FestivalType festival_type, String save_key_base)
	{
		add_listeners();
		build_reward();

		m_save_key_is_claimed = save_key_base + m_save_key;

		for (Int32 i = 0; i < m_sub_objectives.Length; ++i)
			m_sub_objectives[i].setup(festival_type, m_save_key_is_claimed);
	}

	public void clear_data(String save_key_base)
	{
		// Claims are only deleted while the festival shows Invalid; FestivalManager.clear_data
		// sets that state before calling in.
		if (FestivalManager.FeatureState != FeatureState.Invalid)
			return;

		m_save_key_is_claimed = save_key_base + m_save_key;

		for (Int32 i = 0; i < m_sub_objectives.Length; ++i)
			m_sub_objectives[i].clear_data(m_save_key_is_claimed);
		
		SaveSystem.delete_key(m_save_key_is_claimed, SaveKeyType.Other);
	}

	public Int32 count_unclaimed_rewards()
	{
		Int32 result = (IsRewardReady == true) ? 1 : 0;

		for (Int32 i = 0; i < m_sub_objectives.Length; ++i)
		{
			if (m_sub_objectives[i].IsRewardReady == true)
				++result;
		}

		return result;
	}

	void add_listeners()
	{
		// Removing first means repeated setup calls leave a single subscription.
		remove_listeners();
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	void remove_listeners()
	{
		RewardBase.on_reward_claim_event -= on_reward_claim_listener;
	}

	void build_reward()
	{
		if (String.IsNullOrEmpty(m_reward_animal.UniqueID))
			Reward = m_reward.build(FestivalManager.ActiveRewardSource);
		else
			Reward = m_reward_animal.build(FestivalManager.ActiveRewardSource);
	}

	void on_reward_claim_listener(RewardBase reward)
	{
		//We can stop listening!
		if (IsEverythingClaimed == true)
			RewardBase.on_reward_claim_event -= on_reward_claim_listener;

		if (EnumHelper.is_festival(reward.RewardSource) == false)
			return;
		else if (reward == Reward)
		{
			// Claiming the objective's own reward marks only the objective; sub-objective flags
			// are left as they are.
			IsClaimed = true;
			return;
		}

		for (Int32 i = 0; i < m_sub_objectives.Length; ++i)
		{
			var sub_objective = m_sub_objectives[i];

			if (reward == sub_objective.Reward)
			{
				sub_objective.IsClaimed = true;
				return;
			}
		}
	}
}

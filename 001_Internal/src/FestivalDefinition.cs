/*
 * Serializable festival definition holding objectives, decorations and tiered reward currencies.
 * setup and clear_data hand every objective the same save key, built from the festival type, so
 * both address the same saved data. The lookups scan their arrays in order and return the first
 * match, or null when nothing matches.
 */
using System;
using UnityEngine;

[Serializable]
public class FestivalDefinition : DefinitionBase
{
	/// <summary>
	/// Reward for one tier; identified by its editor display name and ordered by tier value.
	/// </summary>
	[Serializable]
	public class RewardCurrency : DefinitionBase
	{
		[SerializeField]
		private CurrencyDelta m_currency;

		[SerializeField]
		private TierType m_tier_type = TierType.Invalid;

		public override string UniqueID
		{
			get
			{
				return m_editor_display_name;
			}
		}

		public override int SortWeight
		{
			get
			{
				return (int)m_tier_type;
			}
			set
			{
			}
		}

		public TierType TierType
		{
			get
			{
				return m_tier_type;
			}
		}

		public CurrencyDelta Currency
		{
			get
			{
				return m_currency;
			}
		}
	}

	[SerializeField]
	private CurrencyDelta m_reward_quest_daily;

	[SerializeField]
	private FestivalObjective[] m_objectives;

	[SerializeField]
	private DecorationDefinition[] m_decorations;

	[SerializeField]
	private RewardCurrency[] m_reward_currency;

	[SerializeField]
	private FestivalType m_festival_type = FestivalType.Invalid;

	public override string UniqueID
	{
		get
		{
			return m_unique_id;
		}
	}

	public override int SortWeight
	{
		get
		{
			return (int)m_festival_type;
		}
		set
		{
		}
	}

	public override string DisplayName
	{
		get
		{
			return StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[m_festival_type];
		}
	}

	public FestivalType FestivalType
	{
		get
		{
			return m_festival_type;
		}
	}

	public CurrencyType CurrencyType
	{
		get
		{
			// Not stored: derived from the festival type each time it is read.
			return EnumHelper.get_currency_type(m_festival_type);
		}
	}

	public FestivalObjective[] Objectives
	{
		get
		{
			return m_objectives;
		}
	}

	public DecorationDefinition[] Decorations
	{
		get
		{
			return m_decorations;
		}
	}

	public void setup()
	{
		string save_key = get_save_key();
		// Requires m_objectives to be assigned; every objective is set up with this festival's
		// type and key.
		for (int i = 0; i < m_objectives.Length; i++)
		{
			m_objectives[i].setup(m_festival_type, save_key);
		}
	}

	public void clear_data()
	{
		string save_key = get_save_key();
		for (int i = 0; i < m_objectives.Length; i++)
		{
			m_objectives[i].clear_data(save_key);
		}
	}

	public ResourceID get_resource_id(DecorationType decoration_type)
	{
		// The first decoration with a matching type wins; null when none matches.
		for (int i = 0; i < m_decorations.Length; i++)
		{
			DecorationDefinition decorationDefinition = m_decorations[i];
			if (decorationDefinition.DecorationType == decoration_type)
			{
				return decorationDefinition.ResourceID;
			}
		}
		return null;
	}

	public CurrencyDelta get_reward_currency(RewardBase reward)
	{
		// Daily quest rewards always use the single daily amount whatever the tier. Other sources
		// are matched by tier, giving null when no tier matches.
		if (reward.RewardSource == RewardSource.QuestDaily)
		{
			return m_reward_quest_daily;
		}
		for (int i = 0; i < m_reward_currency.Length; i++)
		{
			RewardCurrency rewardCurrency = m_reward_currency[i];
			if (rewardCurrency.TierType == reward.TierType)
			{
				return rewardCurrency.Currency;
			}
		}
		return null;
	}

	public string get_save_key()
	{
		// Built from a fixed prefix and the festival type's cached name, so each festival type
		// gets its own key.
		return "Festival::" + EnumCache.FESTIVAL_TYPE[m_festival_type];
	}
}

/*
 * One percentile bracket's tournament payout, made of animal and currency rewards. build resolves
 * the reward templates into concrete rewards, swaps any animal that fails to resolve for one gacha
 * token of a tier chosen by the percentile, and then strips out nulls. claim grants every reward
 * and raises a static event. Rewards merges both arrays on first read and keeps that array, so
 * build must run before Rewards is read or the merged array keeps pre-build entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class TournamentReward : DefinitionBase
{
	public static readonly TournamentReward[] EMPTY_ARRAY = new TournamentReward[0];

	[SerializeField] Percentile m_percentile = Percentile.Invalid;

	[SerializeField] RewardAnimal[] m_animals;
	[SerializeField] RewardCurrency[] m_rewards;
	RewardBase[] m_all_rewards = null;

	public override string DisplayName { get { return Localization.Get(StringCache.KEYS_DISPLAY_NAME_PERCENTILE[m_percentile]); } }
	/// <summary>
	/// The setter discards values, so sort order always follows the percentile enum.
	/// </summary>
	public override int SortWeight { get { return (int)m_percentile; } set { } }
	public override string UniqueID { get { return EnumCache.PERCENTILE[m_percentile]; } }

	public RewardAnimal[] Animals { get { return m_animals; } }
	public Percentile Percentile { get { return m_percentile; } }
	public RewardBase[] Rewards
	{
		get
		{
			if(m_all_rewards == null)
			{
				List<RewardBase> all_rewards = new List<RewardBase>(m_animals.Length + m_rewards.Length);
				for(int i = 0; i < m_animals.Length; ++i)
				{
					all_rewards.Add(m_animals[i]);
				}
				for(int i = 0; i < m_rewards.Length; ++i)
				{
					all_rewards.Add(m_rewards[i]);
				}
				m_all_rewards = all_rewards.ToArray();
			}
			return m_all_rewards;
		}
	}

	public static event Action<TournamentReward> on_tournament_reward_claim_event = null;

	public void build()
	{
		List<RewardCurrency> reward_currencies = new List<RewardCurrency>();
		for(int i = 0; i < m_animals.Length; ++i)
		{
			RewardAnimal rewarded_animal = m_animals[i];
			// Random animals get a definition chosen per percentile; if none comes back, the
			// template stays in place and its Definition is checked below.
			if(rewarded_animal.IsRandom)
			{
				AnimalDefinition random_definition = TournamentManager.get_random_animal_definition(m_percentile);
				if(random_definition != null)
				{
					rewarded_animal = rewarded_animal.build(random_definition, RewardSource.Tournament);
				}
			}
			else
			{
				rewarded_animal = (rewarded_animal.build(RewardSource.Tournament) as RewardAnimal);
			}

			if(rewarded_animal.Definition != null)
			{
				m_animals[i] = rewarded_animal;
				continue;
			}

			// animal type is invalid, replace with tournament tokens
			m_animals[i] = null;
			// Top one to three give gold tokens, top ten and twenty-five give silver, and top
			// fifty and eighty give bronze. Any other percentile leaves the currency type Invalid.
			CurrencyType token_type = CurrencyType.Invalid;
			switch(Percentile)
			{
				case Percentile.TopOne:
				case Percentile.TopTwo:
				case Percentile.TopThree:
					token_type = CurrencyType.TokenGachaGold;
					break;
				case Percentile.TopTen:
				case Percentile.TopTwentyFive:
					token_type = CurrencyType.TokenGachaSilver;
					break;
				case Percentile.TopFifty:
				case Percentile.TopEighty:
					token_type = CurrencyType.TokenGachaBronze;
					break;
			}
			reward_currencies.Add(new RewardCurrency(token_type, 1d, RewardSource.Tournament, TierType.Bronze, false));
		}

		for(int i = 0; i < m_rewards.Length; ++i)
		{
			// A built reward that isn't a RewardCurrency becomes null through the cast and is
			// removed a few lines below.
			m_rewards[i] = m_rewards[i].build(RewardSource.Tournament) as RewardCurrency;
		}

		// add additional reward currencies
		CollectionHelper.add_range<RewardCurrency, RewardCurrency>(m_rewards, reward_currencies, ref m_rewards);

		// remove all invalid currencies
		CollectionHelper.remove_all<RewardCurrency>(m_rewards, (RewardCurrency x) => { return x == null; }, ref m_rewards);

		// remove all invalid animals
		CollectionHelper.remove_all<RewardAnimal>(m_animals, (RewardAnimal x) => { return x == null; }, ref m_animals);
	}

	public void claim()
	{
		// Currencies are claimed before animals, and the event fires only after both loops.
		for(int i = 0; i < m_rewards.Length; ++i)
		{
			m_rewards[i].claim();
		}
		for(int i = 0; i < m_animals.Length; ++i)
		{
			m_animals[i].claim();
		}

		if(on_tournament_reward_claim_event != null)
		{
			on_tournament_reward_claim_event(this);
		}
	}
}

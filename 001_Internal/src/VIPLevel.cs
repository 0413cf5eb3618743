/*
 * Data for one VIP tier. The level number serves as the id, the sort weight and the display name,
 * and the tier carries its bonus values. RequiredPoints is hardcoded per level rather than
 * serialized.
 */
using System;
using UnityEngine;


[Serializable]
public class VIPLevel : DefinitionBase
{
	[SerializeField] int m_level;
	[SerializeField] double m_coefficient_currency_premium;
	[SerializeField] double m_coefficient_offline_profit;
	[SerializeField] double m_seconds_lucky_event;
	[SerializeField] int m_num_crate_key;

	public override string DisplayName { get { return string.Format("Level {0}", m_level); } }
	public override string UniqueID { get { return m_level.ToString(); } }
	public override int SortWeight { get { return m_level; } set { } }

	public int Level { get { return m_level; } }
	/// <summary>
	/// Thresholds rise from level 0 (0 points) to level 6 (50000). Any other level returns
	/// int.MaxValue, which can never be reached.
	/// </summary>
	public int RequiredPoints { get { switch(m_level) { case 0: return 0; case 1: return 1; case 2: return 350; case 3: return 4250; case 4: return 12500; case 5: return 25000; case 6: return 50000; default: return int.MaxValue; } } }
	public double CoefficientPremium { get { return m_coefficient_currency_premium; } }
	public double CoefficientOfflineProfit { get { return m_coefficient_offline_profit; } }
	public int NumCrateKey { get { return m_num_crate_key; } }
	public double SecondsLuckyEvent { get { return m_seconds_lucky_event; } }
}

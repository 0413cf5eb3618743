/*
 * Holds one goal of an achievement: a statistic to read, the value that counts as reached, and a
 * localized description. setup() stores the lineage that Progress uses to choose between the
 * global and the per-lineage statistic. The description is built on first use, or again through
 * localize_strings(), and the goal value is filled into the localized text.
 */
using UnityEngine;

using System;

[Serializable]
public class AchievementTier : DefinitionBase
{
	#region Data

	[SerializeField] private StatisticType m_statistic_type = StatisticType.Invalid;
	[SerializeField] private double m_goal_value;
	[SerializeField] private string m_localization_key;

	#endregion

	#region Implementation

	private LineageType m_lineage_type = LineageType.Invalid;
	private string m_description;

	#endregion

	#region Properties

	public double GoalValue				{ get { return m_goal_value; } }
	/// <summary>
	/// Builds the text on first read, so callers get a localized description even if
	/// localize_strings() was never called.
	/// </summary>
	public string Description			{ get { if(string.IsNullOrEmpty(m_description) == true) { localize_strings(); } return m_description; } }
	public bool IsGoalReached			{ get { return Progress >= GoalValue; } }
	/// <summary>
	/// Before setup(), the lineage is Invalid, so the global statistic is read.
	/// </summary>
	public double Progress				{ get { return m_lineage_type == LineageType.Invalid ? Statistics.get_statistic(m_statistic_type) : Statistics.get_statistic(m_lineage_type, m_statistic_type); } }
	/// <summary>
	/// Orders tiers by the numeric value of their statistic type, and assignments are ignored.
	/// </summary>
	public override int SortWeight		{ get { return (int) m_statistic_type; } set { } }
	public StatisticType StatisticType	{ get { return m_statistic_type; } }

	#endregion

	public void setup(LineageType lineage_type)
	{
		m_lineage_type = lineage_type;
	}

	public void localize_strings()
	{
		// This statistic is always formatted with its goal, while the others are formatted only
		// when the text has a {0} placeholder.
		if(m_statistic_type == StatisticType.CollectedLuckyEvents)
		{
			m_description = Localization.Format(m_localization_key, StringHelper.to_string(m_goal_value, 2));
		}
		else
		{
			m_description = Localization.Get(m_localization_key);

			if(m_description.Contains("{0}") == true)
			{
				string stringified_goal_value = string.Empty;

				switch(m_statistic_type)
				{
					case StatisticType.AcquiredCurrencySoft:
					case StatisticType.SpentCurrencySoft:
					case StatisticType.CurrentCurrencySoft:
					case StatisticType.MaxCurrencySoft:
					{
						// Goals measured in soft currency are shown with the soft currency type of
						// this tier's lineage.
						stringified_goal_value = StringHelper.build_string(EnumHelper.get_currency_type_soft(m_lineage_type), m_goal_value, 0, 2);
						break;
					}
						
					default:
					{
						stringified_goal_value = StringHelper.to_string(m_goal_value, 2);
						break;
					}
				}

				m_description = Localization.Format(m_localization_key, stringified_goal_value);
			}
		}
	}

	private string get_habitat_display_name()
	{
		return string.Empty;
	}
}

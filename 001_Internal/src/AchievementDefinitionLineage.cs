/*
 * Groups the achievement definitions that belong to one lineage.
 */
using UnityEngine;

using System;

[Serializable]
public class AchievementDefinitionLineage : DefinitionLineageSpecific
{
	[SerializeField] private Achievement[] m_achievements;

	public Achievement[] Achievements { get { return m_achievements; } }
}

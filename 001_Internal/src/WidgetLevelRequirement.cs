/*
 * Shows or hides a target object depending on whether the player's level falls inside a configured
 * range, and can move the target under a destination transform when it is visible.
 */
using UnityEngine;

public class WidgetLevelRequirement : WidgetBase
{
	#region Inspector
	[SerializeField] GameObject m_target;
	[SerializeField] Transform m_destination;
	[SerializeField] int m_level_min = 0;
	[SerializeField] int m_level_max = 0;
	[SerializeField] bool m_control_visibility = true;
	#endregion

	#region WidgetBase
	public override void refresh()
	{
		base.refresh();

		var is_visible = false;
		// A max below the min, or a max of zero or less, turns the range check off and the target
		// counts as visible. For example, min 5 and max 0 show it at any level.
		if (m_level_max < m_level_min || m_level_max <= 0)
		{
			is_visible = true;
		}
		else
		{
			is_visible = (PlayerManager.Level >= m_level_min && PlayerManager.Level <= m_level_max);
		}

		if (m_control_visibility)
		{
			NGUITools.SetActive(m_target, is_visible);
		}

		// Reparenting and re-centring happen whenever the target is visible, even when
		// m_control_visibility is off.
		if (is_visible && m_destination != null)
		{
			m_target.transform.parent = m_destination;
			m_target.transform.localPosition = Vector3.zero;
		}
	}
	#endregion
}

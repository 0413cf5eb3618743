/*
 * Drag hint that bounces between the two candy widgets of a merge pair found on the board, reading
 * their positions live on each access. Dismissing it starts the merge tutorial's cooldown.
 */
using UnityEngine;

/// <summary>
/// A draggable hint with no arrow; bounces between two nodes & is dismissed on TutorialModal start.
/// </summary>
public class WidgetHintMerge : WidgetHintDrag
{
	[SerializeField]
	private float m_cooldown_duration;
	
	// instance data
	private WidgetCandy m_widget_candy_source;
	private WidgetCandy m_widget_candy_target;

	protected override Vector3 WorldPositionSource
	{
		get { return m_widget_candy_source != null ? m_widget_candy_source.transform.position : ZooHelper.VECTOR_INVALID; }
	}

	protected override Vector3 WorldPositionTarget
	{
		get { return m_widget_candy_target != null ? m_widget_candy_target.transform.position : ZooHelper.VECTOR_INVALID; }
	}

	protected override void cache_position_data()
	{
		var merge_pair = BoardManager.find_merge_pair();
		// Without a full pair, any candies cached earlier are kept; if none were cached, both
		// positions report VECTOR_INVALID.
		if (merge_pair.Key == null || merge_pair.Value == null)
		{
			return;
		}

		m_widget_candy_source = HUD.Bottom.get_widget_candy(merge_pair.Key);
		m_widget_candy_target = HUD.Bottom.get_widget_candy(merge_pair.Value);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		TutorialMerge_00.start_cooldown(m_cooldown_duration);
	}
}

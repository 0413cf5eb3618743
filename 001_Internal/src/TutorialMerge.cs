/*
 * Base for tutorials that point at a pair of mergeable candies on the board. On show it picks the
 * pair, dismisses itself with NullReference if either candy is missing, and restricts the source
 * candy to merging only. get_widget_transform finds the HUD widgets for both candies and aims the
 * prompt tween from source to target. The target widget sits under the highlight during the
 * interaction and is restored afterwards. Any merge dismisses the tutorial, and dismissal lifts
 * the source candy's restrictions.
 */
using UnityEngine;
using System.Collections.Generic;

using KeyValuePair = System.Collections.Generic.KeyValuePair<Candy, Candy>;

public abstract class TutorialMerge : TutorialInteractionHighlight
{
	[SerializeField] private Transform m_highlight;
	[SerializeField] private TweenPosition m_tween_prompt;

	private WidgetCandy m_widget_candy_source;
	private WidgetCandy m_widget_candy_target;
	private Transform m_widget_candy_target_parent_default;
	private KeyValuePair m_candies = default(KeyValuePair);

	protected Candy CandySource
	{
		get { return m_candies.Key; }
	}

	protected Candy CandyTarget
	{
		get { return m_candies.Value; }
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		BoardManager.on_candy_merged_event += on_candy_merged_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		BoardManager.on_candy_merged_event -= on_candy_merged_listener;
	}

	protected override Transform get_widget_transform()
	{
		m_widget_candy_source = HUD.Bottom.get_widget_candy(this.CandySource);
		m_widget_candy_target = HUD.Bottom.get_widget_candy(this.CandyTarget);

		// Without a source widget there is nothing to highlight; a missing target only leaves the
		// tween's end point unchanged.
		if (m_widget_candy_source == null)
		{
			return null;
		}

		NGUITools.SetActive(m_tween_prompt, true);
		m_tween_prompt.worldSpace = true;
		m_tween_prompt.from = m_widget_candy_source.transform.position;

		if (m_widget_candy_target != null)
		{
			m_tween_prompt.to = m_widget_candy_target.transform.position;
		}

		return m_widget_candy_source.transform;
	}

	protected override void position_interaction()
	{
		base.position_interaction();

		if (m_widget_candy_target == null)
		{
			return;
		}

		// The previous parent is saved so revert_interaction can put the widget back.
		m_widget_candy_target_parent_default = m_widget_candy_target.transform.parent;
		UIHelper.set_parent(m_widget_candy_target.transform, m_highlight.transform, false);
	}

	protected override void revert_interaction()
	{
		base.revert_interaction();

		if (m_widget_candy_target == null)
		{
			return;
		}

		m_widget_candy_target.transform.parent = m_widget_candy_target_parent_default;
		
		// Restores the original parent's layer and tells NGUI the hierarchy changed.
		NGUITools.SetLayer(m_widget_candy_target.gameObject, ZooHelper.get_layer(m_widget_candy_target_parent_default));
		NGUITools.MarkParentAsChanged(m_widget_candy_target.gameObject);
	}

	protected virtual KeyValuePair get_candies()
	{
		return BoardManager.find_merge_pair();
	}
				
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		if (this.CandySource != null && this.CandySource.IsOnBoard)
		{
			this.CandySource.clear_restrictions();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		
		NGUITools.SetActive(m_tween_prompt, false);

		m_candies = get_candies();

		if (m_candies.Key == null || m_candies.Value == null)
		{
			this.dismiss(UISource.NullReference);
			return;
		}
	
		this.CandySource.CanFeed = false;
		this.CandySource.CanMove = false;
		this.CandySource.CanMerge = true;
		this.CandySource.CanSell = false;
	}

	private void on_candy_merged_listener(CandyMergeData data)
	{
		// Any merge on the board ends the tutorial, not only a merge of the highlighted pair.
		dismiss(UISource.Tutorial);
	}
}

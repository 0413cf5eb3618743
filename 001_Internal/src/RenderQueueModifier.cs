/*
 * Keeps the render queue of this object's renderers one above, one below or equal to the queue of
 * one or more target objects. set_target, or Awake using the serialized target, filters the
 * targets and collects their widgets. Update then runs every frame: it takes the first queue found
 * from a widget draw call, otherwise from a target's renderers, offsets it, and writes it to the
 * materials and calls the optional callback only when the value has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renderer = UnityEngine.Renderer;


public class RenderQueueModifier : ValidationBehavior
{
	[HideInInspector]
	[SerializeField]
	Renderer[] m_renderers;

	[SerializeField]
	QueuePosition m_queue_position = QueuePosition.Front;
	[SerializeField]
	RenderQueueTarget m_target;
	[SerializeField]
	bool m_use_instance_material;

	/// <summary>
	/// Receives each newly applied queue; each set_target call replaces it, and Awake sets it to
	/// null.
	/// </summary>
	Action<int> m_callback;
	/// <summary>
	/// Reset to -1 in OnEnable so a re-enabled object rewrites its materials on the next Update.
	/// </summary>
	int m_last_queue;
	RenderQueueTarget[] m_targets;
	UIWidget[] m_ui_widgets;

	static readonly RenderQueueTarget[] EMPTY_TARGETS = new RenderQueueTarget[0];
	static readonly UIWidget[]			EMPTY_WIDGETS = new UIWidget[0];


	public void set_target(RenderQueueTarget target, QueuePosition position = QueuePosition.Front, Action<int> callback = null)
	{
		m_callback = callback;
		m_queue_position = position;

		assign_targets(new[] { target });
		// Applies the queue immediately instead of waiting for the next frame.
		this.Update();
	}

	public void set_target(IList<RenderQueueTarget> targets, QueuePosition position = QueuePosition.Front, Action<int> callback = null)
	{
		m_callback = callback;
		m_queue_position = position;

		assign_targets(targets);
		this.Update();
	}

	void assign_targets(IList<RenderQueueTarget> targets)
	{
		// Null or empty input gives the shared empty arrays, so Update finds no queue and returns
		// early; m_targets is then non-null, so Awake will not replace it.
		if (targets.is_null_or_empty())
		{
			m_targets = EMPTY_TARGETS;
			m_ui_widgets = EMPTY_WIDGETS;
		}
		else
		{
			List<RenderQueueTarget> list_of_targets = new List<RenderQueueTarget>(targets.Count);
			List<UIWidget> list_of_widgets = new List<UIWidget>(targets.Count);

			for (int i = 0; i < targets.Count; ++i)
			{
				RenderQueueTarget the_target = targets[i];

				if (the_target == null)
				{
					continue;
				}
				else if (Application.isPlaying && !the_target.IsValidated)
				{
					continue;
				}

				UIWidget uiwidget = the_target != null ? the_target.UIWidget : null;

				if (uiwidget != null)
				{
					list_of_widgets.add_unique(uiwidget);
				}

				list_of_targets.add_unique(the_target);
			}

			m_targets = list_of_targets.ToArray();
			m_ui_widgets = list_of_widgets.ToArray();
		}
	}

	int get_target_render_queue(UIWidget widget)
	{
		if (widget == null || widget.drawCall == null)
		{
			return -1;
		}
		else
		{
			return widget.drawCall.renderQueue;
		}
	}

	/// <summary>
	/// Returns -1 for a missing or inactive target, otherwise the highest queue among its
	/// renderers, e.g. 3000 and 3010 give 3010.
	/// </summary>
	int get_target_render_queue(RenderQueueTarget target)
	{
		if (target == null || !target.gameObject.activeInHierarchy)
		{
			return -1;
		}

		Renderer[] renderers = target.Renderers;

		int count = renderers.Length;
		int RQ = -1;

		for (int i = 0; i < count; ++i)
		{
			Renderer renderer = renderers[i];

			if (renderer == null)
			{
				continue;
			}

			if (m_use_instance_material)
			{
				RQ = Mathf.Max(RQ, renderer.material.renderQueue);
			}
			else
			{
				RQ = Mathf.Max(RQ, (renderer.sharedMaterial != null) ? renderer.sharedMaterial.renderQueue : renderer.material.renderQueue);
			}
		}

		return RQ;
	}

	void Update()
	{
		if (m_targets == null)
		{
			return;
		}

		// Both loops stop at the first source with a non-negative queue, and widgets are tried
		// before any target renderers.
		int new_queue = -1;

		//find a draw call's queue, preferring widgets
		for (int i = 0; new_queue < 0 && i < m_ui_widgets.Length; new_queue = get_target_render_queue(m_ui_widgets[i]), ++i)
			;

		//or a regular renderer's queue
		for (int i = 0; new_queue < 0 && i < m_targets.Length; new_queue = get_target_render_queue(m_targets[i]), ++i)
			;

		if (new_queue < 0)
		{
			return;
		}

		// With a target queue of 3000, Front gives 3001 and Back gives 2999.
		if (m_queue_position != QueuePosition.Equal)
		{
			new_queue += (m_queue_position == QueuePosition.Front) ? +1 : -1;  //larger RQ number draws on-top of smaller numbers, so increment it to draw in-front of
		}

		// Skips rewriting the materials and calling the callback when the queue is unchanged.
		if (m_last_queue == new_queue)
		{
			return;
		}

		int count = m_renderers.Length;

		//optional instance material?
		for (int i = 0; i < count; ++i)
		{
			Renderer renderer = m_renderers[i];

			if (renderer == null)
			{
				continue;
			}

			// Renderer.material gives this renderer its own material instance, while changing
			// sharedMaterial affects every renderer using that material.
			if (m_use_instance_material || renderer.sharedMaterial == null)
			{
				renderer.material.renderQueue = new_queue;
			}
			else
			{
				renderer.sharedMaterial.renderQueue = new_queue;
			}
		}

		m_last_queue = new_queue;

		if (m_callback != null)
		{
			m_callback(new_queue);
		}
	}

	void OnEnable()
	{
		m_last_queue = -1;
	}

	protected override void Awake()
	{
		base.Awake();

		// Keeps targets from an earlier set_target call; otherwise the serialized single target is
		// used.
		if (m_targets == null)
		{
			this.set_target(m_target, m_queue_position, null);
		}
	}
}

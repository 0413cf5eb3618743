/*
 * Exposes a target's renderers and widget so RenderQueueModifier can read their render queues.
 */
using UnityEngine;


public class RenderQueueTarget : ValidationBehavior
{
	[HideInInspector]
	[SerializeField]
	Renderer[] m_renderers;
	[SerializeField]
	UIWidget m_ui_widget;

	public Renderer[] Renderers
	{
		get { return m_renderers; }
	}

	public UIWidget UIWidget
	{
		get { return m_ui_widget; }
	}
}

/*
 * Serializable per-clip entry telling whether an AnimClipSettings object is activated when its
 * clip group blends and deactivated when it stops.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimClipGroupSetting
{
	public UnityEngine.AnimationClip AnimationClip { get { return m_animation_clip; } }
	public bool ActivateOnStart { get { return m_activate_on_start; } }
	public bool DeactivateOnStop { get { return m_deactivate_on_stop; } }

	[SerializeField] private UnityEngine.AnimationClip m_animation_clip;
	[SerializeField] private bool m_activate_on_start;
	[SerializeField] private bool m_deactivate_on_stop;
}

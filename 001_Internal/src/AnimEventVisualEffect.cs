/*
 * Animation event target that spawns a configured visual effect, chosen by the event's integer
 * index, at a spawn transform's position.
 */
using System;
using UnityEngine;

public class AnimEventVisualEffect : MonoBehaviour
{
	[Serializable]
	public class AnimEventDefinitionVisualEffect
	{
		public VisualEffectType VisualEffectType { get { return m_visual_effect_type; } }
		public Transform SpawnOrigin { set { m_transform_spawn_origin = value; } get { return m_transform_spawn_origin; } }
		
		[SerializeField] private Transform m_transform_spawn_origin;
		[SerializeField] private VisualEffectType m_visual_effect_type = VisualEffectType.Invalid;
	}	

	[SerializeField] private AnimEventDefinitionVisualEffect[] m_visual_effect_definition;

	// PUBLIC METHODS
	// ________________________________________________________________
	#region PUBLIC METHODS

	public void play_anim_event_visual_effect(int index)
	{
		if (m_visual_effect_definition.Length == 0)
			return;

		// An index that MathHelper.within rejects against 0 and the array length is ignored, as
		// are null entries and the Invalid type.
		if (MathHelper.within(index, 0, m_visual_effect_definition.Length) == false)
			return;

		AnimEventDefinitionVisualEffect visual_effect = m_visual_effect_definition[index];

		if (visual_effect == null)
			return;		

		if (visual_effect.VisualEffectType == VisualEffectType.Invalid)
			return;

		// A missing origin defaults to this transform and is stored back into the entry, so later
		// calls reuse it.
		if (visual_effect.SpawnOrigin == null)
			visual_effect.SpawnOrigin = transform;

		VisualEffectsManager.spawn(visual_effect.VisualEffectType, visual_effect.SpawnOrigin.position, 0f);
	}

	#endregion
}

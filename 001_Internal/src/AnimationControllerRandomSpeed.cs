/*
 * Makes the clip length, and so the play Duration, vary per init by a random factor between 1 −
 * max and 1 + max; for example, max 0.1 gives 0.9 to 1.1.
 */
using System;
using UnityEngine;


public class AnimationControllerRandomSpeed : AnimationControllerSimple
{
	[SerializeField] float m_max_speed_adjustment_factor;

	float m_speed_factor;

	public override float AnimationClipLength { get { return base.AnimationClipLength * m_speed_factor; } }

	public override void init()
	{
		m_speed_factor = 1f + UnityEngine.Random.Range(-m_max_speed_adjustment_factor, m_max_speed_adjustment_factor);
		Duration = AnimationClipLength;
	}
}

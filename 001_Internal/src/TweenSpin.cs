/*
 * Spins the transform about its local z axis, with a negative angle when clockwise; each
 * unfinished update turns 360 × deltaTime ÷ duration × factor degrees, using a duration of 1 when
 * it is not positive.
 */
using UnityEngine;

public class TweenSpin : UITweener 
{
	[SerializeField] bool m_clockwise;

	public override void ResetToBeginning()
	{
		base.ResetToBeginning();
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Tween the value.
	/// </summary>
	protected override void OnUpdate (float factor, bool is_finished) 
	{
		if (!is_finished && transform != null)
		{
			transform.Rotate(0, 0, (m_clockwise ? -1 : 1) * 360.0f * Time.deltaTime / (duration > 0.0f ? duration : 1.0f) * factor);
		}
	}
}

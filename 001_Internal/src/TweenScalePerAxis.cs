/*
 * Tweens a transform's local scale from one vector to another, easing each axis along its own
 * animation curve. OnUpdate maps the tween factor through the x, y and z curves and blends From
 * and To per axis. When a UITable is found in a parent, every update also asks it to reposition.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local scale.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Scale Per Axis")]
public class TweenScalePerAxis : UITweener
{
	/// <summary>
	/// Each default curve runs from 0 at time 0 to 1 at time 1, so an unedited axis moves from From
	/// to To over the tween.
	/// </summary>
	[HideInInspector]
	[SerializeField] 
	AnimationCurve m_animation_curve_x = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	[HideInInspector]
	[SerializeField] 
	AnimationCurve m_animation_curve_y = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	[HideInInspector]
	[SerializeField] 
	AnimationCurve m_animation_curve_z = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	[SerializeField] 
	Vector3 m_from = Vector3.one;

	[SerializeField] 
	Vector3 m_to = Vector3.one;

	[SerializeField] bool m_update_table;

	Transform m_trans;
	UITable m_table;

	public AnimationCurve AnimationCurveX { get { return (m_animation_curve_x); } set { m_animation_curve_x = value; } }
	public AnimationCurve AnimationCurveY { get { return (m_animation_curve_y); } set { m_animation_curve_y = value; } }
	public AnimationCurve AnimationCurveZ { get { return (m_animation_curve_z); } set { m_animation_curve_z = value; } }
	public Transform CachedTransform { get { if (m_trans == null) m_trans = transform; return (m_trans); } }
	public Vector3 From { get { return (m_from); } set { m_from = value; } }
	public Vector3 To { get { return (m_to); } set { m_to = value; } }
	public bool UpdateTable { get { return (m_update_table); } set { m_update_table = value; } }
	public Vector3 Value { get { return (CachedTransform.localScale); } set { CachedTransform.localScale = value; } }

	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue() { m_from = Value; }

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue() { m_to = Value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () { Value = m_from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () { Value = m_to; }

	/// <summary>
	/// Tween the value.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished)
	{
		float factor_x = m_animation_curve_x.Evaluate(factor);
		float factor_y = m_animation_curve_y.Evaluate(factor);
		float factor_z = m_animation_curve_z.Evaluate(factor);

		// Each axis blends linearly by its own curve weight: From (1,1,1) and To (2,3,1) with a
		// weight of 0.5 on x and 1 on y give (1.5, 3, 1).
		Value = new Vector3(m_from.x * (1f - factor_x) + m_to.x * factor_x,
                            m_from.y * (1f - factor_y) + m_to.y * factor_y,
                            m_from.z * (1f - factor_z) + m_to.z * factor_z);

        if (m_update_table)
        {
			m_table.repositionNow = true;
        }
	}

    void Awake()
    {
        m_table = NGUITools.FindInParents<UITable>(gameObject);
        // Overrides the serialized flag, so table repositioning is on exactly when a UITable was
        // found in a parent.
        m_update_table = m_table != null;
    }
}

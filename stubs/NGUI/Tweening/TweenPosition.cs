// Stand-in for the UI toolkit (NGUI): TweenPosition, tweens the object's local position (or its
// world position when worldSpace).
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	[HideInInspector] public bool worldSpace = false;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>Sets 'from' from a world position, in the space the tween works in.</summary>
	public Vector3 from_world
	{
		set
		{
			Transform parent = cachedTransform.parent;
			from = (worldSpace || parent == null) ? value : parent.InverseTransformPoint(value);
		}
	}

	/// <summary>The position being tweened.</summary>
	public Vector3 value
	{
		get { return worldSpace ? cachedTransform.position : cachedTransform.localPosition; }
		set
		{
			if (worldSpace) cachedTransform.position = value;
			else cachedTransform.localPosition = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

// Stand-in for the UI toolkit (NGUI): UIRect, the base of widgets and panels. Anchors are kept as
// data only; nothing is laid out from them.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	Transform mTrans;
	GameObject mGo;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>Whether any side is anchored to another object.</summary>
	public bool isAnchored
	{
		get
		{
			return (leftAnchor.target != null || rightAnchor.target != null || topAnchor.target != null || bottomAnchor.target != null);
		}
	}

	public abstract float alpha { get; set; }

	/// <summary>Alpha of this rectangle multiplied by its parents'.</summary>
	public abstract float CalculateFinalAlpha(int frameID);

	/// <summary>Marks the rectangle as changed (there is no geometry to rebuild).</summary>
	public abstract void Invalidate(bool includeChildren);

	/// <summary>Tells the rectangle that its parent changed.</summary>
	public virtual void ParentHasChanged() { }

	/// <summary>The rectangle whose alpha multiplies this one's: the nearest UIRect above it.</summary>
	public UIRect parent
	{
		get
		{
			Transform t = cachedTransform.parent;
			while (t != null)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
				t = t.parent;
			}
			return null;
		}
	}
}

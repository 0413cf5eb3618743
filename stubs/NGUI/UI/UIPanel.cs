// Stand-in for the UI toolkit (NGUI): UIPanel, the holder of widgets with its own alpha, depth and
// clipping. The clip region (baseClipRegion moved by clipOffset) is kept and used for what is
// visible and for scroll-view limits; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	public bool softBorderPadding = true;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>Offset of the clip region, which scroll views move opposite to the content.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
				mClipOffset = value;
		}
	}

	/// <summary>Clip region before the offset: centre x, y and size width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (Mathf.Abs(mClipRange.x - value.x) > 0.001f ||
				Mathf.Abs(mClipRange.y - value.y) > 0.001f ||
				Mathf.Abs(mClipRange.z - value.z) > 0.001f ||
				Mathf.Abs(mClipRange.w - value.w) > 0.001f)
				mClipRange = value;
		}
	}

	/// <summary>The clip region in use: the base region moved by clipOffset, or the screen without clipping.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			if (mClipping != Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	/// <summary>Size of the clip region, or of the screen in UI units without clipping.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		Vector2 size = new Vector2(Screen.width, Screen.height);
		UIRoot rt = NGUITools.FindInParents<UIRoot>(cachedGameObject);
		if (rt != null && Screen.height > 0) size *= rt.activeHeight / (float)Screen.height;
		return size;
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		UIRect p = parent;
		return (p != null) ? p.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
	}

	public override void Invalidate(bool includeChildren) { }

	/// <summary>Whether the world position is inside the clip region (always, without clipping).</summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (mClipping == Clipping.None || mClipping == Clipping.ConstrainButDontClip) return true;
		Vector3 pos = cachedTransform.InverseTransformPoint(worldPos);
		Vector4 cr = finalClipRegion;
		return Mathf.Abs(pos.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(pos.y - cr.y) <= cr.w * 0.5f;
	}

	/// <summary>The move that brings the rectangle (in the panel's space) inside the clip region.</summary>
	public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;

		float offsetX = cr.z * 0.5f;
		float offsetY = cr.w * 0.5f;

		Vector2 minRect = new Vector2(min.x, min.y);
		Vector2 maxRect = new Vector2(max.x, max.y);
		Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
		Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);

		if (softBorderPadding && mClipping == Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(minRect, maxRect, minArea, maxArea);
	}
}

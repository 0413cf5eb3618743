// Stand-in for the UI toolkit (NGUI): UIWidget, a rectangle with colour, alpha, size, depth and
// pivot. Nothing is drawn; the state is kept so that the game reads back what it set.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	/// <summary>The draw call of the widget: none, as nothing is drawn.</summary>
	[System.NonSerialized] public UIDrawCall drawCall;

	protected bool mChanged = true;
	UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				bool alphaChange = (mColor.a != value.a);
				mColor = value;
				Invalidate(alphaChange);
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				Invalidate(true);
			}
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>The pivot as a fraction of the size, (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int min = minWidth;
			if (value < min) value = min;
			if (mWidth != value)
			{
				mWidth = value;
				if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f)
					mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(mWidth / aspectRatio));
				MarkAsChanged();
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min) value = min;
			if (mHeight != value)
			{
				mHeight = value;
				if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
					mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(mHeight * aspectRatio));
				MarkAsChanged();
			}
		}
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>The corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public virtual Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	/// <summary>The corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i) corners[i] = t.TransformPoint(corners[i]);
			return corners;
		}
	}

	/// <summary>The panel that holds the widget (the nearest UIPanel above it).</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject);
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}

	public virtual Material material
	{
		get { return null; }
		set { }
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		UIRect p = parent;
		return (p != null) ? p.CalculateFinalAlpha(frameID) * mColor.a : mColor.a;
	}

	public override void Invalidate(bool includeChildren)
	{
		mChanged = true;
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	public override void ParentHasChanged()
	{
		mPanel = null;
	}

	/// <summary>Sizes the widget to its content where it has one (sprite, texture).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		cachedTransform.localPosition = pos;
	}

	protected virtual void OnEnable()
	{
		mPanel = null;
		mChanged = true;
	}
}

// Stand-in for the UI toolkit (NGUI): UIScrollView, which moves its panel's content (the object's
// position, with the panel's clipOffset moved the other way) by drags and momentum, keeps it within
// the clip region, and reports drag start, drag end and stop.
using UnityEngine;

/// <summary>
/// Scrolls a clipped panel's content by moving this object and shifting the panel's clipOffset the
/// other way, with momentum after a drag. Unlike NGUI's UIScrollView, this stub has no scrollbars
/// and no spring animation, and it adds a y clamp.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public float momentumAmount = 35f;
	public float dampenStrength = 9f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	/// <summary>Below this speed the content counts as stopped.</summary>
	public float momentumCutoff = 0.0001f;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Vector3 mMomentum = Vector3.zero;
	protected bool mPressed = false;
	protected bool mDragStarted = false;
	protected bool mShouldMove = false;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;

	bool m_has_y_clamp = false;
	float m_y_min;
	float m_y_max;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	public bool isDragging { get { return mPressed && mDragStarted; } }

	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set
		{
			mMomentum = value;
			mShouldMove = true;
		}
	}

	/// <summary>Bounds of the content in the scroll view's own space.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mTrans = transform;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	/// <summary>Keeps the local y of the scroll view between min and max while it moves.</summary>
	public void set_y_clamp(float min, float max)
	{
		// The y clamp is not part of NGUI's UIScrollView. Once set, MoveRelative applies it to
		// drags, momentum and restriction alike.
		m_has_y_clamp = true;
		m_y_min = min;
		m_y_max = max;
	}

	void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
	}

	void OnEnable() { mCalculatedBounds = false; }

	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>Puts the content at the start given by contentPivot.</summary>
	public void ResetPosition()
	{
		if (NGUITools.GetActive(this))
		{
			mCalculatedBounds = false;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			SetDragAmount(pv.x, 1f - pv.y, false);
			SetDragAmount(pv.x, 1f - pv.y, true);
		}
	}

	/// <summary>Scrolls to the fraction (0 to 1) of the content on each axis.</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		if (mTrans == null) mTrans = transform;

		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = mPanel.finalClipRegion;

		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		if (mPanel.clipping == UIPanel.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x;
			right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y;
			top += mPanel.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		// This stub has no scrollbars, so updateScrollbars only chooses whether the content moves.
		// NGUI also updates its scrollbars when it is true.
		if (!updateScrollbars)
		{
			Vector3 pos = mTrans.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			mTrans.localPosition = pos;
		}

		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;

		Vector4 cr = mPanel.baseClipRegion;
		mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// <summary>Moves the content by the offset (in the scroll view's parent space), moving the clip region back.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		if (mTrans == null) mTrans = transform;
		if (m_has_y_clamp)
		{
			float y = mTrans.localPosition.y + relative.y;
			if (y < m_y_min) relative.y += m_y_min - y;
			else if (y > m_y_max) relative.y -= y - m_y_max;
		}
		mTrans.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
	}

	/// <summary>Brings the content back within the clip region; true if it moved.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null || mPanel.clipping == UIPanel.Clipping.None) return false;
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;

		if (constraint.sqrMagnitude > 0.1f)
		{
			// The instant argument is ignored here, so the content always jumps into place. NGUI
			// instead springs the panel back when not instant and the drag effect is
			// MomentumAndSpring.
			MoveRelative(constraint);
			mMomentum = Vector3.zero;
			return true;
		}
		return false;
	}

	/// <summary>Press or release on the content (from UIDragScrollView).</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;

		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			mDragStarted = false;
			mCalculatedBounds = false;
			mShouldMove = true;
		}
		else
		{
			if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			if (!mShouldMove && onStoppedMoving != null) onStoppedMoving();
		}
	}

	/// <summary>Drag of the current touch on the content (from UIDragScrollView).</summary>
	public void Drag()
	{
		if (!enabled || !gameObject.activeInHierarchy || !mPressed || UICamera.currentTouch == null) return;

		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}

		Camera cam = UICamera.currentCamera != null ? UICamera.currentCamera : UICamera.mainCamera;
		if (cam == null) return;

		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		Vector3 a = cam.ScreenToWorldPoint(new Vector3(touch.lastPos.x, touch.lastPos.y, 0f));
		Vector3 b = cam.ScreenToWorldPoint(new Vector3(touch.pos.x, touch.pos.y, 0f));
		Transform parent = transform.parent;
		Vector3 offset = parent != null ? parent.InverseTransformPoint(b) - parent.InverseTransformPoint(a) : b - a;

		if (movement == Movement.Horizontal) offset.y = 0f;
		else if (movement == Movement.Vertical) offset.x = 0f;
		else if (movement == Movement.Custom)
		{
			offset.x *= customMovement.x;
			offset.y *= customMovement.y;
		}
		offset.z = 0f;

		mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
		if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}

	void LateUpdate()
	{
		if (mPressed) return;
		float delta = Time.unscaledDeltaTime;

		if (mMomentum.magnitude > momentumCutoff)
		{
			if (dragEffect != DragEffect.None)
			{
				Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, dampenStrength, delta);
				MoveRelative(offset);
				if (restrictWithinPanel) RestrictWithinBounds(false);
				if (onMomentumMove != null) onMomentumMove();
			}
			else mMomentum = Vector3.zero;
		}
		else
		{
			mMomentum = Vector3.zero;
			if (mShouldMove)
			{
				mShouldMove = false;
				if (onStoppedMoving != null) onStoppedMoving();
			}
		}
	}
}

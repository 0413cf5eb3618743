// Stand-in for the UI toolkit (NGUI): UIDragDropItem, which lets its object be dragged by the touch
// that pressed it (while interactable): the object follows the touch, and the drag's start and end
// are sent to the object as "on_drag_drop_start" and "on_drag_drop_end". OffsetDragTouchStart is
// where the touch pressed the object (parent space, from the object's origin).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>Whether the item can be picked up.</summary>
	public bool interactable = true;

	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected Collider mCollider;
	[System.NonSerialized] protected Collider2D mCollider2D;
	[System.NonSerialized] protected UICamera.MouseOrTouch mTouch;
	[System.NonSerialized] protected bool mPressed = false;
	[System.NonSerialized] protected bool mDragging = false;

	/// <summary>Offset from the object's position to the touch when the drag started, in the parent's space.</summary>
	public Vector3 OffsetDragTouchStart { get; private set; }

	protected virtual void Start()
	{
		mTrans = transform;
		on_collider_changed();
	}

	/// <summary>Reads the object's collider again after the object changed it.</summary>
	public void on_collider_changed()
	{
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!interactable || UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3) return;

		if (isPressed)
		{
			if (!mPressed)
			{
				mTouch = UICamera.currentTouch;
				mPressed = true;
			}
		}
		else if (mPressed && mTouch == UICamera.currentTouch)
		{
			mPressed = false;
			if (!mDragging) mTouch = null;
		}
	}

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
		StartDragging();
	}

	protected virtual void StartDragging()
	{
		if (mDragging) return;
		if (mTrans == null) mTrans = transform;
		mDragging = true;

		// Measured from where the touch pressed, so that after the drag's moves the offset still
		// takes the object to under the touch.
		Vector3 offset = Vector3.zero;
		if (mTouch != null && ToParentSpace(mTouch.pos - mTouch.totalDelta, out offset))
		{
			offset -= mTrans.localPosition;
			offset.z = 0f;
		}
		OffsetDragTouchStart = offset;
		OnDragDropStart();
	}

	protected virtual void OnDragDropStart()
	{
		gameObject.SendMessage("on_drag_drop_start", SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!interactable || !mDragging || !enabled || mTouch != UICamera.currentTouch) return;
		OnDragDropMove(delta);
	}

	/// <summary>Moves the object by the touch's move since the last frame.</summary>
	protected virtual void OnDragDropMove(Vector2 delta)
	{
		if (mTouch == null) return;
		Vector3 before, after;
		if (ToParentSpace(mTouch.pos - delta, out before) && ToParentSpace(mTouch.pos, out after))
		{
			Vector3 move = after - before;
			move.z = 0f;
			mTrans.localPosition += move;
		}
	}

	protected virtual void OnDragEnd()
	{
		if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
		StopDragging(UICamera.hoveredObject);
	}

	protected virtual void OnDisable()
	{
		if (mDragging) StopDragging(null);
		mPressed = false;
		mTouch = null;
	}

	protected virtual void StopDragging(GameObject go)
	{
		if (!mDragging) return;
		mDragging = false;
		mTouch = null;
		OnDragDropRelease(go);
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (gameObject.activeInHierarchy)
			gameObject.SendMessage("on_drag_drop_end", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The screen point on the object's plane, in the space of the object's parent.</summary>
	bool ToParentSpace(Vector2 screen, out Vector3 local)
	{
		local = Vector3.zero;
		Camera cam = (mTouch != null && mTouch.pressedCam != null) ? mTouch.pressedCam : UICamera.FindCameraForLayer(gameObject.layer);
		if (cam == null) return false;

		Vector3 v = new Vector3(screen.x, screen.y, cam.WorldToScreenPoint(mTrans.position).z);
		Vector3 world = cam.ScreenToWorldPoint(v);
		Transform parent = mTrans.parent;
		local = parent != null ? parent.InverseTransformPoint(world) : world;
		return true;
	}
}

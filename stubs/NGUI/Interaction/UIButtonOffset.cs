// Stand-in for the UI toolkit (NGUI): UIButtonOffset, which moves its target by an offset while
// hovered or pressed. The move is instant.
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = Vector3.zero;
	public Vector3 pressed = new Vector3(0f, -2f);
	public float duration = 0.2f;

	Vector3 mPos;
	bool mStarted = false;

	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			if (tweenTarget == null) tweenTarget = transform;
			mPos = tweenTarget.localPosition;
		}
	}

	/// <summary>The target was moved to another parent: its resting position is read again.</summary>
	public void ParentHasChanged()
	{
		mStarted = false;
		Start();
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null) tweenTarget.localPosition = mPos;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		tweenTarget.localPosition = isPressed ? mPos + pressed :
			(UICamera.IsHighlighted(gameObject) ? mPos + hover : mPos);
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		tweenTarget.localPosition = isOver ? mPos + hover : mPos;
	}

	void OnDragOut()
	{
		if (!enabled) return;
		if (!mStarted) Start();
		tweenTarget.localPosition = mPos;
	}
}

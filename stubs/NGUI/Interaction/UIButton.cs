// Stand-in for the UI toolkit (NGUI): UIButton. A click (the "OnClick" message that UICamera
// sends, or a direct call) runs the onClick delegates when the button is enabled; when the button
// is marked unavailable the click plays the unavailable tweens and runs onUnavailableClick and
// on_unavailable_button_click instead. UIButton.current is the button whose delegates run.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>The button whose click delegates are running.</summary>
	public static UIButton current;

	/// <summary>Raised when an unavailable button is clicked (UIButton.current is that button).</summary>
	public static event Action on_unavailable_button_click;

	static Transform s_current_transform;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Delegates run instead of onClick while the button is unavailable.</summary>
	public List<EventDelegate> onUnavailableClick = new List<EventDelegate>();

	/// <summary>Tweens played when the button is clicked while unavailable.</summary>
	public List<UITweener> unavailableTweens = new List<UITweener>();

	[SerializeField] Transform m_flyoff_origin;

	bool m_is_available = true;

	/// <summary>The transform of the button whose click ran last.</summary>
	public static Transform CurrentTransform { get { return current != null ? current.transform : s_current_transform; } }

	/// <summary>Whether a click runs onClick (true) or the unavailable reaction (false).</summary>
	public bool IsAvailable
	{
		get { return m_is_available; }
		set { m_is_available = value; }
	}

	/// <summary>Availability saved before the button was made unavailable for DisableRequests.</summary>
	public bool? WasAvailable { get; set; }

	/// <summary>The objects that asked for the button to be unavailable.</summary>
	public List<GameObject> DisableRequests { get; set; }

	/// <summary>Where flyoff texts about this button start: the flyoff origin, or the button.</summary>
	public Transform FlyoffOrigin { get { return m_flyoff_origin != null ? m_flyoff_origin : transform; } }

	/// <summary>Whether the button is active and inside the view of the camera that draws its layer.</summary>
	public bool IsOnScreen
	{
		get
		{
			if (!gameObject.activeInHierarchy) return false;
			Camera cam = UICamera.FindCameraForLayer(gameObject.layer);
			if (cam == null) return true;
			Vector3 v = cam.WorldToViewportPoint(transform.position);
			return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		}
	}

	/// <summary>Enabled, and its collider (if it has one) enabled.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			if (col != null) return col.enabled;
			Collider2D c2d = GetComponent<Collider2D>();
			if (c2d != null) return c2d.enabled;
			return true;
		}
		set
		{
			if (isEnabled != value)
			{
				Collider col = GetComponent<Collider>();
				Collider2D c2d = GetComponent<Collider2D>();
				if (col != null) col.enabled = value;
				else if (c2d != null) c2d.enabled = value;
				else enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
		}
	}

	/// <summary>Plays the unavailable tweens from their beginning.</summary>
	public void play_tweens_unavailable()
	{
		NGUITools.play_tweens(unavailableTweens, true, true);
	}

	protected override void OnEnable()
	{
		if (isEnabled) base.OnEnable();
		else SetState(State.Disabled, true);
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled && UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
		{
			current = this;
			s_current_transform = transform;
			if (m_is_available)
			{
				EventDelegate.Execute(onClick);
			}
			else
			{
				play_tweens_unavailable();
				EventDelegate.Execute(onUnavailableClick);
				if (on_unavailable_button_click != null) on_unavailable_button_click();
			}
			current = null;
		}
	}
}

// Stand-in for the UI toolkit (NGUI): UIDragScrollView, which passes presses and drags on its
// object to the scroll view above it while it is available.
using System.Collections.Generic;
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	[System.NonSerialized] bool m_is_available = true;

	/// <summary>Whether presses and drags reach the scroll view.</summary>
	public bool IsAvailable
	{
		get { return m_is_available; }
		set { m_is_available = value; }
	}

	/// <summary>Availability saved before it was made unavailable for DisableRequests.</summary>
	public bool? WasAvailable { get; set; }

	/// <summary>The objects that asked for it to be unavailable.</summary>
	public List<GameObject> DisableRequests { get; set; }

	void OnEnable()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(transform);
	}

	void OnPress(bool pressed)
	{
		if (!m_is_available || scrollView == null || !enabled || !gameObject.activeInHierarchy) return;
		scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (!m_is_available || scrollView == null || !enabled || !gameObject.activeInHierarchy) return;
		scrollView.Drag();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the screen touches once a frame and reports them to listeners as a list of
/// TouchResults; frames without touches report nothing. Adding a listener creates the manager.
/// </summary>
public class InputManager : MonoBehaviourSingleton<InputManager>
{
	private static Action<List<TouchResult>> s_on_touch_result = null;

	public static event Action<List<TouchResult>> OnTouchResultEvent
	{
		add
		{
			// Getting Instance creates the manager if there is none, so touches are read from now
			// on.
			if (Instance != null)
			{
				s_on_touch_result += value;
			}
		}
		remove
		{
			s_on_touch_result -= value;
		}
	}

	/// <summary>
	/// Layers that touch raycasts leave out.
	/// </summary>
	public int IgnoredLayerMask
	{
		get { return m_ignored_layer_mask; }
		set { m_ignored_layer_mask = value; }
	}

	[SerializeField]
	private int m_ignored_layer_mask = 0;

	private void Update()
	{
		if (Input.touchCount == 0)
		{
			return;
		}

		// A new list each frame, so a listener may keep the one it was given.
		List<TouchResult> touch_results = new List<TouchResult>(Input.touchCount);
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			touch_results.Add(new TouchResult(touch.phase, touch.position));
		}

		if (s_on_touch_result != null)
		{
			s_on_touch_result(touch_results);
		}
	}
}

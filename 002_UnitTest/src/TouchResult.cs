using UnityEngine;

/// <summary>
/// One touch as InputManager reports it to its listeners: the phase and where on the screen it
/// is.
/// </summary>
public class TouchResult
{
	public TouchResult(TouchPhase phase, Vector2 screen_touch_position)
	{
		Phase = phase;
		ScreenTouchPosition = screen_touch_position;
	}

	public TouchPhase Phase { get; private set; }
	public Vector2 ScreenTouchPosition { get; private set; }
}

/*
 * Polls input once per frame and reduces it to a single InputState for the first touch or the left
 * mouse button, published through static properties. In the editor the state comes from the mouse,
 * and Hold versus Drag depends on how far the pointer has moved in world space since the press. On
 * devices it comes directly from the first touch's phase. Update also turns key releases into
 * back, menu and enter events on Android and in the editor, tracks how long input has been idle,
 * and raises on_input_changed_event only on frames where the state differs from the previous
 * frame.
 */
using System;
using UnityEngine;

public class InputHandler : ManagerSingleton<InputHandler>
{
	const float DRAG_THRESHOLD = 0.018f;
	const float SWIPE_THRESHOLD = 0.054f;
	const float SWIPE_BLEED_PER_SEC = 160.0f;
	
	static InputState s_previous_state = InputState.None;

    public static event Action on_input_back_button_event;

    public static event Action on_input_menu_button_event;

    public static event Action on_input_enter_button_event;

    public static event Action<InputState, InputState> on_input_changed_event;

	public static Vector2 WorldPoint { get; private set; }
	// Get the current state of input
	public static InputState InputState { get; private set; }

	public static float IdleTime { get; private set; }

	InputState get_input_editor()
	{
	    if (Input.GetMouseButtonDown(0))
		{
			// The press position is recorded only here, so later Hold/Drag checks measure distance
			// from where the button went down, not from the previous frame.
			WorldPoint = this.get_world_point();
			return InputState.NewTouch;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			return InputState.Release;
		}
	    else if (Input.GetMouseButton(0))
		{
			// Check to see if the mouse has moved over a DRAG_THRESHOLD
			Vector2 world_point = this.get_world_point();
			float diff = (world_point - WorldPoint).magnitude;

			return diff >= DRAG_THRESHOLD ? InputState.Drag : InputState.Hold;
		}

		return InputState.None;
	}
	InputState get_input_device()
	{
		if (Input.touchCount == 0)
		{
			return InputState.None;
		}
		
		Touch touch = Input.GetTouch(0);
		switch (touch.phase)
		{
		case TouchPhase.Began:
			return InputState.NewTouch;
			
		case TouchPhase.Ended:
			return InputState.Release;
			
		case TouchPhase.Moved:
			return InputState.Drag;
			
		case TouchPhase.Stationary:
			return InputState.Hold;

		default:
			// Canceled and any other phase map to None, not Release.
			return InputState.None;
		}
	}
	Vector3 get_world_point()
	{
		if (Input.touchCount == 0)
		{
			// With no touches, a device build gets Vector3.zero. Callers store the result as a
			// Vector2, which drops z.
			return Application.isEditor ? Main.Camera.ScreenToWorldPoint(Input.mousePosition) : Vector3.zero;
		}
		
		Touch touch = Input.GetTouch(0);
        return Main.Camera.ScreenToWorldPoint(touch.position);
	}
	void Update()
	{
        if (Application.platform == RuntimePlatform.Android || Application.isEditor)
        {
            if (InputHandler.on_input_back_button_event != null && Input.GetKeyUp(KeyCode.Escape))
            {
                InputHandler.on_input_back_button_event();
            }

            if (InputHandler.on_input_menu_button_event != null)
            {
                if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.RightControl))
                {
                    InputHandler.on_input_menu_button_event();
                }
            }

            if (InputHandler.on_input_enter_button_event != null)
            {
                if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
                {
                    InputHandler.on_input_enter_button_event();
                }
            }

            if (Input.GetKeyUp(KeyCode.F12))
            {
                ScreenCapture.CaptureScreenshot("Screenshot.png", 4);
            }

            if (DebugManager.IsDebugBuild && Application.isEditor)
            {
                // Control and P must both go down in the same frame, because GetKeyDown is true
                // only on the frame a key is pressed.
                if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.P))
                    {
                        UnityEngine.Debug.Break();
                    }
                }
            }
        }

		// Update input state
		s_previous_state = InputState;

		if (Main.IsPaused)
		{
			// While paused the state is forced to None, so idle time keeps growing and a held
			// touch is reported as a change to None.
			InputState = InputState.None;
		}
		else
		{
			InputState = Application.isEditor ? this.get_input_editor() : this.get_input_device();
		}

		if (InputState == InputState.None)
		{
			IdleTime += Time.deltaTime;
		}
		else
		{
			IdleTime = 0.0f;
		}
		
		// Bail out if the input state hasn't changed
		if (s_previous_state == InputState)
		{
			return;
		}

        if (InputHandler.on_input_changed_event != null)
        {
            InputHandler.on_input_changed_event(s_previous_state, InputState);
        }
	}
}

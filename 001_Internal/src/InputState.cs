/// <summary>
/// Touch input states with implicit values, None 0 to Release 5.
/// </summary>
public enum InputState
{
	None,
	NewTouch,
	Hold,
	Drag,
	SwipeRelease,
	Release
}

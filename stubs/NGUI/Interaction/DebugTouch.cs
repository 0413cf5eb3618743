// Stand-in for the UI toolkit (NGUI): DebugTouch, a simulated touch that UICamera takes as its
// input while UICamera.DebugTouch is set: Began presses where it is, Moved drags, Ended releases
// (and clicks when released on what was pressed); after Ended UICamera clears DebugTouch.
using UnityEngine;

public class DebugTouch
{
	public int fingerId = 0;
	public Vector2 position;
	public TouchPhase phase = TouchPhase.Began;
}

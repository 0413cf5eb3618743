/*
 * Animation event target that vibrates the handheld device, but only while Main.VibrationOn is
 * true.
 */
using UnityEngine;

public class AnimEventHandheldVibrate : MonoBehaviour
{
	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	public void handheld_vibrate()
	{
		if (Main.VibrationOn == false)
			return;

		Handheld.Vibrate();
	}

	#endregion
}

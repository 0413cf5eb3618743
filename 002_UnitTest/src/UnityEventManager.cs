using System;
using UnityEngine;

/// <summary>
/// Passes the engine's frame update to listeners that are not components, with the frame's
/// delta time in seconds.
/// </summary>
public class UnityEventManager : MonoBehaviourSingleton<UnityEventManager>
{
	public event Action<float> on_unity_update_event;

	private void Update()
	{
		if (on_unity_update_event != null)
		{
			on_unity_update_event(Time.deltaTime);
		}
	}
}

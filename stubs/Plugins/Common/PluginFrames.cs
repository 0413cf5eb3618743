// Part of the vendor stand-ins (not an SDK): runs the callbacks that a stand-in SDK delivers later
// on the next engine frame (or once some seconds of game time have passed), from the Update of a
// hidden host object kept across scene loads, as the SDKs' native parts post their results back to
// the engine.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginFrames : MonoBehaviour
{
	private static PluginFrames s_host;
	private static readonly List<Action> s_pending = new List<Action>();

	internal static void next_frame(Action action)
	{
		s_pending.Add(action);
		if (s_host == null)
		{
			var host = new GameObject("PluginFrames");
			UnityEngine.Object.DontDestroyOnLoad(host);
			s_host = host.AddComponent<PluginFrames>();
		}
	}

	internal static void after(float seconds, Action action)
	{
		float due = Time.time + seconds;
		Action wait = null;
		wait = () => { if (Time.time < due) next_frame(wait); else action(); };
		next_frame(wait);
	}

	private void Update()
	{
		if (s_pending.Count == 0)
		{
			return;
		}

		Action[] actions = s_pending.ToArray();
		s_pending.Clear();
		foreach (Action action in actions)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}

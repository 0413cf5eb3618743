/*
 * Tracks a timed state against Unity's Time.time. begin sets the duration and start time, and tick
 * recomputes elapsed time, remaining time and the progress fraction t. IsDone holds once no time
 * remains. t is not clamped, so it passes 1 after the end and is negative before a delayed start.
 */
using System;
using UnityEngine;

[Serializable]
public class StateTimer
{
	public StateTimer()
	{
	}

	public float Duration;

	public float InverseDuration;

	public float TimeBegin;

	public float TimeElapsed;

	public float TimeRemaining;

	public float t;

	public bool IsDone
	{
		get
		{
			return this.TimeRemaining <= 0f;
		}
	}

	/// <summary>
	/// A positive time_begin_offset delays the start. Example: offset 2 and duration 4 give elapsed
	/// -2 and remaining 6, and tick returns negative t for the first 2 seconds. A null timer is
	/// created through the ref argument.
	/// </summary>
	public static void begin(ref StateTimer timer, float duration, float time_begin_offset = 0f)
	{
		if (timer == null)
		{
			timer = new StateTimer();
		}
		timer.Duration = duration;
		// The reciprocal is kept so that tick can multiply instead of divide.
		timer.InverseDuration = 1f / duration;
		timer.TimeBegin = Time.time + time_begin_offset;
		timer.TimeElapsed = -time_begin_offset;
		timer.TimeRemaining = duration - timer.TimeElapsed;
	}

	/// <summary>
	/// Forces the finished state when skip is true and passes skip through, so a caller can use it inside a
	/// condition.
	/// </summary>
	public bool process_skip(bool skip)
	{
		if (skip)
		{
			this.TimeElapsed = this.Duration;
			this.TimeRemaining = 0f;
			this.t = 1f;
		}
		return skip;
	}

	public float tick(float duration)
	{
		return this.tick();
	}

	/// <summary>
	/// Recomputes every value from Time.time and TimeBegin on each call, so it can be called as
	/// often or as rarely as needed without drift.
	/// </summary>
	public float tick()
	{
		this.TimeElapsed = Time.time - this.TimeBegin;
		this.TimeRemaining = this.Duration - this.TimeElapsed;
		this.t = this.InverseDuration * this.TimeElapsed;
		return this.t;
	}
}

using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Time constants, shared yield instructions and the coroutine helpers used by the behaviours and
/// managers. Every coroutine is started through a Coroutine handle held by the caller: a start
/// stops the routine the handle still holds, so one handle never runs twice at once.
/// </summary>
public static class TimeHelper
{
	#region Constants
	public const double SECONDS_IN_MINUTE = 60d;
	public const double SECONDS_IN_HOUR = 3600d;
	public const double SECONDS_IN_DAY = 86400d;
	public const double SECONDS_IN_WEEK = 604800d;
	public const double SECONDS_IN_YEAR = 31536000d;

	public const float ONE_TENTH = 0.1f;

	/// <summary>
	/// The date that stands for "not set". It lies in the past, so a wait until it is already over.
	/// </summary>
	public static readonly DateTime DEFAULT_DATE = DateTimeUtilities.UNIX_EPOCH;
	public static readonly TimeSpan DEFAULT_TIME_SPAN = TimeSpan.Zero;

	public static readonly YieldInstruction WAIT_FOR_DECISECOND = new WaitForSeconds(0.1f);
	public static readonly YieldInstruction WAIT_FOR_HALF_SECOND = new WaitForSeconds(0.5f);
	public static readonly YieldInstruction WAIT_FOR_SECOND = new WaitForSeconds(1f);
	public static readonly YieldInstruction WAIT_FOR_SECONDS_02 = new WaitForSeconds(2f);
	public static readonly YieldInstruction WAIT_FOR_SECONDS_05 = new WaitForSeconds(5f);
	public static readonly YieldInstruction WAIT_FOR_SECONDS_10 = new WaitForSeconds(10f);
	public static readonly YieldInstruction WAIT_FOR_MINUTE = new WaitForSeconds(60f);
	#endregion

	#region Dates
	/// <summary>
	/// Reads a date as the server and the AB variables write it, taken as UTC. Text that does not
	/// parse gives DEFAULT_DATE.
	/// </summary>
	public static DateTime get_date(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return DEFAULT_DATE;
		}

		DateTime date;
		if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
		{
			return date;
		}

		return DEFAULT_DATE;
	}

	public static DateTime get_date(ABVariable<string> abv)
	{
		return (abv == null) ? DEFAULT_DATE : get_date(abv.Value);
	}

	/// <summary>
	/// True when every date is at or after the one before it.
	/// </summary>
	public static bool is_consecutive(params DateTime[] dates)
	{
		for (int i = 1; i < dates.Length; i++)
		{
			if (dates[i] < dates[i - 1])
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Short date and long time, written the same on every device (the text is also used in save
	/// keys).
	/// </summary>
	public static string to_short_long_string(DateTime date)
	{
		return date.ToString("d", CultureInfo.InvariantCulture) + " " + date.ToString("T", CultureInfo.InvariantCulture);
	}
	#endregion

	#region Yields
	public static YieldInstruction get_yield(float seconds)
	{
		return new WaitForSeconds(seconds);
	}

	public static YieldInstruction get_yield(double seconds)
	{
		return new WaitForSeconds((float)seconds);
	}
	#endregion

	#region Coroutines
	/// <summary>
	/// Stops the routine the handle holds, then starts the new one and keeps it in the handle. A
	/// script that is missing or inactive cannot run coroutines, so the handle is left empty.
	/// </summary>
	public static Coroutine start_coroutine<T>(this T script, IEnumerator routine, ref Coroutine coroutine) where T : MonoBehaviour
	{
		stop_coroutine<T>(script, ref coroutine);

		if (script == null || routine == null || !script.gameObject.activeInHierarchy)
		{
			return null;
		}

		coroutine = script.StartCoroutine(routine);
		return coroutine;
	}

	public static void stop_coroutine<T>(this T script, ref Coroutine coroutine) where T : MonoBehaviour
	{
		if (coroutine != null && script != null)
		{
			script.StopCoroutine(coroutine);
		}

		coroutine = null;
	}

	/// <summary>
	/// Stops every routine on the script, then lets a CoroutineBehaviour clear the handles it keeps.
	/// </summary>
	public static void stop_all_coroutines<T>(this T script) where T : MonoBehaviour
	{
		if (script == null)
		{
			return;
		}

		script.StopAllCoroutines();

		CoroutineBehaviour behaviour = script as CoroutineBehaviour;
		if (behaviour != null)
		{
			behaviour.on_stop_all_coroutines();
		}
	}

	/// <summary>
	/// Calls the action after the delay (on the next frame when there is none), or at the end of
	/// that frame; GameHelper runs the wait.
	/// </summary>
	public static Coroutine wait_to_call<T>(this T script, Action action, ref Coroutine coroutine, float delay = 0f, bool end_of_frame = false) where T : MonoBehaviour
	{
		stop_coroutine<T>(script, ref coroutine);

		coroutine = GameHelper.wait_to_call(script, action, delay, end_of_frame);
		return coroutine;
	}

	/// <summary>
	/// Like wait_to_call, but the delay only runs down while the game is not paused.
	/// </summary>
	public static Coroutine wait_while_paused<T>(this T script, Action action, ref Coroutine coroutine, float delay = 0f) where T : MonoBehaviour
	{
		return start_coroutine<T>(script, wait_while_paused_routine(action, delay), ref coroutine);
	}

	private static IEnumerator wait_while_paused_routine(Action action, float delay)
	{
		float elapsed = 0f;

		do
		{
			yield return null;

			if (!Main.IsPaused)
			{
				elapsed += Time.deltaTime;
			}
		}
		while (elapsed < delay || Main.IsPaused);

		if (action != null)
		{
			action();
		}
	}
	#endregion
}

/*
 * Plays a choreography along bezier paths again and again, with a random pause before each run.
 * OnEnable starts the delay coroutine, which calls play(). play() resets the shared options and
 * subscribes on_bezier_finished to their finished event, and that handler starts the delay again.
 * m_coroutine_play holds the running delay and is cleared when it ends or when all coroutines are
 * stopped.
 */
using System.Collections;
using UnityEngine;

public class AnimBase : CoroutineBehaviour
{
	[SerializeField] protected Choreography m_choreography;
	[SerializeField, Range(1f, 10f)] private float m_delay_min = 1f;
	[SerializeField, Range(1f, 10f)] private float m_delay_max = 1f;

	private BezierPath.Options m_bezier_options = new BezierPath.Options();
	private Coroutine m_coroutine_play;

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_play = null;
	}

	// PROTECTED METHODS
	// ________________________________________________________________
	#region PROTECTED METHODS

	protected virtual void play()
	{
		m_bezier_options.reset();
		m_bezier_options.OnFinishedEvent += this.on_bezier_finished;
		m_choreography.play(m_bezier_options);
	}

	#endregion

	// PRIVATE METHODS
	// ________________________________________________________________
	#region PRIVATE METHODS

	private IEnumerator play_coroutine()
	{
		// The pause is drawn from Random.Range between m_delay_min and m_delay_max. With both left
		// at 1 it is always 1.
		yield return TimeHelper.get_yield(UnityEngine.Random.Range(m_delay_min, m_delay_max));

		play();

		m_coroutine_play = null;
	}

	#endregion

	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	private void on_bezier_finished()
	{
		TimeHelper.start_coroutine(this, play_coroutine(), ref m_coroutine_play);
	}

	private void OnEnable()
	{
		TimeHelper.start_coroutine(this, play_coroutine(), ref m_coroutine_play);
	}

	#endregion
}

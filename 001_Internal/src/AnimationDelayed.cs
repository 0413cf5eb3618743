/*
 * Plays an Animation after a random delay each time the object is enabled. With m_random_repeat
 * set, it replays the clip again and again, drawing a new delay before each run.
 */
using System;
using UnityEngine;

public class AnimationDelayed : CoroutineBehaviour
{
	public Animation Animation { get { return m_animation; } }
	[SerializeField] private Animation m_animation;
	[SerializeField] private float m_delay_min;
	[SerializeField] private float m_delay_max;
	[SerializeField] private bool m_random_repeat;

	private Coroutine m_wait_to_play;
	private Coroutine m_wait_to_play_animation;

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_wait_to_play = null;
		m_wait_to_play_animation = null;
	}

	private void play_delayed_animation()
	{
		if (m_animation == null || m_animation.clip == null)
			return;

		// Setting both delays to 0 turns the component off entirely.
		if (m_delay_min == 0f && m_delay_max == 0f)
			return;

		UIHelper.reset(m_animation);

		var delay = UnityEngine.Random.Range(m_delay_min, m_delay_max);
		// Example: with a delay range of 1 to 3, a draw of 2.2 plays the clip at 2.2. A 1.5-long
		// clip then schedules the next cycle at 3.7, once that run has ended.
		TimeHelper.wait_to_call(this, this.on_wait_to_play, ref m_wait_to_play, delay);

		if (m_random_repeat == true)
		{
			// Once wrap mode keeps the clip from looping on its own between scheduled replays.
			m_animation.wrapMode = WrapMode.Once;
			TimeHelper.wait_to_call(this, this.on_wait_to_play_delayed_animation, ref m_wait_to_play_animation, delay + m_animation.clip.length);
		}
	}

	// PRIVATE METHODS
	// ________________________________________________________________
	#region PRIVATE METHODS

	private void on_wait_to_play()
	{
		m_wait_to_play = null;
		m_animation.Play();
	}

	private void on_wait_to_play_delayed_animation()
	{
		m_wait_to_play_animation = null;
		this.play_delayed_animation();
	}

	#endregion

	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	void OnEnable()
	{
		play_delayed_animation();
	}

	#endregion
}

/*
 * Shows the countdown and bonus text of the active timed lucky event, with a panel that expands
 * and collapses. On show it sets the effect label by event type and the timer, then runs
 * expand_coroutine. That coroutine plays the expand tweens forward, counts m_expand_time down each
 * frame and then plays them back. Clicking cuts a running expansion short or starts a new one. The
 * toast dismisses itself when the event completes or expires.
 */
using System.Collections;
using UnityEngine;

public class ToastLuckyEventTimer : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastPremiumSubscriptionOffer::TimeDismissed";

	public override float SecondsActive
	{
		// The toast stays active one second past the event's remaining time; for example, 59.4 s
		// left gives 60.4 s.
		get { return (float)LuckyEventManager.ActiveTimedEvent.SecondsRemaining + 1f; }
	}

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private UILabel m_label_timer;
	[SerializeField] private UILabel m_label_effect;
	[SerializeField] private UITweener[] m_tweens_expand;
	[SerializeField] private float m_expand_duration = 1f;

	private Coroutine m_coroutine_expand;
	/// <summary>
	/// Seconds the panel stays expanded; a value at or below zero means no expansion is running.
	/// </summary>
	private float m_expand_time;

	public override void on_click()
	{
		if (m_expand_time > 0f)
		{
			// A small positive value lets the coroutine loop subtract one frame's delta, drop to
			// zero or below and collapse on the next frame.
			m_expand_time = 0.01f;
		}
		else
		{
			// Starts a fresh expansion for the full configured duration.
			m_expand_time = m_expand_duration;
			this.start_coroutine(expand_coroutine(), ref m_coroutine_expand);
		}
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		return LuckyEventManager.ActiveSecondsRemaining > 0d;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// The stored handle is cleared because base has just stopped the coroutine it refers to.
		m_coroutine_expand = null;
	}

	/// <summary>
	/// Only the timer label is restarted; the effect label and expansion keep their state.
	/// </summary>
	public override void refresh()
	{
		// Update timer
		start_timer(m_label_timer);
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
		LuckyEventManager.on_lucky_event_expired_event  += on_lucky_event_expired_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		LuckyEventManager.on_lucky_event_complete_event -= on_lucky_event_complete_listener;
		LuckyEventManager.on_lucky_event_expired_event  -= on_lucky_event_expired_listener;
	}

	protected override double get_timer_seconds(UILabel label)
	{
		return LuckyEventManager.ActiveSecondsRemaining;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Check for timed service item
		var timed_event = LuckyEventManager.ActiveTimedEvent;

		// With no event, or one already at zero, the labels and expansion are left untouched.
		if (timed_event == null || timed_event.SecondsRemaining <= 0d)
		{
			return;
		}

		// Check for id
		switch (timed_event.LuckyEventType)
		{
			case LuckyEventType.MergeComboXP:
			    // The coefficient is truncated to an int and passed as a double to the localized
			    // phrase; other event types leave the effect label unchanged.
			    UIHelper.set_loc(m_label_effect, "PHRASE_BONUS_XP", (double)timed_event.Coefficient.to_int());
				break;
			case LuckyEventType.ProfitPerAnimal:
			    UIHelper.set_loc(m_label_effect, "PHRASE_BONUS_PROFIT", (double)timed_event.Coefficient.to_int());
				break;
		}

		// Reset
		m_expand_time = m_expand_duration;

		// Update timer
		UIHelper.set_timer(m_label_timer, timed_event.SecondsRemaining);

		// Play tweens
		this.start_coroutine(expand_coroutine(), ref m_coroutine_expand);
	}

	protected override float play_tweens_dismiss(bool is_skipped)
	{
		// Check for skip
		if (is_skipped)
		{
			// A skipped dismissal forces the value to zero, so no collapse tween plays and no
			// delay is returned.
			m_expand_time = 0f;
		}

		// Check for expanding
		if (m_expand_time <= 0f)
		{
			return 0f;
		}

		// Reset
		m_expand_time = 0f;

		// Play
		return UIHelper.play(m_tweens_expand);
	}

	protected override void stop_tweens()
	{
		base.stop_tweens();

		GameHelper.set_enabled(m_tweens_expand, false);
	}

	#region Coroutines

	/// <summary>
	/// For example, with a duration of 1 at 60 fps the loop runs about 60 frames after the opening
	/// delay, and then collapses.
	/// </summary>
	private IEnumerator expand_coroutine()
	{
		// Store tween
		var delay = UIHelper.play(m_tweens_expand, true);

		// Wait at least once
		yield return TimeHelper.get_yield(delay);

		// Check for expansion
		while (m_expand_time > 0f)
		{
			yield return null;

			// Update
			m_expand_time -= Time.deltaTime;
		}

		// Collapse
		UIHelper.play(m_tweens_expand, false);
		yield break;
	}

	#endregion

	#region Listeners

	/// <summary>
	/// Completion and expiry both dismiss without skipping, so play_tweens_dismiss may still play
	/// the collapse.
	/// </summary>
	private void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event)
	{
		// Dismiss
		dismiss(false);
	}

	private void on_lucky_event_expired_listener(LuckyEvent lucky_event)
	{
		// Dismiss
		dismiss(false);
	}

	#endregion
}

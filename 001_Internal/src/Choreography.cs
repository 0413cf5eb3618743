using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a pooled flyoff: after the show delay it sets the text, plays the tweens and sends the
/// target along the bezier path. When the path ends, or the choreography is skipped, the bezier
/// finished event fires and on_finished runs once.
/// </summary>
public class Choreography : ResourceBase
{
	/// <summary>
	/// The settings of one play. play copies them, so one Options object can be reset and filled
	/// again for the next flyoff at once.
	/// </summary>
	public class Options
	{
		public BezierPath.Options BezierOptions = new BezierPath.Options();
		public float ShowDelay;
		public string Text;

		public void copy(Options other)
		{
			if (other == this) { return; }

			BezierOptions.copy(other.BezierOptions);
			ShowDelay = other.ShowDelay;
			Text = other.Text;
		}

		/// <summary>
		/// Clears the bezier handlers and every setting.
		/// </summary>
		public void reset()
		{
			BezierOptions.reset();
			ShowDelay = 0f;
			Text = null;
		}
	}

	[SerializeField]
	protected BezierPath m_bezier;
	[SerializeField]
	protected UILabel m_label;
	[SerializeField]
	protected UITweener[] m_tweens;

	private readonly Options m_options = new Options();
	private Coroutine m_coroutine_play;
	private bool m_is_playing;

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_play = null;
	}

	/// <summary>
	/// The length of one play without its show delay: the bezier path or the longest tween,
	/// whichever is longer.
	/// </summary>
	public float calculate_duration()
	{
		float duration = (m_bezier != null) ? m_bezier.Duration : 0f;
		return Mathf.Max(duration, UIHelper.get_duration(m_tweens));
	}

	public virtual void play(Options options)
	{
		m_options.copy(options);

		// Removing first keeps the handlers from being added twice when a play interrupts another.
		remove_listeners();
		m_is_playing = true;
		add_listeners();

		TimeHelper.start_coroutine(this, play_coroutine(), ref m_coroutine_play);
	}

	/// <summary>
	/// Plays the path alone, with no delay and no text.
	/// </summary>
	public void play(BezierPath.Options bezier_options)
	{
		m_options.reset();
		m_options.BezierOptions.copy(bezier_options);
		play(m_options);
	}

	/// <summary>
	/// Ends the play at once: the target jumps to the end of its path and the finished handlers
	/// run, as if the play had ended.
	/// </summary>
	public void skip()
	{
		if (!m_is_playing)
		{
			return;
		}

		TimeHelper.stop_coroutine(this, ref m_coroutine_play);

		if (m_bezier != null && m_bezier.Playing)
		{
			// The bezier fires its finished event, which reaches on_bezier_finished.
			m_bezier.skip();
		}
		else
		{
			m_options.BezierOptions.execute_on_finished_event();
			on_finished();
		}
	}

	protected virtual void add_listeners()
	{
	}

	protected virtual void remove_listeners()
	{
	}

	/// <summary>
	/// Returns false when the play had already finished, so a finish is handled only once.
	/// </summary>
	protected virtual bool on_finished()
	{
		if (!m_is_playing)
		{
			return false;
		}

		m_is_playing = false;
		remove_listeners();
		m_options.reset();

		return true;
	}

	private void on_bezier_finished()
	{
		on_finished();
	}

	private IEnumerator play_coroutine()
	{
		if (m_options.ShowDelay > 0f)
		{
			yield return TimeHelper.get_yield(m_options.ShowDelay);
		}

		if (m_label != null && m_options.Text != null)
		{
			m_label.set_value(m_options.Text);
		}

		UIHelper.play(m_tweens, true, true);

		if (m_bezier != null)
		{
			m_options.BezierOptions.OnFinishedEvent += on_bezier_finished;
			m_bezier.play(m_options.BezierOptions);
		}
		else
		{
			m_options.BezierOptions.execute_on_play_event();
			yield return TimeHelper.get_yield(calculate_duration());
			m_options.BezierOptions.execute_on_finished_event();
			on_finished();
		}

		m_coroutine_play = null;
	}
}

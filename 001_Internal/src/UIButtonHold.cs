/*
 * Extends UIButton so that it raises separate press, hold, release and drag-out events instead of
 * click events. A press starts a coroutine that fires the hold events after m_duration_hold
 * seconds unless a release, drag-out or disable stops it first. The flags m_has_been_pressed and
 * m_has_dragged_out make release fire only for a press that began here and never left the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonHold : UIButton
{
	[SerializeField]
	private float m_duration_hold;
	[SerializeField]
	private List<EventDelegate> m_on_hold_events;
	[SerializeField]
	private List<EventDelegate> m_on_press_events;
	[SerializeField]
	private List<EventDelegate> m_on_release_events;
	[SerializeField]
	private List<EventDelegate> m_on_drag_out_events;

	private Coroutine m_coroutine_hold;
	private bool m_has_dragged_out;
	private bool m_has_been_pressed;

	public List<EventDelegate> OnHoldEvents { get { return m_on_hold_events; } }
	public List<EventDelegate> OnPressEvents { get { return m_on_press_events; } }
	public List<EventDelegate> OnReleaseEvents { get { return m_on_release_events; } }
	public List<EventDelegate> OnDragOutEvents { get { return m_on_drag_out_events; } }

	protected override void OnClick()
	{
		// since we hold, do not allow the base to execute the OnClick events
	}

	protected override void OnPress(bool is_pressed)
	{
		base.OnPress(is_pressed);

		if (m_coroutine_hold != null)
		{
			StopCoroutine(m_coroutine_hold);
			m_coroutine_hold = null;
		}

		// While UIButton.current is set, another button's delegates are running, so a press or
		// release that arrives then is ignored. Only a press is blocked by being disabled; a
		// release on a disabled button still goes through.
		if (UIButton.current != null || (is_pressed && !this.isEnabled))
		{
			return;
		}
		
		if (is_pressed)
		{
			if (this.IsAvailable)
			{
				m_has_been_pressed = true;
				m_has_dragged_out = false;

				execute_delegates(m_on_press_events);

				// With a hold duration of zero or less, the coroutine fires the hold events during
				// this StartCoroutine call, right after the press events.
				m_coroutine_hold = StartCoroutine(hold_coroutine());
			}
			else
			{
				// An unavailable press never sets m_has_been_pressed, so the release that follows
				// fires nothing.
				NGUITools.play_tweens(unavailableTweens, true, true);
				execute_delegates(onUnavailableClick);
			}
		}
		else if (m_has_been_pressed && !m_has_dragged_out)
		{
			m_has_been_pressed = false;

			execute_delegates(m_on_release_events);
		}
	}

	protected override void OnDragOut()
	{
		if (m_coroutine_hold != null)
		{
			StopCoroutine(m_coroutine_hold);
			m_coroutine_hold = null;
		}

		if (m_has_been_pressed)
		{
			// Marking the drag-out keeps the later OnPress(false) from firing release events.
			m_has_dragged_out = true;

			execute_delegates(m_on_drag_out_events);
		}

		base.OnDragOut();
	}

	/// <summary>
	/// A button disabled mid-press still fires release, so listeners paired with press are not left
	/// hanging. Unity does not stop coroutines when only the component is disabled, so the pending hold is stopped here.
	/// </summary>
	protected override void OnDisable()
	{
		if (m_has_been_pressed && !m_has_dragged_out)
		{
			execute_delegates(m_on_release_events);
		}

		m_has_dragged_out = false;
		m_has_been_pressed = false;
		if (m_coroutine_hold != null)
		{
			StopCoroutine(m_coroutine_hold);
		}
		m_coroutine_hold = null;

		base.OnDisable();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_has_dragged_out = false;
		m_has_been_pressed = false;
		m_coroutine_hold = null;
	}

	private void execute_delegates(List<EventDelegate> events)
	{
		// current is reset to null rather than to its earlier value, and while it is set OnPress
		// returns early.
		UIButton.current = this;
		EventDelegate.Execute(events);
		UIButton.current = null;
	}

	private IEnumerator hold_coroutine()
	{
		// The hold is timed with Time.time, so it scales with Time.timeScale. For example, a press
		// at 10.0 with a 0.5 duration fires hold events on the first frame where Time.time is at
		// least 10.5.
		float hold_end = Time.time + m_duration_hold;

		while (Time.time < hold_end)
		{
			yield return null;
		}
		
		execute_delegates(m_on_hold_events);

		// Clearing the handle lets a later release skip StopCoroutine. Release events still fire
		// after a completed hold.
		m_coroutine_hold = null;
	}
}

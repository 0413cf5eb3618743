/*
 * Announces a pending lucky event. It is relevant whenever a pending type other than Invalid
 * exists or a wait still runs. Clicking opens the lucky-event popup with a sound, but only if the
 * toast is still relevant. Showing plays an appear sound, resets to the default display and arms
 * the arrow delay for on_wait.
 */
using UnityEngine;

public class ToastLuckyEvent : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastLuckyEvent::TimeDismissed";

	public override float SecondsActive
	{
		get
		{
			// Before any lucky event has been collected the toast uses a fixed 31536000 seconds;
			// after that it uses the A/B-tuned duration.
			return Statistics.get_num_lucky_events_collected() != 0 ? ABVariables.LUCKY_EVENT_TOAST_DURATION.Value : 31536000f;
		}
	}

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private GameObject m_display_arrow;
	[SerializeField] private GameObject m_display_bonus_ux;
	[SerializeField] private GameObject m_display_default;
	[SerializeField] private float m_delay_arrow;

	private float m_time_arrow;

	public override void on_click()
	{
		base.on_click();

		// Show
		if (is_relevant())
		{
			PopupManager.show<PopupLuckyEvent>(UISource.ToastLuckyEvent);
			SoundManager.play_sound(SoundType.EventLuckyOpen);
		}
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check for local notification
		if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.Invalid)
		{
			return false;
		}

		// Check for premium currency
		if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.CurrencyPremium)
		{
			return true;
		}
		
		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Play sound
		SoundManager.play_sound(SoundType.EventLuckyAppear);

		// Reset displays
		NGUITools.SetActive(m_display_bonus_ux, false);
		NGUITools.SetActive(m_display_default, true);

		// Reset
		m_time_arrow = m_delay_arrow;
	}

	protected override void on_wait()
	{
		// Check for completion
		if (m_remaining_wait <= 0f)
		{
			// When the wait runs out, the pending lucky event itself is expired, not just the
			// toast.
			LuckyEventManager.expire_lucky_event();
		}
		else if (m_remaining_wait <= m_time_arrow)
		{
			// For example, with an arrow delay of 3 the arrow appears when 3 seconds of wait
			// remain, and it stays hidden while any tutorial is active.
			NGUITools.SetActive(m_display_arrow, !TutorialManager.is_any_active());
		}
	}
}

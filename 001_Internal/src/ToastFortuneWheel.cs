/*
 * Offers a fortune wheel spin. The toast is relevant when the wheel and its incentive are both
 * available, and clicking opens the wheel screen. On show, a badge is enabled only while a
 * fortune-wheel video event is active.
 */
using UnityEngine;

public class ToastFortuneWheel : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastFortuneWheel::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private GameObject m_display_video_event;

	public override void on_click()
	{
		base.on_click();

		// Show
		ScreenManager.show<ScreenFortuneWheel>(UISource.ToastFortuneWheel);
	}

	/// <summary>
	/// Needs a player who has never spent a wheel token (a spent count of zero) and who holds at
	/// least one now; a positive remaining wait overrides everything.
	/// </summary>
	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Fortune wheel
		if (!FortuneWheelManager.IsAvailable ||
		    !FortuneWheelManager.IsIncentAvailable)
		{
			return false;
		}

		// Check if spin is available
		return (Statistics.get_num_spent(CurrencyType.TokenFortuneWheel) == 0) &&
		       CurrencyManager.has_amount(CurrencyType.TokenFortuneWheel, 1d);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Check for video event
		NGUITools.SetActive(m_display_video_event, (VideoEventManager.ActiveVideoEventType == VideoEventType.FortuneWheel) &&
		                                           (VideoEventManager.FeatureState == FeatureState.Active));
	}
}

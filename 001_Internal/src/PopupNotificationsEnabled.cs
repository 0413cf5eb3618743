/*
 * Grants a one-time premium reward after notifications are enabled, with fly-offs and a delayed
 * dismiss. The saved CollectedReward flag stops the reminder popup from showing again.
 */
using UnityEngine;

public class PopupNotificationsEnabled : PopupBase
{
	private const string SAVE_KEY_COLLECTED_REWARD = "PopupNotificationsEnabled::CollectedReward";

	[SerializeField]
	private UILabel m_label_reward;

	/// <summary>
	/// Saved flag, set on collect, that PopupNotificationsReminder.show_if_pending checks to stop
	/// offering the reminder.
	/// </summary>
	public static bool CollectedReward
	{
		get
		{
			return SaveSystem.get_bool(SAVE_KEY_COLLECTED_REWARD);
		}
		private set
		{
			SaveSystem.set_bool(SAVE_KEY_COLLECTED_REWARD, value);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		UIHelper.set_value(m_label_reward, 10.0);
	}

	public void on_collect_click()
	{
		disable_input(this);
		CurrencyManager.add_amount(CurrencyType.Premium, 10.0, CurrencySource.Tutorial);
		// Saved right after the currency is added, so the reminder stays off in later sessions.
		CollectedReward = true;
		float seconds = FlyoffManager.show_currency_flyoffs(this, CurrencyType.Premium, 10.0, 0f, m_label_reward.transform);
		wait_to_dismiss(seconds, UISource.PopupNotificationsEnabledButtonCollect);
	}
}

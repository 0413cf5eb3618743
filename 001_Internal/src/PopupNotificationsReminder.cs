/*
 * Reminder asking the player to turn on notifications. It is shown through a pending flag and held
 * back by saved show and cooldown counters. Confirming turns notifications on and opens the reward
 * popup; declining turns them off and opens the declined popup.
 */
using UnityEngine;

public class PopupNotificationsReminder : PopupBase
{
	private const string SAVE_KEY_COOLDOWN = "PopupNotificationsReminder::Cooldown";

	private const string SAVE_KEY_TIMES_SHOWN = "PopupNotificationsReminder::TimesShown";

	/// <summary>
	/// After three displays the reminder stops for good.
	/// </summary>
	private static int SHOW_LIMIT = 3;

	[SerializeField]
	private UILabel m_label_reward;

	public static bool IsPending { get; set; }

	private static int Cooldown
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_COOLDOWN);
		}
		set
		{
			SaveSystem.set_int(SAVE_KEY_COOLDOWN, value);
		}
	}

	private static int TimesShown
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_TIMES_SHOWN);
		}
		set
		{
			SaveSystem.set_int(SAVE_KEY_TIMES_SHOWN, value);
		}
	}

	/// <summary>
	/// The flag is cleared first, so a rejected request is dropped, not retried. Checks run in
	/// order: notifications already on, limit reached, reward collected, no running profit boost,
	/// then cooldown.
	/// </summary>
	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		IsPending = false;
		if (Main.NotificationsOn || TimesShown >= SHOW_LIMIT || PopupNotificationsEnabled.CollectedReward)
		{
			return false;
		}
		if (ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType) <= 0.0)
		{
			return false;
		}
		// Each blocked request uses up one cooldown step. For example, a cooldown of 2 skips the
		// next two requests and lets the third show.
		if (Cooldown > 0)
		{
			Cooldown--;
			return false;
		}
		PopupManager.show<PopupNotificationsReminder>(source);
		TimesShown++;
		return true;
	}

	public void on_confirm_click()
	{
		Main.NotificationsOn = true;
		dismiss(UISource.PopupNotificationsReminderButtonConfirm);
		PopupManager.show<PopupNotificationsEnabled>(UISource.PopupNotificationsReminderButtonConfirm);
	}

	public void on_decline_click()
	{
		Main.NotificationsOn = false;
		dismiss(UISource.PopupNotificationsReminderButtonDecline);
		PopupManager.show<PopupNotificationsDeclined>(UISource.PopupNotificationsReminderButtonDecline);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		UIHelper.set_value(m_label_reward, 10.0);
	}
}

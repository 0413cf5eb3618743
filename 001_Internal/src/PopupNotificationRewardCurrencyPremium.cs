/*
 * Grants a fixed premium-currency reward when collected, plays fly-offs toward the reward label
 * and dismisses after they finish. Other code requests it through the IsPending flag.
 */
using UnityEngine;

public class PopupNotificationRewardCurrencyPremium : PopupBase
{
	[SerializeField]
	private UILabel m_label_description;

	[SerializeField]
	private UILabel m_label_reward;

	public static bool IsPending { get; set; }

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupNotificationRewardCurrencyPremium>(source);
		IsPending = false;
		return true;
	}

	/// <summary>
	/// Back acts as collect. After a collect, input is disabled, so a second back returns false and
	/// cannot grant the reward twice.
	/// </summary>
	public override bool navigate_backwards()
	{
		validate_disable_input_requests();
		if (NumDisableInputRequests > 0)
		{
			return false;
		}
		on_collect_click();
		return true;
	}

	public void on_collect_click()
	{
		disable_input(this);
		CurrencyManager.add_amount(CurrencyType.Premium, 10.0, CurrencySource.Tutorial);
		float seconds = FlyoffManager.show_currency_flyoffs(this, CurrencyType.Premium, 10.0, 0f, m_label_reward.transform);
		wait_to_dismiss(seconds, UISource.PopupNotificationRewardCurrencyPremiumButtonCollect);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// The reward label text is formatted first and then reused inside the description.
		UIHelper.set_value(m_label_reward, CurrencyType.Premium, 10.0);
		UIHelper.set_loc(m_label_description, "DESCRIPTION_NOTIFICATION_REWARD_01", m_label_reward.text);
	}
}

/*
 * Offers a VIP reward, either VIP points or VIP time, for watching a video. A completed video
 * stores the reward in static Pending, which show_if_pending uses to reopen the popup. Claiming
 * credits the reward, clears Pending and dismisses after the currency flyoffs. Every dismissal
 * resets the success flag and opens the VIP screen.
 */
using UnityEngine;

public class PopupVideoVIP : PopupBase
{
	[SerializeField]
	private GameObject m_display_incent_offer;

	[SerializeField]
	private GameObject m_display_incent_success;

	[SerializeField]
	private GameObject m_display_vip_points;

	[SerializeField]
	private GameObject m_display_vip_time;

	[SerializeField]
	private UILabel m_label_vip_points;

	[SerializeField]
	private UILabel[] m_label_description;

	private RewardCurrency m_incent_reward;

	private bool m_incent_successful;

	public static RewardCurrency Pending
	{
		get;
		set;
	}

	public static bool show_if_pending(UISource source)
	{
		if (Pending == null)
		{
			return false;
		}
		PopupManager.show<PopupVideoVIP>(new object[]
		{
			Pending,
			source
		});
		Pending = null;
		return true;
	}

	public override void show(params object[] args)
	{
		// Without a RewardCurrency argument the reward from an earlier show is kept, and if there
		// is none, on_show_start dismisses the popup.
		RewardCurrency rewardCurrency = ZooHelper.get<RewardCurrency>(args);
		if (rewardCurrency != null)
		{
			invoke_show(rewardCurrency, args);
		}
		else
		{
			base.show(args);
		}
	}

	public override bool navigate_backwards()
	{
		validate_disable_input_requests();
		// Back navigation is refused while input is disabled, such as during the claim flyoff
		// wait.
		if (NumDisableInputRequests > 0)
		{
			return false;
		}
		if (m_incent_successful)
		{
			on_claim_click();
		}
		else
		{
			on_decline_click();
		}
		return true;
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Zero or negative points leave the popup in its offer state.
		if (points <= 0)
		{
			return false;
		}
		m_incent_successful = true;
		// Pending is cleared only by claiming or by show_if_pending, so declining leaves an earned
		// reward pending.
		Pending = m_incent_reward;
		return true;
	}

	public void on_claim_click()
	{
		m_incent_reward.claim();
		Pending = null;
		disable_input(this);
		// The amount is truncated to int for the flyoff count; the wait time it returns controls
		// when the popup dismisses.
		float wait_time = FlyoffManager.show_currency_flyoffs(this, m_incent_reward.CurrencyType, (int)m_incent_reward.CurrencyDelta.Amount);
		wait_to_dismiss(wait_time, UISource.PopupVideoVIPButtonClaim);
	}

	public void on_decline_click()
	{
		dismiss(UISource.PopupVideoVIPButtonDecline);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		if (m_incent_reward == null)
		{
			dismiss(UISource.NullReference);
			return;
		}
		// VIP points are written to the label even when the points display is then hidden for a
		// time reward.
		UIHelper.set_value(m_label_vip_points, m_incent_reward.CurrencyDelta.Amount, 2);
		NGUITools.SetActive(m_display_vip_points, m_incent_reward.CurrencyType == CurrencyType.VIP);
		// Time display is shown exactly when the points display is hidden, that is, for any
		// currency other than VIP.
		NGUITools.SetActive(m_display_vip_time, !ZooHelper.is_active(m_display_vip_points));
		NGUITools.SetActive(m_display_incent_success, m_incent_successful);
		NGUITools.SetActive(m_display_incent_offer, !ZooHelper.is_active(m_display_incent_success));
		if (m_incent_successful)
		{
			UIHelper.set_value(m_label_description, m_incent_reward.CurrencyDelta);
		}
		else
		{
			// The offer text depends on the currency: VIP gets the points wording and any other
			// currency gets the time wording.
			UIHelper.set_value(m_label_description, Localization.Get((m_incent_reward.CurrencyType != CurrencyType.VIP) ? "DESCRIPTION_VIP_WATCH_VIDEO_TIME" : "DESCRIPTION_VIP_WATCH_VIDEO_POINTS"));
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		m_incent_successful = false;
		// The VIP screen opens on every dismissal, whichever button or path caused it.
		ScreenManager.show<ScreenVIP>(new object[]
		{
			UISource.PopupVideoVIPButtonClaim
		});
	}

	private void invoke_show(RewardCurrency incent_reward, params object[] args)
	{
		m_incent_reward = incent_reward;
		base.show(args);
	}
}

/*
 * Offers premium currency for watching a video and then lets the player claim it. A completed
 * video copies the offer into the static Pending, so show_if_pending can reopen the popup with it.
 * invoke_show treats a delta that is the same object as Pending as already earned and shows the
 * success display. Claiming adds the currency, plays flyoffs and dismisses when they end;
 * declining or any dismissal clears the instance's offer.
 */
using UnityEngine;

public class PopupVideoIncent : PopupBase
{
	[SerializeField]
	private GameObject m_display_incent_offer;

	[SerializeField]
	private GameObject m_display_incent_success;

	[SerializeField]
	private UILabel m_label_description;

	private CurrencyDelta m_incent;

	private bool m_incent_successful;

	public static CurrencyDelta Pending
	{
		get;
		private set;
	}

	public static bool show_if_pending(UISource source)
	{
		if (Pending == null)
		{
			return false;
		}
		PopupManager.show<PopupVideoIncent>(new object[]
		{
			source,
			Pending
		});
		Pending = null;
		return true;
	}

	public override void show(params object[] args)
	{
		// Shows with fewer than two arguments are ignored entirely.
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<CurrencyDelta>(args), args);
		}
	}

	public override bool navigate_backwards()
	{
		// Back navigation is refused while input is disabled, such as during the claim flyoff
		// wait, so a claim cannot run twice.
		validate_disable_input_requests();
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
		// Zero or negative points mean the video did not pay out, so nothing is stored.
		if (points <= 0)
		{
			return false;
		}
		m_incent_successful = true;
		Pending = m_incent;
		return true;
	}

	/// <summary>
	/// The popup is dismissed while the video plays, which clears the offer; it is kept so that
	/// on_incent_complete can leave it in Pending.
	/// </summary>
	public override void on_watch_video_click()
	{
		CurrencyDelta incent = m_incent;
		base.on_watch_video_click();
		m_incent = incent;
	}

	public void on_claim_click()
	{
		CurrencyManager.add_amount(m_incent);
		disable_input(this);
		// The flyoff duration decides how long the popup stays open; the amount is truncated to
		// int for the animation only.
		float wait_time = FlyoffManager.show_currency_flyoffs(this, m_incent.CurrencyType, (int)m_incent.Amount);
		wait_to_dismiss(wait_time, UISource.PopupVideoIncentButtonClaim);
	}

	public void on_decline_click()
	{
		clear();
		dismiss(UISource.PopupVideoIncentButtonDelcine);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		if (m_incent == null)
		{
			// Reached when invoke_show rejected a null or non-premium delta.
			dismiss(UISource.NullReference);
			return;
		}
		NGUITools.SetActive(m_display_incent_success, m_incent_successful);
		// The offer display is shown exactly when the success display is hidden.
		NGUITools.SetActive(m_display_incent_offer, !ZooHelper.is_active(m_display_incent_success));
		if (m_incent_successful)
		{
			UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", StringHelper.build_string(m_incent));
		}
		else
		{
			UIHelper.set_loc(m_label_description, "DESCRIPTION_CURRENCY_PREMIUM_VIDEO_OFFER", m_incent.Amount.ToString());
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		clear();
	}

	private void clear()
	{
		m_incent = null;
		m_incent_successful = false;
	}

	private void invoke_show(CurrencyDelta currency_delta, params object[] args)
	{
		if (currency_delta != null && EnumHelper.is_currency_premium(currency_delta.CurrencyType))
		{
			m_incent = currency_delta;
			// Reference equality: only the object stored in Pending counts as an earned reward.
			m_incent_successful = currency_delta == Pending;
		}
		base.show(args);
	}
}

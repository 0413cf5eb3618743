/*
 * Tells the player a Facebook invite or request limit was reached and counts down until it resets.
 * The bool from the show arguments chooses which message panel appears.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFacebookLimitReached : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private GameObject m_display_max_invite;
	[SerializeField] private GameObject m_display_max_request;
	[SerializeField] private UILabel m_label_timer;

#pragma warning restore 0649
	#endregion

	public override void show(params object[] args)
	{
		// At least two arguments are required. The bool is located within them by
		// ZooHelper.get_bool.
		if (args.Length > 1)
			invoke_show(ZooHelper.get_bool(args), args);
		else
			invalid_args(args);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// True shows the invite-limit panel and false the request-limit panel.
		NGUITools.SetActive(m_display_max_invite, m_is_app_invite);
		NGUITools.SetActive(m_display_max_request, !m_is_app_invite);
		start_timer(m_label_timer);
	}

	protected override double get_timer_seconds(UILabel label)
	{
		// The countdown uses the remaining time for the crate key currency type.
		return FacebookRewardManager.get_seconds_remaining(EnumCache.CURRENCY_TYPE[CurrencyType.CrateKey]);
	}

	private void invoke_show(bool is_app_invite, params object[] args)
	{
		m_is_app_invite = is_app_invite;
		base.show();
	}

	#region Private Variables

	private bool m_is_app_invite;

	#endregion
}

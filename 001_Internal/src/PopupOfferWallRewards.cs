/*
 * Shows after an offer-wall reward, switching displays by incent type. The type comes from the
 * show arguments or from the last incent type recorded by IncentivizeManager. A static pending
 * type lets other code queue it. Its buttons either open a support link or move on to the reward
 * vault.
 */
using UnityEngine;

public class PopupOfferWallRewards : PopupBase
{
	/// <summary>
	/// Backing store for Pending. Invalid means nothing is queued.
	/// </summary>
	private static IncentType s_incent_type = IncentType.Invalid;

	[SerializeField]
	private GameObject m_display_default;

	[SerializeField]
	private GameObject m_display_ironsource;

	[SerializeField]
	private GameObject m_display_support;

	[SerializeField]
	private GameObject m_display_tapjoy;

	private IncentType m_incent_type = IncentType.Invalid;

	public static IncentType Pending
	{
		get
		{
			return s_incent_type;
		}
		set
		{
			s_incent_type = value;
		}
	}

	public static bool show_if_pending(UISource source)
	{
		if (Pending == IncentType.Invalid)
		{
			return false;
		}
		// The queued type is passed as a show argument and then cleared, so each queued type shows
		// once.
		PopupManager.show<PopupOfferWallRewards>(Pending, source);
		Pending = IncentType.Invalid;
		return true;
	}

	public void on_offer_wall_support_click()
	{
		dismiss(UISource.PopupOfferWallRewardsButtonSupport);
		// Opens the same configured URL whose presence gates the support display.
		UIManager.open_url(ABVariables.TAPJOY_SUPPORT_URL.Value);
	}

	public void on_reward_vault_click()
	{
		dismiss(UISource.PopupOfferWallRewardsButtonRewardVault);
		// The popup's own incent type is passed on to the reward vault.
		PopupManager.show<PopupRewardVault>(m_incent_type, UISource.PopupOfferWallRewardsButtonRewardVault);
	}

	/// <summary>
	/// With more than one argument the type is read from them, defaulting to Invalid. Otherwise it
	/// falls back to the last incent type; if that is Invalid too, nothing is shown.
	/// </summary>
	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get_enum(args, IncentType.Invalid), args);
		}
		else if (IncentivizeManager.LastIncentType != IncentType.Invalid)
		{
			invoke_show(IncentivizeManager.LastIncentType, args);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// An Invalid type has no display, so the popup closes at once.
		if (m_incent_type == IncentType.Invalid)
		{
			dismiss(UISource.InvalidState);
			return;
		}
		NGUITools.SetActive(m_display_default, m_incent_type == IncentType.IronSource);
		// The support display needs its type and a non-empty configured URL.
		NGUITools.SetActive(m_display_support, m_incent_type == IncentType.Tapjoy && !string.IsNullOrEmpty(ABVariables.TAPJOY_SUPPORT_URL.Value));
		NGUITools.SetActive(m_display_tapjoy, m_incent_type == IncentType.Tapjoy);
		NGUITools.SetActive(m_display_ironsource, m_incent_type == IncentType.IronSource);
		// Input stays disabled for 2 seconds after showing.
		disable_input(this);
		wait_to_enable_input(2f);
	}

	private void invoke_show(IncentType incent_type, params object[] args)
	{
		m_incent_type = incent_type;
		base.show(args);
	}
}

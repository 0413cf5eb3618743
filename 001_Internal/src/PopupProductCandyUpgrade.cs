/*
 * Offers a video to upgrade a candy product. It shows the base candy and the upgraded one from the
 * offer passed to show. Declining reports to IncentivizeManager. Completion hands the offer to
 * IncentivizeManager and then drops it.
 */
using UnityEngine;

public class PopupProductCandyUpgrade : PopupBase
{
	[SerializeField]
	private WidgetCandyInfo m_widget_candy_upgraded;

	[SerializeField]
	private WidgetProductCandy m_widget_product_candy;

	public VideoOfferProductCandyUpgrade Offer { get; private set; }

	protected override UISource UISourceDismiss => UISource.PopupProductCandyUpgradeButtonDismiss;

	protected override UISource UISourceVideo => UISource.PopupProductCandyUpgradeButtonWatchVideoUpgrade;

	/// <summary>
	/// The decline is reported before dismissal, while Offer is still set.
	/// </summary>
	public void on_decline_click()
	{
		IncentivizeManager.decline(Offer);
		dismiss(UISourceDismiss);
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Offer is cleared whatever the result, so a later completion call passes null.
		bool completed = IncentivizeManager.complete(Offer, this, points);
		Offer = null;
		if (!completed)
		{
			return false;
		}
		return true;
	}

	public override void show(params object[] args)
	{
		// Unlike most popups here, one argument is enough.
		if (args.Length != 0)
		{
			invoke_show(ZooHelper.get<VideoOfferProductCandyUpgrade>(args), args);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Without an offer there is nothing to populate, so the popup closes.
		if (Offer == null)
		{
			dismiss(UISource.NullReference);
			return;
		}
		m_widget_product_candy.populate(Offer.DefinitionBase);
		m_widget_candy_upgraded.populate(Offer.DefinitionUpgraded);
	}

	private void invoke_show(VideoOfferProductCandyUpgrade offer, params object[] args)
	{
		Offer = offer;
		base.show(args);
	}
}

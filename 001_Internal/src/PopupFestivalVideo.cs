/*
 * Shows the crate for a festival reward tier and, after a rewarded video completes with positive
 * points, passes the reward to PopupManager. show stores the RewardBase from args before the base
 * show, so on_show_start can read it. A show without a reward keeps whatever m_reward already
 * holds, and if none was ever set, on_show_start dismisses. The crate widget is created from a
 * resource matching the tier and returned to its pool on dismiss.
 */
using UnityEngine;

public class PopupFestivalVideo : PopupBase
{
	[SerializeField] private Transform m_anchor_festival_crate;

	private WidgetRewardCrate m_widget_festival_crate;

	private RewardBase m_reward;

	public override void show(params object[] args)
	{
		RewardBase reward = args.get<RewardBase>();
		if (reward != null)
		{
			invoke_show(reward, args);
		}
		else
		{
			base.show(args);
		}
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Zero or negative points, or no stored reward, reports the video as not handled.
		if (points <= 0 || m_reward == null)
		{
			return false;
		}

		PopupManager.handle_reward(m_reward, true, UISource.PopupFestivalVideoButtonWatchVideo);
		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_reward == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		// A tier other than Bronze, Silver or Gold leaves Invalid, which is passed unchanged to
		// get_resource_id.
		DecorationType decoration_type = DecorationType.Invalid;
		switch (m_reward.TierType)
		{
			case TierType.Bronze:
				decoration_type = DecorationType.CrateBronze;
				break;
			case TierType.Silver:
				decoration_type = DecorationType.CrateSilver;
				break;
			case TierType.Gold:
				decoration_type = DecorationType.CrateGold;
				break;
		}

		m_widget_festival_crate = ResourceManager.create<WidgetRewardCrate>(FestivalManager.get_resource_id(decoration_type), m_anchor_festival_crate, true);
		if (m_widget_festival_crate == null)
		{
			// If creation fails, the popup stays open with no crate.
			return;
		}

		m_widget_festival_crate.populate(m_reward.TierType);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		if (m_widget_festival_crate != null)
		{
			m_widget_festival_crate.return_to_pool();
		}
		// Cleared so that a later dismiss cannot pool the same widget twice.
		m_widget_festival_crate = null;
	}

	private void invoke_show(RewardBase reward, params object[] args)
	{
		m_reward = reward;

		base.show(args);
	}
}

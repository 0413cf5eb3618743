using UnityEngine;

/// <summary>
/// Banner offering a festival video reward, shown only to players who match every check in
/// is_relevant.
/// </summary>
public class ToastFestivalVideo : ToastBase
{
	private const string SAVE_KEY_TIME_AVAILABLE = "ToastFestivalVideo::TimeAvailable";
	private const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalVideo::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	private double TimeAvailable
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value); }
	}

	private RewardBase m_reward;

	public override void on_click()
	{
		base.on_click();

		// Save
		TimeDismissed = Main.CurrentTime;

		// Show produt
		PopupManager.show<PopupFestivalVideo>(m_reward, UISource.ToastFestivalVideo);
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		RewardBase.on_reward_claim_event -= on_reward_claim_listener;
	}

	private void on_reward_claim_listener(RewardBase reward)
	{
		// Check for other reward
		if (reward != m_reward)
		{
			return;
		}

		// Cache
		TimeAvailable = Main.Midnight;
		m_reward = null;
	}

	#region Overrides

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check if festival is active
		if (FestivalManager.FeatureState != FeatureState.Active)
		{
			return false;
		}

		// Check if already purchased
		if (ProductManager.HasPurchasedProductIAP)
		{
			return false;
		}

		// Check if a video is available
		if (!IncentivizeManager.IsVideoAvailable)
		{
			return false;
		}

		// Check if we've been installed for at least two days
		if (Main.SecondsSinceInstall < TimeHelper.SECONDS_IN_DAY * 2)
		{
			return false;
		}

		// Check if an offer wall visit was made in past week
		if (Main.CurrentTime - IncentivizeManager.TimeOfferWall < TimeHelper.SECONDS_IN_WEEK)
		{
			return false;
		}

		// Check if festival crate has been purchased this fest
		var crates = ProductManager.get<ProductFestivalCrate>();

		for (var i = 0; i < crates.Length; i++)
		{
			var crate = crates[i];

			// Any crate bought on or after the festival start date counts as bought this festival
			// and suppresses the offer.
			if (Main.get_date(crate.TimePurchased) >= FestivalManager.DateActive)
			{
				return false;
			}
		}

		// Check if the next reward is available yet
		if (Main.CurrentTime < TimeAvailable)
		{
			return false;
		}

		// Check for null reward
		if (m_reward == null)
		{
			// The reward is drawn once from the first crate and kept, so repeated checks do not
			// reroll it; with no crates it stays null and the banner hides.
			var festival_crate = crates.value_or_default(0);

			if (festival_crate != null)
			{
				m_reward = festival_crate.get_random_reward();
			}
		}

		// Check if a reward is available
		return m_reward != null;
	}

	#endregion
}

/*
 * Scrollable list of the festival's objectives, taken from FestivalManager. Its title, countdown
 * and info label switch between the active festival and its concluding phase. On show it fills the
 * list, scrolls to the first objective worth looking at and calls refresh. refresh also runs after
 * a rewarded video and on every festival state change. The watch-video button works only while the
 * festival is active and grants its reward through FestivalManager and PopupManager.
 */
using System;
using UnityEngine;

public class ScreenFestivalObjectives : ScreenScrollable
{
	[SerializeField]
	private WidgetCurrency m_widget_currency_festival;

	[SerializeField]
	private UIButton m_button_currency_festival;

	[SerializeField]
	private UIButton m_button_launcher;

	[SerializeField]
	private UIButton m_button_watch_videos;

	[SerializeField]
	private UILabel m_label_timer;

	[SerializeField]
	private UILabel m_label_timer_info;

	[SerializeField]
	private UILabel m_label_title;

	[SerializeField]
	private UILabel m_label_watch_videos_button;

	[SerializeField]
	private GameObject m_display_sale;

	[SerializeField]
	private GameObject m_display_video_available;

	public WidgetCurrency WidgetFestival
	{
		get
		{
			return this.m_widget_currency_festival;
		}
	}

	public void on_currency_festival_click()
	{
		PopupManager.show<PopupFestivalCrates>(new object[]
		{
			UISource.ScreenFestivalObjectivesButtonCurrencyFestival
		});
	}

	public void on_festival_launcher_click()
	{
		this.dismiss(UISource.ScreenFestivalObjectivesButtonLauncher);
		ScreenManager.show<ScreenFestivalLauncher>(new object[]
		{
			UISource.ScreenFestivalObjectivesButtonLauncher
		});
	}

	public override void on_watch_video_click()
	{
		// Video clicks are ignored unless the festival is Active.
		if (FestivalManager.FeatureState != FeatureState.Active)
		{
			return;
		}
		base.on_watch_video_click();
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Zero or negative points grant nothing and report false.
		if (points <= 0)
		{
			return false;
		}
		// The reward comes from FestivalManager and is handed to PopupManager; the screen then
		// refreshes so the video button reflects the new state.
		RewardCurrency reward = FestivalManager.incent_video_successful();
		PopupManager.handle_reward(reward, false, UISource.ScreenFestivalObjectivesButtonWatchVideo);
		this.refresh();
		return true;
	}

	public override void refresh()
	{
		base.refresh();
		// flag is true only while the festival is Active, and it picks the title, timer info and
		// button availability below.
		bool flag = FestivalManager.FeatureState == FeatureState.Active;
		if (flag)
		{
			UIHelper.set_loc(this.m_label_title, "TITLE_FESTIVAL_PRIZES", new object[]
			{
				StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]
			});
		}
		else
		{
			UIHelper.set_loc(this.m_label_title, "TITLE_FESTIVAL_CONCLUDING", new object[0]);
		}
		if (FestivalManager.IsIncentAvailable)
		{
			UIHelper.set_loc(this.m_label_watch_videos_button, "LABEL_WATCH_VIDEO", new object[0]);
			this.m_button_watch_videos.IsAvailable = true;
		}
		else
		{
			// Without an available video, the button label shows a countdown to midnight while the
			// festival is active, or 0 once it is not.
			UIHelper.set_timer(this.m_label_watch_videos_button, (!flag) ? 0.0 : Main.SecondsUntilMidnight);
			this.m_button_watch_videos.IsAvailable = false;
		}
		// The flag is true with fewer than 172800 seconds (48 hours) remaining.
		UIHelper.set_timer_color(this.m_label_timer, FestivalManager.SecondsRemaining < 172800.0);
		UIHelper.set_loc(this.m_label_timer_info, (!flag) ? "LABEL_CLAIM_PRIZES" : "LABEL_FESTIVAL_TIMER_ACTIVE", new object[0]);
		// Chained assignment: both the launcher and currency buttons take flag.
		this.m_button_launcher.IsAvailable = (this.m_button_currency_festival.IsAvailable = flag);
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
		this.start_timer(this.m_label_timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// The list is filled before snap_to_target reads its data.
		base.refresh_scrollable_base(false);
		this.snap_to_target();
		this.refresh();
	}

	protected override ISortable[] build_data()
	{
		return FestivalManager.get_objectives();
	}

	protected override double get_timer_seconds(UILabel label)
	{
		return FestivalManager.SecondsRemaining;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		FestivalManager.on_festival_state_changed_event += new Action(this.on_festival_state_changed_listener);
		ProductFestivalCrate.on_product_festival_crate_purchased_event += new Action<ProductFestivalCrate, ValidationBehavior>(this.on_product_festival_crate_purchased_listener);
		ProductFestivalVideo.on_product_festival_video_purchased_event += new Action<ProductFestivalVideo, ValidationBehavior>(this.on_product_festival_video_purchased_listener);
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		FestivalManager.on_festival_state_changed_event -= new Action(this.on_festival_state_changed_listener);
		ProductFestivalCrate.on_product_festival_crate_purchased_event -= new Action<ProductFestivalCrate, ValidationBehavior>(this.on_product_festival_crate_purchased_listener);
		ProductFestivalVideo.on_product_festival_video_purchased_event -= new Action<ProductFestivalVideo, ValidationBehavior>(this.on_product_festival_video_purchased_listener);
	}

	/// <summary>
	/// Picks the first objective whose own reward or any sub-objective reward is ready. Failing
	/// that, it picks the first with Progress below 1.0, and failing that, null is passed to
	/// snap_to_data. Example: with A finished, B having a ready sub-objective and C in progress, B
	/// is chosen; without B's ready reward, C is chosen.
	/// </summary>
	private void snap_to_target()
	{
		FestivalObjective target = null;
		if (this.m_scrollable_base.Data.is_null_empty<ISortable>())
		{
			return;
		}
		// Both loops stop as soon as target is set.
		for (int i = 0; target == null && i < this.m_scrollable_base.Data.Length; i++)
		{
			FestivalObjective objective = this.m_scrollable_base.Data[i] as FestivalObjective;
			if (objective.IsRewardReady)
			{
				target = objective;
			}
			for (int j = 0; target == null && j < objective.SubObjectives.Length; j++)
			{
				if (objective.SubObjectives[j].IsRewardReady)
				{
					target = objective;
				}
			}
		}
		for (int k = 0; target == null && k < this.m_scrollable_base.Data.Length; k++)
		{
			FestivalObjective objective = this.m_scrollable_base.Data[k] as FestivalObjective;
			if (objective.Progress < 1.0)
			{
				target = objective;
			}
		}
		this.m_scrollable_base.snap_to_data(target);
	}

	private void on_festival_state_changed_listener()
	{
		// Unlike the launcher, this screen stays open and redraws on a state change.
		this.refresh();
	}

	protected override void on_main_unpause_listener()
	{
		base.on_main_unpause_listener();
		// The sale and video badges are recomputed here and after either purchase.
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}

	private void on_product_festival_crate_purchased_listener(ProductFestivalCrate product, ValidationBehavior source)
	{
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}

	private void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source)
	{
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}
}

/*
 * Festival hub screen whose buttons open other festival screens or the festival crates popup. It
 * shows the festival countdown, whether the fortune wheel is available, and badges for crate sales
 * and available videos. The badges are recomputed on show, on unpause and after either festival
 * product purchase. A festival state change dismisses the screen instead. add_listeners and
 * remove_listeners subscribe and unsubscribe the same three handlers.
 */
using System;
using UnityEngine;

public class ScreenFestivalLauncher : ScreenBase
{
	[SerializeField]
	private UIButton m_button_fortune_wheel;

	[SerializeField]
	private GameObject m_display_sale;

	[SerializeField]
	private GameObject m_display_video_available;

	[SerializeField]
	private UILabel m_label_timer;

	[SerializeField]
	private Transform m_transform_grid_buttons;

	[SerializeField]
	private Transform m_transform_button_objectives;

	[SerializeField]
	private Transform m_widget_anchor_fortune_wheel;

	[SerializeField]
	private WidgetCurrency m_widget_currency_festival;

	public Transform GridButtonsTransform
	{
		get
		{
			return this.m_transform_grid_buttons;
		}
	}

	public Transform TransformButtonObjectives
	{
		get
		{
			return this.m_transform_button_objectives;
		}
	}

	public WidgetCurrency WidgetFestival
	{
		get
		{
			return this.m_widget_currency_festival;
		}
	}

	public void on_animals_click()
	{
		// Screen buttons dismiss this screen before showing the next one, passing the same
		// UISource to both calls.
		this.dismiss(UISource.ScreenFestivalLauncherButtonAnimalGacha);
		ScreenManager.show<ScreenAnimalGacha>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonAnimalGacha
		});
	}

	public void on_currency_festival_click()
	{
		// Three buttons open the same PopupFestivalCrates and differ only in the UISource they
		// pass; none of them dismisses this screen.
		PopupManager.show<PopupFestivalCrates>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonCurrencyFestival
		});
	}

	public void on_festival_crates_click()
	{
		PopupManager.show<PopupFestivalCrates>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonFestivalCrates
		});
	}

	public void on_fortune_wheel_click()
	{
		// Uses the menu's fortune wheel UISource for both calls, not a launcher-specific one.
		this.dismiss(UISource.ScreenMenuButtonFortuneWheel);
		ScreenManager.show<ScreenFortuneWheel>(new object[]
		{
			UISource.ScreenMenuButtonFortuneWheel
		});
	}

	public void on_fortune_wheel_unavailable_click()
	{
		// Shows the fortune wheel's unavailable description anchored at its widget.
		base.show_widget_unavailable_info(this.m_widget_anchor_fortune_wheel, FortuneWheelManager.DescriptionUnavailable, null);
	}

	public void on_product_iap_click()
	{
		PopupManager.show<PopupFestivalCrates>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonProduct
		});
	}

	public void on_reward_crates_click()
	{
		this.dismiss(UISource.ScreenFestivalLauncherButtonRewardCrates);
		ScreenManager.show<ScreenRewardCrates>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonRewardCrates
		});
	}

	public void on_festival_objectives_click()
	{
		this.dismiss(UISource.ScreenFestivalLauncherButtonObjectives);
		ScreenManager.show<ScreenFestivalObjectives>(new object[]
		{
			UISource.ScreenFestivalLauncherButtonObjectives
		});
	}

	public override void refresh()
	{
		base.refresh();
		// The flag is true when fewer than 172800 seconds, which is 48 hours, remain.
		UIHelper.set_timer_color(this.m_label_timer, FestivalManager.SecondsRemaining < 172800.0);
		// Counts down from get_timer_seconds, which returns the festival's remaining seconds.
		this.start_timer(this.m_label_timer);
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
		// Removing a newly created delegate works because delegates compare equal by target and
		// method, so these match the ones added above.
		FestivalManager.on_festival_state_changed_event -= new Action(this.on_festival_state_changed_listener);
		ProductFestivalCrate.on_product_festival_crate_purchased_event -= new Action<ProductFestivalCrate, ValidationBehavior>(this.on_product_festival_crate_purchased_listener);
		ProductFestivalVideo.on_product_festival_video_purchased_event -= new Action<ProductFestivalVideo, ValidationBehavior>(this.on_product_festival_video_purchased_listener);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// The button is both marked available and shown only while the fortune wheel is available.
		this.m_button_fortune_wheel.IsAvailable = FortuneWheelManager.IsAvailable;
		NGUITools.SetActive(this.m_button_fortune_wheel, FortuneWheelManager.IsAvailable);
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
		this.refresh();
	}

	protected override double get_timer_seconds(UILabel label)
	{
		return FestivalManager.SecondsRemaining;
	}

	protected override void on_main_unpause_listener()
	{
		base.on_main_unpause_listener();
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}

	private void on_festival_state_changed_listener()
	{
		// A festival state change closes the launcher rather than updating it.
		this.dismiss(UISource.ScreenFestivalLauncherFestivalStateChanged);
	}

	private void on_product_festival_crate_purchased_listener(ProductFestivalCrate product, ValidationBehavior source)
	{
		// Both badges are recomputed after either kind of purchase.
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}

	private void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source)
	{
		NGUITools.SetActive(this.m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(this.m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
	}
}

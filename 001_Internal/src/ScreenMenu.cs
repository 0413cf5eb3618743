/*
 * Drives the main menu screen. Each time it is shown, on_show_start works out which feature
 * buttons are available and which platform badges and lock overlays are visible, then re-lays out
 * the button grid. Most click handlers dismiss the menu with a UISource tag and open the matching
 * screen or popup. The two "unavailable" handlers leave the menu open and show an info widget at
 * an anchor instead. The Transform properties expose button positions to outside callers.
 */
using UnityEngine;

public class ScreenMenu : ScreenBase
{
	#region Serialized
	[SerializeField] private UIGrid   m_grid_buttons            = null;

	[SerializeField] private UIButton m_button_achievements     = null;
	[SerializeField] private UIButton m_button_animal           = null;
	[SerializeField] private UIButton m_button_debug            = null;
	[SerializeField] private UIButton m_button_fortune_wheel    = null;

	[SerializeField] private GameObject m_display_amazon                 = null;
	[SerializeField] private GameObject m_display_fortune_wheel_lock     = null;
	[SerializeField] private GameObject m_display_google_play            = null;
	[SerializeField] private GameObject m_display_ios                    = null;
	[SerializeField] private GameObject m_display_video_event_fortune_wheel     = null;

	[SerializeField] private Transform m_widget_anchor_fortune_wheel = null;

	[SerializeField] private UIButton[]     m_button_reward_crates                  = null;
	[SerializeField] private GameObject[]   m_display_reward_crates_lock            = null;
	[SerializeField] private Transform[]    m_widget_anchor_reward_crates           = null;
	#endregion

	#region Properties
	public Transform TransformButtonAchievements
	{
		get { return m_button_achievements.transform; }
	}

	public Transform TransformButtonAnimal
	{
		get { return m_button_animal.transform; }
	}

	/// <summary>
	/// Several crate buttons share this role. The first one in array order that is active in the
	/// hierarchy is returned, and null comes back when none is active.
	/// </summary>
	public Transform TransformButtonRewardCrates
	{
		get
		{
			for (int i = 0; i < m_button_reward_crates.Length; i++)
			{
				if (m_button_reward_crates[i].gameObject.activeInHierarchy)
				{
					return m_button_reward_crates[i].transform;
				}
			}

			return null;
		}
	}
	#endregion

	#region ScreenBase
	protected override void on_show_start()
	{
		base.on_show_start();

		var reward_crates_available = FacebookRewardManager.IsAvailable ||
									  Statistics.get_num_acquired(CurrencyType.CrateKey) > 0 ||
									  IncentivizeManager.has_points(IncentType.IronSource);
		// Inactive crate buttons are skipped and keep whatever IsAvailable value they already had.
		for (int i = 0; i < m_button_reward_crates.Length; i++)
		{
			if (m_button_reward_crates[i].is_active())
			{
				m_button_reward_crates[i].IsAvailable = reward_crates_available;
			}
		}
		m_button_fortune_wheel.IsAvailable = FortuneWheelManager.IsAvailable;

		NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);

		NGUITools.SetActive(m_display_amazon, Platforms.IsAmazon);
		NGUITools.SetActive(m_display_fortune_wheel_lock, !m_button_fortune_wheel.IsAvailable);
		// The Google Play badge is the fallback and shows whenever the platform is neither Amazon
		// nor iOS.
		NGUITools.SetActive(m_display_google_play, !Platforms.IsAmazon && !Platforms.IsiOS);
		NGUITools.SetActive(m_display_ios, Platforms.IsiOS);
		NGUITools.SetActive(m_display_reward_crates_lock, !reward_crates_available);

        // The video-event badge needs both conditions: the feature is active and the active event
        // is the fortune wheel type.
        bool fortuneWheelVisible = VideoEventManager.FeatureState == FeatureState.Active;
        NGUITools.SetActive(m_display_video_event_fortune_wheel, fortuneWheelVisible && VideoEventManager.ActiveVideoEventType == VideoEventType.FortuneWheel);
        
		// Runs last so the grid is laid out after the debug button and the displays above have
		// been toggled.
		m_grid_buttons.Reposition();
	}

	/// <summary>
	/// The menu is dismissed first in both branches. When Tapjoy points are held, a reward vault
	/// popup opens instead of the base Tapjoy behaviour.
	/// </summary>
	public override void on_tapjoy_click()
	{
		dismiss(UISource.ScreenMenuButtonTapjoy);

		if (IncentivizeManager.has_points(IncentType.Tapjoy))
		{
			PopupManager.show<PopupRewardVault>(IncentType.Tapjoy, UISource.ScreenMenuButtonTapjoy);
		}
		else
		{
			base.on_tapjoy_click();
		}
	}
	#endregion

	#region Event Handlers
	public void on_animals_click()
	{
		dismiss(UISource.ScreenMenuButtonAnimalCollection);
		ScreenManager.show<ScreenAnimalCollection>(UISource.ScreenMenuButtonAnimalCollection);
	}

	public void on_fortune_wheel_click()
	{
		dismiss(UISource.ScreenMenuButtonFortuneWheel);
		ScreenManager.show<ScreenFortuneWheel>(UISource.ScreenMenuButtonFortuneWheel);
	}

	/// <summary>
	/// Leaves the menu open and shows the fortune wheel's unavailable description at its dedicated
	/// anchor.
	/// </summary>
	public void on_fortune_wheel_unavailable_click()
	{
		show_widget_unavailable_info(m_widget_anchor_fortune_wheel, FortuneWheelManager.DescriptionUnavailable);
	}

	public void on_achievements_click()
	{
		dismiss(UISource.ScreenMenuButtonAchievements);
		ScreenManager.show<ScreenAchievements>(UISource.ScreenMenuButtonAchievements);
	}

	public void on_shop_click()
	{
		dismiss(UISource.ScreenMenuButtonShop);
		ScreenManager.show<ScreenShop>(UISource.ScreenMenuButtonShop);
	}

	public void on_settings_click()
	{
		dismiss(UISource.ScreenMenuButtonSettings);
		ScreenManager.show<ScreenSettings>(UISource.ScreenMenuButtonSettings);
	}

	public void on_quests_click()
	{
		dismiss(UISource.ScreenMenuButtonQuests);
		ScreenManager.show<ScreenQuests>(UISource.ScreenMenuButtonQuests);
	}

	public void on_quit_click()
	{
		dismiss(UISource.ScreenMenuButtonQuit);
		PopupManager.show<PopupQuitGame>(UISource.ScreenMenuButtonQuit);
	}

	public void on_reward_crates_click()
	{
		dismiss(UISource.ScreenMenuButtonRewardCrates);
		ScreenManager.show<ScreenRewardCrates>(UISource.ScreenMenuButtonRewardCrates);
	}

	/// <summary>
	/// Unlike the navigation handlers, this one does not dismiss the menu.
	/// </summary>
	public void on_reward_crates_unavailable_click()
	{
		Transform parent = null;

		// Scan for the active display that contains the anchor for the widget

		for (int i = 0; i < m_widget_anchor_reward_crates.Length; i++)
		{
			// The loop does not break, so when several anchors are active the last one in array
			// order is used. When none is active, parent stays null and null is passed on.
			if (m_widget_anchor_reward_crates[i].gameObject.activeInHierarchy)
			{
				parent = m_widget_anchor_reward_crates[i];
			}
		}

		show_widget_unavailable_info(parent, FacebookRewardManager.DescriptionUnavailable);
	}
	#endregion
}

/*
 * Drop-down game menu whose buttons close it and then open the perks or settings screen, or show a
 * level requirement when perks are still locked. Each show re-reads whether perks are unlocked,
 * and static events tell listeners when the menu starts showing or dismissing.
 */
using System;
using UnityEngine;

/// <summary>
/// The game menu expands from the HUD pulldown menu button.
/// </summary>
public class WidgetGameMenu : WidgetBase
{
	public static event Action on_widget_game_menu_dismiss_event;
	public static event Action on_widget_game_menu_show_event;

	[SerializeField]
	private UIButton m_button_perks;

	public Transform TransformButtonPerks { get { return m_button_perks.transform; } }

	///
	/// Callbacks
	///
	public void on_dismiss_click()
	{
		dismiss(false);
	}

	public void on_perks_click()
	{
		dismiss(true);

		ScreenManager.show<ScreenPerks>(UISource.WidgetHUDMenuButtonPerks);
	}

	public void on_perks_unavailable_click()
	{
		// Locked perks button: instead of navigating, floats the level-requirement text from the
		// perks button.
		show_flyoff_text(StringHelper.build_player_level_requirement(PerkManager.PlayerLevelRequirement), m_button_perks);
	}

	public void on_settings_click()
	{
		dismiss(true);

		ScreenManager.show<ScreenSettings>(UISource.WidgetHUDMenuButtonSettings);
	}

	///
	/// WidgetBase event handlers
	///
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Events are null when nobody has subscribed, so each raise is guarded.
		if (on_widget_game_menu_dismiss_event != null)
		{
			on_widget_game_menu_dismiss_event();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		m_button_perks.IsAvailable = PerkManager.IsUnlocked;

		if (on_widget_game_menu_show_event != null)
		{
			on_widget_game_menu_show_event();
		}
	}
}

/*
 * HUD menu panel that dismisses itself before opening the perks or settings screen, and raises
 * static events when it starts showing or dismissing. On each show it marks the perks button
 * available according to PerkManager.IsUnlocked. The unavailable click shows the player-level
 * requirement as flyoff text over that button instead.
 */
using System;
using UnityEngine;

public class WidgetMenu : WidgetBase
{
    [SerializeField] private UIButton       m_button_perks              = null;
    [SerializeField] private UITweener      m_tween_dismiss             = null;
    [SerializeField] private UITweener      m_tween_show                = null;

    public static event System.Action   on_widget_hud_menu_dismiss_event    = null;
    public static event System.Action   on_widget_hud_menu_show_event       = null;

    public Transform    TransformButtonPerks    { get { return m_button_perks.transform; } }

    public void on_dismiss_click()
    {
        this.dismiss();
    }

    public void on_perks_click()
    {
        this.dismiss();

        ScreenManager.show<ScreenPerks>(UISource.WidgetHUDMenuButtonPerks);
    }

    public void on_perks_unavailable_click()
    {
        this.show_flyoff_text(StringHelper.build_player_level_requirement(PerkManager.PlayerLevelRequirement), m_button_perks);
    }

    public void on_settings_click()
    {
        this.dismiss();

        ScreenManager.show<ScreenSettings>(UISource.WidgetHUDMenuButtonSettings);
    }

    /// <summary>
    /// The dismiss tween plays even when is_skipped is set; only the show tween honours skipping.
    /// </summary>
    protected override float play_tweens_dismiss(bool is_skipped)
    {
        return UIHelper.play(m_tween_dismiss, true, true);
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        if (is_skipped)
        {
            UIHelper.skip(m_tween_show);
            return 0.0f;
        }
        
        return UIHelper.play(m_tween_show, true, true);
    }

    protected override void stop_tweens()
    {
        base.stop_tweens();

        UIHelper.stop(m_tween_dismiss);
        UIHelper.stop(m_tween_show);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // The null check avoids invoking an event that has no subscribers.
        if (WidgetMenu.on_widget_hud_menu_dismiss_event != null)
        {
            WidgetMenu.on_widget_hud_menu_dismiss_event();
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // Availability is read again on every show, so perks unlocked while the menu is hidden
        // take effect the next time it opens.
        m_button_perks.IsAvailable              = PerkManager.IsUnlocked;
        
        if (WidgetMenu.on_widget_hud_menu_show_event != null)
        {
            WidgetMenu.on_widget_hud_menu_show_event();  
        }      
    }
}

/*
 * Starts the perks tutorial chain by highlighting the HUD menu button. register does nothing when
 * TutorialManager.is_complete reports the pair 00 and 05 done. Otherwise it attaches two static
 * listeners, one for a level-up screen closing and one for the tutorial heartbeat, and both lead
 * into unsubscribe_and_show. That method waits until perks are unlocked and the UI, map and game
 * menu pass its checks, then detaches both listeners so the checks stop running. Once shown, the
 * instance dismisses itself when the game menu opens.
 */
using System;

public class TutorialPerks_00 : TutorialInteractionHighlight
{
    public TutorialPerks_00()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_00, TutorialPerks_05>())
        {
            return;
        }
        ScreenBase.on_screen_dismiss_event += new Action<ScreenBase>(TutorialPerks_00.on_screen_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialPerks_00.on_tutorial_heartbeat_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        // Opening the game menu counts as the player following the highlight. The step then
        // dismisses itself, and step 01 listens for that dismiss.
        WidgetGameMenu.on_widget_game_menu_show_event += new Action(this.on_widget_hud_menu_show_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetGameMenu.on_widget_game_menu_show_event -= new Action(this.on_widget_hud_menu_show_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        return HUD.Bottom.TransformButtonMenu;
    }

    private static void on_screen_dismiss_listener(ScreenBase screen)
    {
        if (screen is ScreenPlayerLevelUp)
        {
            TutorialPerks_00.unsubscribe_and_show();
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialPerks_00.unsubscribe_and_show();
    }

    private void on_widget_hud_menu_show_listener()
    {
        this.dismiss(UISource.TutorialListener);
    }

    private static void unsubscribe_and_show()
    {
        // Any failing condition returns with both listeners still attached, so the next heartbeat
        // or level-up dismiss runs the whole check again.
        if (!PerkManager.IsUnlocked || TutorialManager.is_ui_busy() || !ScreenMap.IsMapIdle || HUD.Bottom.is_idle<WidgetGameMenu>() || HUD.Bottom.is_transitioning<WidgetGameMenu>())
        {
            return;
        }
        // A player who already has an Earth perk active skips the chain, and this step is not
        // shown below.
        if (PerkManager.get_num_perks_active(LineageType.Earth) > 0)
        {
            TutorialManager.skip_tutorial_chain<TutorialPerks_00>();
        }
        // Both listeners are removed whichever branch was taken above, so from here on the step is
        // either shown or its chain skipped, and it is never checked again.
        ScreenBase.on_screen_dismiss_event -= new Action<ScreenBase>(TutorialPerks_00.on_screen_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialPerks_00.on_tutorial_heartbeat_listener);
        if (PerkManager.get_num_perks_active(LineageType.Earth) == 0)
        {
            TutorialManager.show<TutorialPerks_00>();
        }
    }
}

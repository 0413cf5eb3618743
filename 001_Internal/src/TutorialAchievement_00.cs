/*
 * Highlights the HUD menu button once achievements can be claimed. register attaches static
 * listeners unless is_complete reports the tutorial pair done. A tier completion or a heartbeat
 * tries to show the tutorial, while claiming any achievement skips both this tutorial and
 * TutorialAchievement_01. Opening the menu screen dismisses the shown tutorial.
 */
using UnityEngine;

public class TutorialAchievement_00 : TutorialInteractionHighlight {
    public static void register() {
        if (TutorialManager.is_complete<TutorialAchievement_00, TutorialAchievement_01>()) {
            return;
        }
        Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
        Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    protected override void add_listeners() {
        base.add_listeners();
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override Transform get_widget_transform() {
        // restore_buttons runs on the menu button before it is returned as the highlight target.
        UIHelper.restore_buttons(HUD.Bottom.TransformButtonMenu);
        return HUD.Bottom.TransformButtonMenu;
    }

    private void on_screen_show_listener(ScreenBase screen) {
        if (screen is ScreenMenu) dismiss(UISource.TutorialListener);
    }

    private static void on_achievement_claimed_listener(Achievement achievement, int tier) {
        TutorialManager.skip<TutorialAchievement_00>();
        TutorialManager.skip<TutorialAchievement_01>();
    }

    private static void on_achievement_tier_complete_listener(Achievement achievement, int tier) {
        unsubscribe_and_show();
    }

    private static void on_tutorial_heartbeat_listener() {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        // Each guard returns with the listeners still attached, so a later tier completion or
        // heartbeat retries. Showing also needs at least one unclaimed achievement.
        if (TutorialManager.is_ui_busy()) return;
        if (!ScreenMap.IsMapIdle) return;
        if (TutorialManager.is_on_cooldown()) return;
        if (AchievementManager.NumUnclaimedAchievements == 0) return;
        // Listeners are removed before showing, so the tutorial is requested only once.
        Achievement.on_achievement_claimed_event -= on_achievement_claimed_listener;
        Achievement.on_achievement_tier_complete_event -= on_achievement_tier_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialAchievement_00>();
    }
}

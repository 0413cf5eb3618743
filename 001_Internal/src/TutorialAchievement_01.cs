/*
 * Second step of the achievement tutorial. When TutorialAchievement_00 is dismissed, it highlights
 * the achievements button on the menu screen, and it dismisses itself once the achievements screen
 * opens.
 */
using UnityEngine;

public class TutorialAchievement_01 : TutorialInteractionHighlight {
    public static void register() {
        if (TutorialManager.is_complete<TutorialAchievement_01>()) {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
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
        ScreenMenu screen = ScreenManager.get<ScreenMenu>();
        // Without an open menu screen there is no widget to highlight, so null is returned.
        if (screen == null) return null;
        return screen.TransformButtonAchievements;
    }

    private void on_screen_show_listener(ScreenBase screen) {
        if (screen is ScreenAchievements) dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        if (tutorial is TutorialAchievement_00) unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        // The listener is removed before showing, so later tutorial dismissals do not show this
        // step again.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialAchievement_01>();
    }
}

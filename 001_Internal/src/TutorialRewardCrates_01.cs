/*
 * Second reward crate step. On the dismiss of step 00 it highlights the reward crates button on
 * the menu screen, and it dismisses once the reward crates screen shows. The dismiss listener
 * detaches itself before showing, with no readiness check, so the step shows at most once per
 * registration.
 */
using System;

public class TutorialRewardCrates_01 : TutorialInteractionHighlight
{
    public TutorialRewardCrates_01()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialRewardCrates_01>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialRewardCrates_01.on_tutorial_dismiss_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ScreenBase.on_screen_show_event += new Action<ScreenBase>(this.on_screen_show_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= new Action<ScreenBase>(this.on_screen_show_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        // When ScreenManager has no menu screen, the highlight target is null.
        ScreenMenu screenMenu = ScreenManager.get<ScreenMenu>();
        if (screenMenu == null)
        {
            return null;
        }
        return screenMenu.TransformButtonRewardCrates;
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Any other screen showing leaves the step up; only the reward crates screen ends it.
        if (screen is ScreenRewardCrates)
        {
            this.dismiss(UISource.TutorialListener);
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialRewardCrates_00)
        {
            TutorialRewardCrates_01.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // Removal works with a fresh delegate because delegates to the same static method compare
        // equal.
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialRewardCrates_01.on_tutorial_dismiss_listener);
        TutorialManager.show<TutorialRewardCrates_01>();
    }
}

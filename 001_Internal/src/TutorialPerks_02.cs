/*
 * Third perks step, a plain TutorialBase with no highlight. It shows when either the perks screen
 * opens or step 01 is dismissed, whichever comes first while the UI is not busy. Both listeners
 * are removed together, so one show ends both triggers.
 */
using System;

public class TutorialPerks_02 : TutorialBase
{
    public TutorialPerks_02()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_02>())
        {
            return;
        }
        ScreenBase.on_screen_show_event += new Action<ScreenBase>(TutorialPerks_02.on_screen_show_listener);
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialPerks_02.on_tutorial_dismiss_listener);
    }

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenPerks)
        {
            TutorialPerks_02.unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPerks_01)
        {
            TutorialPerks_02.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // A busy UI leaves both listeners attached. With no heartbeat here, the step waits for the
        // next perks screen show or the next dismiss of step 01.
        if (TutorialManager.is_ui_busy())
        {
            return;
        }
        ScreenBase.on_screen_show_event -= new Action<ScreenBase>(TutorialPerks_02.on_screen_show_listener);
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialPerks_02.on_tutorial_dismiss_listener);
        TutorialManager.show<TutorialPerks_02>();
    }
}

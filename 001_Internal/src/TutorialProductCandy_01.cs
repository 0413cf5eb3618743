/*
 * Second candy step. On the dismiss of step 00 it shows, but only if the candy product screen is
 * active at that moment.
 */
using System;

public class TutorialProductCandy_01 : TutorialBase
{
    public TutorialProductCandy_01()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialProductCandy_01>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialProductCandy_01.on_tutorial_dismiss_listener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialProductCandy_00)
        {
            TutorialProductCandy_01.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // There is no heartbeat or second trigger. If the screen is not active when step 00 is
        // dismissed, the listener stays attached and waits for another dismiss of step 00.
        if (!ScreenManager.is_active<ScreenProductCandy>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialProductCandy_01.on_tutorial_dismiss_listener);
        TutorialManager.show<TutorialProductCandy_01>();
    }
}

/*
 * Final perks step, a plain TutorialBase shown on the dismiss of step 04 with no busy check. Its
 * single listener detaches itself first, so the step shows once.
 */
using System;

public class TutorialPerks_05 : TutorialBase
{
    public TutorialPerks_05()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_05>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialPerks_05.on_tutorial_dismiss_listener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPerks_04)
        {
            TutorialPerks_05.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // Removal works with a fresh delegate because delegates to the same static method compare
        // equal.
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialPerks_05.on_tutorial_dismiss_listener);
        TutorialManager.show<TutorialPerks_05>();
    }
}

/*
 * Shows a highlight over the festival launcher's button grid once the launcher screen is showing.
 * There are two triggers: the launcher screen showing, or TutorialFestival_00 being dismissed.
 * register subscribes both static listeners unless the step is already complete.
 * unsubscribe_and_show drops both listeners and shows the step only when the UI is not busy and
 * the launcher is active. A blocked attempt therefore keeps waiting for the next event.
 * get_widget_transform supplies the element that the base class lifts into its overlay.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFestival_01 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFestival_01>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region tutorial

    protected override Transform get_widget_transform()
    {
        ScreenFestivalLauncher screen = ScreenManager.get<ScreenFestivalLauncher>();
        if (screen == null)
        {
            // With no launcher screen the base class gets null here and dismisses the step with
            // UISource.NullReference.
            return null;
        }

        return screen.GridButtonsTransform;
    }

    #endregion

    #region listeners

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenFestivalLauncher)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase screen)
    {
        if (screen is TutorialFestival_00)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy())
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenFestivalLauncher>())
        {
            return;
        }

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFestival_01>();
    }

    #endregion
}

/*
 * Highlights the festival launcher's objectives button right after TutorialFestival_01 is
 * dismissed. That dismissal is the only trigger, and its listener unsubscribes itself before
 * showing, with no other checks. While shown, add_listeners also watches screen dismissals and
 * ends the step on the first one. remove_listeners undoes this alongside the base listeners.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFestival_02 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFestival_02>())
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region tutorial

    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
    }

    protected override Transform get_widget_transform()
    {
        ScreenFestivalLauncher screen = ScreenManager.get<ScreenFestivalLauncher>();
        if (screen == null)
        {
            return null;
        }

        return screen.TransformButtonObjectives;
    }
    
    #region listener

    /// <summary>
    /// The screen argument is ignored, so the dismissal of any screen ends the step, not only the
    /// launcher's.
    /// </summary>
    private void on_screen_dismiss_listener(ScreenBase screen)
    {
        dismiss(UISource.TutorialListener);
    }

    #endregion

    #endregion

    #region listeners

    private static void on_tutorial_dismiss_listener(TutorialBase screen)
    {
        if (screen is TutorialFestival_01)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFestival_02>();
    }

    #endregion
}

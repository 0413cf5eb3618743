/*
 * Highlights the first festival objective row the first time the objectives screen shows. register
 * hooks the screen-show event unless the step is complete. The listener then unsubscribes and
 * shows the step without further checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFestival_03 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFestival_03>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    #endregion

    #region tutorial

    protected override Transform get_widget_transform()
    {
        ScreenFestivalObjectives screen = ScreenManager.get<ScreenFestivalObjectives>();
        if (screen == null)
        {
            return null;
        }

        // The target is the first entry of the screen's sorted component list. When it is null,
        // null is returned and the base class dismisses the step with UISource.NullReference.
        WidgetScrollableFestivalObjective[] list = screen.get_sorted_component_list<WidgetScrollableFestivalObjective>(false);
        WidgetScrollableFestivalObjective first = list.first();
        if (first == null)
        {
            return null;
        }

        return first.transform;
    }

    #endregion

    #region listeners

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenFestivalObjectives)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        ScreenBase.on_screen_show_event -= on_screen_show_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFestival_03>();
    }

    #endregion
}

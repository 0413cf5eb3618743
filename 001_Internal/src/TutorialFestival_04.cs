/*
 * Highlights the festival reward toast while it is on screen. Two static triggers drive the
 * attempt: the toast's show tweens and the tutorial heartbeat. Because of the heartbeat, a toast
 * that appears while the UI is busy can still be caught on a later beat. unsubscribe_and_show
 * needs the festival to be Active or Concluding, an idle UI and map, and an active reward toast;
 * only then does it drop both triggers and show the step. Once shown, the step ends when the
 * objectives screen opens.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFestival_04 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFestival_04>())
        {
            return;
        }

        ToastBase.on_toast_tweens_show_event += on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    #endregion

    #region tutorial

    protected override void on_show_start()
    {
        base.on_show_start();

        // The base class positions the highlight only after its delay of at least 0.1, so the
        // toast's priority is already raised by then.
        HUD.Toaster.get<ToastFestivalReward>().set_to_ultra_priority();
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override Transform get_widget_transform()
    {
        ToastFestivalReward toast = HUD.Toaster.get<ToastFestivalReward>();
        UIHelper.restore_buttons(toast);
        return toast.transform;
    }

    #region listener

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only the objectives screen ends the step; other screens leave it showing.
        if (screen is ScreenFestivalObjectives)
        {
            dismiss(UISource.TutorialListener);
        }
    }

    #endregion

    #endregion

    #region listeners

    private static void on_toast_tweens_show_listener(ToastBase toast)
    {
        if (toast is ToastFestivalReward)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        // Any other feature state returns with both triggers still subscribed, so a later
        // heartbeat retries once the festival is Active or Concluding.
        if (FestivalManager.FeatureState != FeatureState.Active && FestivalManager.FeatureState != FeatureState.Concluding)
        {
            return;
        }

        if (TutorialManager.is_ui_busy())
        {
            return;
        }

        if (!ScreenMap.IsMapIdle)
        {
            return;
        }

        if (!HUD.Toaster.is_active<ToastFestivalReward>())
        {
            return;
        }

        ToastBase.on_toast_tweens_show_event -= on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFestival_04>();
    }

    #endregion
}

/*
 * Highlights the wheel screen's video display after TutorialFortuneWheel_01 is dismissed, if an
 * incentivised spin is available. That dismissal is the only trigger. If no tutorial is active,
 * the wheel screen is open and the incentive is available, the step unsubscribes and shows. A
 * failed check returns with the listener still registered for another _01 dismissal. While shown,
 * the step is dismissed by any popup showing or closing, any screen showing or closing, a spin
 * starting, or a watch-video click. Almost any change to the UI therefore ends it.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFortuneWheel_02 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFortuneWheel_02>())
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

        // Each of these six subscriptions is mirrored in remove_listeners in the same groups; a
        // subscription added here without its removal would keep calling dismiss after the step
        // ends.
        PopupBase.on_popup_show_event += on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

        ScreenBase.on_screen_show_event += on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;

        ScreenFortuneWheel.on_screen_fortune_wheel_spin_start_event += on_screen_fortune_wheel_spin_start_listener;

        UIBase.on_watch_video_clicked_event += on_watch_video_click_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;

        ScreenFortuneWheel.on_screen_fortune_wheel_spin_start_event -= on_screen_fortune_wheel_spin_start_listener;

        UIBase.on_watch_video_clicked_event -= on_watch_video_click_listener;
    }

    #region listeners

    private void on_popup_show_listener(PopupBase popup)
    {
        dismiss(UISource.TutorialListener);
    }

    private void on_popup_dismiss_listener(PopupBase popup)
    {
        dismiss(UISource.TutorialListener);
    }

    /// <summary>
    /// Screen and popup arguments are ignored, so every show or dismiss of any screen or popup
    /// counts, not only the wheel's.
    /// </summary>
    private void on_screen_show_listener(ScreenBase screen)
    {
        dismiss(UISource.TutorialListener);
    }

    private void on_screen_dismiss_listener(ScreenBase screen)
    {
        dismiss(UISource.TutorialListener);
    }

    private void on_screen_fortune_wheel_spin_start_listener()
    {
        dismiss(UISource.TutorialListener);
    }

    /// <summary>
    /// A click on watch video, which is the highlighted display's purpose, ends the step like any
    /// other listed event.
    /// </summary>
    private void on_watch_video_click_listener(UIBase ui)
    {
        dismiss(UISource.TutorialListener);
    }

    #endregion

    protected override Transform get_widget_transform()
    {
        ScreenFortuneWheel screen = ScreenManager.get<ScreenFortuneWheel>();
        if (screen == null)
        {
            return null;
        }

        UIHelper.restore_buttons(screen.DisplayVideoTransform);
        return screen.DisplayVideoTransform;
    }

    #endregion

    #region listeners

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialFortuneWheel_01)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        // This checks for any active tutorial rather than a busy UI, so it does not block on other
        // UI in the way the festival steps do.
        if (TutorialManager.is_any_active())
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenFortuneWheel>())
        {
            return;
        }

        if (!FortuneWheelManager.IsIncentAvailable)
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFortuneWheel_02>();
    }

    #endregion
}

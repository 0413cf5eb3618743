/*
 * First step of the festival tutorial: highlights the festival timer toast once a festival is
 * active and the UI and map are idle. Three static triggers, a festival state change, the timer
 * toast's show tweens and the tutorial heartbeat, all lead to unsubscribe_and_show, which removes
 * all three listeners before showing so the step appears once. While shown, opening the festival
 * state popup or the festival launcher screen dismisses it.
 */
using UnityEngine;

public class TutorialFestival_00 : TutorialInteractionHighlight
{
    #region Registration

    public static void register()
    {
        // Registration is skipped when TutorialManager.is_complete reports this step and
        // TutorialFestival_05 complete.
        if (TutorialManager.is_complete<TutorialFestival_00, TutorialFestival_05>())
            return;

        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
        ToastBase.on_toast_tweens_show_event += on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    #endregion

    #region Protocols

    #region TutorialInteractionHighlight

    protected override void add_listeners()
    {
        base.add_listeners();
        PopupBase.on_popup_show_event += on_popup_show_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override Transform get_widget_transform()
    {
        var toast = HUD.Toaster.get<ToastFestivalTimer>();
        // The toast's buttons are restored before its transform is returned for highlighting.
        UIHelper.restore_buttons(toast);
        return toast.transform;
    }

    #endregion

    #endregion

    #region Events

    #region Popup Base

    void on_popup_show_listener(PopupBase popup)
    {
        // Only the festival state popup ends this step; other popups leave it up.
        if (popup is PopupFestivalState)
            dismiss(UISource.TutorialListener);
    }

    #endregion

    #region Screen Base

    void on_screen_show_listener(ScreenBase screen)
    {
        // Only the festival launcher screen ends this step; other screens leave it up.
        if (screen is ScreenFestivalLauncher)
            dismiss(UISource.TutorialListener);
    }

    #endregion

    #region Toast Base

    static void on_toast_tweens_show_listener(ToastBase toast)
    {
        if (toast is ToastFestivalTimer)
            unsubscribe_and_show();
    }

    #endregion

    #region Festival Manager

    static void on_festival_state_changed_listener()
    {
        unsubscribe_and_show();
    }

    #endregion

    #region Tutorial Manager

    static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    static void unsubscribe_and_show()
    {
        // Each guard returns with all three listeners attached, so a later event or heartbeat
        // tries again.
        if (FestivalManager.FeatureState != FeatureState.Active)
            return;
        if (TutorialManager.is_ui_busy())
            return;
        if (!ScreenMap.IsMapIdle)
            return;
        if (!HUD.Toaster.is_active<ToastFestivalTimer>())
            return;
        // Only when the state popup is pending must it already be viewed for the active festival
        // in the Active state; with nothing pending this check passes.
        if (PopupFestivalState.IsPending)
            if (!PopupFestivalState.is_viewed(FestivalManager.ActiveFestivalType, FeatureState.Active))
                return;

        // All three triggers are removed together so none of them can show the step a second time.
        FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
        ToastBase.on_toast_tweens_show_event -= on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialFestival_00>();
    }

    #endregion
}

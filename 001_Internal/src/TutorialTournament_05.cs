/*
 * Shows a tutorial step that highlights the tournament timer toast once the player is enrolled in
 * an active tournament. register subscribes three static listeners unless the step is already
 * complete, and a tournament state change, the timer toast showing, or the tutorial heartbeat each
 * retry unsubscribe_and_show. While the step is shown, opening the tournament state popup or the
 * tournament launcher or leaderboard screen dismisses it.
 */
using UnityEngine;

public class TutorialTournament_05 : TutorialInteractionHighlight
{
    #region TutorialInteractionHighlight Class

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialTournament_05>())
        {
            return;
        }

        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
        ToastBase.on_toast_tweens_show_event += on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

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
        ToastTournamentTimer toaster_widget = HUD.Toaster.get<ToastTournamentTimer>();
        UIHelper.restore_buttons(toaster_widget);

        return (toaster_widget.transform);
    }

    #endregion

    #region Private Methods

    void on_popup_show_listener(PopupBase popup)
    {
        if(popup is PopupTournamentState)
        {
            dismiss(UISource.TutorialListener);
        }
    }

    void on_screen_show_listener(ScreenBase screen)
    {
        if(screen is ScreenTournamentLauncher || screen is ScreenTournamentLeaderboard)
        {
            dismiss(UISource.TutorialListener);
        }
    }

    #endregion

    #region Static Methods

    static void on_toast_tweens_show_listener(ToastBase toast)
    {
        if(toast is ToastTournamentTimer)
        {
            unsubscribe_and_show();
        }
    }

    static void on_tournament_state_changed_listener()
    {
        unsubscribe_and_show();
    }

    static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        // Each check here returns without unsubscribing, so a later event or heartbeat tries
        // again; the step waits until the feature is active with no server reply pending, the UI
        // is free, the map is idle, the timer toast is active and the player is enrolled.
        if (TournamentManager.FeatureState != FeatureState.Active || TournamentManager.IsWaitingForServer)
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

        if (!HUD.Toaster.is_active<ToastTournamentTimer>())
        {
            return;
        }

        if (!TournamentManager.IsEnrolled)
        {
            return;
        }

        // All three static hooks are removed before show, so only the first call that passes every
        // check above shows the step.
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
        ToastBase.on_toast_tweens_show_event -= on_toast_tweens_show_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialTournament_05>();
    }

    #endregion
}

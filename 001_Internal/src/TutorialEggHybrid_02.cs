/*
 * Third step of the hybrid-egg chain: shown once step 01 is dismissed, it highlights the
 * incubation-start button in the bottom HUD and dismisses itself as soon as any screen is shown.
 */
using UnityEngine;

public class TutorialEggHybrid_02 : TutorialInteractionHighlight
{
    #region Registration

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialEggHybrid_02>())
            return;

        on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region Protocols

    #region TutorialInteractionHighlight

    protected override void add_listeners()
    {
        base.add_listeners();
        // The screen type is not checked, so any screen show ends this step, whether opened
        // through the highlighted button or otherwise.
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override Transform get_widget_transform()
    {
        return HUD.Bottom.TransformButtonIncubationStart;
    }

    #endregion

    #endregion

    #region Events

    #region Screen Base

    void on_screen_show_listener(ScreenBase screen)
    {
        dismiss(UISource.TutorialListener);
    }

    #endregion

    #region Tutorial Base

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only step 01's dismissal shows this step; other dismissals leave the listener attached.
        if (tutorial is TutorialEggHybrid_01)
            unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    static void unsubscribe_and_show()
    {
        // The listener is removed before show so the step is shown only once.
        on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialEggHybrid_02>();
    }

    #endregion
}

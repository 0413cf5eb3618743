/*
 * Sixth step of the hybrid-egg chain: after step 04 is dismissed it highlights the confirm button
 * on ScreenEggHybrid and dismisses itself when any screen is dismissed. Step 00's registration
 * treats the chain as done through this step.
 */
using UnityEngine;

public class TutorialEggHybrid_05 : TutorialInteractionHighlight
{
    #region Registration

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialEggHybrid_05>())
            return;

        on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region Protocols

    #region TutorialInteractionHighlight

    protected override void add_listeners()
    {
        base.add_listeners();
        // The screen type is not checked, so any screen dismissal ends this step, not only that of
        // ScreenEggHybrid.
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
    }

    protected override Transform get_widget_transform()
    {
        var screen = ScreenManager.get<ScreenEggHybrid>();
        // Without the hybrid screen there is no confirm button to highlight, so null is returned.
        if (screen == null) return null;
        return screen.TransformButtonConfirm;
    }

    #endregion

    #endregion

    #region Events

    #region Screen Base

    void on_screen_dismiss_listener(ScreenBase screen)
    {
        dismiss(UISource.TutorialListener);
    }

    #endregion

    #region Tutorial Base

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only step 04's dismissal shows this step.
        if (tutorial is TutorialEggHybrid_04)
            unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    static void unsubscribe_and_show()
    {
        on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        // The listener is removed before show so the step is shown only once.
        TutorialManager.show<TutorialEggHybrid_05>();
    }

    #endregion
}

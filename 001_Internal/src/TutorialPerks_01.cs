/*
 * Second perks step. As soon as step 00 is dismissed it highlights the perks button inside the
 * game menu, and it dismisses itself when the menu closes. The static dismiss listener detaches
 * itself before showing, so the step shows at most once per registration.
 */
using System;

public class TutorialPerks_01 : TutorialInteractionHighlight
{
    public TutorialPerks_01()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_01>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialPerks_01.on_tutorial_dismiss_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        // Any close of the game menu ends this step, whether or not the perks screen was opened.
        WidgetGameMenu.on_widget_game_menu_dismiss_event += new Action(this.on_widget_game_menu_dismiss_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetGameMenu.on_widget_game_menu_dismiss_event -= new Action(this.on_widget_game_menu_dismiss_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        return HUD.Bottom.TransformMenuButtonPerks;
    }

    private void on_widget_game_menu_dismiss_listener()
    {
        this.dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPerks_00)
        {
            TutorialPerks_01.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // There is no readiness check here, so the step shows on the same dismiss of step 00 that
        // triggered it.
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialPerks_01.on_tutorial_dismiss_listener);
        TutorialManager.show<TutorialPerks_01>();
    }
}

/*
 * Highlights the wheel's spin button once the wheel screen is open. There are two entry points:
 * the screen showing, or TutorialFortuneWheel_00 being dismissed. unsubscribe_and_show needs no
 * other tutorial active, the wheel screen active and at least one token. It then drops both
 * triggers and either skips this step and the next for a player who has spent tokens, or shows the
 * step. While shown, starting a spin tombstones the step, and the spin's completion dismisses it.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFortuneWheel_01 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFortuneWheel_01>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    #endregion

    #region tutorial

    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenFortuneWheel.on_screen_fortune_wheel_spin_start_event += on_screen_fortune_wheel_spin_start_listener;
        ScreenFortuneWheel.on_screen_fortune_wheel_spin_complete_event += on_screen_fortune_wheel_spin_complete_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        ScreenFortuneWheel.on_screen_fortune_wheel_spin_start_event -= on_screen_fortune_wheel_spin_start_listener;
        ScreenFortuneWheel.on_screen_fortune_wheel_spin_complete_event -= on_screen_fortune_wheel_spin_complete_listener;
    }

    protected override Transform get_widget_transform()
    {
        ScreenFortuneWheel screen = ScreenManager.get<ScreenFortuneWheel>();
        if (screen == null)
        {
            return null;
        }

        UIHelper.restore_buttons(screen.TransformButtonSpin);
        return screen.TransformButtonSpin;
    }
    
    #region listeners

    private void on_screen_fortune_wheel_spin_start_listener()
    {
        // Through TutorialInteractionHighlight.on_tombstone, this returns the spin button to its
        // original parent, position and layer while the wheel turns.
        tombstone();
        // Tombstoning drops the listeners, and the spin's completion still has to dismiss the step.
        ScreenFortuneWheel.on_screen_fortune_wheel_spin_complete_event += on_screen_fortune_wheel_spin_complete_listener;
    }

    private void on_screen_fortune_wheel_spin_complete_listener()
    {
        // Dismissal waits for the spin to finish. TutorialFortuneWheel_02 listens for this
        // dismissal, so its video highlight is tried only after the wheel has stopped.
        dismiss(UISource.TutorialListener);
    }

    #endregion

    #endregion

    #region listeners

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenFortuneWheel)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialFortuneWheel_00)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_any_active())
        {
            return;
        }

        // A failed check keeps both triggers, so the next wheel screen show tries again.
        if (!ScreenManager.is_active<ScreenFortuneWheel>())
        {
            return;
        }

        if (!CurrencyManager.has_amount(CurrencyType.TokenFortuneWheel, 1d))
        {
            return;
        }

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // skip the tutorial if the player's already interacted with UI
        // or if the game has been updated
        if (Statistics.get_num_spent(CurrencyType.TokenFortuneWheel) > 0)
        {
            // This skips this step and _02, the rest of the wheel sequence.
            TutorialManager.skip<TutorialFortuneWheel_01>();
            TutorialManager.skip<TutorialFortuneWheel_02>();
            return;
        }

        // show the actual tutorial
        TutorialManager.show<TutorialFortuneWheel_01>();
    }

    #endregion
}

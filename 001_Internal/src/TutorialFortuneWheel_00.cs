/*
 * Highlights the fortune wheel toast to lead the player into the wheel screen. The heartbeat is
 * the only trigger. Each beat needs a UI that is not busy, an idle map, no tutorial cooldown, an
 * active wheel toast and at least one wheel token. If any check fails it returns, and the next
 * beat retries. Once all checks pass, the heartbeat is dropped. A player who has already spent a
 * wheel token skips this step and the two wheel steps after it; otherwise the step shows. Opening
 * the wheel screen ends it.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFortuneWheel_00 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFortuneWheel_00>())
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    #endregion

    #region tutorial

    protected override void on_show_start()
    {
        base.on_show_start();
        
        // toast
        HUD.Toaster.get<ToastFortuneWheel>().set_to_ultra_priority();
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
        ToastFortuneWheel toast = HUD.Toaster.get<ToastFortuneWheel>();
        UIHelper.restore_buttons(toast);
        return toast.transform;
    }

    #region listener

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only the wheel screen ends the step; other screens leave it showing.
        if (screen is ScreenFortuneWheel)
        {
            dismiss(UISource.TutorialListener);
        }
    }

    #endregion

    #endregion

    #region listeners

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy())
        {
            return;
        }

        if (!ScreenMap.IsMapIdle)
        {
            return;
        }

        // Unlike the festival steps, this trigger also waits out TutorialManager's cooldown.
        if (TutorialManager.is_on_cooldown())
        {
            return;
        }

        if (!HUD.Toaster.is_active<ToastFortuneWheel>())
        {
            return;
        }

        if (!CurrencyManager.has_amount(CurrencyType.TokenFortuneWheel, 1d))
        {
            return;
        }

        // The heartbeat is dropped before the spent check, so once past the gates the step is
        // either shown or skipped, never retried.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // skip the tutorial if the player's already interacted with UI
        // or if the game has been updated
        if (Statistics.get_num_spent(CurrencyType.TokenFortuneWheel) > 0)
        {
            // Skipping _01 and _02 as well ends the whole wheel sequence from this first step.
            TutorialManager.skip<TutorialFortuneWheel_00>();
            TutorialManager.skip<TutorialFortuneWheel_01>();
            TutorialManager.skip<TutorialFortuneWheel_02>();
            return;
        }

        // show the actual tutorial
        TutorialManager.show<TutorialFortuneWheel_00>();
    }

    #endregion
}

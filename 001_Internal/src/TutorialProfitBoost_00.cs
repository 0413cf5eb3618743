/*
 * First profit boost step. It highlights the profit boost toast and dismisses when the profit
 * boost popup opens. A habitat unlock or the heartbeat triggers unsubscribe_and_show. That method
 * waits for an idle UI and map, no tutorial cooldown, an active toast, at least two animals and no
 * boost token held. Once these pass it detaches both listeners for good. A player with a recorded
 * profit boost then gets steps 00, 01 and 02 skipped instead of shown.
 */
using System;

public class TutorialProfitBoost_00 : TutorialInteractionHighlight
{
    public TutorialProfitBoost_00()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialProfitBoost_00, TutorialProfitBoost_02>())
        {
            return;
        }
        HabitatManager.on_habitat_unlocked_event += new Action<HabitatType>(TutorialProfitBoost_00.on_habitat_unlocked_listener);
        TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialProfitBoost_00.on_tutorial_heartbeat_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        PopupBase.on_popup_show_event += new Action<PopupBase>(this.on_popup_show_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        PopupBase.on_popup_show_event -= new Action<PopupBase>(this.on_popup_show_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        ToastProfitBoost toastProfitBoost = HUD.Toaster.get<ToastProfitBoost>();
        UIHelper.restore_buttons(toastProfitBoost);
        return toastProfitBoost.transform;
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupProfitBoost)
        {
            this.dismiss(UISource.TutorialListener);
        }
    }

    private static void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        TutorialProfitBoost_00.unsubscribe_and_show();
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialProfitBoost_00.unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // For example, with one animal, or while holding one or more TokenProfitBoost, the method
        // returns. The check repeats on each heartbeat or habitat unlock until the case changes.
        if (TutorialManager.is_ui_busy() || !ScreenMap.IsMapIdle || TutorialManager.is_on_cooldown() || !HUD.Toaster.is_active<ToastProfitBoost>() || AnimalManager.NumAnimals < 2 || CurrencyManager.has_amount(CurrencyType.TokenProfitBoost, 1.0))
        {
            return;
        }
        HabitatManager.on_habitat_unlocked_event -= new Action<HabitatType>(TutorialProfitBoost_00.on_habitat_unlocked_listener);
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialProfitBoost_00.on_tutorial_heartbeat_listener);
        // The listeners are already detached at this point, so a player who has boosted before is
        // never checked again. The three skips end the chain.
        if (Statistics.get_num_profit_boost() > 0)
        {
            TutorialManager.skip<TutorialProfitBoost_00>();
            TutorialManager.skip<TutorialProfitBoost_01>();
            TutorialManager.skip<TutorialProfitBoost_02>();
            return;
        }
        TutorialManager.show<TutorialProfitBoost_00>();
    }
}

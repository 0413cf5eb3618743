/*
 * Third boost step. It highlights the activate button in the profit boost popup and dismisses on
 * any profit boost activation. It listens for the dismiss of both step 00 and step 01, so either
 * can lead to it. When the gate passes, the dismiss listener detaches, and the step is either
 * shown or skipped for a player with a recorded boost.
 */
using System;
using UnityEngine;

public class TutorialProfitBoost_02 : TutorialInteractionHighlight
{
    public TutorialProfitBoost_02()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialProfitBoost_02>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialProfitBoost_02.on_tutorial_dismiss_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        // The listener ignores both arguments, so an activation of any lineage from any source
        // ends the step.
        ProfitBoostManager.on_profit_boost_activated_event += new Action<LineageType, ProfitBoostSource>(this.on_profit_boost_activated_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ProfitBoostManager.on_profit_boost_activated_event -= new Action<LineageType, ProfitBoostSource>(this.on_profit_boost_activated_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        PopupProfitBoost popupProfitBoost = PopupManager.get<PopupProfitBoost>();
        if (popupProfitBoost == null)
        {
            return null;
        }
        // The activate button has restore_buttons applied before it becomes the highlight target;
        // without a popup the target is null.
        Transform transform = popupProfitBoost.TransformButtonActivate;
        UIHelper.restore_buttons(transform);
        return transform;
    }

    private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        this.dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialProfitBoost_01)
        {
            // The two type checks are separate, and a dismissed tutorial matches at most one of
            // them, so each dismiss makes at most one call.
            TutorialProfitBoost_02.unsubscribe_and_show();
        }
        if (tutorial is TutorialProfitBoost_00)
        {
            TutorialProfitBoost_02.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // As step 01: waits, still subscribed, while another tutorial (step 01 itself, shown on the
        // same dismiss of step 00) is up or the boost popup is not open.
        if (TutorialManager.is_any_active() || !PopupManager.is_active<PopupProfitBoost>())
        {
            return;
        }
        // This is the only listener this step has, so removing it ends all triggers.
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialProfitBoost_02.on_tutorial_dismiss_listener);
        // A player who has already boosted gets a skip in place of a show.
        if (Statistics.get_num_profit_boost() > 0)
        {
            TutorialManager.skip<TutorialProfitBoost_02>();
            return;
        }
        TutorialManager.show<TutorialProfitBoost_02>();
    }
}

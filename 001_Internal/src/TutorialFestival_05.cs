/*
 * Highlights the first sub-objective of the first festival objective when its reward is ready to
 * claim. Attempts come from the objectives screen showing and from TutorialFestival_04 being
 * dismissed. unsubscribe_and_show first needs unclaimed rewards, a UI that is not busy, and a
 * first objective with sub-objectives. If the first sub-objective is missing or already claimed,
 * the step is skipped. If it is not ready yet, the triggers stay subscribed for another try. While
 * shown, any reward claim dismisses the step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialFestival_05 : TutorialInteractionHighlight
{
    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialFestival_05>())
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

        RewardBase.on_reward_claim_event += on_reward_claim_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        RewardBase.on_reward_claim_event -= on_reward_claim_listener;
    }
    
    protected override Transform get_widget_transform()
    {
        ScreenFestivalObjectives screen = ScreenManager.get<ScreenFestivalObjectives>();
        if (screen == null)
        {
            return null;
        }

        WidgetScrollableFestivalObjective[] list = screen.get_sorted_component_list<WidgetScrollableFestivalObjective>(false);
        WidgetScrollableFestivalObjective first = list.first();
        if (first == null)
        {
            return null;
        }

        // This is the same two-level lookup as in unsubscribe_and_show: the first objective row,
        // then its first sub-objective row. A null at either level dismisses the step through the
        // base class.
        WidgetFestivalSubObjective[] list_sub = first.get_sorted_component_list<WidgetFestivalSubObjective>(false);
        WidgetFestivalSubObjective first_sub = list_sub.first();
        if (first_sub == null)
        {
            return null;
        }

        return first_sub.transform;
    }

    #region listeners

    private void on_popup_show_listener(PopupBase popup)
    {
        dismiss(UISource.TutorialListener);
    }

    /// <summary>
    /// The reward argument is ignored, so claiming any reward ends the step.
    /// </summary>
    private void on_reward_claim_listener(RewardBase reward)
    {
        dismiss(UISource.TutorialListener);
    }

    #endregion

    #endregion

    #region listeners

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenFestivalObjectives)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase screen)
    {
        if (screen is TutorialFestival_04)
        {
            unsubscribe_and_show();
        }
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        // With zero unclaimed rewards nothing can be claimed; the triggers stay for a later
        // attempt.
        if (FestivalManager.NumUnclaimedRewards == 0)
        {
            return;
        }

        if (TutorialManager.is_ui_busy())
        {
            return;
        }

        FestivalObjective[] arr = FestivalManager.get_objectives();
        // The array check comes first in the ||, so arr[0] is read only when the array has at
        // least one element.
        if (ZooHelper.is_null_empty(arr) || ZooHelper.is_null_empty(arr[0].SubObjectives))
        {
            return;
        }

        FestivalObjective first = arr.first();
        if (first == null)
        {
            return;
        }

        FestivalObjective.SubObjective sub_first = first.SubObjectives.first();
        // A claimed first sub-objective leaves nothing to point at, so the step is skipped rather
        // than shown.
        if (sub_first == null || sub_first.IsClaimed)
        {
            TutorialManager.skip<TutorialFestival_05>();
            return;
        }

        // A reward that is not yet ready returns with both listeners kept. The next objectives
        // screen show or TutorialFestival_04 dismissal tries again.
        if (!sub_first.IsRewardReady)
        {
            return;
        }
        
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialFestival_05>();
    }

    #endregion
}

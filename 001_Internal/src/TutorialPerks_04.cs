/*
 * Fifth perks step. After step 03 is dismissed it highlights the perk info panel on the perks
 * screen and ends when any perk is activated. The dismiss listener also attaches a heartbeat
 * listener, so a busy UI only delays the show, and a successful show detaches both listeners.
 * get_widget_transform walks from the screen to the info widget to the product widget and returns
 * null if any one is missing. When all three exist, it turns on the gift and input of the product
 * widget before returning the panel.
 */
using System;

public class TutorialPerks_04 : TutorialInteractionHighlight
{
    public TutorialPerks_04()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_04>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialPerks_04.on_tutorial_dismiss_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        // The listener ignores its argument, so activating any perk ends the step, not only the
        // one under the highlight.
        PerkManager.on_perk_activated_event += new Action<PerkDefinition>(this.on_perk_activated_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        PerkManager.on_perk_activated_event -= new Action<PerkDefinition>(this.on_perk_activated_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        ScreenPerks screen_base = ScreenManager.get<ScreenPerks>();
        if (screen_base == null)
        {
            return null;
        }
        WidgetPerkInfo widget_perk_info = screen_base.WidgetPerkInfo;
        if (widget_perk_info == null)
        {
            return null;
        }
        WidgetProductPerk widget_product = widget_perk_info.WidgetProduct;
        if (widget_product == null)
        {
            return null;
        }
        // These two calls run as side effects of fetching the highlight target, so they happen on
        // each request for the transform and only when all three objects exist.
        widget_product.toggle_gift(true);
        widget_product.set_input_enabled(true);
        return widget_perk_info.transform;
    }

    private void on_perk_activated_listener(PerkDefinition perk)
    {
        this.dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPerks_03)
        {
            // The dismiss comes once, so a busy UI at that moment leaves the step to the
            // heartbeat, which tries again every second.
            TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialPerks_04.on_tutorial_heartbeat_listener);
            TutorialPerks_04.unsubscribe_and_show();
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialPerks_04.unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // If the UI is busy (another tutorial up counts as busy), the listeners stay attached, and
        // the heartbeat shows this step once the UI is idle.
        if (TutorialManager.is_ui_busy())
        {
            return;
        }
        // Removing a handler that is not attached leaves a C# event unchanged, so both removals
        // work whichever path led here. Delegates to the same static method compare equal, so the
        // new delegates match the ones added.
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialPerks_04.on_tutorial_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialPerks_04.on_tutorial_heartbeat_listener);
        TutorialManager.show<TutorialPerks_04>();
    }
}

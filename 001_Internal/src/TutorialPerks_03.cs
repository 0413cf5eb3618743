using System;

public class TutorialPerks_03 : TutorialInteractionHighlight
{
    public TutorialPerks_03()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPerks_03>())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialPerks_03.on_tutorial_dismiss_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        // Opening a perk's info panel is the action that completes this step.
        WidgetPerkInfo.on_widget_perk_info_show_event += new Action<WidgetPerkInfo>(this.on_widget_perk_info_show_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetPerkInfo.on_widget_perk_info_show_event -= new Action<WidgetPerkInfo>(this.on_widget_perk_info_show_listener);
    }

    /// <summary>
    /// Highlights the first perk widget, at index 0, 0; this returns null while the perks screen or
    /// that widget is not available.
    /// </summary>
    protected override UnityEngine.Transform get_widget_transform()
    {
        ScreenPerks screen_base = ScreenManager.get<ScreenPerks>();
        if (screen_base == null)
        {
            return null;
        }
        WidgetPerk widget_perk = screen_base.get_widget_perk(0, 0);
        if (widget_perk == null)
        {
            return null;
        }
        return widget_perk.transform;
    }

    private void on_widget_perk_info_show_listener(WidgetPerkInfo widget)
    {
        this.dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPerks_02)
        {
            // The dismiss comes once, so a busy UI at that moment leaves the step to the
            // heartbeat, which tries again every second.
            TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialPerks_03.on_tutorial_heartbeat_listener);
            TutorialPerks_03.unsubscribe_and_show();
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialPerks_03.unsubscribe_and_show();
    }

    /// <summary>
    /// Shown only after step 02 is dismissed; if the UI is busy at that moment (another tutorial
    /// up counts as busy) the listeners stay attached, and the heartbeat shows this step once the
    /// UI is idle.
    /// </summary>
    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy())
        {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialPerks_03.on_tutorial_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialPerks_03.on_tutorial_heartbeat_listener);
        TutorialManager.show<TutorialPerks_03>();
    }
}

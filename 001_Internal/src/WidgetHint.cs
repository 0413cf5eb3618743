using System;
using UnityEngine;

/// <summary>
/// Base for hint prompts; any press, main pause or incent redirect dismisses the hint, which then
/// returns to the pool.
/// </summary>
public abstract class WidgetHint : WidgetBase
{
    #region Events
    public static event Action<WidgetHint> on_widget_hint_dismiss_event;
    public static event Action<WidgetHint> on_widget_hint_show_event;
    #endregion

    /// <summary>
    /// Add Listeners overidable callback
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();

        // UI Listeners
        UICamera.onPress += on_touch_listener;

        // Event Listeners
        UIManager.on_ui_incent_redirect_event += on_ui_incent_redirect_listener;
    }

    /// <summary>
    /// Remove Listeners overidable callback
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();

        // UI Listeners
        UICamera.onPress -= on_touch_listener;

        // Event Listeners
        UIManager.on_ui_incent_redirect_event -= on_ui_incent_redirect_listener;
    }

    /// <summary>
    /// Cache Position Data
    /// </summary>
    protected virtual void cache_position_data() { }

    /// <summary>
    /// On Dismiss Start
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Notify
        if (on_widget_hint_dismiss_event != null)
        {
            on_widget_hint_dismiss_event.Invoke(this);
        }

        // Return To Pool
        return_to_pool(true);
    }

    /// <summary>
    /// On Show Start
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();
        if(on_widget_hint_show_event != null)
        {
            on_widget_hint_show_event.Invoke(this);
        }
    }

    /// <summary>
    /// on_main_pause_listener MasterBase override callback
    /// </summary>
    protected override void on_main_pause_listener()
    {
        dismiss(false);
    }

    /// <summary>
    /// On Touch Listener UICamera callback
    /// </summary>
    private void on_touch_listener(GameObject game_object, bool is_pressed)
    {
        dismiss(false);
    }

    /// <summary>
    /// On Ui Incent Redirect
    /// </summary>
    private void on_ui_incent_redirect_listener(IncentType incent_type)
    {
        dismiss(false);
    }
}

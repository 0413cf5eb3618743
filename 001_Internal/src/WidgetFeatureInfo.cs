/*
 * Toggles an info bubble for a feature. Showing it moves the widget under the "PanelForeground"
 * panel and plays the tweens forward. Dismissing plays them in reverse and, once their duration
 * passes, hides the bubble and returns the widget to the parent it had in Awake. A static show
 * event makes every other instance dismiss, so only one bubble stays open, and any popup or screen
 * being shown also dismisses it. SecondsShown counts from the last show_info call, measured with
 * Main.CurrentTime.
 */
using System;
using UnityEngine;

public class WidgetFeatureInfo : WidgetBase {
    [SerializeField]
    GameObject m_display_info;
    [SerializeField]
    UILabel m_label_info;
    [SerializeField]
    UITweener[] m_tweens_info;

    [SerializeField]
    FeatureInfoType m_feature_info_type = FeatureInfoType.Invalid;

    /// <summary>
    /// Set in Awake; it stays null when no "PanelForeground" panel is found.
    /// </summary>
    private Transform m_transform_foreground;
    /// <summary>
    /// The parent at Awake time, restored after each dismissal.
    /// </summary>
    private Transform m_transform_default;

    private Coroutine m_wait_for_tweens;
    private double m_time_shown;

    // event
    public static event Action<WidgetFeatureInfo> on_widget_feature_info_dismiss_event;
    public static event Action<WidgetFeatureInfo> on_widget_feature_info_show_event;

    // property
    public FeatureInfoType FeatureInfoType {
        get { return m_feature_info_type; }
    }

    // property
    public double SecondsShown {
        get { return Main.CurrentTime - m_time_shown; }
    }

    // method
    public void on_button_click() {
        if (m_display_info.activeSelf) {
            dismiss_info();
        }
        else {
            show_info();
        }
    }

    // method
    public void dismiss_info() {
        // Returns when the bubble is already hidden, so the many listeners calling this do nothing
        // extra.
        if (!m_display_info.activeSelf) {
            return;
        }

        // The returned tween duration delays the hide and reparent until the reverse tweens
        // finish.
        var duration = UIHelper.play(m_tweens_info, false);
        TimeHelper.wait_to_call(this, on_wait_for_tweens_complete, ref m_wait_for_tweens, duration);

        // Fires when dismissal starts, before the tweens end.
        if (on_widget_feature_info_dismiss_event != null) {
            on_widget_feature_info_dismiss_event(this);
        }
    }

    // method
    public override void on_stop_all_coroutines() {
        base.on_stop_all_coroutines();
        // Cleared so the handle doesn't keep pointing at a coroutine that was stopped.
        m_wait_for_tweens = null;
    }

    // method
    public void set_info(string info) {
        UIHelper.set_value(m_label_info, info);
    }

    // method
    public void show_info() {
        UIHelper.set_parent(this, m_transform_foreground);

        // True only when the bubble was hidden before this call; it is passed to UIHelper.play as
        // its third argument.
        var show_info_changed = !m_display_info.activeSelf;
        NGUITools.SetActive(m_display_info, true);
        UIHelper.play(m_tweens_info, true, show_info_changed);

        m_time_shown = Main.CurrentTime;

        if (on_widget_feature_info_show_event != null) {
            on_widget_feature_info_show_event(this);
        }
    }

    // method
    protected override void add_listeners() {
        base.add_listeners();

        PopupBase.on_popup_show_event += on_popup_show_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;

        // Each instance listens to the shared static event, so it hears when any other instance
        // shows.
        on_widget_feature_info_show_event += on_widget_feature_info_show_listener;
    }

    // method
    protected override void remove_listeners() {
        base.remove_listeners();

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;

        on_widget_feature_info_show_event -= on_widget_feature_info_show_listener;
    }

    // method
    private void on_wait_for_tweens_complete() {
        m_wait_for_tweens = null;
        UIHelper.reset(m_tweens_info);
        NGUITools.SetActive(m_display_info, false);

        // Reparenting is skipped when the object isn't active in the hierarchy, as when this is
        // reached from OnDisable. OnEnable puts it back under the default parent anyway.
        if (gameObject.activeInHierarchy) {
            UIHelper.set_parent(this, m_transform_default);
        }
    }

    // method
    private void on_popup_show_listener(PopupBase popup) {
        dismiss_info();
    }

    // method
    private void on_screen_show_listener(ScreenBase screen) {
        dismiss_info();
    }

    // method
    private void on_widget_feature_info_show_listener(WidgetFeatureInfo widget) {
        // Its own show also reaches this listener, so the sender is excluded.
        if(this != widget) {
            dismiss_info();
        }
    }

    // method
    protected override void OnEnable() {
        base.OnEnable();
        UIHelper.reset(m_tweens_info);
        NGUITools.SetActive(m_display_info, false);
        UIHelper.set_parent(this, m_transform_default);
    }

    // method
    protected override void OnDisable() {
        base.OnDisable();
        remove_listeners();
        // A visible bubble is hidden at once rather than waiting for the tween callback.
        if (ZooHelper.is_active(m_display_info)) {
            on_wait_for_tweens_complete();
        }
    }

    // method
    protected override void Awake() {
        base.Awake();
        var p = UIHelper.find_panel(this, "PanelForeground");
        m_transform_foreground = p != null ? p.transform : null;
        m_transform_default = transform.parent;
    }
}

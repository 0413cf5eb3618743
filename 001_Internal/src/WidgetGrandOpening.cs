/*
 * Keeps one lazily created WidgetGrandOpening in s_widget, built under the first attach point
 * given, and routes show and dismiss through it. On dismissal it schedules Destroy one second out
 * and clears s_widget, so the next show_widget builds a new instance.
 */
using UnityEngine;

public class WidgetGrandOpening : WidgetBase {
    static WidgetGrandOpening s_widget = null;

    // method
    public static void show_widget(Transform attach_point) {
        if (s_widget == null) {
            s_widget = ResourceManager.create<WidgetGrandOpening>(UIPrefabReferences.get_resource_id<WidgetGrandOpening>(), attach_point);
        }

        s_widget.show();
    }

    // method
    public static void dismiss_widget() {
        if (s_widget == null) {
            return;
        }

        s_widget.dismiss();
    }

    // method
    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        Destroy(s_widget, 1f);
        s_widget = null;
    }
}

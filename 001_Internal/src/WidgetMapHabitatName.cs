/*
 * Briefly shows a habitat's name and icon on the map. It dismisses itself m_dismiss_delay after
 * showing starts, or as soon as the map starts being dragged.
 */
using UnityEngine;

public class WidgetMapHabitatName : WidgetMap
{
    [SerializeField]
    private float m_dismiss_delay;
    [SerializeField]
    private WidgetIcon2D m_icon;
    [SerializeField]
    private UILabel m_label_name;

    public override void populate(WidgetScrollableMap scrollable_map, Transform anchor)
    {
        base.populate(scrollable_map, anchor);

        // Without a scrollable map, the label and icon are left unset.
        if(scrollable_map == null)
        {
            return;
        }

        var definition = HabitatManager.get_definition(HabitatType);
        // With no definition, or for a transition habitat, the label and icon are left unset.
        if(definition == null || HabitatManager.is_transition(definition.HabitatType))
        {
            return;
        }

        UIHelper.set_value(m_label_name, definition.DisplayName);
        m_icon.set_sprite(definition.SpriteName, null);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ScreenMap.on_scrollable_drag_started_event += on_scrollable_drag_started_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenMap.on_scrollable_drag_started_event -= on_scrollable_drag_started_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // The dismiss countdown starts when showing begins, not at populate.
        wait_to_dismiss(m_dismiss_delay);
    }

    private void on_scrollable_drag_started_listener()
    {
        dismiss(false);
    }
}

/*
 * Map widget that accepts an egg dropped onto it and assigns that egg to the widget's habitat.
 * When any egg drag ends, the listener requires a dragged egg that was released above
 * ScreenMap.TopOfBoard, an unlocked habitat and a drop inside m_collider. assign_egg then refuses
 * occupied or animal-less habitats with a flyoff message, and otherwise consumes the egg from the
 * board before assigning it. refresh shows the invalid marker while WidgetEgg.CurrentEgg is set
 * and this habitat can't take it.
 */
using UnityEngine;

public class WidgetMapEggAssign : WidgetMapEgg
{
    [SerializeField]
    private BoxCollider2D m_collider;
    [SerializeField]
    private GameObject m_display_invalid;
    [SerializeField]
    private Transform m_flyoff_origin;

    public override void refresh()
    {
        base.refresh();
        // Hidden first, so a dismiss in progress or no current egg leaves the marker off.
        NGUITools.SetActive(m_display_invalid, false);
        if (IsDismissInProgress)
        {
            return;
        }
        if (WidgetEgg.CurrentEgg == null)
        {
            return;
        }
        NGUITools.SetActive(m_display_invalid, (Egg != null) || (HabitatManager.get_num_animals(HabitatType) == 0));
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        WidgetEgg.on_widget_egg_drag_drop_end_event += on_egg_drag_drop_end_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetEgg.on_widget_egg_drag_drop_end_event -= on_egg_drag_drop_end_listener;
    }

    private void assign_egg(Egg egg)
    {
        if (egg == null)
        {
            return;
        }
        if (Egg != null)
        {
            show_flyoff_text(Localization.Get("ERROR_EGG_HABITAT_OCCUPIED"), m_flyoff_origin);
            return;
        }
        if (HabitatManager.get_num_animals(HabitatType) == 0)
        {
            show_flyoff_text(Localization.Get("ERROR_EGG_HABITAT_EMPTY"), m_flyoff_origin);
            return;
        }
        // Nothing is assigned when the board does not consume the egg.
        if (!BoardManager.consume(egg, HabitatType))
        {
            return;
        }
        HabitatManager.assign_habitat(egg, HabitatType);
    }

    private bool is_intersecting(WidgetEgg widget_egg)
    {
        return UIHelper.contains_2D(m_collider, widget_egg);
    }

    private void on_egg_drag_drop_end_listener(WidgetEgg widget_egg)
    {
        if (widget_egg == null || widget_egg.State != WidgetBoardObjectState.Dragging)
        {
            return;
        }
        Egg egg = widget_egg.Egg;
        if (egg == null)
        {
            return;
        }
        // Drops at or below the top of the board are left to the board.
        if (widget_egg.WorldToScreen.y <= ScreenMap.TopOfBoard)
        {
            return;
        }
        if (!HabitatManager.is_unlocked(HabitatType))
        {
            return;
        }
        if (!is_intersecting(widget_egg))
        {
            return;
        }
        assign_egg(egg);
        // Dismisses after every drop that hits the collider, whether or not assign_egg succeeded.
        dismiss(false);
    }

    private void on_number_format_change()
    {
        refresh();
    }
}

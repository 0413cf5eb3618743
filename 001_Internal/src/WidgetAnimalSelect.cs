/*
 * Adds hybrid-egg selection to the animal info widget. Selection and selectability are both asked
 * of ScreenEggHybrid for the shown Definition, and both are false when that screen is not found.
 * refresh toggles the selected marker and raises a change event only when its visibility flips; a
 * click shows an error fly-off for an unselectable entry before raising the select click event.
 */
using System;
using UnityEngine;

public class WidgetAnimalSelect : WidgetAnimalInfo
{
    public static event Action<WidgetAnimalSelect> on_widget_animal_select_change_event = delegate { };
    public static event Action<WidgetAnimalSelect> on_widget_animal_select_click_event = delegate { };

    [SerializeField] protected GameObject m_display_selected = null;

    public override void on_click()
    {
        // The base click runs first, so a missing animal can show both the acquisition hint and
        // the selection error.
        base.on_click();

        string error_message;

        if(!is_selectable(out error_message))
        {
            show_flyoff_text(error_message);
        }

        on_widget_animal_select_click_event(this);
    }

    public virtual bool is_selected()
    {
        ScreenEggHybrid screen_egg_hybrid = ScreenManager.get<ScreenEggHybrid>();

        if(screen_egg_hybrid != null)
        {
            return screen_egg_hybrid.is_selected(Definition);
        }

        return false;
    }

    public override void refresh()
    {
        base.refresh();

        bool active_previous = ZooHelper.is_active(m_display_selected, false);
        NGUITools.SetActive(m_display_selected, is_selected());

        // Compares the marker's visibility before and after, so a refresh that changes nothing
        // raises no event.
        if(active_previous == ZooHelper.is_active(m_display_selected, false)) { return; }

        on_widget_animal_select_change_event(this);
    }

    protected virtual bool is_selectable(out string error_message)
    {
        error_message = string.Empty;

        ScreenEggHybrid screen_egg_hybrid = ScreenManager.get<ScreenEggHybrid>();

        if(screen_egg_hybrid != null)
        {
            return screen_egg_hybrid.is_selectable(Definition, out error_message);
        }

        return false;
    }
}

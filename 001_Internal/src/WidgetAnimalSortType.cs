/*
 * A selection button that marks itself selected on refresh when its owning animal collection
 * screen uses the same sort type. Otherwise, or when there is no such screen, it is unselected.
 */
using UnityEngine;

public class WidgetAnimalSortType : WidgetButtonSelection
{
    [SerializeField] private AnimalSortType m_animal_sort_type = AnimalSortType.Invalid;

    public AnimalSortType AnimalSortType
    {
        get { return m_animal_sort_type; }
    }

    public override void refresh()
    {
        base.refresh();

        ScreenAnimalCollection screen = get_ui_base() as ScreenAnimalCollection;
        IsSelected = screen != null ? screen.AnimalSortType == m_animal_sort_type : false;
    }
}

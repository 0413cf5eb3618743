/*
 * A tri-state toggle that carries an animal sort type, settable from code or the inspector.
 */
using UnityEngine;

public class WidgetAnimalSortToggle : UIToggleTriState
{
    [SerializeField] private AnimalSortType m_sort_type = AnimalSortType.Invalid;

    public AnimalSortType SortType
    {
        get { return m_sort_type; }
        set { m_sort_type = value; }
    }
}

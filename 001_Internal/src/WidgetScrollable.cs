/*
 * Base for scrollable list entries: subclasses supply sortable data and populate from an object.
 * Center falls back to the widget's own transform when m_center is unset.
 */
using UnityEngine;

public abstract class WidgetScrollable : WidgetBase {
    [SerializeField]
    protected Transform m_center;

    public abstract ISortable Data { get; }

    // property
    public Transform Center {
        get { return m_center != null ? m_center : transform; }
    }

    // method
    public abstract void populate(object data);
}

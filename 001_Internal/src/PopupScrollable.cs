/*
 * Base for popups built around a scrollable list. Awake links the list component to the popup.
 * Subclasses supply the list data through get_data, and refresh_scrollable_base either refreshes
 * the existing rows or rebuilds them from that data.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class PopupScrollable : PopupBase
{
    [HideInInspector]
    [SerializeField]
    protected UIScrollableBase m_scrollable_base;

    /// <summary>
    /// Returns null when no scrollable component is assigned.
    /// </summary>
    public WidgetScrollable get_widget_scrollable(ISortable data)
    {
        return m_scrollable_base != null ? m_scrollable_base.get_widget(data) : null;
    }

    protected override void toggle_additional_input(bool available)
    {
        m_scrollable_base.toggle_additional_input(available);
    }

    protected void refresh_scrollable_base(bool is_data_dirty = false)
    {
        // An empty or null data set always forces a rebuild, even when the caller asked only for a
        // refresh.
        if (m_scrollable_base.Data == null || m_scrollable_base.Data.Length == 0)
        {
            is_data_dirty = true;
        }

        if (!is_data_dirty)
        {
            m_scrollable_base.refresh();
        }
        else
        {
            m_scrollable_base.rebuild(get_data());
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The scrollable component is used without a null check here, in toggle_additional_input
        // and in refresh_scrollable_base, so it must be assigned.
        m_scrollable_base.setup(this);
    }

    protected abstract ISortable[] get_data();
}

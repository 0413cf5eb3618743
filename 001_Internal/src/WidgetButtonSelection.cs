/*
 * A selectable button widget that shows one of three display objects for available, unavailable
 * and selected. Selecting it raises a static event, and any selected widget listening under the
 * same parent deselects itself, so listening siblings keep one selection.
 */
using UnityEngine;
using System;

public class WidgetButtonSelection : WidgetBase {
	public static event Action<WidgetButtonSelection> on_widget_button_selection_event;

	[HideInInspector][SerializeField] protected UIButton m_button;
	[SerializeField] private GameObject m_display_available;
	[SerializeField] private GameObject m_display_unavailable;
	[SerializeField] private GameObject m_display_selected;

	private bool m_is_selected;

	public bool IsAvailable {
		get { return (m_button != null) && m_button.IsAvailable; }
		set {
			// Does nothing without a button or when the value is unchanged, so refresh runs only
			// on real changes.
			if (m_button == null || m_button.IsAvailable == value) {
				return;
			}

			m_button.IsAvailable = value;
			refresh();
		}
	}
	
	public bool IsSelected {
		get { return m_is_selected; }
		set { set_selected(value); }
	}

	public void on_click() {
		set_selected(true);
	}

	public override void refresh() {
		base.refresh();

		NGUITools.SetActive(m_display_available, IsAvailable);
		NGUITools.SetActive(m_display_unavailable, !IsAvailable);
		NGUITools.SetActive(m_display_selected, m_is_selected);
	}

	protected override void add_listeners() {
		base.add_listeners();
		on_widget_button_selection_event += on_widget_button_selection_listener;
	}

	protected override void remove_listeners() {
		base.remove_listeners();
		on_widget_button_selection_event -= on_widget_button_selection_listener;
	}

	private void set_selected(bool is_selected) {
		// An unchanged value neither refreshes nor raises the event.
		if (m_is_selected == is_selected) {
			return;
		}

		m_is_selected = is_selected;
		refresh();

		// The event is static, so every subscribed instance receives it.
		if (on_widget_button_selection_event != null) {
			on_widget_button_selection_event(this);
		}
	}

	private void on_widget_button_selection_listener(WidgetButtonSelection widget) {
		// Only widgets sharing this widget's parent react.
		if (widget == null || widget == this || widget.transform.parent != transform.parent) {
			return;
		}

		if (m_is_selected && widget.IsSelected) {
			// Writes the field directly, not via set_selected, so deselecting raises no further
			// event.
			m_is_selected = false;
			refresh();
		}
	}
}

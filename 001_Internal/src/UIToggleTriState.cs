/*
 * A clickable toggle with three states: true, false and null for unset. Clicks flip only between
 * true and false. set(null) hides both widgets. OnChangeEvents run only on click, with Current set
 * to this toggle while they run.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIToggleTriState : UIWidgetContainer {
#region fields.
	#region constant.
	#endregion

	#region exposed.
	[SerializeField]
	UIWidget m_sprite_active = null;
	[SerializeField]
	UIWidget m_sprite_inactive = null;
	[SerializeField]
	UITweener m_tween = null;
	[SerializeField]
	List<EventDelegate> m_on_change_events = null;
	#endregion

	#region internal.
	bool? m_is_active = null;
	#endregion
#endregion

#region properties.
	public static UIToggleTriState Current { get; private set; }

	public List<EventDelegate> OnChangeEvents {
		get { return m_on_change_events; }
	}

	public bool? State {
		get { return m_is_active; }
		set { set(value); }
	}

	public bool IsColliderEnabled {
		get {
			Collider c = GetComponent<Collider>();
			if (c != null) {
				return c.enabled;
			}
			Collider2D cc = GetComponent<Collider2D>();
			return cc != null && cc.enabled;
		}
	}
#endregion

#region methods.
	void OnClick() {
		if (!enabled || !IsColliderEnabled || UICamera.currentTouchID == -2) {
			return;
		}
		// Null or false becomes true, and true becomes false.
		State = m_is_active == null || m_is_active == false;
		// A non-null Current means callbacks are already running, so a nested click changes state
		// without firing them again.
		if (Current == null) {
			Current = this;
			if (EventDelegate.IsValid(m_on_change_events)) {
				EventDelegate.Execute(m_on_change_events);
			}
			Current = null;
		}
	}

	public void set(bool? state) {
		// Setting the same non-null state again does nothing, but null to null still runs the else
		// branch.
		if (m_is_active != null && m_is_active == state) {
			return;
		}
		bool? is_active = m_is_active;
		m_is_active = state;
		if (state != null) {
			if (is_active == null) {
				// The play(true, …) call happens only on leaving null.
				m_tween.play(true, false);
			}
			NGUITools.SetActive(m_sprite_active, m_is_active.Value);
			NGUITools.SetActive(m_sprite_inactive, !m_is_active.Value);
		} else {
			NGUITools.SetActive(m_sprite_active, false);
			NGUITools.SetActive(m_sprite_inactive, false);
			m_tween.play(false, false);
		}
	}
#endregion methods.
}

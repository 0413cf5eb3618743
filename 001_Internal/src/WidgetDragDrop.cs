/*
 * Wraps a draggable item's collider and NGUI drag-drop component, exposing its bounds, screen
 * position and interactable flag. It also holds one cancellable delayed callback: wait_to_center
 * keeps the coroutine handle in m_wait_to_center, so stop_wait_to_center cancels that same pending
 * call.
 */
using UnityEngine;

public class WidgetDragDrop : WidgetBase {
    [HideInInspector]
    [SerializeField]
    protected BoxCollider2D m_collider;

    [HideInInspector]
    [SerializeField]
    protected UIDragDropItem m_drag_drop_item;

    private Coroutine m_wait_to_center;

    // property
    public Bounds Bounds {
        // Without a collider, the result is a default Bounds with zero center and size.
        get { return m_collider != null ? m_collider.bounds : default(Bounds); }
    }

    // property
    public bool IsInteractable {
        get { return m_drag_drop_item.interactable; }
        set { m_drag_drop_item.interactable = value; }
    }

    // property
    public Vector3 WorldToScreen {
        get { return UIHelper.world_to_screen(transform); }
    }

    // method
    public void stop_wait_to_center() {
        TimeHelper.stop_coroutine<WidgetDragDrop>(this, ref m_wait_to_center);
    }

    // method
    public void wait_to_center(System.Action on_wait_to_center) {
        TimeHelper.wait_to_call(this, on_wait_to_center, ref m_wait_to_center);
    }
}

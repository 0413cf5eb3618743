/*
 * Shows the head of QueueManager's queue, egg first and then candy, as either a detailed info
 * widget or a plain box, plus a marker when the queue is maxed. While a PopupLuckyEvent popup is
 * active, the widget moves under m_panel_foreground; otherwise it returns to the parent and local
 * position cached in Awake. Each move re-layers the hierarchy and tells every NGUI widget its
 * parent changed. Pulling can also switch colliders off, after recording their earlier states so
 * restore_parent can put them back.
 */
using UnityEngine;

public class WidgetQueuedObjects : WidgetBase {
    [SerializeField]
    Transform m_attach_point;
    [SerializeField]
    WidgetCandyInfo m_widget_candy_info;
    [SerializeField]
    WidgetEggInfo m_widget_egg_info;
    [SerializeField]
    GameObject m_display_max;
    [SerializeField]
    UIPanel m_panel_foreground;

    [SerializeField]
    Transform m_flyoff_destination;
    [SerializeField]
    Transform m_flyoff_text_origin;

    private Vector2 m_position_default = Vector2.zero;
    private BoxCollider2D[] m_colliders;
    /// <summary>
    /// Parallel to m_colliders: the enabled state each collider had at the last pull to the
    /// foreground.
    /// </summary>
    private bool[] m_colliders_status;
    /// <summary>
    /// Captured once together with m_position_default; cache_transform_data returns early once
    /// m_parent is set.
    /// </summary>
    private Transform m_parent;
    private Coroutine m_wait_to_pull_to_foreground;
    private WidgetCandyBox m_widget_candy_box;
    private WidgetEggBox m_widget_egg_box;
    private UIWidget[] m_widgets;

    // property
    public Transform FlyoffDestination {
        get { return m_flyoff_destination; }
    }
    
    // property
    public Transform FlyoffTextOrigin {
        get { return m_flyoff_text_origin; }
    }
    
    // property
    public bool IsPulledToForeground {
        get { return transform.parent == m_panel_foreground.transform; }
    }
        
    // method
    public override void on_stop_all_coroutines() {
        base.on_stop_all_coroutines();
        m_wait_to_pull_to_foreground = null;
    }

    // method
    public void pull_to_foreground(bool disable_collision = false) {
        if (m_parent == null) {
            cache_transform_data();
        }

        // Leaves early when already pulled, so a second pull can't overwrite the states recorded
        // by the first one, which may have disabled the colliders.
        if (m_panel_foreground == null || IsPulledToForeground) {
            return;
        }

        transform.parent = m_panel_foreground.transform;
        // Moves every child onto the layer that ZooHelper gives for the foreground panel.
        NGUITools.SetLayer(gameObject, ZooHelper.get_layer(m_panel_foreground));

        if (m_widgets == null) {
            // Collected once, including inactive children, and reused afterwards; children added
            // later are not included.
            m_widgets = GetComponentsInChildren<UIWidget>(true);
        }

        for (var i = 0; i < m_widgets.Length; i++) {
            m_widgets[i].ParentHasChanged();
        }

        if (m_colliders == null) {
            m_colliders = GetComponentsInChildren<BoxCollider2D>(true);
            m_colliders_status = new bool[m_colliders.Length];
        }

        for (var i = 0; i < m_colliders.Length; i++) {
            // States are recorded even when disable_collision is false, so restore_parent always
            // has values to restore.
            m_colliders_status[i] = m_colliders[i].enabled;
            if (disable_collision) {
                m_colliders[i].enabled = false;
            }
        }
    }
    
    // method
    public void pull_to_foreground(float delay, bool disable_collision = false) {
        // An inactive object can't start a coroutine, so the delayed pull is dropped in that case.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (disable_collision) {
            // Two separate callbacks carry the collision flag, since the waited-on action takes no
            // arguments.
            TimeHelper.wait_to_call(this, on_wait_to_pull_to_foreground_disable, ref m_wait_to_pull_to_foreground, delay);
        }
        else {
            TimeHelper.wait_to_call(this, on_wait_to_pull_to_foreground, ref m_wait_to_pull_to_foreground, delay);
        }
    }

    // method
    public override void refresh() {
        base.refresh();

        var locked = PopupManager.is_active<PopupLuckyEvent>();
        // With nothing queued and no lucky-event popup, the widget hides itself and skips the
        // rest.
        if (QueueManager.NumQueued == 0 && !locked) {
            NGUITools.SetActive(this, false);
            return;
        }

        if(locked) {
            pull_to_foreground();
        }
        else {
            restore_parent();
        }

        NGUITools.SetActive(this, true);
        // All four displays start hidden; refresh_egg or refresh_candy then either populates an
        // info widget or activates a box.
        NGUITools.SetActive(m_widget_candy_box, false);
        NGUITools.SetActive(m_widget_candy_info, false);
        NGUITools.SetActive(m_widget_egg_box, false);
        NGUITools.SetActive(m_widget_egg_info, false);
        NGUITools.SetActive(m_display_max, QueueManager.IsMaxed);

        if (refresh_egg()) {
            return;
        }

        if (refresh_candy()) {
            return;
        }

        // Reached when neither peek returned an item, for example an empty queue kept visible only
        // by the lucky-event lock.
        NGUITools.SetActive(this, false);
    }
    
    // method
    public void restore_parent() {
        if (m_parent == null) {
            cache_transform_data();
        }

        if (transform.parent == m_parent) {
            // Nothing is restored while the widget is still under its original parent, including
            // collider states.
            return;
        }

        transform.parent = m_parent;
        // Unlike pulling, restoring also resets the local position to the cached one.
        transform.localPosition = m_position_default;
        NGUITools.SetLayer(gameObject, ZooHelper.get_layer(m_parent));

        if (m_widgets == null) {
            m_widgets = GetComponentsInChildren<UIWidget>(true);
        }

        for (var i = 0; i < m_widgets.Length; i++) {
            m_widgets[i].ParentHasChanged();
        }

        // Null here means the widget was never pulled, so no collider states were recorded.
        if(m_colliders == null || m_colliders_status == null) {
            return;
        }

        for (var i = 0; i < m_colliders.Length; i++) {
            m_colliders[i].enabled = m_colliders_status[i];
        }
    }

    private void cache_transform_data() {
        if (m_parent != null) { // defensive
            return;
        }

        m_parent = transform.parent;
        m_position_default = transform.localPosition;
    }
    
    // method
    private void on_wait_to_pull_to_foreground() {
        m_wait_to_pull_to_foreground = null;
        pull_to_foreground(false);
    }
    
    // method
    private void on_wait_to_pull_to_foreground_disable() {
        m_wait_to_pull_to_foreground = null;
        pull_to_foreground(true);
    }

    // method
    private bool refresh_candy() {
        if (m_widget_candy_box == null) {
            // The box is created under m_attach_point on the first refresh, even when no candy is
            // queued.
            m_widget_candy_box = ResourceManager.create<WidgetCandyBox>(UIPrefabReferences.get_resource_id<WidgetCandyBox>(), m_attach_point);
        }

        var queued_candy = QueueManager.peek_queue_candy();
        if (queued_candy == null) {
            return false;
        }

        var candy_definition = queued_candy.Definition;
        // A known definition fills the info widget; without one, only the generic box is shown.
        if (candy_definition != null) {
            m_widget_candy_info.populate(candy_definition);
        }
        else {
            NGUITools.SetActive(m_widget_candy_box, true);
        }

        return true;
    }

    // method
    private bool refresh_egg() {
        if (m_widget_egg_box == null) {
            // Created lazily under m_attach_point, like the candy box, before the queue is
            // checked.
            m_widget_egg_box = ResourceManager.create<WidgetEggBox>(UIPrefabReferences.get_resource_id<WidgetEggBox>(), m_attach_point);
        }

        var queued_egg = QueueManager.peek_queue_egg();
        if (queued_egg == null) {
            return false;
        }

        var egg_definition = queued_egg.Definition;
        if (egg_definition != null) {
            m_widget_egg_info.populate(egg_definition);
        }
        else {
            NGUITools.SetActive(m_widget_egg_box, true);
        }

        return true;
    }

    // method
    protected override void Awake() {
        base.Awake();
        cache_transform_data();
    }
}

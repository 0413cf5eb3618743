/*
 * Forms the base for screens backed by a UIScrollableBase. Subclasses supply rows through
 * build_data. refresh rebuilds from fresh data when the screen is dirty or empty, and otherwise
 * only refreshes the existing rows. Afterwards it snaps the view to the subclass's
 * get_snap_to_data target, or else back to the item that was closest before the update.
 */
using UnityEngine;

public abstract class ScreenScrollable : ScreenBase {
  [HideInInspector]
  [SerializeField]
  protected UIScrollableBase m_scrollable_base;

  public bool IsDataDirty { get; protected set; }
  public bool IsScrollableDirty { get { return m_scrollable_base.DirtyCounter > 0; } }
  public virtual bool SnapOnRefresh { get { return true; } }

  public override void refresh() {
    refresh_scrollable_base(IsDataDirty);
  }

  /// <summary>
  /// Set dirty to rebuild next refresh.
  /// </summary>
  public void set_dirty() {
    IsDataDirty = true;
  }

  public void snap_to_data(ISortable data) {
    m_scrollable_base.snap_to_data(data);
  }

  #region Virtual

  /// <summary>
  /// Use to snap to a specific data point.
  /// </summary>
  protected virtual ISortable get_snap_to_data() {
    return null;
  }

  protected override void toggle_additional_input(bool available) {
    m_scrollable_base.toggle_additional_input(available);
  }

  #endregion

  #region UIScrollableBase

  /// <summary>
  /// Building must be called at least once before refreshing.
  /// </summary>
  public virtual void rebuild_data() {
    m_scrollable_base.update_data(build_data());
  }

  protected abstract ISortable[] build_data();

  /// <summary>
  /// Rebuilds or refreshes the scrollable and snaps it to the closest data.
  /// </summary>
  protected void refresh_scrollable_base(bool is_data_dirty = false) {
    // Empty or null data always forces a full rebuild.
    if (m_scrollable_base.Data.is_null_empty()) {
      is_data_dirty = true;
    }

    ISortable closest_data = null;
    int data_index = -1;
    // Records the closest item and its index before rebuilding. If that item disappears, the old
    // index is reused. For example, if the item was at index 4, the view snaps to whatever now
    // sits at index 4, or to what value_or_default returns.
    if (SnapOnRefresh) {
      closest_data = m_scrollable_base.ClosestData;
      data_index = m_scrollable_base.Data.index_of(closest_data);
    }

    if (is_data_dirty) {
      m_scrollable_base.rebuild(build_data());
    } else {
      m_scrollable_base.refresh();
    }

    ISortable snap_target = get_snap_to_data();
    if (snap_target != null) {
      data_index = m_scrollable_base.Data.index_of(snap_target);
    } else if (closest_data != null) {
      int new_index = m_scrollable_base.Data.index_of(closest_data);
      if (new_index >= 0) {
        data_index = new_index;
      }
    }
    closest_data = m_scrollable_base.Data.value_or_default(data_index);
    m_scrollable_base.snap_to_data(closest_data);
  }

  protected virtual void on_drag_started_listener() {}

  #endregion

  protected override void Awake() {
    base.Awake();
    // Setup runs before the drag handler is attached.
    m_scrollable_base.setup(this);
    m_scrollable_base.OnDragStarted += on_drag_started_listener;
  }
}

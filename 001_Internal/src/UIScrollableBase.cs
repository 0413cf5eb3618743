using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recycles a fixed set of row widgets over a longer data array: as the scroll view moves, rows
/// that leave one edge are moved to the other edge and repopulated, so m_widgets stays ordered top
/// to bottom and m_shift_index is the data index shown by m_widgets[0].
/// </summary>
public class UIScrollableBase : ValidationBehavior, IGameObjectRename
{
    /// <summary>
    /// The amount above/below the widgets to not bother scanning.
    /// </summary>
    private const float DEAD_ZONE = 1f;

    /// <summary>
    /// float comparison since we are using sub pixel positions.
    /// </summary>
    private const float THRESHOLD = 0.001f;

    /// <summary>
    /// How many iterations after being dirty do we want to continue to update.
    /// </summary>
    private const int DIRTY_COUNT = 3;

    /// <summary>
    /// UIGrid on the grid_transform GameObject.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    UIGrid m_grid = null;
    /// <summary>
    /// Absolute cell height floored to whole units, so a grid with a negative cellHeight (rows
    /// growing downward) still yields a positive step; the sign is read from m_grid.cellHeight
    /// where direction matters.
    /// </summary>
    public int CellHeight { get; private set; }

    /// <summary>
    /// The panel that contains scroll_view_transform.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    UIPanel m_panel = null;

    [SerializeField]
    UIScrollView m_scroll_view = null;

    /// <summary>
    /// Current number of dirty cycles.
    /// </summary>
    public int DirtyCounter { get; private set; }

    /// <summary>
    /// What we are centering on.
    /// </summary>
    [SerializeField]
    Transform m_center = null;
    public Transform Center
    {
        get
        {
            return m_center;
        }
    }

    Coroutine m_coroutine_center_on_transform = null;
    Coroutine m_coroutine_line_up_transforms = null;
    Coroutine m_coroutine_scroll_to_data = null;
    Coroutine m_coroutine_snap_to_data = null;
    Coroutine m_coroutine_snap_to_target = null;

    /// <summary>
    /// How fast should we travel to an item on center.
    /// </summary>
    [SerializeField]
    float m_scroll_speed = 0f;

    [SerializeField]
    float m_scroll_dy_max = 0f;

    [SerializeField]
    float m_scroll_dy_min = 0f;

    [SerializeField]
    float m_spring_power = 0f;

    [SerializeField]
    float m_y_min_offset = 0f;

    [SerializeField]
    float m_y_max_offset = 0f;

    [SerializeField]
    bool m_center_on_stop_moving = false;

    [SerializeField]
    bool m_is_aspect_ratio = false;

    ISortable[] m_data = null;
    public ISortable[] Data
    {
        get
        {
            return m_data;
        }
    }

    Transform m_grid_transform = null;
    public Transform GridTransform
    {
        get
        {
            return m_grid_transform;
        }
    }

    bool m_is_scroll_view_active = false;

    /// <summary>
    /// Top limit in the list before we start to shift items.
    /// </summary>
    float m_limit = 0f;

    /// <summary>
    /// Total number of data items.
    /// </summary>
    int m_num_data = 0;

    /// <summary>
    /// Number of widgets being shown.
    /// </summary>
    int m_num_widgets = 0;

    UIBase m_owner = null;

    int m_scan_direction = 0;

    int m_shift_index = 0;

    GameObject m_scroll_view_parent = null;

    /// <summary>
    /// Top level GameObject in the prefab, scroll_view, that holds UIPanel, UIScrollView and grid_object.
    /// </summary>
    Transform m_scroll_view_transform = null;
    public Transform ScrollViewTransform
    {
        get
        {
            return m_scroll_view_transform;
        }
    }

    int m_shift_counter = 0;

    ISortable m_snap_target = null;

    Transform[] m_transforms = null;

    WidgetScrollable[] m_widgets = null;
    public WidgetScrollable[] Widgets
    {
        get
        {
            return m_widgets;
        }
    }

    float m_y_max = 0f;
    public float YMax
    {
        get
        {
            return m_y_max;
        }
    }

    float m_y_min = 0f;
    public float YMin
    {
        get
        {
            return m_y_min;
        }
    }

    Vector2 m_default_clip_offset = Vector2.zero;

    /// <summary>
    /// Event when drag starts.
    /// </summary>
    public event UIScrollView.OnDragNotification OnDragStarted
    {
        add
        {
            m_scroll_view.onDragStarted += value;
        }
        remove
        {
            m_scroll_view.onDragStarted -= value;
        }
    }

    /// <summary>
    /// Event when drag stops.
    /// </summary>
    public event UIScrollView.OnDragNotification OnStoppedMoving
    {
        add
        {
            m_scroll_view.onStoppedMoving += value;
        }
        remove
        {
            m_scroll_view.onStoppedMoving -= value;
        }
    }

    public UIPanel Panel
    {
        get
        {
            return m_panel;
        }
    }

    WidgetScrollable m_closest_widget = null;
    public ISortable ClosestData
    {
        get
        {
            return ClosestWidget != null ? ClosestWidget.Data : null;
        }
    }
    public WidgetScrollable ClosestWidget
    {
        get
        {
            // Recomputed while the list is still settling (DirtyCounter above zero) and cached
            // once it is idle, so repeated reads after scrolling stops cost nothing.
            if (DirtyCounter > 0 || m_closest_widget == null)
            {
                m_closest_widget = calculate_closest_widget();
            }
            return m_closest_widget;
        }
    }

    /// <summary>
    /// Store some of the initial values to be used when rebuilding later.
    /// Also, attach to any events we need.
    /// </summary>
    public void setup(UIBase owner, ISortable[] data = null)
    {
        // Only the first call takes effect; later data changes must go through rebuild() or
        // update_data(), which keeps the drag listeners from being added twice.
        if (m_owner != null)
        {
            return;
        }

        DirtyCounter = DIRTY_COUNT;

        m_owner = owner;
        m_data = data;

        m_scroll_view_transform = m_scroll_view.transform;
        m_scroll_view_parent = m_scroll_view_transform.parent.gameObject;
        // Remembered so Update() can switch the parent on itself once the widgets have had a few
        // frames to lay out.
        m_is_scroll_view_active =  m_scroll_view_parent.activeSelf;

        // Kept so setup_widgets() can put the clip back to its starting place before re-applying
        // the old scroll position.
        m_default_clip_offset = m_panel.clipOffset;

        m_grid_transform = m_grid.transform;

        CellHeight = Mathf.FloorToInt(Mathf.Abs(m_grid.cellHeight));

        m_scroll_view.onDragStarted += on_drag_started_listener;
        m_scroll_view.onStoppedMoving += on_stopped_moving_listener;

        setup_widgets();
    }

    public Coroutine center_on_transform(Transform target, bool scroll = true, Action callback = null)
    {
        // Only one scroll motion runs at a time; starting this stops every other coroutine on this
        // behaviour, including a scroll or snap in progress.
        TimeHelper.stop_all_coroutines(this);
        return TimeHelper.start_coroutine(this, get_center_on_transform_coroutine(target, scroll, callback), ref m_coroutine_center_on_transform);
    }

    /// <summary>
    /// Return the index of data in the Data array, or -1.
    /// </summary>
    public int get_index(ISortable data)
    {
        int max = m_data.Length;
        for (int a = 0; a < max; a++)
        {
            if (data == m_data[ a ])
            {
                return a;
            }
        }
        return -1;
    }

    /// <summary>
    /// Get the widget for data. If one is not found, return null.
    /// </summary>
    public WidgetScrollable get_widget(ISortable data)
    {
        int max = m_widgets.Length;
        for (int a = 0; a < max; a++)
        {
            WidgetScrollable widget = m_widgets[ a ];
            if (widget != null && widget.Data == data)
            {
                return widget;
            }
        }
        return null;
    }

    /// <summary>
    /// Return the widget associated with the data at index, or null.
    /// </summary>
    public WidgetScrollable get_widget(int data_index)
    {
        return m_data.is_index_valid(data_index) ? get_widget(m_data[ data_index ]) : null;
    }

    /// <summary>
    /// Move the scroll view transform on the y-axis. Set is_local to true if you want the transform to be
    /// position locally, or false to position using world space.
    /// </summary>
    public bool move_scroll_view_transform(float dy, bool is_local, bool evaluate = true)
    {
        DirtyCounter = DIRTY_COUNT;

        // Measured before the move and clamp so the clip offset below is shifted by exactly the
        // net distance travelled.
        float prev_y = m_scroll_view_transform.localPosition.y;
        if (is_local)
        {
            m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
        }
        else
        {
            m_scroll_view_transform.position += new Vector3(0, dy, 0);
        }

        // Reused as the clamp correction: non-zero only when the move pushed past m_y_min or
        // m_y_max.
        dy = 0;
        if (m_scroll_view_transform.localPosition.y < m_y_min)
        {
            dy = m_y_min - m_scroll_view_transform.localPosition.y;
        }
        else if (m_scroll_view_transform.localPosition.y > m_y_max)
        {
            dy = m_y_max - m_scroll_view_transform.localPosition.y;
        }
        if (dy != 0)
        {
            m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
        }

        // The panel clip moves opposite to the transform so the visible window stays fixed on
        // screen while the content slides under it.
        m_panel.clipOffset -= new Vector2(0f, m_scroll_view_transform.localPosition.y - prev_y);

        if (evaluate)
        {
            evaluate_widget_positions();
            calculate_closest_widget();
        }

        // False means the move hit a limit and was clamped; callers use this to stop scrolling
        // loops that cannot reach their target.
        return dy == 0;
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Handles point at coroutines that stop_all_coroutines has just ended, so they are cleared
        // to keep the null checks correct.
        m_coroutine_center_on_transform = null;
        m_coroutine_line_up_transforms = null;
        m_coroutine_scroll_to_data = null;
        m_coroutine_snap_to_data = null;
        m_coroutine_snap_to_target = null;
    }

    public void rebuild(ISortable[] data)
    {
        m_data = data;
        setup_widgets();
    }

    /// <summary>
    /// Refresh all visible widgets.
    /// </summary>
    public void refresh()
    {
        for (int a = 0; a < m_num_widgets; a++)
        {
            m_widgets[ a ].refresh();
        }
    }

    /// <summary>
    /// Calculate the delta needed to get from our current position to data. Caller
    /// should prevent being called too often else there will not be enough frames to get to the data.
    /// o.x. calling in Update()
    /// </summary>
    public Coroutine scroll_to_data(ISortable data, Transform target = null)
    {
        if (data == null)
        {
            return null;
        }

        TimeHelper.stop_all_coroutines(this);
        return TimeHelper.start_coroutine(this, get_scroll_to_data_coroutine(data, target), ref m_coroutine_scroll_to_data);
    }

    /// <summary>
    /// Calculate the direction we are moving in Update() and instead of the typical time needed
    /// to scroll to a given data item, we want to know where we are moving and snap to that position.
    /// </summary>
    public Coroutine snap_to_data(ISortable data)
    {
        if (data == null)
        {
            return null;
        }

        TimeHelper.stop_all_coroutines(this);
        return TimeHelper.start_coroutine(this, get_snap_to_data_coroutine(data), ref m_coroutine_snap_to_data);
    }

    /// <summary>
    /// If additional input is available, this enables UIScrollView to intercept scrolls. This should be off
    /// when we are doing alot of scrolling to indices in the list.
    /// </summary>
    public void toggle_additional_input(bool available)
    {
        m_scroll_view.enabled = available;
    }

    /// <summary>
    /// If the new data equals or exceeds the amount of widgets, just update their content,
    /// as the transforms will already be in place.
    /// If it is less than the widgets, we need to reposition the list so not to show blank
    /// items.
    /// </summary>
    public void update_data(ISortable[] data)
    {
        // With fewer items than rows, some rows would show empty, so the whole list is laid out
        // again from the top.
        if (data.Length < m_num_widgets)
        {
            rebuild(data);
        }
        else
        {
            // Data index of the top row, looked up in the old array before m_data is replaced.
            int index = Array.IndexOf(m_data, m_widgets[ 0 ].Data);
            // The shorter array would leave rows past its end; the list is pulled back one cell
            // for each row that would fall past the end. For example, with the last row showing
            // item 19, 20 items shrinking to 17 moves back 3 cells and subtracts 3 from index.
            if ((index + m_num_widgets) > data.Length)
            {
                int start_att_y = (index + m_num_widgets) - data.Length;
                index -= start_att_y;

                int dir_scan = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? -1 : 1;
                float delta = CellHeight * dir_scan;

                // If the index we found is not within the bounds, we need to shift the widgets back.
                for (int a = 0; a < start_att_y; a++)
                {
                    m_shift_index -= 1;
                    m_limit += delta;
                    move_scroll_view_transform(delta, true, false);
                    for (int b = 0; b < m_num_widgets; b++)
                    {
                        // Rows move opposite to the scroll view so they stay put on screen while
                        // m_limit and m_shift_index follow the move.
                        m_transforms[ b ].localPosition -= new Vector3(0, delta, 0);
                    }
                }
            }
            m_data = data;
            m_num_data = m_data.Length;

            set_y_min_max();

            // index and the widget slot advance together; slots past the end of the new data get
            // null, which hides them.
            for (int a = 0; a < m_num_widgets; a++, index++)
            {
                m_widgets[ a ].populate(m_data.is_index_valid(index) ? m_data[ index ] : null);
            }
        }
    }

    /// <summary>
    /// Calculate which widget is closest to the center Transform and return it.
    /// </summary>
    WidgetScrollable calculate_closest_widget()
    {
        float closest_distance = float.MaxValue;
        WidgetScrollable closest_widget = null;

        int max = m_widgets.Length;
        for (int a = 0; a < max; a++)
        {
            WidgetScrollable widget = m_widgets[ a ];
            // Inactive rows are hidden placeholders past the end of the data and are never
            // candidates.
            if (!widget.is_active())
            {
                continue;
            }

            float distance = Mathf.Abs(m_center.position.y - widget.Center.position.y);
            // A strict comparison, so on a tie the later widget in the array wins.
            if (distance > closest_distance)
            {
                continue;
            }

            closest_distance = distance;
            closest_widget = widget;
        }

        return closest_widget;
    }

    void evaluate_widget_positions()
    {
        float scroll_pos_y = m_scroll_view_transform.localPosition.y;

        // NOTE: also used in Update() and on_stopped_moving_listener().
        m_shift_counter = 0;

        // Rows no taller than the panel use a one-cell band around m_limit; taller rows use a
        // half-cell band so a row is moved only when it is well off screen. The sign of cellHeight
        // picks the direction variant.
        if (CellHeight <= m_panel.height)
        {
            if (m_grid.cellHeight < 0)
            {
                while (evaluate_widget_positions_small_descending(scroll_pos_y))
                {
                }
            }
            else
            {
                while (evaluate_widget_positions_small_ascending(scroll_pos_y))
                {
                }
            }
        }
        else
        {
            if (m_grid.cellHeight < 0)
            {
                while (evaluate_widget_positions_large_ascending(scroll_pos_y))
                {
                }
            }
            else
            {
                while (evaluate_widget_positions_large_descending(scroll_pos_y))
                {
                }
            }
        }
    }

    bool evaluate_widget_positions_small_ascending(float y)
    {
        // m_limit is the scroll position where the last shift happened; passing one cell beyond it
        // recycles the top row, and moving back to it returns the row. DEAD_ZONE adds 1 unit of
        // slack so tiny movements don't flip a row back and forth.
        float north_y = m_limit + DEAD_ZONE;
        float south_y = m_limit + CellHeight + DEAD_ZONE;

        if (y > south_y)
        {
            // Stops recycling once the last row already shows the last data item.
            if (m_shift_index + m_num_widgets < m_num_data)
            {
                return shift_widgets(true, -1);
            }
        }
        else if (y <= north_y)
        {
            // Stops at the start of the data: m_shift_index 0 means the first item is already in
            // the top row.
            if (m_shift_index > 0)
            {
                return shift_widgets(false, 1);
            }
        }

        return false;
    }

    bool evaluate_widget_positions_small_descending(float y)
    {
        float north_y = m_limit - DEAD_ZONE;
        float south_y = m_limit - CellHeight - DEAD_ZONE;

        if (y < south_y)
        {
            if (m_shift_index + m_num_widgets < m_num_data)
            {
                return shift_widgets(true, 1);
            }
        }
        else if (y > north_y)
        {
            if (m_shift_index > 0)
            {
                return shift_widgets(false, -1);
            }
        }

        return false;
    }

    bool evaluate_widget_positions_large_ascending(float y)
    {
        // With rows taller than the panel, a row is moved only after a cell and a half of travel
        // and moved back within half a cell, so a shift never happens while that row fills the
        // view.
        if (y < m_limit - (CellHeight * 1.5f))
        {
            if (m_shift_index + m_num_widgets < m_num_data)
            {
                return shift_widgets(true, 1);
            }
        }
        else if (y >= m_limit - (CellHeight * 0.5f) - DEAD_ZONE)
        {
            if (m_shift_index > 0)
            {
                return shift_widgets(false, -1);
            }
        }

        return false;
    }

    bool evaluate_widget_positions_large_descending(float y)
    {
        if (y > m_limit + (CellHeight * 1.5f))
        {
            if (m_shift_index + m_num_widgets < m_num_data)
            {
                return shift_widgets(true, -1);
            }
        }
        else if (y <= m_limit + (CellHeight * 0.5f) + DEAD_ZONE)
        {
            if (m_shift_index > 0)
            {
                return shift_widgets(false, 1);
            }
        }

        return false;
    }

    /// <summary>
    /// Shift widgets to the proper direction to simulate looping.
    /// To handle several items within the same tick, this method can be called within a while loop
    /// if the conditional returns true.
    /// </summary>
    bool shift_widgets(bool end, int direction)
    {
        if (m_widgets.is_null_empty() || m_transforms.is_null_empty())
        {
            return false;
        }

        WidgetScrollable widget = m_widgets[ end ? 0 : (m_num_widgets - 1) ];
        if (widget == null)
        {
            return false;
        }

        Transform transform = m_transforms[ end ? 0 : (m_num_widgets - 1) ];
        if (transform == null)
        {
            return false;
        }

        int dir_origin = end ? 1 : -1;

        m_shift_index += dir_origin;
        // Moves the trigger line one cell so the next shift needs another full cell of scrolling.
        m_limit -= CellHeight * direction;
        // Jumping the row by CellHeight times the row count puts it just past the opposite end.
        // For example, 6 rows of 100 move it 600 units.
        transform.localPosition += new Vector3(0, CellHeight * m_num_widgets, 0) * direction;
        // After the index changes, end reads the item just below the old last row and the other
        // case reads the item just above the old first row.
        widget.populate(m_data[ m_shift_index + (end ? (m_num_widgets - 1) : 0) ]);

        // Slides the array entries over by one so both arrays stay in visual order after the moved
        // row is placed at the other end.
        for (int a = end ? 0 : (m_num_widgets - 1); end ? (a < m_num_widgets - 1) : (a > 0); a += dir_origin)
        {
            m_widgets[ a ] = m_widgets[ a + dir_origin ];
            m_transforms[ a ] = m_widgets[ a + dir_origin ].transform;
        }
        m_widgets[ end ? (m_num_widgets - 1) : 0 ] = widget;
        m_transforms[ end ? (m_num_widgets - 1) : 0 ] = transform;

        if (m_scroll_view != null)
        {
            // NGUI caches content bounds; after a row moves the cache must be rebuilt or drag
            // clamping uses stale extents.
            m_scroll_view.InvalidateBounds();
        }

        DirtyCounter = DIRTY_COUNT;

        // Returns true to ask for another pass, but never more passes than there are rows in one
        // evaluation.
        return ++m_shift_counter <= m_num_widgets;
    }

    void spring_to_limits()
    {
        if (m_spring_power == 0)
        {
            return;
        }

        // No spring while a snap is running, so it doesn't pull against the snap's own movement.
        if (m_snap_target != null)
        {
            return;
        }

        float delta = 0;

        // Cache localPosition as properties get expensive as it copies a Vector3 variable instead of providing a ref.
        float local_position = m_scroll_view_transform.localPosition.y;

        if (local_position < 0)
        {
            // Each call closes m_spring_power of the gap, so the spring slows as it nears 0 rather
            // than moving at a constant rate.
            delta = -(local_position * m_spring_power);
        }
        else if (Mathf.Abs(local_position) > Mathf.Abs(m_y_max))
        {
            // y_max is negative. Added to set direction, also used to get total distance in y axis.
            delta = (m_y_max - local_position) * m_spring_power;
        }

        // Below 0.1 units the remaining gap is ignored, which lets the spring stop instead of
        // creeping forever.
        if (Mathf.Abs(delta) > 0.1f)
        {
            // NOTE: affects Update() as it will call this method. Value of delta is always changing.
            move_scroll_view_transform(delta, true);
            // Momentum is cleared so NGUI's own drag motion doesn't keep pushing past the limit
            // while the spring is pulling back.
            m_scroll_view.currentMomentum = Vector3.zero;
        }
    }

    /// <summary>
    /// Readjust the limits for how far we can drag in the scroll panel.
    /// </summary>
    void set_y_min_max()
    {
        float y_min_offset = m_y_min_offset;
        float y_max_offset = m_y_max_offset;

        if (m_is_aspect_ratio)
        {
            // Offsets scale with screen width over height, so a wider screen gets a larger
            // overscroll margin.
            float aspect_ratio = (float)Screen.width / (float)Screen.height;
            y_min_offset *= aspect_ratio;
            y_max_offset *= aspect_ratio;
        }

        if (m_scroll_view.contentPivot == UIWidget.Pivot.Top)
        {
            m_y_min = y_min_offset;
            // Scroll range is the hidden item count plus two cells. For example, 20 items, 6 rows,
            // cell 100: (20 - 6 + 2) * 100 = 1600 plus the offset.
            m_y_max = ((m_num_data - m_num_widgets) + 2) * CellHeight + y_max_offset;
        }
        else
        {
            m_y_max = y_max_offset;
            m_y_min = (((m_num_data - m_num_widgets) + 2) * CellHeight * -1) + y_min_offset;
        }

        m_scroll_view.set_y_clamp(m_y_min, m_y_max);
    }

    void setup_widgets()
    {
        m_widgets = m_grid_transform.get_sorted_components_in_direct_children<WidgetScrollable>(true);
        NGUITools.SetActive(m_widgets, true);

        // Position saved before the reset and re-applied at the end, so a rebuild keeps the user's
        // place as far as the new limits allow.
        float y = m_scroll_view_transform.localPosition.y;
        m_scroll_view_transform.reset_locals();

        m_panel.clipOffset = m_default_clip_offset;

        // The grid lays out the rows from a zeroed scroll view, so each data index starts at its
        // default cell.
        m_grid.Reposition();

        m_shift_index = 0;
        m_num_data = (m_data != null) ? m_data.Length : 0;
        m_num_widgets = m_widgets.Length;
        m_transforms = new Transform[ m_num_widgets ];

        DirtyCounter = DIRTY_COUNT;

        // Name order decides which widget is first, so the rows must be named in their visual
        // order from the top.
        Array.Sort(m_widgets, (lhs, rhs) => { return lhs.name.CompareTo(rhs.name); });

        for (int a = 0; a < m_num_widgets; a++)
        {
            m_widgets[ a ].populate(a < m_num_data ? m_data[ a ] : null);
            m_transforms[ a ] = m_widgets[ a ].transform;
            // Scale is forced to 1 so moving a row by CellHeight matches its spacing on screen.
            m_transforms[ a ].localScale = Vector3.one;
        }

        // m_limit must be reset together with m_shift_index because the evaluators compare scroll
        // position against it.
        m_limit = 0;

        set_y_min_max();

        // NOTE: this will restore the position of the widgets with proper looping.
        move_scroll_view_transform(y, true);
    }

    IEnumerator get_center_on_transform_coroutine(Transform target, bool scroll = true, Action callback = null)
    {
        if (target == null || m_center == null)
        {
            m_coroutine_center_on_transform = null;
            yield break;
        }

        // A zero or negative speed would never reach the target, so it is raised to 1.
        if (m_scroll_speed <= 0)
        {
            m_scroll_speed = 1f;
        }

        // The side is recorded once; passing to the other side counts as arrival, so an overshoot
        // ends the loop instead of swinging back.
        bool is_above = target.position.y > m_center.position.y;
        bool is_below = !is_above;

        // Scroll first before lining up the transforms.
        if (scroll)
        {
            while (!MathHelperZoo.approximately(target.position.y, m_center.position.y, THRESHOLD))
            {
                if (is_above &&
                    target.position.y <= m_center.position.y)
                {
                    break;
                }
                if (is_below &&
                    target.position.y >= m_center.position.y)
                {
                    break;
                }

                // Speed is proportional to the gap, so the motion eases out as it nears the
                // centre.
                if (!move_scroll_view_transform((m_center.position.y - target.position.y) * m_scroll_speed * Time.deltaTime, false))
                {
                    break;
                }

                yield return null;
            }
        }

        // Force the transforms to line up with each other in case it stopped scrolling.
        yield return TimeHelper.start_coroutine(this, get_line_up_transform_coroutine(target), ref m_coroutine_line_up_transforms);

        if (callback != null)
        {
            callback();
        }

        m_coroutine_center_on_transform = null;
    }

    IEnumerator get_line_up_transform_coroutine(Transform target)
    {
        // this check is needed in case this coroutine was called immediately after get_center_on_transform_coroutine.
        yield return null;

        if (m_center == null || target == null)
        {
            m_coroutine_line_up_transforms = null;
            yield break;
        }

        bool is_above = target.position.y > m_center.position.y;
        bool is_below = !is_above;

        // Moves one unit per step, at most CellHeight steps, yielding every 10th step, to close
        // any leftover gap after a scroll.
        for (int a = 0; a < CellHeight; a++)
        {
            // Checks before attempting to move, incase we won't utilize another cycle
            // of moving either a little too much or not enough to be in line.
            if (MathHelperZoo.approximately(target.position.y, m_center.position.y, THRESHOLD))
            {
                break;
            }

            if (is_above)
            {
                if (target.position.y <= m_center.position.y)
                {
                    break;
                }
            }
            if (is_below)
            {
                if (target.position.y >= m_center.position.y)
                {
                    break;
                }
            }
            if (!move_scroll_view_transform(Math.Sign(m_center.position.y - target.position.y), true))
            {
                break;
            }

            if (a % 10 == 0)
            {
                yield return null;
            }
        }

        m_coroutine_line_up_transforms = null;
    }

    IEnumerator get_scroll_to_data_coroutine(ISortable data, Transform target = null)
    {
        if (data == null)
        {
            m_coroutine_scroll_to_data = null;
            yield break;
        }

        int target_index = Array.IndexOf(m_data, data);
        if (target_index < 0)
        {
            m_coroutine_scroll_to_data = null;
            yield break;
        }

        // The current row's data must be in m_data, or the scroll direction can't be known.
        int current_index = Array.IndexOf(m_data, ClosestWidget.Data);
        if (current_index < 0)
        {
            // If the data is not found, we don't know where to move it
            // as it may not belong in the scope of the grid, and will miss
            // the target data to snap to.
            m_coroutine_scroll_to_data = null;
            yield break;
        }

        float direction = current_index < target_index ? 1 : -1;
        // Higher data indices lie the other way when content is pinned to the bottom.
        if (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom)
        {
            direction *= -1;
        }

        while (ClosestWidget.Data != data)
        {
            float dy = m_scroll_speed * Time.deltaTime * direction;
            float sign = Mathf.Sign(dy);
            dy = Mathf.Abs(dy);

            // Speed per frame is clamped between m_scroll_dy_min and m_scroll_dy_max so slow
            // frames don't crawl and long frames don't overshoot several rows.
            dy = Mathf.Clamp(dy, m_scroll_dy_min, m_scroll_dy_max);

            if (!move_scroll_view_transform(dy * sign, false))
            {
                // We have gone about as far as we can. Maybe the data what we
                // are looking for is either out of bounds or not in the list.
                break;
            }

            yield return null;
        }

        if (target == null &&
            ClosestWidget != null)
        {
            target = ClosestWidget.transform;
        }

        // We do this last as it is the most expensive.
        if (target != null)
        {
            yield return TimeHelper.start_coroutine(this, get_center_on_transform_coroutine(target), ref m_coroutine_center_on_transform);
        }

        m_coroutine_scroll_to_data = null;
    }

    IEnumerator get_snap_to_data_coroutine(ISortable data)
    {
        if (m_data == null ||
            data == null)
        {
            // The early exits clear m_coroutine_snap_to_target, and the handle for this coroutine
            // is never set to null here.
            m_coroutine_snap_to_target = null;
            yield break;
        }

        int target_index = Array.IndexOf(m_data, data);
        if (data == null ||
            target_index < 0)
        {
            m_coroutine_snap_to_target = null;
            yield break;
        }

        m_snap_target = null;

        // Snap regardless if we are scrolling or not.
        {
            if (ClosestWidget != null &&
                ClosestWidget.Data != m_snap_target)
            {
                // Moves toward the target's index from the current row; the Bottom pivot reverses
                // it as in scrolling.
                m_scan_direction = target_index < Array.IndexOf(m_data, ClosestWidget.Data) ? -1 : 1;
                if (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom)
                {
                    m_scan_direction *= -1;
                }

                m_snap_target = data;
                yield return TimeHelper.start_coroutine(this, get_snap_to_target_coroutine(), ref m_coroutine_snap_to_target);
            }
        }

        m_coroutine_snap_to_target = null;
    }

    IEnumerator get_snap_to_target_coroutine()
    {
        // Jumps one whole cell each pass without yielding, so the snap finishes in a single frame.
        while (ClosestWidget.Data != m_snap_target)
        {
            int closest_index = Array.IndexOf(m_data, ClosestWidget.Data);
            // At either end of the data the direction turns back inward, so a wrong first guess
            // still reaches the target.
            if (closest_index == 0)
            {
                m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? 1 : -1;
            }
            else if (closest_index == m_data.Length - 1)
            {
                m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? -1 : 1;
            }

            float dy = CellHeight * m_scan_direction;
            if (!move_scroll_view_transform(dy, true))
            {
                break;
            }
        }

        m_snap_target = null;

        yield return TimeHelper.start_coroutine(this, get_line_up_transform_coroutine(ClosestWidget.Center), ref m_coroutine_line_up_transforms);

        m_coroutine_snap_to_target = null;
    }

    void on_drag_started_listener()
    {
        // Any user drag cancels automatic scrolling and snapping.
        TimeHelper.stop_all_coroutines(this);
        DirtyCounter = DIRTY_COUNT;
    }

    void on_stopped_moving_listener()
    {
        DirtyCounter = DIRTY_COUNT;
        evaluate_widget_positions();
        spring_to_limits();

        // Snap last in case the item wasn't originally found.
        if (m_center_on_stop_moving &&
            ClosestWidget != null)
        {
            center_on_transform(ClosestWidget.transform);
        }
    }

    void Update()
    {
        if (m_scroll_view_parent == null ||
            DirtyCounter <= float.Epsilon)
        {
            return;
        }

        if (!m_is_scroll_view_active)
        {
            // The parent stays inactive for DIRTY_COUNT frames after setup, then is shown and the
            // counter restarts.
            if (--DirtyCounter == 0)
            {
                NGUITools.SetActive(m_scroll_view_parent, true);
                m_is_scroll_view_active = true;
                DirtyCounter = DIRTY_COUNT;
            }
        }

        evaluate_widget_positions();
        spring_to_limits();

        // The counter only runs down once dragging and momentum have stopped, so the closest row
        // is found when the list comes to rest.
        if (m_scroll_view.isDragging == false &&
            m_scroll_view.currentMomentum.magnitude <= m_scroll_view.momentumCutoff)
        {
            // Slow things down by only getting the closest widget at the end of the cycle.
            if (--DirtyCounter == 0)
            {
                m_closest_widget = calculate_closest_widget();
            }
        }
    }
}

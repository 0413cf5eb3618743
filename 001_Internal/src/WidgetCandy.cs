/*
 * Drives one candy piece on the board. It mirrors a Candy model into an icon and a level label,
 * runs its drag and merge states through a WidgetBoardObject, and switches two highlight tweens on
 * and off: one marks it as a feed target, the other as a merge partner. The static Current is
 * shared by every instance. on_drag_drop_start sets it and raises a static event, and each
 * subscribed instance then re-checks whether it matches the dragged candy. on_drag_drop_end clears
 * Current before raising its event, so the same re-check hides the merge highlights. update must
 * run each frame to animate the drag snap and scale.
 */
using UnityEngine;

public class WidgetCandy : WidgetDragDrop, IWidgetBoardObject
{
	#region EVENTS

	/// <summary>
	/// Raised after Current is set, so listeners can read the dragged widget through Current and
	/// CurrentCandy.
	/// </summary>
	public static event System.Action<WidgetCandy> on_widget_candy_drag_drop_start_event;
	/// <summary>
	/// Raised after Current is cleared, but while the dropped widget is still in Dragging.
	/// </summary>
	public static event System.Action<WidgetCandy> on_widget_candy_drag_drop_end_event;

	#endregion

	#region ACCESSORS

	// Unity

	#region SERIALIZED FIELDS

	[HideInInspector]
	[SerializeField] float m_inverse_duration_drag_start;
	/// <summary>
	/// Icon alpha applied by make_ghost; setup restores it to 1.
	/// </summary>
	[SerializeField] float m_alpha_ghost;
	/// <summary>
	/// Uniform scale that update reaches when the drag-start animation completes.
	/// </summary>
	[SerializeField] float m_scale_drag;
	/// <summary>
	/// Receives this candy's sprite each time the merge highlight starts.
	/// </summary>
	[SerializeField] UI2DSprite m_sprite_potential_merge;
	[SerializeField] WidgetIcon2D m_icon_candy;
	[SerializeField] UILabel m_label_level;
	[SerializeField] UITweener m_tween_potential_feed;
	[SerializeField] UITweener m_tween_potential_merge;
	[SerializeField] WidgetBoardObject m_widget_board_object;

	#endregion

	#endregion

	#region PROPERTIES

	// Custom

	public static WidgetCandy Current{ get; private set; }

	/// <summary>
	/// Stays null until set_candy gets a non-null candy, and clear sets it back to null; the
	/// derived properties below fall back to false, null or 0 while it is null.
	/// </summary>
	public Candy Candy{ get; private set; }

	/// <summary>
	/// Candy of the widget being dragged, or null when no drag is in progress.
	/// </summary>
	public static Candy CurrentCandy
	{
		get { return Current != null ? Current.Candy : null; }
	}

	public bool CanFeed
	{
		get { return (Candy != null) ? Candy.CanFeed : false; }
	}

	public bool CanSell
	{
		get { return (Candy != null) ? Candy.CanSell : false; }
	}

	public Vector3 Center
	{
		get { return m_widget_board_object.Center; }
	}

	public CandyDefinition Definition
	{
		get { return (Candy != null) ? Candy.Definition : null; }
	}

	public int Level
	{
		get { return (Candy != null) ? Candy.Level : 0; }
	}

	public WidgetBoardObjectState State
	{
		get { return m_widget_board_object.State; }
	}

	public WidgetBoardObject WidgetBoardObject
	{
		get { return m_widget_board_object; }
	}

	Transform IWidgetBoardObject.transform
	{
		get { return transform; }
	}

	#endregion

	#region MEMBERS

	/// <summary>
	/// Handle of the delayed return_to_socket call; it becomes null when the call fires, when
	/// set_state stops it, or when all coroutines stop.
	/// </summary>
	Coroutine m_wait_to_return_to_socket;
	/// <summary>
	/// Snap offset already added to localPosition during this drag, so update can add only the
	/// change each frame.
	/// </summary>
	Vector3 m_position_drag_snap = Vector3.zero;

	#endregion

	#region METHODS

	// Public

	public void on_drag_drop_end()
	{
		Current = null;
		// Schedules a return only if the state is still Dragging; any set_state before the call
		// fires cancels it, because set_state stops that coroutine.
		wait_to_return_to_socket();

		// Event.
		if (on_widget_candy_drag_drop_end_event != null)
		{
			on_widget_candy_drag_drop_end_event(this);
		}
	}

	public void on_drag_drop_start()
	{
		// Cache.
		Current = this;
		// Reset so the first update of this drag adds the whole current snap offset, not a
		// difference from the last drag.
		m_position_drag_snap = Vector3.zero;

		// Mutate.
		set_state(WidgetBoardObjectState.Dragging);
		stop_potential_feed();
		stop_potential_merge();

		// Event.
		if (on_widget_candy_drag_drop_start_event != null)
		{
			on_widget_candy_drag_drop_start_event(this);
		}
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// Forgets the pending return handle together with the base coroutine stop.
		m_wait_to_return_to_socket = null;
	}

	public void setup(WidgetBoardSocket widget_socket,
		Candy candy)
	{
		// Invalid.
		if (widget_socket == null)
		{
			// A null socket hides the widget and changes nothing else.
			NGUITools.SetActive(this, false);

			return;
		}

		// Mutate.
		NGUITools.SetActive(this, true);
		m_widget_board_object.setup(transform);
		m_icon_candy.set_alpha(1.0f);
		transform.position = widget_socket.Center;
		// These refreshes use the previous Candy; set_candy repeats them once a non-null candy is
		// stored.
		refresh_potential_feed();
		refresh_potential_merge();
		set_candy(candy);
		set_state(WidgetBoardObjectState.Resting);
	}

	public void begin_merge()
	{
		set_state(WidgetBoardObjectState.CandyMerging);
		// Merging blocks drag input and hides both highlights; end_merge gives input back, but the
		// highlights only come back on a later refresh.
		m_drag_drop_item.interactable = false;
		stop_potential_feed();
		stop_potential_merge();
	}

	public void end_merge()
	{
		set_state(WidgetBoardObjectState.Resting);
		m_drag_drop_item.interactable = true;
	}

	public void make_ghost()
	{
		// Blocks input without changing state; setup brings alpha back to 1.
		m_drag_drop_item.interactable = false;
		m_icon_candy.set_alpha(m_alpha_ghost);
	}

	public override void return_to_pool(bool send_to_recycling = true)
	{
		// Drops the Candy reference before the base pools the widget.
		clear();

		base.return_to_pool(send_to_recycling);
	}

	public void set_candy(Candy candy)
	{
		// A null candy is ignored and the previous one is kept.
		if (candy == null)
		{
			return;
		}

		// Cache.
		Candy = candy;

		// Mutate.
		UIHelper.set_value(m_label_level, candy.Level);
		m_icon_candy.set_sprite(candy.SpriteName, candy.SpriteAtlas);
		refresh_potential_feed();
		refresh_potential_merge();
	}

	public void set_state(WidgetBoardObjectState state)
	{
		// Any state change cancels a pending return to the socket.
		TimeHelper.stop_coroutine(this, ref m_wait_to_return_to_socket);

		if (m_widget_board_object != null)
		{
			m_widget_board_object.set_state(state);
		}
	}

	public void update(WidgetBoardSocket socket)
	{
		// Mutate.
		m_drag_drop_item.interactable = State == WidgetBoardObjectState.Resting || State == WidgetBoardObjectState.Dragging;
		m_widget_board_object.update(socket);

		// Valid.
		if (State != WidgetBoardObjectState.Dragging)
		{
			return;
		}

		// Mutate.
		float difference_time = Time.time - m_widget_board_object.TimeStateChanged;
		// Example: with m_inverse_duration_drag_start 4, which is a 0.25 s animation, a drag 0.1 s
		// old gives completion 0.4. Vector3.Lerp clamps t to 1, so after 0.25 s both the offset
		// and the scale stay at their full values.
		float completion = difference_time * m_inverse_duration_drag_start;
		Vector3 position_drag_snap = Vector3.Lerp(Vector3.zero, m_drag_drop_item.OffsetDragTouchStart, completion);
		// Adds only the change since the last frame; going from 0.4 to 0.6 of OffsetDragTouchStart
		// adds 0.2 of it, so other changes to localPosition are kept.
		transform.localPosition += position_drag_snap - m_position_drag_snap;
		m_position_drag_snap = position_drag_snap;
		// Scale moves from 1 to m_scale_drag on the same completion.
		transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(m_scale_drag, m_scale_drag, m_scale_drag), completion);
	}

	// Protected

	protected override void add_listeners()
	{
		base.add_listeners();

		BoardManager.on_candy_box_opened_event += on_candy_box_opened_listener;
		BoardManager.on_candy_consumed_event += on_candy_consumed_listener;
		BoardManager.on_candy_merged_event += on_candy_merged_listener;
		// Each instance also hears its own drag events; because its SocketIndex matches
		// CurrentCandy's, it hides its own merge highlight.
		on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
		on_widget_candy_drag_drop_end_event += on_widget_candy_drag_drop_end_listener;
		WidgetMapAnimalBubble.on_widget_map_animal_bubble_dismiss_event += on_widget_map_animal_bubble_dismiss_listener;
		WidgetMapAnimalBubble.on_widget_map_animal_bubble_show_event += on_widget_map_animal_bubble_show_listener;
		WidgetScrollableMap.on_widget_scrollable_map_show_feed_event += on_widget_scrollable_map_show_feed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		BoardManager.on_candy_box_opened_event -= on_candy_box_opened_listener;
		BoardManager.on_candy_consumed_event -= on_candy_consumed_listener;
		BoardManager.on_candy_merged_event -= on_candy_merged_listener;
		on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
		on_widget_candy_drag_drop_end_event -= on_widget_candy_drag_drop_end_listener;
		WidgetMapAnimalBubble.on_widget_map_animal_bubble_dismiss_event -= on_widget_map_animal_bubble_dismiss_listener;
		WidgetMapAnimalBubble.on_widget_map_animal_bubble_show_event -= on_widget_map_animal_bubble_show_listener;
		WidgetScrollableMap.on_widget_scrollable_map_show_feed_event -= on_widget_scrollable_map_show_feed_listener;
	}

	// Private

	void clear()
	{
		// Cache.
		Candy = null;
	}

	void on_wait_to_return_to_socket()
	{
		// The coroutine has finished, so its handle is dropped before the return.
		m_wait_to_return_to_socket = null;

		// Mutate.
		this.return_to_socket();
	}

	void refresh_potential_feed()
	{
		// The feed highlight follows WidgetMapAnimalBubble.is_active for this candy, which may be
		// null.
		if (WidgetMapAnimalBubble.is_active(Candy))
		{
			start_potential_feed();
		}
		else
		{
			stop_potential_feed();
		}
	}

	void refresh_potential_merge()
	{
		// Invalid.
		if (CurrentCandy == null)
		{
			stop_potential_merge();

			return;
		}

		// Invalid.
		if (Candy == null)
		{
			stop_potential_merge();

			return;
		}

		// Invalid.
		if (CurrentCandy.SocketIndex == Candy.SocketIndex)
		{
			stop_potential_merge();

			return;
		}

		// Invalid.
		if (CurrentCandy.Definition != Candy.Definition)
		{
			stop_potential_merge();

			return;
		}

		start_potential_merge();
	}

	void start_potential_feed()
	{
		NGUITools.SetActive(m_tween_potential_feed, true);
		UIHelper.play(m_tween_potential_feed, true);
	}

	void start_potential_merge()
	{
		NGUITools.SetActive(m_tween_potential_merge, true);
		UIHelper.play(m_tween_potential_merge, true);

		// Mutate.
		if (Candy != null)
		{
			// Always true here when reached through refresh_potential_merge, which has already
			// rejected a null Candy.
			m_sprite_potential_merge.sprite2D = Candy.Sprite;
		}
	}

	void stop_potential_feed()
	{
		NGUITools.SetActive(m_tween_potential_feed, false);
		UIHelper.reset(m_tween_potential_feed);
	}

	void stop_potential_merge()
	{
		NGUITools.SetActive(m_tween_potential_merge, false);
		UIHelper.reset(m_tween_potential_merge);
	}

	void wait_to_return_to_socket()
	{
		// Invalid.
		if (State != WidgetBoardObjectState.Dragging)
		{
			return;
		}

		// Mutate.
		TimeHelper.wait_to_call(this, on_wait_to_return_to_socket, ref m_wait_to_return_to_socket);
	}

	// Listeners

	void on_candy_box_opened_listener(BoardSocket board_socket, CandyBox candy_box, Candy candy, OpenType open_type)
	{
		// Board changes to boxes, consumption and merges re-evaluate both highlights.
		refresh_potential_feed();
		refresh_potential_merge();
	}

	void on_candy_consumed_listener(BoardSocket socket, Candy candy)
	{
		refresh_potential_feed();
		refresh_potential_merge();
	}

	void on_candy_merged_listener(CandyMergeData candy_merge_data)
	{
		refresh_potential_feed();
		refresh_potential_merge();
	}

	void on_widget_candy_drag_drop_start_listener(WidgetCandy widget_candy)
	{
		// Drag start and end affect only the merge highlight.
		refresh_potential_merge();
	}

	void on_widget_candy_drag_drop_end_listener(WidgetCandy widget_candy)
	{
		refresh_potential_merge();
	}

	void on_widget_map_animal_bubble_dismiss_listener(WidgetMapAnimalBubble widget_bubble)
	{
		// Bubble and map feed events affect only the feed highlight.
		refresh_potential_feed();
	}

	void on_widget_map_animal_bubble_show_listener(WidgetMapAnimalBubble widget_bubble)
	{
		refresh_potential_feed();
	}

	void on_widget_scrollable_map_show_feed_listener(Animal animal, Candy candy)
	{
		refresh_potential_feed();
	}

	#endregion
}

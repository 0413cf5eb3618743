/*
 * Drives the on-screen board: it keeps one socket widget per board socket, lays them out, and
 * builds, swaps or removes candy, egg and box widgets when BoardManager raises its events. Merges
 * and box openings are kept in lists and stepped from Update. A merge moves through four phases
 * (split, shake, smash, scale), one phase per merge per frame. Update runs only while the widget
 * is idle. Each frame it updates the sockets and ghosts, advances merges and openings, and then,
 * if every spawn gate passes, tries at most one spawn: objective, then queue, then random.
 * OnDisable forces pending merges and openings to finish so the view is left consistent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetBoard : WidgetBase
{
	/// <summary>
	/// Raised after a widget has been built for a newly created box, and passed that widget.
	/// </summary>
	public static event Action<WidgetCandyBox> on_candy_box_spawned_event;
	public static event Action<WidgetEggBox> on_egg_box_spawned_event;
	
	/// <summary>
	/// Raised at the start of the dismiss and show transitions; the show event fires only after the
	/// sockets have been populated.
	/// </summary>
	public static event Action on_widget_board_dismiss_event;
	public static event Action on_widget_board_show_event;

	// Serialized Fields
	[HideInInspector][SerializeField] private float m_inverse_duration_merge_split;
	/// <summary>
	/// These hidden inverse durations multiply a merge's TimeElapsed to give that phase's progress
	/// factor, which completes the phase at 1. Only the scale phase has no plain duration field
	/// here.
	/// </summary>
	[HideInInspector][SerializeField] private float m_inverse_duration_merge_shake;
	[HideInInspector][SerializeField] private float m_inverse_duration_merge_smash;
	[HideInInspector][SerializeField] private float m_inverse_duration_merge_scale;
	/// <summary>
	/// Entry i is paired with BoardManager.get_socket(i) in populate. The public lookups skip null
	/// entries, but populate, reposition, update_widgets and update_widgets_ghost index every entry
	/// directly.
	/// </summary>
	[HideInInspector][SerializeField] private WidgetBoardSocket[] m_widgets_board_socket;
	
	/// <summary>
	/// Subtracted from TimeElapsed when the matching phase completes, so the overshoot carries into
	/// the next phase.
	/// </summary>
	[SerializeField] private float m_duration_merge_split = 0f;
	[SerializeField] private float m_duration_merge_shake = 0f;
	[SerializeField] private float m_duration_merge_smash = 0f;
	/// <summary>
	/// Base spacing for reposition, which uses half of it and a quarter of it as offsets.
	/// </summary>
	[SerializeField] private float m_height = 0f;
	/// <summary>
	/// During a merge the target sits this far left of the socket center and the source this far
	/// right.
	/// </summary>
	[SerializeField] private float m_offset_x_merge = 0f;
	/// <summary>
	/// Normal parent for board object widgets; the dragged panel below holds widgets while they are
	/// dragged or merging.
	/// </summary>
	[SerializeField] private Transform m_panel_widgets_draggable;
	[SerializeField] private Transform m_panel_widgets_dragged;
	/// <summary>
	/// Maximum shake offset; each frame the actual radius is this value times a random factor
	/// between 0.1 and 1.
	/// </summary>
	[SerializeField] private float m_radius_merge_shake = 0f;
	/// <summary>
	/// Peak uniform scale reached halfway through the scale phase.
	/// </summary>
	[SerializeField] private float m_scale_merge = 0f;
	/// <summary>
	/// Added to the current time after any merge or consumption to get the earliest time a new
	/// spawn is allowed.
	/// </summary>
	[SerializeField] private double m_spawn_delay_seconds = 0d;
	
	/// <summary>
	/// Shared by every combo flyoff and reset before each use, so nothing from an earlier flyoff
	/// carries over.
	/// </summary>
	private static readonly Choreography.Options s_flyoff_text_options = new Choreography.Options();
	
	// Non-Serialized Fields
	private List<ActiveBoxOpening> m_active_openings = new List<ActiveBoxOpening>(12);
	/// <summary>
	/// Merges are removed only when their scale phase completes.
	/// </summary>
	private List<ActiveMerge> m_active_merges = new List<ActiveMerge>(6);
	/// <summary>
	/// Stays null until the first pause call; holds GameObjects so that requests are counted per
	/// object.
	/// </summary>
	private List<GameObject> m_pause_requests;
	/// <summary>
	/// is_spawn_possible returns false while Main.CurrentTime is below this value.
	/// </summary>
	private double m_time_valid_spawn = 0d;

	// Public API
	public bool IsBusy
	{ get { return IsTransitioning || m_active_openings.Count > 0 || m_active_merges.Count > 0; } }
	
	/// <summary>
	/// True when the board object is inactive in the hierarchy, or when at least one live, active
	/// requester remains after pruning.
	/// </summary>
	public bool IsPaused
	{
		get
		{
			// I don't want to include Widget.IsListening here,
			// even thought it is IMPORTANT.
			// When a board hides, it often stops listening for new events,
			// since no new boards can spawn,
			// but we still want to pause,
			// to wait for things like popups and loading screens.
			if (!gameObject.activeInHierarchy)
				return true;
			
			// A null or empty list means not paused, and no pruning is needed.
			if (m_pause_requests.is_null_or_empty())
				return false;

			// Pruning before counting means a destroyed or deactivated requester no longer holds
			// the pause.
			validate_pause_requests();
			
			return m_pause_requests.Count > 0;
		}
	}
	
	/// <summary>
	/// Linear scan over the socket widgets that returns the first one holding this board object, or
	/// null for a null argument or no match.
	/// </summary>
	public WidgetBoardSocket get_widget_board_socket(BoardObject board_object)
	{
		if (board_object == null)
			return null;

		for (int i = 0; i < m_widgets_board_socket.Length; ++i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];
			
			if (widget_board_socket == null)
				continue;

			if (widget_board_socket.BoardObject == board_object)
				return widget_board_socket;
		}
		
		return null;
	}
	
	/// <summary>
	/// Same scan as above, but matched by the socket model instead of the object it holds.
	/// </summary>
	public WidgetBoardSocket get_widget_board_socket(BoardSocket board_socket)
	{
		if (board_socket == null)
			return null;
		
		for (int i = 0; i < m_widgets_board_socket.Length; ++i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];
			
			if (widget_board_socket == null)
				continue;

			if (widget_board_socket.BoardSocket == board_socket)
				return widget_board_socket;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null both when no socket holds the candy and when that socket has no candy widget.
	/// </summary>
	public WidgetCandy get_widget_candy(Candy candy)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(candy);
		return widget_board_socket != null ? widget_board_socket.WidgetCandy : null;
	}

	public WidgetCandyBox get_widget_candy_box(CandyBox candy_box)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(candy_box);
		return widget_board_socket != null ? widget_board_socket.WidgetCandyBox : null;
	}

	public WidgetEgg get_widget_egg(Egg egg)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(egg);
		return widget_board_socket != null ? widget_board_socket.WidgetEgg : null;
	}
	
	public WidgetEggBox get_widget_egg_box(EggBox egg_box)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(egg_box);
		return widget_board_socket != null ? widget_board_socket.WidgetEggBox : null;
	}
	
	/// <summary>
	/// Returns the first egg box widget, in array order, whose Definition is this one.
	/// </summary>
	public WidgetEggBox get_widget_egg_box(EggDefinition definition)
	{
		if (definition == null)
			return null;

		for (int i = 0; i < m_widgets_board_socket.Length; ++i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];
			
			if (widget_board_socket == null)
				continue;

			WidgetEggBox widget_egg_box = widget_board_socket.WidgetEggBox;
			
			if (widget_egg_box == null)
				continue;

			if (widget_egg_box.Definition == definition)
				return widget_egg_box;
		}
		
		return null;
	}
	
	/// <summary>
	/// The request is stored under the component's GameObject, so two components on the same object
	/// count as one requester.
	/// </summary>
	public void pause(MonoBehaviour requester)
	{
		if (requester == null)
			return;
		
		pause(requester.gameObject);
	}

	public void pause(GameObject requester)
	{
		// Created on first use, so the other members must handle a null list.
		if (m_pause_requests == null)
			m_pause_requests = new List<GameObject>(3);

		// Duplicates are ignored, so a single unpause always clears a requester's pause.
		if (requester == null
		    || m_pause_requests.Contains(requester))
			return;

		m_pause_requests.Add(requester);
	}
	
	public void unpause(MonoBehaviour requester)
	{
		if (requester == null)
			return;

		unpause(requester.gameObject);
	}

	public void unpause(GameObject requester)
	{
		// An unknown or null requester removes nothing; the call is used to prune stale entries
		// instead.
		if (requester == null || m_pause_requests.is_null_or_empty() || !m_pause_requests.Contains(requester))
		{
			validate_pause_requests();
			return;
		}

		m_pause_requests.Remove(requester);
	}

	// Life Span
	protected override void add_listeners()
	{
		// Every subscription here has a matching removal in remove_listeners.
		base.add_listeners();
		
		BoardManager.on_board_objects_swapped_event += on_board_objects_swapped_listener;
		BoardManager.on_board_socket_count_changed_event += on_board_socket_count_changed_listener;
		
		BoardManager.on_candy_box_created_event += on_candy_box_created_listener;
		BoardManager.on_candy_box_opened_event += on_candy_box_opened_listener;
		
		BoardManager.on_candy_merged_event += on_candy_merged_listener;
		BoardManager.on_candy_consumed_event += on_candy_consumed_listener;

		BoardManager.on_egg_box_created_event += on_egg_box_created_listener;
		BoardManager.on_egg_box_opened_event += on_egg_box_opened_listener;
		
		BoardManager.on_egg_consumed_event += on_egg_consumed_listener;
		
		WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
		WidgetCandy.on_widget_candy_drag_drop_end_event += on_widget_candy_drag_drop_end_listener;
		
		WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event += on_widget_egg_drag_drop_end_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		BoardManager.on_board_socket_count_changed_event -= on_board_socket_count_changed_listener;

		BoardManager.on_candy_box_created_event -= on_candy_box_created_listener;
		BoardManager.on_candy_box_opened_event -= on_candy_box_opened_listener;
		
		BoardManager.on_candy_merged_event -= on_candy_merged_listener;
		BoardManager.on_candy_consumed_event -= on_candy_consumed_listener;

		BoardManager.on_egg_box_created_event -= on_egg_box_created_listener;
		BoardManager.on_egg_box_opened_event -= on_egg_box_opened_listener;
		
		BoardManager.on_egg_consumed_event -= on_egg_consumed_listener;
		
		BoardManager.on_board_objects_swapped_event -= on_board_objects_swapped_listener;
		
		WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
		WidgetCandy.on_widget_candy_drag_drop_end_event -= on_widget_candy_drag_drop_end_listener;

		WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event -= on_widget_egg_drag_drop_end_listener;
	}

	// Widget Events
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		// Raised only after base.on_dismiss_start has run.
		if (on_widget_board_dismiss_event != null)
			on_widget_board_dismiss_event();
	}
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		// Populating first means show listeners see sockets that already hold their widgets.
		populate();
		
		if (on_widget_board_show_event != null)
			on_widget_board_show_event();
	}

	// Widget Base
	protected override float play_tweens_dismiss(bool is_skipped)
	{
		// Loading happens so fast now that the result coming back thinks the view is transitioning!
		if (ScreenMap.IsLoading || ScreenMap.IsMapIdle == false)
			is_skipped = true;

		// While the map is loading or not idle, the tweens run as skipped, and the base class
		// returns the duration for that case.
		return base.play_tweens_dismiss(is_skipped);
	}
	
	protected override float play_tweens_show(bool is_skipped)
	{
		// Loading happens so fast now that the result coming back thinks the view is transitioning!
		if (ScreenMap.IsLoading || ScreenMap.IsMapIdle == false)
			is_skipped = true;

		// Same skip rule as play_tweens_dismiss.
		return base.play_tweens_show(is_skipped);
	}

	// Protected/Internal
	private WidgetBoardSocket get_widget_board_socket(WidgetCandy widget_candy)
	{
		// Unlike the public overloads, this scan has no null check on entries, so every entry of
		// m_widgets_board_socket must be set.
		if (widget_candy == null)
			return null;
		
		int i, length = m_widgets_board_socket.Length;
		for (i = 0; i < length; ++i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];
			
			if (widget_board_socket.WidgetCandy == widget_candy)
				return widget_board_socket;
		}
		
		return null;
	}
	
	/// <summary>
	/// Gates run from cheapest to broadest: the spawn delay, busy or paused, map idle and popups,
	/// then the hybrid toast. Only after those does it check for room.
	/// </summary>
	private bool is_spawn_possible()
	{
		// Always wait for spawning delay after match, egg or candy consumption,
		// whether the match was successful or not. Fix for SAND-51, 
		// which said eggs could pop up immediately after trying and failing to make a match.
		if (Main.CurrentTime < m_time_valid_spawn)
			return false;
		
		// Spawning is blocked while merges or openings are running, while the board is paused or
		// while any popup is open, including popups tombstoned beneath another.
		if (IsBusy || IsPaused)
			return false;
		
		if (ScreenMap.IsMapIdle == false 
		    || PopupManager.is_any_active(include_tombstone:true))
			return false;
		
		// Stop spawning eggs until the hybrid objective popup has been closed.
		// Keeps the popups from overlapping.
		// Candy should still spawn, for consistency.
		if (EggManager.IsHybridObjectiveComplete 
		    && HUD.Toaster.is_transitioning<ToastEggHybrid>())
			return false;
		
		// If an egg is ready and a candy is on the board, this returns true without checking for
		// an empty socket. Otherwise an empty socket is required.
		if (EggManager.IsSpawnReady
		    && BoardManager.get_candy() != null)
			return true;
		
		return BoardManager.has_empty_socket();
	}

	/// <summary>
	/// Lays the sockets out first, then binds every entry to BoardManager.get_socket(i), including
	/// entries past NumSockets.
	/// </summary>
	private void populate()
	{
		int num_sockets = BoardManager.NumSockets;
		
		reposition();
		
		for (int i = 0; i < m_widgets_board_socket.Length; ++i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];
			
			widget_board_socket.populate(BoardManager.get_socket(i), m_panel_widgets_draggable);
		}
	}

	/// <summary>
	/// Places the first NumSockets socket widgets in local space, based on m_height (H below).
	/// </summary>
	private void reposition()
	{
		int num_sockets = BoardManager.NumSockets;
		
		// If there are more board sockets than widgets, the current layout is left unchanged.
		if (num_sockets > m_widgets_board_socket.Length)
			return;
		
		// With H = 200, height is 100 and height_div4 is 50.
		float height = m_height * 0.5f;
		float height_div4 = m_height * 0.25f;
		
		Vector3 scale = new Vector3(0.5f, 0.5f, 0.5f);
		
		switch (num_sockets)
		{
			// A single socket sits at the center at full scale.
			case 1:
				reposition(0, Vector3.zero, Vector3.one);
				break;

			// Two sockets sit side by side at full scale, at x = -H/2 and x = +H/2.
			case 2:
				reposition(0, new Vector3(-height, 0f, 0f), Vector3.one);
				reposition(1, new Vector3(height, 0f, 0f), Vector3.one);
				break;
			
			default:
				// (num_sockets - 1) / 2 is integer division. For 4 or 3 sockets it gives 1, so the
				// start is -H/4. For 6 it gives 2, so the start is -H/2.
				float left_position = -height_div4 * ((num_sockets - 1) / 2);

				// Three or more sockets are drawn at half scale.
				bool num_sockets_is_even = (num_sockets & 1) == 0;
				
				if (num_sockets_is_even)
				{
					// For an even count, sockets form columns of two (lower, then upper), one
					// column every H/2. For 4 sockets: 0 at (-H/4,-H/4), 1 at (-H/4,H/4), 2 at
					// (H/4,-H/4), 3 at (H/4,H/4).
					for (int i = 0; i < num_sockets; i += 2)
					{
						reposition(i, new Vector3(left_position, -height_div4, 0f), scale);
						reposition(i + 1, new Vector3(left_position, height_div4, 0f), scale);

						left_position += height;
					}
				}
				else
				{
					// For an odd count, sockets step right by H/4 and alternate between low and
					// high. For 3 sockets: 0 at (-H/4,-H/4), 1 at (0,H/4), 2 at (H/4,-H/4).
					float level = -height_div4;
					
					for (int i = 0; i < num_sockets; ++i)
					{
						reposition(i, new Vector3(left_position, level, 0f), scale);
						
						left_position += height_div4;
						
						level = -level;
					}
				}
				
				break;
		}
	}
	
	/// <summary>
	/// Activates the socket widget at this index and sets its local transform. Any board object
	/// widget already in the socket is then moved to the socket's new world position.
	/// </summary>
	private void reposition(int index, Vector3 local_position, Vector3 local_scale)
	{
		WidgetBoardSocket widget_board_socket = m_widgets_board_socket[index];

		NGUITools.SetActive(widget_board_socket, true);
		
		widget_board_socket.transform.localPosition = local_position;
		widget_board_socket.transform.localScale = local_scale;

		// The world position is read after the local change, so the object widget snaps to where
		// the socket now is.
		if (widget_board_socket.WidgetBoardObject != null)
			widget_board_socket.WidgetBoardObject.transform.position = widget_board_socket.transform.position;
	}
	
	/// <summary>
	/// Builds the box widget for a candy box that BoardManager has placed in this socket, then
	/// announces it.
	/// </summary>
	private void spawn_candy_box(BoardSocket board_socket)
	{
		if (board_socket == null)
			return;

		WidgetBoardSocket widget_board_socket = get_widget_board_socket(board_socket);
		
		if (widget_board_socket == null)
			return;
		
		// A socket that already shows a widget is left as it is, so a repeated event cannot create
		// a second widget.
		if (widget_board_socket.WidgetBoardObject != null)
			return;

		CandyBox candy_box = board_socket.BoardObject as CandyBox;
		
		if (candy_box == null)
			return;
		
		// The widget takes its source from the box model itself.
		widget_board_socket.create_widget_candy_box(candy_box, candy_box.CandySource);
		
		if (on_candy_box_spawned_event != null)
			on_candy_box_spawned_event(widget_board_socket.WidgetCandyBox);
	}
	
	/// <summary>
	/// Egg counterpart of spawn_candy_box, with the same guards and order.
	/// </summary>
	private void spawn_egg_box(BoardSocket board_socket)
	{
		if (board_socket == null)
			return;

		WidgetBoardSocket widget_board_socket = get_widget_board_socket(board_socket);
		
		if (widget_board_socket == null)
			return;

		// We may be responding to an event from BoardManager while waiting to dismiss.
		if (widget_board_socket.WidgetBoardObject != null)
			return;

		EggBox egg_box = board_socket.BoardObject as EggBox;
		
		if (egg_box == null)
			return;
		
		widget_board_socket.create_widget_egg_box(egg_box, egg_box.EggSource);
		
		if (on_egg_box_spawned_event != null)
			on_egg_box_spawned_event(widget_board_socket.WidgetEggBox);
	}
	
	/// <summary>
	/// Returns false when the queue is empty; otherwise returns whatever dequeue reports.
	/// </summary>
	private bool spawn_from_queue()
	{
		if (QueueManager.NumQueued == 0)
			return false;
		
		return QueueManager.dequeue();
	}

	/// <summary>
	/// Succeeds only if an egg is ready and BoardManager returns a box.
	/// </summary>
	private bool spawn_objective()
	{
		EggBox egg_box = null;
		
		if (EggManager.IsSpawnReady)
			egg_box = BoardManager.create_egg_box(EggSource.Objective);
		
		return egg_box != null;
	}
	
	/// <summary>
	/// Returns false while the queue is maxed. Otherwise the || tries an egg first and tries a
	/// candy only if no egg box was created.
	/// </summary>
	private bool spawn_random()
	{
		if (QueueManager.IsMaxed)
			return false;
		
		return spawn_random_egg()
		       || spawn_random_candy();
	}

	private bool spawn_random_candy()
	{
		CandyBox candy_box = null;
		
		if (CandyManager.IsSpawnReady)
			candy_box = BoardManager.create_candy_box(CandySource.Random);
		
		return candy_box != null;
	}

	private bool spawn_random_egg()
	{
		EggBox egg_box = null;
		
		if (EggManager.IsSpawnReady)
			egg_box = BoardManager.create_egg_box(EggSource.Random);
		
		return egg_box != null;
	}

	/// <summary>
	/// Moves both candies from their start transforms to side-by-side slots on the target socket,
	/// and brings both to scale 1.
	/// </summary>
	private void update_active_merge_split(ActiveMerge active_merge)
	{
		if (active_merge == null)
			return;

		WidgetCandy widget_target = active_merge.WidgetTarget;
		if (widget_target == null)
			return;

		WidgetCandy widget_source = active_merge.WidgetSource;
		if (widget_source == null)
			return;

		if (widget_target.State != WidgetBoardObjectState.CandyMerging)
			return;

		if (widget_source.State != WidgetBoardObjectState.CandyMerging)
			return;
		
		WidgetBoardSocket socket_target = active_merge.SocketTarget;
		
		// With the socket center at x = 0 and an offset of 40, the target goes to x = -40 and the
		// source to x = +40.
		Vector3 position_target = new Vector3(socket_target.Center.x - m_offset_x_merge, socket_target.Center.y, socket_target.Center.z);
		Vector3 position_source = new Vector3(socket_target.Center.x + m_offset_x_merge, socket_target.Center.y, socket_target.Center.z);

		// Both widgets are locked out of input for every phase they take part in.
		widget_source.IsInteractable = widget_target.IsInteractable = false;

		float factor_elapsed = active_merge.TimeElapsed * m_inverse_duration_merge_split;

		// The phase ends at progress 1. Subtracting the split duration keeps the overshoot: 0.35 s
		// elapsed with a 0.3 s split starts the shake at 0.05 s.
		if (factor_elapsed >= 1f)
		{
			factor_elapsed = 1f;
			
			active_merge.State = ActiveMergeState.Shake;
			active_merge.TimeElapsed -= m_duration_merge_split;
		}
		
		// The final frame still applies progress 1, so both widgets end exactly on their slots
		// before the shake begins.
		widget_target.transform.position = Vector3.Lerp(active_merge.PositionStartTarget, position_target, factor_elapsed);
		widget_source.transform.position = Vector3.Lerp(active_merge.PositionStartSource, position_source, factor_elapsed);
		
		widget_target.transform.localScale = Vector3.Lerp(active_merge.ScaleStartTarget, Vector3.one, factor_elapsed);
		widget_source.transform.localScale = Vector3.Lerp(active_merge.ScaleStartSource, Vector3.one, factor_elapsed);
	}

	// @NOTE: Shake before Smash.
	private void update_active_merge_shake(ActiveMerge active_merge)
	{
		if (active_merge == null)
			return;

		WidgetCandy widget_target = active_merge.WidgetTarget;
		if (widget_target == null)
			return;

		WidgetCandy widget_source = active_merge.WidgetSource;
		if (widget_source == null)
			return;

		if (widget_target.State != WidgetBoardObjectState.CandyMerging)
			return;

		if (widget_source.State != WidgetBoardObjectState.CandyMerging)
			return;
		
		WidgetBoardSocket socket_target = active_merge.SocketTarget;
		
		Vector3 position_target = new Vector3(socket_target.Center.x - m_offset_x_merge, socket_target.Center.y, socket_target.Center.z);
		Vector3 position_source = new Vector3(socket_target.Center.x + m_offset_x_merge, socket_target.Center.y, socket_target.Center.z);
	
		widget_source.IsInteractable = widget_target.IsInteractable = false;

		// Progress here only decides when the shake ends; positions are not interpolated.
		float factor_elapsed = active_merge.TimeElapsed * m_inverse_duration_merge_shake;

		if (factor_elapsed >= 1f)
		{
			factor_elapsed = 1f;
			
			active_merge.State = ActiveMergeState.Smash;
			active_merge.TimeElapsed -= m_duration_merge_shake;
		}
		
		// New random radii every frame make the candies jitter around their slots instead of
		// following a path.
		float radius_target = m_radius_merge_shake * UnityEngine.Random.Range(0.1f, 1f);
		float radius_source = m_radius_merge_shake * UnityEngine.Random.Range(0.1f, 1f);
		
		// insideUnitCircle is two-dimensional, so the offset has z = 0 and the candies stay in the
		// board plane.
		Vector3 world_position_target = radius_target * UnityEngine.Random.insideUnitCircle;
		Vector3 world_position_source = radius_source * UnityEngine.Random.insideUnitCircle;

		widget_target.transform.position = position_target + world_position_target;
		widget_source.transform.position = position_source + world_position_source;
	}

	/// <summary>
	/// Slides both candies from their side slots into the socket center. At the end it replaces the
	/// pair with the merged candy.
	/// </summary>
	private void update_active_merge_smash(ActiveMerge active_merge)
	{
		if (active_merge == null)
			return;

		WidgetBoardSocket widget_board_socket = active_merge.SocketTarget;
		if (widget_board_socket == null)
			return;

		WidgetCandy widget_target = active_merge.WidgetTarget;
		if (widget_target == null)
			return;

		WidgetCandy widget_source = active_merge.WidgetSource;
		if (widget_source == null)
			return;

		if (widget_target.State != WidgetBoardObjectState.CandyMerging)
			return;

		if (widget_source.State != WidgetBoardObjectState.CandyMerging)
			return;
		
		Vector3 position_target = new Vector3(widget_board_socket.Center.x - m_offset_x_merge, widget_board_socket.Center.y, widget_board_socket.Center.z);
		Vector3 position_source = new Vector3(widget_board_socket.Center.x + m_offset_x_merge, widget_board_socket.Center.y, widget_board_socket.Center.z);

		widget_source.IsInteractable = widget_target.IsInteractable = false;

		float factor_elapsed = active_merge.TimeElapsed * m_inverse_duration_merge_smash;
		
		// This block runs once, on the frame the smash completes, because the state changes to
		// Scale here.
		if (factor_elapsed >= 1f)
		{
			int combo_length = active_merge.ComboLength;
			Candy candy_new = active_merge.CandyNew;
			
			factor_elapsed = 1f;
			
			active_merge.State = ActiveMergeState.Scale;
			active_merge.TimeElapsed -= m_duration_merge_smash;
			
			// The source widget goes back to the pool and is cleared from the merge, so the scale
			// phase touches only the target.
			widget_source.return_to_pool(send_to_recycling:true);
			active_merge.WidgetSource = null;
			
			widget_board_socket.remove_widget_candy_ghost();
			// The surviving target widget now shows the merged candy model.
			widget_target.set_candy(candy_new);
			widget_board_socket.play_particle_system_merge(combo_length);
			
			// Combos of two or more show a flyoff. A LuckyEventCoefficient above 1 selects the
			// lucky variant.
			if (combo_length >= 2)
			{
				s_flyoff_text_options.reset();
				
				s_flyoff_text_options.ShowDelay = 0f;
				s_flyoff_text_options.Text = Localization.Format("PHRASE_COMBO_X", combo_length);
				s_flyoff_text_options.BezierOptions.Start = widget_target.transform;
				
				if (active_merge.LuckyEventCoefficient > 1d)
					FlyoffManager.show_flyoff<FlyoffTextUpLuckyEvent>(s_flyoff_text_options);
				else
					FlyoffManager.show_flyoff<FlyoffTextUp>(s_flyoff_text_options);
			}
			
			SoundManager.play_sound(SoundType.UICandyMerge);
		}
		
		// Progress 0 is the side slots and 1 is the socket center.
		widget_target.transform.position = Vector3.Lerp(position_target, widget_board_socket.Center, factor_elapsed);
		widget_source.transform.position = Vector3.Lerp(position_source, widget_board_socket.Center, factor_elapsed);
	}

	// @NOTE: Merges have no deterministic end,
	// because combo handling should allow the player to keep matching candies
	// and extending the duration of the merge.
	private void update_active_merge_scale(ActiveMerge active_merge)
	{
		if (active_merge == null)
			return;

		WidgetCandy widget_target = active_merge.WidgetTarget;
		if (widget_target == null)
			return;

		if (widget_target.State != WidgetBoardObjectState.CandyMerging)
			return;
		
		widget_target.IsInteractable = false;
		
		// Unlike the other phases, the scale phase does not subtract its duration, because it is
		// the last phase.
		float factor_elapsed = active_merge.TimeElapsed * m_inverse_duration_merge_scale;

		// On completion the widget's merge is ended, it goes back to the draggable panel, and it
		// leaves the list. Removal is safe because update_active_merges iterates in reverse.
		if (factor_elapsed >= 1f)
		{
			factor_elapsed = 1f;

			// Restores its state as necessary.
			widget_target.end_merge();
			
			UIHelper.set_parent(widget_target, m_panel_widgets_draggable, false);
			
			m_active_merges.Remove(active_merge);
		}
		
		// beta is a parabola over progress: 0 gives 0, 0.5 gives 1, and 1 gives 0. The candy
		// therefore grows to m_scale_merge and returns to scale 1.
		float beta = 1f - (2f * factor_elapsed - 1f) * (2f * factor_elapsed - 1f);

		widget_target.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(m_scale_merge, m_scale_merge, m_scale_merge), beta);
	}
	
	// Going in reverse so removing items doesn't cause an invalid index error.
	private void update_active_merges(float dt)
	{
		// dt is added before dispatch, and each merge runs only its current phase this frame, so a
		// phase change takes effect on the next call.
		for (int i = m_active_merges.Count - 1; i >= 0; --i)
		{
			ActiveMerge active_merge = m_active_merges[i];
			
			active_merge.TimeElapsed += dt;
			
			switch (active_merge.State)
			{
				case ActiveMergeState.Split:
					update_active_merge_split(active_merge);
					break;
					
				case ActiveMergeState.Shake:
					update_active_merge_shake(active_merge);
					break;
					
				case ActiveMergeState.Smash:
					update_active_merge_smash(active_merge);
					break;
					
				case ActiveMergeState.Scale:
					update_active_merge_scale(active_merge);
					break;
			
				// Unknown states are left as they are.
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Waits until a box widget's open sequence is over, then plays the opened particles and swaps
	/// the box widget for the widget of its contents.
	/// </summary>
	private void update_active_openings()
	{
		for (int i = m_active_openings.Count - 1; i >= 0; --i)
		{
			ActiveBoxOpening active_box_opening = m_active_openings[i];
			
			if (active_box_opening == null)
				continue;

			WidgetCandyBox widget_candy_box = active_box_opening.CandyBox;
			
			// Still animating, so the entry is checked again next frame.
			if (widget_candy_box != null && widget_candy_box.IsOpening)
				continue;
				
			WidgetEggBox widget_egg_box = active_box_opening.EggBox;
			
			if (widget_egg_box != null && widget_egg_box.IsOpening)
				continue;
			
			WidgetBoardSocket widget_board_socket = active_box_opening.Socket;
			
			if (widget_board_socket == null)
				continue;

			widget_board_socket.play_particle_system_opened();
			
			// The slot is nulled rather than removed, so indices stay valid during the loop; nulls
			// are compacted at the end.
			m_active_openings[i] = null;

			Candy candy = active_box_opening.Candy;
			
			// An opening carries a candy, an egg or neither. Each case removes only its own box
			// type.
			if (candy != null)
			{
				widget_board_socket.remove_widget_candy_box();
				widget_board_socket.create_widget_candy(candy);
			}
			
			Egg egg = active_box_opening.Egg;
			
			if (egg != null)
			{
				widget_board_socket.remove_widget_egg_box();
				widget_board_socket.create_widget_egg(egg);
			}
		}
		
		// Drops every finished entry, plus any null that was already in the list.
		m_active_openings.RemoveAll(x => x == null);
	}

	/// <summary>
	/// Runs each socket widget's own per-frame update, in array order.
	/// </summary>
	private void update_widgets()
	{
		for (int i = 0; i < m_widgets_board_socket.Length; ++i)
			m_widgets_board_socket[i].update();
	}

	/// <summary>
	/// Ghosts are kept while the socket is dragging, returning or merging. In any other state, both
	/// the candy ghost and the egg ghost are removed.
	/// </summary>
	private void update_widgets_ghost()
	{
		for (int i = m_widgets_board_socket.Length - 1; 0 <= i; --i)
		{
			WidgetBoardSocket widget_board_socket = m_widgets_board_socket[i];

			if (widget_board_socket.HasGhost == false)
				continue;

			switch (widget_board_socket.State)
			{
				case WidgetBoardObjectState.Dragging:
				case WidgetBoardObjectState.ReturnToSocket:
				case WidgetBoardObjectState.CandyMerging:
				{
					// Let it finish naturally.
					break;
				}

				default:
					widget_board_socket.remove_widget_candy_ghost();
					widget_board_socket.remove_widget_egg_ghost();
					break;
			}
		}
	}
	
	// There may be stale requests - remove them if they are null or have become inactive.
	private void validate_pause_requests()
	{
		// Nothing to prune, and this also covers a null list.
		if (m_pause_requests.is_null_or_empty())
			return;

		// Unity's overloaded null check removes destroyed objects first, so the next lambda never
		// reads activeInHierarchy on them.
		m_pause_requests.RemoveAll(x => x == null);
		m_pause_requests.RemoveAll(x => x.activeInHierarchy == false);
	}

	// Listeners (on_)
	private void on_board_objects_swapped_listener(BoardSocket socket_source, BoardSocket socket_target)
	{
		// Both sockets must have widgets; otherwise the swap is ignored.
		WidgetBoardSocket widget_board_socket_source = get_widget_board_socket(socket_source);
		
		if (widget_board_socket_source == null)
			return;

		WidgetBoardSocket widget_board_socket_target = get_widget_board_socket(socket_target);
		
		if (widget_board_socket_target == null)
			return;

		// The target's widget and all model objects are captured before remove_all clears both
		// sockets.
		IWidgetBoardObject widget_board_object_target_temp = widget_board_socket_target.WidgetBoardObject;
        
		WidgetCandy widget_candy_source = widget_board_socket_source.WidgetCandy;
		WidgetCandy widget_candy_target_temp = widget_board_object_target_temp as WidgetCandy;
		WidgetCandyBox widget_candy_box_target_temp = widget_board_object_target_temp as WidgetCandyBox;
		
		WidgetEgg widget_egg_source = widget_board_socket_source.WidgetEgg;
		WidgetEgg widget_egg_target_temp = widget_board_object_target_temp as WidgetEgg;
		WidgetEggBox widget_egg_box_target_temp = widget_board_object_target_temp as WidgetEggBox;

        Candy candy_source = widget_candy_source != null ? widget_candy_source.Candy : null;
		Candy candy_target_temp = widget_candy_target_temp != null ? widget_candy_target_temp.Candy : null;
		CandyBox candy_box_target_temp = widget_candy_box_target_temp != null ? widget_candy_box_target_temp.CandyBox : null;
		
		Egg egg_source = widget_egg_source != null ? widget_egg_source.Egg : null;
		Egg egg_target_temp = widget_egg_target_temp != null ? widget_egg_target_temp.Egg : null;
		EggBox egg_box_target_temp = widget_egg_box_target_temp != null ? widget_egg_box_target_temp.EggBox : null;

		// Both sockets are emptied before any widget is rebuilt.
		widget_board_socket_target.remove_all();
		widget_board_socket_source.remove_all();

		// A candy or egg from the source is rebuilt in the target. The target's candy, egg, candy
		// box or egg box is rebuilt in the source, with boxes marked as swapped.
		if (candy_source != null)
			widget_board_socket_target.create_widget_candy(candy_source);

		if (candy_target_temp != null)
			widget_board_socket_source.create_widget_candy(candy_target_temp);
		
		if (candy_box_target_temp != null)
			widget_board_socket_source.create_widget_candy_box(candy_box_target_temp, CandySource.Swap);

		// The old source widget instance is then told to return to its socket.
		if (widget_candy_source != null)
			widget_candy_source.return_to_socket();

		if (egg_source != null)
			widget_board_socket_target.create_widget_egg(egg_source);

		if (egg_target_temp != null)
			widget_board_socket_source.create_widget_egg(egg_target_temp);

		if (egg_box_target_temp != null)
			widget_board_socket_source.create_widget_egg_box(egg_box_target_temp, EggSource.Swap);
		
		if (widget_egg_source != null)
			widget_egg_source.return_to_socket();
		
		// The target's old widget instance gets swap() after the rebuild.
		if (widget_board_object_target_temp != null)
			widget_board_object_target_temp.swap();
	}

	/// <summary>
	/// A change in socket count rebuilds both the layout and the bindings.
	/// </summary>
	private void on_board_socket_count_changed_listener()
	{
		populate();
	}
	
	/// <summary>
	/// Starts the candy box widget's open sequence and records it so update_active_openings can
	/// swap in the candy once it finishes.
	/// </summary>
	private void on_candy_box_opened_listener(BoardSocket socket, CandyBox candy_box, Candy candy, OpenType open_type)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(socket);
		
		if (widget_board_socket == null)
			return;

		WidgetCandyBox widget_candy_box = widget_board_socket.WidgetCandyBox;
		
		if (widget_candy_box == null)
			return;

		// Debug opens skip the opening animation.
		if (open_type == OpenType.Debug)
			widget_candy_box.begin_open_sequence(is_open_skipped:true);
		else
			widget_candy_box.begin_open_sequence();
		
		ActiveBoxOpening active_box_opening = new ActiveBoxOpening(widget_candy_box, candy, widget_board_socket);

		m_active_openings.Add(active_box_opening);
	}
	
	/// <summary>
	/// The model already sits in the socket; this builds its widget.
	/// </summary>
	private void on_candy_box_created_listener(BoardSocket socket,CandyBox candy_box)
	{
		spawn_candy_box(socket);
	}

	private void on_candy_merged_listener(CandyMergeData event_data)
	{
		// The spawn delay restarts on every merge event, before any widget check.
		m_time_valid_spawn = Main.CurrentTime + m_spawn_delay_seconds;
		
		WidgetBoardSocket widget_board_socket_source = get_widget_board_socket(event_data.SocketSource);
		
		if (widget_board_socket_source == null)
			return;

		WidgetBoardSocket widget_board_socket_target = get_widget_board_socket(event_data.SocketTarget);
		
		if (widget_board_socket_target == null)
			return;

		// Don't remove the widget from sockets yet until the up/down transition is finished
		WidgetCandy widget_source = widget_board_socket_source.detach_widget_candy();
		WidgetCandy widget_target = widget_board_socket_target.WidgetCandy;

		// The source widget has already been detached from its socket here. If either widget is
		// missing, no merge is recorded.
		if (widget_source == null)
			return;
		
		if (widget_target == null)
			return;
		
		// This should not get stuck here!
		widget_board_socket_source.remove_widget_candy_ghost();
		// The target shows a ghost while its real widget is busy merging.
		widget_board_socket_target.create_widget_candy_ghost();
		
		// Starts in the split phase, handled by update_active_merges.
		ActiveMerge active_merge = new ActiveMerge(event_data, widget_source, widget_target, widget_board_socket_target);
		m_active_merges.Add(active_merge);
		
		// Explicitly move them to the widget_dragged container to reduce draw calls,
		// because they were added to the widget_normal container, which is getting dynamically reordered momentarily.
		UIHelper.set_parent(widget_target, m_panel_widgets_dragged, false);
		// Both widgets are moved to the dragged panel, whatever panel they were in before.
		UIHelper.set_parent(widget_source, m_panel_widgets_dragged, false);
	}
	
	/// <summary>
	/// Consuming a candy restarts the spawn delay.
	/// </summary>
	private void on_candy_consumed_listener(BoardSocket socket, Candy candy)
	{
		m_time_valid_spawn = Main.CurrentTime + m_spawn_delay_seconds;
	}

	/// <summary>
	/// Egg counterpart of on_candy_box_opened_listener.
	/// </summary>
	private void on_egg_box_opened_listener(BoardSocket socket, EggBox egg_box, Egg egg, OpenType open_type)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(socket);
		
		if (widget_board_socket == null)
			return;

		WidgetEggBox widget_egg_box = widget_board_socket.WidgetEggBox;
		
		if (widget_egg_box == null)
			return;
		
		if (open_type == OpenType.Debug)
			widget_egg_box.begin_open_sequence(is_open_skipped:true);
		else
			widget_egg_box.begin_open_sequence();

		ActiveBoxOpening active_box_opening = new ActiveBoxOpening(widget_egg_box, egg, widget_board_socket);
		
		m_active_openings.Add(active_box_opening);
	}
	
	/// <summary>
	/// Builds the widget for an egg box that already sits in the socket.
	/// </summary>
	private void on_egg_box_created_listener(BoardSocket socket, EggBox egg_box)
	{
		spawn_egg_box(socket);
	}
	
	/// <summary>
	/// Consuming an egg restarts the spawn delay.
	/// </summary>
	private void on_egg_consumed_listener(BoardSocket socket, Egg egg)
	{
		m_time_valid_spawn = Main.CurrentTime + m_spawn_delay_seconds;
	}

	/// <summary>
	/// Moves the widget to the dragged panel only if it is currently under the draggable panel;
	/// widgets under any other parent are left alone.
	/// </summary>
	private void on_widget_candy_drag_drop_start_listener(WidgetCandy widget_candy)
	{
		if (widget_candy.transform.parent == m_panel_widgets_draggable)
			UIHelper.set_parent(widget_candy, m_panel_widgets_dragged, false);
	}
	
	/// <summary>
	/// The reverse move, made only if the widget is currently under the dragged panel.
	/// </summary>
	private void on_widget_candy_drag_drop_end_listener(WidgetCandy widget_candy)
	{
		if (widget_candy.transform.parent == m_panel_widgets_dragged)
			UIHelper.set_parent(widget_candy, m_panel_widgets_draggable, false);
	}
	
	private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget_egg)
	{
		if (widget_egg.transform.parent == m_panel_widgets_draggable)
			UIHelper.set_parent(widget_egg, m_panel_widgets_dragged, false);
	}

	private void on_widget_egg_drag_drop_end_listener(WidgetEgg widget_egg)
	{
		// Same rule as the candy drag end.
		if (widget_egg.transform.parent == m_panel_widgets_dragged)
			UIHelper.set_parent(widget_egg, m_panel_widgets_draggable, false);
	}

	// MonoBehaviour
	protected override void OnDisable()
	{
		base.OnDisable();

		// Execute all merges before ignoring updates,
		// so the view is not left in a bad state when the map is dismissed / hidden.
		for (int i = 0; i < EnumList.ACTIVE_MERGE_STATE.Length; i++)
		{
			// Each call advances every merge by at most one phase. Repeating once per merge state,
			// with a 60 s step, can carry a merge in split through to completion, provided each
			// phase is shorter than 60 s.
			update_active_merges(60f);
		}
		// Socket updates, ghost cleanup and finished openings are then flushed once.
		update_widgets();
		update_widgets_ghost();
		update_active_openings();
	}

	private void Update()
	{
		// Nothing is updated or spawned while the widget is transitioning or otherwise not idle.
		if (IsIdle == false)
			return;
		
		float dt = Time.deltaTime;
        
        // Widgets, ghosts, merges and openings are updated before the spawn gate, so merges and
        // openings that finish this frame no longer count as busy.
        update_widgets();
        update_widgets_ghost();
        update_active_merges(dt);
        update_active_openings();
		
		// The spawn gate is checked after the updates, and each frame it allows at most one spawn
		// attempt chain.
		if (is_spawn_possible() == false)
			return;

		// Spawn objects as possible, in order of priority.
		if (spawn_objective()) 
            return;
		
		// A queued spawn is tried only if no objective egg box was created.
		if (spawn_from_queue())
			return;
		
		// Random spawning is the last resort in the order.
		if (spawn_random())
			return;
	}
}

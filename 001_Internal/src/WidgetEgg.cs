/*
 * Draggable board widget for an Egg. setup places it on a socket and binds the egg, and update
 * runs with the socket to set interactability and, while dragging, ease toward the touch offset
 * and drag scale. Drag start and end set the static Current and raise static events. Ending a drag
 * schedules a return to the socket that any set_state call cancels.
 */
using System;
using UnityEngine;

public class WidgetEgg : WidgetDragDrop, IWidgetBoardObject
{
	[HideInInspector]
	[SerializeField]
	private float m_inverse_duration_drag_start;

	[SerializeField]
	private float m_alpha_ghost;

	[SerializeField]
	private float m_scale_drag;

	[SerializeField]
	private WidgetIcon2D m_icon_egg;

	[SerializeField]
	private WidgetStarRarity m_widget_rarity;

	[SerializeField]
	private WidgetBoardObject m_widget_board_object;

	/// <summary>
	/// The offset already applied in this drag. Subtracting it each frame adds only the change, so
	/// the position is not shifted cumulatively.
	/// </summary>
	private Vector3 m_position_drag_snap = Vector3.zero;

	private Coroutine m_wait_to_return_to_socket;

	public static event Action<WidgetEgg> on_widget_egg_drag_drop_start_event;

	public static event Action<WidgetEgg> on_widget_egg_drag_drop_end_event;

	public static WidgetEgg Current { get; private set; }

	public Egg Egg { get; private set; }

	public static Egg CurrentEgg => (Current != null) ? Current.Egg : null;

	public bool CanDonate
	{
		get
		{
			if (Egg == null)
			{
				return false;
			}
			return Egg.CanDonate;
		}
	}

	public Vector3 Center => m_widget_board_object.Center;

	public EggDefinition Definition
	{
		get
		{
			if (Egg == null)
			{
				return null;
			}
			return Egg.Definition;
		}
	}

	public Rarity RarityMax
	{
		get
		{
			if (Egg == null)
			{
				return Rarity.Invalid;
			}
			return Egg.RarityMax;
		}
	}

	public Rarity RarityMin
	{
		get
		{
			if (Egg == null)
			{
				return Rarity.Invalid;
			}
			return Egg.RarityMin;
		}
	}

	public WidgetBoardObjectState State => m_widget_board_object.State;

	public WidgetBoardObject WidgetBoardObject => m_widget_board_object;

	Transform IWidgetBoardObject.transform => base.transform;

	public void on_drag_drop_end()
	{
		Current = null;
		wait_to_return_to_socket();
		if (WidgetEgg.on_widget_egg_drag_drop_end_event != null)
		{
			WidgetEgg.on_widget_egg_drag_drop_end_event(this);
		}
	}

	public void on_drag_drop_start()
	{
		Current = this;
		m_position_drag_snap = Vector3.zero;
		set_state(WidgetBoardObjectState.Dragging);
		if (WidgetEgg.on_widget_egg_drag_drop_start_event != null)
		{
			WidgetEgg.on_widget_egg_drag_drop_start_event(this);
		}
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_wait_to_return_to_socket = null;
	}

	/// <summary>
	/// A null socket hides the widget. Otherwise it undoes make_ghost's alpha and collider changes,
	/// centres on the socket, binds the egg and rests.
	/// </summary>
	public void setup(WidgetBoardSocket widget_socket, Egg egg)
	{
		if (widget_socket == null)
		{
			NGUITools.SetActive(this, state: false);
			return;
		}
		NGUITools.SetActive(this, state: true);
		m_widget_board_object.setup(base.transform);
		m_icon_egg.set_alpha(1f);
		m_collider.enabled = true;
		base.transform.position = widget_socket.Center;
		set_egg(egg);
		set_state(WidgetBoardObjectState.Resting);
	}

	public void make_ghost()
	{
		m_drag_drop_item.interactable = false;
		m_icon_egg.set_alpha(m_alpha_ghost);
		m_collider.enabled = false;
	}

	/// <summary>
	/// The egg reference is cleared before the widget is pooled.
	/// </summary>
	public override void return_to_pool(bool send_to_recycling = true)
	{
		clear();
		base.return_to_pool(send_to_recycling);
	}

	/// <summary>
	/// A null egg leaves the previous Egg and icon in place.
	/// </summary>
	public void set_egg(Egg egg)
	{
		if (egg != null)
		{
			Egg = egg;
			m_icon_egg.set_sprite(egg.SpriteName);
			m_widget_rarity.populate(egg.RarityMin, egg.RarityMax);
		}
	}

	/// <summary>
	/// Any state change cancels a pending return to the socket.
	/// </summary>
	public void set_state(WidgetBoardObjectState state)
	{
		TimeHelper.stop_coroutine(this, ref m_wait_to_return_to_socket);
		if (m_widget_board_object != null)
		{
			m_widget_board_object.set_state(state);
		}
	}

	public void update(WidgetBoardSocket socket)
	{
		m_drag_drop_item.interactable = (State == WidgetBoardObjectState.Resting || State == WidgetBoardObjectState.Dragging);
		m_widget_board_object.update(socket);
		if (State == WidgetBoardObjectState.Dragging)
		{
			float deltaTime = Time.time - m_widget_board_object.TimeStateChanged;
			// For example, 0.1 s elapsed with an inverse duration of 4 gives t = 0.4. Vector3.Lerp
			// clamps t to the range 0 to 1, so the offset and scale stop at their targets.
			float t = deltaTime * m_inverse_duration_drag_start;
			Vector3 offset = Vector3.Lerp(Vector3.zero, m_drag_drop_item.OffsetDragTouchStart, t);
			base.transform.localPosition += offset - m_position_drag_snap;
			m_position_drag_snap = offset;
			base.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(m_scale_drag, m_scale_drag, m_scale_drag), t);
		}
	}

	private void clear()
	{
		Egg = null;
	}

	private void on_wait_to_return_to_socket()
	{
		m_wait_to_return_to_socket = null;
		this.return_to_socket();
	}

	private void wait_to_return_to_socket()
	{
		// The return is scheduled only when the drag ended in the Dragging state, and the zero
		// delay defers it to a later coroutine step.
		if (State == WidgetBoardObjectState.Dragging)
		{
			TimeHelper.wait_to_call(this, on_wait_to_return_to_socket, ref m_wait_to_return_to_socket, 0f);
		}
	}
}

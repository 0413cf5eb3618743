/*
 * Base for UI widgets that follow something on the map: a scrollable map, or an animal or egg
 * socket, plus an optional anchor transform. populate stores one target and clears the others, and
 * Update repositions the widget each frame once a ScreenMap has been fetched, then adds a
 * serialized local offset. Positioning only happens when the widget's layer, cached in OnEnable,
 * is the UI layer. The current socket or map also supplies the habitat, the intersection tests and
 * the animal and egg accessors.
 */
using UnityEngine;

/// <summary>
/// Base widget for map widgets anchored to sockets, scrollable maps & transforms.
/// </summary>
public abstract class WidgetMap : WidgetBase
{
	[SerializeField]
	private Vector3 m_offset = Vector3.zero;

	private Transform m_anchor;
	private int m_anchor_layer;
	private Direction m_direction = Direction.Invalid;
	private HabitatType m_habitat_type = HabitatType.Invalid;
	private int m_layer;

	WidgetScrollableMap m_scrollable_map;
	private WidgetMapSocketAnimal m_socket_animal;
	private WidgetMapSocketEgg m_socket_egg;

	public Animal Animal { get { return m_socket_animal != null ? m_socket_animal.Animal : null; } }

	public Egg Egg { get { return m_socket_egg != null ? m_socket_egg.Egg : null; } }

	public HabitatType HabitatType
	{
		get
		{
			// Later sources win: an egg socket overrides an animal socket, which overrides the
			// scrollable map; with none set, the last stored value is returned.
			if (m_scrollable_map != null)
			{
				m_habitat_type = m_scrollable_map.HabitatType;
			}
			
			if (m_socket_animal != null)
			{
				m_habitat_type = m_socket_animal.HabitatType;
			}

			if (m_socket_egg != null)
			{
				m_habitat_type = m_socket_egg.HabitatType;
			}

			return m_habitat_type;
		}

		protected set { m_habitat_type = value; }
	}

	public int SocketIndex { get { return m_socket_animal != null ? m_socket_animal.Index : 0; } }

	public WorldObjectAnimal WorldObjectAnimal { get { return m_socket_animal != null ? m_socket_animal.WorldObjectAnimal : null; } }

	public WorldObjectEgg WorldObjectEgg { get { return m_socket_egg != null ? m_socket_egg.WorldObjectEgg : null; } }

	public virtual void on_click()
	{
	}

	public WidgetMapAnimalLevel get_widget_animal_level()
	{
		return m_socket_animal != null ? m_socket_animal.WidgetMapAnimalLevel : null;
	}

	///
	/// Is Intersecting checks.
	///
	public bool is_intersecting(Bounds bounds)
	{
		// Checks the scrollable map first, then the animal socket, then the egg socket; no target
		// means no hit.
		if (m_scrollable_map != null)
		{
			return m_scrollable_map.is_intersecting(bounds);
		}

		if (m_socket_animal != null)
		{
			return m_socket_animal.is_intersecting(bounds);
		}

		if (m_socket_egg != null)
		{
			return m_socket_egg.is_intersecting(bounds);
		}

		return false;
	}

	public bool is_intersecting(Vector3 point)
	{
		if (m_scrollable_map != null)
		{
			return m_scrollable_map.is_intersecting(point);
		}

		if (m_socket_animal != null)
		{
			return m_socket_animal.is_intersecting(point);
		}

		if (m_socket_egg != null)
		{
			return m_socket_egg.is_intersecting(point);
		}

		return false;
	}

	///
	/// WidgetMap populate methods
	///
	public void populate(WidgetMapSocket socket, Direction direction = Direction.Invalid, Transform anchor = null)
	{
		populate(anchor);
	
		// Set after the shared populate, which resets direction to Invalid.
		m_direction = direction;
		
		m_scrollable_map = null;
		m_socket_animal = socket as WidgetMapSocketAnimal;
		m_socket_egg = socket as WidgetMapSocketEgg;
		// Only animal and egg sockets are supported; any other socket, null included, dismisses
		// the widget.
		if (m_socket_animal == null && m_socket_egg == null)
		{
			dismiss(false);
			return;
		}

		// Repositions now with the new socket and direction instead of waiting for the next frame.
		Update();
	}

	public virtual void populate(WidgetScrollableMap scrollable_map, Transform anchor)
	{
		populate(anchor);

		m_scrollable_map = scrollable_map;
		m_socket_animal = null;
		m_socket_egg = null;
	}

	void populate(Transform anchor)
	{
		// The ScreenMap reference is static and shared by every WidgetMap; Update does nothing
		// until some widget has been populated.
		if (s_screen_map == null)
		{
			s_screen_map = ScreenManager.get<ScreenMap>();
		}

		m_anchor = anchor;
		m_anchor_layer = ZooHelper.get_layer(anchor);
		m_direction = Direction.Invalid;

		Update();
	}

	/// Assumes 3D children are created (via Update) before us.
	/// Attempts to match 3D screen positions for 2D + 3D children.
	/// Attempts to match UI screen positions for 3D children.
	private bool set_position()
	{
		// Match UI screen positions for 3D children.
		if (m_layer != LayerDefinitions.UI)
		{
			return false;
		}

		// An anchor on the same layer has its world position copied directly. Otherwise the
		// position is projected through the screen, trying the anchor first, then the animal's
		// world object, then the egg's.
		if (m_layer == m_anchor_layer && m_anchor != null)
		{
			transform.position = m_anchor.position;
			return true;
		}

		if (m_anchor != null)
		{
			UIHelper.match_screen_position(transform, m_anchor);
			return true;
		}

		WorldObjectBase obj = WorldObjectAnimal;
		if (obj != null)
		{
			UIHelper.match_screen_position(transform, obj, m_direction);
			return true;
		}

		obj = WorldObjectEgg;
		if (obj != null)
		{
			UIHelper.match_screen_position(transform, obj, m_direction);
			return true;
		}

		return false;
	}

	protected virtual void Update()
	{
		if (s_screen_map == null)
		{
			return;
		}

		if (set_position())
		{
			// Position is set fresh each frame, so the offset is applied once per frame and does
			// not accumulate.
			transform.localPosition += m_offset;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// We might have been parented by a load operation.
		m_layer = gameObject.layer;

		Update();
	}

	private static ScreenMap s_screen_map = null;
}

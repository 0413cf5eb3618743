/*
 * Shows a candy box on the board and opens it on a tap or after a countdown. populate places the
 * box on its socket. Listed sources make it fly in from a start point that depends on the source,
 * and the box becomes Resting when that flyoff lands; other sources put it in Resting at once with
 * the countdown armed. update runs per frame with the socket. It drains m_countdown_auto_open only
 * while the box is Resting, no popup is active and a screen is idle, and it asks BoardManager to
 * auto-open at zero. The countdown also decides whether begin_open_sequence plays the opening
 * tween and sound.
 */
using UnityEngine;

public class WidgetCandyBox : WidgetBase, IWidgetBoardObject
{
	#region PROPERTIES

	// Custom

	public CandyBox CandyBox{ get; private set; }

	public Bounds Bounds
	{
		// With no board object assigned, this falls back to zero-size bounds at the current
		// position.
		get { return m_widget_board_object != null ? m_widget_board_object.Bounds : new Bounds(transform.position, Vector3.zero); } // Null check for popup animation.
	}

	public Vector3 Center
	{
		get { return m_widget_board_object.Center; }
	}

	public CandyDefinition Definition
	{
		get { return (CandyBox != null) ? CandyBox.Definition : null; }
	}

	public bool IsOpening
	{
		// Opening is reported while the opening tween component is enabled.
		get { return m_tween_opening.enabled; }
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

	// Unity

	#region SERIALIZED FIELDS

	[SerializeField] float m_delay_sound_open;
	[SerializeField] float m_threshold_auto_open;
	[SerializeField] TweenPosition m_tween_opening;
	[SerializeField] WidgetBoardObject m_widget_board_object;

	#endregion

	#endregion

	#region MEMBERS

	// Cache.
	float m_countdown_auto_open;
	/// <summary>
	/// Created on first use and reset before each flyoff.
	/// </summary>
	Choreography.Options m_flyoff_options;
	/// <summary>
	/// Parent that the box is moved under when it enters Resting.
	/// </summary>
	Transform m_panel_resting;

	#endregion

	#region METHODS

	// Public

	public void begin_open_sequence()
	{
		// The state changes even when the animation is skipped.
		set_state(WidgetBoardObjectState.BoxOpening);

		// Invalid.
		// If we counted down previously, this is the magical sequence.
		if (m_countdown_auto_open <= 0.0f)
		{
			return;
		}

		// Mutate.
		m_tween_opening.tweenFactor = 0.0f;
		m_tween_opening.PlayForward();
		SoundManager.play_sound(SoundType.UICandyBoxOpen, m_delay_sound_open);
	}

	public void begin_open_sequence(bool is_open_skipped)
	{
		if (is_open_skipped)
		{
			// A zeroed countdown makes the call below play no tween or sound.
			m_countdown_auto_open = 0.0f;
		}

		begin_open_sequence();
	}

	public void populate(WidgetBoardSocket widget_socket,
		CandyBox candy_box,
		CandySource source,
		Transform panel_resting)
	{
		// Invalid.
		if (widget_socket == null)
		{
			// A null socket or box returns before the widget is activated.
			return;
		}

		// Invalid.
		if (candy_box == null)
		{
			return;
		}

		// Mutate.
		NGUITools.SetActive(this, true);
		m_widget_board_object.setup(transform);
		CandyBox = candy_box;
		// Cached before any set_state call, because Resting reparents under this panel.
		m_panel_resting = panel_resting;
		transform.position = widget_socket.Center;

		// Switch on source.
		switch (source)
		{
		// Skip countdown and do flyoff.
		case CandySource.Debug:
		case CandySource.Dequeue:
		case CandySource.LuckyEvent:
		case CandySource.QuickBuy:
		case CandySource.Product:
		case CandySource.Random:
		case CandySource.Reward:
		case CandySource.TutorialBox:
		case CandySource.Tutorial:
		case CandySource.VideoFree:
		case CandySource.VideoUpgradeProduct:
		case CandySource.VideoUpgradeQuickBuy:
			// For Tutorial, show_flyoff returns right after zeroing scale and countdown, so no
			// flyoff runs and the box leaves BoxSpawning only through OnEnable or another
			// set_state.
			set_state(WidgetBoardObjectState.BoxSpawning);
			show_flyoff(widget_socket, source);
			break;
		// Remain in place and start countdown.
		default:
			// A full countdown means Resting shows the box at scale 1.
			m_countdown_auto_open = m_threshold_auto_open;
			set_state(WidgetBoardObjectState.Resting);
			break;
		}
	}

	public override void return_to_pool(bool send_to_recycling = true)
	{
		clear();

		base.return_to_pool(send_to_recycling);
	}

	public void set_state(WidgetBoardObjectState state)
	{
		// Valid.
		if (state == WidgetBoardObjectState.Resting)
		{
			// Transfer to resting state.
			UIHelper.set_parent(this, m_panel_resting, false);
			// Example: a Product box lands with its countdown at 0 and so gets scale 0, while a
			// Reward box lands with the full threshold and gets scale 1.
			transform.localScale = (m_countdown_auto_open > 0.0f) ? Vector3.one : Vector3.zero;// If we have already flown off, stop the scaling.
		}

		if (m_widget_board_object != null)
		{
			m_widget_board_object.set_state(state);
		}
	}

	void show_flyoff(WidgetBoardSocket widget_socket,
		CandySource source)
	{
		// Cache.
		Transform transform_start = null;
		bool start_countdown = false;
		// Dequeue, Product, QuickBuy and the Video sources keep the countdown at 0; other flying
		// sources get the full threshold below.
		m_countdown_auto_open = 0.0f;
		transform.localScale = Vector3.zero;

		// Switch on source.
		switch (source)
		{
		case CandySource.Dequeue:
			start_countdown = true;
			transform_start = HUD.Top.TransformWidgetQueuedObjects;
			break;
		case CandySource.Product:
			start_countdown = true;
			transform_start = UIButton.CurrentTransform;
			break;
		case CandySource.QuickBuy:
			start_countdown = true;
			transform_start = HUD.Bottom.TransformWidgetQuickBuy;
			break;
		case CandySource.VideoFree:
		case CandySource.VideoUpgradeProduct:
		case CandySource.VideoUpgradeQuickBuy:
			start_countdown = true;
			transform_start = null;
			break;
		case CandySource.Tutorial:
			return;
		}

		// Invalid.
		if (!start_countdown)
		{
			m_countdown_auto_open = m_threshold_auto_open;
		}

		// Mutate.
		if (m_flyoff_options == null)
		{
			m_flyoff_options = new Choreography.Options();
		}

		m_flyoff_options.reset();
		m_flyoff_options.BezierOptions.Start = transform_start;
		m_flyoff_options.BezierOptions.End = widget_socket.transform;
		m_flyoff_options.BezierOptions.IsEndMoving = true;
		// Landing is handled by on_wait_for_flyoff_complete.
		m_flyoff_options.BezierOptions.OnFinishedEvent += on_wait_for_flyoff_complete;
		m_flyoff_options.Text = StringHelper.get_candy_flyoff_text(source);

		CandyDefinition candy_definition = CandyBox.Definition;

		// Choreograph flyoff.
		switch (source)
		{
		case CandySource.Dequeue:
			FlyoffManager.show_candy_flyoff<FlyoffCandyQueue>(this, candy_definition, m_flyoff_options);
			break;
		case CandySource.Product:
			FlyoffManager.show_candy_flyoff<FlyoffCandyProduct>(this, candy_definition, m_flyoff_options);
			break;
		case CandySource.QuickBuy:
			FlyoffManager.show_candy_flyoff<FlyoffCandyQuickBuy>(this, candy_definition, m_flyoff_options);
			break;
		case CandySource.VideoFree:
		case CandySource.VideoUpgradeProduct:
		case CandySource.VideoUpgradeQuickBuy:
			FlyoffManager.show_candy_flyoff<FlyoffCandyVideoSuccessful>(this, candy_definition, m_flyoff_options);
			break;
		// Debug, LuckyEvent, Random, Reward and TutorialBox use the generic box flyoff.
		default:
			FlyoffManager.show_candy_flyoff<FlyoffCandyBox>(this, candy_definition, m_flyoff_options);
			break;
		}
	}

	public void update(WidgetBoardSocket socket)
	{
		m_widget_board_object.update(socket);

		// Invalid.
		if (State != WidgetBoardObjectState.Resting)
		{
			return;
		}

		// Invalid.
		if (PopupManager.is_any_active(false))
		{
			return;
		}

		// Invalid.
		// We don't want candy boxes to open while behind the product screen tabs or map hierarchy swapping maps.
		bool is_idle = (ScreenProductCandy.IsProductCandyIdle ||
		                ScreenMap.IsMapIdle);

		if (!is_idle)
		{
			return;
		}

		// Update.
		m_countdown_auto_open -= Time.deltaTime;

		// global:: is needed because the CandyBox property hides the type of the same name inside
		// this class.
		if (m_countdown_auto_open <= 0.0f && global::CandyBox.IsAutoOpen)
		{
			BoardManager.open_candy_box(CandyBox, OpenType.Auto);
		}
	}

	// Private

	void clear()
	{
		// Cache
		CandyBox = null;
		m_panel_resting = null;
	}

	void on_wait_for_flyoff_complete()
	{
		VisualEffectsManager.spawn(VisualEffectType.CandyBoxLand, transform);

		// Mutate.
		set_state(WidgetBoardObjectState.Resting);
		// Running update at once lets a zero countdown open the box in the landing frame; for
		// example, a Product box is opened straight away when IsAutoOpen is true.
		update(null);
	}

	// Input

	void OnPress(bool is_pressed)
	{
		// Invalid.
		if (!is_pressed)
		{
			return;
		}

		// Invalid.
		if (m_widget_board_object.State != WidgetBoardObjectState.Resting)
		{
			return;
		}

		// Only a press-down on a Resting box opens it by tap.
		BoardManager.open_candy_box(CandyBox, OpenType.Tap);
	}

	// Unity

	protected override void OnEnable()
	{
		base.OnEnable();

		if (State == WidgetBoardObjectState.BoxSpawning)
		{
			// A box enabled while still BoxSpawning goes straight to Resting.
			set_state(WidgetBoardObjectState.Resting);
		}
	}

	#endregion
}

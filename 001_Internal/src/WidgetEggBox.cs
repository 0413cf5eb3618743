/*
 * Places an egg box on a board socket, flies it in when needed, and opens it either on tap or
 * after an auto-open countdown. populate moves the widget to the socket. For the listed sources it
 * then enters BoxSpawning and starts a flyoff, whose finished callback moves it to Resting; any
 * other source makes it rest at once with a full countdown. update must be called with the socket
 * for the countdown to run, and it only ticks while Resting, the map is idle and no popup is
 * active. begin_open_sequence plays the opening tween and sound only while the countdown is above
 * zero. return_to_pool drops the egg box and panel references before pooling.
 */
using UnityEngine;

public class WidgetEggBox : WidgetBase, IWidgetBoardObject
{
    [SerializeField]
    private float m_delay_sound_open;

    [SerializeField]
    private float m_threshold_auto_open;

    [SerializeField]
    private TweenPosition m_tween_opening;

    [SerializeField]
    private WidgetBoardObject m_widget_board_object;

    /// <summary>
    /// Decremented by update while resting; at zero or below, update requests an auto open and
    /// begin_open_sequence skips the tween and sound. For example, with a threshold of 2 at 60
    /// frames per second it reaches zero after about 120 qualifying frames.
    /// </summary>
    private float m_countdown_auto_open;

    /// <summary>
    /// Created on the first flyoff, then reused and reset for each later flyoff.
    /// </summary>
    private Choreography.Options m_flyoff_options;

    /// <summary>
    /// Parent the widget is moved under whenever the state becomes Resting.
    /// </summary>
    private Transform m_panel_resting;

    public EggBox EggBox { get; private set; }

    public Bounds Bounds
    {
        get
        {
            // Without a board object the bounds are zero-sized at the widget's own position.
            if (m_widget_board_object != null)
            {
                return m_widget_board_object.Bounds;
            }
            return new Bounds(base.transform.position, Vector3.zero);
        }
    }

    /// <summary>
    /// Reads the board object directly, so m_widget_board_object must be assigned.
    /// </summary>
    public Vector3 Center => m_widget_board_object.Center;

    public EggDefinition Definition
    {
        get
        {
            if (EggBox != null)
            {
                return EggBox.Definition;
            }
            return null;
        }
    }

    /// <summary>
    /// Reports whether the opening tween component is enabled.
    /// </summary>
    public bool IsOpening => m_tween_opening.enabled;

    public WidgetBoardObjectState State => m_widget_board_object.State;

    Transform IWidgetBoardObject.transform => base.transform;

    public WidgetBoardObject WidgetBoardObject => m_widget_board_object;

    public void begin_open_sequence()
    {
        // The state changes first in every case; only the animation and sound depend on the
        // countdown. For example, a Dequeue box has its countdown set to 0 by show_flyoff, so
        // opening it changes state without tween or sound.
        set_state(WidgetBoardObjectState.BoxOpening);
        if (!(m_countdown_auto_open <= 0f))
        {
            // Rewinds to the start so a tween that already played runs again from the beginning.
            m_tween_opening.tweenFactor = 0f;
            m_tween_opening.PlayForward();
            SoundManager.play_sound(SoundType.UIEggBoxOpen, m_delay_sound_open);
        }
    }

    public void begin_open_sequence(bool is_open_skipped)
    {
        if (is_open_skipped)
        {
            // Zeroing the countdown makes the overload below skip the tween and sound.
            m_countdown_auto_open = 0f;
        }
        begin_open_sequence();
    }

    public void populate(WidgetBoardSocket widget_socket, EggBox egg_box, EggSource source, Transform panel_resting)
    {
        // A null socket or egg box leaves the widget untouched and inactive.
        if (!(widget_socket == null) && egg_box != null)
        {
            NGUITools.SetActive(this, state: true);
            // The board object is set up before any state is applied to it.
            m_widget_board_object.setup(base.transform);
            EggBox = egg_box;
            m_panel_resting = panel_resting;
            base.transform.position = widget_socket.Center;
            // The listed sources fly in from elsewhere and start in BoxSpawning; every other
            // source rests at once with the countdown full.
            switch (source)
            {
                case EggSource.Dequeue:
                case EggSource.Debug:
                case EggSource.LuckyEvent:
                case EggSource.Objective:
                case EggSource.Random:
                case EggSource.Reward:
                case EggSource.Tutorial:
                case EggSource.TutorialBox:
                    set_state(WidgetBoardObjectState.BoxSpawning);
                    show_flyoff(widget_socket, source);
                    break;
                default:
                    set_state(WidgetBoardObjectState.Resting);
                    m_countdown_auto_open = m_threshold_auto_open;
                    break;
            }
        }
    }

    public override void return_to_pool(bool send_to_recycling = true)
    {
        // Clearing first means a pooled instance holds no egg box or panel reference.
        clear();
        base.return_to_pool(send_to_recycling);
    }

    public void set_state(WidgetBoardObjectState state)
    {
        // Resting reparents to the panel and restores scale one, undoing the zero scale that
        // show_flyoff applies.
        if (state == WidgetBoardObjectState.Resting)
        {
            UIHelper.set_parent(this, m_panel_resting, false);
            base.transform.localScale = Vector3.one;
        }
        if (m_widget_board_object != null)
        {
            m_widget_board_object.set_state(state);
        }
    }

    private void show_flyoff(WidgetBoardSocket widget_socket, EggSource source)
    {
        // Null start transform unless the source is Dequeue.
        Transform transform = null;
        m_countdown_auto_open = 0f;
        // Zero scale hides the box during the flyoff until set_state(Resting) restores it.
        base.transform.localScale = Vector3.zero;
        switch (source)
        {
            case EggSource.Dequeue:
                transform = HUD.Top.TransformWidgetQueuedObjects;
                break;
            case EggSource.Tutorial:
                // Tutorial returns before any flyoff is set up, so the box stays at zero scale in
                // BoxSpawning with a zero countdown until something else sets Resting, such as
                // OnEnable.
                return;
        }
        // Only boxes with no start transform that are not hybrid arm the countdown; Dequeue and
        // hybrid boxes keep 0 and so open without animation.
        if (transform == null && !EggBox.IsHybrid)
        {
            m_countdown_auto_open = m_threshold_auto_open;
        }
        if (m_flyoff_options == null)
        {
            m_flyoff_options = new Choreography.Options();
        }
        m_flyoff_options.reset();
        m_flyoff_options.BezierOptions.Start = transform;
        m_flyoff_options.BezierOptions.End = widget_socket.transform;
        m_flyoff_options.BezierOptions.IsEndMoving = true;
        // When the bezier finishes, the landing effect plays and the box moves to Resting.
        m_flyoff_options.BezierOptions.OnFinishedEvent += on_wait_for_flyoff_complete;
        // Dequeue takes precedence over the hybrid check when choosing the flyoff type.
        if (source == EggSource.Dequeue)
        {
            FlyoffManager.show_egg_flyoff<FlyoffEggBoxQueue>(this, EggBox.Definition, m_flyoff_options);
        }
        else if (EggBox.Definition.IsHybrid)
        {
            FlyoffManager.show_egg_flyoff<FlyoffEggBoxHybrid>(this, EggBox.Definition, m_flyoff_options);
        }
        else
        {
            FlyoffManager.show_egg_flyoff<FlyoffEggBox>(this, EggBox.Definition, m_flyoff_options);
        }
    }

    public void update(WidgetBoardSocket socket)
    {
        // The board object is updated on every call, whatever the state.
        m_widget_board_object.update(socket);
        if (State == WidgetBoardObjectState.Resting && ScreenMap.IsMapIdle && !PopupManager.is_any_active(false))
        {
            m_countdown_auto_open -= Time.deltaTime;
            // The open request repeats on each qualifying call for as long as the state stays
            // Resting and the countdown stays at or below zero.
            if (m_countdown_auto_open <= 0f && global::EggBox.IsAutoOpen)
            {
                BoardManager.open_egg_box(EggBox, OpenType.Auto);
            }
        }
    }

    private void clear()
    {
        EggBox = null;
        m_panel_resting = null;
    }

    private void on_wait_for_flyoff_complete()
    {
        VisualEffectsManager.spawn(VisualEffectType.EggBoxLand, base.transform, 0f);
        set_state(WidgetBoardObjectState.Resting);
    }

    /// <summary>
    /// Only a press down while Resting opens the box, so taps during spawning or opening are
    /// ignored.
    /// </summary>
    private void OnPress(bool is_pressed)
    {
        if (is_pressed && m_widget_board_object.State == WidgetBoardObjectState.Resting)
        {
            BoardManager.open_egg_box(EggBox, OpenType.Tap);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A box enabled while still in BoxSpawning skips the rest of its arrival and goes straight
        // to Resting.
        if (State == WidgetBoardObjectState.BoxSpawning)
        {
            set_state(WidgetBoardObjectState.Resting);
        }
    }
}

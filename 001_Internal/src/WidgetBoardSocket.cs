/*
 * Displays one board socket. It mirrors the model BoardSocket with at most one candy, candy box,
 * egg or egg box widget, plus candy and egg ghosts spawned when this socket's piece starts a drag.
 * populate binds the model and m_parent; the create_ methods pull widgets from ResourceManager
 * under m_parent, and the remove_ methods return them to the pool. Each frame, update picks the
 * hover sprite, drops widgets whose model object is gone and drives the occupant's animation.
 * Every socket hears the static board and drag-drop events, so each listener filters by socket,
 * ownership or collider overlap.
 */
using UnityEngine;

public class WidgetBoardSocket : WidgetBase
{
    #region State

    public BoardSocket BoardSocket { get; private set; }

    /// <summary>
    /// Null when the widget is unbound or the model socket is empty; update relies on this to
    /// notice a removal on the model side.
    /// </summary>
    public BoardObject BoardObject
    {
        get { return BoardSocket != null ? BoardSocket.BoardObject : null; }
    }

    public Vector3 Center
    {
        get { return m_collider.bounds.center; }
    }

    public bool HasGhost
    {
        get { return m_widget_candy_ghost != null || m_widget_egg_ghost != null; }
    }

    /// <summary>
    /// Checks run in the order candy, candy box, egg, egg box, the same order WidgetBoardObject
    /// below uses. Ghosts are never considered. Returns Invalid when the socket has no occupant
    /// widget.
    /// </summary>
    public WidgetBoardObjectState State
    {
        get
        {
            if (m_widget_candy     != null) return m_widget_candy.State;
            if (m_widget_candy_box != null) return m_widget_candy_box.State;
            if (m_widget_egg       != null) return m_widget_egg.State;
            if (m_widget_egg_box   != null) return m_widget_egg_box.State;

            return WidgetBoardObjectState.Invalid;
        }
    }

    public IWidgetBoardObject WidgetBoardObject
    {
        get
        {
            if (m_widget_candy     != null) return m_widget_candy;
            if (m_widget_candy_box != null) return m_widget_candy_box;
            if (m_widget_egg       != null) return m_widget_egg;
            if (m_widget_egg_box   != null) return m_widget_egg_box;

            return null;
        }
    }

    public WidgetCandy WidgetCandy
    {
        get { return m_widget_candy; }
    }

    public WidgetCandyBox WidgetCandyBox
    {
        get { return m_widget_candy_box; }
    }

    public WidgetEgg WidgetEgg
    {
        get { return m_widget_egg; }
    }

    public WidgetEggBox WidgetEggBox
    {
        get { return m_widget_egg_box; }
    }

    #endregion

    #region Fields

    // Editor

    [HideInInspector]
    [SerializeField] private UISprite m_sprite;
    [SerializeField] private BoxCollider2D m_collider;

    /// <summary>
    /// These are the sprite names that update swaps into m_sprite for the hover-empty, hover-filled
    /// and idle looks.
    /// </summary>
    [SerializeField] private string m_sprite_name_hover_empty;
    [SerializeField] private string m_sprite_name_hover_filled;
    [SerializeField] private string m_sprite_name_normal;

    // State

    private Choreography.Options m_flyoff_options;

    /// <summary>
    /// Parent transform for every widget this socket creates; populate sets it.
    /// </summary>
    private Transform m_parent;

    private WidgetCandy    m_widget_candy;
    private WidgetCandyBox m_widget_candy_box;
    private WidgetCandy    m_widget_candy_ghost;

    private WidgetEgg    m_widget_egg;
    private WidgetEggBox m_widget_egg_box;
    private WidgetEgg    m_widget_egg_ghost;

    #endregion

    #region WidgetBoardSocket

    public void create_widget_candy(Candy candy)
    {
        // This is a no-op if a candy widget already exists or candy is null, so repeated calls
        // never stack widgets.
        if (m_widget_candy != null || candy == null)
        {
            return;
        }

        m_widget_candy = ResourceManager.create<WidgetCandy>(UIPrefabReferences.get_resource_id<WidgetCandy>(), m_parent, true);
        m_widget_candy.setup(this, candy);
    }

    public void create_widget_candy_box(CandyBox candy_box, CandySource source)
    {
        if (WidgetCandyBox != null || candy_box == null)
        {
            return;
        }

        m_widget_candy_box = ResourceManager.create<WidgetCandyBox>(UIPrefabReferences.get_resource_id<WidgetCandyBox>(), m_parent, true);
        m_widget_candy_box.populate(this, candy_box, source, m_parent);
    }

    public void create_widget_candy_ghost()
    {
        // The ghost shows the same Candy as the real widget. It is skipped if a ghost already
        // exists or there is no candy to copy.
        if (m_widget_candy_ghost != null || WidgetCandy == null)
        {
            return;
        }

        Candy candy = WidgetCandy.Candy;
        if (candy == null)
        {
            return;
        }

        m_widget_candy_ghost = ResourceManager.create<WidgetCandy>(UIPrefabReferences.get_resource_id<WidgetCandy>(), m_parent, true);
        m_widget_candy_ghost.setup(this, candy);
        m_widget_candy_ghost.make_ghost();
    }

    public void create_widget_egg(Egg egg)
    {
        if (m_widget_egg != null || egg == null)
        {
            return;
        }

        m_widget_egg = ResourceManager.create<WidgetEgg>(UIPrefabReferences.get_resource_id<WidgetEgg>(), m_parent, true);
        m_widget_egg.setup(this, egg);
    }

    public void create_widget_egg_box(EggBox egg_box, EggSource source)
    {
        if (WidgetEggBox != null || egg_box == null)
        {
            return;
        }

        m_widget_egg_box = ResourceManager.create<WidgetEggBox>(UIPrefabReferences.get_resource_id<WidgetEggBox>(), m_parent, true);
        m_widget_egg_box.populate(this, egg_box, source, m_parent);
    }

    public void create_widget_egg_ghost()
    {
        if (m_widget_egg_ghost != null || WidgetEgg == null)
        {
            return;
        }

        Egg egg = WidgetEgg.Egg;
        if (egg == null)
        {
            return;
        }

        m_widget_egg_ghost = ResourceManager.create<WidgetEgg>(UIPrefabReferences.get_resource_id<WidgetEgg>(), m_parent, true);
        m_widget_egg_ghost.setup(this, egg);
        m_widget_egg_ghost.make_ghost();
    }

    /// <summary>
    /// Hands the candy widget to the caller without returning it to the pool. The caller then owns
    /// it, and this socket reports no candy widget.
    /// </summary>
    public WidgetCandy detach_widget_candy()
    {
        WidgetCandy widget_candy = m_widget_candy;
        m_widget_candy = null;

        return widget_candy;
    }

    public bool is_intersecting(IWidgetBoardObject board_object)
    {
        // Returns false for a null object or while this socket is inactive in the hierarchy, so
        // hidden sockets never take drops or show hover highlights.
        if (board_object == null)
        {
            return false;
        }
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        return UIHelper.contains_2D(m_collider, board_object);
    }

    public void play_particle_system_merge(int combo_length)
    {
        // The merge effect always plays. The combo burst chosen from combo_length is added only
        // when a candy widget with a model Candy sits here.
        VisualEffectsManager.spawn(VisualEffectType.CandyMerged, transform);

        if (WidgetCandy != null && WidgetCandy.Candy != null)
        {
            VisualEffectType visual_effect_type = BoardManager.get_combo_visual_effect_type_burst(combo_length);
            VisualEffectsManager.spawn(visual_effect_type, transform);
        }
    }

    public void play_particle_system_opened()
    {
        // A candy box takes precedence over an egg box. For an egg box, the effect follows the
        // definition's rarity range: RarityMin _01 with RarityMax _03 spawns EggBoxOpened_01_03.
        // Pairs not listed here spawn nothing.
        if (m_widget_candy_box != null)
        {
            VisualEffectsManager.spawn(VisualEffectType.CandyBoxOpened, transform);
        }
        else if (m_widget_egg_box != null)
        {
            EggDefinition definition = m_widget_egg_box.Definition;
            if (definition == null)
            {
                return;
            }

            Rarity rarity_lo = definition.RarityMin;
            Rarity rarity_hi = definition.RarityMax;

            if (rarity_lo == Rarity._01)
            {
                if (rarity_hi == Rarity._02) VisualEffectsManager.spawn(VisualEffectType.EggBoxOpened_01_02, transform);
                if (rarity_hi == Rarity._03) VisualEffectsManager.spawn(VisualEffectType.EggBoxOpened_01_03, transform);
                if (rarity_hi == Rarity._05) VisualEffectsManager.spawn(VisualEffectType.EggBoxOpened_01_05, transform);
            }

            if (rarity_lo == Rarity._02)
            {
                if (rarity_hi == Rarity._05) VisualEffectsManager.spawn(VisualEffectType.EggBoxOpened_02_05, transform);
            }

            if (rarity_lo == Rarity._03)
            {
                if (rarity_hi == Rarity._05) VisualEffectsManager.spawn(VisualEffectType.EggBoxOpened_03_05, transform);
            }
        }
    }

    public void populate(BoardSocket board_socket, Transform parent)
    {
        // Clears every widget, ghosts included, before binding, so the previous socket's widgets
        // go back to the pool.
        remove_all();
        {
            BoardSocket = board_socket;
            // Set before the create_ calls, because they parent new widgets under it.
            m_parent = parent;

            // A null socket hides this widget and leaves it empty.
            NGUITools.SetActive(this, BoardSocket != null);
            if (BoardSocket == null)
            {
                return;
            }

            BoardObject board_object = BoardSocket.BoardObject;

            // Only one widget kind is created, tested in the same order as State. A board object
            // of none of these types leaves the socket empty.
            Candy    candy     =          board_object as Candy;
            CandyBox candy_box = board_object as CandyBox;
            Egg      egg       =          board_object as Egg;
            EggBox   egg_box   =          board_object as EggBox;

            if (candy != null)
            {
                create_widget_candy(board_object as Candy);
            }
            else if (candy_box != null)
            {
                create_widget_candy_box(board_object as CandyBox, CandySource.Default);
            }
            else if (egg != null)
            {
                create_widget_egg(board_object as Egg);
            }
            else if (egg_box != null)
            {
                create_widget_egg_box(board_object as EggBox, EggSource.Default);
            }
        }
    }

    public void remove_all()
    {
        // Each remove_ call does nothing when its field is null, so calling this on an empty
        // socket has no effect.
        remove_widget_candy();
        remove_widget_candy_box();
        remove_widget_candy_ghost();
        remove_widget_egg();
        remove_widget_egg_box();
        remove_widget_egg_ghost();
    }

    public void remove_widget_candy()
    {
        if (m_widget_candy == null)
        {
            return;
        }

        // The widget is pooled rather than destroyed, and the field is cleared so a later create_
        // call can fill it again.
        m_widget_candy.return_to_pool();
        m_widget_candy = null;
    }

    public void remove_widget_candy_box()
    {
        if (m_widget_candy_box == null)
        {
            return;
        }

        m_widget_candy_box.return_to_pool();
        m_widget_candy_box = null;
    }

    public void remove_widget_candy_ghost()
    {
        if (m_widget_candy_ghost == null)
        {
            return;
        }

        m_widget_candy_ghost.return_to_pool();
        m_widget_candy_ghost = null;
    }

    public void remove_widget_egg()
    {
        if (m_widget_egg == null)
        {
            return;
        }

        m_widget_egg.return_to_pool();
        m_widget_egg = null;
    }

    public void remove_widget_egg_box()
    {
        if (m_widget_egg_box == null)
        {
            return;
        }

        m_widget_egg_box.return_to_pool();
        m_widget_egg_box = null;
    }

    public void remove_widget_egg_ghost()
    {
        if (m_widget_egg_ghost == null)
        {
            return;
        }

        m_widget_egg_ghost.return_to_pool();
        m_widget_egg_ghost = null;
    }

    public void set_board_socket(BoardSocket socket)
    {
        // For the same socket, the existing widgets are kept. A different socket clears them but,
        // unlike populate, creates none and leaves m_parent and the active state unchanged.
        if (socket == BoardSocket)
        {
            return;
        }

        remove_all();
        BoardSocket = socket;
    }

    public void update()
    {
        // The static Current candy and egg are each tested against this socket's collider.
        WidgetCandy current_widget_candy = WidgetCandy.Current;
        WidgetEgg   current_widget_egg   = WidgetEgg.Current;

        // Skipped when Current is this socket's own widget, so a piece never highlights the socket
        // it sits in. The candy test takes precedence over the egg test. Empty sockets get the
        // hover-empty sprite and occupied ones get hover-filled.
        if (WidgetCandy != current_widget_candy && is_intersecting(current_widget_candy))
        {
            if (WidgetBoardObject == null)
            {
                m_sprite.spriteName = m_sprite_name_hover_empty;
            }
            else
            {
                m_sprite.spriteName = m_sprite_name_hover_filled;
            }
        }
        else
        if (WidgetEgg != current_widget_egg && is_intersecting(current_widget_egg))
        {
            if (WidgetBoardObject == null)
            {
                m_sprite.spriteName = m_sprite_name_hover_empty;
            }
            else
            {
                m_sprite.spriteName = m_sprite_name_hover_filled;
            }
        }
        else
        {
            m_sprite.spriteName = m_sprite_name_normal;
        }

        // Removes widgets left behind after the model socket lost its object, which keeps the view
        // in step with the board.
        if (BoardObject == null && WidgetBoardObject != null)
        {
            remove_all();
        }

        // Drives the occupant's return or swap animation toward this socket's center.
        if (WidgetBoardObject != null)
        {
            WidgetBoardObject.update(this);
        }
    }

    #endregion

    #region Callbacks

    protected override void add_listeners()
    {
        // Every subscription here has a matching removal in remove_listeners. A static event keeps
        // a reference to this socket until its handler is removed.
        base.add_listeners();

        BoardManager.on_board_socket_free_up_event += on_board_socket_free_listener;
        BoardManager.on_candy_consumed_event += on_candy_consumed_listener;
        BoardManager.on_egg_consumed_event   += on_egg_consumed_listener;
        BoardManager.on_merge_combo_ended_event += on_merge_combo_ended_listener;

        LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;

        WidgetCandy.on_widget_candy_drag_drop_end_event   += on_widget_candy_drag_drop_end_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;

        WidgetEgg.on_widget_egg_drag_drop_end_event   += on_widget_egg_drag_drop_end_listener;
        WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        BoardManager.on_board_socket_free_up_event -= on_board_socket_free_listener;
        BoardManager.on_candy_consumed_event -= on_candy_consumed_listener;
        BoardManager.on_egg_consumed_event   -= on_egg_consumed_listener;
        BoardManager.on_merge_combo_ended_event -= on_merge_combo_ended_listener;

        LuckyEventManager.on_lucky_event_available_event -= on_lucky_event_available_listener;

        WidgetCandy.on_widget_candy_drag_drop_end_event   -= on_widget_candy_drag_drop_end_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;

        WidgetEgg.on_widget_egg_drag_drop_end_event   -= on_widget_egg_drag_drop_end_listener;
        WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
    }

    private void show_flyoff_to_queue()
    {
        if (m_flyoff_options == null)
        {
            m_flyoff_options = new Choreography.Options();
        }
        m_flyoff_options.reset();

        // Each present widget kind gets one flyoff from this socket toward the HUD's
        // queued-objects transform, with IsEndMoving set.
        m_flyoff_options.BezierOptions.Start      = transform;
        m_flyoff_options.BezierOptions.End        = HUD.Top.TransformWidgetQueuedObjects;
        m_flyoff_options.BezierOptions.IsEndMoving = true;

        if (WidgetCandy != null)
        {
            FlyoffManager.show_candy_flyoff<FlyoffCandy>(this, WidgetCandy.Definition, m_flyoff_options);
        }

        if (WidgetCandyBox != null)
        {
            FlyoffManager.show_candy_flyoff<FlyoffCandyBox>(this, WidgetCandyBox.Definition, m_flyoff_options);
        }

        if (WidgetEgg != null)
        {
            FlyoffManager.show_egg_flyoff<FlyoffEgg>(this, WidgetEgg.Definition, m_flyoff_options);
        }

        // A hybrid egg box gets this flyoff and then also the regular egg-box flyoff below.
        if ((WidgetEggBox != null) && (WidgetEggBox.EggBox != null) && (WidgetEggBox.EggBox.IsHybrid))
        {
            FlyoffManager.show_egg_flyoff<FlyoffEggBoxHybrid>(this, WidgetEggBox.Definition, m_flyoff_options);
        }

        if (WidgetEggBox != null)
        {
            FlyoffManager.show_egg_flyoff<FlyoffEggBox>(this, WidgetEggBox.Definition, m_flyoff_options);
        }
    }

    private void on_board_socket_free_listener(BoardSocket socket)
    {
        if (socket != BoardSocket)
        {
            return;
        }

        // The flyoff runs before update because update may call remove_all once the model socket
        // is empty. After that, no widget definitions would be left to read.
        show_flyoff_to_queue();
        update();
    }

    private void on_candy_consumed_listener(BoardSocket socket, Candy candy)
    {
        // Consumption on any other socket is ignored. Here it clears every widget, ghosts
        // included.
        if (socket == null || candy == null || socket != BoardSocket)
        {
            return;
        }

        remove_all();
    }

    private void on_egg_consumed_listener(BoardSocket socket, Egg egg)
    {
        if (socket == null || egg == null || socket != BoardSocket)
        {
            return;
        }

        remove_all();
    }

    private void on_lucky_event_available_listener(LuckyEvent lucky_event)
    {
        // Only a socket that shows a candy widget and matches the event's socket plays the
        // lucky-event flyoff. A fresh options object is built for each call.
        if (lucky_event == null || lucky_event.Socket == null || m_widget_candy == null)
        {
            return;
        }

        if (lucky_event.Socket != BoardSocket)
        {
            return;
        }

        Choreography.Options options = new Choreography.Options();
        {
            options.BezierOptions.Start = transform;
        }

        FlyoffManager.show_flyoff<FlyoffLuckyEvent>(options);
    }

    private void on_merge_combo_ended_listener(BoardSocket socket, int length, double bonus, int highest_level)
    {
        if (socket != BoardSocket)
        {
            return;
        }

        // Shows an XP flyoff for the bonus amount, but only for a positive bonus and only while
        // the map is idle.
        if (bonus <= 0)
        {
            return;
        }
        if (!ScreenMap.IsMapIdle)
        {
            return;
        }

        FlyoffManager.show_currency_flyoffs(this, CurrencyType.XP, bonus, 0, transform);
    }

    private void on_widget_candy_drag_drop_end_listener(WidgetCandy widget_candy)
    {
        // Every socket hears the drop. A socket whose occupant is not Resting refuses it.
        // Otherwise the dropped candy must be on the board and overlap this socket's collider
        // before BoardManager moves it here.
        if (WidgetBoardObject != null && WidgetBoardObject.State != WidgetBoardObjectState.Resting)
        {
            return;
        }

        Candy candy = widget_candy.Candy;
        if (candy == null)
        {
            return;
        }

        if (!candy.IsOnBoard)
        {
            return;
        }
        if (!is_intersecting(widget_candy))
        {
            return;
        }

        BoardManager.move_object(widget_candy.Candy, BoardSocket);
    }

    private void on_widget_candy_drag_drop_start_listener(WidgetCandy widget_candy)
    {
        if (widget_candy == null)
        {
            return;
        }

        // Only the socket that owns the dragged candy spawns a ghost of it.
        if (widget_candy == WidgetCandy)
        {
            create_widget_candy_ghost();
        }
    }

    private void on_widget_egg_drag_drop_end_listener(WidgetEgg widget_egg)
    {
        // Follows the same rules as the candy drop above: a busy occupant refuses the drop, and
        // the egg must be on the board and overlap this socket.
        if (WidgetBoardObject != null && WidgetBoardObject.State != WidgetBoardObjectState.Resting)
        {
            return;
        }

        Egg egg = widget_egg.Egg;
        if (egg == null)
        {
            return;
        }

        if (!egg.IsOnBoard)
        {
            return;
        }
        if (!is_intersecting(widget_egg))
        {
            return;
        }

        BoardManager.move_object(widget_egg.Egg, BoardSocket);
    }

    private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget_egg)
    {
        if (widget_egg == null)
        {
            return;
        }

        // Only the socket that owns the dragged egg spawns a ghost of it.
        if (widget_egg == WidgetEgg)
        {
            create_widget_egg_ghost();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Ghosts are removed when the socket is disabled; the real occupant widgets stay.
        remove_widget_candy_ghost();
        remove_widget_egg_ghost();
    }

    #endregion
}

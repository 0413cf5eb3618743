using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class responsible for showing the map screen.
/// </summary>
public class ScreenMap : ScreenScrollable
{
    #region Constants

    /// <summary>
    /// The y minimum used for the 2D layer. Templated after the animal fade out.
    /// </summary>
    public const float Y_MIN_2D = -1f;

    /// <summary>
    /// he y maximum used for the 2D layer. Templated after the animal fade out.
    /// </summary>
    public const float Y_MAX_2D = 1f;

    /// <summary>
    /// The y minimum used for the 3D layer. Templated after the start of the habitat background.
    /// </summary>
    public const float Y_MIN_3D = -1f;

    /// <summary>
    /// The y maximum used for the 3D layer. Templated after the end of the lineage backgronud.
    /// </summary>
    public const float Y_MAX_3D = 0.5f;

    /// <summary>
    /// The save key selected habitat.
    /// </summary>
    private const string SAVE_KEY_SELECTED_HABITAT = "ScreenMap::SelectedHabitat{0}";

    /// <summary>
    /// The texture fast travel in lineage file name.
    /// </summary>
    private const string TEXTURE_FAST_TRAVEL_IN_LINEAGE = "Textures/SpriteTLogo";
    #endregion

    #region Events

    public static event Action<bool> on_screen_map_egg_mode_event = delegate { };
    public static event Action<bool> on_screen_map_feed_mode_event = delegate { };
    public static event Action<bool> on_screen_map_move_mode_event = delegate { };
    public static event Action on_screen_map_load_complete_event = delegate { };
    public static event Action on_screen_map_load_start_event = delegate { };
    public static event Action on_scrollable_drag_started_event = delegate { };
    #endregion

    #region Members

    /// <summary>
    /// Array of scrollable map widgets.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private WidgetScrollableMap[] m_widgets_scrollable;

    /// <summary>
    /// Animation for screen map aperture effect.
    /// </summary>
    [SerializeField]
    private Animation m_animation_aperture;

    /// <summary>
    /// Animation clip for closing the aperture for habitat fast-travel.
    /// </summary>
    [SerializeField]
    private AnimationClip m_clip_aperture_close;

    /// <summary>
    /// Animation clip for opening the aperture for habitat fast-travel.
    /// </summary>
    [SerializeField]
    private AnimationClip m_clip_aperture_open;

    /// <summary>
    /// Animation clip for closing the aperture for lineage switch.
    /// </summary>
    [SerializeField]
    private AnimationClip m_clip_lineage_aperture_close;

    /// <summary>
    /// Animation clip for opening the aperture for lineage switch.
    /// </summary>
    [SerializeField]
    private AnimationClip m_clip_lineage_aperture_open;

    /// <summary>
    /// The widget icon lineage from.
    /// </summary>
    [SerializeField]
    private WidgetIcon2D m_icon_lineage_from;

    /// <summary>
    /// The widget icon lineage to.
    /// </summary>
    [SerializeField]
    private WidgetIcon2D m_icon_lineage_to;

    /// <summary>
    /// The panel 2D.
    /// </summary>
    [SerializeField]
    private UIPanel m_panel_2D;

    /// <summary>
    /// The panel 3D.
    /// </summary>
    [SerializeField]
    private UIPanel m_panel_3D;

    /// <summary>
    /// The render target.
    /// </summary>
    [SerializeField]
    private RenderQueueTarget m_render_target;

    /// <summary>
    /// Dictionary used to persist the selected habitat between sessions.
    /// </summary>
    private Dictionary<LineageType, string> m_save_key_selected_habitat = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());

    private Coroutine m_coroutine_load_map;

    private Coroutine m_coroutine_scroll;

    private Coroutine m_coroutine_snap;

    private Coroutine m_coroutine_switch_lineage;

    private Coroutine m_coroutine_widget_candy;

    private Coroutine m_coroutine_widget_egg;

    /// <summary>
    /// The callback when the map has finished loading.
    /// </summary>
    private Action m_on_show_callback;

    /// <summary>
    /// The egg to accelerate after watching a video ad.
    /// </summary>
    private Egg m_watch_video_egg;
    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this <see cref="ScreenMap"/> is loading.
    /// </summary>
    /// <value><c>true</c> if is loading; otherwise, <c>false</c>.</value>
    public static bool IsLoading { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ScreenMap"/> is egg mode.
    /// </summary>
    /// <value><c>true</c> if is egg mode; otherwise, <c>false</c>.</value>
    public static bool IsEggMode { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ScreenMap"/> is feed mode.
    /// </summary>
    /// <value><c>true</c> if is feed mode; otherwise, <c>false</c>.</value>
    public static bool IsFeedMode { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ScreenMap"/> is move mode.
    /// </summary>
    /// <value><c>true</c> if is move mode; otherwise, <c>false</c>.</value>
    public static bool IsMoveMode { get; private set; }

    /// <summary>
    /// Gets the top of board.
    /// </summary>
    /// <value>The top of board.</value>
    public static float TopOfBoard { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ScreenMap"/> is map idle.
    /// </summary>
    /// <value><c>true</c> if is map idle; otherwise, <c>false</c>.</value>
    public static bool IsMapIdle
    {
        get
        {
            // Any active mode or a running load makes the map busy without looking up the screen.
            if (ScreenMap.IsLoading || ScreenMap.IsEggMode || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
            {
                return false;
            }

            ScreenMap screen_map = ScreenManager.get<ScreenMap>();

            if (screen_map == null)
            {
                return false;
            }

            return screen_map.IsIdle && screen_map.IsApertureShowing == false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is aperture showing.
    /// </summary>
    /// <value><c>true</c> if this instance is aperture showing; otherwise, <c>false</c>.</value>
    public bool IsApertureShowing
    {
        get
        {
            return m_animation_aperture != null && m_animation_aperture.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Gets the type of the habitat visible.
    /// </summary>
    /// <value>The type of the habitat visible.</value>
    public HabitatType HabitatTypeVisible
    {
        get
        {
            // Invalid while the scroll base or its nearest item is missing, or when the nearest
            // item is not a habitat.
            HabitatDefinition habitat_definition = m_scrollable_base != null ? m_scrollable_base.ClosestData as HabitatDefinition : null;
            return habitat_definition != null ? habitat_definition.HabitatType : HabitatType.Invalid;
        }
    }

    /// <summary>
    /// Gets the render target.
    /// </summary>
    /// <value>The render target.</value>
    public RenderQueueTarget RenderTarget
    {
        get
        {
            return m_render_target;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance snap on refresh.
    /// Can create situations where the animals will not render correctly if this is true.
    /// </summary>
    /// <value><c>true</c> if this instance snap on refresh; otherwise, <c>false</c>.</value>
    public override bool SnapOnRefresh
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets or sets the type of the habitat saved.
    /// </summary>
    /// <value>The type of the habitat saved.</value>
    private HabitatType HabitatTypeSaved
    {
        get
        {
            HabitatType[] habitat_types = LineageManager.get_habitat_types();
            // Falls back to the first habitat of the active lineage when nothing has been saved
            // yet.
            return SaveSystem.get_enum<HabitatType>(m_save_key_selected_habitat[LineageManager.ActiveLineageType], habitat_types.first());
        }
        set
        {
            HabitatType[] habitat_types = LineageManager.get_habitat_types();

            // Ignores habitats outside the active lineage, such as VisitorCenter, ComingSoon or
            // Invalid, so the saved value always names a real lineage habitat.
            if (CollectionHelper.index_of(habitat_types, value) == -1)
            {
                return;
            }

            SaveSystem.set_enum<HabitatType>(m_save_key_selected_habitat[LineageManager.ActiveLineageType], value);
        }
    }

    /// <summary>
    /// Gets the transform2 d.
    /// </summary>
    /// <value>The transform2 d.</value>
    public Transform Transform2D
    {
        get
        {
            return m_panel_2D.transform;
        }
    }

    /// <summary>
    /// Gets the transform3 d.
    /// </summary>
    /// <value>The transform3 d.</value>
    public Transform Transform3D
    {
        get
        {
            return m_panel_3D.transform;
        }
    }
    #endregion

    #region Global Methods

    /// <summary>
    /// Raises the watch video egg click event.
    /// </summary>
    /// <param name="egg">Egg.</param>
    /// <param name="source">Source.</param>
    public void on_watch_video_egg_click(Egg egg, UISource source)
    {
        if (egg == null)
        {
            return;
        }

        m_watch_video_egg = egg;
        on_watch_video_click();
    }

    /// <summary>
    /// Raises the incent complete event.
    /// </summary>
    /// <returns><c>true</c>, if incent complete was handled, <c>false</c> otherwise.</returns>
    /// <param name="points">Points.</param>
    public override bool on_incent_complete(int points = 0)
    {
        // Zero or negative points mean the ad gave no reward; the stored egg is kept for a later
        // attempt.
        if (points <= 0)
        {
            return false;
        }

        if (m_watch_video_egg == null)
        {
            return false;
        }

        m_watch_video_egg.accelerate_hatch(AccelerationType.Video);
        // Cleared so one ad reward speeds up at most one egg.
        m_watch_video_egg = null;
        return true;
    }

    /// <summary>
    /// Gets the animal.
    /// </summary>
    /// <returns>The animal.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    public KeyValuePair<Animal, Candy> get_animal_and_candy(HabitatType habitat_type)
    {
        WidgetScrollableMap widget_scrollable = get_widget_scrollable(habitat_type);

        if (widget_scrollable == null)
        {
            return new KeyValuePair<Animal, Candy>(null, null);
        }

        // Checks sockets 0 to 3 in order and returns the first holding both an animal and a candy.
        for (int i = 0; i < 4; i++)
        {
            WidgetMapSocketAnimal socket = widget_scrollable.get_socket(i);

            if (socket == null || socket.Animal == null || socket.Candy == null)
            {
                continue;
            }

            return new KeyValuePair<Animal, Candy>(socket.Animal, socket.Candy);
        }

        return new KeyValuePair<Animal, Candy>(null, null);
    }

    /// <summary>
    /// Gets the animal and candy visible on screen.
    /// </summary>
    /// <returns>The animal and candy visible.</returns>
    public KeyValuePair<Animal, Candy> get_animal_and_candy_visible()
    {
        HabitatType visible = HabitatTypeVisible;
        HabitatType next = LineageManager.get_next(visible);
        KeyValuePair<Animal, Candy> animal_and_candy = get_animal_and_candy(visible);

        // Falls back to the next habitat, likely partly visible below or above the current one.
        if (animal_and_candy.Key == null || animal_and_candy.Value == null)
        {
            animal_and_candy = get_animal_and_candy(next);
        }

        return animal_and_candy;
    }

    /// <summary>
    /// Gets the habitat with available socket egg visible.
    /// </summary>
    /// <returns>The habitat with available socket egg visible.</returns>
    public HabitatType get_habitat_with_available_socket_egg_visible()
    {
        HabitatType visible = HabitatTypeVisible;
        HabitatType next = LineageManager.get_next(visible);

        // Prefers the visible habitat, then the next one; Invalid means neither has a free egg
        // socket.
        if (HabitatManager.has_egg(visible) == false)
        {
            return visible;
        }

        if (HabitatManager.has_egg(next) == false)
        {
            return next;
        }

        return HabitatType.Invalid;
    }

    /// <summary>
    /// Gets the socket.
    /// </summary>
    /// <returns>The socket.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    /// <param name="socket">Socket.</param>
    public WidgetMapSocketAnimal get_socket(HabitatType habitat_type, int socket)
    {
        if (habitat_type == HabitatType.ComingSoon || habitat_type == HabitatType.VisitorCenter)
        {
            return null;
        }

        WidgetScrollableMap widget_scrollable = get_widget_scrollable(habitat_type);
        return widget_scrollable != null ? widget_scrollable.get_socket(socket) : null;
    }

    /// <summary>
    /// Gets the socket.
    /// </summary>
    /// <returns>The socket.</returns>
    /// <param name="animal">Animal.</param>
    public WidgetMapSocketAnimal get_socket(Animal animal)
    {
        if (animal == null)
        {
            return null;
        }

        HabitatType habitat = animal.HabitatType;
        WidgetScrollableMap widget_scrollable = get_widget_scrollable(habitat);
        return widget_scrollable != null ? widget_scrollable.get_socket(animal) : null;
    }

    /// <summary>
    /// Gets the socket egg.
    /// </summary>
    /// <returns>The socket egg.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    public WidgetMapSocketEgg get_socket_egg(HabitatType habitat_type)
    {
        if (habitat_type == HabitatType.ComingSoon)
        {
            return null;
        }

        WidgetScrollableMap widget_scrollable = get_widget_scrollable(habitat_type);
        return widget_scrollable != null ? widget_scrollable.get_socket_egg() : null;
    }

    /// <summary>
    /// Gets the widget habitat info.
    /// </summary>
    /// <returns>The widget habitat info.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    public WidgetMapHabitatInfo get_widget_habitat_info(HabitatType habitat_type)
    {
        if (habitat_type == HabitatType.ComingSoon || habitat_type == HabitatType.VisitorCenter)
        {
            return null;
        }

        WidgetScrollableMap widget_scrollable = get_widget_scrollable(habitat_type);
        return widget_scrollable != null ? widget_scrollable.get_habitat_info() : null;
    }

    /// <summary>
    /// Gets the widget scrollable.
    /// </summary>
    /// <returns>The widget scrollable.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    public WidgetScrollableMap get_widget_scrollable(HabitatType habitat_type)
    {
        if (habitat_type == HabitatType.ComingSoon)
        {
            return null;
        }

        // Linear search; the first widget with a matching type wins, and null is returned when
        // none is configured.
        for (int i = 0; i < m_widgets_scrollable.Length; i++)
        {
            WidgetScrollableMap widget = m_widgets_scrollable[i];

            if (widget.HabitatType == habitat_type)
            {
                return widget;
            }
        }

        return null;
    }

    /// <summary>
    /// Raises the coroutines are stopped event.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        m_coroutine_load_map = null;
        m_coroutine_scroll = null;
        m_coroutine_snap = null;
        m_coroutine_switch_lineage = null;
        m_coroutine_widget_candy = null;
        m_coroutine_widget_egg = null;
    }

    /// <summary>
    /// Raises the back button pressed event.
    /// </summary>
    /// <returns><c>true</c>, if back button pressed handled, <c>false</c> otherwise.</returns>
    public override bool navigate_backwards()
    {
        // Stale requests are pruned first so a leftover request does not block the back button
        // forever.
        validate_disable_input_requests();

        if (NumDisableInputRequests > 0)
        {
            return false;
        }

        PopupManager.show<PopupQuitGame>(UISource.NavigateBackwards);
        return true;
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="habitat_type">Habitat type.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(HabitatType habitat_type, Action callback = null)
    {
        // An ongoing snap is stopped so it cannot overwrite the scroll target; a new scroll
        // replaces any previous one through the shared handle.
        TimeHelper.stop_coroutine<ScreenMap>(this, ref m_coroutine_snap);
        TimeHelper.start_coroutine<ScreenMap>(this, scroll_to_habitat_coroutine(habitat_type, callback), ref m_coroutine_scroll);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="animal">Animal.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(Animal animal, Action callback = null)
    {
        HabitatType habitat_type = animal != null ? animal.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="egg">Egg.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(Egg egg, Action callback = null)
    {
        HabitatType habitat_type = egg != null ? egg.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="socket">Socket.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(WidgetMapSocketAnimal socket, Action callback = null)
    {
        HabitatType habitat_type = socket != null ? socket.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="socket">Socket.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(WidgetMapSocketEgg socket, Action callback = null)
    {
        HabitatType habitat_type = socket != null ? socket.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="world_object">World_object.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(WorldObjectAnimal world_object, Action callback = null)
    {
        HabitatType habitat_type = world_object != null ? world_object.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Scrolls to habitat.
    /// </summary>
    /// <param name="world_object">World_object.</param>
    /// <param name="callback">Callback.</param>
    public void scroll_to_habitat(WorldObjectEgg world_object, Action callback = null)
    {
        HabitatType habitat_type = world_object != null ? world_object.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(habitat_type, callback);
    }

    /// <summary>
    /// Shows the screen.
    /// </summary>
    public override void show(params object[] args)
    {
        // Both arguments are optional: with no habitat, the saved one is kept, and with no
        // callback, nothing is invoked on show.
        HabitatType habitat_type = args.get_enum<HabitatType>(HabitatType.Invalid);
        Action callback = args.get<Action>();
        invoke_show(habitat_type, callback, args);
    }

    /// <summary>
    /// Snaps to habitat.
    /// </summary>
    /// <param name="habitat">Habitat.</param>
    /// <param name="callback">Callback.</param>
    public void snap_to_habitat(HabitatType habitat, Action callback = null)
    {
        TimeHelper.stop_coroutine<ScreenMap>(this, ref m_coroutine_scroll);
        TimeHelper.stop_coroutine<ScreenMap>(this, ref m_coroutine_snap);

        // A snap is started only for a real habitat that is not already visible; it takes
        // ownership of the callback, which is cleared so it is not invoked twice.
        if (habitat != HabitatType.Invalid && habitat != HabitatType.ComingSoon && habitat != HabitatTypeVisible)
        {
            TimeHelper.start_coroutine<ScreenMap>(this, snap_to_habitat_coroutine(habitat, true, callback), ref m_coroutine_snap);
            callback = null;
        }

        // For Invalid, ComingSoon or an already visible habitat, the callback runs at once and
        // synchronously.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Switchs the lineage.
    /// </summary>
    /// <param name="lineage_type">Lineage type.</param>
    /// <param name="callback">Callback.</param>
    public void switch_lineage(LineageType lineage_type, Action callback = null)
    {
        // The dirty flag makes the nested load_map_coroutine rebuild the data for the new lineage.
        IsDataDirty = true;
        // Stopping every coroutine cancels any load, scroll, snap or drag tracking that would act
        // on the old lineage's data; on_stop_all_coroutines nulls their handles.
        TimeHelper.stop_all_coroutines<ScreenMap>(this);
        TimeHelper.start_coroutine<ScreenMap>(this, switch_lineage_coroutine(lineage_type, callback), ref m_coroutine_switch_lineage);
    }
    #endregion

    #region Framework Methods

    /// <summary>
    /// Adds listeners.
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();
        Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
        Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
        HabitatManager.on_habitat_unlocked_event += on_habitat_unlocked_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        ToastBase.on_toast_click_event += on_toast_click_listener;
        WidgetAnimalBasket.on_widget_animal_basket_clear_event += on_widget_animal_basket_clear_listener;
        WidgetAnimalBasket.on_widget_animal_basket_populate_event += on_widget_animal_basket_populate_listener;
        WidgetCandy.on_widget_candy_drag_drop_end_event += on_widget_candy_drag_drop_end_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
        WidgetEgg.on_widget_egg_drag_drop_end_event += on_widget_egg_drag_drop_end_listener;
        WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
        WidgetMapHabitatLocked.on_widget_map_habitat_locked_dismiss_event += on_widget_map_habitat_locked_dismiss_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event += on_widget_map_socket_egg_click_listener;
        WorldObjectAnimal.on_world_object_animal_click_event += on_world_object_animal_click_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event += on_world_object_animal_drag_drop_end_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_start_event += on_world_object_animal_drag_drop_start_listener;
    }

    /// <summary>
    /// Removes listeners.
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();
        Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
        Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
        HabitatManager.on_habitat_unlocked_event -= on_habitat_unlocked_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        ToastBase.on_toast_click_event -= on_toast_click_listener;
        WidgetAnimalBasket.on_widget_animal_basket_clear_event -= on_widget_animal_basket_clear_listener;
        WidgetAnimalBasket.on_widget_animal_basket_populate_event -= on_widget_animal_basket_populate_listener;
        WidgetCandy.on_widget_candy_drag_drop_end_event -= on_widget_candy_drag_drop_end_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
        WidgetEgg.on_widget_egg_drag_drop_end_event -= on_widget_egg_drag_drop_end_listener;
        WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
        WidgetMapHabitatLocked.on_widget_map_habitat_locked_dismiss_event -= on_widget_map_habitat_locked_dismiss_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event -= on_widget_map_socket_egg_click_listener;
        WorldObjectAnimal.on_world_object_animal_click_event -= on_world_object_animal_click_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event -= on_world_object_animal_drag_drop_end_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_start_event -= on_world_object_animal_drag_drop_start_listener;
    }

    /// <summary>
    /// Build the eset of ISortables to display in this list.
    /// </summary>
    protected override ISortable[] build_data()
    {
        IsDataDirty = false;

        LineageType lineage_type = LineageManager.ActiveLineageType;
        HabitatType[] habitat_types = LineageManager.get_habitat_types(lineage_type);
        // Two extra slots for the VisitorCenter entry at the front and the ComingSoon entry at the
        // end.
        List<HabitatDefinition> habitat_definitions = new List<HabitatDefinition>(habitat_types.Length + 2);
        habitat_definitions.Add(HabitatManager.get_definition(HabitatType.VisitorCenter));

        bool is_multi_habitat_unlocked = HabitatManager.IsMultiHabitatUnlocked;

        for (int i = 0; i < habitat_types.Length; i++)
        {
            HabitatType habitat_type = habitat_types[i];
            // Unlocked habitats
            // are always listed; the first habitat that is not unlocked ends the loop, and is
            // listed only when multi-habitat is unlocked. Example: habitats A, B, C with only A
            // unlocked gives VisitorCenter, A, ComingSoon, or VisitorCenter, A, B, ComingSoon with
            // multi-habitat.
            bool is_unlocked = HabitatManager.is_unlocked(habitat_type);

            if (is_unlocked || is_multi_habitat_unlocked)
            {
                habitat_definitions.Add(HabitatManager.get_definition(habitat_type));
            }

            if (is_unlocked == false)
            {
                break;
            }
        }

        habitat_definitions.Add(HabitatManager.get_definition(HabitatType.ComingSoon));
        // Order matters: the scroll list is VisitorCenter first, then lineage habitats in order,
        // then ComingSoon.
        return habitat_definitions.ToArray();
    }

    /// <summary>
    /// Raises the screen has begun to start dismissing event.
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        SoundManager.stop_sound(SoundType.UIEggReadyToHatch);
    }

    /// <summary>
    /// Raises the screen has begun showing event.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();
        WidgetMapSocketAnimal.dismiss_widget_animal_radial();
        // Called with false, but still stays on when the basket holds an animal.
        toggle_move_mode(false);
        start_coroutines();
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Clamps to the top most (visitor centers by default) habitat if the board is at rest and the player is not viewing any habitat.
    /// </summary>
    private void clamp_to_habitat_first()
    {
        // Acts only while the board is at rest, so it does not fight a board that is opening or
        // closing.
        if (HUD.Bottom.is_idle<WidgetBoard>() == false)
        {
            return;
        }

        HabitatType[] habitat_types = LineageManager.get_habitat_types();
        HabitatType habitat_type_first = habitat_types.first();

        int habitat_type_visible_index = CollectionHelper.index_of(habitat_types, HabitatTypeVisible);

        // Not viewing a lineage habitat, such as VisitorCenter or ComingSoon, scrolls to the first
        // one.
        if (habitat_type_visible_index == -1)
        {
            scroll_to_habitat(habitat_type_first);
            return;
        }
        else if (habitat_type_visible_index > 0)
        {
            return;
        }

        WidgetMapHabitatInfo widget_map_habitat_info = get_widget_habitat_info(HabitatTypeSaved);

        if (widget_map_habitat_info == null)
        {
            return;
        }

        // When the saved habitat's bottom edge sits above the scroll center, the view is between
        // habitats and is pulled onto the first one.
        if (widget_map_habitat_info.TransformBottom.position.y > m_scrollable_base.Center.position.y)
        {
            scroll_to_habitat(habitat_type_first);
        }
    }

    /// <summary>
    /// Gets the HabitatDefinition used to build this scrollable map.
    /// </summary>
    /// <returns>The HabitatDefinition.</returns>
    /// <param name="habitat_type">HabitatType.</param>
    private HabitatDefinition get_data(HabitatType habitat_type)
    {
        if (habitat_type == HabitatType.Invalid)
        {
            return null;
        }

        ISortable[] data = m_scrollable_base.Data;

        if (data.is_null_empty())
        {
            return null;
        }

        for (int i = 0; i < data.Length; i++)
        {
            HabitatDefinition habitat_definition = data[i] as HabitatDefinition;

            if (habitat_definition != null && habitat_definition.HabitatType == habitat_type)
            {
                return habitat_definition;
            }
        }

        return null;
    }

    /// <summary>
    /// Invokes the screen finished loading callback.
    /// </summary>
    private void invoke_on_show_callback()
    {
        if (m_on_show_callback != null)
        {
            m_on_show_callback();
        }

        // Cleared after the call so the callback can run at most once per show.
        m_on_show_callback = null;
    }

    /// <summary>
    /// Invoke the screen behaviour when being shown.
    /// A habitat type may be given to forcibly view it.
    /// </summary>
    /// <param name="habitat_type">Habitat type.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="args">Arguments.</param>
    private void invoke_show(HabitatType habitat_type, Action callback, params object[] args)
    {
        // Stored for start_coroutines; each path there invokes it once and clears it.
        m_on_show_callback = callback;

        // A forced habitat is saved and marks the data dirty, so start_coroutines reloads and
        // snaps to it instead of scrolling.
        if (habitat_type != HabitatType.Invalid && habitat_type != HabitatTypeSaved)
        {
            HabitatTypeSaved = habitat_type;
            IsDataDirty = true;
        }

        base.show(args);
    }

    /// <summary>
    /// Rebuilds the map data.
    /// </summary>
    /// <param name="remove_animals">If set to <c>true</c> remove animals.</param>
    private void rebuild_data(bool remove_animals)
    {
        // The loop condition keeps the array untouched when remove_animals is false.
        for (int i = 0; remove_animals && i < m_widgets_scrollable.Length; i++)
        {
            m_widgets_scrollable[i].remove_animals();
        }

        base.rebuild_data();
    }

    /// <summary>
    /// Starts the coroutines related to building the map.
    /// </summary>
    private void start_coroutines()
    {
        // Dirty data triggers a full reload; otherwise the view scrolls to the nearest habitat to
        // settle it and hands over the callback.
        if (IsDataDirty)
        {
            TimeHelper.start_coroutine<ScreenMap>(this, load_map_coroutine(), ref m_coroutine_load_map);
        }
        else
        {
            HabitatDefinition habitat_definition = m_scrollable_base.ClosestData as HabitatDefinition;

            if (habitat_definition != null)
            {
                scroll_to_habitat(habitat_definition.HabitatType, m_on_show_callback);
                // The scroll now owns the callback, so the field is cleared to stop it firing
                // again.
                m_on_show_callback = null;
            }
            else
            {
                invoke_on_show_callback();
            }
        }
    }

    /// <summary>
    /// Toggles the egg mode.
    /// </summary>
    /// <param name="is_enabled">If set to <c>true</c> is enabled.</param>
    private void toggle_egg_mode(bool is_enabled)
    {
        // Egg, feed and move modes are mutually exclusive; enabling or disabling is refused while
        // another mode is on, and a repeat of the current state sends no event.
        if (ScreenMap.IsFeedMode || ScreenMap.IsMoveMode || is_enabled == ScreenMap.IsEggMode)
        {
            return;
        }

        ScreenMap.IsEggMode = is_enabled;
        ScreenMap.on_screen_map_egg_mode_event(is_enabled);
    }

    /// <summary>
    /// Toggles the feed mode.
    /// </summary>
    /// <param name="is_enabled">If set to <c>true</c> is enabled.</param>
    private void toggle_feed_mode(bool is_enabled)
    {
        if (ScreenMap.IsEggMode || ScreenMap.IsMoveMode || is_enabled == ScreenMap.IsFeedMode)
        {
            return;
        }

        ScreenMap.IsFeedMode = is_enabled;
        ScreenMap.on_screen_map_feed_mode_event(is_enabled);
    }

    /// <summary>
    /// Toggles the move mode.
    /// </summary>
    /// <param name="is_enabled">If set to <c>true</c> is enabled.</param>
    private void toggle_move_mode(bool is_enabled)
    {
        // Move mode is forced off during egg or feed mode.
        if (ScreenMap.IsFeedMode || ScreenMap.IsEggMode)
        {
            is_enabled = false;
        }

        // An animal in the basket keeps move mode on, even when the basket has to override feed or
        // egg mode.
        if (HUD.Bottom.BasketAnimal != null)
        {
            is_enabled = true;
        }

        if (is_enabled == ScreenMap.IsMoveMode)
        {
            return;
        }

        ScreenMap.IsMoveMode = is_enabled;
        ScreenMap.on_screen_map_move_mode_event(is_enabled);
    }

    /// <summary>
    /// Loads the map.
    /// </summary>
    /// <returns>The map coroutine.</returns>
    private IEnumerator load_map_coroutine()
    {
        ScreenMap.on_screen_map_load_start_event();

        // This function uses disable, which is unsafe because it may modify the underlying
        // enumeration state which may cause a null reference exception.
        // Setting the IsLoading prevents other functions from entering a risky state.
        ScreenMap.IsLoading = true;
        disable_input(this);

        // Stop all coroutines to prevent scroll/pan coroutines from resetting the center of the scroll view
        m_scrollable_base.StopAllCoroutines();

        // Disable the panel to prevent scrolling while rebuilding
        m_scrollable_base.Panel.enabled = false;
        // One frame lets the disabled panel take effect before widgets are touched.
        yield return null;

        // Remove animals in case of multi-habitats widgets
        for (int i = 0; i < m_widgets_scrollable.Length; i++)
        {
            m_widgets_scrollable[i].remove_animals();
        }

        yield return null;

        // Passes the dirty flag through, so an unchanged data set skips the full rebuild.
        refresh_scrollable_base(IsDataDirty);
        // Snaps without the aperture because callers either show nothing yet or already run their
        // own lineage aperture.
        yield return TimeHelper.start_coroutine<ScreenMap>(this, snap_to_habitat_coroutine(HabitatTypeSaved, false), ref m_coroutine_snap);

        SoundType music = LineageManager.get_lineage_music(LineageManager.ActiveLineageType);
        SoundManager.play_music(music, true, 0, true);

        // On the first session the board is closed and the wait lasts until its transition ends,
        // so the callback fires only once the board is at rest.
        if (Main.IsFirstSession)
        {
            HUD.Bottom.toggle_board(false);

            while (HUD.Bottom.is_transitioning<WidgetBoard>())
            {
                yield return null;
            }
        }

        yield return null;

        // Enable the panel to allow scrolling
        m_scrollable_base.Panel.enabled = true;

        // Re-enable input to prevent screen from stuck
        enable_input(this);

        yield return null;

        // Cleanup
        ScreenMap.IsLoading = false;

        invoke_on_show_callback();
        ScreenMap.on_screen_map_load_complete_event();
        // Cleared by hand because the coroutine ends itself; on_stop_all_coroutines clears it on
        // external stops.
        m_coroutine_load_map = null;
    }

    /// <summary>
    /// Scroll to a certain habitat.
    /// </summary>
    /// <param name="habitat_type">HabitatType.</param>
    /// <param name="callback">Callback.</param>
    private IEnumerator scroll_to_habitat_coroutine(HabitatType habitat_type, Action callback = null)
    {
        // Target may be null for VisitorCenter or ComingSoon; scroll_to_data then scrolls to the
        // data item alone.
        WidgetMapHabitatInfo widget = get_widget_habitat_info(habitat_type);
        Transform target = widget != null ? widget.TransformBottom : null;

        yield return m_scrollable_base.scroll_to_data(get_data(habitat_type), target);

        // The setter ignores habitats outside the active lineage, so scrolling to VisitorCenter
        // leaves the saved habitat as it was.
        HabitatTypeSaved = habitat_type;

        if (callback != null)
        {
            callback();
        }

        m_coroutine_scroll = null;
    }

    /// <summary>
    /// Snap to a specified habitat.
    /// </summary>
    /// <returns>The to habitat coroutine.</returns>
    /// <param name="habitat_type">Habitat type.</param>
    /// <param name="show_aperature">Shows aperature.</param>
    /// <param name="callback">Callback.</param>
    private IEnumerator snap_to_habitat_coroutine(HabitatType habitat_type, bool show_aperature, Action callback = null)
    {
        // Input is blocked for the whole snap and re-enabled only at the end; if the coroutine is
        // stopped midway, enable_input is skipped.
        UIManager.disable_input(this);
        m_scrollable_base.StopAllCoroutines();

        if (show_aperature)
        {
            // The "from" icon is reused for the fast-travel logo; the lineage switch sets it back
            // to a lineage texture.
            m_icon_lineage_from.set_texture(TEXTURE_FAST_TRAVEL_IN_LINEAGE);

            NGUITools.SetActive(m_animation_aperture, true);
            // Waits out the close clip length before snapping so the jump happens behind the
            // closed aperture.
            m_animation_aperture.Play(m_clip_aperture_close.name);

            AnimationState state = m_animation_aperture[m_clip_aperture_close.name];
            yield return TimeHelper.get_yield(state.length);

            yield return ZooHelper.start_activity_indicator_coroutine<ScreenMap>(this);
        }

        // Uses the definition from HabitatManager, not from the current scroll data, so it also
        // works right after a rebuild.
        var habitat_definition = HabitatManager.get_definition(habitat_type);
        yield return m_scrollable_base.snap_to_data(habitat_definition);

        WidgetMapHabitatInfo widget = get_widget_habitat_info(habitat_type);

        if (widget != null)
        {
            // Snapping centers the data item; this then centers the info widget's bottom edge,
            // matching how scroll_to_habitat aligns.
            yield return m_scrollable_base.center_on_transform(widget.TransformBottom);
        }

        if (show_aperature)
        {
            Handheld.StopActivityIndicator();

            // Continue with open animation regardless of the snap coroutine.
            // Treat the map as if its fully loaded once the snap is complete.
            m_animation_aperture.Play(m_clip_aperture_open.name);

            AnimationState state = m_animation_aperture[m_clip_aperture_open.name];
            yield return TimeHelper.get_yield(state.length);
            NGUITools.SetActive(m_animation_aperture, false);
        }

        // Saved only after arrival, so an interrupted snap leaves the previous saved habitat in
        // place.
        HabitatTypeSaved = habitat_type;
        UIManager.enable_input(this);

        if (callback != null)
        {
            callback();
        }

        m_coroutine_snap = null;
    }

    /// <summary>
    /// Switches the lineage.
    /// </summary>
    /// <returns>The lineage coroutine.</returns>
    /// <param name="new_lineage_type">New lineage type.</param>
    /// <param name="callback">Callback.</param>
    private IEnumerator switch_lineage_coroutine(LineageType new_lineage_type, Action callback = null)
    {
        HUD.Top.dismiss(UISource.ScreenMapSwitchLineage);
        HUD.Bottom.dismiss(UISource.ScreenMapSwitchLineage);
        HUD.Toaster.dismiss(UISource.ScreenMapSwitchLineage);

        disable_input(this);

        ScreenMap.IsLoading = true;
        LineageType previous_lineage = LineageManager.ActiveLineageType;

        // Only when the visible habitat is a transition and the target lineage has no unlocked
        // habitat yet; the activity indicator started here is stopped after the map reload below.
        if (HabitatManager.is_transition(HabitatTypeVisible) && HabitatManager.get_max_habitat_unlocked(new_lineage_type) == HabitatType.Invalid)
        {
            float delay = 0f;
            yield return TimeHelper.get_yield(delay);

            yield return ZooHelper.start_activity_indicator_coroutine<ScreenMap>(this);
        }

        m_icon_lineage_from.set_texture(LineageManager.get_lineage_texture_name(previous_lineage));
        m_icon_lineage_to.set_texture(LineageManager.get_lineage_texture_name(new_lineage_type));

        NGUITools.SetActive(m_animation_aperture, true);
        m_animation_aperture.Play(m_clip_lineage_aperture_close.name);

        AnimationState state = m_animation_aperture[m_clip_lineage_aperture_close.name];
        yield return TimeHelper.get_yield(state.length);

        LineageManager.set_active_lineage(new_lineage_type);
        // Reload happens while the aperture is fully closed, so the habitat list, save key and
        // music are swapped out of view; set_active_lineage must run first because build_data and
        // HabitatTypeSaved read the active lineage.
        yield return TimeHelper.start_coroutine<ScreenMap>(this, load_map_coroutine(), ref m_coroutine_load_map);

        // Stops the indicator from either branch above; calling it when none was started is
        // expected to be harmless.
        Handheld.StopActivityIndicator();

        // Continue regardless if the load map coroutine finished earlier than the close animation.
        m_animation_aperture.Play(m_clip_lineage_aperture_open.name);

        state = m_animation_aperture[m_clip_lineage_aperture_open.name];
        yield return TimeHelper.get_yield(state.length);
        NGUITools.SetActive(m_animation_aperture, false);

        enable_input(this);

        HUD.Top.show(UISource.ScreenMapSwitchLineage);
        HUD.Bottom.show(UISource.ScreenMapSwitchLineage);
        HUD.Toaster.show(UISource.ScreenMapSwitchLineage);

        if (callback != null)
        {
            callback();
        }

        m_coroutine_switch_lineage = null;
    }

    /// <summary>
    /// Process logic while dragging a candy.
    /// </summary>
    /// <returns>The candy coroutine.</returns>
    /// <param name="widget_candy">Widget candy.</param>
    private IEnumerator widget_candy_coroutine(WidgetCandy widget_candy)
    {
        // The scroll center in screen space is the threshold; dragging the candy above it turns on
        // feed mode.
        TopOfBoard = UIHelper.world_to_screen(m_scrollable_base.Center).y;

        // Process logic until the dragging has stopped
        while (widget_candy != null)
        {
            yield return null;

            // Ends once any mode is active, so feed mode is entered at most once per drag.
            if (ScreenMap.IsEggMode || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
            {
                break;
            }

            if (widget_candy.WidgetBoardObject.State != WidgetBoardObjectState.Dragging)
            {
                break;
            }

            if (widget_candy.WorldToScreen.y > TopOfBoard)
            {
                toggle_feed_mode(true);
            }
        }

        m_coroutine_widget_candy = null;
    }

    /// <summary>
    /// Process logic while dragging an egg.
    /// </summary>
    /// <returns>The egg coroutine.</returns>
    private IEnumerator widget_egg_coroutine()
    {
        // The available habitats are taken once at drag start; changes during the drag are not
        // picked up.
        HabitatType[] habitats_available = HabitatManager.get_habitats_with_available_socket_egg();
        TopOfBoard = UIHelper.world_to_screen(m_scrollable_base.Center).y;
        bool is_infinite = true;

        // Process logic until the dragging has stopped
        while (is_infinite)
        {
            yield return null;

            if (ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
            {
                break;
            }

            WidgetEgg widget_egg = WidgetEgg.Current;

            if (widget_egg == null)
            {
                break;
            }

            if (widget_egg.WidgetBoardObject.State != WidgetBoardObjectState.Dragging)
            {
                break;
            }

            if (ScreenMap.IsEggMode == false)
            {
                if (widget_egg.WorldToScreen.y > TopOfBoard)
                {
                    toggle_egg_mode(true);
                }
            }

            // No need to process the logic below if the egg mode is not triggered.
            if (ScreenMap.IsEggMode == false)
            {
                continue;
            }

            // However if it is triggered, attempt to display which direction contains available habitats
            // Including zero available habitats
            // Ignore special habitats
            HabitatType visibile = HabitatTypeVisible;
            HabitatType[] habitat_types = LineageManager.get_habitat_types();
            int index_visible = CollectionHelper.index_of(habitat_types, visibile);

            // VisitorCenter or no habitat counts as below every habitat, so every target is shown
            // as above. ComingSoon or the portal count as past the end, so targets are shown as
            // below.
            if (visibile == HabitatType.Invalid || visibile == HabitatType.VisitorCenter)
            {
                index_visible = -1;
            }
            else if (visibile == HabitatType.ComingSoon || visibile == HabitatType.PortalToXYZ)
            {
                // The end index is the length of habitat_types, so it is past every habitat index.
                index_visible = habitat_types.Length;
            }

            // Do not display the arrow to the visible habitat that already has an egg, as it will be redundant
            if (CollectionHelper.index_of(habitats_available, visibile) >= 0)
            {
                HUD.Bottom.toggle_display_habitat_egg_missing(false);
                HUD.Top.toggle_display_habitat_egg_missing(false);
            }
            else
            {
                for (int i = 0; i < habitats_available.Length; i++)
                {
                    HabitatType habitat_type = habitats_available[i];
                    WidgetMapSocketEgg socket_egg = get_socket_egg(habitat_type);

                    // Determine if the available habitat socket egg is not visible vertically on screen
                    bool is_off_screen_vertically = socket_egg == null || socket_egg.IsOnScreen == false || socket_egg.transform.position.y < m_scrollable_base.Center.position.y;
                    int habitat_index = CollectionHelper.index_of(habitat_types, habitat_type);

                    // If the habitat is above with at least one socket egg available, enable the top direciton
                    if (habitat_index > index_visible && is_off_screen_vertically)
                    {
                        HUD.Top.toggle_display_habitat_egg_missing(true);
                    }

                    // Else if the habitat is below with at least one socket egg available, enable the bottom direction
                    else if (habitat_index < index_visible && is_off_screen_vertically)
                    {
                        HUD.Bottom.toggle_display_habitat_egg_missing(true);
                    }
                }
            }
        }

        m_coroutine_widget_egg = null;
    }
    #endregion

    #region Listeners

    /// <summary>
    /// Raises the animal habitat changed event listener.
    /// </summary>
    /// <param name="animal">Animal.</param>
    /// <param name="habitat_type_previous">Habitat_type previous.</param>
    /// <param name="habitat_type_new">Habitat_type new.</param>
    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        // Invalid as the new habitat is read as the animal leaving the map, which ends move mode;
        // toggle_move_mode still keeps it on if the basket holds an animal.
        if (ScreenMap.IsMoveMode && habitat_type_new == HabitatType.Invalid)
        {
            toggle_move_mode(false);
        }
    }

    /// <summary>
    /// Raises the egg habitat changed event listener.
    /// </summary>
    /// <param name="egg">Egg.</param>
    private void on_egg_habitat_changed_listener(Egg egg)
    {
        scroll_to_habitat(egg);
    }

    /// <summary>
    /// Raises the habitat unlocked event listener.
    /// </summary>
    /// <param name="habitat_type">Habitat_type.</param>
    private void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        IsDataDirty = true;
    }

    /// <summary>
    /// Raises the player level changed event listener.
    /// </summary>
    /// <param name="level_previous">Level_previous.</param>
    /// <param name="level_new">Level_new.</param>
    private void on_player_level_changed_listener(int level_previous, int level_new)
    {
        // Rebuilds only on the level-up that crosses the requirement, not on every level change,
        // and keeps the animals placed.
        if (level_previous < HabitatManager.PlayerLevelRequirement && level_new >= HabitatManager.PlayerLevelRequirement)
        {
            rebuild_data(false);
        }
    }

    /// <summary>
    /// Raises the scrollable stopped moving listener event listener.
    /// </summary>
    private void on_scrollable_stopped_moving_listener()
    {
        HabitatDefinition habitat_definition = m_scrollable_base.ClosestData as HabitatDefinition;

        if (habitat_definition == null)
        {
            return;
        }

        for (int i = 0; i < m_widgets_scrollable.Length; i++)
        {
            WidgetScrollableMap widget_scrollable_map = m_widgets_scrollable[i];

            if (widget_scrollable_map.HabitatType != habitat_definition.HabitatType)
            {
                continue;
            }

            // The habitat name is shown only when the view lands on a habitat other than the saved
            // one, before the save below overwrites it.
            if (habitat_definition.HabitatType != HabitatTypeSaved)
            {
                widget_scrollable_map.show_widget_habitat_name();
            }

            break;
        }

        HabitatTypeSaved = habitat_definition.HabitatType;

        // Runs after saving, so the check reads the habitat just settled on.
        clamp_to_habitat_first();
    }

    /// <summary>
    /// Raises the scrollable drag started event listener.
    /// </summary>
    private void on_scrollable_drag_started_listener()
    {
        on_scrollable_drag_started_event();
    }

    /// <summary>
    /// Raises the toast click event listener.
    /// </summary>
    private void on_toast_click_listener(ToastBase toast)
    {
        if ((toast is ToastLineage) == false)
        {
            return;
        }

        Animal animal = null;

        if (animal == null)
        {
            return;
        }

        scroll_to_habitat(animal.HabitatType);
    }

    /// <summary>
    /// Raises the widget animal basket clear event listener.
    /// </summary>
    private void on_widget_animal_basket_clear_listener()
    {
        toggle_move_mode(false);
    }

    /// <summary>
    /// Raises the widget animal basket populate event listener.
    /// </summary>
    /// <param name="animal">Animal.</param>
    private void on_widget_animal_basket_populate_listener(Animal animal)
    {
        toggle_move_mode(true);
    }

    /// <summary>
    /// Raises the widget candy drag drop end event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_candy_drag_drop_end_listener(WidgetCandy widget)
    {
        if (widget == null)
        {
            return;
        }

        TimeHelper.stop_coroutine<ScreenMap>(this, ref m_coroutine_widget_candy);
        toggle_feed_mode(false);
    }

    /// <summary>
    /// Raises the widget candy drag drop start event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_candy_drag_drop_start_listener(WidgetCandy widget)
    {
        if (widget == null || widget.CanFeed == false)
        {
            return;
        }

        TimeHelper.start_coroutine<ScreenMap>(this, widget_candy_coroutine(widget), ref m_coroutine_widget_candy);
    }

    /// <summary>
    /// Raises the widget egg drag drop end event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_egg_drag_drop_end_listener(WidgetEgg widget)
    {
        if (widget == null)
        {
            return;
        }

        TimeHelper.stop_coroutine<ScreenMap>(this, ref m_coroutine_widget_egg);
        toggle_egg_mode(false);
    }

    /// <summary>
    /// Raises the widget egg drag drop start event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget)
    {
        if (widget == null)
        {
            return;
        }

        TimeHelper.start_coroutine<ScreenMap>(this, widget_egg_coroutine(), ref m_coroutine_widget_egg);
    }

    /// <summary>
    /// Raises the widget map habitat locked dismiss event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_map_habitat_locked_dismiss_listener(WidgetMapHabitatLocked widget)
    {
        rebuild_data(false);
    }

    /// <summary>
    /// Raises the widget map socket egg click event listener.
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_widget_map_socket_egg_click_listener(WidgetMapSocketEgg widget)
    {
        scroll_to_habitat(widget);
    }

    /// <summary>
    /// Raises the world object animal click event listener.
    /// </summary>
    /// <param name="world_object">World_object.</param>
    private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
    {
        scroll_to_habitat(world_object);
    }

    /// <summary>
    /// Raises the world object animal drag drop end event listener.
    /// </summary>
    /// <param name="world_object">World_object.</param>
    private void on_world_object_animal_drag_drop_end_listener(WorldObjectAnimal world_object)
    {
        toggle_move_mode(false);
    }

    /// <summary>
    /// Raises the world object animal drag drop start event listener.
    /// </summary>
    /// <param name="world_object">World_object.</param>
    private void on_world_object_animal_drag_drop_start_listener(WorldObjectAnimal world_object)
    {
        if (world_object == null)
        {
            return;
        }

        toggle_move_mode(true);
    }
    #endregion

    #region Framework Methods

    /// <summary>
    /// Layout this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Starts at 1, so the first LineageType entry gets no save key; HabitatTypeSaved throws a
        // KeyNotFoundException if that lineage is ever active.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // One save key per lineage, so each lineage remembers its own last viewed habitat.
            m_save_key_selected_habitat[lineage_type] = string.Format(SAVE_KEY_SELECTED_HABITAT, EnumCache.LINEAGE_TYPE[lineage_type]);
        }

        IsDataDirty = true;
        // Subscribed once for the object's lifetime, unlike the show-time listeners in
        // add_listeners.
        m_scrollable_base.OnStoppedMoving += on_scrollable_stopped_moving_listener;
        m_scrollable_base.OnDragStarted += on_scrollable_drag_started_listener;
    }
    #endregion
}

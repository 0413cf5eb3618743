/*
 * Starts the hybrid-egg tutorial chain once a hybrid egg is on the board, caught either when an
 * egg box opens with one or on a later tutorial heartbeat. Both static listeners lead to
 * unsubscribe_and_show, which checks that the UI, map and board are idle and that some habitat has
 * a free egg socket, then unhooks both listeners and shows this step. On show the step picks the
 * hybrid definition that later steps in the chain read through the static Definition property.
 * While the step is active, an egg habitat change clears the cutout on the first habitat's egg
 * socket.
 */
using UnityEngine;

public class TutorialEggHybrid_00 : TutorialEgg
{
    #region Fields

    /// <summary>
    /// Set on show from the first hybrid definition built over the base animal types; steps 01, 03
    /// and 04 read it and dismiss or return no highlight when it is null.
    /// </summary>
    public static AnimalDefinition Definition { get; private set; }

    #endregion

    #region Registration

    public static void register()
    {
        // Registration is skipped when TutorialManager.is_complete reports this step and
        // TutorialEggHybrid_05 complete.
        if (TutorialManager.is_complete<TutorialEggHybrid_00, TutorialEggHybrid_05>())
            return;

        // The box-open event catches a hybrid egg the moment it appears, while the heartbeat
        // retries later if the guards in unsubscribe_and_show failed at that moment.
        BoardManager.on_egg_box_opened_event += on_egg_box_opened_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }
    #endregion

    #region Protocols

    #region TutorialBase

    protected override void add_listeners()
    {
        base.add_listeners();
        Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        var base_types = AnimalManager.get_animal_types_base(true);
        var definitions = AnimalManager.get_definitions_hybrid(base_types);
        Definition = definitions.first();
    }

    #endregion
    #endregion

    #region Events

    #region Egg

    void on_egg_habitat_changed_listener(Egg egg)
    {
        var screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) return;

        // The socket is looked up for the first lineage habitat type, not the habitat that
        // unsubscribe_and_show scrolled to.
        var habitat_type = LineageManager.get_habitat_type_first();
        var widget = screen_map.get_socket_egg(habitat_type);
        if (widget == null) return;

        widget.toggle_cutout(false);
        widget.IsTweenSkipped = true;
    }

    #endregion

    #region Board Manager

    static void on_egg_box_opened_listener(
        BoardSocket socket,
        EggBox egg_box,
        Egg egg,
        OpenType open_type)
    {
        // Only hybrid eggs count; a null egg or any other egg type leaves both listeners
        // subscribed.
        if (egg != null && egg.EggType == EggType.Hybrid)
            unsubscribe_and_show();
    }

    #endregion

    #region Tutorial Manager

    static void on_tutorial_heartbeat_listener()
    {
        if (BoardManager.get_egg(EggType.Hybrid) != null)
            unsubscribe_and_show();
    }

    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Each guard returns with both listeners still attached, so the next heartbeat or box event
    /// tries again; only when every guard passes are they removed and the step shown.
    /// </summary>
    static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy())
            return;

        if (PopupManager.is_any_active()) return;
        if (!ScreenMap.IsMapIdle) return;
        var screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) return;
        if (!HUD.Bottom.is_idle<WidgetBoard>()) return;
        if (BoardManager.get_egg(EggType.Hybrid) == null) return;

        var habitat_type = HabitatManager.get_habitat_with_available_socket_egg();
        // HabitatType.Invalid means no habitat has a free egg socket, so there is nowhere to place
        // the egg yet.
        if (habitat_type == HabitatType.Invalid) return;

        HUD.Bottom.toggle_board(true);
        screen_map.scroll_to_habitat(habitat_type);

        // When the player has already socketed a hybrid egg, skip_tutorial_chain is called for
        // this chain before the listeners are removed and the step is shown.
        if (Statistics.get_num_eggs_socketed(EggType.Hybrid) > 0)
            TutorialManager.skip_tutorial_chain<TutorialEggHybrid_00>();

        // Removing the listeners before show keeps a later heartbeat or box event from showing the
        // step a second time.
        BoardManager.on_egg_box_opened_event -= on_egg_box_opened_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialEggHybrid_00>();
    }

    #endregion
}

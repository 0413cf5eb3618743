/*
 * A repeatable hint that points the player at the board's egg when a habitat has a free egg
 * socket. register creates a fresh cooldown, registers the step as repeatable and listens to the
 * repeatable heartbeat. Each beat calls show_tutorial. It returns while the cooldown runs, while
 * the board widget is not idle, when there is no egg, or when no habitat has a free socket. With
 * the helper unlocked it shows WidgetHintIncubate through show_helper instead of the full step.
 * Each dismissal restarts the cooldown for m_cooldown_duration.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialIncubate_00 : TutorialEgg
{
    [SerializeField] private float m_cooldown_duration;

    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialIncubate_00>())
        {
            return;
        }

        s_cooldown = new CooldownVolatile();
        TutorialManager.register_repeatable<TutorialIncubate_00>();
        TutorialManager.on_tutorial_repeatable_heartbeat_event += on_tutorial_repeatable_heartbeat_listener;
    }

    #endregion

    #region methods

    public static void start_cooldown(float duration)
    {
        // s_cooldown exists only after register has passed its completion check, so this and
        // show_tutorial need register to have run first.
        s_cooldown.start(duration);
    }

    #endregion

    #region tutorial

    protected override Egg get_egg()
    {
        return BoardManager.get_egg();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // start a cooldown
        start_cooldown(m_cooldown_duration);
    }

    #endregion

    #region listeners

    private static void on_tutorial_repeatable_heartbeat_listener()
    {
        show_tutorial();
    }

    #endregion

    #region methods

    private static void show_tutorial()
    {
        if (s_cooldown.IsActive)
        {
            return;
        }

        if (!HUD.Bottom.is_idle<WidgetBoard>())
        {
            return;
        }

        // Both conditions must hold: an egg on the board and a habitat whose egg socket is
        // available.
        if (BoardManager.get_egg() == null || HabitatManager.get_habitat_with_available_socket_egg() == HabitatType.Invalid)
        {
            return;
        }

        if (TutorialManager.IsUnlockedHelper)
        {
            TutorialManager.show_helper<TutorialIncubate_00, WidgetHintIncubate>();
            return;
        }
        
        // show the actual tutorial
        TutorialManager.show<TutorialIncubate_00>();
    }

    #endregion

    #region temporary

    /// <summary>
    /// Shared by every instance and replaced on each register call, which discards any cooldown
    /// already running.
    /// </summary>
    private static CooldownVolatile s_cooldown = null;

    #endregion
}

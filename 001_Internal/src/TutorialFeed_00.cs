/*
 * Repeatable feed tutorial: on each repeatable heartbeat, if the cooldown is idle and the board is
 * idle, it asks the map for a visible animal and candy pair, caches it in a static field and shows
 * this step, or a helper hint variant when the helper is unlocked. The shown instance reads the
 * cached pair through get_animal and get_candy, scrolls the map to the animal's habitat, and
 * restarts the cooldown on dismiss.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFeed_00 : TutorialFeed
{
    #region Fields

    [SerializeField]
    float m_cooldown_duration;

    /// <summary>
    /// Created only in register, which returns early once the tutorial is complete; shared by every
    /// show so the cooldown spans them.
    /// </summary>
    static CooldownVolatile s_cooldown;

    #endregion

    #region Registration

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFeed_00>())
            return;
        s_cooldown = new CooldownVolatile();
        TutorialManager.register_repeatable<TutorialFeed_00>();
        TutorialManager.on_tutorial_repeatable_heartbeat_event += on_tutorial_repeatable_heartbeat_listener;
    }

    #endregion

    #region Methods

    public static void start_cooldown(float duration)
    {
        s_cooldown.start(duration);
    }

    #endregion

    #region Protocols

    #region TutorialFeed

    protected override Animal get_animal()
    {
        // Returns the pair cached by the last show_tutorial call.
        return s_animal_and_candy.Key;
    }

    protected override Candy get_candy()
    {
        return s_animal_and_candy.Value;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        start_cooldown(m_cooldown_duration);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        var screen = ScreenManager.get<ScreenMap>();
        // m_animal and m_candy are set by the base on_show_start; if either is null, or no map
        // screen exists, the step dismisses.
        if (screen == null || m_animal == null || m_candy == null)
            dismiss(UISource.NullReference);
        else
            screen.scroll_to_habitat(m_animal.HabitatType);
    }

    #endregion

    #endregion

    #region Events

    #region TutorialManager

    static void on_tutorial_repeatable_heartbeat_listener()
    {
        show_tutorial();
    }

    #endregion

    #endregion

    #region Fields

    /// <summary>
    /// The default pair holds nulls; show_tutorial shows nothing until both parts are non-null.
    /// </summary>
    static KeyValuePair<Animal, Candy> s_animal_and_candy = default(KeyValuePair<Animal, Candy>);

    #endregion

    #region Methods

    static void show_tutorial()
    {
        // An active cooldown, started when the previous show was dismissed, stops the next show.
        if (s_cooldown.IsActive)
            return;
        if (!HUD.Bottom.is_idle<WidgetBoard>())
            return;

        var screen = ScreenManager.get<ScreenMap>();
        if (screen == null)
            return;

        s_animal_and_candy = screen.get_animal_and_candy_visible();
        if (s_animal_and_candy.Key == null || s_animal_and_candy.Value == null)
            return;

        // The helper variant shows through WidgetHintFeed when unlocked; otherwise the full
        // tutorial is shown.
        if (TutorialManager.IsUnlockedHelper)
            TutorialManager.show_helper<TutorialFeed_00, WidgetHintFeed>();
        else TutorialManager.show<TutorialFeed_00>();
    }

    #endregion
}

/*
 * Drag hint from the bottom HUD egg widget to the egg socket of a visible habitat that has one
 * free. cache_position_data looks up both through BoardManager and ScreenMap. A missing widget
 * makes its position VECTOR_INVALID, which leads the drag base to dismiss. Each dismissal starts
 * the incubate tutorial cooldown.
 */
using UnityEngine;

public class WidgetHintIncubate : WidgetHintDrag
{
    [SerializeField] private float m_cooldown_duration;
    private WidgetEgg m_widget_egg = null;
    private WidgetMapSocketEgg m_widget_map_socket_egg = null;

    /// <summary>
    /// WorldPositionSource
    /// </summary>
    protected override Vector3 WorldPositionSource { get { return (m_widget_egg != null) ? m_widget_egg.transform.position : ZooHelper.VECTOR_INVALID; } }

    /// <summary>
    /// WorldPositionTarget
    /// </summary>
    protected override Vector3 WorldPositionTarget { get { return (m_widget_map_socket_egg != null) ? m_widget_map_socket_egg.transform.position : ZooHelper.VECTOR_INVALID; } }

    /// <summary>
    /// Cache Position Data
    /// </summary>
    protected override void cache_position_data()
    {
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) { return; }

        m_widget_egg = HUD.Bottom.get_widget_egg(BoardManager.get_egg());
        // The socket is looked up for the visible habitat that has a free egg socket.
        m_widget_map_socket_egg = screen_map.get_socket_egg(screen_map.get_habitat_with_available_socket_egg_visible());
    }

    /// <summary>
    /// On Dismiss Start
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        TutorialIncubate_00.start_cooldown(m_cooldown_duration);
    }
}

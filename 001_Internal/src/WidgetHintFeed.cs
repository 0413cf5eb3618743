/*
 * Drag hint from a candy widget in the bottom HUD to an animal on the map. cache_position_data
 * asks ScreenMap for the visible animal and candy pair, takes the candy widget from HUD.Bottom and
 * the animal's world object from its map socket. A missing piece leaves its position as
 * VECTOR_INVALID, which the drag base treats as a reason to dismiss. Each dismissal starts the
 * feed tutorial cooldown.
 */
using UnityEngine;

public class WidgetHintFeed : WidgetHintDrag
{
    [SerializeField] private float m_cooldown_duration;
    private WidgetCandy m_widget_candy = null;
    private WorldObjectAnimal m_world_object_animal = null;

    /// <summary>
    /// WorldPositionSource
    /// </summary>
    protected override Vector3 WorldPositionSource { get { return (m_widget_candy != null) ? m_widget_candy.transform.position : ZooHelper.VECTOR_INVALID; } }

    /// <summary>
    /// WorldPositionTarget
    /// </summary>
    protected override Vector3 WorldPositionTarget { get { return (m_world_object_animal != null) ? m_world_object_animal.Center : ZooHelper.VECTOR_INVALID; } }

    /// <summary>
    /// Cache Position Data
    /// </summary>
    protected override void cache_position_data()
    {
        // Screen Map
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) { return; }

        // Cache
        var habitat_state = screen_map.get_animal_and_candy_visible();
        // The pair's key goes to get_socket and its value to get_widget_candy, so both must be
        // present.
        if ((habitat_state.Key == null) || (habitat_state.Value == null)) { return; }

        m_widget_candy = HUD.Bottom.get_widget_candy(habitat_state.Value);
        WidgetMapSocketAnimal widget_map_socket_animal = screen_map.get_socket(habitat_state.Key);
        if (widget_map_socket_animal == null) { return; }

        m_world_object_animal = widget_map_socket_animal.WorldObjectAnimal;
    }

    /// <summary>
    /// On Dismiss Start
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Runs after the base dismiss, which notifies listeners and returns the hint to the pool.
        TutorialFeed_00.start_cooldown(m_cooldown_duration);
    }
}

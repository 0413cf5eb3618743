using System.Collections.Generic;

/// <summary>
/// Notice pointing at newly spawned eggs; clicking scrolls the map to one of them.
/// </summary>
public class ToastEggSpawned : ToastBase
{
    private const string SAVE_KEY_TIME_DISMISSED = "ToastEggSpawned::TimeDismissed";

    private List<Egg> m_eggs = new List<Egg>(3);

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

    public override void on_click()
    {
        base.on_click();

        // The egg is removed on click, so repeated clicks walk through the remaining eggs.
        Egg egg = m_eggs.pop();

        if (egg == null)
        {
            return;
        }

        // ScreenMap is explicitly checked here because this function can fire from any screen (so the map isn't necessarily active).
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();

        if (screen_map == null)
        {
            return;
        }

        screen_map.scroll_to_habitat(egg.HabitatType);
    }

    /// <summary>
    /// Relevant while a wait remains, or while some egg sits outside the habitat currently visible
    /// on the map.
    /// </summary>
    public override bool is_relevant()
    {
        if (0f < m_remaining_wait)
        {
            return true;
        }

        if (ZooHelper.is_null_empty(m_eggs))
        {
            return false;
        }

        // ScreenMap is explicitly checked here because this function can fire from any screen (so the map isn't necessarily active).
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();

        if (screen_map == null)
        {
            return false;
        }

        HabitatType visible_habitat = screen_map.HabitatTypeVisible;

        // Eggs in the visible habitat need no notice; one elsewhere is enough.
        for (int i = 0; i < m_eggs.Count; i++)
        {
            if (m_eggs[i].HabitatType != visible_habitat)
            {
                return true;
            }
        }

        return false;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        // EGG_EVENT
        Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
        Egg.on_egg_incubation_event += on_egg_incubation_listener;

        // WIDGET_EGG_EVENT
        WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event += on_widget_map_habitat_info_click_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event += on_widget_map_socket_egg_click_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        // EGG_EVENT
        Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
        Egg.on_egg_incubation_event -= on_egg_incubation_listener;

        // WIDGET_EGG_EVENT
        WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event -= on_widget_map_habitat_info_click_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event -= on_widget_map_socket_egg_click_listener;
    }

    /// <summary>
    /// Eggs that have begun incubating or were clicked on the map no longer need the notice.
    /// </summary>
    private void remove_egg(Egg egg)
    {
        if (egg == null)
        {
            return;
        }

        m_eggs.Remove(egg);
    }

    // EGG_EVENT
    private void on_egg_habitat_changed_listener(Egg egg)
    {
        // An egg placed in a habitat waits there for its incubation to be started.
        if (egg != null)
        {
            m_eggs.Add(egg);
        }
    }

    private void on_egg_incubation_listener(Egg egg)
    {
        remove_egg(egg);
    }

    // WIDGET_EGG_EVENT
    private void on_widget_map_habitat_info_click_listener(Egg egg)
    {
        remove_egg(egg);
    }

    private void on_widget_map_socket_egg_click_listener(WidgetMapSocketEgg widget)
    {
        Egg egg = (widget == null) ? null : widget.Egg;
        remove_egg(egg);
    }
}

/*
 * Info panel over a habitat on the map. It shows profit per second, the habitat number, an empty
 * prompt, a populate button, a socket-unlock button and egg buttons that match the habitat's egg
 * state. populate points the alert and icon at HabitatType and then calls refresh, which updates
 * labels and visibility and finishes with refresh_button_unlock_socket and refresh_button_egg.
 * Most global events trigger a full refresh, while egg events for this habitat redo only the egg
 * buttons. Feed mode, move mode and the animal radial hide displays until a later refresh restores
 * them.
 */
using UnityEngine;

public class WidgetMapHabitatInfo : WidgetMap
{
    /// <summary>
    /// SaveSystem key for a flag shared by every instance.
    /// </summary>
    private const string SAVE_KEY_IS_UNLOCKED = "WidgetMapHabitatInfo::IsUnlocked";
    /// <summary>
    /// Raised by the hatch, incubating and start buttons with the egg that refresh_button_egg last
    /// cached.
    /// </summary>
    public static event System.Action<Egg> on_widget_map_habitat_info_egg_click_event;

    /// <summary>
    /// Static and persisted, defaulting to false; refresh uses it to show or hide m_display_habitat
    /// on every instance.
    /// </summary>
    public static bool IsUnlocked
    {
        get
        {
            return (SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED, false));
        }
        set
        {
            SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED, value);
        }
    }
    public Transform TransformBottom
    {
        get
        {
            return m_transform_bottom;
        }
    }
    /// <summary>
    /// Returns the transform of the first active egg button, checked in the order hatch,
    /// incubating, missing, start. Returns null when none is active, for example when
    /// refresh_button_egg returned early.
    /// </summary>
    public Transform TransformButtonEgg
    {
        get
        {
            if (ZooHelper.is_active(m_button_egg_hatch))
            {
                return m_button_egg_hatch.transform;
            }
            if (ZooHelper.is_active(m_button_egg_incubating))
            {
                return m_button_egg_incubating.transform;
            }
            if (ZooHelper.is_active(m_button_egg_missing))
            {
                return m_button_egg_missing.transform;
            }
            if (ZooHelper.is_active(m_button_egg_start))
            {
                return m_button_egg_start.transform;
            }
            return (null);
        }
    }

    [SerializeField]
    private UIButton m_button_egg_hatch;
    [SerializeField]
    private UIButton m_button_egg_incubating;
    [SerializeField]
    private UIButton m_button_egg_missing;
    [SerializeField]
    private UIButton m_button_egg_start;
    [SerializeField]
    private UIButton m_button_habitat_populate;
    [SerializeField]
    private UIButton m_button_unlock_socket;
    [SerializeField]
    private GameObject m_display_habitat;
    [SerializeField]
    private GameObject m_display_habitat_empty;
    [SerializeField]
    private GameObject m_display_habitat_number;
    [SerializeField]
    private GameObject m_display_profit;
    [SerializeField]
    private UILabel m_label_currency_premium;
    [SerializeField]
    private UILabel m_label_habitat_number;
    [SerializeField]
    private UILabel m_label_profit_per_second;
    [SerializeField]
    private Transform m_transform_bottom;
    [SerializeField]
    private WidgetAlert m_widget_alert_habitat_full;
    [SerializeField]
    private WidgetIcon2D m_widget_icon;
    /// <summary>
    /// Passed to the profit-per-second label formatting.
    /// </summary>
    [SerializeField]
    private int m_double_precision;

    /// <summary>
    /// Set by refresh_button_egg and may be null when the habitat has no egg.
    /// </summary>
    private Egg m_egg;

    public void on_egg_click()
    {
        // A static event with no subscribers is null, so it is checked before invoking.
        if ((WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event != null))
        {
            WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event(m_egg);
        }
    }
    public void on_egg_hatch_click()
    {
        on_egg_click();
    }
    public void on_egg_incubating_click()
    {
        on_egg_click();
    }
    public void on_egg_missing_click()
    {
        PopupManager.show<PopupEggMissing>(UISource.WidgetMapHabitatInfoButtonEggMissing);
    }
    public void on_egg_start_click()
    {
        on_egg_click();
    }
    public void on_habitat_populate_click()
    {
        PopupManager.show<PopupHabitatPopulate>(HabitatType, UISource.WidgetMapHabitatInfoButtonHabitatPopulate);
    }
    public void on_habitat_populate_unavailable_click()
    {
        // The flyoff is anchored on the populate button instead of opening the populate popup.
        show_flyoff_text(Localization.Get("DESCRIPTION_NO_AVAILABLE_ANIMALS"), m_button_habitat_populate);
    }
    public void on_unlock_socket_click()
    {
        PopupManager.show<PopupProductHabitatSocket>(HabitatType, UISource.WidgetMapHabitatInfoButtonUnlockSocket);
    }
    public override void populate(WidgetScrollableMap scrollable_map, Transform anchor)
    {
        base.populate(scrollable_map, anchor);
        // The alert needs the habitat type before refresh calls
        // m_widget_alert_habitat_full.refresh.
        m_widget_alert_habitat_full.HabitatType = HabitatType;
        m_widget_icon.set_sprite(HabitatManager.get_sprite_name_small(HabitatType), null);
        refresh();
    }

    public override void refresh()
    {
        base.refresh();
        var is_unlocked = HabitatManager.is_unlocked(HabitatType);
        var profit_per_second = HabitatManager.get_profit_per_second(HabitatType);
        UIHelper.set_profit_per_second(m_label_profit_per_second, LineageManager.ActiveCurrencySoft, profit_per_second, 0, m_double_precision, false);
        UIHelper.set_value(m_label_habitat_number, LineageManager.get_id_number(HabitatType));
        // Available only while at least one animal is outside a habitat.
        m_button_habitat_populate.IsAvailable = AnimalManager.NumAnimalsOutOfHabitat > 0;
        m_widget_alert_habitat_full.refresh();
        // Uses the static IsUnlocked flag, not this habitat's is_unlocked.
        NGUITools.SetActive(m_display_habitat, IsUnlocked);
        // The empty prompt needs an unlocked habitat with zero animals and no animal waiting in
        // the bottom HUD basket.
        NGUITools.SetActive(m_display_habitat_empty, is_unlocked
            && (HabitatManager.get_num_animals(HabitatType) == 0)
            && HUD.Bottom.BasketAnimal == null);
        // The number is shown only for an unlocked habitat with at least one socket.
        NGUITools.SetActive(m_display_habitat_number, is_unlocked && HabitatManager.get_num_sockets(HabitatType) > 0);
        NGUITools.SetActive(m_display_profit, is_unlocked);
        refresh_button_unlock_socket();
        refresh_button_egg();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        global::Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
        Egg.on_egg_accelerated_event += on_egg_accelerated_listener;
        Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
        Egg.on_egg_incubation_event += on_egg_incubation_listener;
        EggManager.on_egg_ready_to_hatch_event += on_egg_ready_to_hatch_listener;
        HabitatManager.on_habitat_profit_changed_event += on_habitat_profit_changed_listener;
        HabitatManager.on_habitat_socket_unlocked_event += on_habitat_socket_unlocked_listener;
        HabitatManager.on_habitat_unlocked_event += on_habitat_unlocked_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
        ScreenMap.on_screen_map_move_mode_event += on_screen_map_move_mode_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event += on_widget_map_animal_radial_dismiss_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event += on_widget_map_animal_radial_show_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        global::Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
        Egg.on_egg_accelerated_event -= on_egg_accelerated_listener;
        Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
        Egg.on_egg_incubation_event -= on_egg_incubation_listener;
        EggManager.on_egg_ready_to_hatch_event -= on_egg_ready_to_hatch_listener;
        HabitatManager.on_habitat_profit_changed_event -= on_habitat_profit_changed_listener;
        HabitatManager.on_habitat_socket_unlocked_event -= on_habitat_socket_unlocked_listener;
        HabitatManager.on_habitat_unlocked_event -= on_habitat_unlocked_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
        ScreenMap.on_screen_map_move_mode_event -= on_screen_map_move_mode_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event -= on_widget_map_animal_radial_dismiss_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event -= on_widget_map_animal_radial_show_listener;
    }

    private void refresh_button_unlock_socket()
    {
        var is_unlocked = HabitatManager.is_unlocked(HabitatType);
        NGUITools.SetActive(m_button_unlock_socket, is_unlocked && HabitatManager.is_socket_unlockable(HabitatType));
    }

    private void refresh_button_egg()
    {
        // Cached before the early returns, so m_egg tracks the habitat even while the buttons stay
        // hidden.
        m_egg = HabitatManager.get_egg(HabitatType);

        // All four buttons are hidden first, so each early return leaves them all off.
        NGUITools.SetActive(m_button_egg_hatch,       false);
        NGUITools.SetActive(m_button_egg_incubating,  false);
        NGUITools.SetActive(m_button_egg_start,       false);
        NGUITools.SetActive(m_button_egg_missing,     false);

        if (!EggManager.IsUnlocked)
        {
            return;
        }

        // Egg buttons need an unlocked habitat with at least one socket.
        if ((HabitatManager.get_num_sockets(HabitatType) == 0) || !HabitatManager.is_unlocked(HabitatType))
        {
            return;
        }

        // Missing shows only when there is no egg, and start only for an egg that is neither
        // incubating nor ready; hatch and incubating follow the egg's own flags.
        NGUITools.SetActive(m_button_egg_hatch,       (m_egg != null) && m_egg.IsReadyToHatch);
        NGUITools.SetActive(m_button_egg_incubating,  (m_egg != null) && m_egg.IsIncubating);
        NGUITools.SetActive(m_button_egg_missing,     m_egg == null);
        NGUITools.SetActive(m_button_egg_start,       (m_egg != null) && !m_egg.IsIncubating && !m_egg.IsReadyToHatch);

        // The accelerate product is assigned this habitat's egg, which may be null, before its
        // price is read into the premium label.
        var product_accelerate = ProductManager.ProductEggAccelerate;
        product_accelerate.assign(m_egg);
        UIHelper.set_value(m_label_currency_premium, product_accelerate.Price.Amount, 2, true);
    }

    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        refresh();
    }

    private void on_egg_accelerated_listener(Egg egg)
    {
        // Egg events from other habitats are ignored.
        if (egg == null || egg.HabitatType != HabitatType)
        {
            return;
        }
        refresh_button_egg();
    }

    private void on_egg_habitat_changed_listener(Egg egg)
    {
        if (egg != null && egg.HabitatType == HabitatType)
        {
            refresh_button_egg();
        }
    }

    private void on_egg_incubation_listener(Egg egg)
    {
        if (egg != null && egg.HabitatType == HabitatType)
        {
            refresh_button_egg();
        }
    }

    private void on_egg_ready_to_hatch_listener(Egg egg)
    {
        if (egg != null && egg.HabitatType == HabitatType)
        {
            refresh_button_egg();
        }
    }

    private void on_habitat_profit_changed_listener(LineageType lineage_type, double profit_previous, double profit_new)
    {
        refresh();
    }

    private void on_habitat_socket_unlocked_listener(HabitatType habitat_type)
    {
        refresh();
    }

    private void on_player_level_changed_listener(int level_previous, int level_new)
    {
        refresh_button_unlock_socket();
        // The egg buttons are redone only when the level crosses EggManager.PlayerLevelRequirement
        // upward. With a requirement of 5, going from 4 to 5 refreshes them, but going from 5 to 6
        // does not.
        if (level_previous < EggManager.PlayerLevelRequirement && level_new >= EggManager.PlayerLevelRequirement)
        {
            refresh_button_egg();
        }
    }

    private void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        refresh();
    }

    private void on_screen_map_feed_mode_listener(bool is_feed_mode)
    {
        // Feed mode hides both habitat displays; leaving it runs refresh, which recomputes them.
        if (is_feed_mode)
        {
            NGUITools.SetActive(m_display_habitat, false);
            NGUITools.SetActive(m_display_habitat_empty, false);
        }
        else
        {
            refresh();
        }
    }

    private void on_screen_map_move_mode_listener(bool is_move_mode)
    {
        // Move mode hides only the empty prompt.
        if (is_move_mode)
        {
            NGUITools.SetActive(m_display_habitat_empty, false);
        }
        else
        {
            refresh();
        }
    }
    
    private void on_widget_map_animal_radial_dismiss_listener(WidgetMapAnimalRadial widget)
    {
        refresh();
    }

    private void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
    {
        // Hidden while the radial is open; the radial dismiss listener calls refresh to bring them
        // back.
        NGUITools.SetActive(m_display_habitat, false);
        NGUITools.SetActive(m_display_habitat_empty, false);
    }
}

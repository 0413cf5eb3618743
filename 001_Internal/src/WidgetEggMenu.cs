/*
 * Menu for one selected egg on the map. It shows the timer, the type label or rarity stars, hybrid
 * food progress and child egg widgets, and it toggles button sets from the egg's state. populate
 * stores the egg, and refresh rebuilds every part from the egg and from EggManager. Listeners
 * refresh the menu when its egg changes state, and they dismiss it on map drags or when another
 * habitat's egg widget appears. Several prefab variants are driven through arrays that are toggled
 * together, and ZooHelper.get_active picks the active element when a single transform or widget is
 * needed. The static show and dismiss events pass this menu to subscribers.
 */
using System;
using UnityEngine;

public class WidgetEggMenu : WidgetBase
{
    /// <summary>
    /// Hidden in the inspector but serialized; these child widgets are repopulated or refreshed by
    /// refrehs_widgets.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private WidgetAnimalCategory[] m_widgets_animal_category;

    [HideInInspector]
    [SerializeField]
    private WidgetEggInfo[] m_widgets_egg_info;

    [HideInInspector]
    [SerializeField]
    private WidgetProductEggAccelerate[] m_widgets_product_egg_accelerate;

    [SerializeField]
    protected GameObject m_display_habitat_buttons;

    [SerializeField]
    protected GameObject m_display_incubation;

    [SerializeField]
    protected GameObject m_display_incubation_start;

    [SerializeField]
    protected GameObject m_display_incubation_unavailable;

    [SerializeField]
    protected GameObject m_display_video_success;

    [SerializeField]
    protected UILabel m_label_egg_type;

    [SerializeField]
    protected WidgetStarRarity m_widget_star_rarity;

    /// <summary>
    /// Each button field is an array, so every variant is switched together by NGUITools.SetActive.
    /// </summary>
    [SerializeField]
    protected UIButton[] m_button_habitat_next;

    [SerializeField]
    protected UIButton[] m_button_habitat_previous;

    [SerializeField]
    protected UIButton[] m_button_incubation_start;

    [SerializeField]
    protected UIButton[] m_button_product_egg_accelerate;

    [SerializeField]
    protected UIButton[] m_button_video;

    [SerializeField]
    protected UIButton[] m_button_video_hatch;

    [SerializeField]
    protected UIButton[] m_button_video_unavailable;

    [SerializeField]
    protected UILabel[] m_labels_timer;

    [SerializeField]
    protected UILabel[] m_labels_progress;

    [SerializeField]
    protected UILabel[] m_labels_accelerate_video;

    [SerializeField]
    protected UISprite[] m_sprites_progress;

    /// <summary>
    /// Raised from on_dismiss_start with this menu.
    /// </summary>
    public static event Action<WidgetEggMenu> on_widget_egg_menu_dismiss_event;

    /// <summary>
    /// Raised from on_show_start with this menu.
    /// </summary>
    public static event Action<WidgetEggMenu> on_widget_egg_menu_show_event;

    public Egg Egg { get; private set; }

    public Transform TransformButtonIncubationStart
    {
        get
        {
            // Returns the transform of the active incubation button, or null when none is active.
            UIButton active = ZooHelper.get_active(m_button_incubation_start);
            if (!(active != null))
            {
                return null;
            }
            return active.transform;
        }
    }

    public Transform TransformButtonProductEggAccelerate
    {
        get
        {
            UIButton active = ZooHelper.get_active(m_button_product_egg_accelerate);
            if (!(active != null))
            {
                return null;
            }
            return active.transform;
        }
    }

    public WidgetProductEggAccelerate WidgetProductEggAccelerate
    {
        get
        {
            return ZooHelper.get_active(m_widgets_product_egg_accelerate);
        }
    }

    public void on_dismiss_click()
    {
        // Clicks are ignored unless the base class reports IsIdle.
        if (IsIdle)
        {
            dismiss();
        }
    }

    public void on_habitat_next_click()
    {
        // With no egg, Invalid is passed to LineageManager, and scroll_to_habitat ignores an
        // Invalid result.
        HabitatType type = (Egg != null) ? Egg.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(LineageManager.get_next(type));
    }

    public void on_habitat_previous_click()
    {
        HabitatType type = (Egg != null) ? Egg.HabitatType : HabitatType.Invalid;
        scroll_to_habitat(LineageManager.get_previous(type));
    }

    public void on_incubate_click()
    {
        // Nothing happens unless the egg is in a habitat.
        if (Egg != null && Egg.IsInHabitat)
        {
            // Hybrid eggs open their own screen instead of incubating; any other egg starts
            // incubation only if no egg anywhere is already incubating.
            if (Egg.IsHybrid)
            {
                ScreenManager.show<ScreenEggHybrid>(Egg, UISource.WidgetEggMenuButtonIncubate);
            }
            else if (!EggManager.is_any_egg_incubating())
            {
                Egg.start_incubation();
            }
        }
    }

    public void on_egg_info_click()
    {
        if (Egg != null)
        {
            if (Egg.IsHybrid)
            {
                ScreenManager.show<ScreenEggHybrid>(Egg, UISource.WidgetEggMenuButtonInfo);
            }
            else
            {
                ScreenManager.show<ScreenEggInfo>(Egg, UISource.WidgetEggMenuButtonInfo);
            }
        }
    }

    public void on_watch_video_click()
    {
        // All four conditions must hold: an egg, a valid habitat, not ready to hatch, and
        // incentive video available.
        if (Egg != null && Egg.HabitatType != HabitatType.Invalid && !Egg.IsReadyToHatch && EggManager.IsIncentAvailable)
        {
            ScreenMap screenMap = ScreenManager.get<ScreenMap>();
            if (!(screenMap == null))
            {
                screenMap.on_watch_video_egg_click(Egg, UISource.WidgetMapEggButtonWatchVideo);
            }
        }
    }

    public void on_watch_video_unavailable_click()
    {
        if (Egg != null)
        {
            string message = string.Empty;
            // The message comes from the egg and is shown only when the video is unavailable,
            // anchored at the active unavailable button.
            if (!Egg.is_incent_available(out message))
            {
                UIButton active = ZooHelper.get_active(m_button_video_unavailable);
                show_flyoff_text(message, active);
            }
        }
    }

    public void populate(Egg egg)
    {
        Egg = egg;
        refresh();
    }

    public override void refresh()
    {
        base.refresh();
        // With a null Egg only the base refresh runs, and every display keeps its last values.
        if (Egg != null)
        {
            // Incubating eggs get a live countdown; other eggs show SecondsRemaining as a fixed
            // value.
            if (Egg.IsIncubating)
            {
                start_timer(m_labels_timer, Egg.SecondsRemaining);
            }
            else
            {
                UIHelper.set_timer(m_labels_timer, Egg.SecondsRemaining);
            }
            // Display name lookup indexed by the egg's EggType.
            UIHelper.set_value(m_label_egg_type, StringCache.DISPLAY_NAMES_EGG_TYPE[Egg.EggType]);
            m_widget_star_rarity.populate(Egg.RarityMin, Egg.RarityMax);
            refresh_acceleration();
            refresh_buttons();
            refresh_hybrid_progress();
            refrehs_widgets();
        }
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        global::Egg.on_egg_accelerated_event += on_egg_accelerated_listener;
        global::Egg.on_egg_incubation_event += on_egg_incubation_listener;
        EggManager.on_egg_ready_to_hatch_event += on_egg_ready_to_hatch_listener;
        ScreenMap.on_scrollable_drag_started_event += on_scrollable_drag_started_listener;
        WidgetMapEgg.on_widget_map_egg_show_event += on_widget_map_egg_show_listener;
        WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event += on_widget_map_habitat_info_click_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event += on_widget_map_socket_egg_click_listener;
    }

    /// <summary>
    /// Live timers poll this value; 0 when no egg is set.
    /// </summary>
    protected override double get_timer_seconds(UILabel label)
    {
        if (Egg == null)
        {
            return 0.0;
        }
        return Egg.SecondsRemaining;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        if (WidgetEggMenu.on_widget_egg_menu_dismiss_event != null)
        {
            WidgetEggMenu.on_widget_egg_menu_dismiss_event(this);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        if (WidgetEggMenu.on_widget_egg_menu_show_event != null)
        {
            WidgetEggMenu.on_widget_egg_menu_show_event(this);
        }
    }

    /// <summary>
    /// Each timer change reruns the acceleration label, so it switches to LABEL_HATCH_NOW as soon
    /// as the remaining time drops below the video bonus.
    /// </summary>
    protected override void on_timer_changed(UILabel label, double seconds)
    {
        refresh_acceleration();
    }

    protected override float play_tweens_dismiss(bool is_skipped)
    {
        // While the map is loading or not idle the tweens run as skipped, so the menu snaps to its
        // end state.
        if (ScreenMap.IsLoading || !ScreenMap.IsMapIdle)
        {
            is_skipped = true;
        }
        return base.play_tweens_dismiss(is_skipped);
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        if (ScreenMap.IsLoading || !ScreenMap.IsMapIdle)
        {
            is_skipped = true;
        }
        return base.play_tweens_show(is_skipped);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        global::Egg.on_egg_accelerated_event -= on_egg_accelerated_listener;
        global::Egg.on_egg_incubation_event -= on_egg_incubation_listener;
        EggManager.on_egg_ready_to_hatch_event -= on_egg_ready_to_hatch_listener;
        ScreenMap.on_scrollable_drag_started_event -= on_scrollable_drag_started_listener;
        WidgetMapEgg.on_widget_map_egg_show_event -= on_widget_map_egg_show_listener;
        WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event -= on_widget_map_habitat_info_click_listener;
        WidgetMapSocketEgg.on_widget_map_socket_egg_click_event -= on_widget_map_socket_egg_click_listener;
    }

    private void refresh_acceleration()
    {
        // For example, with a bonus of 1800, 1799 seconds remaining shows LABEL_HATCH_NOW, while
        // 1800 or more shows the bonus 1800 as a timer.
        double value = ABVariables.EGG_VIDEO_ACCELERATION_SECONDS.Value;
        if (Egg != null && Egg.SecondsRemaining < value)
        {
            UIHelper.set_loc(m_labels_accelerate_video, "LABEL_HATCH_NOW");
        }
        else
        {
            UIHelper.set_timer(m_labels_accelerate_video, value);
        }
    }

    private void refresh_buttons()
    {
        // EggManager reports on every egg, while the other flags describe only this menu's egg and
        // are false without a valid habitat.
        bool is_any_incubating = EggManager.is_any_egg_incubating();
        bool is_hybrid = Egg != null && Egg.IsHybrid;
        bool has_habitat = Egg != null && Egg.HabitatType != HabitatType.Invalid;
        bool is_incent_available = has_habitat && Egg.IsIncentAvailable;
        bool is_incubating = has_habitat && Egg.IsIncubating;
        bool is_ready_to_hatch = has_habitat && Egg.IsReadyToHatch;
        double acceleration_seconds = ABVariables.EGG_VIDEO_ACCELERATION_SECONDS.Value;
        double seconds_remaining = has_habitat ? Egg.SecondsRemaining : 0.0;
        // Example with a bonus of 1800: 3600 seconds left shows the plain video button, 1000 left
        // shows the video hatch button, and no available video shows the unavailable button
        // instead.
        NGUITools.SetActive(m_button_video, is_incent_available && seconds_remaining > acceleration_seconds);
        NGUITools.SetActive(m_button_video_hatch, is_incent_available && seconds_remaining <= acceleration_seconds);
        NGUITools.SetActive(m_button_video_unavailable, !is_incent_available);
        NGUITools.SetActive(m_display_incubation, is_incubating);
        // Start and unavailable are mutually exclusive; which one appears depends on whether
        // another egg is already incubating.
        NGUITools.SetActive(m_display_incubation_start, has_habitat && !is_incubating && !is_any_incubating && !is_ready_to_hatch);
        NGUITools.SetActive(m_display_incubation_unavailable, has_habitat && !is_incubating && is_any_incubating && !is_ready_to_hatch);
        // The video success display is hidden here and is only shown by start_countdown.
        NGUITools.SetActive(m_display_video_success, false);
        // Hybrid eggs show a type label; all other eggs show rarity stars.
        NGUITools.SetActive(m_label_egg_type, is_hybrid);
        NGUITools.SetActive(m_widget_star_rarity, !is_hybrid);
    }

    private void refresh_hybrid_progress()
    {
        int hybrid_foods_collected = 0;
        int hybrid_foods_required = 0;
        // Progress comes from EggManager, not from this menu's egg; for example, 3 of 5 foods
        // writes "3/5" and fills the sprites by the returned fraction.
        float egg_hybrid_progress = EggManager.get_egg_hybrid_progress(out hybrid_foods_collected, out hybrid_foods_required);
        UIHelper.set_value(m_labels_progress, $"{hybrid_foods_collected}/{hybrid_foods_required}");
        UIHelper.set_fill(m_sprites_progress, egg_hybrid_progress);
    }

    private void refrehs_widgets()
    {
        if (Egg != null)
        {
            AnimalCategory[] animal_categories = HabitatManager.get_animal_categories(Egg.HabitatType);
            int i = 0;
            for (int count = m_widgets_animal_category.Length; i < count; i++)
            {
                m_widgets_animal_category[i].populate(animal_categories);
            }
            int j = 0;
            for (int count_egg_info = m_widgets_egg_info.Length; j < count_egg_info; j++)
            {
                WidgetEggInfo widgetEggInfo = m_widgets_egg_info[j];
                // Child widgets are repopulated only when they hold a different egg; otherwise
                // they are just refreshed.
                if (widgetEggInfo.Egg != Egg)
                {
                    widgetEggInfo.populate(Egg);
                }
                else
                {
                    widgetEggInfo.refresh();
                }
            }
            int k = 0;
            for (int count_accelerate = m_widgets_product_egg_accelerate.Length; k < count_accelerate; k++)
            {
                WidgetProductEggAccelerate widgetProductEggAccelerate = m_widgets_product_egg_accelerate[k];
                if (widgetProductEggAccelerate.Egg != Egg)
                {
                    widgetProductEggAccelerate.populate(Egg);
                }
                else
                {
                    widgetProductEggAccelerate.refresh();
                }
            }
        }
    }

    private void scroll_to_habitat(HabitatType habitat_type)
    {
        // Invalid means there is no next or previous habitat, so the map does not scroll.
        if (habitat_type != HabitatType.Invalid)
        {
            ScreenMap screenMap = ScreenManager.get<ScreenMap>();
            if (!(screenMap == null))
            {
                screenMap.scroll_to_habitat(habitat_type);
            }
        }
    }

    private void start_countdown()
    {
        if (Egg != null)
        {
            // For a video acceleration, the labels count down from the remaining time plus the
            // bonus to the current remaining time. For example, 600 remaining with a bonus of 1800
            // animates from 2400 down to 600, after which refresh runs as the callback.
            double seconds_start = Egg.SecondsRemaining;
            bool is_video = Egg.AccelerationType == AccelerationType.Video;
            NGUITools.SetActive(m_display_video_success, is_video);
            if (is_video)
            {
                seconds_start += (double)ABVariables.EGG_VIDEO_ACCELERATION_SECONDS.Value;
            }
            UIHelper.increment_timer(m_labels_timer, seconds_start, Egg.SecondsRemaining, 5f, linear: true, refresh);
        }
    }

    private void on_egg_accelerated_listener(Egg egg)
    {
        // Only reacts to this menu's own egg.
        if (!(egg == null) && !(egg != Egg))
        {
            // A ready egg refreshes at once; otherwise the countdown animation plays only when the
            // menu is idle, and nothing happens when it is not.
            if (egg.IsReadyToHatch)
            {
                refresh();
            }
            else if (IsIdle)
            {
                start_countdown();
            }
        }
    }

    private void on_egg_incubation_listener(Egg egg)
    {
        refresh();
    }

    private void on_egg_ready_to_hatch_listener(Egg egg)
    {
        refresh();
    }

    private void on_scrollable_drag_started_listener()
    {
        // Any drag of the map dismisses the menu.
        dismiss();
    }

    private void on_widget_map_egg_show_listener(WidgetMapEgg widget)
    {
        // Dismisses when an egg widget for a different habitat is shown.
        if (!(widget == null) && Egg != null && widget.HabitatType != Egg.HabitatType)
        {
            dismiss();
        }
    }

    private void on_widget_map_habitat_info_click_listener(Egg egg)
    {
        if (egg != null && egg == Egg)
        {
            refresh();
        }
    }

    private void on_widget_map_socket_egg_click_listener(WidgetMapSocketEgg widget)
    {
        // A null widget or a widget for another egg is ignored.
        Egg egg = (widget != null) ? widget.Egg : null;
        if (egg != null && egg == Egg)
        {
            refresh();
        }
    }
}

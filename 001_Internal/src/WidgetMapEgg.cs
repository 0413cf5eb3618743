/*
 * Egg popup for a habitat's egg socket. It shows either the egg in the socket or a preview egg,
 * which is one passed to populate or the egg currently dragged in egg mode. refresh chooses which
 * egg to show, fills the category, animal and egg info widgets and the timer labels, then switches
 * the displays on or off. Egg events are filtered by habitat: acceleration plays a countdown,
 * incubation refreshes, and ready-to-hatch dismisses. A static show event makes popups of other
 * habitats dismiss.
 */
using System;
using UnityEngine;

public class WidgetMapEgg : WidgetMap
{
  [SerializeField, HideInInspector] private Transform m_transform_tweens = null;
  [SerializeField, HideInInspector] private WidgetAnimalCategory[] m_widgets_animal_category = null;
  [SerializeField, HideInInspector] private WidgetAnimalInfo[] m_widgets_animal_info = null;
  [SerializeField, HideInInspector] private WidgetEggInfo[] m_widgets_egg_info = null;

  [SerializeField]                  protected GameObject m_display_background = null;
  [SerializeField]                  protected GameObject m_display_base_types = null;
  [SerializeField]                  protected GameObject m_display_cutout = null;
  [SerializeField]                  protected GameObject m_display_nest = null;
  [SerializeField]                  protected GameObject m_display_preview = null;
  [SerializeField]                  protected GameObject m_display_ready_to_hatch = null;
  [SerializeField]                  protected GameObject m_display_unknown = null;
  [SerializeField]                  protected WidgetAnimalInfo m_widget_animal_info = null;
  
  [SerializeField]                  protected UILabel[] m_labels_timer = null;

  protected bool m_is_cutout_visible = true;
  /// <summary>
  /// Set by populate and cleared at dismiss start. While set, refresh uses it ahead of the dragged
  /// egg and the socket's egg.
  /// </summary>
  private Egg m_preview_egg = null;

  public static event Action<WidgetMapEgg> on_widget_map_egg_dismiss_event;
  public static event Action<WidgetMapEgg> on_widget_map_egg_show_event;

  public Transform TransformNest { get { return m_display_nest != null ? m_display_nest.transform : null; } }

  /// <summary>
  /// Clicks dismiss only while IsIdle and are otherwise ignored.
  /// </summary>
  public override void on_click()
  {
    if (IsIdle)
      dismiss();
  }

  public void on_dismiss_click()
  {
    if (IsIdle)
      dismiss();
  }

  /// <summary>
  /// Parents the popup to the socket's transform, or to null without a socket. Tweens are reset and
  /// stopped before refresh.
  /// </summary>
  public virtual void populate(WidgetMapSocketEgg socket, Egg egg = null)
  {
    populate(socket, Direction.Invalid, socket != null ? socket.transform : null);
    
    m_preview_egg = egg;
    
    UIHelper.reset(m_tweens_dismiss, true);
    UIHelper.reset(m_tweens_show, true);
    stop_tweens();

    refresh();
  }

  /// <summary>
  /// The shown egg is chosen in order: preview egg, then WidgetEgg.CurrentEgg, then the socket's
  /// Egg. display_egg means the socket holds an egg, and display_preview means there is a preview
  /// egg or ScreenMap is in egg mode.
  /// </summary>
  public override void refresh()
  {
    base.refresh();

    Egg egg = m_preview_egg ?? WidgetEgg.CurrentEgg;
    bool display_egg = Egg != null;
    bool display_preview = m_preview_egg != null || ScreenMap.IsEggMode;

    if (egg == null)
      egg = Egg ?? WidgetEgg.CurrentEgg;

    AnimalCategory[] animal_categories = HabitatManager.get_animal_categories(HabitatType);

    for (int i = 0; i < m_widgets_animal_category.Length; ++i)
      m_widgets_animal_category[i].populate(animal_categories);

    // Only an egg whose HabitatType is Invalid gets a single representative animal, chosen by
    // get_animal_definition.
    if (m_widget_animal_info != null && egg != null && egg.HabitatType == HabitatType.Invalid)
    {
      AnimalDefinition definition = get_animal_definition(egg);

      m_widget_animal_info.populate(definition, false);
    }

    // The loop is skipped when there is no egg. Otherwise info widget i shows egg.AnimalTypes
    // entry i via value_or_default.
    for (int i = 0; egg != null && i < m_widgets_animal_info.Length; ++i)
    {
      WidgetAnimalInfo widget_info = m_widgets_animal_info[i];
      AnimalType animal_type = egg.AnimalTypes.value_or_default(i);

      if (widget_info.AnimalType != animal_type)
        widget_info.populate(animal_type, false);
      else
        widget_info.refresh();
    }

    for (int i = 0; i < m_widgets_egg_info.Length; ++i)
    {
      WidgetEggInfo widget_info = m_widgets_egg_info[i];

      if (widget_info.Egg != egg)
        widget_info.populate(egg);
      else
        widget_info.refresh();
    }

    // With no egg the timer shows 0. An incubating egg gets a running timer; any other egg shows
    // its remaining seconds as a fixed value.
    if (egg == null)
      UIHelper.set_timer(m_labels_timer, 0.0);
    else if (egg.IsIncubating)
      start_timer(m_labels_timer, egg.SecondsRemaining);
    else
      UIHelper.set_timer(m_labels_timer, egg.SecondsRemaining);

    // Later lines read the active state of earlier ones, so their order matters. The cutout
    // follows the background, the nest follows the preview, ready-to-hatch needs the cutout off,
    // and unknown shows when the animal info is inactive. Example: socket egg and no preview turns
    // on background and cutout, hides the preview and nest, and so hides ready-to-hatch.
    NGUITools.SetActive(m_display_base_types, display_egg && !display_preview && Egg.IsHybrid && !Egg.AnimalTypes.is_null_empty());
    NGUITools.SetActive(m_display_background, display_egg && !display_preview);
    NGUITools.SetActive(m_display_cutout, m_display_background.is_active());
    NGUITools.SetActive(m_display_preview, !display_egg && display_preview);
    NGUITools.SetActive(m_display_nest, m_display_preview.is_active());
    NGUITools.SetActive(m_display_ready_to_hatch, display_egg && Egg.IsReadyToHatch && !m_display_cutout.is_active());
    NGUITools.SetActive(m_display_unknown, !m_widget_animal_info.is_active());
  }

  /// <summary>
  /// Does nothing without a cutout display. Background and cutout are switched together.
  /// </summary>
  public void toggle_cutout(bool is_visible)
  {
    if (m_display_cutout == null)
      return;

    NGUITools.SetActive(m_display_background, is_visible);
    NGUITools.SetActive(m_display_cutout, is_visible);

    m_is_cutout_visible = is_visible;

    // Fix for RT-1319.  Scale should be set to one when the cutout is enabled.
    m_display_cutout.transform.localScale = Vector3.one;
  }

  protected override void add_listeners()
  {
    base.add_listeners();

    Egg.on_egg_accelerated_event += on_egg_accelerated_listener;
    Egg.on_egg_incubation_event += on_egg_incubation_listener;
    EggManager.on_egg_ready_to_hatch_event += on_egg_ready_to_hatch_listener;
    ScreenMap.on_scrollable_drag_started_event += on_scrollable_drag_started_listener;
    WidgetEggMenu.on_widget_egg_menu_dismiss_event += on_widget_egg_menu_dismiss_listener;
    on_widget_map_egg_show_event += on_widget_map_egg_show_listener;
    WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event += on_widget_map_habitat_info_click_listener;
    WidgetMapSocketEgg.on_widget_map_socket_egg_click_event += on_widget_map_socket_egg_click_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();

    Egg.on_egg_accelerated_event -= on_egg_accelerated_listener;
    Egg.on_egg_incubation_event -= on_egg_incubation_listener;
    EggManager.on_egg_ready_to_hatch_event -= on_egg_ready_to_hatch_listener;
    ScreenMap.on_scrollable_drag_started_event -= on_scrollable_drag_started_listener;
    WidgetEggMenu.on_widget_egg_menu_dismiss_event -= on_widget_egg_menu_dismiss_listener;
    on_widget_map_egg_show_event -= on_widget_map_egg_show_listener;
    WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event -= on_widget_map_habitat_info_click_listener;
    WidgetMapSocketEgg.on_widget_map_socket_egg_click_event -= on_widget_map_socket_egg_click_listener;
  }
  
  /// <summary>
  /// Timer labels always read the socket's egg, not a preview egg.
  /// </summary>
  protected override double get_timer_seconds(UILabel label)
  {
    return Egg != null ? Egg.SecondsRemaining : 0.0;
  }

  /// <summary>
  /// The preview egg is cleared so the next refresh falls back to the dragged or socket egg.
  /// </summary>
  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();
    
    m_preview_egg = null;

    if (on_widget_map_egg_dismiss_event != null)
      on_widget_map_egg_dismiss_event(this);
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    
    if (on_widget_map_egg_show_event != null)
      on_widget_map_egg_show_event(this);
  }
  
  /// <summary>
  /// Below 0.1 scale (or when skipped), the cutout is zeroed along with the tween transform so it
  /// cannot linger.
  /// </summary>
  protected override float play_tweens_dismiss(bool is_skipped)
  {
    if (is_skipped || m_transform_tweens != null && m_transform_tweens.localScale.x < 0.1f)
    {
      m_transform_tweens.set_local_scale(Vector3.zero);
      m_display_cutout.set_local_scale(Vector3.zero);
      return 0f;
    }

    return base.play_tweens_dismiss(is_skipped);
  }

  /// <summary>
  /// Above 0.9 scale (or when skipped), both the cutout and the tween transform snap to full size
  /// and the duration is 0.
  /// </summary>
  protected override float play_tweens_show(bool is_skipped)
  {
    if (is_skipped || m_transform_tweens != null && m_transform_tweens.localScale.x > 0.9f)
    {
      m_display_cutout.set_local_scale(Vector3.one);
      m_transform_tweens.set_local_scale(Vector3.one);
      return 0f;
    }

    return base.play_tweens_show(is_skipped);
  }
  
  /// <summary>
  /// Folds the candidates pairwise starting from the first, falling back to Invalid. For [A, B, C]
  /// the result is pick(pick(A, B), C).
  /// </summary>
  private AnimalDefinition get_animal_definition(Egg egg)
  {
    AnimalType[] animal_types = EggManager.get_candidate_animal_types(egg, HabitatType);

    AnimalType animal_type = animal_types.first_enum(AnimalType.Invalid);

    for (int i = 1; i < animal_types.Length; ++i)
      animal_type = pick_animal_type(animal_type, animal_types[i]);

    return AnimalManager.get_definition(animal_type);
  }

  /// <summary>
  /// Invalid always loses. A never-acquired type beats an acquired one. If neither was acquired,
  /// the higher rarity value wins. If both were, a type in AnimalCategoryFirst wins, then the
  /// higher rarity. Equal rarity is a 50/50 random pick, so repeated refreshes can differ. Example:
  /// a acquired 0 times and b 3 times gives a.
  /// </summary>
  private AnimalType pick_animal_type(AnimalType a, AnimalType b)
  {
    if (a == AnimalType.Invalid)
      return b;

    if (b == AnimalType.Invalid)
      return a;

    int num_a = Statistics.get_num_acquired(a);
    int num_b = Statistics.get_num_acquired(b);

    if (num_a == 0 && num_b > 0)
      return a;

    if (num_a > 0 && num_b == 0)
      return b;

    Rarity rarity_a = AnimalManager.get_rarity(a);
    Rarity rarity_b = AnimalManager.get_rarity(b);

    if (num_a == 0 && num_b == 0)
    {
      if (rarity_a == rarity_b)
        return UnityEngine.Random.value < 0.5f ? a : b;

      return (int)rarity_a > (int)rarity_b ? a : b; 
    }

    AnimalCategory animal_category_first = AnimalManager.AnimalCategoryFirst;
    bool is_first_a = a.get_animal_category() == animal_category_first;
    bool is_first_b = b.get_animal_category() == animal_category_first;

    if (is_first_a && !is_first_b)
      return a;

    if (!is_first_a && is_first_b)
      return b;

    if (rarity_a == rarity_b)
      return UnityEngine.Random.value < 0.5f ? a : b;

    return (int)rarity_a > (int)rarity_b ? a : b; 
  }

  /// <summary>
  /// The labels move from seconds_remaining to the egg's current remaining time, with refresh as
  /// the final callback. For a video acceleration the start adds EGG_VIDEO_ACCELERATION_SECONDS:
  /// 600 remaining plus 300 counts from 900 down to 600.
  /// </summary>
  private void start_countdown()
  {
    Egg egg = Egg;

    if (egg == null)
      return;

    double seconds_remaining = egg.SecondsRemaining;
    bool is_watching_video = egg.AccelerationType == AccelerationType.Video;

    if (is_watching_video)
      seconds_remaining += ABVariables.EGG_VIDEO_ACCELERATION_SECONDS;

    UIHelper.increment_timer(m_labels_timer, seconds_remaining, egg.SecondsRemaining, 5f,true, refresh);
  }

  /// <summary>
  /// Only eggs of this habitat count. A ready egg just refreshes, and otherwise the countdown plays
  /// only while idle.
  /// </summary>
  private void on_egg_accelerated_listener(Egg egg)
  {
    if (egg == null || egg.HabitatType != HabitatType)
      return;

    if (egg.IsReadyToHatch)
      refresh();
    else if (IsIdle)
      start_countdown();
  }

  private void on_egg_incubation_listener(Egg egg)
  {
    if (egg == null || egg.HabitatType != HabitatType)
      return;

    refresh();
  }
  
  private void on_egg_ready_to_hatch_listener(Egg egg)
  {
    if (egg == null || egg.HabitatType != HabitatType)
      return;

    dismiss();
  }

  private void on_scrollable_drag_started_listener()
  {
    dismiss();
  }

  private void on_widget_egg_menu_dismiss_listener(WidgetEggMenu widget)
  {
    dismiss();
  }

  /// <summary>
  /// Popups of the same habitat, including this one, stay open; all others dismiss.
  /// </summary>
  private void on_widget_map_egg_show_listener(WidgetMapEgg widget)
  {
    if (widget == null)
      return;

    if (widget.HabitatType != HabitatType)
      dismiss();
  }

  /// <summary>
  /// Refreshes only when the clicked egg is this socket's egg.
  /// </summary>
  private void on_widget_map_habitat_info_click_listener(Egg egg)
  {
    if (egg == null || egg != Egg)
      return;
    
    refresh();
  }

  /// <summary>
  /// Refreshes only when the clicked socket holds this popup's egg.
  /// </summary>
  private void on_widget_map_socket_egg_click_listener(WidgetMapSocketEgg widget)
  {
    Egg egg = widget != null ? widget.Egg : null;

    if (egg == null || egg != Egg)
      return;

    refresh();
  }
}

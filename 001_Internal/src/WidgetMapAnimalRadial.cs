/*
 * Radial action menu for a chosen map animal, with basket, collection, donate, info and dismiss
 * buttons. Showing turns on the background, moves the world animal to the MapFocus layer, fills
 * the info widget and raises a static show event. Every other open radial answers that event by
 * dismissing. Board box creation, feed or move mode, tutorials, candy or egg drags and hints also
 * dismiss it. Update keeps the menu inside a horizontal screen margin.
 */
using System;
using UnityEngine;

public class WidgetMapAnimalRadial : WidgetMap
{
  [SerializeField] private UIButton m_button_collection = null;
  [SerializeField] private GameObject m_display_background = null;
  /// <summary>
  /// Fraction of the screen width kept clear on each side. With 0.1 on a 1000-pixel screen, the
  /// menu's x is kept between 100 and 900.
  /// </summary>
  [SerializeField] private float m_screen_padding;
  [SerializeField] private WidgetAnimalInfo m_widget_animal_info = null;

  /// <summary>
  /// Static, so every instance raises and hears the same events.
  /// </summary>
  public static event Action<WidgetMapAnimalRadial> on_widget_map_animal_radial_dismiss_event;
  public static event Action<WidgetMapAnimalRadial> on_widget_map_animal_radial_show_event;

  /// <summary>
  /// Sends the animal to the bottom HUD basket with its habitat type, then dismisses even if there
  /// is no animal.
  /// </summary>
  public void on_basket_click()
  {
    if (Animal != null)
    {
      HabitatType habitat_type = Animal.HabitatType;

      HUD.Bottom.add_to_basket(Animal, habitat_type);
    }

    dismiss();
  }

  /// <summary>
  /// The menu dismisses before the confirmation popup opens. Confirming runs
  /// remove_animal_from_habitat, and the message names the animal by DisplayName.
  /// </summary>
  public void on_collection_click()
  {
    dismiss();

    if (Animal == null)
      return;

    Action delegate_confirm = remove_animal_from_habitat;
    string message = Localization.Format("DESCRIPTION_REMOVE_ANIMAL_00", Animal.DisplayName);
    string message_details = Localization.Get("DESCRIPTION_REMOVE_ANIMAL_01");
    string title = Localization.Get("TITLE_REMOVE_ANIMAL");

    PopupManager.show<PopupConfirmation>(title, message, message_details, delegate_confirm, UISource.ToastTournamentTimer);
  }

  public void on_dismiss_click()
  {
    dismiss();
  }

  public void on_donate_click()
  {
    PopupManager.show<PopupAnimalDonate>(Animal, UISource.WidgetMapAnimalRadialButtonDonate);

    dismiss();
  }

  public void on_info_click()
  {
    ScreenManager.show<ScreenAnimalInfo>(Animal, UISource.WidgetMapAnimalRadialButtonInfo);

    dismiss();
  }

  /// <summary>
  /// The collection button's availability follows AnimalManager.is_stashing_unlocked for the
  /// current animal.
  /// </summary>
  public override void refresh()
  {
    base.refresh();

    m_button_collection.IsAvailable = AnimalManager.is_stashing_unlocked(Animal);
  }

  /// <summary>
  /// Apart from the radial show event, every handler added here only dismisses the menu.
  /// </summary>
  protected override void add_listeners()
  {
    base.add_listeners();

    BoardManager.on_candy_box_created_event += on_candy_box_created_listener;
    BoardManager.on_egg_box_created_event += on_egg_box_created_listener;
    ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
    ScreenMap.on_screen_map_move_mode_event += on_screen_map_move_mode_listener;
    TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
    WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
    WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
    WidgetHint.on_widget_hint_show_event += on_widget_hint_show_listener;
    on_widget_map_animal_radial_show_event += on_widget_map_animal_radial_show_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();

    BoardManager.on_candy_box_created_event -= on_candy_box_created_listener;
    BoardManager.on_egg_box_created_event -= on_egg_box_created_listener;
    ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
    ScreenMap.on_screen_map_move_mode_event -= on_screen_map_move_mode_listener;
    TutorialBase.on_tutorial_show_event -= on_tutorial_show_listener;
    WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
    WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
    WidgetHint.on_widget_hint_show_event -= on_widget_hint_show_listener;
    on_widget_map_animal_radial_show_event -= on_widget_map_animal_radial_show_listener;
  }

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();

    NGUITools.SetActive(m_display_background, false);

    if (on_widget_map_animal_radial_dismiss_event != null)
      on_widget_map_animal_radial_dismiss_event(this);
  }

  /// <summary>
  /// Dismisses at once when there is no animal or world object to focus. Otherwise the show event
  /// goes out last, after the menu is set up.
  /// </summary>
  protected override void on_show_start()
  {
    base.on_show_start();

    if (Animal == null || WorldObjectAnimal == null)
    {
      dismiss();
      return;
    }

    NGUITools.SetActive(m_display_background, true);
    NGUITools.SetLayer(WorldObjectAnimal, LayerDefinitions.MapFocus);

    m_widget_animal_info.populate(Animal);

    if (on_widget_map_animal_radial_show_event != null)
      on_widget_map_animal_radial_show_event(this);
  }

  /// <summary>
  /// Does nothing if the animal has already left its habitat, for example when it was removed after
  /// the popup opened.
  /// </summary>
  private void remove_animal_from_habitat()
  {
    if (Animal == null || !Animal.IsInHabitat)
      return;

    HabitatManager.remove_animal(Animal);
  }

  private void on_candy_box_created_listener(BoardSocket socket, CandyBox candy_box)
  {
    dismiss();
  }

  private void on_egg_box_created_listener(BoardSocket socket, EggBox egg_box)
  {
    dismiss();
  }

  private void on_screen_map_feed_mode_listener(bool is_feed_mode)
  {
    dismiss();
  }

  private void on_screen_map_move_mode_listener(bool is_move_mode)
  {
    dismiss();
  }

  private void on_tutorial_show_listener(TutorialBase tutorial)
  {
    dismiss();
  }

  private void on_widget_candy_drag_drop_start_listener(WidgetCandy widget)
  {
    dismiss();
  }

  private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget)
  {
    dismiss();
  }

  private void on_widget_hint_show_listener(WidgetHint widget)
  {
    dismiss();
  }

  /// <summary>
  /// This instance is also subscribed to its own static event, so it dismisses only when a
  /// different radial shows.
  /// </summary>
  private void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
  {
    if (widget != this)
      dismiss();
  }

  /// <summary>
  /// The screen-width check guards the division. Example: width 1000 and padding 0.1, with the menu
  /// at screen x 50. The percentage is 0.05, below 0.1, so the menu moves to screen x 100 at the
  /// same y.
  /// </summary>
  protected override void Update()
  {
    base.Update();

    float screen_width = Screen.width;

    if (screen_width <= 0)
      return;

    Vector3 position = UIManager.Camera2D.WorldToScreenPoint(transform.position);
    float x_percentage = position.x / screen_width;

    if (x_percentage < m_screen_padding)
      transform.position = UIManager.Camera2D.ScreenToWorldPoint(new Vector3(Screen.width * m_screen_padding, position.y));
    else if (x_percentage > 1f - m_screen_padding)
      transform.position = UIManager.Camera2D.ScreenToWorldPoint(new Vector3(Screen.width - Screen.width * m_screen_padding, position.y));
  }
}

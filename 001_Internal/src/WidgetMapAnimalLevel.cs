/*
 * Shows the level of a socket's animal through a WidgetAnimalLevel. It grows or shrinks when
 * ScreenMap enters or leaves feed mode. The feed panel calls show_level_preview and refresh on it
 * while a candy hovers over the animal.
 */
using UnityEngine;

public class WidgetMapAnimalLevel : WidgetMap
{
  [SerializeField] private WidgetAnimalLevel m_widget_animal_level = null;
  [SerializeField] private UITweener m_tween_dismiss = null;
  [SerializeField] private UITweener m_tween_enlarge = null;
  [SerializeField] private UITweener m_tween_shrink  = null;
  [SerializeField] private UITweener m_tween_show    = null;

  /// <summary>
  /// Hides the widget when the socket has no animal. Otherwise it binds the level widget and
  /// refreshes.
  /// </summary>
  public void populate(WidgetMapSocketAnimal socket, Direction direction = Direction.Invalid)
  {
    populate(socket, direction, null);

    if (Animal == null)
    {
      NGUITools.SetActive(this, false);
      return;
    }

    m_widget_animal_level.populate(Animal);

    refresh();
  }

  /// <summary>
  /// Repopulates the level widget only when its bound animal differs, and otherwise refreshes it.
  /// </summary>
  public override void refresh()
  {
    base.refresh();

    if (Animal == null)
      return;

    if (m_widget_animal_level.Animal != Animal)
      m_widget_animal_level.populate(Animal);
    else
      m_widget_animal_level.refresh();
  }

  /// <summary>
  /// Ignored when no animal or level widget is bound. level and is_immediate are passed on
  /// unchanged.
  /// </summary>
  public void show_level_preview(int level, bool is_immediate=false)
  {
    if (Animal == null || m_widget_animal_level == null)
      return;

    m_widget_animal_level.show_level_preview(level, is_immediate);
  }

  protected override void add_listeners()
  {
    base.add_listeners();

    ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();
    
    ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
  }

  /// <summary>
  /// Leaving feed mode always shrinks. In feed mode the widget enlarges when the current candy's
  /// level is at least the animal's level: candy level 3 against animal level 2 enlarges, and level
  /// 1 shrinks. Without a candy the level counts as 0.
  /// </summary>
  private void show_feed_preview(bool is_feed_mode)
  {
    if (!is_feed_mode)
    {
      UIHelper.play(m_tween_shrink);
    }
    else
    {
      Candy candy = WidgetCandy.CurrentCandy;
      int level = candy != null ? candy.get_animal_level(Animal) : 0;

      if (level >= Animal.Level)
        UIHelper.play(m_tween_enlarge);
      else
        UIHelper.play(m_tween_shrink);
    }
  }

  /// <summary>
  /// Both scale tweens are disabled before one is started, so a still-running opposite tween cannot
  /// keep animating.
  /// </summary>
  private void on_screen_map_feed_mode_listener(bool is_feed_mode)
  {
    m_tween_enlarge.enabled = m_tween_shrink.enabled = false;

    show_feed_preview(is_feed_mode);
  }

  protected override void stop_tweens()
  {
    base.stop_tweens();

    UIHelper.stop(m_tween_dismiss);
    UIHelper.stop(m_tween_show);
  }

  /// <summary>
  /// Plays the shrink tween each time the widget is enabled.
  /// </summary>
  protected override void OnEnable()
  {
    base.OnEnable();

    UIHelper.play(m_tween_shrink, true, false);
  }
}

/*
 * Shows a feed panel for the animal in a WidgetMapSocketAnimal while a candy is dragged over the
 * map. show_feed_preview starts a coroutine that checks every frame whether the current candy
 * overlaps m_collider. On entering it shows a level preview on this panel and on the
 * WidgetMapAnimalLevel, and enlarges the world animal. On leaving it undoes that. When a drag ends
 * over the panel, the drop listener checks the candy and calls consume_candy. A successful feed
 * sets m_is_fade_out, so the next dismiss plays the alpha tweens instead of the base dismiss
 * tweens.
 */
using UnityEngine;

public class WidgetMapAnimalFeed : WidgetMap
{
  private const float DISMISS_DELAY = 2f;

  /// <summary>
  /// Its local scale tells the show and dismiss overrides whether the panel already counts as
  /// hidden (x below 0.1) or shown (x above 0.9).
  /// </summary>
  [SerializeField, HideInInspector] private Transform m_transform_tweens = null;
  [SerializeField, HideInInspector] private UIWidget m_widget_tweens = null;
  [SerializeField]                  private BoxCollider2D m_collider = null;
  [SerializeField]                  private GameObject m_display_candy_invalid = null;
  [SerializeField]                  private GameObject m_display_level_up = null;
  [SerializeField]                  private Transform m_flyoff_origin = null;
  [SerializeField]                  private RenderQueueTarget m_render_target = null;
  [SerializeField]                  private WidgetAnimalInfo m_widget_animal_info = null;

  [SerializeField] private TweenAlpha[] m_tweens_alpha = null;

  /// <summary>
  /// Handle of the running feed_coroutine, passed by ref to TimeHelper.start_coroutine. It is
  /// cleared when the loop ends or when all coroutines are stopped.
  /// </summary>
  private Coroutine m_coroutine_feed = null;
  /// <summary>
  /// Set only after Animal.feed succeeds, read and cleared by the next play_tweens_dismiss, and
  /// reset in OnEnable.
  /// </summary>
  private bool m_is_fade_out = false;

  public RenderQueueTarget RenderTarget { get { return m_render_target; } }

  /// <summary>
  /// Coroutines stopped from outside never reach the line that clears the handle, so it is cleared
  /// here.
  /// </summary>
  public override void on_stop_all_coroutines()
  {
    base.on_stop_all_coroutines();

    m_coroutine_feed = null;
  }

  /// <summary>
  /// Binds the socket with no direction and hides the whole widget if the socket has no animal.
  /// Otherwise it hides both status displays and resets all three tween groups before refresh
  /// applies the current state.
  /// </summary>
  public void populate(WidgetMapSocketAnimal socket)
  {
    populate(socket, Direction.Invalid);

    if (Animal == null)
    {
      NGUITools.SetActive(this, false);
      return;
    }

    NGUITools.SetActive(m_display_candy_invalid, false);
    NGUITools.SetActive(m_display_level_up, false);

    m_widget_animal_info.populate(Animal);

    UIHelper.reset(m_tweens_alpha, true);
    UIHelper.reset(m_tweens_dismiss, true);
    UIHelper.reset(m_tweens_show, true);

    refresh();
  }

  /// <summary>
  /// Repopulates the info widget only when it holds a different animal and otherwise just refreshes
  /// it. refresh_displays may then dismiss the panel if the world object is gone.
  /// </summary>
  public override void refresh()
  {
    base.refresh();

    if (Animal == null)
      return;

    if (m_widget_animal_info.Animal != Animal)
      m_widget_animal_info.populate(Animal);
    else
      m_widget_animal_info.refresh();

    refresh_displays();
  }

  /// <summary>
  /// Does nothing unless a candy is currently selected. A running preview coroutine is handed to
  /// TimeHelper together with the stored handle.
  /// </summary>
  public void show_feed_preview()
  {
    if (WidgetCandy.CurrentCandy == null)
      return;
    
    TimeHelper.start_coroutine(this, feed_coroutine(), ref m_coroutine_feed);
  }

  protected override void add_listeners()
  {
    base.add_listeners();

    WidgetCandy.on_widget_candy_drag_drop_end_event += on_candy_drag_drop_end_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();

    WidgetCandy.on_widget_candy_drag_drop_end_event -= on_candy_drag_drop_end_listener;
  }

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();

    if (WorldObjectAnimal != null)
      WorldObjectAnimal.shrink();
  }

  /// <summary>
  /// Two early exits. If skipped or the scale is already below 0.1, the scale snaps to zero and the
  /// duration is 0. After a feed, the alpha tweens play once and the flag is cleared, so later
  /// dismisses use the base tweens again.
  /// </summary>
  protected override float play_tweens_dismiss(bool is_skipped)
  {
      if (is_skipped || m_transform_tweens != null && m_transform_tweens.localScale.x < 0.1f)
      {
        m_transform_tweens.localScale = Vector3.zero;
        return 0f;
      }

      if (m_is_fade_out)
      {
          m_is_fade_out = false;
          return UIHelper.play(m_tweens_alpha, true);
      }
      else
          return base.play_tweens_dismiss(is_skipped);
  }

  /// <summary>
  /// Alpha is forced to 1 before any show. A scale above 0.9 (or a skip) snaps to full size and
  /// returns 0; otherwise the show tweens' duration is returned.
  /// </summary>
  protected override float play_tweens_show(bool is_skipped)
  {
    m_widget_tweens.alpha = 1f;

    if (is_skipped || m_transform_tweens.localScale.x > 0.9f)
    {
      m_transform_tweens.localScale = Vector3.one;
    }
    else
    {
      return UIHelper.play(m_tweens_show, true);
    }

    return 0f;
  }

  /// <summary>
  /// The base class stops its own tweens; the alpha tweens belong only to this class, so they are
  /// disabled here.
  /// </summary>
  protected override void stop_tweens()
  {
    base.stop_tweens();

    GameHelper.set_enabled(m_tweens_alpha, false);
  }

  /// <summary>
  /// The world animal is shrunk first, undoing the preview enlarge even when the candy is then
  /// rejected. A candy giving level 0 or less shows a flyoff message instead of feeding. Only a
  /// successful Animal.feed leads to the fade-out dismiss.
  /// </summary>
  private void consume_candy(Candy candy)
  {
    if (Animal == null)
      return;

    if (WorldObjectAnimal != null)
      WorldObjectAnimal.shrink();

    if (!BoardManager.is_consumable(candy))
      return;

    if (candy.get_animal_level(Animal) <= 0)
    {
      show_flyoff_text(Localization.Get("LABEL_LOW_LEVEL_CANDY"), m_flyoff_origin);
      return;
    }

    int level_current = Animal.Level;

    if (!Animal.feed(candy))
      return;

    m_is_fade_out = true;
    
    dismiss();
  }

  private void fade_out()
  {
    float delay = UIHelper.play(m_tweens_alpha, true);

    wait_to_dismiss(delay);
  }

  private bool is_intersecting(WidgetCandy widget_candy)
  {
    return UIHelper.contains_2D(m_collider, widget_candy);
  }

  /// <summary>
  /// Dismisses when the animal or its world object is missing. Otherwise it hides the level-up
  /// display and draws the world object in front through this widget's RenderQueueTarget.
  /// </summary>
  private void refresh_displays()
  {
    if (Animal == null || WorldObjectAnimal == null)
    {
      dismiss();
      return;
    }

    NGUITools.SetActive(m_display_level_up, false);

    WorldObjectAnimal.set_render_target(RenderTarget, QueuePosition.Front);
  }

  /// <summary>
  /// The candy level is read once when the coroutine starts and does not change while it runs. Only
  /// one of the invalid display and the info widget is shown: level 0 or less shows the invalid
  /// display.
  /// </summary>
  private System.Collections.IEnumerator feed_coroutine()
  {
    WidgetMapAnimalLevel widget_level = get_widget_animal_level();
    WorldObjectAnimal world_obect = WorldObjectAnimal;
    Candy candy = WidgetCandy.Current != null ? WidgetCandy.Current.Candy : null;
    int level = candy != null ? candy.get_animal_level(Animal) : 0;
    bool is_over = false;
    
    NGUITools.SetActive(m_display_candy_invalid, level <= 0);
    NGUITools.SetActive(m_widget_animal_info, level > 0);

    // is_over makes each transition fire once. If the candy enters, the preview shows and the
    // animal enlarges; while it stays, nothing happens; when it leaves, the widgets refresh and
    // the animal shrinks. The loop ends only when a captured reference becomes null or the
    // coroutine is stopped.
    while (world_obect != null && widget_level != null)
    {
      yield return null;

      bool is_intersect = is_intersecting(WidgetCandy.Current);

      if (is_intersect && !is_over && level > 0)
      {
        m_widget_animal_info.show_level_preview(level);
        widget_level.show_level_preview(level);
        world_obect.enlarge();
        is_over = true;
      }
      else if (!is_intersect && is_over)
      {
        m_widget_animal_info.refresh();
        widget_level.refresh();
        world_obect.shrink();
        is_over = false;
      }
    }
    
    m_coroutine_feed = null;
  }

  /// <summary>
  /// The drop feeds only if the widget was still dragging, holds a candy, and was released above
  /// ScreenMap.TopOfBoard. The animal's habitat must also be unlocked and the drop must overlap the
  /// collider.
  /// </summary>
  private void on_candy_drag_drop_end_listener(WidgetCandy widget_candy)
  {
    if (widget_candy == null || widget_candy.State != WidgetBoardObjectState.Dragging)
      return;

    Candy candy = widget_candy.Candy;

    if (candy == null)
      return;

    if (widget_candy.WorldToScreen.y <= ScreenMap.TopOfBoard)
      return;

    if (!HabitatManager.is_unlocked(Animal.HabitatType))
      return;

    if (!is_intersecting(widget_candy))
      return;

    consume_candy(candy);
  }

  private void on_number_format_change()
  {
    refresh();
  }

  /// <summary>
  /// Resets the fade-out flag so a reused widget does not fade on its first ordinary dismiss.
  /// </summary>
  protected override void OnEnable()
  {
    base.OnEnable();

    m_is_fade_out = false;
  }
}

/*
 * Base for tutorials that teach feeding an animal by dragging a candy from the board onto it. On
 * show, subclasses supply the animal and candy, and the candy's normal board actions are locked
 * until dismissal lifts them. Once the interaction is positioned, world_object_coroutine loads the
 * animal into the info widget, places it over the animal's spot on the map, hides the map animal
 * and plays a prompt tween from the candy toward the animal. While a candy is dragged,
 * feed_coroutine enlarges or shrinks the animal as the candy passes over it; on drop the animal is
 * fed if the candy landed on it, otherwise the prompt replays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialFeed : TutorialInteractionHighlight
{
    #region Inspector

#pragma warning disable 0649

    [SerializeField]
    protected WidgetAnimalInfo m_widget_animal_info;

    [SerializeField]
    protected TweenPosition m_tween_position;

    [SerializeField]
    protected UITweener[] m_tweens_prompt;

#pragma warning restore 0649

    #endregion
    #region Fields

    /// <summary>
    /// Set on show from get_animal; a null result dismisses the step before a candy is fetched.
    /// </summary>
    protected Animal m_animal;

    /// <summary>
    /// Set on show from get_candy and cleared on dismiss.
    /// </summary>
    protected Candy m_candy;

    /// <summary>
    /// Transform of the map animal that the tutorial copy is aligned to.
    /// </summary>
    Transform m_animal_origin;

    /// <summary>
    /// Handle of the hover-tracking coroutine, alive only between drag start and drag end.
    /// </summary>
    Coroutine m_coroutine_feed;

    /// <summary>
    /// Cleared by world_object_coroutine on each of its exit paths and by on_stop_all_coroutines.
    /// </summary>
    Coroutine m_coroutine_world_object;

    /// <summary>
    /// Socket whose map animal is hidden while the tutorial copy is shown; on dismiss its animal is
    /// shown again in idle.
    /// </summary>
    WidgetMapSocketAnimal m_widget_map_socket_animal;

    WorldObjectAnimal m_world_object_animal;

    #endregion
    #region Protocols

    #region CoroutineTarget

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // Clears the handle after all coroutines stop, so the field does not keep pointing at a
        // stopped coroutine.
        m_coroutine_world_object = null;
    }

    #endregion
    #region TutorialInteractionHighlight

    protected override void add_listeners()
    {
        base.add_listeners();
        WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
        WidgetCandy.on_widget_candy_drag_drop_end_event += on_widget_candy_drag_drop_end_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
        WidgetCandy.on_widget_candy_drag_drop_end_event -= on_widget_candy_drag_drop_end_listener;
    }

    protected override Transform get_widget_transform()
    {
        var widget = HUD.Bottom.get_widget_candy(m_candy);
        if (widget == null) return null;
        return widget.transform;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // The prompt tween stays hidden until play_tween_prompt activates it.
        NGUITools.SetActive(m_tween_position, false);

        m_animal = get_animal();
        if (m_animal == null)
            dismiss(UISource.NullReference);
        else
        {
            m_candy = get_candy();
            if (m_candy == null)
                dismiss(UISource.NullReference);
            else
            {
                // Locks the candy's board actions for the tutorial; on_dismiss_start lifts them
                // with clear_restrictions if the candy is still on the board.
                m_candy.CanFeed = false;
                m_candy.CanMove = false;
                m_candy.CanMerge = false;
                m_candy.CanSell = false;
            }
        }
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // A candy that has left the board, for example after being fed, skips clear_restrictions.
        if (m_candy != null && m_candy.IsOnBoard)
            m_candy.clear_restrictions();

        // Shows the map animal again that world_object_coroutine hid with dismiss_animal.
        if (m_widget_map_socket_animal != null)
            m_widget_map_socket_animal.show_animal(AnimationType.Idle);

        m_candy = null;
        m_widget_map_socket_animal = null;
    }

    protected override void position_interaction()
    {
        base.position_interaction();
        // Runs after the base positioning, through TimeHelper with the ref handle.
        TimeHelper.start_coroutine(this, world_object_coroutine(), ref m_coroutine_world_object);
    }

    #endregion
    #endregion

    #region Methods

    protected virtual Animal get_animal()
    {
        // Default choice; TutorialFeed_00 overrides it with its cached animal.
        return AnimalManager.get_animal_oldest();
    }

    protected abstract Candy get_candy();

    /// <summary>
    /// Returns false for a null animal or a candy BoardManager says is not consumable; otherwise
    /// returns the result of animal.feed.
    /// </summary>
    bool consume_candy(Animal animal, Candy candy)
    {
        if (animal == null) return false;
        if (!BoardManager.is_consumable(candy)) return false;
        return animal.feed(candy);
    }

    /// <summary>
    /// A drop counts only if the candy widget's center lies inside the world object; the candy is
    /// then fed to m_animal.
    /// </summary>
    bool feed(WorldObjectAnimal world_object, WidgetCandy widget)
    {
        if (world_object == null || widget == null) return false;
        var is_intersecting = world_object.is_intersecting(widget.Center);
        if (!is_intersecting) return false;
        return consume_candy(m_animal, widget.Candy);
    }

    /// <summary>
    /// The prompt runs from the candy's board socket to the animal, preferring the map level widget
    /// when active and falling back to the tutorial world object; when neither exists, to keeps its
    /// previous value.
    /// </summary>
    void play_tween_prompt()
    {
        if (m_tween_position == null) return;
        NGUITools.SetActive(m_tween_position, true);

        var widget_candy = HUD.Bottom.get_widget_board_socket(m_candy);
        if (widget_candy != null)
        {
            m_tween_position.worldSpace = true;
            m_tween_position.from = widget_candy.transform.position;
        }

        WidgetBase widget_animal = m_widget_map_socket_animal != null ? m_widget_map_socket_animal.WidgetMapAnimalLevel : null;
        if (ZooHelper.is_active(widget_animal))
            m_tween_position.to = widget_animal.transform.position;
        else if (m_world_object_animal != null)
            m_tween_position.to = m_world_object_animal.transform.position;

        UIHelper.play(m_tween_position);
        UIHelper.play(m_tweens_prompt);
    }

    /// <summary>
    /// is_infinite never turns false, so the loop runs until drag end stops the coroutine. is_over
    /// makes enlarge and shrink fire only on transitions: a candy entering calls enlarge once,
    /// staying calls nothing, leaving calls shrink once.
    /// </summary>
    IEnumerator feed_coroutine()
    {
        var is_over = false;
        var is_infinite = true;
        while (is_infinite)
        {
            yield return null;
            // Frames are skipped until the tutorial world object has been loaded.
            if (m_world_object_animal == null) continue;
            var widget = WidgetCandy.Current;
            var is_intersect = widget != null && m_world_object_animal.is_intersecting(widget.Center);
            if (is_intersect && !is_over)
            {
                m_world_object_animal.enlarge();
                is_over = true;
            }
            else if (!is_intersect && is_over)
            {
                m_world_object_animal.shrink();
                is_over = false;
            }
        }
        m_coroutine_feed = null;
    }

    /// <summary>
    /// Each early exit clears m_coroutine_world_object before yield break, so the handle never
    /// points at a finished coroutine.
    /// </summary>
    IEnumerator world_object_coroutine()
    {
        if (m_candy == null)
        {
            m_coroutine_world_object = null;
            yield break;
        }

        m_widget_animal_info.populate(m_animal);
        // Waits while the widget is loading and has no object yet; if loading ends without one,
        // m_world_object_animal stays null and later code checks for null.
        while (m_widget_animal_info.IsLoading && m_widget_animal_info.WorldObjectAnimal == null)
            yield return null;
        m_world_object_animal = m_widget_animal_info.WorldObjectAnimal;

        var screen = ScreenManager.get<ScreenMap>();
        if (screen == null)
        {
            m_coroutine_world_object = null;
            yield break;
        }

        m_widget_map_socket_animal = screen.get_socket(m_animal);
        if (m_widget_map_socket_animal == null)
        {
            m_coroutine_world_object = null;
            yield break;
        }

        var map_animal = m_widget_map_socket_animal.WorldObjectAnimal;
        if (map_animal == null)
        {
            m_coroutine_world_object = null;
            yield break;
        }

        m_animal_origin = map_animal.transform;
        // Places the tutorial copy at the map animal's screen position before the map animal is
        // hidden, so the swap does not move the animal on screen.
        UIHelper.match_screen_position(m_world_object_animal, m_animal_origin);

        play_tween_prompt();
        m_widget_map_socket_animal.dismiss_animal();

        yield return null;
        NGUITools.SetActive(m_widget_animal_info, true);
        m_coroutine_world_object = null;
    }

    #endregion
    #region Events

    #region WidgetCandy

    void on_widget_candy_drag_drop_start_listener(WidgetCandy widget)
    {
        // Drag start begins hover tracking, switches the animal to FeedWait and hides the prompt
        // while the candy is moving.
        TimeHelper.start_coroutine(this, feed_coroutine(), ref m_coroutine_feed);
        if (m_world_object_animal != null)
            m_world_object_animal.play_animation(AnimationType.FeedWait);
        NGUITools.SetActive(m_tween_position, false);
    }

    void on_widget_candy_drag_drop_end_listener(WidgetCandy widget)
    {
        TimeHelper.stop_coroutine(this, ref m_coroutine_feed);
        if (m_world_object_animal != null)
            m_world_object_animal.play_animation(AnimationType.Idle);

        // A miss replays the prompt and keeps the step up; only a successful feed dismisses it.
        if (!feed(m_world_object_animal, widget))
        {
            play_tween_prompt();
            return;
        }

        dismiss(UISource.Tutorial);
    }

    #endregion
    #endregion
}

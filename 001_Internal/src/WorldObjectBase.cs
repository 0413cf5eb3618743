/*
 * Base for scene objects that mirrors an authored collider into either a 3D BoxCollider or a
 * BoxCollider2D, chosen by the object's current layer, and exposes bounds and edge points read
 * from it. Reparenting flows through set_parent or set_layer into a private set_layer. That method
 * swaps collider types, retries through a deferred call while a destroyed collider is still
 * present, then applies render-queue targets and restores the collider dimensions captured in
 * Awake. The same Awake snapshot of m_transform_scale gives the left facing and its mirrored right
 * facing, used by set_direction and by the enlarge and shrink tweens. Animation playback drives
 * Animator bools from m_animations, optionally after a delay, and brightness fades two shader
 * floats on every child mesh renderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class WorldObjectBase : ResourceBase,
                                        IGameObjectRename
{
    #region Constructors
    protected WorldObjectBase() {}
    #endregion

    #region Properties
    /// <summary>
    /// Bottom centre of the collider bounds, with the 3D collider preferred over the 2D one;
    /// without either it is just the transform position. Example: center (0,3,0) and extents
    /// (1,2,1) give (0,1,0).
    /// </summary>
    public Vector3 Bottom
    {
        get
        {
            Bounds bounds = new Bounds();

            if (m_collider != null)
            {
                bounds = m_collider.bounds;
            }
            else if (m_collider_2D != null)
            {
                bounds = m_collider_2D.bounds;
            }
            else
            {
                return transform.position;
            }

            Vector3 center = bounds.center;

            return new Vector3(center.x,
                               center.y - bounds.extents.y,
                               center.z);
        }
    }

    /// <summary>
    /// Without a collider this falls back to a box at the position sized by m_collider_size, which
    /// stays zero unless Awake found an authored BoxCollider.
    /// </summary>
    public Bounds Bounds
    {
        get
        {
            if (m_collider != null)
            {
                return m_collider.bounds;
            }
            
            if (m_collider_2D != null)
            {
                return m_collider_2D.bounds;
            }

            return new Bounds(transform.position, m_collider_size);
        }
    }

    public Vector3 Center
    {
        get
        {
            if (m_collider != null)
            {
                return m_collider.bounds.center;
            }

            if (m_collider_2D != null)
            {
                return m_collider_2D.bounds.center;
            }

            return transform.position;
        }
    }

    /// <summary>
    /// Full size, not extents; zero when there is no collider, unlike Bounds, which falls back to
    /// the stored size.
    /// </summary>
    public Vector3 ColliderSize
    {
        get
        {
            if (m_collider != null)
            {
                return m_collider.bounds.size;
            }

            if (m_collider_2D != null)
            {
                return m_collider_2D.bounds.size;
            }

            return Vector3.zero;
        }
    }

    /// <summary>
    /// Left edge at mid height: center x minus extents x, so a center x of 4 with extents x of 1.5
    /// gives x 2.5.
    /// </summary>
    public Vector3 Left
    {
        get
        {
            Bounds bounds = new Bounds();

            if (m_collider != null)
            {
                bounds = m_collider.bounds;
            }
            else if (m_collider_2D != null)
            {
                bounds = m_collider_2D.bounds;
            }
            else
            {
                return transform.position;
            }

            Vector3 center = bounds.center;
            
            return new Vector3(center.x - bounds.extents.x,
                               center.y,
                               center.z);
        }
    }

    public Vector3 LocalPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public Transform Parent
    {
        get { return transform.parent; }
        set { transform.parent = value; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// Same as Left, but adds extents x instead of subtracting it.
    /// </summary>
    public Vector3 Right
    {
        get
        {
            Bounds bounds = new Bounds();

            if (m_collider != null)
            {
                bounds = m_collider.bounds;
            }
            else if (m_collider_2D != null)
            {
                bounds = m_collider_2D.bounds;
            }
            else
            {
                return transform.position;
            }

            Vector3 center = bounds.center;

            return new Vector3(center.x + bounds.extents.x,
                               center.y,
                               center.z);
        }
    }

    public Quaternion Rotation
    {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    public Vector3 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    /// <summary>
    /// Top centre: center y plus extents y, with the same fallback to the position when there is no
    /// collider.
    /// </summary>
    public Vector3 Top
    {
        get
        {
            Bounds bounds = new Bounds();

            if (m_collider != null)
            {
                bounds = m_collider.bounds;
            }
            else if (m_collider_2D != null)
            {
                bounds = m_collider_2D.bounds;
            }
            else
            {
                return transform.position;
            }

            Vector3 center = bounds.center;

            return new Vector3(center.x,
                               center.y + bounds.extents.y,
                               center.z);
        }
    }
    #endregion
    
    #region Fields
    private const float BRIGHTEN_DURATION = 0.5f;

    /// <summary>
    /// Either authored or added by set_layer for the Map layer, and destroyed when switching to UI;
    /// the 2D counterpart is only ever created by set_layer.
    /// </summary>
    [HideInInspector, SerializeField]
    protected BoxCollider m_collider = null;
    [HideInInspector, SerializeField]
    protected RenderQueueModifier m_render_queue_modifier = null;

    [SerializeField] protected AnimationDefinition[] m_animations;
    [SerializeField] protected AnimationSoundDefinition[] m_sounds;
    [SerializeField] protected UITweener[] m_tweens_enlarge;
    [SerializeField] protected UITweener[] m_tweens_shrink;
    [SerializeField] protected Transform m_transform_scale = null;
    [SerializeField] protected Animator m_animator = null;

    /// <summary>
    /// Set by wait_to_play_animation, then consumed and reset to Invalid by
    /// on_wait_to_play_animation.
    /// </summary>
    private AnimationType m_animation_type_pending = AnimationType.Invalid;
    /// <summary>
    /// Current fade level from 0 (dim) to 1 (bright); set_brightness only starts a fade when this
    /// sits at the opposite end.
    /// </summary>
    private float m_brightness = 0f;
    private BoxCollider2D m_collider_2D = null;
    private Coroutine m_coroutine_brightness = null;
    private MeshRenderer[] m_mesh_renderers = null;
    /// <summary>
    /// The pending callback, layer and targets are stored while a destroyed collider is still
    /// present, and replayed by on_wait_to_set_layer; layer -1 marks nothing pending.
    /// </summary>
    private Action m_pending_callback = null;
    private int m_pending_layer;
    private List<RenderQueueTarget> m_pending_render_target = null;
    private Coroutine m_wait_to_center = null;
    private Coroutine m_wait_to_set_layer = null;
    private Coroutine m_wait_to_play_animation = null;

    /// <summary>
    /// Authored BoxCollider center and size from Awake, reapplied to whichever collider set_layer
    /// leaves in place.
    /// </summary>
    private Vector3 m_collider_center = Vector3.zero;
    private Vector3 m_collider_size = Vector3.zero;
    /// <summary>
    /// Awake stores the authored scale-transform values as the left facing; the right ones negate
    /// x.
    /// </summary>
    private Vector3 m_default_position_left = Vector3.zero;
    private Vector3 m_default_position_right = Vector3.zero;
    private Vector3 m_default_scale_left = Vector3.zero;
    private Vector3 m_default_scale_right = Vector3.zero;
    /// <summary>
    /// The default enlarge and shrink tweens, built when none are authored; their scales are set
    /// from the current facing on each call.
    /// </summary>
    private TweenScale m_tween_scale_enlarge = null;
    private TweenScale m_tween_scale_shrink = null;
    private Direction m_direction = Direction.Left;
    #endregion
    
    #region Static Methods
    /// <summary>
    /// Comparison for sorting by world x ascending, with null objects placed after all others.
    /// Example: x 2 against x 5 gives -1; a null against anything non-null gives 1.
    /// </summary>
    public static int compare_world_object_x(WorldObjectBase world_object_a,
                                             WorldObjectBase world_object_b)
    {
        if (world_object_a == null && world_object_b == null)
        {
            return 0;
        }
        
        if (world_object_a == null)
        {
            return 1;
        }

        if (world_object_b == null)
        {
            return -1;
        }

        return world_object_a.Position.x.CompareTo(world_object_b.Position.x);
    }
    #endregion

    #region Methods
    public void enlarge()
    {
        // Already enlarged when the scale-transform's y exceeds the authored y; y is the same for
        // both facings, so the check holds either way.
        if (m_transform_scale.localScale.y > m_default_scale_left.y)
        {
            return;
        }

        if (m_tweens_enlarge.is_null_empty())
        {
            // On first use, builds a default tween to 1.25x over 0.25 s.
            m_tween_scale_enlarge = m_transform_scale.
                                        gameObject.
                                        AddComponent<TweenScale>();

            m_tween_scale_enlarge.duration = 0.25f;

            m_tweens_enlarge = new UITweener[] { m_tween_scale_enlarge };
        }

        // The default tween runs from the current facing's scale. Example: facing right, (-1,1,1)
        // goes to (-1.25,1.25,1.25).
        if (m_tween_scale_enlarge != null)
        {
            m_tween_scale_enlarge.from = m_direction == Direction.Left ? m_default_scale_left : m_default_scale_right;
            m_tween_scale_enlarge.to = m_tween_scale_enlarge.from * 1.25f;
        }

        // Stops any shrink first so the two tweens don't both drive the scale.
        m_tweens_shrink.stop();
        m_tweens_enlarge.play(true, true);
    }

    /// <summary>
    /// Uses the 3D collider when present, otherwise the 2D one, through the contains_2D extension;
    /// returns false with no collider.
    /// </summary>
    public bool is_intersecting(Bounds bounds)
    {
        if (m_collider != null)
        {
            return m_collider.contains_2D(bounds);
        }

        if (m_collider_2D != null)
        {
            return m_collider_2D.contains_2D(bounds);
        }

        return false;
    }

    /// <summary>
    /// The point is cast to Vector2, so z is ignored.
    /// </summary>
    public bool is_intersecting(Vector3 point)
    {
        if (m_collider != null)
        {
            return m_collider.contains_2D((Vector2)point);
        }

        if (m_collider_2D != null)
        {
            return m_collider_2D.contains_2D((Vector2)point);
        }

        return false;
    }
    
    /// <summary>
    /// Reads the Animator bool named by the type's definition, i.e. the last value play_animation
    /// set for it. Returns false with no animator, an Invalid type or no matching definition.
    /// </summary>
    public virtual bool is_playing(AnimationType animation_type)
    {
        if (m_animator == null ||
            animation_type == AnimationType.Invalid)
        {
            return false;
        }

        AnimationDefinition definition = m_animations.get(animation_type);

        if (definition == null)
        {
            return false;
        }
        
        return m_animator.get_bool(definition.Param);
    }

    public override void on_stop_all_coroutines()
    {
        // Base stops the coroutines; clearing these handles keeps later stop and start calls from
        // acting on finished coroutines.
        base.on_stop_all_coroutines();

        m_coroutine_brightness = null;
        m_wait_to_center = null;
        m_wait_to_set_layer = null;
    }

    public float play_animation(AnimationDefinition definition)
    {
        // Returns 0 without playing the animation or its sound while the object is inactive in the
        // hierarchy.
        if (definition == null ||
            !gameObject.activeInHierarchy)
        {
            return 0f;
        }

        return play_animation(definition.AnimationType);
    }

    public virtual float play_animation(AnimationType animation_type)
    {
        // Cancels any delayed request so it can't replace this animation later.
        TimeHelper.stop_coroutine(this, ref m_wait_to_play_animation);
        
        // The sound plays even when there is no animator or no definition.
        play_sound(animation_type);

        if (m_animator == null ||
            animation_type == AnimationType.Invalid)
        {
            return 0f;
        }

        AnimationDefinition definition = m_animations.get(animation_type);

        if (definition == null)
        {
            return 0f;
        }

        // Re-enables the animator that return_to_pool disables.
        m_animator.enabled = true;

        // Each definition's bool is set true only if its type matches and false otherwise, so
        // switching types clears the previous state.
        for (int i = 0; i < m_animations.Length; i++)
        {
            AnimationDefinition animation = m_animations[i];

            if (animation == null)
            {
                continue;
            }
            
            m_animator.set_bool(animation.Param,
                                animation.AnimationType == animation_type);
        }

        // Returns the definition's random duration so callers can time what follows.
        return definition != null ? definition.get_random_duration() : 0f;
    }

    public void play_sound(AnimationType animation_type)
    {
        AnimationSoundDefinition definition = m_sounds.get(animation_type);

        if (definition == null)
        {
            return;
        }

        SoundManager.
            play_sound(definition.SoundTypeAnimal, 0f);
    }

    public virtual void refresh() {}

    /// <summary>
    /// Disables the animator before pooling; play_animation turns it back on.
    /// </summary>
    public override void return_to_pool(bool send_to_recycling = true)
    {
        if (m_animator != null)
        {
            m_animator.enabled = false;
        }
        
        base.return_to_pool(send_to_recycling);
    }

    public void set_brightness(bool is_bright, bool is_instant)
    {
        // Stops any running fade so only one coroutine writes m_brightness.
        TimeHelper.stop_coroutine(this, ref m_coroutine_brightness);

        // Renderers are refetched when the cache is null or empty.
        if (m_mesh_renderers.is_null_empty())
        {
            m_mesh_renderers =
                GetComponentsInChildren<MeshRenderer>(true);
        }

        // Coroutines can't be started on an inactive object, so in that case the end value is also
        // applied directly.
        if (is_instant ||
            !gameObject.activeInHierarchy)
        {
            m_brightness = is_bright ? 1f : 0f;

            for (int i = 0; i < m_mesh_renderers.Length; i++)
            {
                MeshRenderer mesh_renderer = m_mesh_renderers[i];

                // The two shader floats are kept complementary: bright gives _Brightness 1 and
                // _LerpDesaturation 0.
                mesh_renderer.material.
                              SetFloat("_Brightness",
                                       m_brightness);
                mesh_renderer.material.
                              SetFloat("_LerpDesaturation", 
                                       1f - m_brightness);
            }
            
            return;
        }
        
        // && binds tighter than ||, so this fades only from 0 towards bright or from 1 towards
        // dim. A request already at its target, or made while m_brightness sits mid-way after a
        // stopped fade, starts nothing.
        if (is_bright &&
            m_brightness == 0f ||
            !is_bright &&
            m_brightness == 1f)
        {
            TimeHelper.start_coroutine(this,
                                       brightness_coroutine(is_bright),
                                       ref m_coroutine_brightness);
        }
    }

    public void set_direction(Direction direction)
    {
        // Only Left and Right are honoured; other values are ignored.
        if (direction != Direction.Left &&
            direction != Direction.Right)
        {
            return;
        }

        if (m_direction == direction ||
            m_transform_scale == null)
        {
            return;
        }

        m_direction = direction;

        // Snaps scale and position to the stored facing, which also replaces any enlarged scale
        // with the authored one.
        if (m_direction == Direction.Left)
        {
            m_transform_scale.localScale = m_default_scale_left;
            m_transform_scale.localPosition = m_default_position_left;

            return;
        }

        m_transform_scale.localScale = m_default_scale_right;
        m_transform_scale.localPosition = m_default_position_right;
    }

    public void set_layer(Transform parent, RenderQueueTarget render_target)
    {
        if (parent == null ||
            render_target == null)
        {
            return;
        }
    }

    /// <summary>
    /// When the object is not yet under parent, set_parent does both the reparenting and the layer
    /// change; otherwise any pending retry is cancelled and the parent's layer is applied in place.
    /// </summary>
    public void set_layer(Transform parent,
                          List<RenderQueueTarget> render_targets)
    {
        if (parent == null)
        {
            return;
        }

        if (transform.parent != parent)
        {
            set_parent(parent, render_targets);

            return;
        }

        TimeHelper.stop_coroutine(this, ref m_wait_to_set_layer);

        set_layer(parent.get_layer(), render_targets);
    }

    public void set_parent(Transform parent)
    {
        if (parent == null)
        {
            return;
        }

        // Reparents with an empty target list for the render queue modifier.
        set_parent(parent, new List<RenderQueueTarget>());
    }

    public void set_parent(Transform parent,
                           RenderQueueTarget render_target,
                           bool reset_locals = true)
    {
        if (parent == null ||
            render_target == null)
        {
            return;
        }

        set_parent(parent,
                   new List<RenderQueueTarget>() { render_target },
                   reset_locals);
    }
    
    public void set_parent(Transform parent,
                           List<RenderQueueTarget> render_targets,
                           bool reset_locals = true)
    {
        if (parent == null)
        {
            return;
        }

        // Cancels a pending retry before reparenting so an older deferred layer change can't run
        // after this one.
        TimeHelper.stop_coroutine(this, ref m_wait_to_set_layer);
        UIHelper.set_parent(this, parent, reset_locals);
        set_layer(parent.get_layer(), render_targets);
    }

    public void set_render_target(RenderQueueTarget render_target,
                                  QueuePosition position =
                                      QueuePosition.Front)
    {
        // No-op without a RenderQueueModifier; on_render_queue_changed is passed as the callback,
        // which subclasses may override.
        if (m_render_queue_modifier != null)
        {
            m_render_queue_modifier.set_target(render_target,
                                               position,
                                               on_render_queue_changed);
        }
    }

    public void set_render_target(IList<RenderQueueTarget> render_targets,
                                  QueuePosition position =
                                      QueuePosition.Front)
    {
        if (m_render_queue_modifier != null)
        {
            m_render_queue_modifier.set_target(render_targets,
                                               position,
                                               on_render_queue_changed);
        }
    }

    public void shrink()
    {
        // Nothing to shrink when the scale is at or below the authored y.
        if (m_transform_scale.localScale.y <= m_default_scale_left.y)
        {
            return;
        }

        // The default tween runs from 1.25x back to the current facing's scale over 0.25 s.
        if (m_tweens_shrink.is_null_empty())
        {
            m_tween_scale_shrink = m_transform_scale.
                                        gameObject.
                                        AddComponent<TweenScale>();

            m_tween_scale_shrink.duration = 0.25f;

            m_tweens_shrink = new UITweener[] { m_tween_scale_shrink };
        }

        if (m_tween_scale_shrink != null)
        {
            m_tween_scale_shrink.to = m_direction == Direction.Left ? m_default_scale_left : m_default_scale_right;
            m_tween_scale_shrink.from = m_tween_scale_shrink.to * 1.25f;
        }

        // Stops any enlarge tween before shrinking.
        m_tweens_enlarge.stop();
        m_tweens_shrink.play(true, true);
    }

    public void stop_wait_to_center()
    {
        TimeHelper.stop_coroutine(this, ref m_wait_to_center);
    }

    /// <summary>
    /// The handle is kept in m_wait_to_center so stop_wait_to_center can cancel the pending call.
    /// </summary>
    public void wait_to_center(Action on_wait_to_center)
    {
        TimeHelper.wait_to_call(this,
                                on_wait_to_center,
                                ref m_wait_to_center);
    }

    public void wait_to_play_animation(AnimationType animation_type,
                                       float delay = 0.1f)
    {
        if (animation_type == AnimationType.Invalid)
        {
            return;
        }
        
        // A later call before the delay passes overwrites the pending type, so the newest request
        // is the one that plays.
        m_animation_type_pending = animation_type;
        
        TimeHelper.wait_to_call(this,
                                on_wait_to_play_animation,
                                ref m_wait_to_play_animation,
                                delay);
    }
    #endregion
    
    #region Event Handlers
    /// <summary>
    /// Hooks for subclasses: the first runs after set_layer restores collider dimensions, the
    /// second when the render queue modifier reports a new queue.
    /// </summary>
    protected virtual void on_collider_changed() {}
    protected virtual void on_render_queue_changed(int queue) {}

    private void on_wait_to_set_layer()
    {
        // Cleared first because set_layer stops early while this handle is set.
        m_wait_to_set_layer = null;
        set_layer(m_pending_layer, m_pending_render_target, m_pending_callback);
    }

    private void set_layer(int layer,
                           List<RenderQueueTarget> render_targets,
                           Action callback = null)
    {
        // A negative layer means nothing is pending, which is how a retry after
        // set_pending_values(-1, ...) ends.
        if (layer < 0)
        {
            return;
        }

        // The object is activated before any layer or collider work.
        NGUITools.SetActive(this, true);
        
        if (gameObject.layer != layer)
        {
            NGUITools.SetLayer(gameObject, layer);
        }

        // Destroy takes effect at the end of the frame, so after removing the collider of the
        // wrong kind, the request is stored and replayed by on_wait_to_set_layer instead of adding
        // the new collider now. Map drops the 2D collider; UI, below, drops the 3D one.
        if (layer == LayerDefinitions.Map &&
            m_collider_2D != null)
        {
            Destroy(m_collider_2D);
            m_collider_2D = null;
            
            set_pending_values(layer, render_targets, callback);

            TimeHelper.wait_to_call(this,
                                    on_wait_to_set_layer,
                                    ref m_wait_to_set_layer);

            return;
        }

        if (layer == LayerDefinitions.UI && 
            m_collider != null)
        {
            Destroy(m_collider);
            m_collider = null;
            
            set_pending_values(layer, render_targets, callback);

            TimeHelper.wait_to_call(this,
                                    on_wait_to_set_layer,
                                    ref m_wait_to_set_layer);
            
            return;
        }
        
        // Map uses a 3D BoxCollider, added if none exists.
        if (layer == LayerDefinitions.Map &&
            m_collider == null)
        {
            m_collider =
                gameObject.
                AddComponent
                    <BoxCollider>();    
        }

        // A retry is still pending, and its replay will finish the work.
        if (m_wait_to_set_layer != null)
        {
            return;
        }

        // UI uses a BoxCollider2D, added if none exists.
        if (layer == LayerDefinitions.UI &&
            m_collider_2D == null)
        {
            m_collider_2D =
                gameObject.
                AddComponent
                    <BoxCollider2D>();
        }

        if (m_wait_to_set_layer != null)
        {
            return;
        }

        // Neither collider exists, so a retry is scheduled without storing new pending values, and
        // nothing else is applied.
        if (m_collider == null &&
            m_collider_2D == null)
        {
            TimeHelper.wait_to_call(this,
                                    on_wait_to_set_layer,
                                    ref m_wait_to_set_layer);
            
            return;
        }

        // Targets go to the front of the queue, and no change callback is passed.
        m_render_queue_modifier.
            set_target(render_targets, QueuePosition.Front, null);

        if (callback != null)
        {
            callback();
        }

        // Restores the Awake dimensions so a freshly added collider matches the authored one.
        // Example: center (0,1,0) and size (2,2,0) give the 2D collider offset (0,1) and size
        // (2,2), since Vector3 converts to Vector2 by dropping z.
        if (m_collider != null)
        {
            m_collider.center = m_collider_center;
            m_collider.size = m_collider_size;
        }

        if (m_collider_2D != null)
        {
            m_collider_2D.offset = m_collider_center;
            m_collider_2D.size = m_collider_size;
        }

        on_collider_changed();
        
        // Marks nothing pending, so a late retry exits at the layer check.
        set_pending_values(-1, null, null);
    }

    private void set_pending_values(int layer,
                                    List<RenderQueueTarget> render_targets,
                                    Action callback)
    {
        m_pending_callback = callback;
        m_pending_layer = layer;
        m_pending_render_target = render_targets;
    }

    private void on_wait_to_play_animation()
    {
        // The handle and pending type are cleared before playing, because play_animation stops
        // m_wait_to_play_animation and would otherwise target this running wait.
        m_wait_to_play_animation = null;
        
        AnimationType animation_type = m_animation_type_pending;
        m_animation_type_pending = AnimationType.Invalid;

        play_animation(animation_type);
    }
    #endregion

    #region Coroutines
    private IEnumerator brightness_coroutine(bool is_bright)
    {
        float time = 0f;

        while (time < BRIGHTEN_DURATION)
        {
            // Yields before the first step, so the first change lands a frame later. Example: with
            // a 0.1 s frame, time 0.1 gives 0.2 when brightening or 0.8 when dimming.
            yield return null;

            time += Time.deltaTime;
            // Clamp01 makes the last step land exactly on 1, or on 0 when dimming, once time
            // passes 0.5 s.
            m_brightness = Mathf.Clamp01(time / BRIGHTEN_DURATION);

            if (!is_bright)
            {
                m_brightness = 1f - m_brightness;
            }

            for (int i = 0; i < m_mesh_renderers.Length; i++)
            {
                MeshRenderer mesh_renderer = m_mesh_renderers[i];

                mesh_renderer.material.
                              SetFloat("_Brightness",
                                       m_brightness);
                mesh_renderer.material.
                              SetFloat("_LerpDesaturation", 
                                       1f - m_brightness);
            }
        }

        // Cleared so set_brightness sees no running fade.
        m_coroutine_brightness = null;
    }
    #endregion

    #region Overrides
    protected override void Awake()
    {
        base.Awake();

        // Includes inactive children.
        m_mesh_renderers = GetComponentsInChildren<MeshRenderer>(true);

        if (m_collider != null)
        {
            m_collider_center = m_collider.center;
            m_collider_size = m_collider.size;
        }

        // m_transform_scale is read without a check, so it must be assigned. Example: local scale
        // (1,1,1) at position (0.5,0,0) gives a right facing of (-1,1,1) at (-0.5,0,0).
        m_default_position_left = m_transform_scale.localPosition;
        m_default_scale_left = m_transform_scale.localScale;

        m_default_position_right =
            new Vector3(m_default_position_left.x * -1f,
                        m_default_position_left.y,
                        m_default_position_left.z);
        m_default_scale_right =
            new Vector3(m_default_scale_left.x * -1f,
                        m_default_scale_left.y,
                        m_default_scale_left.z);
    }
    #endregion
}

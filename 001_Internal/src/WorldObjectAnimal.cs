/*
 * Runs a pooled zoo animal in the world: it binds to either a runtime Animal or an
 * AnimalDefinition, responds to UI click and drag-drop callbacks, and wanders along an assigned
 * Bezier path. Ambient behavior is a chain: play idle, wait until an idle state is reported,
 * optionally hold an idle cycle with a weighted random variation, then walk to a random free point
 * on the path, and on arrival schedule ambient behavior again. Every running coroutine or timer is
 * kept in a handle field, and stop_pathing_coroutines cancels the movement and idle chain before
 * dragging, feeding, affection or a new path. Blinking is a separate timer that is rescheduled
 * after each animation. Static events report clicks, drag start and end, and pathing completion,
 * and Current holds the animal being dragged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WorldObjectAnimal : WorldObjectBase {
    /*
     * Animator Parameters
     */
    private const string ANIMATION_TRIGGER_BLINK = "Blink";
    /// <summary>
    /// Animator trigger names; the Affection and Celebrate strings are also matched in
    /// get_sound_type against the last underscore-separated token of an animation name.
    /// </summary>
    private const string ANIMATION_TRIGGER_IDLE = "Idle";
    private const string ANIMATION_TRIGGER_AFFECTION = "Affection";
    private const string ANIMATION_TRIGGER_CELEBRATE = "Celebrate";
    private const string ANIMATION_TRIGGER_FEED = "Feed";

    /// <summary>
    /// How many random path points start_pathing samples before it gives up and reschedules ambient
    /// behavior.
    /// </summary>
    private const int PATH_ATTEMPTS = 20;
    /// <summary>
    /// Tolerance passed to BezierPath.get_t_for_x when converting an x coordinate into a path
    /// parameter t.
    /// </summary>
    private const float PATH_TOLERANCE = 0.01f;
    /// <summary>
    /// Base speed for path_to_x, and the fallback speed pathing_coroutine uses when it receives a
    /// negative speed.
    /// </summary>
    private const float PATH_SPEED_TO_X = 1.0f;

    /// <summary>
    /// Static events, so subscribers hear every animal and receive the instance that raised the
    /// event.
    /// </summary>
    public static event Action<WorldObjectAnimal> on_world_object_animal_pathing_complete_event = null;
    public static event Action<WorldObjectAnimal> on_world_object_animal_click_event = null;
    public static event Action<WorldObjectAnimal> on_world_object_animal_drag_drop_start_event = null;
    public static event Action<WorldObjectAnimal> on_world_object_animal_drag_drop_end_event = null;
    /// <summary>
    /// Shared zero-length callback list, so path_to_x calls without a callback do not allocate a
    /// new array each time.
    /// </summary>
    private static readonly Action<WorldObjectAnimal>[] EMPTY_ARRAY = new Action<WorldObjectAnimal>[0];

    /*
     * Inspector Assigned
     */
    [HideInInspector, SerializeField] private UIDragDropItem m_drag_drop_item = null;
    [HideInInspector, SerializeField] private UIWidget m_ui_widget = null;

    [SerializeField] private AnimalCategory m_animal_category = AnimalCategory.Invalid;
    [SerializeField] private AnimalType m_animal_type = AnimalType.Invalid;
    [SerializeField] private RigType m_rig_type = RigType.Invalid;

    /// <summary>
    /// Range for the random blink delay; wait_to_blink schedules nothing when the max is zero or
    /// lower than the min.
    /// </summary>
    [SerializeField] private float m_blink_interval_min = 0.0f;
    [SerializeField] private float m_blink_interval_max = 0.0f;

    [SerializeField] private float m_path_distance_min = 0.0f;
    [SerializeField] private float m_path_distance_max = 0.0f;
    /// <summary>
    /// Change in path parameter t per second while wandering; for example, 0.5 takes two seconds to
    /// cross the whole path.
    /// </summary>
    [SerializeField] private float m_path_speed = 0.0f;

    [SerializeField] private bool m_is_fancy = false;

    [SerializeField] private SoundTypeAnimal m_sound_type_affection = SoundTypeAnimal.Invalid;
    [SerializeField] private SoundTypeAnimal m_sound_type_celebrate = SoundTypeAnimal.Invalid;
    [SerializeField] private SoundTypeAnimal m_sound_type_idle_variation_a = SoundTypeAnimal.Invalid;
    [SerializeField] private SoundTypeAnimal m_sound_type_idle_variation_b = SoundTypeAnimal.Invalid;
    [SerializeField] private SoundTypeAnimal m_sound_type_sleep = SoundTypeAnimal.Invalid;

    /*
     * Misc
     */
    private BezierPath m_bezier_path = null;
    /// <summary>
    /// Each handle is set to null when its routine ends, so a null handle means nothing of that
    /// kind is pending; several guards rely on this.
    /// </summary>
    private Coroutine m_coroutine_ambient_behavior = null;
    private Coroutine m_coroutine_idle = null;
    private Coroutine m_coroutine_pathing = null;
    private Coroutine m_wait_to_blink = null;
    private Coroutine m_wait_to_idle = null;
    private Coroutine m_wait_to_start_ambient_behavior = null;

    /// <summary>
    /// Set on drag start and cleared on every drag end, whichever animal ends the drag.
    /// </summary>
    public static WorldObjectAnimal Current {
        get;
        private set;
    }

    public Animal Animal {
        get;
        private set;
    }

    /// <summary>
    /// Set to true by either assign overload; while false, idle_coroutine holds the main idle and
    /// never picks a variation.
    /// </summary>
    public bool CanPlayIdleVariation {
        get;
        set;
    }

    public AnimalDefinition Definition {
        get;
        private set;
    }

    public static Animal CurrentAnimal {
        get {
            return Current != null ? Current.Animal : null;
        }
    }

    public AnimalCategory AnimalCategory {
        get {
            return m_animal_category;
        }
    }

    public AnimalType AnimalType {
        get {
            return m_animal_type;
        }
    }

    /// <summary>
    /// Only a bound Animal supplies a habitat; a definition-only object reports Invalid, and that
    /// is the habitat is_interecting_any_other queries.
    /// </summary>
    public HabitatType HabitatType {
        get {
            return Animal != null ? Animal.HabitatType : HabitatType.Invalid;
        }
    }

    public bool IsFancy {
        get {
            return m_is_fancy;
        }
    }

    public RigType RigType {
        get {
            return m_rig_type;
        }
    }
    
    // called by specific UIEvent field within the Inspector
    public void on_click() {
        if (on_world_object_animal_click_event != null) {
            on_world_object_animal_click_event(this);
        }
    }

    // called by specific UIEvent field within the Inspector
    public void on_drag_drop_end() {
        Current = null;

        if (on_world_object_animal_drag_drop_end_event != null) {
            on_world_object_animal_drag_drop_end_event(this);
        }
    }

    // called by specific UIEvent field within the Inspector
    public void on_drag_drop_start() {
        Current = this;

        // Keeps x and y but sets z to 0 before the drag starts.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.0f);

        // pathing_coroutine writes transform.position every frame, so it has to be stopped or it
        // would move the animal while it is being dragged.
        stop_pathing_coroutines();

        play_animation(AnimationType.Idle);

        if (on_world_object_animal_drag_drop_start_event != null) {
            on_world_object_animal_drag_drop_start_event(this);
        }
    }

    /// <summary>
    /// Binds once: returns silently on null, when either an Animal or a Definition is already
    /// bound, or when the category or type differs from the inspector values. For example, an
    /// animal of another AnimalType leaves the object unbound.
    /// </summary>
    public void assign(Animal animal) {
        if (animal == null) {
            return;
        }

        if (animal == Animal) {
            return;
        }

        if (Animal != null) {
            return;
        }

        if (Definition != null) {
            return;
        }

        if (animal.AnimalCategory != AnimalCategory) {
            return;
        }

        if (animal.AnimalType != AnimalType) {
            return;
        }

        Animal = animal;
        CanPlayIdleVariation = true;
    }

    /// <summary>
    /// Mirrors assign(Animal); Animal and Definition are mutually exclusive, so binding a
    /// definition fails if an Animal is already set, and the reverse.
    /// </summary>
    public void assign(AnimalDefinition definition) {
        if (definition == null) {
            return;
        }

        if (definition == Definition) {
            return;
        }

        if (Animal != null) {
            return;
        }

        if (Definition != null) {
            return;
        }

        if (definition.AnimalCategory != AnimalCategory) {
            return;
        }

        if (definition.AnimalType != AnimalType) {
            return;
        }

        Definition = definition;
        CanPlayIdleVariation = true;
    }

    public void disable_dragging() {
        set_draggable(false);
    }

    public void enable_dragging() {
        set_draggable(true);
    }

    /// <summary>
    /// Does nothing while ambient behavior is running or feed-wait is playing; otherwise it starts
    /// pathing only when this animal overlaps another animal in the same habitat.
    /// </summary>
    public void evaluate_position() {
        if (m_coroutine_ambient_behavior != null || is_playing(AnimationType.FeedWait)) {
            return;
        }

        if (is_interecting_any_other()) {
            start_pathing();
        }
    }

    /// <summary>
    /// Affection and Celebrate map directly to their sounds. Other types look up the animation
    /// definition and match the last '_' token of its name, so a name ending in "_Sleep" returns
    /// the sleep sound. A name with no underscore is matched as a whole.
    /// </summary>
    public SoundTypeAnimal get_sound_type(AnimationType animation_type) {
        switch (animation_type) {
            case AnimationType.Affection: {
                return m_sound_type_affection;
            }
            case AnimationType.Celebrate: {
                return m_sound_type_celebrate;
            }
        }

        AnimationDefinition animation_definition = AnimationHelper.get(m_animations, animation_type);
        string animation_name = animation_definition != null ? animation_definition.Name : null;

        if (animation_name == null) {
            return SoundTypeAnimal.Invalid;
        }

        string[] tokens = animation_name.Split('_');
        switch (tokens.last()) {
            case ANIMATION_TRIGGER_AFFECTION: {
                return m_sound_type_affection;
            }
            case ANIMATION_TRIGGER_CELEBRATE: {
                return m_sound_type_celebrate;
            }
            case "IdleVariationA": {
                return m_sound_type_idle_variation_a;
            }
            case "IdleVariationB": {
                return m_sound_type_idle_variation_b;
            }
            case "Sleep": {
                return m_sound_type_sleep;
            }
        }

        return SoundTypeAnimal.Invalid;
    }

    /// <summary>
    /// Scans every AnimationType and returns true when any type that EnumHelper classifies as idle
    /// is currently playing.
    /// </summary>
    public bool is_playing_idle() {
        for (int i = 0; i < EnumList.ANIMATION_TYPE.Length; i++) {
            AnimationType animation_type = EnumList.ANIMATION_TYPE[i];

            if (EnumHelper.is_idle(animation_type) && is_playing(animation_type)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the handles after the base stops the coroutines, so null checks such as the one in
    /// evaluate_position treat them as stopped.
    /// </summary>
    public override void on_stop_all_coroutines() {
        base.on_stop_all_coroutines();

        m_coroutine_ambient_behavior = null;
        m_coroutine_idle = null;
        m_coroutine_pathing = null;
        m_wait_to_blink = null;
        m_wait_to_idle = null;
    }

    public void path_to_x(float x) {
        path_to_x(x, EMPTY_ARRAY);
    }

    public void path_to_x(float x, Action<WorldObjectAnimal> callback) {
        if (callback == null) {
            path_to_x(x, EMPTY_ARRAY);
        } else {
            path_to_x(x, new Action<WorldObjectAnimal>[] { callback });
        }
    }

    /// <summary>
    /// Converts x to a path parameter and returns without moving if there is no path or x does not
    /// fall within t 0..1.
    /// </summary>
    public void path_to_x(float x, Action<WorldObjectAnimal>[] callbacks) {
        if (m_bezier_path == null) {
            return;
        }

        float target = m_bezier_path.get_t_for_x(x, PATH_TOLERANCE);

        if (target < 0.0f || target > 1.0f) {
            return;
        }

        // Cancels any running walk or ambient chain, so only this walk moves the animal.
        stop_pathing_coroutines();

        float dx = Position.x;
        float dt = dx > x ? dx - x : x - dx;
        float dp = (m_bezier_path.get_position(1.0f).x - m_bezier_path.get_position(0.0f).x);

        dp = dp == 0.0f ? dt : dp;

        // Speed grows with the share of the path's x span still to cover. With a span of 10,
        // current x 2 and target x 7: dt 5, speed 1*(1+0.5)=1.5. With a span of -10 and dt 20, the
        // speed is -1, and pathing_coroutine replaces that with PATH_SPEED_TO_X.
        float path_speed = PATH_SPEED_TO_X * (1.0f + dt / dp);
        TimeHelper.start_coroutine(this, pathing_coroutine(target, path_speed, callbacks), ref m_coroutine_pathing);
    }

    /// <summary>
    /// Returns the base delay. Only these four types set an animator trigger here; others rely on
    /// the base alone. Blinking is rescheduled after every call, and the guard in wait_to_blink
    /// keeps only one blink pending.
    /// </summary>
    public override float play_animation(AnimationType animation_type) {
        float delay = base.play_animation(animation_type);

        if (m_animator == null) {
            return delay;
        }

        switch (animation_type) {
            case AnimationType.Idle: {
                AnimationHelper.set_trigger(m_animator, ANIMATION_TRIGGER_IDLE);
                break;
            }

            case AnimationType.Affection: {
                AnimationHelper.set_trigger(m_animator, ANIMATION_TRIGGER_AFFECTION);
                break;
            }

            case AnimationType.Celebrate: {
                AnimationHelper.set_trigger(m_animator, ANIMATION_TRIGGER_CELEBRATE);
                break;
            }

            case AnimationType.FeedWait: {
                AnimationHelper.set_trigger(m_animator, ANIMATION_TRIGGER_FEED);
                break;
            }
        }

        // Feeding faces right and stops wandering, so the animal stays in place for the feed.
        if (animation_type == AnimationType.FeedWait) {
            stop_pathing_coroutines();
            set_direction(Direction.Right);
        }

        if (animation_type == AnimationType.Affection) {
            // signal the particle effect manager that animal affection particles are requested   
            VisualEffectsManager.spawn(VisualEffectType.AnimalAffection, Top);

            // stop pathing if playing the affection animation, since the particles are being emitted from a specific world space position
            stop_pathing_coroutines();
        }

        wait_to_blink();
        
        return delay;
    }

    /// <summary>
    /// Needs a bound Animal and a selected candy; a candy level above zero for this animal plays
    /// Affection, otherwise FeedWait.
    /// </summary>
    public void play_animation_feed_wait() {
        if (Animal == null) {
            return;
        }

        Candy current_candy = WidgetCandy.CurrentCandy;

        if (current_candy == null) {
            return;
        }

        int level = current_candy.get_animal_level(Animal);

        set_direction(Direction.Right);
        play_animation(level > 0 ? AnimationType.Affection : AnimationType.FeedWait);
    }

    /// <summary>
    /// Clears both bindings before pooling, because assign refuses to bind while either is set.
    /// </summary>
    public override void return_to_pool(bool send_to_recycling = true) {
        Animal = null;
        Definition = null;

        base.return_to_pool(send_to_recycling);
    }

    public void set_draggable(bool is_draggable) {
        if (m_drag_drop_item != null) {
            m_drag_drop_item.interactable = is_draggable;
        }
    }

    /// <summary>
    /// Ignores the path it already has. A null path clears it. Otherwise the animal snaps to the
    /// point at x, but only when x maps into t 0..1; if not, its position is left unchanged.
    /// </summary>
    public void set_path(BezierPath path, float x) {
        if (path == m_bezier_path) {
            return;
        }

        m_bezier_path = path;

        if (m_bezier_path == null) {
            return;
        }

        float target = m_bezier_path.get_t_for_x(x, PATH_TOLERANCE);

        if (target >= 0.0f && target <= 1.0f) {
            transform.position = m_bezier_path.get_position(target);
        }
    }

    /// <summary>
    /// Coroutines cannot start on an inactive GameObject in Unity, hence the activeInHierarchy
    /// guard.
    /// </summary>
    public void start_ambient_behavior() {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        TimeHelper.start_coroutine(this, ambient_behavior_coroutine(), ref m_coroutine_ambient_behavior);
    }

    /// <summary>
    /// Cancels wandering and restarts the self-rescheduling idle loop from start_idling.
    /// </summary>
    public void stop_pathing() {
        stop_pathing_coroutines();
        start_idling();
    }

    /// <summary>
    /// If ambient behavior is running and the new collider now overlaps another animal, a restart
    /// of ambient behavior is scheduled.
    /// </summary>
    protected override void on_collider_changed() {
        base.on_collider_changed();

        if (m_drag_drop_item != null) {
            m_drag_drop_item.on_collider_changed();
        }

        if (m_coroutine_ambient_behavior == null) {
            return;
        }
        
        if (is_interecting_any_other()) {
            wait_to_start_ambient_behavior();
        }
    }

    /// <summary>
    /// Keeps the widget depth equal to the render queue.
    /// </summary>
    protected override void on_render_queue_changed(int queue) {
        base.on_render_queue_changed(queue);

        if (m_ui_widget != null) {
            m_ui_widget.depth = queue;
        }
    }

    /// <summary>
    /// Weighted random pick among all animations flagged IsIdleOrVariation; it can return the main
    /// idle, which idle_coroutine treats as no variation.
    /// </summary>
    private AnimationDefinition get_idle_or_variation() {
        AnimationDefinition[] animation_definitions = CollectionHelper.find_all(m_animations, delegate(AnimationDefinition x) {
            return x.IsIdleOrVariation;
        });

        return WeightedObjectHelper.get_random_weighted_entry(animation_definitions);
    }

    private bool is_interecting_any_other() {
        return is_interecting_any_other(Center);
    }

    /// <summary>
    /// Places a box of this animal's ColliderSize at the given point and tests it against every
    /// other animal in the same habitat, skipping null entries and itself.
    /// </summary>
    private bool is_interecting_any_other(Vector3 point) {
        List<WorldObjectAnimal> world_objects = WorldObjectManager.get_animals(HabitatType);

        if (world_objects.is_null_empty()) {
            return false;
        }

        Bounds other = new Bounds(point, ColliderSize);

        for (int i = 0; i < world_objects.Count; i++) {
            WorldObjectAnimal world_object = world_objects[i];

            if (world_object == null || world_object == this) {
                continue;
            }
            
            if (world_object.is_intersecting(other)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The argument is ignored; the next ambient cycle is scheduled before the completion event
    /// fires.
    /// </summary>
    private void on_pathing_complete(WorldObjectAnimal world_object) {
        wait_to_start_ambient_behavior();

        if (on_world_object_animal_pathing_complete_event != null) {
            on_world_object_animal_pathing_complete_event(this);
        }
    }

    /// <summary>
    /// Clears the handle first, because wait_to_blink refuses to schedule while it is set; this
    /// keeps the blink loop going.
    /// </summary>
    private void on_wait_to_blink() {
        m_wait_to_blink = null;

        AnimationHelper.set_trigger(m_animator, ANIMATION_TRIGGER_BLINK);
        wait_to_blink();
    }

    private void on_wait_to_idle() {
        m_wait_to_idle = null;
        start_idling();
    }

    private void on_wait_to_start_ambient_behavior() {
        m_wait_to_start_ambient_behavior = null;
        start_ambient_behavior();
    }

    /// <summary>
    /// Adapter with the Action&lt;WorldObjectAnimal&gt; signature; it ignores its argument.
    /// </summary>
    private void start_ambient_behavior(WorldObjectAnimal world_object) {
        start_ambient_behavior();
    }

    /// <summary>
    /// Plays the main idle and schedules itself again after the returned delay through
    /// on_wait_to_idle, which forms a loop.
    /// </summary>
    private void start_idling() {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        AnimationDefinition idle_definition = AnimationHelper.get(m_animations, AnimationType.Idle);

        if (idle_definition == null) {
            return;
        }

        float delay = play_animation(idle_definition);

        wait_to_idle(delay);
    }

    /// <summary>
    /// Returns without scheduling anything when there is no path or the object is inactive.
    /// </summary>
    private void start_pathing() {
        stop_pathing_coroutines();

        if (m_bezier_path == null || !gameObject.activeInHierarchy) {
            return;
        }

        // Samples random t values. Each candidate is rejected if it overlaps another animal or if
        // its distance lies outside the min..max range; the first acceptable one starts a walk
        // that ends in on_pathing_complete.
        for (int i = 0; i < PATH_ATTEMPTS; i++) {
            float target = UnityEngine.Random.value;
            Vector3 vector = m_bezier_path.get_position(target);

            if (is_interecting_any_other(vector)) {
                continue;
            }

            float distance = Vector2.Distance(transform.position, vector);

            if (distance < m_path_distance_min || distance > m_path_distance_max) {
                continue;
            }

            TimeHelper.start_coroutine(this, pathing_coroutine(target, m_path_speed, on_pathing_complete), ref m_coroutine_pathing);
            return;
        }

        // start ambient behavior again if it cannot wander, so it does not wait around like an idiot
        wait_to_start_ambient_behavior();
    }

    /// <summary>
    /// Cancels the idle wait, ambient, idle, walk and ambient-restart routines; the blink timer is
    /// not touched, so blinking continues.
    /// </summary>
    private void stop_pathing_coroutines() {
        TimeHelper.stop_coroutine(this, ref m_wait_to_idle);
        TimeHelper.stop_coroutine(this, ref m_coroutine_ambient_behavior);
        TimeHelper.stop_coroutine(this, ref m_coroutine_idle);
        TimeHelper.stop_coroutine(this, ref m_coroutine_pathing);
        TimeHelper.stop_coroutine(this, ref m_wait_to_start_ambient_behavior);
    }

    /// <summary>
    /// With a min of 2 and a max of 5, the next blink fires after a random delay between 2 and 5.
    /// </summary>
    private void wait_to_blink() {
        if (m_wait_to_blink != null || m_blink_interval_max == 0.0f || m_blink_interval_max < m_blink_interval_min || !gameObject.activeInHierarchy) {
            return;
        }

        float delay = UnityEngine.Random.Range(m_blink_interval_min, m_blink_interval_max);

        TimeHelper.wait_to_call(this, on_wait_to_blink, ref m_wait_to_blink, delay);
    }

    private void wait_to_idle(float delay) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        TimeHelper.wait_to_call(this, on_wait_to_idle, ref m_wait_to_idle, delay);
    }

    private void wait_to_start_ambient_behavior() {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        TimeHelper.wait_to_call(this, on_wait_to_start_ambient_behavior, ref m_wait_to_start_ambient_behavior);
    }

    /// <summary>
    /// A single pass of ambient behavior; it ends by starting pathing, whose completion schedules
    /// the next pass.
    /// </summary>
    private IEnumerator ambient_behavior_coroutine() {
        AnimationDefinition idle = AnimationHelper.get(m_animations, AnimationType.Idle);

        if (idle == null) {
            yield break;
        }

        float delay = play_animation(idle);

        // have to wait for at least the duration of the transition from whatever the current animation is
        yield return TimeHelper.get_yield(delay);

        // wait until the animation has finished playing before starting anything new
        while (!is_playing_idle()) {
            yield return null;
        }

        // An overlapping animal skips idling and goes straight to pathing to move away. Yielding
        // on the nested coroutine waits for the idle cycle to end.
        if (!is_interecting_any_other()) {
            yield return TimeHelper.start_coroutine(this, idle_coroutine(idle), ref m_coroutine_idle);
        }

        start_pathing();

        m_coroutine_ambient_behavior = null;
    }

    private IEnumerator idle_coroutine(AnimationDefinition idle) {
        float idle_duration = idle.get_random_duration();

        // A zero or negative rolled duration ends the idle hold at once.
        if (idle_duration <= 0) {
            yield break;
        }

        AnimationDefinition idle_variation = CanPlayIdleVariation ? get_idle_or_variation() : idle;

        if (idle_variation == null || idle_variation == idle) {
            yield return TimeHelper.get_yield(idle_duration);
            yield break;
        }

        float variation_duration = idle_variation.get_random_duration();

        // prevent going over the duration of the main idle animation
        float variation_delay = UnityEngine.Random.Range(0.0f, Mathf.Abs(idle_duration - variation_duration));

        // wait until the target time to play the animation
        yield return TimeHelper.get_yield(variation_delay);

        // play the animation variation
        play_animation(idle_variation);

        // wait until the animation is done playing
        yield return TimeHelper.get_yield(variation_duration);

        // play the main idle animation again
        play_animation(idle);

        m_coroutine_idle = null;
    }

    /// <summary>
    /// Wraps a single callback in an array for the main overload.
    /// </summary>
    private IEnumerator pathing_coroutine(float target, float path_speed, Action<WorldObjectAnimal> callback) {
        return pathing_coroutine(target, path_speed, new Action<WorldObjectAnimal>[] { callback });
    }

    private IEnumerator pathing_coroutine(float target, float path_speed, Action<WorldObjectAnimal>[] callbacks) {
        // The start t comes from the current x; -1 stands for having no path, and that takes the
        // early-exit branch.
        float t = m_bezier_path != null ? m_bezier_path.get_t_for_x(transform.position.x, PATH_TOLERANCE): -1.0f;

        // When the current position is off the path, the callbacks still run right away, so
        // callers always get completion.
        if (t < 0.0f || t > 1.0f) {
            ZooHelper.exec(callbacks, this);
            m_coroutine_pathing = null;
            yield break;
        }

        play_animation(AnimationType.Walk);
        
        // wait a frame so we do not get the next animation before walking
        yield return null;

        Direction direction = t < target ? Direction.Right : Direction.Left;
        set_direction(direction);

        if (path_speed < 0.0f) {
            path_speed = PATH_SPEED_TO_X;
        }

        path_speed *= direction == Direction.Right ? 1.0f : -1.0f;

        // Each frame places the animal at t and then advances t. The loop stops once t passes the
        // target or leaves 0..1, so the last placed point is the step before the target rather
        // than the target itself. For example, speed 0.5 and deltaTime 0.02 move t by 0.01 per
        // frame.
        while (t >= 0.0f && t <= 1.0f) {
            transform.position = m_bezier_path.get_position(t);
            t += (Time.deltaTime * path_speed);

            if (direction == Direction.Right && t >= target) {
                break;
            } else if (direction == Direction.Left && t <= target) {
                break;
            }

            yield return null;
        }

        // Reached both when the target is crossed and when t leaves the path range.
        ZooHelper.exec(callbacks, this);
        m_coroutine_pathing = null;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region UIHelper

/// <summary>
/// Provides general UI convenience functions
/// </summary>
public static class UIHelper
{
    // STATIC VARIABLES
    
    /// <summary>
    /// Maps a rarity to a color for display purposes.
    /// </summary>
    public static readonly Dictionary<Rarity, Color> COLOR_RARITY =
        new Dictionary<Rarity, Color>()
    {
        { Rarity.Invalid, new Color(1f, 1f, 1f) },
        { Rarity._00, new Color(1f, 1f, 1f) },
        { Rarity._01, new Color(221f / 255f, 219f / 255f, 221f / 255f) },
        { Rarity._02, new Color(128f / 255f, 253f / 255f, 64f / 255f) },
        { Rarity._03, new Color(2f / 255f, 187f / 255f, 1f) },
        { Rarity._04, new Color(242f / 255f, 28f / 255f, 1f) },
        { Rarity._05, new Color(251f / 255f, 153f / 255f, 14f / 255f) },
        { Rarity.Global, new Color(1f, 1f, 1f) }
    };

    /// <summary>
    /// Maps a rarity to an effect color (for labels) for display purposes.
    /// </summary>
    public static readonly Dictionary<Rarity, Color> COLOR_RARITY_EFFECT =
        new Dictionary<Rarity, Color>()
    {
        { Rarity.Invalid, new Color(1f, 1f, 1f) },
        { Rarity._00, new Color(1f, 1f, 1f) },
        { Rarity._01, new Color(55f / 255f, 55f / 255f, 55f / 255f) },
        { Rarity._02, new Color(22f / 255f, 78f / 255f, 19f / 255f) },
        { Rarity._03, new Color(3f / 255f, 50f / 255f, 79f / 255f) },
        { Rarity._04, new Color(66f / 255f, 29f / 255f, 95f / 255f) },
        { Rarity._05, new Color(195f / 255f, 55f / 255f, 0f) },
        { Rarity.Global, new Color(1f, 1f, 1f) }
    };

    /// <summary>
    /// Tweens from the specified beginning rotation to rotation, with the given duration.
    /// </summary>
    /// <param name="obj">The object to perform the tween on.</param>
    /// <param name="duration">The duration of the tween.</param>
    /// <param name="from">The beginning rotation of the tween.</param>
    /// <param name="to">The ending rotation of the tween.</param>
    /// <returns>Returns the tween created by the method. If obj is null, returns null.</returns>
    public static TweenRotation begin_rotation(GameObject obj, float duration, Vector3 from, Vector3 to)
    {
        // if the object is null, just drop the command
        if (obj == null)
            return null;

        // perform the tween
        var tween = UITweener.Begin<TweenRotation>(obj, duration, 0f);
        // Set the endpoints before ResetToBeginning so that the reset samples the new starting
        // rotation, not the one left over from an earlier tween on this object.
        tween.from = from;
        tween.to = to;
        tween.ResetToBeginning();
        // A zero or negative duration jumps straight to the end rotation and disables the tween.
        // The caller then gets a tween that is already finished instead of one that runs for no
        // time.
        if (duration <= 0f)
        {
            tween.Sample(1f, true);
            tween.enabled = false;
        }

        return tween;
    }

    /// <summary>
    /// Tweens from the specified beginning rotation to rotation, with the given duration.
    /// </summary>
    /// <param name="comp">The component to perform the tween on.</param>
    /// <param name="duration">The duration of the tween.</param>
    /// <param name="from">The beginning rotation of the tween.</param>
    /// <param name="to">The ending rotation of the tween.</param>
    /// <returns>Returns the tween created by the method.</returns>
    public static TweenRotation begin_rotation(Component comp, float duration, Vector3 from, Vector3 to)
    {
        // comp is dereferenced before the null check in the GameObject overload is reached.
        return begin_rotation(comp.gameObject, duration, from, to);
    }

    /// <summary>
    /// Determines if the given vector is within the bounds (in 2d) of the bounds.
    /// </summary>
    /// <param name="bounds">The bounds.</param>
    /// <param name="point">The 2d vector whose contained status is to be determined.</param>
    /// <returns>Returns true if and only if the given bounds (in 2d) contains the given 2d point.</returns>
    public static bool contains_2D(this Bounds bounds, Vector2 point)
    {
        // Casting to Vector2 zeroes the z of both center and size. The test therefore ignores
        // depth, and a point at any z counts if its x and y are inside.
        bounds = new Bounds((Vector2)bounds.center, (Vector2)bounds.size);
        return bounds.Contains(point);
    }

    /// <summary>
    /// Determines if the given bounds is within the bounds (in 2d) of the target bounds.
    /// </summary>
    /// <param name="bounds">The first bounds.</param>
    /// <param name="other">The second bounds. When checking intersections, this is the target.</param>
    /// <returns>Returns true if and only if the bounds overlap (in 2d), using the Bounds.Intersects 
    /// function.</returns>
    public static bool contains_2D(this Bounds bounds, Bounds other)
    {
        // Both bounds are flattened to z = 0 before the test. Despite the name, this checks
        // overlap, not full containment.
        bounds = new Bounds((Vector2)bounds.center, (Vector2)bounds.size);
        other = new Bounds((Vector2)other.center, (Vector2)other.size);
        return bounds.Intersects(other);
    }

    public static bool contains_2D(this BoxCollider collider, Bounds bounds)
    {
        if (collider == null)
            return false;
        return collider.bounds.contains_2D(bounds);
    }

    /// <summary>
    /// Determines if the widget, which is assumed to be located at widget.Center, is within the bounds 
    /// (in 2d) of this collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="widget">A widget position.</param>
    /// <returns>Returns true if and only if the widget is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider collider, IWidgetBoardObject widget)
    {
        if (collider == null || widget == null)
            return false;

        var collider_bounds = collider.bounds;
        var point = (Vector2)widget.Center;

        // When the collider and widget are on different layers, their world positions belong to
        // different cameras. Both are converted to screen space so the test compares like with
        // like.
        if (collider.get_layer() != widget.get_layer())
        {
            // After this branch, the bounds are in screen pixels while the point comes from the
            // widget's own camera. This relies on both cameras covering the same screen.
            collider_bounds = collider.get_bounds_2D();
            point = widget.world_to_screen();
        }

        return collider_bounds.contains_2D(point);
    }

    /// <summary>
    /// Determines if this collider contains the 2D point (in 2D).
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="point">A 2D point.</param>
    /// <returns>Returns true if and only if the point is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider collider, Vector2 point)
    {
        if (collider == null)
            return false;
        return collider.bounds.contains_2D(point);
    }

    /// <summary>
    /// Determines if the target world object, which is assumed to be located on the center of its collider
    /// is within the bounds (in 2d) of this collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="world_object">The target world object to check.</param>
    /// <returns>Returns true if and only if the world object is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider collider, WorldObjectBase world_object)
    {
        if (collider == null || world_object == null)
            return false;

        var collider_bounds = collider.bounds;
        Vector2 point = world_object.Center;

        // With matching layers, world coordinates are compared directly. Otherwise both sides move
        // to screen space through their own layer's camera.
        if (collider.get_layer() != world_object.get_layer())
        {
            collider_bounds = collider.get_bounds_2D();
            point = world_object.world_to_screen();
        }

        return collider_bounds.contains_2D(point);
    }

    /// <summary>
    /// Determines if the given bounds is within the bounds (in 2d) of this collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="bounds">The bounds.</param>
    /// <returns>Returns true if and only if this collider overlaps the given bounds (in 2d).</returns>
	public static bool contains_2D(this BoxCollider2D collider, Bounds bounds)
	{
        if (collider == null)
            return false;
        return collider.bounds.contains_2D(bounds);
    }

    /// <summary>
    /// Determines if the widget, which is assumed to be located at widget.Center, is within the bounds 
    /// (in 2d) of this collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="widget">A widget position.</param>
    /// <returns>Returns true if and only if the widget is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider2D collider, IWidgetBoardObject widget)
    {
        if (collider == null || widget == null)
            return false;

        var collider_bounds = collider.bounds;
        var point = (Vector2)widget.Center;

        // With differing layers, the comparison moves to screen space. See the BoxCollider
        // overload.
        if (collider.get_layer() != widget.get_layer())
        {
            collider_bounds = collider.get_bounds_2D();
            point = widget.world_to_screen();
        }

        return collider_bounds.contains_2D(point);
    }

    /// <summary>
    /// Determines if this collider contains the 2D point (in 2D).
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="point">A 2D point.</param>
    /// <returns>Returns true if and only if the point is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider2D collider, Vector2 point)
    {
        if (collider == null)
            return false;
        return collider.bounds.contains_2D(point);
    }

    /// <summary>
    /// Determines if the target world object, which is assumed to be located on the center of its collider
    /// is within the bounds (in 2d) of this collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <param name="world_object">The target world object to check.</param>
    /// <returns>Returns true if and only if the world object is within this collider, in 2D.</returns>
    public static bool contains_2D(this BoxCollider2D collider, WorldObjectBase world_object)
    {
        if (collider == null || world_object == null)
            return false;

        var collider_bounds = collider.bounds;
        Vector2 point = world_object.Center;

        // The layer mismatch is resolved in screen space, using the same rule as the BoxCollider
        // overload.
        if (collider.get_layer() != world_object.get_layer())
        {
            collider_bounds = collider.get_bounds_2D();
            point = world_object.world_to_screen();
        }

        return collider_bounds.contains_2D(point);
    }

    /// <summary>
    /// Finds the UIPanel with the specified name that is a child of the parent GameObject in the 
    /// hierarchy passed in.
    /// </summary>
    /// <param name="script">The script whose parent to find.</param>
    /// <param name="name">The name of the panel to find.</param>
    /// <returns>Returns the panel with the specified name that is a child of the parent UIBase
    /// found using the script component passed in. Returns null if no panel is found.</returns>
    public static UIPanel find_panel(this MonoBehaviour script, string name)
    {
        return script.gameObject.find_panel_foreground(name);
    }

    /// <summary>
    /// Finds the UIPanel with the specified name that is a child of the parent GameObject in the 
    /// hierarchy passed in.
    /// </summary>
    /// <param name="obj">The game object.</param>
    /// <param name="name">The name.</param>
    /// <returns>Returns the panel with the specified name that is a child of the parent UIBase
    /// found using the obj. Returns null if no panel is found.</returns>
    public static UIPanel find_panel_foreground(this GameObject obj, string name)
    {
        return obj.transform.find_panel_foreground(name);
    }

    /// <summary>
    /// Finds the panel foreground.
    /// </summary>
    /// <param name="transform">The transform.</param>
    /// <param name="name">The name.</param>
    /// <returns>Returns the panel with the specified name that is a child of the parent UIBase
    /// found using the transform. Returns null if no panel is found.</returns>
    public static UIPanel find_panel_foreground(this Transform transform, string name)
    {
        // The search starts from the nearest UIBase above the transform, not from the transform
        // itself. Sibling panels under the same UIBase can match.
        var parent = NGUITools.FindInParents<UIBase>(transform);
        if (parent == null)
            return null;

        // With the default arguments, GetComponentsInChildren skips inactive objects, and the
        // first panel in hierarchy order with the name wins.
        var array = parent.GetComponentsInChildren<UIPanel>();
        foreach (var panel in array)
        {
            if (panel.name == name)
                return panel;
        }

        return null;
    }

    /// <summary>
    /// Gets the 2D bounds of the specified collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <returns>Returns the bounds of this collider, as it relates to its location on the 2D screen.</returns>
    public static Bounds get_bounds_2D(this BoxCollider collider)
    {
        // A null collider yields an empty bounds at the origin, which only contains the point
        // (0,0).
        if (collider == null)
            return new Bounds();

        var bounds = collider.bounds;
        Camera camera = collider.get_ui_camera();
        // Size is the screen-space span between the projected max and min corners. Under a
        // perspective camera this is the projection of the diagonal, not of the face. Depth is
        // dropped, so the result is a flat rectangle in pixels.
        var min_max = (Vector2)(camera.WorldToScreenPoint(bounds.max) - camera.WorldToScreenPoint(bounds.min));
        // The center is projected separately rather than averaged from the corners, so under
        // perspective it can differ from the midpoint of the projected corners.
        var center = (Vector2)(camera.WorldToScreenPoint(bounds.center));
        return new Bounds(center, min_max);
    }

    /// <summary>
    /// Gets the 2D bounds of the specified collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    /// <returns>Returns the bounds of this collider, as it relates to its location on the 2D screen.</returns>
    public static Bounds get_bounds_2D(this BoxCollider2D collider)
    {
        if (collider == null)
            return new Bounds();

        var bounds = collider.bounds;
        Camera camera = collider.get_ui_camera();
        var min_max = (Vector2)(camera.WorldToScreenPoint(bounds.max) - camera.WorldToScreenPoint(bounds.min));
        var center = (Vector2)(camera.WorldToScreenPoint(bounds.center));
        return new Bounds(center, min_max);
    }

    /// <summary>
    /// Gets the duration of the tween, using Include Delay to determine if the delay will be included.
    /// </summary>
    /// <param name="tween">The tween.</param>
    /// <param name="include_delay">If true, includes the delay.</param>
    /// <returns>Returns the duration of the tween, using Include Delay to determine if the delay will be included.</returns>
    public static float get_duration(this UITweener tween, bool include_delay = true)
    {
        if (tween == null)
            return 0f;
        // A null tween counts as zero length, so it never raises a maximum.
        return tween.duration + (include_delay ? tween.delay : 0f);
    }

    /// <summary>
    /// Gets the duration of the tweens, using Include Delay to determine if the delays will be included.
    /// </summary>
    /// <param name="tweens">The tweens.</param>
    /// <returns>Returns the duration of the tweens, using Include Delay to determine if the delay will be included.</returns>
    public static float get_duration(this IList<UITweener> tweens)
    {
        if (tweens.is_null_empty())
            return 0f;

        // The running maximum is seeded with the first entry's duration. The loop then starts at
        // index 0 again, which only repeats that comparison. Durations include each tween's delay
        // because the default argument is used.
        var max = tweens.first().get_duration();
        int count = tweens.Count;
        for (int i = 0; i < count; i++)
        {
            var duration = tweens[i].get_duration();
            max = duration > max ? duration : max;
        }

        return max;
    }

    /// <summary>
    /// Gets the UI camera corresponding to the target layer.
    /// </summary>
    /// <param name="layer">The target layer.</param>
    /// <returns>Returns the UI camera associated with the given layer. Returns null if the layer does
    /// not correspond to a UI layer.</returns>
    public static Camera get_ui_camera(int layer)
    {
        // Map layers resolve to the 3D camera and the UI layer to the 2D camera. Any other layer
        // has no camera, which the callers treat as "no match" or a zero position.
        if (LayerDefinitions.is_map(layer))
            return UIManager.Camera3D;
        else if (layer == LayerDefinitions.UI)
            return UIManager.Camera2D;
        return null;
    }

    /// <summary>
    /// Gets the UI camera corresponding to the component's layer.
    /// </summary>
    /// <param name="component">The target component.</param>
    /// <returns>Returns the UI camera associated with the given component's layer. Returns null 
    /// if the layer does not correspond to a UI layer.</returns>
    public static Camera get_ui_camera(this Component component)
    {
        if (component == null)
            return null;
        return get_ui_camera(component.get_layer());
    }

    /// <summary>
    /// Determines if the button has an event delegate with a matching method name.
    /// </summary>
    /// <param name="button">The button to check.</param>
    /// <param name="action">An action delegate representing a callback method.</param>
    /// <returns>
    /// Returns true if and only if the button has an event delegate with a method name equal
    /// to the method name of the target action delegate.
    /// </returns>
	public static bool has_action(this UIButton button, Action action)
	{
        if (button == null || action == null)
            return false;

        var target_name = action.Method.Name;

        // Delegates are matched by method name only, not by target object. Any handler with the
        // same method name on another component also counts.
        var ed = button.onClick.Find(x => x.methodName == target_name);

        if (ed == null)
        {
            // Hold buttons keep extra press handlers, which are searched only when no click
            // handler matched.
            var hold_button = button as UIButtonHold;
            if (hold_button != null)
                ed = hold_button.OnPressEvents.Find(x => x.methodName == target_name);
        }
        
        return ed != null;
    }

    /// <summary>
    /// Sets and increments the profit per second of the label, given current and target.
    /// Uses increment_profit_per_second_coroutine.
    /// </summary>
    public static void increment_profit_per_second(this UILabel label, CurrencyType currency_type, double current, double target,
        int sign = 0, int precision = 2, bool trim_zeros = true,
        float frame_delta = 2f, bool linear = false, Action callback = null)
    {
        if (label == null || !label.gameObject.activeInHierarchy)
            return;
        // The call is dropped for an inactive label. Presumably a coroutine could not be started
        // on it, so the label keeps its old text and the callback never runs.
        label.start_incrementing(increment_profit_per_second_coroutine(label, currency_type,
            current, target, sign, precision, trim_zeros, frame_delta, linear, callback));
    }

    /// <summary>
    /// Sets and increments the text of the label, given current, target, and formatted_string.
    /// Uses increment_text_coroutine.
    /// </summary>
    public static void increment_text(this UILabel label, double current, double target,
        int precision = 2, bool trim_zeros = true, string formatted_string = null,
        float frame_delta = 2f, bool linear = false, Action callback = null)
    {
        if (label == null || !label.gameObject.activeInHierarchy)
            return;
        label.start_incrementing(increment_text_coroutine(label, current, target, precision,
            trim_zeros, formatted_string, frame_delta, linear, callback));
    }

    /// <summary>
    /// Sets and increments the text of each label, given current, target, and formatted_string.
    /// Uses increment_text_coroutine.
    /// </summary>
    public static void increment_text(this UILabel[] labels, double current, double target,
        int precision = 2, bool trim_zeros = true, string formatted_string = null,
        float frame_delta = 2f, bool linear = false, Action callback = null)
    {
        if (labels.is_null_empty())
            return;

        int count = labels.Length;
        for (int i = 0; i < count; i++)
        {
            var label = labels[i];
            if (!label.is_active())
                continue;

            // Each active label gets its own coroutine with the same callback, so the callback
            // runs once per active label, not once for the array.
            label.start_incrementing(increment_text_coroutine(label, current, target, precision, trim_zeros,
                formatted_string, frame_delta, linear, callback));
        }
    }

    /// <summary>
    /// Sets and increments the timer of the label, given current target and using increment_timer_coroutine.
    /// </summary>
    public static void increment_timer(this UILabel label, double current, double target, float frame_delta = 2f,
        bool linear = false, Action callback = null)
    {
        if (label == null || !label.gameObject.activeInHierarchy)
            return;
        label.start_incrementing(increment_timer_coroutine(label, current, target, frame_delta, linear, callback));
    }

    /// <summary>
    /// Sets and increments the timer of each label, given current target and using increment_timer_coroutine.
    /// </summary>
    public static void increment_timer(this UILabel[] labels, double current, double target, float frame_delta = 2f,
        bool linear = false, Action callback = null)
    {
        if (labels.is_null_empty())
            return;

        int count = labels.Length;
        for (int i = 0; i < count; i++)
        {
            var label = labels[i];
            if (!label.is_active())
                continue;

            // The callback is shared, so it is invoked once for each active label that finishes.
            label.start_incrementing(increment_timer_coroutine(label, current, target, frame_delta, linear, callback));
        }
    }

    /// <summary>
    /// Increments the text of the label, given current, target, using frame_delta to determine speed.
    /// </summary>
    /// <param name="label">The target label to swing.</param>
    /// <param name="current">The current value.</param>
    /// <param name="target">The target value to swing towards.</param>
    /// <param name="sign">E.g., SIGN_PLUS (+).</param>
    /// <param name="precision">Precision of the double. Use a negative value to avoid rounding off the 
    /// original double value.</param>
    /// <param name="trim_zeros">If true, trims the trailing zeros.</param>
    /// <param name="frame_delta">Refers to the speed of the double swing effect. Lower is faster.</param>
    /// <param name="linear">If true, applies a linear value chaning method. By default, uses easing.</param>
    /// <param name="callback">A Method to call when the process is complete. If (callback == null), will not call anything.</param>
    /// <returns>Returns the enumerator to increment the value of the label.</returns>
    public static IEnumerator increment_profit_per_second_coroutine(UILabel label, CurrencyType currency_type, double current, double target,
        int sign = 0, int precision = 2, bool trim_zeros = true, float frame_delta = 2,
        bool linear = false, Action callback = null)
    {
        // sanity check
        if (label == null)
            yield break;

        // difference between the target and the current, used for linear increase
        var delta = target - current;
        // The sign of the starting gap tells which side the target is on. If current already
        // equals target, the loop body never runs, no text is written and the callback fires at
        // once.
        var sign_of_delta = Math.Sign(delta);

        // iterate until the two values are equal, true equality might never occur
        while (current != target)
        {
            // wait for new UI frame
            yield return UIManager.WAIT_FOR_UI_REFRESH;

            // difference between the target and the current, for easing
            var dx = target - current;
            // The abs value computed here is overwritten below before it is read. The check that
            // decides snapping uses the value recomputed after the step.
            var abs = Math.Abs(dx);
            // Linear mode adds a fixed share of the original delta each frame, so it covers the
            // whole distance in about 1 / frame_delta seconds (0.5s for 2). Easing adds a share of
            // the remaining gap, so it slows down as it nears the target. In both modes a larger
            // frame_delta moves faster.
            if (linear)
                current += delta * frame_delta * Time.deltaTime;
            else
                current += dx * frame_delta * Time.deltaTime;

            // recalcuate the dx
            dx = target - current;
            abs = Math.Abs(dx);

            // ensure that we are not leaving a dx below a certain amount, and not swapping sides
            if (Math.Sign(dx) != sign_of_delta || abs <= 0.01 ||
                (precision >= 0 && abs <= 1.0))
            {
                current = target;
            }

            // format the double specifically for the panel profit per second
            string profit = StringHelper.build_string(currency_type, current, sign, precision, trim_zeros);

            // set the double of the label
            label.set_loc("LABEL_PROFIT_PER_SECOND", profit);
        }

        // perform a callback, if applicable
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Increments the text of the label, given current, target, using frame_delta to determine speed.
    /// </summary>
    /// <param name="label">The target label to swing.</param>
    /// <param name="current">The current value.</param>
    /// <param name="target">The target value to swing towards.</param>
    /// <param name="precision">Precision of the double. Use a negative value to avoid rounding off the 
    /// original double value.</param>
    /// <param name="trim_zeros">If true, trims the trailing zeros.</param>
    /// <param name="formatted_string">Formatted string to modify how the text will be displayed.</param>
    /// <param name="frame_delta">Refers to the speed of the double swing effect. Lower is faster.</param>
    /// <param name="linear">If true, applies a linear value chaning method. By default, uses easing.</param>
    /// <param name="callback">A Method to call when the process is complete. If (callback == null), will not call anything.</param>
    /// <returns>Returns the enumerator to increment the value of the label.</returns>
    public static IEnumerator increment_text_coroutine(UILabel label, double current, double target,
        int precision = 2, bool trim_zeros = true, string formatted_string = null,
        float frame_delta = 2, bool linear = false, Action callback = null)
    {
        // sanity check
        if (label == null)
            yield break;

        // difference between the target and the current, used for linear increase
        var delta = target - current;
        // If current equals target on entry, nothing is written to the label and the callback is
        // invoked immediately.
        var sign_of_delta = Math.Sign(delta);
        
        // iterate until the two values are equal, true equality might never occur
        while (current != target)
        {
            // wait for new UI frame
            yield return UIManager.WAIT_FOR_UI_REFRESH;

            // difference between the target and the current, for easing
            var dx = target - current;
            var abs = Math.Abs(dx);
            if (linear)
                current += delta * frame_delta * Time.deltaTime;
            else
                current += dx * frame_delta * Time.deltaTime;

            // recalcuate the dx
            dx = target - current;
            abs = Math.Abs(dx);

            // ensure that we are not leaving a dx below a certain amount, and not swapping sides
            if (Math.Sign(dx) != sign_of_delta || abs <= 0.01 ||
                (precision >= 0 && abs <= 1.0))
            {
                current = target;
            }

            // if no formatted string, set as normal
            if (string.IsNullOrEmpty(formatted_string))
                label.set_value(StringHelper.to_string(current, precision, trim_zeros));

            // else format the string
            else
                label.set_value(string.Format(formatted_string, StringHelper.to_string(current, precision, trim_zeros)));
        }

        // perform a callback, if applicable
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Increments the timer of the label, given current target, using frame_delta to determine speed.
    /// </summary>
    /// <param name="label">The target label to swing.</param>
    /// <param name="current">The current value.</param>
    /// <param name="target">The target value to swing towards.</param>
    /// <param name="frame_delta">Refers to the speed of the double swing effect. Lower is faster.</param>
    /// <param name="linear">If true, applies a linear value chaning method. By default, uses easing.</param>
    /// <param name="callback">A Method to call when the process is complete. If (callback == null), will not call anything.</param>
    /// <returns>Returns the enumerator to increment the value of the label.</returns>
    public static IEnumerator increment_timer_coroutine(UILabel label, double current, double target, float frame_delta = 2,
        bool linear = false, Action callback = null)
    {
        // sanity check
        if (label == null)
            yield break;

        // difference between the target and the current, used for linear increase
        var delta = target - current;
        // If current equals target on entry, the timer text is not set and the callback runs
        // immediately.
        var sign_of_delta = Math.Sign(delta);

        // iterate until the two values are equal, true equality might never occur
        while (current != target)
        {
            // wait for new UI frame
            yield return UIManager.WAIT_FOR_UI_REFRESH;

            // difference between the target and the current, for easing
            var dx = target - current;
            var abs = Math.Abs(dx);
            // Unlike the text coroutines, the snap test here runs before the step and has no
            // precision rule. The frame that reaches the 0.01 gap or overshoots is still displayed
            // before the next frame snaps. A timer can therefore show a value slightly past target
            // for one frame, and it eases on fractional seconds down to 0.01.
            if (Math.Sign(dx) != sign_of_delta || abs <= 0.01)
                current = target;
            else if (linear)
                current += delta * frame_delta * Time.deltaTime;
            else
                current += dx * frame_delta * Time.deltaTime;

            // format the timer text
            label.set_timer(current);
        }

        // perform a callback, if applicable
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Determines if any of the tweens are playing.
    /// </summary>
    /// <param name="tweens">A list of tweens to check.</param>
    /// <returns>Returns true if at least one of the tweens is playing.</returns>
	public static bool is_any_playing(this IList<UITweener> tweens)
	{
        if (tweens == null)
            return false;

        int count = tweens.Count;
        for (int i = 0; i < count; i++)
        {
            var tween = tweens[i];

            if (tween == null)
                continue;
            // Any enabled tween on an active object counts as playing, including looping and
            // ping-pong tweens, which never disable themselves.
            if (tween.enabled && tween.gameObject.activeInHierarchy)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if any of the particle systems are playing.
    /// </summary>
    /// <param name="particle_systems">A list of particle systems to check.</param>
    /// <returns>Returns true if at least one of the particle systems is playing.</returns>
    public static bool is_any_playing(this IList<ParticleSystem> particle_systems)
    {
        if (particle_systems.is_null_empty())
            return false;

        int count = particle_systems.Count;
        for (int i = 0; i < count; i++)
        {
            var particle = particle_systems[i];

            if (particle == null)
                continue;
            // A system only counts as playing while its object is active in the hierarchy.
            if (particle.isPlaying && particle.gameObject.activeInHierarchy)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if any of the tweens are playing, excluding those that are looped.
    /// </summary>
    /// <param name="tweens">A list of tweens to check.</param>
    /// <returns>Returns true if at least one of the tweens is inside the list.</returns>
    public static bool is_any_playing_once(this IList<UITweener> tweens)
    {
        if (tweens == null)
            return false;

        int count = tweens.Count;
        for (int i = 0; i < count; i++)
        {
            var tween = tweens[i];

            if (tween == null)
                continue;
            // Looping and ping-pong tweens are excluded, so this can become false while those keep
            // running.
            if (tween.style == UITweener.Style.Once && tween.enabled && tween.gameObject.activeInHierarchy)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Gets sprite's center in the local space of the game object.
    /// </summary>
    /// <param name="sprite">The sprite.</param>
    /// <returns>Returns the center of the specific sprite, in its local space (as opposed to the center of
    /// the sprite, which is in world space).</returns>
    public static Vector2 local_center(this UISprite sprite)
	{
		if (sprite == null)
			return Vector2.zero;

        var pivot_offset = sprite.pivotOffset;
        // pivotOffset is the pivot as a 0-1 fraction of the size, so the result is the center's
        // offset from the pivot. For example, a 100x40 sprite with a bottom-left pivot (0,0) gives
        // (50, 20). A centered pivot (0.5,0.5) gives (0, 0).
        return new Vector2((0.5f - pivot_offset.x) * sprite.width, (0.5f - pivot_offset.y) * sprite.height);
	}

    public static void mark_parent_has_changed(GameObject obj)
    {
        if (obj == null)
            return;

        // mark the parent as changed for each widget
        var widgets = obj.GetComponentsInChildren<UIWidget>();
        int count = widgets.Length;
        for (int i = 0; i < count; i++)
        {
            var widget = widgets[i];
            widget.ParentHasChanged();
        }

        // if the object has an offset, mark the parent as changed for its button
        var offset = obj.GetComponent<UIButtonOffset>();
        if (offset != null)
            offset.ParentHasChanged();
    }

    /// <summary>
    /// Matches the screen position of the target to the source. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this Component source, Component target)
    {
        if (source == null || target == null)
            return;
        source.transform.match_screen_position(target.transform);
    }

    /// <summary>
    /// Matches the screen position of the target to the source. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this Component source, GameObject target)
    {
        if (source == null || target == null)
            return;
        source.transform.match_screen_position(target.transform);
    }

    /// <summary>
    /// Matches the screen position of the target to the source. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this GameObject source, Component target)
    {
        if (source == null || target == null)
            return;
        source.transform.match_screen_position(target.transform);
    }

    /// <summary>
    /// Matches the screen position of the target to the source. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this GameObject source, GameObject target)
    {
        if (source == null || target == null)
            return;
        source.transform.match_screen_position(target.transform);
    }

    /// <summary>
    /// Matches the screen position of the target collider to the source transform. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this Transform source, BoxCollider target)
    {
        if (source == null)
            return;

        // ensure that the source is a UI object
        if (source.get_layer() != LayerDefinitions.UI)
            return;

        // perform the match, using the target's camera
        var camera = target.get_ui_camera();
        if (camera == null)
            return;

        // if the target is already on the 2D camera, copy the position directly
        if (camera == UIManager.Camera2D)
        {
            source.position = target.bounds.center;
            return;
        }

        // convert the target collider's world position to screen position
        var target_screen = (Vector2)camera.WorldToScreenPoint(target.bounds.center);

        // convert the target screen position to the orthographic 2D camera
        source.position = UIManager.Camera2D.ScreenToWorldPoint(target_screen);
    }

    /// <summary>
    /// Matches the screen position of the target transform to the source transform. Works across layers, such as UI to Map, and Map to UI.
    /// </summary>
    /// <param name="source">The first transform.</param>
    /// <param name="target">The second transform.</param>
    public static void match_screen_position(this Transform source, Transform target)
    {
        if (source == null)
            return;

        // ensure that the source is a UI object
        if (source.get_layer() != LayerDefinitions.UI)
            return;

        // perform the match, using the target's camera
        var camera = target.get_ui_camera();
        if (camera == null)
            return;

        // if the target is already on the 2D camera, copy the position directly
        if (camera == UIManager.Camera2D)
        {
            source.position = target.position;
            return;
        }

        // convert the target position to screen position
        var target_screen = (Vector2)camera.WorldToScreenPoint(target.position);

        // convert the target screen position to the orthographic 2D camera
        source.position = UIManager.Camera2D.ScreenToWorldPoint(target_screen);
    }

    public static void match_screen_position(this Transform source, WorldObjectBase target, Direction direction)
    {
        if (source == null)
            return;

        // ensure that the source is a UI object
        if (source.get_layer() != LayerDefinitions.UI)
            return;

        // perform the match, using the target's camera
        var camera = target.get_ui_camera();
        if (camera == null)
            return;

        // Unlike the other overloads, a target on the 2D camera is still projected through the
        // screen, because there is no direct copy here.
        var target_point = Vector3.zero;

        // Any direction outside the five listed falls back to the object's center.
        switch(direction)
        {
            case Direction.Bottom: target_point = target.Bottom; break;
            case Direction.Center: target_point = target.Center; break;
            case Direction.Left: target_point = target.Left; break;
            case Direction.Right: target_point = target.Right; break;
            case Direction.Top: target_point = target.Top; break;
            default: target_point = target.Center; break;
        }

        // convert the target position to screen position
        var target_screen = (Vector2)camera.WorldToScreenPoint(target_point);

        // convert the target screen position to the orthographic 2D camera
        source.position = UIManager.Camera2D.ScreenToWorldPoint(target_screen);
    }

    #region Playback

    /// <summary>
    /// Plays the specified animation and retrieves the total length of the clip.
    /// </summary>
    /// <param name="animation">The animation to play.</param>
    /// <returns>Returns the total length of the clip, and 0 if invalid.</returns>
    public static float play(this Animation animation)
    {
        if (animation == null || animation.clip == null)
            return 0f;

        // The object is activated before playing, because an Animation on an inactive object does
        // not run.
        NGUITools.SetActive(animation, true);
        animation.enabled = true;
        animation.Play();
        return animation.clip.length;
    }

    /// <summary>
    /// Plays the specified animations and retrieves the total length of the longest clip inside the list.
    /// </summary>
    /// <param name="animations">A list of animations to play.</param>
    /// <returns>Returns the total length of the longest clip, and 0 if invalid.</returns>
    public static float play(this IList<Animation> animations)
    {
        if (animations.is_null_empty())
            return 0f;

        float total_animation_time = 0f;

        int count = animations.Count;
        for (int i = 0; i < count; i++)
        {
            var animation = animations[i];

            if (animation == null || animation.clip == null)
                continue;

            NGUITools.SetActive(animation, true);
            animation.enabled = true;
            animation.Play();
            // As in the single-animation overload, an animation with no clip is skipped above.
            total_animation_time = Mathf.Max(total_animation_time, animation.clip.length);
        }

        return total_animation_time;
    }

    /// <summary>
    /// Plays the target particle systems.
    /// </summary>
    /// <param name="particle_systems">A list of particle systems to play.</param>
    /// <returns>Returns the total playtime of the particle systems.</returns>
    public static float play(this IList<ParticleSystem> particle_systems)
    {
        if (particle_systems.is_null_empty())
            return 0f;

        float max_playtime = 0f;
        int count = particle_systems.Count;
        for (int i = 0; i < count; i++)
        {
            var particle = particle_systems[i];
            if (particle == null)
                continue;
            if (particle.gameObject.activeInHierarchy)
            {
                // The time is rewound first, so a system that is already running restarts instead
                // of continuing.
                particle.time = 0f;
                particle.Play();
                // Only the constant start lifetime and start delay are counted, so systems using
                // curves or random ranges report just their constant field. Inactive systems
                // neither play nor count toward the maximum.
                max_playtime = Mathf.Max(max_playtime, particle.main.startLifetime.constant +
                    particle.main.startDelay.constant);
            }
        }

        return max_playtime;
    }

    /// <summary>
    /// Plays the given tween and retrieves the total length of the tween (including the delay).
    /// </summary>
    /// <param name="tween">The tween to play.</param>
    /// <param name="forward">If true, plays forward.</param>
    /// <param name="reset">If reset is true and the tween is playing forward, resets the tween's
    /// playback head to the beginning.</param>
    /// <returns>Returns the total length of the tween (including the delay).</returns>
    public static float play(this UITweener tween, bool forward = true, bool reset = true)
    {
        if (tween == null)
            return 0f;

        // Resetting only applies when playing forward. A reverse play continues from wherever the
        // tween currently is.
        if (reset && forward)
            tween.ResetToBeginning();
        if (forward)
            tween.PlayForward();
        else
            tween.PlayReverse();
        // The duration returned is the full length plus delay, even when the tween resumes from
        // partway through.
        return tween.get_duration();
    }

    /// <summary>
    /// Plays the list of tweens and retrieves the total length of the longest tween (including
    /// the delay).
    /// </summary>
    /// <param name="tweens">A list of tweens to play.</param>
    /// <param name="forward">If true, plays forward.</param>
    /// <param name="reset">If reset is true and the tween is playing forward, resets the tween's
    /// playback head to the beginning.</param>
    /// <returns>Returns the total length of the longest tween (including the delay).</returns>
    public static float play(this IList<UITweener> tweens, bool forward = true, bool reset = true)
    {
        UITweener tween;
        return tweens.play(forward, reset, out tween);
    }

    /// <summary>
    /// Plays the list of tweens and retrieves the total length of the longest tween (including
    /// the delay).
    /// </summary>
    /// <param name="tweens">A list of tweens to play.</param>
    /// <param name="forward">If true, plays forward.</param>
    /// <param name="reset">If reset is true and the tween is playing forward, resets the tween's
    /// playback head to the beginning.</param>
    /// <param name="final_tween">The final tween to call when the animation is finished playing,
    /// when there are multiple tweens being played. Can be used to add callbacks.</param>
    /// <returns>Returns the total length of the longest tween (including the delay).</returns>
    public static float play(this IList<UITweener> tweens, bool forward, bool reset, out UITweener final_tween)
    {
        final_tween = null;
        if (tweens.is_null_empty())
            return 0f;

        float total_tween_time = 0f;

        int count = tweens.Count;
        for (int i = 0; i < count; i++)
        {
            var tween = tweens[i];
            // Every tween is played, whether or not it becomes final_tween.
            var duration = tween.play(forward, reset);
            // The first tween is always taken, and it is replaced only by one that is strictly
            // longer. On ties, the earliest tween in the list stays as final_tween. Attach
            // completion callbacks to this tween to fire when the longest one ends.
            if (final_tween == null || duration > total_tween_time)
            {
                final_tween = tween;
                // The stored duration is read back from the chosen tween. It matches what play
                // returned, since both include the delay.
                total_tween_time = final_tween.get_duration();
            }
        }

        return total_tween_time;
    }

    #endregion

    /// <summary>
    /// Refreshes all widgets in the list.
    /// </summary>
    /// <param name="widgets">A list of widgets to refresh.</param>
    public static void refresh(this IList<WidgetBase> widgets)
    {
        if (widgets.is_null_empty())
            return;

        int count = widgets.Count;
        for (int i = 0; i < count; i++)
        {
            var widget = widgets[i];
            if (widget != null)
                widget.refresh();
        }
    }

    public static void refresh_anchors(this IList<AspectRatioDefinition> definitions)
    {
        if (definitions.is_null_or_empty())
            return;

        AspectRatioDefinition definition = null;

        // iterate through the list of aspect ratio definitions.
        int definition_count = definitions.Count;
        for (int i = 0; i < definition_count; i++)
        {
            var ar_def = definitions[i];
            if (ar_def == null)
                continue;
            // If several definitions share the current aspect ratio, the last one in the list
            // wins.
            if (ar_def.AspectRatio == UIManager.AspectRatio)
                definition = ar_def;
        }

        if (definition == null)
            return;

        // get the anchors
        var anchors = definition.Anchors;

        // iterate through the array of anchors
        int anchor_count = anchors.Length;
        for (int i = 0; i < anchor_count; i++)
        {
            var anchor = anchors[i];

            // ensure that the anchor is valid
            if (anchor == null)
                continue;

            // obtain the offset that should be contained inside the anchor local offset
            var target_offset = definition.AnchorOffsetsDefault.value_or_default(i);

            // if this is the same offset, can skip
            if (MathHelperZoo.approximately(anchor.relativeOffset.y, (double)target_offset, 0.01))
                continue;

            // else update
            anchor.relativeOffset = new Vector2(0f, target_offset);
            // The anchor is enabled so the new offset is applied on its next update.
            anchor.enabled = true;
        }
    }

    public static void reset(this Animation animation)
    {
        if (animation == null)
            return;

        // The order Rewind, Play, Sample, Stop applies the first frame to the object immediately,
        // then halts. Rewind alone only moves the time without writing the pose, and Stop without
        // Sample would leave the last applied values in place.
        animation.Rewind();
        animation.Play();
        animation.Sample();
        animation.Stop();
    }
    
    public static void reset(this IList<Animation> animations)
    {
        if (animations.is_null_empty())
            return;
        int animation_count = animations.Count;
        for (int i = 0; i < animation_count; i++)
            animations[i].reset();
    }

    public static void reset(this Animation animation, string clip_name)
    {
        if (animation == null)
            return;

        // This uses the same sequence as the parameterless reset, limited to the named clip.
        animation.Rewind(clip_name);
        animation.Play(clip_name);
        animation.Sample();
        animation.Stop();
    }

    /// <summary>
    /// Resets the tween.
    /// </summary>
    /// <param name="tween">Tween to reset.</param>
    /// <param name="is_relative">If true, preserves relative anchoring by making the tween
    /// restore its starting values.</param>
    public static void reset(this UITweener tween, bool is_relative = true)
    {
        if (tween == null)
            return;

        // Both branches leave the tween reset and disabled. Only the order of the two steps
        // differs, so ResetToBeginning runs either while the tween is still enabled or after it
        // has been disabled.
        if (is_relative)
        {
            tween.ResetToBeginning();
            tween.enabled = false;
        }
        else
        {
            tween.enabled = false;
            tween.ResetToBeginning();
        }
    }

    /// <summary>
    /// Resets the list of tween controllers.
    /// </summary>
    /// <param name="tween_controllers">Tween controllers to reset.</param>
    /// <param name="is_relative">If true, preserves relative anchoring by making the tween.</param>
    public static void reset(this TweenController[] tween_controllers, bool is_relative = true)
    {
        if (tween_controllers.is_null_empty())
            return;
        for (int i = 0; i < tween_controllers.Length; i++)
        {
            var tween_controller = tween_controllers[i];
            if (tween_controller != null)
                tween_controller.reset();
        }
    }

    public static void restore_buttons(Component parent)
    {
        if (parent == null)
            return;
        restore_buttons(parent.gameObject);
    }

    /// <summary>
    /// Restores the disabled buttons upon being re-enabled.
    /// </summary>
    /// <param name="parent">Highest hierarchy object with buttons that need to be restored.</param>
    public static void restore_buttons(GameObject parent)
    {
        if (parent == null)
            return;

        // grab all buttons
        var buttons = parent.GetComponentsInChildren<UIButton>();

        // perform a restoration on each button
        int count = buttons.Length;
        for (int i = 0; i < count; i++)
            restore_button(buttons[i]);
    }

    /// <summary>
    /// Restores the disabled buttons upon being re-enabled.
    /// </summary>
    /// <param name="button">A potential button to restore.</param>
    public static void restore_button(UIButton button)
    {
        if (button == null)
            return;

        // if the button had a reason to disable, determine its state
        if (button.DisableRequests != null)
        {
            if (button.WasAvailable.HasValue)
                button.IsAvailable = button.WasAvailable.Value;
            else
                button.IsAvailable = true;
        }
        else
            button.IsAvailable = true;

        button.DisableRequests = null;
    }

    /// <summary>
    /// Resets the list of tweens.
    /// </summary>
    /// <param name="tweens">Tweens to reset.</param>
    /// <param name="is_relative">If true, preserves relative anchoring by making the tween</param>
    /// restore its starting values.
    public static void reset(this IList<UITweener> tweens, bool is_relative = true)
    {
        if (tweens == null)
            return;
        int size = tweens.Count;
        // Tweens are reset from last to first. An entry must not be null, because reset is called
        // directly on each element. The extension does handle null, so a null element is skipped
        // safely.
        for (int i = size - 1; i >= 0; --i)
            tweens[i].reset(is_relative);
    }

    /// <summary>
    /// Performs a special sampling on animations, instantly moving their current values to the
    /// target position.
    /// </summary>
    /// <param name="tween">The tween to sample</param>
    /// <param name="value">Sampled value.</param>
    public static void sample(this UITweener tween, float value)
    {
        if (tween == null)
            return;
        // Sampling at 1 or above passes finished = true. A sampled end state is treated as
        // completion, while partial samples are not. The tween is disabled either way, so it stays
        // at the sampled value.
        tween.Sample(value, value >= 1f);
        tween.enabled = false;
    }

    /// <summary>
    /// Performs a special sampling on animations, instantly moving their current values to the
    /// target position.
    /// </summary>
    /// <param name="tweens">The tweens to sample</param>
    /// <param name="value">Sampled value.</param>
    public static void sample(this IList<UITweener> tweens, float value)
    {
        if (tweens == null)
            return;

        int size = tweens.Count;
        for (int i = size - 1; i >= 0; --i)
            tweens[i].sample(value);
    }

    /// <summary>
    /// Sets the transparency to the given value.
    /// </summary>
    /// <param name="widgets">A list of widgets to change the transparency level of.</param>
    /// <param name="alpha">The alpha level of the given widget.</param>
    public static void set_alpha(this IList<UIWidget> widgets, float alpha)
    {
        if (widgets.is_null_empty())
            return;

        int count = widgets.Count;
        for (int i = 0; i < count; i++)
            if (widgets[i] != null)
                widgets[i].alpha = alpha;
    }

    /// <summary>
    /// Sets the specified buttons as available or unavailable.
    /// </summary>
    /// <param name="list">List of buttons to possibly make available.</param>
    public static void set_available(this IList<UIButton> list, bool value)
    {
        if (list.is_null_or_empty())
            return;

        int size = list.Count;
        for (int i = 0; i < size; i++)
            list[i].IsAvailable = value;
    }

    /// <summary>
    /// Sets the color of the widget to the specified color.
    /// </summary>
    /// <param name="widget">The target widget to set the color of.</param>
    /// <param name="color">The target color.</param>
    public static void set_color(UIWidget widget, Color color)
    {
        if (widget == null)
            return;
        widget.color = color;
    }

    /// <summary>
    /// Sets the color of the widgets to the specified color.
    /// </summary>
    /// <param name="widgets">The target widgets to set the color of.</param>
    /// <param name="color">The target color.</param>
    public static void set_color(UIWidget[] widgets, Color color)
    {
        if (widgets.is_null_empty())
            return;

        int size = widgets.Length;
        for (int i = 0; i < size; ++i)
            set_color(widgets[i], color);
    }

    /// <summary>
    /// Sets the color of the widget to the color that represents the target rarity value.
    /// </summary>
    /// <param name="widget">The target widget to set the color of.</param>
    /// <param name="rarity">The target rarity value, which corresponds to the color to set the widget to.</param>
    public static void set_color(this UIWidget widget, Rarity rarity)
    {
        // The rarity must be a key in COLOR_RARITY, or the dictionary indexer throws
        // KeyNotFoundException. The same holds for COLOR_RARITY_EFFECT below.
        set_color(widget, COLOR_RARITY[rarity]);
        // The effect colour is applied only when the widget is a UILabel. For other widgets the
        // cast yields null and the call returns.
        set_color_effect(widget as UILabel, rarity);
    }

    /// <summary>
    /// Sets the color of the widgets to the color that represents the target rarity value.
    /// </summary>
    /// <param name="widgets">The target widgets to set the color of.</param>
    /// <param name="rarity">The target rarity value, which corresponds to the color to set the widgets to.</param>
    public static void set_color(this UIWidget[] widgets, Rarity rarity)
    {
        if (widgets.is_null_empty())
            return;

        int size = widgets.Length;
        for (int i = 0; i < size; ++i)
            set_color(widgets[i], rarity);
    }

    /// <summary>
    /// Sets the color of the label's effect to the color that represents the target rarity value.
    /// </summary>
    /// <param name="label">The target label to set the effect color of.</param>
    /// <param name="rarity">The target rarity value, which corresponds to the color to set the effects to.</param>
    public static void set_color_effect(UILabel label, Rarity rarity)
    {
        // The indexer throws for a rarity that is missing from COLOR_RARITY_EFFECT, even when the
        // label is null.
        set_color_effect(label, COLOR_RARITY_EFFECT[rarity]);
    }

    /// <summary>
    /// Sets the label's effect color.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="color">The target color.</param>
    public static void set_color_effect(UILabel label, Color color)
    {
        if (label == null)
            return;
        label.effectColor = color;
    }

    /// <summary>
    /// Sets the fill amount of the sprite.
    /// </summary>
    /// <param name="sprite">The target sprite.</param>
    /// <param name="fill_amount">The target fill amount, as a float.</param>
    public static void set_fill(this UIBasicSprite sprite, double fill_amount)
    {
        if (sprite == null)
            return;
        // The double is narrowed to float. Range checking is left to fillAmount.
        sprite.fillAmount = (float)fill_amount;
    }

    /// <summary>
    /// Sets the fill amount of the sprite.
    /// </summary>
    /// <param name="sprite">The target sprite.</param>
    /// <param name="fill_amount">The target fill amount, as a float.</param>
    public static void set_fill(this UIBasicSprite sprite, float fill_amount)
    {
        if (sprite == null)
            return;
        sprite.fillAmount = fill_amount;
    }

    /// <summary>
    /// Sets the fill amount of the sprites.
    /// </summary>
    /// <param name="sprites">The target sprites.</param>
    /// <param name="fill_amount">The target fill amount, as a float.</param>
    public static void set_fill(this UIBasicSprite[] sprites, double fill_amount)
    {
        if (sprites.is_null_empty())
            return;

        int count = sprites.Length;
        for (int i = 0; i < count; i++)
            sprites[i].set_fill(fill_amount);
    }

    /// <summary>
    /// Sets the fill amount of the sprites.
    /// </summary>
    /// <param name="sprites">The target sprites.</param>
    /// <param name="fill_amount">The target fill amount, as a float.</param>
    public static void set_fill(this UIBasicSprite[] sprites, float fill_amount)
    {
        if (sprites.is_null_empty())
            return;

        int count = sprites.Length;
        for (int i = 0; i < count; i++)
            sprites[i].set_fill(fill_amount);
    }

    /// <summary>
    /// Loads the string from localization using the given key, and sets the value of the label using it.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="d">The object (in this case, the double) that will be passed into the localization.</param>
    /// <param name="loc_key">The localization key that will be used to find the value.</param>
    public static void set_loc(this UILabel label, string loc_key, double d)
    {
        if (label == null || string.IsNullOrEmpty(loc_key))
            return;
        // The number is always formatted with two decimals, with trailing zeros trimmed.
        label.text = Localization.Format(loc_key, StringHelper.to_string(d, 2, true));
    }

    /// <summary>
    /// Loads the string from localization using the given key, and sets the value of the label using it.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="args">Variable-length arguments that are backed by an array. The 
    /// string taken from the localization must end in {0} in order to be properly replaced.</param>
    /// <param name="loc_key">The localization key that will be used to find the value.</param>
    public static void set_loc(this UILabel label, string loc_key, params object[] args)
    {
        if (label == null || string.IsNullOrEmpty(loc_key))
            return;
        // Without arguments, the raw localized string is used, so any placeholders in it stay
        // unfilled.
        label.text = args.is_null_empty() ? Localization.Get(loc_key) : Localization.Format(loc_key, args);
    }

    /// <summary>
    /// Loads the string from localization using the given key, and sets the value of the labels using it.
    /// </summary>
    /// <param name="label">The target labels.</param>
    /// <param name="args">Variable-length arguments that are backed by an array. The 
    /// string taken from the localization must end in {0} in order to be properly replaced.</param>
    /// <param name="loc_key">The localization key that will be used to find the value.</param>
    public static void set_loc(this IList<UILabel> labels, string loc_key, params object[] args)
    {
        if (labels.is_null_empty() || string.IsNullOrEmpty(loc_key))
            return;
        labels.set_value(args.is_null_empty() ? Localization.Get(loc_key) : Localization.Format(loc_key, args));
    }

    /// <summary>
    /// Parents the component to the specified transform. Resets the locals if told to do so.
    /// </summary>
    /// <param name="component">The target component.</param>
    /// <param name="parent">The object to set as the target's parent.</param>
    /// <param name="reset_locals">Resets the locals of the transforms, if true.</param>
    public static void set_parent(this Component component, Transform parent, bool reset_locals = false)
    {
        if (component == null || parent == null)
            return;

        var obj = component.gameObject;
        var transform = obj.transform;
        var parent_layer = parent.get_layer();

        // if the transform is already the parent, skip everything
        if (transform.parent == parent && obj.layer == parent_layer)
        {
            // reset the locals, if applicable
            if (reset_locals)
                transform.reset_locals();
            return;
        }

        // set the transform to have the new parent transform
        transform.parent = parent;
        if (obj.layer != parent_layer)
            NGUITools.SetLayer(obj, parent_layer);

        // reset the locals, if applicable
        if (reset_locals)
            transform.reset_locals();

        // The widgets under the object are told their parent changed so they rebuild against the
        // new panel.
        UIHelper.mark_parent_has_changed(obj);
    }

    /// <summary>
    /// Converts the 0-1 percentage double to a displayed percentage double, with a percentage sign
    /// postfixed to the end.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="percent">The target percent value, 0-1.</param>
    /// <param name="sign">The target precision, -1 for negative, 0 for none, 1 for positive.</param>
    public static void set_percent(this UILabel label, double percent, int sign = 0)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_percent(percent, sign);
    }

    /// <summary>
    /// Converts the 0-1 percentage doubles to displayed percentage doubles, with a percentage sign
    /// postfixed to the end.
    /// </summary>
    /// <param name="labels">The target label.</param>
    /// <param name="percent">The target percent value, 0-1.</param>
    /// <param name="sign">The target precision, -1 for negative, 0 for none, 1 for positive.</param>
    public static void set_percent(this IList<UILabel> labels, double percent, int sign = 0)
    {
        if (labels == null)
            return;
        labels.set_value(StringHelper.build_percent(percent, sign));
    }

    /// <summary>
    /// Sets and formats the profit per second display for the target label.
    /// Uses the LABEL_PROFIT_PER_SECOND key, and {0} as the placeholder.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="currency_type">The target currency type.</param>
    /// <param name="quantity">The target value.</param>
    /// <param name="sign">The target sign, -1 for negative, 0 for none, 1 for positive.</param>
    /// <param name="precision">The precision of the number, up to 10. E.g., 1234.5678, with precision
    /// of 0 = 1234.0000, with precision of 3 = 1234.567</param>
    /// <param name="trim_zeros">If true, removes trailing zeros.</param>
    public static void set_profit_per_second(this UILabel label, CurrencyType currency_type, double quantity,
        int sign = 0, int precision = 2, bool trim_zeros = true)
    {
        if (label == null)
            return;

        // format the profit per second string for display purposes
        var profit = StringHelper.build_string(currency_type, quantity, sign, precision, trim_zeros);

        // set the label
        label.set_loc("LABEL_PROFIT_PER_SECOND", profit);
    }

    /// <summary>
    /// Sets and formats the progress display for the target label.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="current">The current progress value.</param>
    /// <param name="total">The total progress goal.</param>
    public static void set_progress(this UILabel label, double current, double total)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_progress(current, total);
    }

    /// <summary>
    /// Sets the sprite for a list of image sprites.
    /// </summary>
    /// <param name="sprites">A list of imagew sprites to modify.</param>
    /// <param name="sprite_name">The sprite name to display.</param>
    public static void set_sprite(this IList<UISprite> sprites, string sprite_name)
    {
        if (sprites.is_null_empty())
            return;

        int count = sprites.Count;
        for (int i = 0; i < count; i++)
        {
            var sprite = sprites[i];
            if (sprite != null)
                sprite.spriteName = sprite_name;
        }
    }

    /// <summary>
    /// Sets the sprite for a list of icon sprites.
    /// </summary>
    /// <param name="icons">A list of icons to modify.</param>
    /// <param name="sprite_name">The sprite name to display.</param>
    /// <param name="atlas">The sprite atlas to obtain the sprite names from.</param>
    public static void set_sprite(this IList<WidgetIcon2D> icons, string sprite_name,
        UIAtlas atlas = null)
    {
        if (icons.is_null_empty())
            return;

        int count = icons.Count;
        for (int i = 0; i < count; i++)
        {
            var icon = icons[i];
            if (icon != null)
                icon.set_sprite(sprite_name, atlas);
        }
    }

    /// <summary>
    /// Sets the texture for a list of icons.
    /// </summary>
    /// <param name="icons">A list of icons to modify.</param>
    /// <param name="texture_name">The texture name to display.</param>
    public static void set_texture(this IList<WidgetIcon2D> icons, string texture_name)
    {
        if (icons.is_null_empty())
            return;

        int count = icons.Count;
        for (int i = 0; i < count; i++)
        {
            var icon = icons[i];
            if (icon != null)
                icon.set_texture(texture_name);
        }
    }

    /// <summary>
    /// Sets the timer for the target label.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="seconds">The seconds that will be formatted and displayed using the label.</param>
    public static void set_timer(this UILabel label, double seconds)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_timer(seconds);
    }

    /// <summary>
    /// Sets the timer for a list of labels.
    /// </summary>
    /// <param name="label">The target labels.</param>
    /// <param name="seconds">The seconds that will be formatted and displayed using the label.</param>
    public static void set_timer(this IList<UILabel> labels, double seconds)
    {
        if (labels.is_null_empty())
            return;
        labels.set_value(StringHelper.build_timer(seconds));
    }

    /// <summary>
    /// Sets the color of a list of labels, with the timer_normal_color or timer_expiring_color,
    /// based the color of the passed in labels using the TweenColor component from and to.
    /// </summary>
    public static void set_timer_color(this IList<UILabel> labels, bool is_expiring) {
        if (labels.is_null_empty())
            return;

        int count = labels.Count;
        for (int i = 0; i < count; i++)
        {
            var label = labels[i];
            if (label != null)
                label.set_timer_color(is_expiring);
        }
    }

    /// <summary>
    /// Sets the color of the specified label, with the timer_normal_color or timer_expiring_color,
    /// based the color of the passed in label using the TweenColor component from and to.
    /// </summary>
    public static void set_timer_color(this UILabel label, bool is_expiring)
    {
        if (label == null)
            return;
        var tween = label.GetComponent<TweenColor>();
        if (tween == null)
            return;

        // The colour tween is disabled first, so it does not overwrite the colour set here on its
        // next update. The tween's from and to colours serve as the normal and expiring colours.
        tween.enabled = false;
        label.color = is_expiring ? tween.to : tween.from;
    }


    /// <summary>
    /// Sets the text of the label, passing along the default culture to string value.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="text">The target text.</param>
    public static void set_value(this UILabel label, string text)
    {
        if (label == null)
            return;
        // Null becomes empty so the label never receives null text.
        if (text == null)
            text = string.Empty;
        label.text = text;
    }

    /// <summary>
    /// Sets the text of the label to N0 culture to string value, removing decimals.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="value">The target value.</param>
    public static void set_value(this UILabel label, int value)
    {
        if (label == null)
            return;
        // N0 adds group separators per the current culture and shows no decimals, so 1234567
        // becomes "1,234,567" in en-US.
        label.text = value.ToString("N0");
    }

    /// <summary>
    /// Sets the text of the label given the target value, precision, and trim flag.
    /// </summary>
    /// <param name="label">The target label.</param>
    /// <param name="value">The target value.</param>
    /// <param name="precision">The precision of the number, up to 10. E.g., 1234.5678, with precision
    /// of 0 = 1234.0000, with precision of 3 = 1234.567</param>
    /// <param name="trim_zeros">If true, removes trailing zeros.</param>
    public static void set_value(this UILabel label, double value,
        int precision = 2, bool trim_zeros = true)
    {
        if (label == null)
            return;
        label.text = StringHelper.to_string(value, precision, trim_zeros);
    }

    /// <summary>
    /// Sets the label's text with the provided CurrencyDelta.
    /// </summary>
    public static void set_value(this UILabel label, CurrencyDelta data, int sign = 0,
        int precision = 2, bool trim_zeros = true)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_string(data, sign, precision, trim_zeros);
    }

    /// <summary>
    /// Sets the label's text with the provided CurrencyType and quantity.
    /// </summary>
    public static void set_value(this UILabel label, CurrencyType currency_type, double quantity, int sign = 0,
        int precision = 2, bool trim_zeros = true)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_string(currency_type, quantity, sign, precision, trim_zeros);
    }

    /// <summary>
    /// Sets the label's text with the provided ProductStandard.
    /// </summary>
    public static void set_value(this UILabel label, ProductStandard product, LineageType lineage_type)
    {
        if (label == null)
            return;
        var value = StringHelper.build_string(product, lineage_type);

        // hide in case the value is empty, show if not
        NGUITools.SetActive(label, !string.IsNullOrEmpty(value));

        // set the value of the label
        label.text = value;
    }

    /// <summary>
    /// Sets the label's text with the provided tournament league.
    /// </summary>
    public static void set_value(this UILabel label, TournamentLeauge tournament_league)
    {
        if (label == null)
            return;
        label.text = StringHelper.build_string(tournament_league);
    }

    /// <summary>
    /// Sets the text of the labels given the target value, precision, and trim flag.
    /// </summary>
    /// <param name="labels">The target labels.</param>
    /// <param name="value">The target value.</param>
    public static void set_value(this IList<UILabel> labels, double value,
        int precision = 2, bool trim_zeros = true)
    {
        if (labels.is_null_empty())
            return;
        labels.set_value(StringHelper.to_string(value, precision, trim_zeros));
    }

    /// <summary>
    /// Sets the labels' text with the provided CurrencyDelta.
    /// </summary>
    public static void set_value(this IList<UILabel> labels, CurrencyDelta data, int sign = 0,
        int precision = 2, bool trim_zeros = true)
    {
        if (labels.is_null_empty())
            return;
        labels.set_value(StringHelper.build_string(data, sign, precision, trim_zeros));
    }

    /// <summary>
    /// Sets the label's text with the provided CurrencyType and quantity.
    /// </summary>
    public static void set_value(this IList<UILabel> labels, CurrencyType currency_type, double quantity, int sign = 0,
        int precision = 2, bool trim_zeros = true)
    {
        if (labels.is_null_empty())
            return;
        labels.set_value(StringHelper.build_string(currency_type, quantity, sign, precision, trim_zeros));
    }

    /// <summary>
    /// Sets the labels' text with the provided tournament league.
    /// </summary>
    public static void set_value(this IList<UILabel> labels, TournamentLeauge tournament_league)
    {
        if (labels.is_null_empty())
            return;
        labels.set_value(StringHelper.build_string(tournament_league));
    }

    /// <summary>
    /// Sets the text of the list of labels to a given list of texts, respective to their positions 
    /// in the list, and passing along the default culture to string value.
    /// </summary>
    /// <param name="labels">The target labels.</param>
    /// <param name="value">The target values.</param>
    public static void set_value(this IList<UILabel> labels, params string[] text)
    {
        if (labels.is_null_or_empty())
            return;

        int size = labels.Count;
        for (int i = 0; i < size; i++)
            labels[i].set_value(text.value_or_default(i));
    }

    /// <summary>
    /// Sets the text of a list of labels, passing along the default culture to string value.
    /// </summary>
    /// <param name="labels">The target labels.</param>
    /// <param name="text">The target text to set the labels with.</param>
    public static void set_value(this IList<UILabel> labels, string text)
    {
        if (labels.is_null_empty())
            return;
        if (text == null)
            text = string.Empty;
        int size = labels.Count;
        for (int i = 0; i < size; i++)
        {
            var label = labels[i];
            if (label != null)
                label.text = text;
        }
    }

    /// <summary>
    /// Sets the text of a list of labels, passing along the default culture to string value.
    /// </summary>
    /// <param name="labels">The target labels.</param>
    /// <param name="text">The target text to set the labels with.</param>
    /// <param name="color">The target color to apply to the labels.</param>
    public static void set_value(this IList<UILabel> labels, string text, Color color)
    {
        if (labels.is_null_empty())
            return;
        if (text == null)
            text = string.Empty;
        int size = labels.Count;
        for (int i = 0; i < size; i++)
        {
            var label = labels[i];
            if (label != null)
            {
                label.text = text;
                label.color = color;
            }
        }
    }

    /// <summary>
    /// Sets the animation clip time to the end of the clip, sampling and stopping the clip. This 
    /// effectively skips the rest of the animation, instantly.
    /// </summary>
    /// <param name="animation">The target animation to stop.</param>
    public static void skip(this Animation animation)
    {
        if (animation == null || animation.clip == null)
            return;
        // Setting the normalized time to 1 and sampling writes the last frame. Stop then ends
        // playback without rewinding, so the final pose stays. Only the default clip is skipped.
        animation[animation.clip.name].normalizedTime = 1f;
        animation.Sample();
        animation.Stop();
    }

    /// <summary>
    /// Sets the animation clip time in all animated clips to the end, sampling and stopping them. 
    /// This effectively skips the rest of the animation, instantly.
    /// </summary>
    /// <param name="animations">The target animations to stop.</param>
    public static void skip(this IList<Animation> animations)
    {
        if (animations == null)
            return;
        int size = animations.Count;
        // The list is walked from the end, like reset and sample, and each element goes through
        // the null-checked skip.
        for (int i = size - 1; i >= 0; --i)
            animations[i].skip();
    }

    /// <summary>
    /// Updates the tween to the final frame, and stops playback. The tween will no longer work until
    /// it is resetted.
    /// </summary>
    /// <param name="tween">The tween to skip.</param>
    public static void skip(this UITweener tween)
    {
        if (tween == null)
            return;
        // Sampling at 1 with finished = true applies the end values, and disabling prevents
        // further updates. Playing again needs a reset first.
        tween.Sample(1f, true);
        tween.enabled = false;
    }

    /// <summary>
    /// Updates the tween to the final frame, and stops playback. The tween will no longer work until
    /// it is resetted.
    /// </summary>
    /// <param name="tween">The tween to skip.</param>
    public static void skip(this IList<UITweener> tweens)
    {
        if (tweens == null)
            return;

        int size = tweens.Count;
        for (int i = size - 1; i >= 0; --i)
            tweens[i].skip();
    }

    /// <summary>
    /// Updates the tween controller to the final frame, and stops playback. The tween controller will 
    /// no longer work until it is resetted.
    /// </summary>
    /// <param name="tween_controller">The tween controller to skip.</param>
    public static void skip(this IList<TweenController> tween_controllers)
    {
        if (tween_controllers == null)
            return;

        int size = tween_controllers.Count;
        for (int i = size - 1; i >= 0; --i)
            tween_controllers[i].skip();
    }

    /// <summary>
    /// Stops the target particle systems, and optionally clears them.
    /// </summary>
    /// <param name="particle_systems">A list of particle systems to stop.</param>
    /// <param name="clear">If true, clears the particles.</param>
    public static void stop(this IList<ParticleSystem> particle_systems, bool clear = false)
    {
        if (particle_systems.is_null_empty())
            return;

        int count = particle_systems.Count;
        for (int i = 0; i < count; i++)
        {
            var particle = particle_systems[i];
            if (particle == null)
                continue;
            particle.Stop();
            if (clear)
                particle.Clear();
        }
    }

    /// <summary>
    /// Stops the target label from incrementing.
    /// </summary>
    /// <param name="label">The target label.</param>
    public static void stop(this UILabel label)
    {
        if (label == null)
            return;
        label.stop_incrementing();
    }

    /// <summary>
    /// Stops the target tween from playing.
    /// </summary>
    /// <param name="tween">The target tween.</param>
    public static void stop(this UITweener tween)
    {
        if (tween == null)
            return;
        tween.enabled = false;
    }

    /// <summary>
    /// Stops the target tweens from playing.
    /// </summary>
    /// <param name="tween">List of tweens to stop.</param>
    public static void stop(this IList<UITweener> tweens)
    {
        if (tweens.is_null_empty())
            return;

        int size = tweens.Count;
        // Stopping only disables each tween, so it keeps its current values rather than jumping to
        // either end.
        for (int i = 0; i < size; i++)
            tweens[i].stop();
    }

    /// <summary>
    /// Toggles the specified buttons so that they are set to the availability state requested.
    /// If the new state is is_avaliable == true, returns the buttons to their previous state.
    /// If the new state is is_available == false, saves its state from before changing to false.
    /// </summary>
    /// <param name="widgets">List of buttons to possibly toggle.</param>
    /// <param name="is_available">The availability state to set the widgets to.</param>
    /// <param name="request">Reason for the current state query.</param>
    public static void toggle_available(this UIButton[] buttons, bool is_available,
        List<GameObject> disable_requests)
    {
        if (buttons.is_null_empty())
            return;

        // obtain the size, for efficiency
        int size = buttons.Length;

        // update every widget in the list
        for (int i = 0; i < size; ++i)
        {
            var widget = buttons[i];
            if (widget == null)
                continue;

            // if the new state is enabled, endure that the previous state gets applied.
            if (is_available)
            {
                widget.IsAvailable = widget.WasAvailable.HasValue ?
                    widget.WasAvailable.Value : is_available;
                // Clearing WasAvailable and the requests means the next disable starts from the
                // restored state.
                widget.WasAvailable = null;
                widget.DisableRequests = null;
            }

            // anything else
            else
            {
                // The current state is saved before forcing the button off, unless an earlier
                // disable already saved it, so a later enable can restore it. disable_requests is
                // kept by reference, not copied.
                if (!widget.WasAvailable.HasValue || widget.DisableRequests == null)
                    widget.WasAvailable = widget.IsAvailable;
                widget.DisableRequests = disable_requests;
                widget.IsAvailable = false;
            }
        }
    }

    /// <summary>
    /// Toggles the specified widgets so that they are set to the availability state requested.
    /// If the new state is is_avaliable == true, returns the widgets to their previous state.
    /// If the new state is is_available == false, saves its state from before changing to false.
    /// </summary>
    /// <param name="widgets">List of buttons to possibly toggle.</param>
    /// <param name="is_available">The availability state to set the widgets to.</param>
    /// <param name="request">Reason for the current state query.</param>
    public static void toggle_available(this UIDragScrollView[] widgets, bool is_available, 
        List<GameObject> disable_requests)
    {
        if (widgets.is_null_empty())
            return;

        // obtain the size, for efficiency
        int size = widgets.Length;

        // update every widget in the list
        for (int i = 0; i < size; ++i)
        {
            var widget = widgets[i];
            if (widget == null)
                continue;
            
            // if the new state is enabled, endure that the previous state gets applied.
            if (is_available)
            {
                // With no saved state, the widget becomes available, because is_available is true
                // in this branch.
                widget.IsAvailable = widget.WasAvailable.HasValue ?
                    widget.WasAvailable.Value : is_available;
                widget.WasAvailable = null;
                widget.DisableRequests = null;
            }

            // anything else
            else
            {
                // The prior availability is recorded before the widget is forced off, unless an
                // earlier disable already recorded it.
                if (!widget.WasAvailable.HasValue || widget.DisableRequests == null)
                    widget.WasAvailable = widget.IsAvailable;
                widget.DisableRequests = disable_requests;
                widget.IsAvailable = false;
            }
        }
    }

    /// <summary>
    /// Gets the size of the bounds in NGUI coordinates.
    /// </summary>
    /// <param name="bounds">The bounds.</param>
    /// <param name="layer">The layer of the bounds.</param>
    /// <returns>Returns the NGUI-visible size of the bounds.</returns>
    public static Vector2 ui_size(this Bounds bounds, int layer)
    {
        // UI layer bounds are projected with the NGUI camera. Every other layer uses Main.Camera.
        Camera camera = (layer == LayerDefinitions.UI ? UICamera.mainCamera : Main.Camera);

        Vector3 min = camera.WorldToScreenPoint(bounds.min);
        Vector3 max = camera.WorldToScreenPoint(bounds.max);

        // Subtracting the projected min from max keeps only x and y, so depth differences are
        // discarded.
        Vector2 size = max - min;
        // This converts screen pixels to NGUI virtual units by scaling with the root's
        // manualHeight over the real screen height. For example, a 200 px tall box on a 1440 px
        // screen with manualHeight 720 gives 200 * 720 / 1440 = 100 units. It reads the first
        // UIRoot in the list only.
        size *= (float)UIRoot.list[0].manualHeight / (float)Screen.height;

        return size;
    }

    /// <summary>
    /// Returns the screen position of the target's collider.
    /// </summary>
    /// <param name="collider">The target collider.</param>
    /// <returns>Returns the screen position of the target's collider. Vector2.zero if invalid.</returns>
    public static Vector2 world_to_screen(this BoxCollider collider)
    {
        Camera camera = collider.get_ui_camera();
        if (camera == null)
            return Vector2.zero;

        return (Vector2)camera.WorldToScreenPoint(collider.bounds.center);
    }

    /// <summary>
    /// Returns the screen position of the target's collider.
    /// </summary>
    /// <param name="collider">The target collider.</param>
    /// <returns>Returns the screen position of the target's collider. Vector2.zero if invalid.</returns>
    public static Vector2 world_to_screen(this BoxCollider2D collider)
    {
        Camera camera = collider.get_ui_camera();
        if (camera == null)
            return Vector2.zero;

        return (Vector2)camera.WorldToScreenPoint(collider.bounds.center);
    }

    /// <summary>
    /// Returns the screen position of the target transform.
    /// </summary>
    /// <param name="transform">The target transform.</param>
    /// <returns>Returns the screen position of the target transform. Vector2.zero if invalid.</returns>
    public static Vector2 world_to_screen(this Transform transform)
    {
        Camera camera = transform.get_ui_camera();
        if (camera == null)
            return Vector2.zero;

        return (Vector2)camera.WorldToScreenPoint(transform.position);
    }

    /// <summary>
    /// Returns the screen position of the target widget.
    /// </summary>
    /// <param name="widget">The target widget.</param>
    /// <returns>Returns the screen position of the target widget. Vector2.zero if invalid.</returns>
    public static Vector2 world_to_screen(this IWidgetBoardObject widget)
    {
        if (widget == null)
            return Vector2.zero;

        Camera camera = widget.get_ui_camera();
        if (camera == null)
            return Vector2.zero;

        return (Vector2)camera.WorldToScreenPoint(widget.Center);
    }

    /// <summary>
    /// Returns the screen position of the target world object.
    /// </summary>
    /// <param name="world_object">The target world object.</param>
    /// <returns>Returns the screen position of the target world object. Vector2.zero if invalid.</returns>
    public static Vector2 world_to_screen(this WorldObjectBase world_object)
    {
        if (world_object == null)
            return Vector2.zero;

        Camera camera = world_object.get_ui_camera();
        if (camera == null)
            return Vector2.zero;

        return (Vector2)camera.WorldToScreenPoint(world_object.Center);
    }
}

#endregion

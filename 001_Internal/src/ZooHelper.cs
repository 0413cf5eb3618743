/*
 * Static extension helpers for a Unity game. They cover null-tolerant lookups in lists of
 * definitions, animals and widgets, shortcuts for transform position and scale, checks on active
 * state, and getters that pull typed values out of loosely typed object[] argument arrays. Most
 * single-value getters follow one pattern: skip nulls, hand off entirely to the first nested
 * object[] they meet, and otherwise count matches of the requested type against an offset. The
 * get_all and indexed get instead flatten nested arrays. The lineage helpers cast LineageType to
 * an int and use it as an array index. The only shared state is the activity-indicator coroutine
 * handle, which is passed by ref to start_coroutine and cleared by the coroutine itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;

/// Defines miscellaneous functions that are timesaving, yet could not find a better place to put them.
///
/// Static class: no instance should be created/no MonoBehaviour script should inherit from this class
public static class ZooHelper
{
    /// <summary>
    /// Fixed marker vector with all three components at -999. Vector3 is a struct, so callers
    /// compare against it by value.
    /// </summary>
    public static readonly Vector3 VECTOR_INVALID = new Vector3(-999f, -999f, -999f);

    /// <summary>
    /// Handle to the activity-indicator coroutine. It is handed by ref to start_coroutine and reset
    /// to null by start_activity_indicator_coroutine() once its wait ends.
    /// </summary>
    private static Coroutine s_coroutine_activity_indicator = null;

    /// <summary>
    /// Appends the member name taken from a lambda such as () =&gt; obj.Field, which adds "Field".
    /// A null list is ignored and duplicate names are not checked.
    /// </summary>
    public static void add_name<T>(this List<string> list, Expression<Func<T>> member_expression)
    {
        if (list == null)
        {
            return;
        }
        list.Add(get_name(member_expression));
    }

    /// <summary>
    /// Returns null without touching parent when the id is null or not validated, or when parent is
    /// null. Otherwise every existing child of parent is destroyed first, so parent ends up holding
    /// only the new instance.
    /// </summary>
    public static GameObject attach_resource(ResourceID resource_id, Transform parent)
    {
        if (resource_id == null || !resource_id.IsValidated || parent == null)
        {
            return null;
        }
        GameHelper.destroy_children(parent);
        GameObject obj = ResourceManager.create(resource_id, parent, true);
        if (obj != null)
        {
            // NGUITools.SetLayer applies the parent's layer to the new object and its children, so
            // the instance matches the hierarchy it joins.
            NGUITools.SetLayer(obj, parent.get_layer());
        }
        return obj;
    }

    /// <summary>
    /// Combines entries of the same currency type with the += operator, keeping the first
    /// occurrence. Example: [Coins 5, Gems 2, Coins 3] nulls index 2 and ends with two entries.
    /// Null entries already in the list are dropped too.
    /// </summary>
    public static void consolidate(this List<CurrencyDelta> deltas)
    {
        // The count is read once. Matched entries are nulled rather than removed inside the loops,
        // so indices stay stable until the final RemoveAll compacts the list.
        int count = deltas.Count;
        for (int i = 0; i < count; ++i)
        {
            CurrencyDelta a = deltas[i];
            if (a == null)
            {
                continue;
            }
            for (int j = i + 1; j < count; ++j)
            {
                CurrencyDelta b = deltas[j];
                if (b == null)
                {
                    continue;
                }
                if (b.CurrencyType == a.CurrencyType)
                {
                    // += reassigns the local a with the operator's result, then the absorbed entry
                    // is blanked so the outer loop skips it later.
                    a += b;
                    deltas[j] = null;
                }
            }
        }
        deltas.RemoveAll(x => x == null);
    }

    /// <summary>
    /// Linear search using Equals on each element. A null or empty list returns false.
    /// </summary>
    public static bool contains_enum<TEnum>(this IList<TEnum> list, TEnum value) where TEnum : struct
    {
        if (list.is_null_empty())
        {
            return false;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            if (list[i].Equals(value))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches on each definition's AnimationType rather than on the element itself, and returns at
    /// the first hit.
    /// </summary>
    public static bool contains_enum(this IList<AnimationDefinition> list, AnimationType value)
    {
        if (list.is_null_empty())
        {
            return false;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            if (list[i].AnimationType == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// In every copy_position overload the first (this) argument is the one that moves: it takes
    /// the second argument's world position. Each overload unwraps its arguments to Transforms for
    /// the final overload.
    /// </summary>
    public static void copy_position(this Component source, Component target)
    {
        if (source == null || target == null)
        {
            return;
        }
        copy_position(source.transform, target.transform);
    }

    public static void copy_position(this Component source, GameObject target)
    {
        if (source == null || target == null)
        {
            return;
        }
        copy_position(source.transform, target.transform);
    }

    public static void copy_position(this GameObject source, Component target)
    {
        if (source == null || target == null)
        {
            return;
        }
        copy_position(source.transform, target.transform);
    }

    public static void copy_position(this GameObject source, GameObject target)
    {
        if (source == null || target == null)
        {
            return;
        }
        copy_position(source.transform, target.transform);
    }

    /// <summary>
    /// Moves source to the world-space center of the collider's bounds rather than to the
    /// collider's transform position.
    /// </summary>
    public static void copy_position(this Transform source, BoxCollider target)
    {
        if (source == null)
        {
            return;
        }
        source.position = target.bounds.center;
    }

    public static void copy_position(this Transform source, Transform target)
    {
        if (source == null || target == null)
        {
            return;
        }
        source.position = target.position;
    }

    /// <summary>
    /// Only the script's enabled flag changes; the GameObject's active state is untouched. Null
    /// elements are skipped.
    /// </summary>
    public static void disable_all<T>(this IList<T> source) where T : MonoBehaviour
    {
        if (source == null)
        {
            return;
        }
        for (int i = 0, count = source.Count; i < count; ++i)
        {
            T target = source[i];
            if (target != null)
            {
                target.enabled = false;
            }
        }
    }

    /// <summary>
    /// Mirror of disable_all: every non-null element gets enabled = true. The GameObjects
    /// themselves are not activated.
    /// </summary>
    public static void enable_all<T>(this IList<T> source) where T : MonoBehaviour
    {
        if (source == null)
        {
            return;
        }
        for (int i = 0, count = source.Count; i < count; ++i)
        {
            T target = source[i];
            if (target != null)
            {
                target.enabled = true;
            }
        }
    }

    /// <summary>
    /// Calls each non-null action in list order with the same argument. The count is read once, so
    /// actions appended by a callback are not run in this pass.
    /// </summary>
    public static void exec<T>(this IList<Action<T>> actions, T obj)
    {
        if (actions.is_null_empty())
        {
            return;
        }
        for (int i = 0, count = actions.Count; i < count; ++i)
        {
            Action<T> action = actions[i];
            if (action != null)
            {
                action(obj);
            }
        }
    }

    /// <summary>
    /// Floors each component toward negative infinity, so (1.7, -1.2, 3) becomes (1, -2, 3).
    /// </summary>
    public static Vector3 floor(this Vector3 vector)
    {
        return new Vector3(Mathf.Floor(vector.x),
                           Mathf.Floor(vector.y),
                           Mathf.Floor(vector.z));
    }

    /// <summary>
    /// Returns the first element castable to T. Once it meets a nested object[] it returns that
    /// array's result, even null, and later elements are never checked. For T = string,
    /// [nestedWithoutString, "x"] yields null.
    /// </summary>
    public static T get<T>(this object[] args) where T : class
    {
        if (args.is_null_empty())
        {
            return null;
        }
        for (int i = 0, count = args.Length; i < count; ++i)
        {
            object[] obj_args = args[i] as object[];
            if (obj_args != null)
            {
                return get<T>(obj_args);
            }
            T arg = args[i] as T;
            if (arg != null)
            {
                return arg;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every T depth-first across nested arrays, then picks by position. [a, [b, c], d]
    /// flattens to [a, b, c, d], and index 2 gives c.
    /// </summary>
    public static T get<T>(this object[] args, int index) where T : class
    {
        if (args.is_null_empty())
        {
            return null;
        }
        int count = args.Length;
        List<T> args_t = new List<T>(count);
        for (int i = 0; i < count; ++i)
        {
            object[] obj_args = args[i] as object[];
            if (obj_args != null)
            {
                List<T> nested_args = get_all<T>(obj_args);
                if (nested_args != null)
                {
                    args_t.AddRange(nested_args);
                }
            }
            T arg = args[i] as T;
            if (arg != null)
            {
                args_t.Add(arg);
            }
        }
        return args_t.value_or_default(index);
    }

    /// <summary>
    /// Returns the first element whose GameObject passes is_active with the chosen rule. is_active
    /// returns false for null, so null entries are passed over.
    /// </summary>
    public static T get_active<T>(this IList<T> list, bool is_active_in_hierarchy = false)
        where T : Component
    {
        if (list.is_null_empty())
        {
            return null;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            T script = list[i];
            if (script.is_active(is_active_in_hierarchy))
            {
                return script;
            }
        }
        return null;
    }

    /// <summary>
    /// Needs both the active check and a matching AnimalType; the first widget that satisfies both
    /// is returned.
    /// </summary>
    public static WidgetAnimalInfo get_active(this IList<WidgetAnimalInfo> widgets, AnimalType animal_type, bool is_active_in_hierarchy = false)
    {
        if (widgets.is_null_empty())
        {
            return null;
        }
        for (int i = 0, count = widgets.Count; i < count; ++i)
        {
            WidgetAnimalInfo widget = widgets[i];
            if (widget.is_active(is_active_in_hierarchy) && widget.AnimalType == animal_type)
            {
                return widget;
            }
        }
        return null;
    }

    /// <summary>
    /// Same depth-first flattening as the indexed get. It returns null for null or empty input, but
    /// may return an empty list when nothing matches. A nested empty array yields null and is
    /// skipped by the check below.
    /// </summary>
    public static List<T> get_all<T>(this object[] args) where T : class
    {
        if (args.is_null_empty())
        {
            return null;
        }
        int count = args.Length;
        List<T> args_t = new List<T>(count);
        for (int i = 0; i < count; ++i)
        {
            object[] obj_args = args[i] as object[];
            if (obj_args != null)
            {
                List<T> nested_args = get_all<T>(obj_args);
                if (nested_args != null)
                {
                    args_t.AddRange(nested_args);
                }
            }
            T arg = args[i] as T;
            if (arg != null)
            {
                args_t.Add(arg);
            }
        }
        return args_t;
    }

    /// <summary>
    /// Reuses the first null slot in objects. If there is none, it grows objects and hexes together
    /// and saves the new count. hexes[i] pairs with objects[i], so hexes must be at least as long
    /// as objects. The slot is not filled here, so until the caller assigns objects[index], later
    /// calls return the same slot.
    /// </summary>
    public static string get_available_hex(IList objects, List<string> hexes, string save_key_num, out int index)
    {
        index = -1;
        // 'index' will act as an out value.
        if (objects == null)
        {
            return null;
        }
        if (hexes == null)
        {
            return null;
        }
        if (string.IsNullOrEmpty(save_key_num))
        {
            return null;
        }
        for (int i = 0; i < objects.Count; ++i)
        {
            if (objects[i] == null)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            // The hex is built from Count before the Add, which is the new slot's index. With
            // three filled entries: hex of 3, Count becomes 4, 4 is saved and index is 3.
            string hex = objects.Count.to_hex();
            objects.Add(null);
            SaveSystem.set_int(save_key_num, objects.Count);
            hexes.Add(hex);
            index = objects.Count - 1;
        }
        return hexes[index];
    }

    /// <summary>
    /// A boxed Vector3 unboxes through the nullable cast, so the first Vector3 found is returned.
    /// As in get&lt;T&gt;, a nested array's result ends the search.
    /// </summary>
    public static Vector3? get_vector(this object[] args)
    {
        if (args.is_null_empty())
        {
            return null;
        }
        for (int i = 0, count = args.Length; i < count; ++i)
        {
            object[] obj_args = args[i] as object[];
            if (obj_args != null)
            {
                return get_vector(obj_args);
            }
            Vector3? arg = args[i] as Vector3?;
            if (arg.HasValue)
            {
                return arg;
            }
        }
        return null;
    }

    /// <summary>
    /// The lineage enum's integer value is used directly as the array index; when is_index_valid
    /// rejects it, null is returned.
    /// </summary>
    public static ABVariableString get_abv_string(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null)
        {
            return null;
        }
        int lineage = (int)lineage_type;
        if (abv_array.is_index_valid(lineage))
        {
            return abv_array[lineage];
        }
        return null;
    }

    /// <summary>
    /// Sums Amount over entries of the given currency: [Coins 5, Gems 2, Coins 3] for Coins gives
    /// 8.
    /// </summary>
    public static double get_amount(this IList<CurrencyDelta> deltas, CurrencyType currency_type)
    {
        double amount = 0.0;
        for (int i = 0, count = deltas.Count; i < count; ++i)
        {
            CurrencyDelta delta = deltas[i];
            if (delta.CurrencyType == currency_type)
            {
                amount += delta.Amount;
            }
        }
        return amount;
    }

    /// <summary>
    /// A null list gives 0 and null gifts are skipped. Each gift's amount goes through an int cast
    /// before it is added to the double total.
    /// </summary>
    public static double get_amount(this IList<GiftWithPurchase> gifts, CurrencyType currency_type, bool include_vip = true)
    {
        if (gifts == null)
        {
            return 0.0;
        }
        double amount = 0.0;
        for (int i = 0, count = gifts.Count; i < count; ++i)
        {
            GiftWithPurchase gift = gifts[i];
            if (gift != null)
            {
                amount += (int)gift.get_amount(currency_type, include_vip);
            }
        }
        return amount;
    }
    
    /// <summary>
    /// Invalid returns null without scanning; otherwise the first animal with a matching type wins.
    /// </summary>
    public static Animal get_animal(this IList<Animal> list, AnimalType animal_type)
    {
        if (list == null || animal_type == AnimalType.Invalid)
        {
            return null;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            Animal animal = list[i];
            if (animal.AnimalType == animal_type)
            {
                return animal;
            }
        }
        return null;
    }

    /// <summary>
    /// Only boxed bools count toward offset, and nulls are skipped. [1, true, "x", false] with
    /// offset 1 returns false, and offset -1 returns the first bool. Recursing into a nested array
    /// restarts the count at zero.
    /// </summary>
    public static bool get_bool(this object[] args, int offset = 0, bool default_value = false)
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        int count = 0;
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_bool(obj_args, offset, default_value);
            }
            if (obj is bool)
            {
                // Post-increment compares the old count, so offset 0 matches the first bool seen.
                if (count++ == offset || offset == -1)
                {
                    return (bool)obj;
                }
            }
        }
        return default_value;
    }

    /// <summary>
    /// Invalid category returns null at once; otherwise this is a linear scan for the first
    /// matching category definition.
    /// </summary>
    public static AnimalDefinitionCategory get_definition(this IList<AnimalDefinitionCategory> list, AnimalCategory animal_category)
    {
        if (list == null || animal_category == AnimalCategory.Invalid)
        {
            return null;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            AnimalDefinitionCategory def = list[i];
            if (def.AnimalCategory == animal_category)
            {
                return def;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan keyed on AnimalType, with Invalid rejected up front.
    /// </summary>
    public static AnimalDefinition get_definition(this IList<AnimalDefinition> list, AnimalType animal_type)
    {
        if (list == null || animal_type == AnimalType.Invalid)
        {
            return null;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            AnimalDefinition def = list[i];
            if (def.AnimalType == animal_type)
            {
                return def;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the ancestors above t, stopping at one named root_name, which is not counted. For
    /// Root/A/B/C with t = C this returns 3, or 1 with root_name "A". A null root_name never
    /// matches a name, so the full depth is returned.
    /// </summary>
    public static int get_depth(this Transform t, string root_name = null)
    {
        if (t == null)
        {
            return 0;
        }

        int depth = 0;
        t = t.parent;
        while (t != null && t.name != root_name)
        {
            t = t.parent;
            ++depth;
        }
        return depth;
    }

    /// <summary>
    /// Parses the lineage's string value with double.TryParse, which uses current culture settings.
    /// A missing index or unparsable text gives 0.
    /// </summary>
    public static double get_double(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null)
        {
            return 0.0;
        }
        int lineage = (int)lineage_type;
        if (abv_array.is_index_valid(lineage))
        {
            double ret_val = 0.0;
            if (double.TryParse(abv_array[lineage].Value, out ret_val))
            {
                return ret_val;
            }
        }
        return 0.0;
    }

    /// <summary>
    /// Only boxed doubles count; an int or float in args is not converted. The default return is -1
    /// unless overridden.
    /// </summary>
    public static double get_double(this object[] args, int offset = 0, double default_value = -1)
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        int count = 0;
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_double(obj_args, offset, default_value);
            }
            if (obj is double)
            {
                if (count++ == offset || offset == -1)
                {
                    return (double)obj;
                }
            }
        }
        return default_value;
    }

    /// <summary>
    /// Returns the first argument whose runtime type is exactly T, with no offset. A non-enum T or
    /// no match gives default_value.
    /// </summary>
    public static T get_enum<T>(this object[] args, T default_value) where T : struct, IConvertible
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        Type type = typeof(T);
        if (!type.IsEnum)
        {
            return default_value;
        }
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_enum<T>(obj_args, default_value);
            }
            if (obj.GetType() == type)
            {
                return (T)obj;
            }
        }
        return default_value;
    }

    /// <summary>
    /// Float counterpart of the lineage lookups: it indexes by the enum's integer value and returns
    /// 0 when the index is rejected.
    /// </summary>
    public static float get_float(this ABVariableFloat[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null)
        {
            return 0.0f;
        }
        int lineage = (int)lineage_type;
        if (abv_array.is_index_valid(lineage))
        {
            return abv_array[lineage].Value;
        }
        return 0.0f;
    }

    /// <summary>
    /// Matches only boxed floats, so a double 1.0 is skipped. Offset and nesting rules are the same
    /// as get_bool.
    /// </summary>
    public static float get_float(this object[] args, int offset = 0, float default_value = -1)
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        int count = 0;
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_float(obj_args, offset, default_value);
            }
            if (obj is float)
            {
                if (count++ == offset || offset == -1)
                {
                    return (float)obj;
                }
            }
        }
        return default_value;
    }

    /// <summary>
    /// Null-safe wrapper that forwards the object's transform to the Transform overload.
    /// </summary>
    public static string get_hierarchy(this GameObject obj, string root_name = null)
    {
        if (obj == null)
        {
            return string.Empty;
        }
        return get_hierarchy(obj.transform, root_name);
    }

    /// <summary>
    /// Component counterpart of the GameObject wrapper: an empty string for null, otherwise the
    /// Transform overload's path.
    /// </summary>
    public static string get_hierarchy(this Component component, string root_name = null)
    {
        if (component == null)
        {
            return string.Empty;
        }
        return get_hierarchy(component.transform, root_name);
    }

    /// <summary>
    /// Builds a slash path by prepending names while walking up. For Root/A/B with t = B it gives
    /// "Root/A/B", or "A/B" when root_name is "A". If t itself is named root_name, only its name is
    /// returned.
    /// </summary>
    public static string get_hierarchy(this Transform t, string root_name = null)
    {
        if (t == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder(64);
        while (t != null)
        {
            sb.Insert(0, t.name);
            if (t.name == root_name) break;
            t = t.parent;
            if (t != null)
            {
                sb.Insert(0, "/");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// The exact-type pass runs before the subclass pass, so an exact match wins even when a
    /// subclass appears earlier: [Derived, Base] searched for Base returns 1.
    /// </summary>
    public static int get_index<T>(this Component[] components) where T : Component
    {
        if (components.is_null_empty())
        {
            return -1;
        }
        Type search_type = typeof(T);
        for (int i = 0; i < components.Length; ++i)
        {
            if (components[i].GetType() == search_type)
            {
                return i;
            }
        }
        for (int i = 0; i < components.Length; ++i)
        {
            if (components[i].GetType().IsSubclassOf(search_type))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Integer counterpart of the lineage lookups, returning 0 for a null array or a rejected
    /// index.
    /// </summary>
    public static int get_int(this ABVariableInt[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null)
        {
            return 0;
        }
        int lineage = (int)lineage_type;
        if (abv_array.is_index_valid(lineage))
        {
            return abv_array[lineage].Value;
        }
        return 0;
    }

    /// <summary>
    /// Counts boxed ints only; long or short values do not match. The default return is -1.
    /// </summary>
    public static int get_int(this object[] args, int offset = 0, int default_value = -1)
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        int count = 0;
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_int(obj_args, offset, default_value);
            }
            if (obj is int)
            {
                if (count++ == offset || offset == -1)
                {
                    return (int)obj;
                }
            }
        }
        return default_value;
    }

    /// <summary>
    /// Returns -1 for a null component so callers can tell it apart from layer 0.
    /// </summary>
    public static int get_layer(this Component component)
    {
        if (component == null)
        {
            return -1;
        }
        return component.gameObject.layer;
    }

    /// <summary>
    /// The body is cast straight to MemberExpression, so a lambda whose body is a method call or
    /// constant throws InvalidCastException.
    /// </summary>
    public static string get_name<T>(Expression<Func<T>> member_expression)
    {
        MemberExpression body = (MemberExpression)member_expression.Body;
        return body.Member.Name;
    }

    /// <summary>
    /// Returns an empty string while the probability feature flag is off or the list is null or
    /// empty. Otherwise each reward gets a "Name: percent" line. Weights 1 and 3 with total 4 give
    /// 0.25 and 0.75. Shares are floored at 0.01, so a shown zero-weight reward still lists 0.01.
    /// </summary>
    public static string get_probability_info(this IList<RewardBase> rewards, bool hide_zero_weights = true)
    {
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
        {
            return string.Empty;
        }
        if (rewards.is_null_or_empty())
        {
            return string.Empty;
        }
        float total_weight = rewards.get_total_weight();
        StringBuilder sb = new StringBuilder(512);
        for (int i = 0, count = rewards.Count; i < count; ++i)
        {
            RewardBase reward = rewards[i];
            if (hide_zero_weights && reward.Weight == 0)
            {
                continue;
            }
            double reward_percentage = Math.Max(0.01, reward.Weight / total_weight);
            sb.AppendLine(string.Format("{0}: {1}", reward.DisplayName, reward_percentage.build_percent()));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Forwards to the Transform extension; obj is dereferenced for its transform first.
    /// </summary>
    public static T[] get_sorted_components_in_direct_children<T>(this GameObject obj, bool include_inactive = false) where T : Component
    {
        return obj.transform.get_components_in_direct_children<T>(include_inactive);
    }

    /// <summary>
    /// Unlike get_abv_string, a miss yields an empty string rather than null.
    /// </summary>
    public static string get_string(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null)
        {
            return string.Empty;
        }
        int lineage = (int)lineage_type;
        if (abv_array.is_index_valid(lineage))
        {
            return abv_array[lineage].Value;
        }
        return string.Empty;
    }

    /// <summary>
    /// Strings are counted against offset like bools in get_bool; non-string values are passed over
    /// without advancing the count.
    /// </summary>
    public static string get_string(this object[] args, int offset = 0, string default_value = null)
    {
        if (args.is_null_empty())
        {
            return default_value;
        }
        int count = 0;
        for (int i = 0, arg_count = args.Length; i < arg_count; ++i)
        {
            object obj = args[i];
            if (obj == null)
            {
                continue;
            }
            object[] obj_args = obj as object[];
            if (obj_args != null)
            {
                return get_string(obj_args, offset, default_value);
            }
            string str = obj as string;
            if (str == null)
            {
                continue;
            }
            if (count++ == offset || offset == -1)
            {
                return str;
            }
        }
        return default_value;
    }

    /// <summary>
    /// Index lookup goes through value_or_default, and the type is read only when that returns a
    /// non-null component.
    /// </summary>
    public static Type get_type(this Component[] components, int index)
    {
        if (components.is_null_empty())
        {
            return null;
        }
        Component obj = components.value_or_default(index);
        return obj != null ? obj.GetType() : null;
    }

    /// <summary>
    /// True only when every bit of flag is set: field 0b0110 with flag 0b0100 is true, and with
    /// 0b0101 it is false. A flag of 0 is always true.
    /// </summary>
    public static bool has_flag(int field, int flag)
    {
        return (field & flag) == flag;
    }

    /// <summary>
    /// activeSelf reflects only the object's own flag; activeInHierarchy is also false when any
    /// parent is inactive.
    /// </summary>
    public static bool is_active(this GameObject obj, bool is_active_in_hierarchy = false)
    {
        if (obj == null)
        {
            return false;
        }
        if (is_active_in_hierarchy)
        {
            return obj.activeInHierarchy;
        }
        else
        {
            return obj.activeSelf;
        }
    }

    /// <summary>
    /// Null-safe forward of the component's GameObject to the GameObject overload.
    /// </summary>
    public static bool is_active(this Component component, bool is_active_in_hierarchy = false)
    {
        if (component == null)
        {
            return false;
        }
        return component.gameObject.is_active(is_active_in_hierarchy);
    }

    /// <summary>
    /// Transform counterpart of the Component overload, forwarding its GameObject.
    /// </summary>
    public static bool is_active(this Transform transform, bool is_active_in_hierarchy = false)
    {
        if (transform == null)
        {
            return false;
        }
        return transform.gameObject.is_active(is_active_in_hierarchy);
    }

    /// <summary>
    /// True at the first non-null component whose GameObject passes the chosen check; a null list
    /// gives false.
    /// </summary>
    public static bool is_any_active(this IList<Component> source, bool is_active_in_hierarchy = false)
    {
        if (source == null)
        {
            return false;
        }
        for (int i = 0, count = source.Count; i < count; ++i)
        {
            Component target = source[i];
            if (target == null)
            {
                continue;
            }
            GameObject obj = target.gameObject;
            if (is_active_in_hierarchy)
            {
                if (obj.activeInHierarchy)
                {
                    return true;
                }
            }
            else if (obj.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// GameObject version of the same early-exit scan, skipping null entries.
    /// </summary>
    public static bool is_any_active(this IList<GameObject> source, bool is_active_in_hierarchy = false)
    {
        if (source == null)
        {
            return false;
        }
        for (int i = 0, count = source.Count; i < count; ++i)
        {
            GameObject obj = source[i];
            if (obj == null)
            {
                continue;
            }
            if (is_active_in_hierarchy)
            {
                if (obj.activeInHierarchy)
                {
                    return true;
                }
            }
            else if (obj.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True as soon as any animal reports IsInHabitat; a null or empty list gives false.
    /// </summary>
    public static bool is_any_in_habitat(this IList<Animal> list)
    {
        if (list.is_null_empty())
        {
            return false;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            if (list[i].IsInHabitat)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Egg version of the habitat scan.
    /// </summary>
    public static bool is_any_in_habitat(this IList<Egg> list)
    {
        if (list.is_null_empty())
        {
            return false;
        }
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            if (list[i].IsInHabitat)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// On a tie max returns b while min returns a, so the two can hand back different objects for
    /// equal values.
    /// </summary>
    public static T max<T>(T a, T b) where T : IComparable
    {
        return a.CompareTo(b) > 0 ? a : b;
    }

    public static T min<T>(T a, T b) where T : IComparable
    {
        return a.CompareTo(b) <= 0 ? a : b;
    }

    /// <summary>
    /// Result lies in [0, b) for positive b: -1 % 5 is -1, which becomes 4. A b of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public static int mod(int a, int b)
    {
        int val = a % b;
        if (val < 0) val += b;
        return val;
    }

    /// <summary>
    /// Arrays implement IList&lt;T&gt;, so this also serves the object[] getters above.
    /// </summary>
    public static bool is_null_empty<T>(this IList<T> args)
    {
        return args == null || args.Count == 0;
    }

    /// <summary>
    /// Looks up the method by name on the runtime type and reports true when the found declaration
    /// is not on T. GetMethod does not return private methods of base classes and throws
    /// AmbiguousMatchException for overloaded names.
    /// </summary>
    public static bool is_overrided<T>(this object script, string method_name)
    {
        if (script == null || string.IsNullOrEmpty(method_name))
        {
            return false;
        }
        Type type = script.GetType();
        MethodInfo method = type.GetMethod(method_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (method == null)
        {
            return false;
        }
        return method.DeclaringType != typeof(T);
    }

    /// <summary>
    /// Fills each non-null widget from the definition. The missing indicator is switched off only
    /// when is_missing_disabled is set; otherwise it is left as populate sets it.
    /// </summary>
    public static void populate(this IList<WidgetAnimalInfo> widgets, AnimalDefinition definition, bool is_fancy = false, bool is_missing_disabled = false)
    {
        for (int i = 0, count = widgets.Count; i < count; ++i)
        {
            WidgetAnimalInfo widget = widgets[i];
            if (widget == null)
            {
                continue;
            }
            widget.populate(definition, is_fancy);
            if (is_missing_disabled)
            {
                widget.toggle_missing(false);
            }
        }
    }

    /// <summary>
    /// Same pass as the definition overload, keyed by AnimalType.
    /// </summary>
    public static void populate(this IList<WidgetAnimalInfo> widgets, AnimalType animal_type, bool is_fancy = false, bool is_missing_disabled = false)
    {
        for (int i = 0, count = widgets.Count; i < count; ++i)
        {
            WidgetAnimalInfo widget = widgets[i];
            if (widget == null)
            {
                continue;
            }
            widget.populate(animal_type, is_fancy);
            if (is_missing_disabled)
            {
                widget.toggle_missing(false);
            }
        }
    }

    /// <summary>
    /// Removes only the first occurrence of the member's name.
    /// </summary>
    public static void remove_name<T>(this List<string> list, Expression<Func<T>> member_expression)
    {
        if (list.is_null_empty())
        {
            return;
        }
        list.Remove(get_name(member_expression));
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public static Vector3 round(this Vector3 vector)
    {
        return new Vector3((float)Mathf.RoundToInt(vector.x),
                           (float)Mathf.RoundToInt(vector.y),
                           (float)Mathf.RoundToInt(vector.z));
    }

    /// <summary>
    /// GetComponentsInChildren also returns components on source's own GameObject. Inactive
    /// children are included by default.
    /// </summary>
    public static void set_enabled<T>(this Component source, bool is_enabled, bool include_inactive = true)
        where T : MonoBehaviour
    {
        if (source == null)
        {
            return;
        }
        T[] targets = source.GetComponentsInChildren<T>(include_inactive);
        for (int i = 0; i < targets.Length; ++i)
        {
            targets[i].enabled = is_enabled;
        }
    }

    /// <summary>
    /// Sets the local scale on a non-null component's transform; nothing is done for null.
    /// </summary>
    public static void set_local_scale(this Component component, Vector3 value)
    {
        if (component == null)
        {
            return;
        }
        component.transform.localScale = value;
    }

    /// <summary>
    /// GameObject version of the local-scale setter, ignoring null.
    /// </summary>
    public static void set_local_scale(this GameObject obj, Vector3 value)
    {
        if (obj == null)
        {
            return;
        }
        obj.transform.localScale = value;
    }

    /// <summary>
    /// Each setter below writes world position, not localPosition, and keeps the other axes as they
    /// are.
    /// </summary>
    public static void set_x(this Transform transform, float x)
    {
        if (transform == null)
        {
            return;
        }
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Writes world x and y together and keeps the current z.
    /// </summary>
    public static void set_x_y(this Transform transform, float x, float y)
    {
        if (transform == null)
        {
            return;
        }
        transform.position = new Vector3(x, y, transform.position.z);
    }

    /// <summary>
    /// Replaces world y and keeps the current x and z.
    /// </summary>
    public static void set_y(this Transform transform, float y)
    {
        if (transform == null)
        {
            return;
        }
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }

    /// <summary>
    /// Replaces world z and keeps the current x and y.
    /// </summary>
    public static void set_z(this Transform transform, float z)
    {
        if (transform == null)
        {
            return;
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }

    /// <summary>
    /// Runs the indicator coroutine on the given script, passing the shared static handle by ref so
    /// start_coroutine can read and replace it.
    /// </summary>
    public static Coroutine start_activity_indicator_coroutine<T>(this T script) where T : CoroutineBehaviour
    {
        return script.start_coroutine(start_activity_indicator_coroutine(), ref s_coroutine_activity_indicator);
    }

    /// <summary>
    /// Sets the large Android spinner style and starts the indicator. It then waits one
    /// WAIT_FOR_DECISECOND and clears the shared handle.
    /// </summary>
    private static IEnumerator start_activity_indicator_coroutine()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
        yield return TimeHelper.WAIT_FOR_DECISECOND;
        s_coroutine_activity_indicator = null;
    }
}

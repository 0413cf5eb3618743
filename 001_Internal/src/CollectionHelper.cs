/*
 * Null-tolerant extension helpers for arrays, queues, lists and dictionaries. On missing or empty
 * input most of them return false, -1, default, an empty array, or leave a ref result unchanged
 * instead of throwing. Array "edits" build a new array and pass it out through a ref parameter, so
 * the caller decides whether to overwrite the source. The try_get_* family reads loosely typed
 * dictionary entries, converts them and reports success as a bool; each one sets its out value
 * before any check. The two try_get_enum overloads build on try_get_int and try_get_object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CollectionHelper
{
    /// <summary>
    /// Appends items to a copy of array and writes it to result; U : T lets items of a derived type
    /// be added. If array is null, or ZooHelper.is_null_empty reports items, result is left as it
    /// was.
    /// </summary>
    public static void add_range<T, U>(this T[] array, IList<U> items, ref T[] result) where U : T
    {
        if (array == null || ZooHelper.is_null_empty(items))
        {
            return;
        }
        int count = items.Count;
        // The capacity is set up front so the list never grows while copying.
        List<T> list = new List<T>(array.Length + count);
        list.AddRange(array);
        for (int i = 0; i < count; i++)
        {
            list.Add(items[i]);
        }
        result = list.ToArray();
    }

    /// <summary>
    /// Relies on find, which gives null when nothing matches, so a predicate that only matches a
    /// null element still yields false.
    /// </summary>
    public static bool contains<T>(this T[] array, Predicate<T> match) where T : class
    {
        if (ZooHelper.is_null_empty(array) || match == null)
        {
            return false;
        }
        return !(array.find(match) == (T)((object)null));
    }

    /// <summary>
    /// Compares with Equals, so boxed value types match by value; a null element only matches a
    /// null value.
    /// </summary>
    public static bool contains<T>(this T[] list, object value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            T t = list[i];
            if (t == null)
            {
                if (value == null)
                {
                    return true;
                }
            }
            else if (t.Equals(value))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For a class-constrained T, == is reference equality, so two distinct but equal objects do
    /// not match.
    /// </summary>
    public static bool contains<T>(this T[] list, T value) where T : class
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    public static bool contains(this bool[] list, bool value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Exact comparison: NaN never matches, even against a NaN element.
    /// </summary>
    public static bool contains(this double[] list, double value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    public static bool contains(this float[] list, float value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    public static bool contains(this int[] list, int value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// String == compares contents, not references.
    /// </summary>
    public static bool contains(this string[] list, string value)
    {
        if (list == null)
        {
            return false;
        }
        int num = list.Length;
        for (int i = 0; i < num; i++)
        {
            if (list[i] == value)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The null check comes first, so a null dict gives false even when no keys are passed; an
    /// empty key list on a real dict gives true.
    /// </summary>
    public static bool contains_all_keys(this IDictionary dict, params string[] keys)
    {
        if (dict == null)
        {
            return false;
        }
        if (keys == null || keys.Length == 0)
        {
            return true;
        }
        int num = 0;
        while (num < keys.Length)
        {
            if (!dict.Contains(keys[num]))
            {
                return false;
            }
            num++;
        }
        return true;
    }

    /// <summary>
    /// Gives default(T) on a null or empty queue, so for value types an empty queue is
    /// indistinguishable from a dequeued 0.
    /// </summary>
    public static T dequeue<T>(this Queue<T> source)
    {
        if (source == null || source.Count == 0)
        {
            return default(T);
        }
        return source.Dequeue();
    }

    /// <summary>
    /// Returns true only when the item was added; Queue.Contains is a linear scan, so each call
    /// costs O(n).
    /// </summary>
    public static bool enqueue_unique<T>(this Queue<T> source, T item, bool is_null_allowed = false)
    {
        if (source == null)
        {
            return false;
        }
        if (item == null && !is_null_allowed)
        {
            return false;
        }
        if (!source.Contains(item))
        {
            source.Enqueue(item);
            return true;
        }
        return false;
    }

    public static T find<T>(this T[] array, Predicate<T> match)
    {
        if (ZooHelper.is_null_empty(array) || match == null)
        {
            return default(T);
        }
        return Array.Find<T>(array, match);
    }

    /// <summary>
    /// Gives a new empty array rather than null, so callers can iterate without checking.
    /// </summary>
    public static T[] find_all<T>(this T[] array, Predicate<T> match)
    {
        if (ZooHelper.is_null_empty(array) || match == null)
        {
            return new T[0];
        }
        return Array.FindAll<T>(array, match);
    }

    public static void for_each<T>(this T[] array, Action<T> action)
    {
        if (ZooHelper.is_null_empty(array) || action == null)
        {
            return;
        }
        Array.ForEach<T>(array, action);
    }

    public static int index_of<T>(this T[] array, T target)
    {
        if (ZooHelper.is_null_empty(array))
        {
            return -1;
        }
        return Array.IndexOf<T>(array, target);
    }

    /// <summary>
    /// Compares every ordered pair (O(n²)) by UniqueID; two null entries count as a duplicate,
    /// while a null next to a non-null entry is ignored. A null list counts as unique.
    /// </summary>
    public static bool is_list_unique<T>(this IList<T> source) where T : DefinitionBase
    {
        if (source == null)
        {
            return true;
        }
        int count = source.Count;
        int num = 0;
        while (num < count)
        {
            T t = source[num];
            int num2 = 0;
            while (num2 < count)
            {
                if (num != num2)
                {
                    T t2 = source[num2];
                    if ((object)t == null && (object)t2 == null)
                    {
                        return false;
                    }
                    if ((object)t != null && (object)t2 != null)
                    {
                        if (t.UniqueID == t2.UniqueID)
                        {
                            return false;
                        }
                    }
                }
                num2++;
            }
            num++;
        }
        return true;
    }

    public static bool is_null_or_empty<T>(this Queue<T> source)
    {
        return source == null || source.Count <= 0;
    }

    /// <summary>
    /// Both arrays must be non-null; the result is a followed by b, e.g. [1,2] and [3] give
    /// [1,2,3].
    /// </summary>
    public static T[] join<T>(this T[] a, T[] b)
    {
        T[] array = new T[a.Length + b.Length];
        Array.Copy(a, array, a.Length);
        Array.Copy(b, 0, array, a.Length, b.Length);
        return array;
    }

    /// <summary>
    /// Flattens every list in targets (which must be non-null, as must each list) and keeps the
    /// array elements found in none of them, in their original order; every occurrence of a target
    /// is dropped.
    /// </summary>
    public static void remove<T>(this T[] array, IList<T>[] targets, ref T[] result)
    {
        if (ZooHelper.is_null_empty(array))
        {
            return;
        }
        List<T> list = new List<T>();
        int num = targets.Length;
        for (int i = 0; i < num; i++)
        {
            list.AddRange(targets[i]);
        }
        List<T> list2 = new List<T>();
        num = array.Length;
        for (int j = 0; j < num; j++)
        {
            T item = array[j];
            if (!list.Contains(item))
            {
                list2.Add(item);
            }
        }
        result = list2.ToArray();
    }

    /// <summary>
    /// List.Remove drops only the first match: removing a from [a,b,a] gives [b,a]. A missing
    /// target still produces a fresh copy in result.
    /// </summary>
    public static void remove<T>(this T[] array, T target, ref T[] result)
    {
        if (ZooHelper.is_null_empty(array))
        {
            return;
        }
        List<T> list = new List<T>(array);
        list.Remove(target);
        result = list.ToArray();
    }

    public static void remove_all<T>(this T[] array, Predicate<T> match, ref T[] result)
    {
        if (ZooHelper.is_null_empty(array) || match == null)
        {
            return;
        }
        List<T> list = new List<T>(array);
        list.RemoveAll(match);
        result = list.ToArray();
    }

    /// <summary>
    /// Delegates to remove_all, so an empty or null array leaves result unchanged.
    /// </summary>
    public static void remove_all_null<T>(this T[] array, ref T[] result) where T : class
    {
        array.remove_all((T x) => x == null, ref result);
    }

    /// <summary>
    /// Produces text like {a=1,b=2}, in the dictionary's enumeration order.
    /// </summary>
    public static string to_debug_string<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
    {
        return "{" + string.Join(",", (from kv in dictionary
                                       select kv.Key + "=" + kv.Value).ToArray<string>()) + "}";
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated value (it would become a duplicate key) and on a null
    /// value.
    /// </summary>
    public static Dictionary<T2, T1> transpose<T1, T2>(this Dictionary<T1, T2> dict)
    {
        if (dict == null)
        {
            return null;
        }
        Dictionary<T2, T1> dictionary = new Dictionary<T2, T1>(dict.Count);
        foreach (KeyValuePair<T1, T2> keyValuePair in dict)
        {
            dictionary.Add(keyValuePair.Value, keyValuePair.Key);
        }
        return dictionary;
    }

    /// <summary>
    /// Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings "True"/"False";
    /// other strings throw and are caught, so "1" fails with value left false. A null entry
    /// converts to false and counts as success.
    /// </summary>
    public static bool try_get_bool(this IDictionary dict, string key, out bool value, bool show_errors = false)
    {
        value = false;
        if (dict == null)
        {
            return false;
        }
        if (!dict.Contains(key))
        {
            return false;
        }
        try
        {
            value = Convert.ToBoolean(dict[key]);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only integral entries that equal a defined member succeed: with members 1 and 2, a stored 3
    /// fails and value stays default_value.
    /// </summary>
    public static bool try_get_enum<TEnum>(this IDictionary dict, string key, out TEnum value, TEnum default_value, bool show_errors = false) where TEnum : struct
    {
        value = default_value;
        if (dict == null)
        {
            return false;
        }
        Type typeFromHandle = typeof(TEnum);
        if (!typeFromHandle.IsEnum)
        {
            return false;
        }
        int num;
        if (!dict.try_get_int(key, out num, show_errors))
        {
            return false;
        }
        if (Enum.IsDefined(typeFromHandle, num))
        {
            value = (TEnum)((object)num);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps a string entry through lookup; the entry is cast, not converted, so a number stored
    /// under key fails.
    /// </summary>
    public static bool try_get_enum<TEnum>(this IDictionary dict, string key, Dictionary<string, TEnum> lookup, out TEnum value, TEnum default_value, bool show_errors = false) where TEnum : struct
    {
        value = default_value;
        if (dict == null)
        {
            return false;
        }
        Type typeFromHandle = typeof(TEnum);
        if (!typeFromHandle.IsEnum)
        {
            return false;
        }
        if (lookup == null)
        {
            return false;
        }
        string key2;
        // try_get_object fails on null or non-string entries, so key2 is never null when passed to
        // TryGetValue.
        if (!dict.try_get_object(key, out key2, show_errors))
        {
            return false;
        }
        if (!lookup.TryGetValue(key2, out value))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Convert.ToInt32 rounds doubles half to even (2.5 gives 2, 3.5 gives 4); text such as "2.5"
    /// and out-of-range values throw and are caught, returning false with value 0.
    /// </summary>
    public static bool try_get_int(this IDictionary dict, string key, out int value, bool show_errors = false)
    {
        value = 0;
        if (dict == null)
        {
            return false;
        }
        if (!dict.Contains(key))
        {
            return false;
        }
        try
        {
            value = Convert.ToInt32(dict[key]);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool try_get_double(this IDictionary dict, string key, out double value, bool show_errors = false)
    {
        value = 0.0;
        if (dict == null)
        {
            return false;
        }
        if (!dict.Contains(key))
        {
            return false;
        }
        try
        {
            // Strings are parsed with the current culture, so the decimal separator depends on the
            // device settings.
            value = Convert.ToDouble(dict[key]);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The result is trimmed, so " abc " becomes "abc"; a null entry converts to an empty string
    /// and still counts as success.
    /// </summary>
    public static bool try_get_string(this IDictionary dict, string key, out string value, bool show_errors = false)
    {
        value = string.Empty;
        if (dict == null)
        {
            return false;
        }
        if (!dict.Contains(key))
        {
            return false;
        }
        try
        {
            value = Convert.ToString(dict[key]);
            value = value.Trim();
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool try_get_object<T>(this IDictionary dict, string key, out T value, bool show_errors = false) where T : class
    {
        value = (T)((object)null);
        if (dict == null)
        {
            return false;
        }
        if (!dict.Contains(key))
        {
            return false;
        }
        // The as cast gives null for a wrong-typed entry, so a present key of another type fails
        // just like a missing one.
        value = (dict[key] as T);
        if (value == (T)((object)null))
        {
            return false;
        }
        return true;
    }
}

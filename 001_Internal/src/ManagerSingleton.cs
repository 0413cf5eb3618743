/*
 * Gives each manager type T one static slot for its live component, filled in Awake, and sends
 * static coroutine and delayed-call helpers through that component. Subclasses can then schedule
 * work from static code. Before any Awake runs, Data is null and the helpers receive null.
 */
using UnityEngine;
using System;
using System.Collections;

using Object = UnityEngine.Object;

public abstract class ManagerSingleton<T> : ValidationBehavior
where T : ValidationBehavior {
    static private ManagerSingleton<T> s_manager = null;

    /// <summary>
    /// Static fields belong to each closed generic type, so every T keeps its own Data and
    /// s_manager.
    /// </summary>
    protected static T Data;
    //----------------------------------------

    static private int  s_editor_error_count;

    static public int EditorErrorCount
    {
        get { return s_editor_error_count; }
    }

    protected ManagerSingleton() {}

    protected static GameObject GameObject
    {
        get
        {
            return ((Data != null)?
                    Data.gameObject:
                    null);
        }
    }

    protected static void set_mono_behavior(T mono_behavior)
    {
        // Both fields point at the same object; s_manager is kept as the base type so instance
        // hooks can be called statically.
        s_manager = mono_behavior as ManagerSingleton<T>;
        Data      = mono_behavior;
    }

    protected static Coroutine start_activity_indicator_coroutine()
    {
        return ZooHelper.start_activity_indicator_coroutine<T>(Data);
    }

    // ❙ 自動協程 ❙ //
    protected static Coroutine start_coroutine(IEnumerator routine, ref Coroutine coroutine)
    {
        return TimeHelper.start_coroutine<T>(Data, routine, ref coroutine);
    }

    protected static void stop_all_coroutines()
    {
        TimeHelper.stop_all_coroutines<T>(Data);
        // The hook runs only after TimeHelper has stopped the coroutines.
        s_manager.on_stop_all_coroutines();
    }

    protected static void stop_coroutine(ref Coroutine coroutine)
    {
        TimeHelper.stop_coroutine<T>(Data, ref coroutine);
    }

    // ❙ 延遲調用 ❙ //
    protected static void wait_to_call(Action action, ref Coroutine coroutine, double delay, bool end_of_frame = false)
    {
        // The double delay is narrowed to float, so 0.5 becomes 0.5f.
        TimeHelper.wait_to_call<T>(Data, action, ref coroutine, (float)delay, end_of_frame: end_of_frame);
    }

    protected static void wait_to_call(Action action, ref Coroutine coroutine, float delay = 0f, bool end_of_frame = false)
    {
        TimeHelper.wait_to_call<T>(Data, action, ref coroutine, delay, end_of_frame: end_of_frame);
    }

    //----------------------------------------
    protected override void Awake()
    {
        // A later instance's Awake overwrites both slots, so the newest instance wins.
        set_mono_behavior(this as T);
    }
}

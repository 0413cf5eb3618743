using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// A singleton class responsible for coroutine-based unit tests.
/// </summary>
public class UnitTestManager : ManagerSingleton<UnitTestManager>
{
    /// <summary>
    /// A <see cref="String"/> that represents the name of the <see cref="MethodInfo"/>
    /// responsible for adding all <see cref="ApplicationManager"/> function calls and <see cref="EventManager"/> listeners.
    /// </summary>
    public const string METHOD_ADD_LISTENER = "unit_test_add_listener";

    /// <summary>
    /// A <see cref="String"/> that represents the name of the <see cref="MethodInfo"/>
    /// responsible for clearing all application specific arguments.
    /// </summary>
    public const string METHOD_CLEAR_AB_VARIABLES = "unit_test_clear_ab_variables";

    /// <summary>
    /// A <see cref="String"/> that represents the name of the <see cref="MethodInfo"/>
    /// responsible for setting all application specific arguments.
    /// </summary>
    public const string METHOD_SET_AB_VARIABLES = "unit_test_set_ab_variables";

    /// <summary>
    /// A <see cref="String"/> that represents the name of the prefix of all <see cref="MethodInfo"/>
    /// that are used to test a <see cref="Type"/>.
    /// </summary>
    public const string METHOD_PREFIX = "unit_test_";

    //
    // Save Keys
    //
    /// <summary>
    /// A <see cref="String"/> that represents the <see cref="PlayerPrefs"/> save key
    /// used to save and load <see cref="TargetTestName"/>.
    /// </summary>
    private const string SAVE_KEY_TARGET_TEST_NAME = "UnitTestManager::TargetTestName";

    /// <summary>
    /// A <see cref="String"/> that represents the <see cref="PlayerPrefs"/> save key
    /// used to save and load <see cref="TargetTypeName"/>.
    /// </summary>
    private const string SAVE_KEY_TARGET_TYPE_NAME = "UnitTestManager::TargetTypeName";

    /// <summary>
    /// A <see cref="List{MethodInfo}"/> that will contain all methods that are to be cleaned up after <see cref="UnitTestManager"/>.
    /// </summary>
    private static List<MethodInfo> s_cleanup_methods;

    /// <summary>
    /// A <see cref="Dictionary{Type, Queue}"/> that will contain all unit tests to run.
    /// </summary>
    private static Dictionary<Type, Queue<Test>> s_test_queue;

    /// <summary>
    /// A reference to the <see cref="Coroutine"/> created by <see cref="test_suite_coroutine"/>.
    /// </summary>
    private static Coroutine s_coroutine_test_suite;

    /// <summary>
    /// A reference to the <see cref="Coroutine"/> created by <see cref="test_time_coroutine"/>.
    /// </summary>
    private static Coroutine s_coroutine_test_time;

    /// <summary>
    /// A reference to the current <see cref="Type"/> being tested.
    /// </summary>
    private static Type s_current_type;

    /// <summary>
    /// A reference to the <see cref="Type"/> to start the unit tests at.
    /// </summary>
    private static Type s_target_type;

    /// <summary>
    /// A reference to the <see cref="Test"/> to start the unit tests at.
    /// </summary>
    private static Test s_target_test;

    /// <summary>
    /// A <see cref="List{Single}"/> of all times to use to unit test <see cref="Time"/>.
    /// </summary>
    public static readonly List<float> TIMES = new()
    {
        0.1f, 0.5f, 1f, 2f, 5f, 10f
    };

    /// <summary>
    /// A <see cref="List{Type}"/> of <see cref="MonoBehaviour"/> and <see cref="ScriptableObject"/> <see cref="Manager"/> classes
    /// used to create unit tests.
    /// <para>
    /// Each <see cref="Type"/> in this <see cref="List{Type}"/> has a <see cref="MethodInfo"/> whos name starts with <see cref="METHOD_PREFIX"/>
    /// and is used to add new unit tests.
    /// </para>
    /// </summary>
    public static readonly List<Type> TYPES = new()
    {
        // Managers
        typeof(AnimalManager),
        typeof(AnimalGachaManager),
        typeof(BoardManager),
        typeof(CandyManager),
        typeof(CurrencyManager),
        typeof(EggManager),
        typeof(HabitatManager),
        typeof(IncentivizeManager),
        typeof(LuckyEventManager),
        typeof(PerkManager),
        typeof(PlayerManager),
        typeof(ProductManager),
        typeof(QueueManager),
        typeof(RewardManager),
        typeof(VisualEffectsManager),
        typeof(WorldObjectManager)
    };

    /// <summary>
    /// A method called every time a new unit test is run.
    /// </summary>
    public static event Action on_unit_test_start_event;

    /// <summary>
    /// A <see cref="String"/> containing the name of the current unit test being performed.
    /// </summary>
    public static string CurrentTestName { get; private set; }

    /// <summary>
    /// A <see cref="String"/> containing the name of the current <see cref="Type"/> being used to perform a unit test.
    /// </summary>
    /// <remarks>
    /// This <see cref="String"/> is most commonly will be used to report which class is being tested through debug messages.
    /// </remarks>
    public static string CurrentTypeName { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of methods found while searching for unit tests.
    /// </summary>
    /// <remarks>
    /// This number is compared against <see cref="NumMethodsTested"/> to get a percentile of how many methods are
    /// being <see cref="Unit"/> tested.
    /// </remarks>
    public static int NumMethods { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of methods found with unit tests.
    /// </summary>
    /// <remarks>
    /// This number is iterated with every unit test found, even if unit tests have been previously added.
    /// This number is compared against <see cref="NumMethods"/> to get a percentile of how many methods are
    /// being <see cref="Unit"/> tested.
    /// </remarks>
    public static int NumMethodsTested { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of unit test methods that failed.
    /// </summary>
    public static int NumTestsFailed { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of unit test methods that were found.
    /// </summary>
    public static int NumTestsFound { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of unit test methods that passed.
    /// </summary>
    public static int NumTestsPassed { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing the number of unit test methods that were ran.
    /// </summary>
    /// <remarks>
    /// This number is compared against <see cref="NumTestsFound"/> to get a percentile of how many methods are
    /// being unit tested.
    /// </remarks>
    public static int NumTestsRan { get; private set; }

    /// <summary>
    /// A <see cref="Boolean"/> whether the unit test suite is enabled.
    /// </summary>
    /// <seealso cref="enter_test_suite"/>
    public static bool IsTestSuiteEnabled { get; private set; }

    /// <summary>
    /// A <see cref="Boolean"/> whether the unit tests are currently being ran.
    /// </summary>
    /// <seealso cref="run_test_suite"/>
    public static bool IsSuiteRunning { get; private set; }

    /// <summary>
    /// A <see cref="Double"/> representing the percentage of unit tests are being <see cref="Unit"/> tested.
    /// </summary>
    /// <remarks>
    /// This number is calculated by comparing <see cref="NumMethodsTested"/> against <see cref="NumMethods"/>.
    /// </remarks>
    public static double PercentCoverage
    {
        get
        {
            // The division is done in double so it is not truncated, and the guard returns 0
            // before any scan has counted methods. For example, 30 tested out of 40 found gives
            // 0.75, a fraction from 0 to 1 rather than a percentage.
            return NumMethods > 0 ? NumMethodsTested / (double)NumMethods : 0;
        }
    }

    /// <summary>
    /// A <see cref="String"/> containing the name of the <see cref="Test"/> that needs testing.
    /// </summary>
    /// <remarks>
    /// This <see cref="String"/> is scanned for when running unit tests and used to determine whether or not a unit test
    /// needs to be ran again.
    /// 
    /// This property automatically saves itself and loads it's value from the save file.
    /// </remarks>
    public static string TargetTestName
    {
        get
        {
            // This returns an empty string when nothing is saved, and the rest of the manager
            // treats empty as "no target".
            return PlayerPrefs.GetString(SAVE_KEY_TARGET_TEST_NAME);
        }
        set
        {
            // The value is saved straight away, so a failed test is still remembered if the app is
            // killed before the next run.
            PlayerPrefs.SetString(SAVE_KEY_TARGET_TEST_NAME, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A <see cref="String"/> containing the name of the <see cref="Type"/> that contains <see cref="TargetTestName"/>.
    /// </summary>
    /// <remarks>
    /// This <see cref="String"/> is scanned for when running unit tests and used to determine whether or not
    /// all unit tests need to be ran or just the ones in this class.
    /// 
    /// This property automatically saves itself and loads it's value from the save file.
    /// </remarks>
    public static string TargetTypeName
    {
        get
        {
            return PlayerPrefs.GetString(SAVE_KEY_TARGET_TYPE_NAME);
        }
        set
        {
            PlayerPrefs.SetString(SAVE_KEY_TARGET_TYPE_NAME, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Enables <see cref="UnitTestManager"/> to run it's tests.
    /// </summary>
    /// <seealso cref="run_test_suite"/>
    public static void enter_test_suite()
    {
        // Tests wipe save data through SaveSystem.clear_all, so the suite refuses to enable while
        // saving is on.
        if (Main.IsSavingEnabled)
        {
            return;
        }

        // A test name without a type name can never match in get_tests, so a stale name is dropped
        // here.
        if (string.IsNullOrEmpty(TargetTypeName))
        {
            TargetTestName = string.Empty;
        }

        IsTestSuiteEnabled = true;
    }

    /// <summary>
    /// Destroy the references to the <see cref="Coroutine"/> that were created in <see cref="UnitTestManager"/>.
    /// </summary>
    /// <seealso cref="ManagerBase.stop_coroutine"/>
    public override void on_stop_all_coroutines()
    {
        // Unity has already stopped these coroutines, so only the stale handles need clearing.
        // Otherwise start_coroutine and stop_coroutine would act on dead references.
        base.on_stop_all_coroutines();
        s_coroutine_test_suite = null;
        s_coroutine_test_time = null;
    }

    /// <summary>
    /// Run the unit test suite.
    /// </summary>
    public static void run_test_suite()
    {
        if (IsSuiteRunning || !IsTestSuiteEnabled)
        {
            return;
        }

        // The fields are reset so build_tests reloads the target from PlayerPrefs. A target left
        // over from an earlier run would otherwise narrow this run.
        s_target_test = null;
        s_target_type = null;
        start_coroutine(test_suite_coroutine(), ref s_coroutine_test_suite);
    }

    /// <summary>
    /// Stops the unit test suite.
    /// </summary>
    public static void stop_test_suite()
    {
        // s_cleanup_methods is only built by build_tests, so calling this before the suite has
        // ever started throws here.
        stop_coroutine(ref s_coroutine_test_suite);

        // Automatically run all cleanup methods
        for (int i = 0; i < s_cleanup_methods.Count; i++)
        {
            s_cleanup_methods[i].Invoke(null, null);
        }

        s_target_test = null;
        s_target_type = null;
        s_coroutine_test_suite = null;
        IsSuiteRunning = false;
    }

    /// <summary>
    /// This resets every counter and rebuilds the queues. It reads TargetTypeName only when no type
    /// is set in memory. The TIMES.Count timing tests are counted as found only when there is no
    /// target type. For example, 6 timing tests plus 40 unit tests gives NumTestsFound = 46.
    /// </summary>
    private static void build_tests()
    {
        int length = 0;
        NumTestsRan = length;
        NumTestsPassed = length;
        NumTestsFailed = length;
        NumMethodsTested = length;
        NumMethods = length;

        s_cleanup_methods = new List<MethodInfo>(TYPES.Count);
        s_test_queue = new Dictionary<Type, Queue<Test>>(TYPES.Count);

        if (s_target_type == null)
        {
            s_target_type = TYPES.Find(x => x.ToString() == TargetTypeName);
        }

        NumTestsFound = s_target_type == null ? TIMES.Count : 0;
        for (int i = 0; i < TYPES.Count; i++)
        {
            get_tests(TYPES[i]);
        }
    }

    /// <summary>
    /// This counts coverage for s_current_type only. Members whose names contain the test prefix,
    /// debug, editor or emulator words, or end in _listeners or _event, are skipped, as are
    /// auto-property accessors. The message built below is never logged or returned.
    /// </summary>
    private static void check_for_missing_unit_test()
    {
        Test[] tests = s_test_queue[s_current_type].ToArray();
        MethodInfo[] methods = s_current_type.GetMethods(BindingFlags.Static
            | BindingFlags.Public
            | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly);
        List<string> missing_methods = new();
        for (int i = 0; i < methods.Length; i++)
        {
            MethodInfo info = methods[i];
            string method_name = info.Name;
            string temp = method_name.ToLower();
            if (temp.Contains(METHOD_PREFIX)
                || temp.EndsWith("_listeners")
                || temp.EndsWith("_event")
                || temp.Contains("debug")
                || temp.Contains("developer")
                || temp.Contains("editor")
                || temp.Contains("emulating")
                || temp.Contains("emulator"))
            {
                continue;
            }

            // Ignore unused properties
            if (is_property_without_body(info, methods))
            {
                continue;
            }

            NumMethods++;
            method_name = clean_method_name(method_name);
            // Tests are matched by their name with the prefix removed, so unit_test_foo covers a
            // method named foo.
            if (Array.Find(tests, x => x.Name == method_name) == null)
            {
                missing_methods.Add(method_name);
            }
            else
            {
                NumMethodsTested++;
            }
        }

        if (missing_methods.Count > 0)
        {
            StringBuilder message_builder = new StringBuilder().AppendFormat(
                "UnitTestManager: Missing Unit Tests for {0} methods:", missing_methods.Count);
            for (int i = 0; i < missing_methods.Count; i++)
            {
                message_builder.Append('\n').AppendFormat("{0}::{1}", s_current_type, missing_methods[i]);
            }
        }
    }

    /// <summary>
    /// This maps accessor and compiler-generated names to the name a test would use. For example,
    /// "get_Count" becomes "Count", and "&lt;foo&gt;b__0" becomes "foo".
    /// </summary>
    private static string clean_method_name(string method_name)
    {
        if (is_property(method_name))
        {
            // is_property guarantees a length over 4, so the slice is in range.
            return method_name[4..];
        }

        if (method_name.StartsWith("<"))
        {
            return method_name.Substring(1, method_name.IndexOf(">") - 1);
        }

        return method_name;
    }

    /// <summary>
    /// This must run after s_test_queue and s_cleanup_methods are created. It sets s_current_type
    /// as a side effect, and both the invokes below and check_for_missing_unit_test rely on that.
    /// </summary>
    private static void get_tests(Type type)
    {
        s_current_type = type;
        CurrentTypeName = s_current_type.ToString();

        // Get all methods that MAY be a unit test
        MethodInfo[] methods = s_current_type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        // A type with no static non-public methods gets no queue entry, so the suite loop skips it
        // entirely.
        if (methods.Length == 0)
        {
            return;
        }

        // Establish queue/static references
        var queue = new Queue<Test>(methods.Length / 2);
        s_test_queue[s_current_type] = queue;

        // Search and create all false values
        for (int i = 0; i < methods.Length; i++)
        {
            MethodInfo method_info = methods[i];
            string method_name = method_info.Name;

            // Skip all methods with non-zero arguments
            if (method_info.GetParameters().Length > 0)
            {
                continue;
            }

            // These methods need to be imported
            if (method_name.Equals(METHOD_ADD_LISTENER)
                || method_name.Equals(METHOD_SET_AB_VARIABLES))
            {
                // Listener and set-up methods are invoked at discovery time, even for types
                // outside the target, so every manager is wired before any test runs.
                method_info.Invoke(null, null);
                continue;
            }

            if (method_name.Equals(METHOD_CLEAR_AB_VARIABLES))
            {
                // The clear method is kept for the end of the suite rather than run now. It is
                // also collected for types outside the target.
                s_cleanup_methods.Add(method_info);
                continue;
            }

            // When a target type is set, the tests of every other type are skipped, but the set-up
            // methods above still run.
            if (s_target_type != null && s_current_type != s_target_type)
            {
                continue;
            }

            // Method must return bool
            if (!method_info.ReturnType.Equals(typeof(bool)))
            {
                continue;
            }

            // Finally save references to true unit tests
            if (method_name.StartsWith(METHOD_PREFIX))
            {
                Test test = new()
                {
                    Name = method_name.Replace(METHOD_PREFIX, string.Empty),
                    Func = Expression.Lambda<Func<bool>>(Expression.Call(method_info)).Compile()
                };

                queue.Enqueue(test);
                NumTestsFound++;

                // Only the first matching test becomes the target. The saved name is then cleared,
                // so a later passing run goes back to running everything.
                if (s_target_test == null
                    && s_current_type == s_target_type
                    && test.Name == TargetTestName)
                {
                    s_target_test = test;
                    TargetTestName = string.Empty;
                    TargetTypeName = string.Empty;
                }
            }
        }

        if (s_target_type != null && s_current_type != s_target_type)
        {
            return;
        }

        // Determine if type has all unit tests written for it
        check_for_missing_unit_test();
    }

    /// <summary>
    /// This overload is not called in the shown code.
    /// </summary>
    private static bool is_property(MethodInfo method_info)
    {
        return is_property(method_info.Name);
    }

    private static bool is_property(string method_name)
    {
        // The uppercase fifth character separates property accessors such as get_Value from
        // ordinary methods such as get_tests.
        return method_name.Length > 4
            && char.IsUpper(method_name[4])
            && (method_name.StartsWith("get_") || method_name.StartsWith("set_"));
    }

    /// <summary>
    /// This heuristic treats a getter/setter pair as an auto-property from IL sizes: the getter has
    /// max stack 1 and one local, the setter has max stack 8 and no locals. Both accessors of the
    /// pair must match.
    /// </summary>
    private static bool is_property_without_body(MethodInfo method_info, MethodInfo[] methods)
    {
        string method_name = method_info.Name;
        if (!is_property(method_name))
        {
            return false;
        }

        MethodBody method_body = method_info.GetMethodBody();
        if (method_name.StartsWith("get_")
            && method_body.MaxStackSize == 1
            && method_body.LocalVariables.Count == 1)
        {
            // "get_X" becomes "set_X" by swapping the first letter, and the swap below works the
            // other way.
            method_name = "s" + method_name[1..];
            method_info = Array.Find(methods, x => x.Name == method_name);
            if (method_info == null)
            {
                return false;
            }

            method_body = method_info.GetMethodBody();
            return method_body.MaxStackSize == 8
                && method_body.LocalVariables.Count == 0;
        }

        if (method_name.StartsWith("set_")
            && method_body.MaxStackSize == 8
            && method_body.LocalVariables.Count == 0)
        {
            method_name = "g" + method_name[1..];
            method_info = Array.Find(methods, x => x.Name == method_name);
            if (method_info == null)
            {
                return false;
            }

            method_body = method_info.GetMethodBody();
            return method_body.MaxStackSize == 1
                && method_body.LocalVariables.Count == 1;
        }

        return false;
    }

    /// <summary>
    /// Any exception counts as a failure. The failed test and its type are persisted, so the next
    /// run replays only that test.
    /// </summary>
    private static void run(Test test)
    {
        on_unit_test_start_event?.Invoke();

        NumTestsRan++;
        try
        {
            if (test.Func.Invoke())
            {
                NumTestsPassed++;
                return;
            }
        }
        catch (Exception)
        {
        }

        NumTestsFailed++;

        // The last failure wins. In the editor s_target_test is also set for the rest of the
        // current run.
        TargetTestName = test.Name;
        TargetTypeName = CurrentTypeName;
        if (Application.isEditor)
        {
            s_target_test = test;
        }
    }

    /// <summary>
    /// One test runs per frame: the yield comes before each run, so start listeners and the UI can
    /// update first. Save data is cleared before every test so tests do not depend on each other.
    /// </summary>
    private static IEnumerator test_suite_coroutine()
    {
        IsSuiteRunning = true;
        CurrentTestName = CurrentTypeName = string.Empty;
        Unit.clear();
        build_tests();

        foreach (KeyValuePair<Type, Queue<Test>> entry in s_test_queue)
        {
            Queue<Test> queue = entry.Value;
            s_current_type = entry.Key;
            CurrentTypeName = s_current_type.ToString();
            while (queue.Count > 0)
            {
                Test test = queue.Dequeue();
                // Once a target exists, every other test is dequeued and dropped.
                if (s_target_test != null && test != s_target_test)
                {
                    continue;
                }

                SaveSystem.clear_all();
                CurrentTestName = test.Name;
                yield return null;
                run(test);
                // In the editor the suite stops at the first failure, so that test can be rerun
                // alone. On device it keeps going.
                if (Application.isEditor && NumTestsFailed > 0)
                {
                    break;
                }
            }

            if (Application.isEditor && NumTestsFailed > 0)
            {
                break;
            }
        }

        s_current_type = typeof(UnitTestManager);
        CurrentTypeName = StringCache.get_string<UnitTestManager>();
        for (int i = 0; i < TIMES.Count; i++)
        {
            // In the editor the timing checks are skipped after a failure or when only a target
            // type is being rerun.
            if (Application.isEditor && (NumTestsFailed > 0 || s_target_type != null))
            {
                break;
            }

            yield return start_coroutine(test_time_coroutine(TIMES[i]), ref s_coroutine_test_time);
        }

        // Automatically run all cleanup methods
        for (int i = 0; i < s_cleanup_methods.Count; i++)
        {
            s_cleanup_methods[i].Invoke(null, null);
        }

        Debug.Log(string.Format("UnitTestManager: {0} of {1} tests ran, {2} passed, {3} failed", NumTestsRan, NumTestsFound, NumTestsPassed, NumTestsFailed));
        s_coroutine_test_suite = null;
        IsSuiteRunning = false;
    }

    /// <summary>
    /// This checks that a wait of the given duration really lasts that long, within TOLERANCE_TIME.
    /// For example, a 2 s wait passes if it measures between 1.85 and 2.15 s.
    /// </summary>
    private static IEnumerator test_time_coroutine(float duration)
    {
        CurrentTestName = string.Format("test_time: {0}", duration);

        NumTestsRan++;
        float time_stamp = Time.time;
        yield return TimeHelper.get_yield(duration);
        double delta = Time.time - time_stamp;

        try
        {
            Unit.test(duration, delta, TestConst.TOLERANCE_TIME);
            NumTestsPassed++;
            s_coroutine_test_time = null;
            yield break;
        }
        catch (Exception)
        {
        }

        NumTestsFailed++;
        s_coroutine_test_time = null;
    }

    public class Test
    {
        public Func<bool> Func;
        public string Name;
    }
}

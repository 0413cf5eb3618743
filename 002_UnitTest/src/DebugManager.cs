using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using CyleBex;
using UnityEngine;

/// <summary>
/// This class manages logging/debug tools for our project. There are a number of conditional calls throughout this class,
/// and they basically all revolve around whether we're an editor/development build or not.
/// </summary>
public class DebugManager
{
    /// <summary>
    /// Setting the level also pushes it to LoggerUtilities, so both keep the same threshold;
    /// assigning the backing field directly would leave them out of step.
    /// </summary>
    public static LogLevel LogLevel
    {
        get { return s_log_level; }
        set
        {
            s_log_level = value;
            LoggerUtilities.set_log_level(s_log_level);
        }
    }

    /// <summary>
    /// Subscribers receive the message after the caller's qualified name has been appended, and
    /// only for systems that are not disabled.
    /// </summary>
    public static event Action<LogLevel, string> OnLogEvent
    {
        add { s_on_log_event += value; }
        remove { s_on_log_event -= value; }
    }


    /// <summary>
    /// Returns true if this device is a developer's device (plugged into unity, running a local build)
    /// </summary>
    public static bool IsDeveloperDevice
    {
        get
        {
            return IsDebugBuild || ABVariables.DEBUG_IS_DEVELOPER_DEVICE.Value;
        }
    }

    /// <summary>
    /// Returns true for editor and development builds
    /// </summary>
    public static bool IsDebugBuild
    {
        get
        {
            return UnityEngine.Debug.isDebugBuild;
        }
    }

    /// <summary>
    /// Returns true for release builds
    /// </summary>
    public static bool IsReleaseBuild
    {
        get
        {
            return !IsDebugBuild;
        }
    }

    /// <summary>
    /// Logs a message to the console for a certain log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log(LogLevel level, string message, UnityEngine.Object context = null)
    {
        internal_log(level, DEFAULT_SYSTEM_IDENTIFIER, message, context);
    }

    /// <summary>
    /// Logs a message to the console for a certain log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log(LogLevel level, string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(level, system_id, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the verbose log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_verbose(string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogVerbose, DEFAULT_SYSTEM_IDENTIFIER, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the verbose log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_verbose(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogVerbose, system_id, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the debug log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_debug(string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogDebug, DEFAULT_SYSTEM_IDENTIFIER, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the debug log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_debug(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogDebug, system_id, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the warning log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_warning(string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogWarning, DEFAULT_SYSTEM_IDENTIFIER, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the warning log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_warning(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogWarning, system_id, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the error log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_error(string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogError, DEFAULT_SYSTEM_IDENTIFIER, message, context);
    }

    /// <summary>
    /// Logs a message to the console with the error log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void log_error(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogError, system_id, message, context);
    }
    /// <summary>
    /// Logs a message to the console with the automation log level if availible.
    /// </summary>
    public static void log_automation(string message)
    {
        try
        {
            // The reflection lookup runs at most once; if the type or method is not found, later
            // calls do nothing until the process restarts.
            if (!s_automation_log_method_load_attempted)
            {
                s_automation_log_method_load_attempted = true;
                Type automation_type = Type.GetType("Automation");
                if (automation_type == null)
                    return;

                s_automation_log_method = automation_type.GetMethod("log", BindingFlags.Static | BindingFlags.Public);
                if (s_automation_log_method == null)
                    return;
            }

            if (s_automation_log_method != null)
            {
                // The target method is invoked with two arguments, the message and null, so it
                // must be a public static method that takes two parameters.
                s_automation_log_method.Invoke(null, new object[] { message, null });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Logs a message to the console for a certain log level
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    private static void internal_log(LogLevel level, string system_id, string message, 
        UnityEngine.Object context = null, int stack_unwinds = 2)
    {
        // Disabled systems are filtered out before the stack walk, so a suppressed message never
        // pays for building a StackTrace.
        if (!is_system_enabled(system_id))
            return;

        // stack_unwinds defaults to 2 because every public overload adds one frame above
        // internal_log, so the appended name is the caller of log_xxx.
        message = message + "\n" + get_qualified_function_name(stack_unwinds);

        LoggerUtilities.log_msg(level, system_id, message, context);

        if (s_on_log_event != null)
            s_on_log_event(level, message);
    }

    /// <summary>
    /// Asserts if the test value is false. The assertion message that is displayed is created from the debug message
    /// and the calling function.
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public static void assert(bool test_value, object error_message = null, UnityEngine.Object context_object = null)
    {
        if (!test_value)
        {
            string assert_message = null;

            if (error_message != null)
            {
                assert_message = error_message.ToString();
            }

            if (string.IsNullOrEmpty(assert_message))
            {
                assert_message = "Debug Assertion Failed!";
            }

            // When unit testing is active, a failed assertion returns quietly instead of calling
            // fatal_assert.
            if (UnitTest.UnitTestManager.IsUnitTestingActive)
            {              
                return;
            }

            DeviceUtilities.fatal_assert(assert_message);
        }
    }
    
    #region logging output options
    public static void enable_system_logging(params string[] system_ids)
    {
        if (system_ids == null)
            system_ids = new string[] {};

        // An empty list, a null list, or a single empty id re-enables every system; any other ids
        // are removed one by one.
        if (system_ids.Length == 0 || 
            system_ids.Length == 1 && string.IsNullOrEmpty(system_ids[0]))
        {
            s_disabled_systems.Clear();
        }
        else
        {
            // Removal matches whole strings only, so enabling "Audio" does not lift a wildcard
            // entry such as "Aud*".
            s_disabled_systems.ExceptWith(system_ids);
        }

        LoggerUtilities.enable_system_logging(system_ids);
    }

    public static void disable_system_logging(params string[] system_ids)
    {
        if (system_ids == null || system_ids.Length == 0)
            return;

        s_disabled_systems.UnionWith(system_ids);
        // Null and empty ids are stripped after the union so they can never end up stored as
        // disabled entries.
        s_disabled_systems.ExceptWith(INVALID_SYSTEM_IDS);

        LoggerUtilities.disable_system_logging(system_ids);
    }

    public static bool is_system_enabled(string system_id)
    {
        // Each call does a linear scan over the disabled set, because wildcard entries rule out a
        // plain hash lookup.
        return !s_disabled_systems.Any(x => system_string_comparison(x, system_id));
    }

    /// <summary>
    /// A leading or trailing '*' acts as a wildcard, and matching is case-sensitive. For example,
    /// "*Net*" matches "CyleBex.Network", "*Net" matches "GameNet", and "Net*" matches "Network".
    /// </summary>
    private static bool system_string_comparison(string disabled_system, string system_id)
    {
        bool starts_with_star = disabled_system.StartsWith("*");
        bool ends_with_star = disabled_system.EndsWith("*");

        // Trim strips every leading and trailing '*', so the entry "*" becomes empty and, with
        // both flags set, Contains("") matches every system.
        string that_last_nonstar_parts = disabled_system.Trim('*');

        if (starts_with_star && ends_with_star)
            return system_id.Contains(that_last_nonstar_parts);
        else if (starts_with_star)
            return system_id.EndsWith(that_last_nonstar_parts);
        else if (ends_with_star)
            return system_id.StartsWith(that_last_nonstar_parts);
        else
            return that_last_nonstar_parts == system_id;
    }

    private static string get_function_name(int num_stack_rewinds = 0)
    {
        string function_name = string.Empty;

        MethodBase calling_method = get_method_base(num_stack_rewinds);
        if (calling_method != null)
        {
            function_name = calling_method.Name;
        }

        return function_name;
    }

    private static string get_qualified_function_name(int num_stack_rewinds = 0)
    {
        string function_name = string.Empty;

        MethodBase calling_method = get_method_base(num_stack_rewinds);
        if (calling_method != null)
        {
            function_name = calling_method.DeclaringType.Name + "::" + calling_method.Name;
        }

        return function_name;
    }

    private static MethodBase get_method_base(int num_stack_rewinds)
    {
        // The offset 2 skips this method and the get_*_function_name wrapper, so num_stack_rewinds
        // counts from the method that called the wrapper. GetFrame returns null when the index is
        // past the end of the stack.
        StackFrame calling_frame = new StackTrace().GetFrame(2 + num_stack_rewinds);
        if (calling_frame != null)
        {
            return calling_frame.GetMethod();
        }
        else
        {
            return null;
        }
    }
    #endregion

    #region stack trace
    public static string get_current_stack_trace(int num_stack_rewinds = 1)
    {
        System.Text.StringBuilder messageBuilder = new System.Text.StringBuilder();

        // num_stack_rewinds defaults to 1 so this method's own frame is left out of the trace. The
        // true argument requests file and line info, which may be missing in builds without debug
        // symbols.
        StackTrace stackTrace = new StackTrace(num_stack_rewinds, true);
        for (int i = 0; i < stackTrace.FrameCount; i++)
        {
            StackFrame current_frame = stackTrace.GetFrame(i);
            MethodBase method = current_frame.GetMethod();

            messageBuilder.Append("  ");

            messageBuilder.Append(method.DeclaringType);
            messageBuilder.Append("::");
            messageBuilder.Append(method.Name);

            messageBuilder.Append(" in ");

            messageBuilder.Append(current_frame.GetFileName());
            messageBuilder.Append(":");
            messageBuilder.Append(current_frame.GetFileLineNumber());

            messageBuilder.Append("\n");
        }

        return messageBuilder.ToString();
    }
    #endregion


    public const string CYLEBEX_IDENTIFIER = "CyleBex";
    public const string SYSTEM_IDENTIFIER = CYLEBEX_IDENTIFIER + ".DebugManager";
    public const string DEFAULT_SYSTEM_IDENTIFIER = "Default";

    /// <summary>
    /// A collection of invalid system ids; these are ignored when disabling logging
    /// </summary>
    private static readonly string[] INVALID_SYSTEM_IDS = { string.Empty, null };

    /// <summary>
    /// The default level is error only; the static constructor raises it to verbose in debug
    /// builds.
    /// </summary>
    private static LogLevel s_log_level = LogLevel.LogError;

    private static Action<LogLevel, string> s_on_log_event = null;

    private static bool s_automation_log_method_load_attempted = false;
    private static MethodInfo s_automation_log_method = null;

    /// <summary>
    /// Hold a list of disabled system_ids to make determining whether a system_id is disabled or not more strait forward. 
    /// This also guarantees the list of disabled systems is co-harent.
    /// </summary>
    private static HashSet<string> s_disabled_systems = new HashSet<string>();

    static DebugManager()
    {
        // Assigning through the property, not the field, so LoggerUtilities gets the verbose level
        // too.
        if (UnityEngine.Debug.isDebugBuild)
        {
            LogLevel = LogLevel.LogVerbose;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


// for logging purposes
public class Automation : Singleton<Automation>
{
	#region Automation Class Variables
	private const string AUTOMATION_ENABLED_KEY = "AutomationEnabled";
	private const string AUTOMATION_DIRECTORY_NAME = "Automation";
	private const string AUTOMATION_MAIN_FILE_NAME = "GCAutomation";

	private const string AUTOMATION_LOG_TAG = "GCAutomation";

	// the dictionary should always use the below keys on start:
	private const string KEY_INTERSTITIAL_BYPASS = "InterstitialBypass";
	private const string KEY_INCENTIVIZED_BYPASS = "IncentivizedBypass";

	/// <summary>
	/// What to separate the log message and continuation token by on single log lines
	/// </summary>
	private const string LOG_SEPARATOR = "=";
	#endregion

    /// <summary>
    /// Config is read only when the QA toolkit flag is on. Otherwise both option dictionaries stay
    /// empty and every bypass stays false.
    /// </summary>
    public Automation()
    {

        QAToolkit qa_instance = Singleton<QAToolkit>.Instance;

        string automation_directory = Path.Combine(qa_instance.QAToolkitPath, AUTOMATION_DIRECTORY_NAME);
        AutomationFilePath = Path.Combine(automation_directory, AUTOMATION_MAIN_FILE_NAME);
        // The per-game file is named after the application identifier, in the same directory as
        // the shared file.
        string game_specific_automation_file_path = Path.Combine(automation_directory, Application.identifier);
        ConfigOptions = new Dictionary<string, object>();
        GameSpecificConfigOptions = new Dictionary<string, object>();

        /* Check if Automation is Enabled */
        IsEnabled = qa_instance.is_qatoolkit_system_enabled(AUTOMATION_ENABLED_KEY);
        if (!IsEnabled)
        {
			internal_log("Automation is not enabled.");
            return;
        }

        // A file that is missing or cannot be parsed gives an empty dictionary, not null, so
        // lookups later are always safe to call.
        ConfigOptions = read_json_file(AutomationFilePath);
        GameSpecificConfigOptions = read_json_file(game_specific_automation_file_path);
        // This has to run after ConfigOptions is loaded. Only the shared file supplies the bypass
        // flags.
        parse_common_options();

        internal_log("Automation enabled and initialized");
    }

    public Dictionary<string, object> ConfigOptions { get; private set; }
    public Dictionary<string, object> GameSpecificConfigOptions { get; private set; }

    public bool InterstitialBypass { get; private set; }
    public bool IncentivizedBypass { get; private set; }
    public bool IsEnabled { get; private set; }
	public string AutomationFilePath { get; private set; }


    private Dictionary<string, object> read_json_file(string file_path)
    {
        Dictionary<string, object> config_options = new Dictionary<string, object>();
        try
        {
            string json_as_string = File.ReadAllText(file_path);
            // dictionary_from_json will return null when there's a parse error
            var dict = MiniJsonExtensions.dictionary_from_json(json_as_string);
            if (dict != null)
            {
                config_options = dict;
            }
        }
        catch (Exception)
        {
            // just log verbose since it could be a valid scenario where the file doesn't exist
            internal_log(String.Format("read_json_file: failed to read file '{0}'", file_path));
        }
        return config_options;
    }

    private void parse_common_options()
    {
        object dict_value;
        bool is_on;
        if (ConfigOptions.TryGetValue(KEY_INTERSTITIAL_BYPASS, out dict_value))
        {
            // bool.TryParse goes through ToString, so JSON true, "true" and "True" all work, while
            // 1 or "yes" get logged and ignored. A JSON null value would throw here.
            if (bool.TryParse(dict_value.ToString(), out is_on))
            {
                InterstitialBypass = is_on;
            }
            else
            {
                internal_log(String.Format("parse_common_options: Expected a bool for key '{0}'", KEY_INTERSTITIAL_BYPASS));
            }
        }

        if (ConfigOptions.TryGetValue(KEY_INCENTIVIZED_BYPASS, out dict_value))
        {
            if (bool.TryParse(dict_value.ToString(), out is_on))
            {
                IncentivizedBypass = is_on;
            }
            else
            {
                internal_log(String.Format("parse_common_options: Expected a bool for key '{0}'", KEY_INCENTIVIZED_BYPASS));
            }
        }
    }

    /// <summary>
    /// Returns true if the <code>key</code> is present in <code>GameSpecificConfigOptions</code>,
    /// false otherwise.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code>, false otherwise.</returns>
    private bool try_get_game_specific_value(string key, out object value)
    {
        bool key_found = GameSpecificConfigOptions.TryGetValue(key, out value);
        if (!key_found) {
            internal_log(String.Format("No value found for key '{0}'", key));
        }
        return key_found;
    }
    /// <summary>
    /// Returns the bool value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found or cannot be parsed, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found and the value is parsed.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code> and parsing succeeds, false otherwise.</returns>
    public bool game_specific_bool(string key, out bool value)
    {
        value = false;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        try
        {
            // Convert.ToBoolean accepts numbers (nonzero is true) and the strings "true"/"false".
            // Other strings throw, and that is logged and reported as false.
            value = Convert.ToBoolean(game_specific_value);
            return true;
        }
        catch (Exception e)
        {
            internal_log(String.Format("Error converting bool for key '{0}': {1}", key, e));
            return false;
        }
    }
    /// <summary>
    /// Returns the string value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code>, false otherwise.</returns>
    public bool game_specific_string(string key, out string value)
    {
        value = null;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        // This never fails once the key exists. Numbers and containers are turned into their
        // string form, and null gives an empty string.
        value = Convert.ToString(game_specific_value);
        return true;
    }
    /// <summary>
    /// Returns the int value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found or cannot be parsed, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found and the value is parsed.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code>, false otherwise.</returns>
    public bool game_specific_int(string key, out int value)
    {
        value = 0;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        try
        {
            // Convert.ToInt32 rounds JSON doubles to even, so 2.5 gives 2 and 3.5 gives 4.
            // Out-of-range values throw and return false.
            value = Convert.ToInt32(game_specific_value);
            return true;
        }
        catch (Exception e)
        {
            internal_log(String.Format("Error converting int for key '{0}': {1}", key, e));
            return false;
        }
    }
    /// <summary>
    /// Returns the double value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found or cannot be parsed, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found and the value is parsed.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code>, false otherwise.</returns>
    public bool game_specific_double(string key, out double value)
    {
        value = 0.0;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        try
        {
            value = Convert.ToDouble(game_specific_value);
            return true;
        }
        catch (Exception e)
        {
            internal_log(String.Format("Error converting double for key '{0}': {1}", key, e));
            return false;
        }
    }
    /// <summary>
    /// Returns the List&lt;object&gt; value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found or cannot be parsed, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found and the value is parsed.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code> and parsing succeeds, false otherwise.</returns>
    public bool game_specific_list(string key, out List<object> value)
    {
        value = null;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        // JSON arrays come through as List<object>. Any other shape, or a null value, returns
        // false.
        value = game_specific_value as List<object>;
        if (value == null)
        {
            string type_name = game_specific_value == null ? "null" : game_specific_value.GetType().ToString();
            internal_log(String.Format("Error converting List<object> for key '{0}'; was actually {1}", key, type_name));
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns the Dictionary&lt;string, object&gt; value of <code>key</code> if found in <code>GameSpecificConfigOptions</code>.
    /// If the <code>key</code> cannot be found or cannot be parsed, false is returned and the error is logged.
    /// </summary>
    /// <param name="key">The key to search for in <code>GameSpecificConfigOptions</code>.</param>
    /// <param name="value">The value from <code>GameSpecificConfigOptions</code>, if the key is found and the value is parsed.</param>
    /// <returns>True if the <code>key</code> is present in <code>GameSpecificConfigOptions</code> and parsing succeeds, false otherwise.</returns>
    public bool game_specific_dictionary(string key, out Dictionary<string, object> value)
    {
        value = null;
        object game_specific_value;
        if (!try_get_game_specific_value(key, out game_specific_value))
        {
            return false;
        }
        value = game_specific_value as Dictionary<string, object>;
        if (value == null)
        {
            string type_name = game_specific_value == null ? "null" : game_specific_value.GetType().ToString();
            internal_log(String.Format("Error converting Dictionary<string, object> for key '{0}'; was actually {1}", key, type_name));
            return false;
        }
        return true;
    }

    #region Logging

    public static void log(string message, Dictionary<string, object> dict = null)
    {
        // The static entry point forces the singleton to be created, which reads config the first
        // time it is called.
        internal_log(Singleton<Automation>.Instance, message, dict);
    }

    private void internal_log(string message, Dictionary<string, object> dict = null)
    {
        internal_log(this, message, dict);
    }

    private static void internal_log(Automation automation, string message, Dictionary<string, object> dict = null)
    {
        if (dict != null)
        {
            // The message looks like "Text={json}" so that a log reader can split on the first
            // "=".
            message += LOG_SEPARATOR + MiniJsonExtensions.to_json(dict);
        }

        // Nothing is logged when automation is disabled, including the "not enabled" message from
        // the constructor.
        if (automation.IsEnabled)
        {
            LoggerUtilities.log_raw(message, AUTOMATION_LOG_TAG, LogLevel.LogVerbose);
        }
    }

    #endregion
}

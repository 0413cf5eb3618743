using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Lets QA replace A/B variable values from files in the QA toolkit folder, when the toolkit
/// enables it. Each file is a JSON object of variable name to value, e.g.
/// {"Shop.PlayerLevelRequirement": 1, "Debug.TestSuite": true}; an array value is an array
/// variable's elements. The shared file is read first, then the one named after the
/// application identifier, whose entries replace the shared ones.
/// </summary>
public class ABVariableFileOverrides : Singleton<ABVariableFileOverrides>
{
	private const string OVERRIDES_ENABLED_KEY = "ABVariableOverridesEnabled";
	private const string OVERRIDES_DIRECTORY_NAME = "ABVariableOverrides";
	private const string OVERRIDES_SHARED_FILE_NAME = "ABVariableOverrides.json";
	private const string OVERRIDES_FILE_EXTENSION = ".json";
	private const string EXPORT_FILE_PREFIX = "Export";
	private const string LOG_TAG = "ABVariableFileOverrides";

	private Dictionary<string, object> m_overrides = new Dictionary<string, object>();

	/// <summary>
	/// Raised once the override files have been read; variables created before then apply their
	/// overrides when they hear it.
	/// </summary>
	public static event Action on_override_file_loaded_event;

	/// <summary>
	/// When on, every variable read is logged with the value it returned.
	/// </summary>
	public static bool ExtremelyVerboseValueLoggingEnabled { get; set; }

	public bool Loaded { get; private set; }

	public string OverridesDirectory { get; private set; }

	public ABVariableFileOverrides()
	{
		QAToolkit qa_instance = Singleton<QAToolkit>.Instance;
		OverridesDirectory = Path.Combine(qa_instance.QAToolkitPath ?? string.Empty, OVERRIDES_DIRECTORY_NAME);

		if (qa_instance.is_qatoolkit_system_enabled(OVERRIDES_ENABLED_KEY))
		{
			read_overrides_file(Path.Combine(OverridesDirectory, OVERRIDES_SHARED_FILE_NAME));
			read_overrides_file(Path.Combine(OverridesDirectory, Application.identifier + OVERRIDES_FILE_EXTENSION));
		}
		else
		{
			internal_log("overrides are not enabled.");
		}

		Loaded = true;
		if (on_override_file_loaded_event != null)
		{
			on_override_file_loaded_event();
		}
	}

	/// <summary>
	/// A missing or unreadable file adds nothing.
	/// </summary>
	private void read_overrides_file(string file_path)
	{
		Dictionary<string, object> file_overrides = null;
		try
		{
			file_overrides = File.ReadAllText(file_path).dictionary_from_json();
		}
		catch (Exception)
		{
		}

		if (file_overrides == null)
		{
			internal_log(string.Format("no overrides read from '{0}'", file_path));
			return;
		}

		foreach (KeyValuePair<string, object> entry in file_overrides)
		{
			if (m_overrides.ContainsKey(entry.Key))
			{
				Debug.LogError(string.Format("ABVariableFileOverrides: overwriting previous override of {0} with the one in '{1}'", entry.Key, file_path));
			}
			m_overrides[entry.Key] = entry.Value;
		}

		internal_log(string.Format("read {0} overrides from '{1}'", file_overrides.Count, file_path));
	}

	/// <summary>
	/// A bool or the text "true"/"false"; null when there is no override or it is neither.
	/// </summary>
	public bool? get_bool_variable_override(string name)
	{
		object value;
		if (!m_overrides.TryGetValue(name, out value) || value == null)
		{
			return null;
		}

		if (value is bool)
		{
			return (bool)value;
		}

		bool parsed;
		if (bool.TryParse(value.ToString(), out parsed))
		{
			return parsed;
		}

		internal_log(string.Format("override of {0} is not a bool: {1}", name, value));
		return null;
	}

	/// <summary>
	/// A number (rounded to the nearest integer) or numeric text; null when there is no override
	/// or it is neither.
	/// </summary>
	public int? get_int_variable_override(string name)
	{
		object value;
		if (!m_overrides.TryGetValue(name, out value) || value == null)
		{
			return null;
		}

		try
		{
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			internal_log(string.Format("override of {0} is not an int: {1}", name, value));
			return null;
		}
	}

	/// <summary>
	/// A number or numeric text; null when there is no override or it is neither.
	/// </summary>
	public float? get_float_variable_override(string name)
	{
		object value;
		if (!m_overrides.TryGetValue(name, out value) || value == null)
		{
			return null;
		}

		try
		{
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			internal_log(string.Format("override of {0} is not a float: {1}", name, value));
			return null;
		}
	}

	/// <summary>
	/// The value as text; an array gives its elements joined by commas, the form array variables
	/// store. Null when there is no override.
	/// </summary>
	public string get_string_variable_override(string name)
	{
		object value;
		if (!m_overrides.TryGetValue(name, out value) || value == null)
		{
			return null;
		}

		List<object> list = value as List<object>;
		if (list != null)
		{
			return string.Join(",", list.ConvertAll(to_override_string).ToArray());
		}

		return to_override_string(value);
	}

	private static string to_override_string(object value)
	{
		if (value is bool)
		{
			return (bool)value ? "true" : "false";
		}

		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Writes every variable's value of the given kind as one JSON object; an empty path writes
	/// "Export&lt;kind&gt;.json" in the overrides folder.
	/// </summary>
	public void export_variable_state(string file_path, ABTestManager.VariableValueType value_type)
	{
		if (string.IsNullOrEmpty(file_path))
		{
			file_path = Path.Combine(OverridesDirectory, EXPORT_FILE_PREFIX + value_type.ToString() + OVERRIDES_FILE_EXTENSION);
		}

		List<string> variables_json = ABTestManager.get_all_variables_as_json(int.MaxValue, value_type);
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file_path)));
			File.WriteAllText(file_path, variables_json.Count > 0 ? variables_json[0] : "{}");
			internal_log(string.Format("exported {0} values to '{1}'", value_type, file_path));
		}
		catch (Exception e)
		{
			internal_log(string.Format("failed to export {0} values to '{1}': {2}", value_type, file_path, e.Message));
		}
	}

	/// <summary>
	/// Extremely verbose messages are logged only while ExtremelyVerboseValueLoggingEnabled is on.
	/// </summary>
	public static void internal_log(string message, bool is_extremely_verbose = false)
	{
		if (is_extremely_verbose && !ExtremelyVerboseValueLoggingEnabled)
		{
			return;
		}

		LoggerUtilities.log_raw(message, LOG_TAG, LogLevel.LogVerbose);
	}
}

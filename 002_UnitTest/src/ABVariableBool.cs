/*
 * Boolean A/B variable. It defines the SDK variable with the code default, then applies an
 * override from the override file, at once if the file is loaded or later when its load event
 * fires. Setting OverrideEnabled makes Value return the override instead of the SDK value.
 */
using LeanplumSDK;
using System;

/// <summary>
/// Leanplum - hold AB test values.
/// </summary>
public class ABVariableBool : ABVariable<bool>
{
	public ABVariableBool(string name, bool default_value = false) : base(name, default_value)
	{
		try
		{
			// If defining throws, the variable still exists and Value falls back to the default.
			m_internal_variable = Var.Define(name, default_value);
			bool? value_override = Singleton<ABVariableFileOverrides>.Instance.get_bool_variable_override(name);
			if (value_override.HasValue)
			{
				OverrideEnabled = true;
				m_value = value_override.Value;
			}

			m_internal_variable.ValueChanged += var_value_changed_listener;
		}
		catch (Exception)
		{
		}
	}

	[System.Diagnostics.Conditional("DEBUG")] //Allow these over-rides only under pre-processor defines DEBUG or UNITY_EDITOR
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_set_value(bool val)
	{
		OverrideEnabled = true;
		m_value = val;
	}

	/// <summary>
	/// Unsubscribes first so the handler runs only once. No dirty flag is needed, because Value
	/// ignores that flag while an override is enabled.
	/// </summary>
	protected override void on_override_file_loaded_listener()
	{
		ABVariableFileOverrides.on_override_file_loaded_event -= this.on_override_file_loaded_listener;

		bool? value_override = Singleton<ABVariableFileOverrides>.Instance.get_bool_variable_override(Name);
		if (value_override.HasValue)
		{
			OverrideEnabled = true;
			m_value = value_override.Value;
		}
	}
}

using LeanplumSDK;
using System;

/// <summary>
/// Leanplum - hold AB test values of type string.
/// </summary>
public class ABVariableString : ABVariable<string>
{
	/// <summary>
	/// The variable is registered by the base constructor even if defining it on the service
	/// fails here; a file override wins over the service value.
	/// </summary>
	public ABVariableString(string name, string default_value = "") : base(name, default_value)
	{
		try
		{
			m_internal_variable = Var.Define(name, default_value);
			apply_override();

			m_internal_variable.ValueChanged += var_value_changed_listener;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Used when the override file loads after this variable was created; runs at most once.
	/// </summary>
	protected override void on_override_file_loaded_listener()
	{
		ABVariableFileOverrides.on_override_file_loaded_event -= this.on_override_file_loaded_listener;

		apply_override();
	}

	private void apply_override()
	{
		string value_override = Singleton<ABVariableFileOverrides>.Instance.get_string_variable_override(Name);
		if (value_override != null)
		{
			OverrideEnabled = true;
			m_value = value_override;
		}
	}
}

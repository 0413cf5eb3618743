using LeanplumSDK;
using System;

/// <summary>
/// Leanplum - hold AB test values of type int.
/// </summary>
public class ABVariableInt : ABVariable<int>
{
	/// <summary>
	/// The variable is registered by the base constructor even if defining it on the service
	/// fails here; a file override wins over the service value.
	/// </summary>
	public ABVariableInt(string name, int default_value = 0) : base(name, default_value)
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
		int? value_override = Singleton<ABVariableFileOverrides>.Instance.get_int_variable_override(Name);
		if (value_override.HasValue)
		{
			OverrideEnabled = true;
			m_value = value_override.Value;
		}
	}
}

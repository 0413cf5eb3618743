/*
 * Base for array A/B variables. The SDK stores one comma-separated string, and each subclass
 * parses it into T[] on demand. Two flags drive caching: m_value_is_dirty re-reads the string from
 * the SDK, and m_parse_is_dirty re-parses it. The SDK change callback sets the parse flag only
 * when no override is active, so an override string keeps its parsed array. Overrides come from
 * the override file, either at construction or later through its load event, or from the debug
 * setters.
 */
using System.Linq;

public abstract class ABVariableArray<T> : ABVariableBase
{
	protected LeanplumSDK.Var<string> m_internal_variable;

	protected T[] m_value_array;
	protected string m_unparsed_value;
	protected string m_unparsed_default_value;
	protected System.Action m_on_value_changed;

    protected bool m_parse_is_dirty = true;
	protected bool m_value_is_dirty = true;

    public ABVariableArray(string name, T[] default_value)
	{
		if (!Singleton<ABVariableFileOverrides>.Instance.Loaded)
		{
			ABVariableFileOverrides.on_override_file_loaded_event += this.on_override_file_loaded_listener;
        }

		Singleton<ABTestManager>.instantiate();

		this.Name = name;
		this.DefaultValue = default_value;

		// Defaults are joined with the invariant culture, so {1.5f, 2f} is stored as "1.5,2"
		// whatever the device locale.
		m_unparsed_default_value = string.Join(",", (from x in default_value select System.Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray());

		m_parse_is_dirty = true;
		m_value_is_dirty = true;

		// don't need an array branch as we use this to store data about list variables
		try
		{
			// Failures while defining or hooking the SDK variable are swallowed. The variable is
			// still registered and then reads its default through RawValue.
			m_internal_variable = LeanplumSDK.Var.Define(name, m_unparsed_default_value);
			string value_override = Singleton<ABVariableFileOverrides>.Instance.get_string_variable_override(name);
			if (value_override != null)
			{
				OverrideEnabled = true;
				m_unparsed_value = value_override;
			}

			m_internal_variable.ValueChanged += var_value_changed_listener;
		}
		catch (System.Exception)
		{
		}

		ABVariableBase.add(this);
	}

	public T[] DefaultValue { get; private set; }
	public bool OverrideEnabled { get; protected set; }

	public event System.Action OnValueChanged
	{
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    protected string UnparsedDefaultValue { get { return m_unparsed_default_value; } }

	public T[] Value
	{
        get
		{
			if (m_parse_is_dirty || m_value_array == null)
			{
				m_parse_is_dirty = false;
				m_value_array = parse_values();
			}

			ABVariableFileOverrides.internal_log(string.Format("ABVariableArray<{0}>: {1} value request returning parsed value of: {2}, override enabled: {3}", typeof(T).ToString(), Name, UnparsedValue, OverrideEnabled), true);
			return m_value_array;
		}
    }

    protected string UnparsedValue
	{
        get
		{
			// With an override enabled, m_unparsed_value keeps the override string. Otherwise the
			// SDK string is re-read only after a change callback or a clear.
			if (!OverrideEnabled && m_value_is_dirty)
			{
				m_unparsed_value = RawValue;
				m_value_is_dirty = false;
			}

			return m_unparsed_value;
		}
	}

	protected string RawValue
	{
        get
		{
			if (m_internal_variable != null)
			{
				try
				{
					return m_internal_variable.Value;
				}
				catch (System.Exception)
				{
				}
			}

			return m_unparsed_default_value;
		}
	}

	protected abstract T[] parse_values();

	protected void var_value_changed_listener()
	{
		m_value_is_dirty = true;
		if (!OverrideEnabled)
		{
			m_parse_is_dirty = true;
		}

		if (m_on_value_changed != null)
		{
			m_on_value_changed();
		}
	}

	//////////////////////////////////////////
	// Debug

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_set_value(object[] vals)
	{
		OverrideEnabled = true;
		// Debug values are joined with ToString rather than the invariant culture. Only the parse
		// flag is set, because the string is replaced directly.
		m_unparsed_value = string.Join(",", (from x in vals select x.ToString()).ToArray());
		m_parse_is_dirty = true;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_clear_set_value()
	{
		OverrideEnabled = false;
		m_value_is_dirty = true;
		m_parse_is_dirty = true;
	}

	protected void on_override_file_loaded_listener()
	{
		ABVariableFileOverrides.on_override_file_loaded_event -= this.on_override_file_loaded_listener;

		string value_override = Singleton<ABVariableFileOverrides>.Instance.get_string_variable_override(Name);
		if (value_override != null)
		{
			OverrideEnabled = true;
			m_unparsed_value = value_override;
			// Both flags are set, so an array parsed before the override loaded is replaced
			// on the next read.
			m_value_is_dirty = true;
			m_parse_is_dirty = true;
		}
	}
}

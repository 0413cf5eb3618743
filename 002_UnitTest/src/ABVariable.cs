/// <summary>
/// Base for single-valued A/B variables. The constructor registers the variable by name and waits
/// for the override file if that is not yet loaded; subclasses define the SDK variable and apply
/// overrides. Value caches the SDK value until the SDK change callback marks it dirty, and an
/// enabled override keeps the cached value fixed. RawValue falls back to the code default when the
/// SDK variable is missing or throws.
/// </summary>
public abstract class ABVariable<T> : ABVariableBase
{
	protected LeanplumSDK.Var<T> m_internal_variable;
	protected System.Action m_on_value_changed;
	protected T m_value = default(T);
	protected bool m_value_is_dirty = true;

    protected ABVariable(string name, T default_value)
	{
		if (!Singleton<ABVariableFileOverrides>.Instance.Loaded)
		{
			ABVariableFileOverrides.on_override_file_loaded_event += this.on_override_file_loaded_listener;
        }

		Singleton<ABTestManager>.instantiate();

		this.Name = name;
		this.DefaultValue = default_value;

		m_value_is_dirty = true;

		// The registry is a name-keyed dictionary, so constructing a second variable with the same
		// name throws here.
		ABVariableBase.add(this);
	}

	public T DefaultValue { get; private set; }
	public bool OverrideEnabled { get; protected set; }

	public event System.Action OnValueChanged
	{
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

	public virtual T Value
	{
        get
		{
			// While an override is enabled, m_value is never refreshed from the SDK, even after
			// change callbacks set the dirty flag.
			if (!OverrideEnabled && m_value_is_dirty)
			{
				m_value = RawValue;
				m_value_is_dirty = false;
			}

			ABVariableFileOverrides.internal_log(string.Format("ABVariable<{0}>: {1} value request returning value: {2}, override enabled: {3}", typeof(T).ToString(), Name, m_value, OverrideEnabled), true);
			return m_value;
		}
	}

	/// <summary>
	/// A variable reads as its Value wherever a T is expected.
	/// </summary>
	public static implicit operator T(ABVariable<T> variable)
	{
		return variable.Value;
	}

	protected T RawValue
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

			return DefaultValue;
		}
	}

	protected virtual void var_value_changed_listener()
	{
		m_value_is_dirty = true;

		if (m_on_value_changed != null)
		{
			m_on_value_changed();
		}
	}

	//////////////////////////////////////////
	// Debug

	public override string ToString()
	{
		return string.Format("ABVariable: {0}\nType: <{1}>\nValue: {2}\nInternal: {3}\nDefault: {4}", Name, typeof(T).ToString(), Value, (m_internal_variable != null ? RawValue.ToString() : "(null)"), DefaultValue);
	}

	/// <summary>
	/// The Conditional attributes remove calls to this method unless DEBUG or UNITY_EDITOR is
	/// defined where it is called.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void debug_clear_set_value()
	{
		OverrideEnabled = false;
		m_value_is_dirty = true;
	}

	protected abstract void on_override_file_loaded_listener();
}

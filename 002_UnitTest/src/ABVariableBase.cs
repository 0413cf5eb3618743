using System.Collections.Generic;

/// <summary>
/// This is a base class for the ABVariable (and ABVariableArray) types.
/// Originally this class was added to maintain a registry for:
/// 1) printing out all the abtest variables (can be used for QA reporting), and
/// 2) being able to override the reported values so that tests can change variable values
/// </summary>
public abstract class ABVariableBase
{
	protected ABVariableBase() { }

	/// <summary>
	/// Shared by every variable type; names must be unique across all of them.
	/// </summary>
	static private Dictionary<string, ABVariableBase> s_registry = new Dictionary<string, ABVariableBase>();

    public string Name { get; protected set; }

    static public void add(ABVariableBase variable)
	{
		s_registry.Add(variable.Name, variable);
	}

	/// <summary>
	/// Returns null for an unknown name.
	/// </summary>
	static public ABVariableBase find(string name)
	{
		ABVariableBase found_var = null;
		s_registry.TryGetValue(name, out found_var);
		return found_var;
	}
}

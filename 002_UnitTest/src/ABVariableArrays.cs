/*
 * Concrete array variables for bool, float, int and string. Each parses the current
 * comma-separated string from UnparsedValue and falls back to DefaultValue when that string is
 * null or empty. A piece that fails to parse leaves its slot at the type's default, and the string
 * version keeps pieces exactly as split.
 */
using System.Globalization;

public class ABVariableArrayBool : ABVariableArray<bool>
{
	public ABVariableArrayBool(string name, bool[] default_value) : base(name, default_value) { }

	protected override bool[] parse_values()
	{
		string values_string = UnparsedValue;
		bool[] values = DefaultValue;

		if (!string.IsNullOrEmpty(values_string))
		{
			string[] split_vals = values_string.Split(',');
			values = new bool[split_vals.Length];
			for (int i = 0; i < split_vals.Length; ++i)
			{
				// A failed bool.TryParse leaves false, so "true,yes" gives [true, false].
				bool.TryParse(split_vals[i], out values[i]);
			}
		}
		return values;
	}
}

public class ABVariableArrayFloat : ABVariableArray<float>
{
	public ABVariableArrayFloat(string name, float[] default_value) : base(name, default_value) { }

	/// <summary>
	/// Entries that fail to parse become 0; parsing uses the invariant culture.
	/// </summary>
	protected override float[] parse_values()
	{
		string values_string = UnparsedValue;
		float[] values = DefaultValue;

		if (!string.IsNullOrEmpty(values_string))
		{
			string[] split_vals = values_string.Split(',');
			values = new float[split_vals.Length];
			for (int i = 0; i < split_vals.Length; ++i)
			{
				float.TryParse(split_vals[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out values[i]);
			}
		}
		return values;
	}
}

public class ABVariableArrayInt : ABVariableArray<int>
{
	public ABVariableArrayInt(string name, int[] default_value) : base(name, default_value) { }

	protected override int[] parse_values()
	{
		string values_string = UnparsedValue;
		int[] values = DefaultValue;

		if (!string.IsNullOrEmpty(values_string))
		{
			string[] split_vals = values_string.Split(',');
			values = new int[split_vals.Length];
			for (int i = 0; i < split_vals.Length; ++i)
			{
				// Uses the current culture and the default integer style, so "1,a,3" gives [1, 0,
				// 3].
				int.TryParse(split_vals[i], out values[i]);
			}
		}
		return values;
	}
}

public class ABVariableArrayString : ABVariableArray<string>
{
	public ABVariableArrayString(string name, string[] default_value) : base(name, default_value) { }

	protected override string[] parse_values()
	{
		string values_string = UnparsedValue;
		string[] values = DefaultValue;

		if (!string.IsNullOrEmpty(values_string))
		{
			string[] split_vals = values_string.Split(',');
			// Strings are only split, so "a,,b" gives ["a", "", "b"].
			values = split_vals;
		}
		return values;
	}
}

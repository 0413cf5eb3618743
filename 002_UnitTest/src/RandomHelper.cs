using System.Collections.Generic;

/// <summary>
/// Random numbers drawn from one generator per system identifier, so one system's draws do not
/// change another's sequence. The empty identifier is the shared generator.
/// </summary>
public static class RandomHelper
{
	private static Dictionary<string, System.Random> s_generators = new Dictionary<string, System.Random>();

	/// <summary>
	/// A value from 0 (inclusive) to 1 (exclusive).
	/// </summary>
	public static float random_percent(string system_identifier = "")
	{
		return (float)get_generator(system_identifier).NextDouble();
	}

	/// <summary>
	/// An integer from min (inclusive) to max (exclusive); min when max &lt;= min.
	/// </summary>
	public static int random(int min, int max, string system_identifier = "")
	{
		if (max <= min)
		{
			return min;
		}

		return get_generator(system_identifier).Next(min, max);
	}

	private static System.Random get_generator(string system_identifier)
	{
		if (system_identifier == null)
		{
			system_identifier = string.Empty;
		}

		System.Random generator;
		if (!s_generators.TryGetValue(system_identifier, out generator))
		{
			generator = new System.Random();
			s_generators[system_identifier] = generator;
		}

		return generator;
	}
}

using System.Diagnostics;

/// <summary>
/// Assertions under the older name; they are DebugManager's, so they are compiled out of builds
/// without DEBUG or UNITY_EDITOR.
/// </summary>
public static class DebugUtils
{
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void assert(bool test_value, object error_message = null)
	{
		DebugManager.assert(test_value, error_message);
	}
}

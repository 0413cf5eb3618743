/// <summary>
/// Formats a message and sends it to the error log of DebugManager.
/// </summary>
public static class Log
{
	public static void error(string format, params object[] args)
	{
		DebugManager.log_error((args == null || args.Length == 0) ? format : string.Format(format, args));
	}
}

/// <summary>
/// Log thresholds, lowest first; the native logger receives the integer value. The short names
/// are the same levels as the Log-prefixed ones.
/// </summary>
public enum LogLevel
{
	LogVerbose,
	LogDebug,
	LogWarning,
	LogError,
	Exception,
	LogNone,

	Verbose = LogVerbose,
	Warning = LogWarning,
	Error = LogError,
	None = LogNone
}

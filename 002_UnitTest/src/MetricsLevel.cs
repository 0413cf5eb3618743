/// <summary>
/// Importance of a metric event, lowest first. Debug events are sent only when Metrics was
/// initialized in test mode.
/// </summary>
public enum MetricsLevel
{
	Debug,
	Low,
	Normal,
	High,
	Vital
}

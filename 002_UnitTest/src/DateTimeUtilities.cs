using System;

public class DateTimeUtilities
{
	public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public DateTimeUtilities()
	{}
	
	/// <summary>
	/// Returns the time span elapsed since the UTC UNIX epoch.
	/// http://stackoverflow.com/questions/249760/how-to-convert-unix-timestamp-to-datetime-and-vice-versa
	/// </summary>
	/// <returns>The time span since the epoch.</returns>
	public static TimeSpan get_timespan_since_epoch()
	{
		return DateTime.UtcNow - UNIX_EPOCH;
	}

	/// <summary>
	/// Returns a long of the UTC UNIX epoch timestamp in milliseconds.
	/// </summary>
	/// <returns>The epoch utc timestamp.</returns>
	public static long get_milliseconds_since_epoch()
	{
		return (long)get_timespan_since_epoch().TotalMilliseconds;
	}
	
	/// <summary>
	/// Returns a string of the UTC UNIX epoch timestamp.
	/// </summary>
	/// <returns>The epoch utc timestamp.</returns>
	public static string get_epoch_utc_timestamp()
	{
		// The value is truncated toward zero to whole seconds, not rounded.
		var epoch_timestamp_in_seconds = (long)get_epoch_utc_timestamp_double();
		return Convert.ToString(epoch_timestamp_in_seconds);
	}

	public static double get_epoch_utc_timestamp_double()
	{
		return get_timespan_since_epoch().TotalSeconds;
	}

	public static double get_timestamp_from_epoch_double(DateTime date)
	{
		// Kind matters here. Local and Unspecified values are converted to UTC first, while Utc
		// values are left as they are.
		return (date.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
	}
		
	/// <summary>
	/// Gets string of the date formatted in 00:00:00 (hours, minutes, seconds). Supposes end_date > start_date.
	/// </summary>
	public static string get_formatted_time_remaining(DateTime start_date, DateTime end_date, bool verbose = false)
	{
		TimeSpan time_span = TimeSpan.Zero;
		// If end is not after start the result is clamped to zero instead of a negative span.
		if (end_date > start_date) {
			time_span = end_date - start_date;
		}
		return get_formatted_time_span(time_span, verbose);
	}
	
	public static string get_formatted_time_span(float seconds, bool verbose = false)
	{
		return get_formatted_time_span(TimeSpan.FromSeconds(Math.Max(0, seconds)), verbose);
	}
	
	public static string get_formatted_time_span(TimeSpan time_span, bool verbose = false)
	{
		if (!verbose) {
			// Hours are not wrapped at 24. Example: 26 h 5 m 3 s gives "26:05:03".
			return string.Format("{0:00}:{1:00}:{2:00}", System.Math.Floor(time_span.TotalHours), time_span.Minutes, time_span.Seconds);
		}
		
		// The day count is truncated. Example: 47 hours gives "1 day". Exactly 24 hours fails the
		// > test and falls through to "24 hours".
		if (time_span.TotalHours > 24) {
			return string.Format("{0} day{1}", time_span.Days, (time_span.Days == 1) ? string.Empty : "s");
		}
		// The comparisons are strict, so exactly 60 minutes gives "60 minutes" and exactly 60
		// seconds gives "60 seconds".
		if (time_span.TotalMinutes > 60) {
			return string.Format("{0} hour{1}", System.Math.Floor(time_span.TotalHours), (System.Math.Floor(time_span.TotalHours) == 1) ? string.Empty : "s");
		}
		if (time_span.TotalSeconds > 60) {
			return string.Format("{0} minute{1}", System.Math.Floor(time_span.TotalMinutes), (System.Math.Floor(time_span.TotalMinutes) == 1) ? string.Empty : "s");
		}
		
		return string.Format("{0} second{1}", System.Math.Floor(time_span.TotalSeconds), (System.Math.Floor(time_span.TotalSeconds) == 1) ? string.Empty : "s");
	}
}

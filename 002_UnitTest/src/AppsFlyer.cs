using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

/// <summary>
/// Sends each event to the Android plugin and then mirrors it to the optional metrics system.
/// </summary>
public class AppsFlyer
{
    public const string TYPE1_CPE      = "CPE";
    public const string EVENT_REACHED = "EventReached";

	public static void track_event(string event_name)
	{
        AppsFlyer_Android.track_event(event_name);
        track_event_with_metrics(event_name);
	}

    public static void track_event(string event_name, int event_value)
    {
        AppsFlyer_Android.track_event(event_name, event_value);
        track_event_with_metrics(event_name);
	}

	public static void track_purchase(string revenue_amount)
	{
		float revenue_amount_float;

		// If the amount fails to parse, the purchase is dropped silently and neither the plugin
		// nor metrics sees it. Parsing uses the invariant culture, so the amount is read with a
		// dot decimal separator regardless of the device locale.
		if (!float.TryParse(revenue_amount, NumberStyles.Float, CultureInfo.InvariantCulture, out revenue_amount_float))
		{
			return;
		}

        AppsFlyer_Android.track_purchase(revenue_amount_float);
        track_event_with_metrics("PurchaseMade");
	}

    public static void track_player_level(int level)
    {
        AppsFlyer_Android.track_player_level(level);
        track_event_with_metrics("LevelReached");
    }

    /// <summary>
    /// The metrics types are found by name through reflection, so this compiles without them. If
    /// any lookup fails, the method returns and logs nothing.
    /// </summary>
    static private void track_event_with_metrics(string apps_flyer_event_name)
    {
        /****
         * If the Metrics project is unavailable in the project heiarchy, this relfection will fail.
         * Nothing will be logged and no damage will be done.
         ****/
        try
        {
            Type MetricsType = Type.GetType("Metrics");
            if (MetricsType == null) { return; }

            MethodInfo method_info = MetricsType.GetMethod("track_event_normal", BindingFlags.Public | BindingFlags.Static);
            if (method_info == null) { return; }

            Type MetricEventDataType = Type.GetType("MetricEventData");
            if (MetricEventDataType == null) { return; }
            // The metrics event constructor must take exactly (string, string,
            // Dictionary<string,string>). Any change to that signature turns mirroring into a
            // silent no-op.
            ConstructorInfo constructor_info = MetricEventDataType.GetConstructor(new Type[] { typeof(string), typeof(string), typeof(Dictionary<string, string>) });
            if (constructor_info == null) { return; }

            Dictionary<string, string> dict = new Dictionary<string, string>() { { "Type", apps_flyer_event_name } };
            // Every mirrored event goes out as EventReached/CPE, and the AppsFlyer event name is
            // carried in the "Type" entry.
            object metricEventData = constructor_info.Invoke(new object[] { EVENT_REACHED, TYPE1_CPE, dict });
            method_info.Invoke(null, new object[] { metricEventData });
        }
        catch (System.Exception)
        {
        }
    }
}

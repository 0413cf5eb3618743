/*
 * Sends metric events to Leanplum as named events with a numeric value and optional parameters.
 * track_event gates each event on the editor check, ABTestManager initialization and
 * can_send_event. It then builds the name, the parameter dictionary and the value through the
 * private helpers. The name builder and the parameter dictionary are fields reused across calls,
 * so their contents are rebuilt on every event.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using LeanplumSDK;

/// <summary>
/// Implementation of MetricsAdapterBase that forwards collected events to the LeanplumSDK.
/// 
/// Joins the applicable event type params with a ":" to form a Leanplum event name.
/// The event's additional data and the global Metrics event data are attached as parameters,
/// and the numeric value of the event is sent along with the Leanplum event.
/// </summary>
public class LeanplumMetricsAdapter : MetricsAdapterBase
{
    public const string ADAPTER_NAME = "LeanplumMetricsAdapter";

    /// <summary>
    /// Adapter name to display in the Metrics inspector.
    /// </summary>
    public override string AdapterName { get { return ADAPTER_NAME; } }

    private Dictionary<string, object> m_optional_metric_parameter_buffer = new Dictionary<string, object>();
    private StringBuilder m_full_event_name_builder = new StringBuilder();

    /// <summary>
    /// can_send_event allows sending only while the global Metrics.Instance.RandomSamplingThreshold
    /// is at most this value. For example, a global value of 42 passes with the default 100 but
    /// fails after set_random_sampling_threshold(30).
    /// </summary>
    int m_random_sampling_threshold = 100;       

    /// <summary>
    /// Initializes the Metrics adapter
    /// </summary>
    public override void init(string advertising_id, bool new_player, bool test_mode)
    {
        string init_text = "ABTestManager.initialize must be called separately, before Metrics is initialized";
        if (Application.isEditor && !ABTestManager.Instance.Initialized)
        {
            return;
        }
    }

    public override void set_random_sampling_threshold(int threshold)
    {
        this.m_random_sampling_threshold = threshold;
    
    }
    
    /// <summary>
    /// Takes the event data and sends it to Leanplum as an event
    /// </summary>
    public override void track_event(MetricEventData event_data)
    {
        // Events are never tracked in the editor or before ABTestManager reports Initialized. The
        // ABVariables flag is read only after both of these checks pass.
        if (Application.isEditor)
        {
            return;
        }
        if (!ABTestManager.Instance.Initialized)
        {
            return;
        }
        if (!can_send_event())
        {
            return;
        }

        string evtName = build_full_event_name(event_data);
        Dictionary<string, object> optionalMetricParams = build_optional_metric_parameters(event_data);
        // build_optional_metric_parameters returns null rather than an empty dictionary when no
        // parameters exist.
        double numericValue = get_numeric_event_value(event_data);
        
        LeanplumSDK.Leanplum.Track(evtName, numericValue, optionalMetricParams);
        
        return;

    }

    public override bool can_send_event()
    {
        if (!ABVariables.LEANPLUM_METRICS_ENABLED.Value)
        {
            return false;
        }
        
        if (Metrics.Instance.RandomSamplingThreshold <= m_random_sampling_threshold)
        {
            return true;
        } else {
            return false;
        }
    }
    
    private string build_full_event_name(MetricEventData event_data)
    {
        // Setting Length to 0 clears the shared builder so that names from earlier events do not
        // carry over.
        m_full_event_name_builder.Length = 0;
        if (!string.IsNullOrEmpty(event_data.PrimaryType))
        {
            m_full_event_name_builder.Append(event_data.PrimaryType + ":");
            // Secondary and tertiary types are only added when every higher type is present. For
            // example, Primary "Shop", Secondary empty, Tertiary "X" and EventName "Buy" give
            // "Shop:Buy".
            if (!string.IsNullOrEmpty(event_data.SecondaryType))
            {
                m_full_event_name_builder.Append(event_data.SecondaryType + ":");

                if (!string.IsNullOrEmpty(event_data.TertiaryType))
                {
                    m_full_event_name_builder.Append(event_data.TertiaryType + ":");
                }
            }
        }
        m_full_event_name_builder.Append(event_data.EventName);
        return m_full_event_name_builder.ToString();
    }
    
    private Dictionary<string, object> build_optional_metric_parameters(MetricEventData event_data)
    {
        // The same dictionary instance is returned on every call, and its contents are replaced by
        // the next event.
        m_optional_metric_parameter_buffer.Clear();

        process_global_and_additional_data(event_data);

        if (m_optional_metric_parameter_buffer.Count > 0)
        {
            return m_optional_metric_parameter_buffer;
        }

        return null;
    }   

    private void process_global_and_additional_data(MetricEventData event_data)
    {
        if (event_data.AdditionalData != null)
        {
            foreach (KeyValuePair<string, object> entry in event_data.AdditionalData)
            {
                m_optional_metric_parameter_buffer[entry.Key] = entry.Value;
            }
        }
        // Additional data is copied first, so it wins on key clashes. For example, additional
        // {level: 3} with global {level: "1", build: "b"} yields level 3 and build "b".
        foreach (KeyValuePair<string, string> entry in Metrics.Instance.GlobalEventData)
        {
            if (m_optional_metric_parameter_buffer.ContainsKey(entry.Key))
            {
                continue;
            }
            m_optional_metric_parameter_buffer[entry.Key] = entry.Value;
        }
    }
    
    private double get_numeric_event_value(MetricEventData event_data)
    {
        double val = 0;
        // An int value takes precedence over a double value, and the result is 0 when neither is
        // set.
        if (event_data.IsValueInt)
        {
            val = (double)(event_data.ValueInt.Value);
        } else if (event_data.IsValueDouble) {
            val = (double)(event_data.ValueDouble.Value);
        }
        return val;
    }

}

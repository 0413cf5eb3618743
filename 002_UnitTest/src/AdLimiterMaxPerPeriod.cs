using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Ad limiter to have a maximum number of ad impressions in a time period
/// </summary>
public class AdLimiterMaxPerPeriod : AdLimiter
{
    private int m_times_per_period = 1;
    private float m_seconds_in_period = 1;
    private List<float> m_last_shown_times = new List<float>();

    /// <summary>
    /// Initialize interval
    /// </summary>
    public override void parse_parameters(Dictionary<string, object> param_in)
    {
        m_times_per_period = Convert.ToInt32(param_in["Times"]);
        m_seconds_in_period = Convert.ToSingle(param_in["Seconds"]);
    }
    /// <summary>
    /// Whether the ad limiter allows to display an ad
    /// </summary>
    /// <returns>True if the ad limiter allows to display an ad</returns>
    public override bool should_show()
    {
        float current_time = Time.time;
        float valid_period_start = current_time - m_seconds_in_period;
        // Old times are pruned only here, so the list grows by one with each shown call until the
        // next query.
        m_last_shown_times.RemoveAll(item => item < valid_period_start);

        // Example with Times 2 and Seconds 60, ads shown at 10 and 40: at 65 both still count and
        // the ad is refused. At 71 the 10 is dropped and the ad is allowed. A time exactly 60
        // seconds old still counts.
        return (m_last_shown_times.Count < m_times_per_period);
    }
    /// <summary>
    /// Normally returns false. Limiters can return true if the global ad limit set is ignored.
    /// </summary>
    /// <returns></returns>
    public override bool should_ignore_global()
    {
        return false;
    }
    /// <summary>
    /// Handles resetting of the ad limiter
    /// </summary>
    public override void shown()
    {
        m_last_shown_times.Add(Time.time);
    }
}

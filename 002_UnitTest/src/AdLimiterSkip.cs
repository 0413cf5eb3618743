using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Ad limiter for showing the first ad every N ad requests
///  A typical use case is to display an ad every N level ends, first level being the Nth level
/// </summary>
public class AdLimiterSkip : AdLimiter
{
    // by default, the ad limit is 1 .. meaning every ad call is a valid attempt to display an ad
    private int m_curr_time = 1;
    /// <summary>
    /// Example with Interval 3: each shown call moves the counter 1, 2, 3, then back to 1 (4 minus
    /// 3). should_show is true only at 3.
    /// </summary>
    private int m_interval = 1;

    /// <summary>
    /// Initialize interval
    /// </summary>
    public override void parse_parameters(Dictionary<string, object> param_in)
    {
        // Throws if the "Interval" key is missing.
        m_interval = Convert.ToInt32(param_in["Interval"]);
    }

    /// <summary>
    /// Whether the ad limiter allows to display an ad
    /// </summary>
    /// <returns>True if the ad limiter allows to display an ad</returns>
    public override bool should_show()
    {
        return (m_curr_time >= m_interval);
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
        m_curr_time++;
        // Set current time back with interval
        if (m_curr_time > m_interval)
        {
            // Subtracting keeps the counter between 1 and the interval.
            m_curr_time -= m_interval;
        }
    }
}

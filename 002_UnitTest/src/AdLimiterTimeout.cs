using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Ad limiter to avoid displaying an ad after a certain number of seconds
/// </summary>
public class AdLimiterTimeout : AdLimiter
{
    /// <summary>
    /// Time.time counts seconds since startup. Starting from 0, the first ad waits until more than
    /// Seconds have passed after launch.
    /// </summary>
    private float m_last_shown_time = 0;
    private float m_seconds = 1;

    /// <summary>
    /// Initialize interval
    /// </summary>
    public override void parse_parameters(Dictionary<string, object> param_in)
    {
        m_seconds = Convert.ToSingle(param_in["Seconds"]);
    }
    /// <summary>
    /// Whether the ad limiter allows to display an ad
    /// </summary>
    /// <returns>True if the ad limiter allows to display an ad</returns>
    public override bool should_show()
    {
        float current_time = Time.time;

        // Strictly greater: with Seconds 30 and an ad shown at 100, the next is allowed only after
        // 130.
        return ((current_time - m_last_shown_time) > m_seconds);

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
        m_last_shown_time = Time.time;
    }
}

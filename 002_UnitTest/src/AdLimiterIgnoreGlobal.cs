using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ad limiter to ignore global ad limits
/// </summary>
public class AdLimiterIgnoreGlobal : AdLimiter
{
    public override void parse_parameters(Dictionary<string, object> param_in)
    {
        return;
    }
    /// <summary>
    /// No direct limit to display an ad
    /// </summary>
    /// <returns>True</returns>
    public override bool should_show()
    {
        // Never refuses on its own; it acts only through should_ignore_global, which makes the
        // owning set skip global limiters in both checks and impression counting.
        return true;
    }

    /// <summary>
    /// Limiter can ignore the global ad limit set.
    /// </summary>
    /// <returns></returns>
    public override bool should_ignore_global()
    {
        return true;
    }
    /// <summary>
    /// Handles resetting of the ad limiter
    /// </summary>
    public override void shown()
    {

    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ad limiter for attempting to show an ad only if the device has an internet connection.
/// </summary>
public class AdLimiterHasInternet : AdLimiter
{
    public AdLimiterHasInternet()
    {
        
    }

    public override void parse_parameters(Dictionary<string, object> param_in)
    {
        
    }

    /// <summary>
    /// Whether a device has connection internet
    /// </summary>
    /// <returns>True if the device has internet</returns>
    public override bool should_show()
    {
        // Read at query time and keeps no state, so shown has nothing to update.
        return NetworkStateManager.isConnected;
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
        // This is a get-only validation - no state to save, nothing to do here!
    }
}

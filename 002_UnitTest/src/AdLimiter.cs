using System.Collections.Generic;
using System;

/// <summary>
/// Base class for different types of ad impression limiters.
/// </summary>
public abstract class AdLimiter : System.Object
{
    /// <summary>
    /// Initial parsing of JSON ad limiter parameter value pairs.
    /// </summary>
    /// <param name="param_in">Parameter value pairs</param>
    public abstract void parse_parameters(Dictionary<string, object> param_in);

    /// <summary>
    /// Query the limiter if it allows an ad to be shown.
    /// </summary>
    public abstract bool should_show();

    /// <summary>
    /// Query whether this specific ad limiter can ignore the global ad limit set.
    /// </summary>
    public abstract bool should_ignore_global();

    /// <summary>
    /// Publish that there has been a successful ad impression.
    /// </summary>
    public abstract void shown();
}

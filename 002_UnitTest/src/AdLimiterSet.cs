using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set of ad limiters for a single ad format
/// </summary>
public class AdLimiterSet
{
    // member variables
    private List<AdLimiter> m_list_limiters = new List<AdLimiter>();


    /// <summary>
    /// Add an ad limiter to the set
    /// </summary>
    /// <param name="limiter_in">Limiter to add</param>
    public void add_limiter(AdLimiter limiter_in)
    {
        m_list_limiters.Add(limiter_in);

    }

    /// <summary>
    /// Query whether this set of ad limits allow showing an ad
    /// </summary>
    /// <param name="global_set">Global ad limit set</param>
    /// <returns>True if an ad is allowed to show</returns>
    public bool should_show(AdLimiterSet global_set)
    {
        // check if we ignore all global limits
        // if an AdLimiterIgnoreGlobal exists in the set, ignore the global set
        bool ignore_global = false;
        // True only if every limiter allows the ad. All limiters are asked, with no early exit.
        bool result = true;
        foreach (AdLimiter limiter in m_list_limiters)
        {
            if (limiter.should_ignore_global())
            {
                // One ignore-global limiter anywhere in the set skips the global limiters, even
                // when another limiter in the set refuses.
                ignore_global = true;
            }

            if (!limiter.should_show())
            {
                result = false;
            }
        }

        // unless gloabl ls ignored, also consider global limiters
        if (!ignore_global && global_set != null )
        {
            foreach (AdLimiter limiter in global_set.m_list_limiters)
            {
                if (!limiter.should_show())
                {
                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Notify the ad limiter set that an ad has shown
    /// </summary>
    /// <param name="global_set">Global ad limit set</param>
    public void shown(AdLimiterSet global_set)
    {
        // check if we ignore all global limits
        // if an AdLimiterIgnoreGlobal exists in the set, ignore the global set
        bool ignore_global = false;
        // Makes the same global choice as should_show, so the limiters that approved an ad are the
        // ones that count it.
        foreach (AdLimiter limiter in m_list_limiters)
        {
            if (limiter.should_ignore_global())
            {
                ignore_global = true;
            }

            limiter.shown();
        }

        // unless gloabl ls ignored, also notify global limiters
        if (!ignore_global && global_set != null)
        {
            foreach (AdLimiter tLimit in global_set.m_list_limiters)
            {
                tLimit.shown();
            }
        }
    }
}

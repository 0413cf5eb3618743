/*
 * Holds the parsed ad configuration. An AdSystemProfile owns a list of AdMediation entries,
 * per-provider id tables and one global limiter set per service type. get_mediation returns the
 * first mediation that matches a placement alias and service type and whose own limiter allows
 * showing against the global set. Each AdMediation then serves its providers one priority tier at
 * a time, picking at random among providers that share a tier, and m_curr_priority links
 * successive calls.
 */
using System.Collections.Generic;

public class AdProviderInfo
{
    public string                           m_name = string.Empty;
    /// <summary>
    /// Holds every key of an "ID" object except "Provider", with its string value.
    /// </summary>
    public Dictionary<string, string>       m_ids;

    public AdProviderInfo()
    {
        m_name  = string.Empty;
        m_ids   = new Dictionary<string, string>();
    }
}

public class AdProvider
{
    public string   m_provider;
    public int      m_priority;
    public string   m_placement_id;
    public string   m_params;
}

public class AdMediation
{
    public enum ServiceType
    {
        Interstitial,
        OfferWall,
        MoreGames,
        Banner,
        Incentivized
    }

    public ServiceType              m_type;
    public string                   m_placement_alias = string.Empty;
    public List<AdProvider>         m_list_providers = new List<AdProvider>();

    public AdLimiterSet             m_limiter;
    public bool                     m_cache_placement;

    /// <summary>
    /// Starts at int.MaxValue so the first lookup considers all priorities. get_provider overwrites
    /// it on every call, even when it returns null.
    /// </summary>
    public int                      m_curr_priority = int.MaxValue;

    private System.Random           m_random = new System.Random();

    public string get_placement_alias()
    {
        return m_placement_alias;
    }

    public void add_provider(AdProvider provider)
    {
        m_list_providers.Add(provider);
    }

    public bool is_match(string placement_alias, ServiceType type)
    {
        if (placement_alias == m_placement_alias && type == m_type)
            return true;
        return false;
    }

    public int get_highest_priority()
    {
        return get_next_highest_priority(int.MaxValue);
    }

    /// <summary>
    /// Returns the largest priority strictly below priority_in, or -1 if there is none. With
    /// priorities {5, 3, 3, 1}, an input of 5 gives 3 and an input of 1 gives -1. Because the
    /// search starts from -1, priorities of -1 or lower are never returned.
    /// </summary>
    public int get_next_highest_priority(int priority_in)
    {
        int ret = -1;
        foreach (AdProvider p in m_list_providers)
        {
            if (p.m_priority > ret && p.m_priority < priority_in)
                ret = p.m_priority;
        }
        return ret;
    }

    /// <summary>
    /// Given -1 from the search above, this records -1 and returns null unless some provider has
    /// priority -1.
    /// </summary>
    public AdProvider get_provider(int priority_in)
    {
        // Figure out number of providers.
        int num_providers = 0;
        m_curr_priority = priority_in;
        foreach (AdProvider p in m_list_providers)
        {
            if (p.m_priority == priority_in)
            {
                ++num_providers;
            }
        }

        if (num_providers == 0)
            return null;

        // Randomly select a provider.
        double rand_value = m_random.NextDouble();
        // Each matching provider takes an equal slice. For example, with three providers at one
        // priority the chance is 1/3; a draw of 0.5 becomes about 0.167 after the first and about
        // -0.167 after the second, so the second is returned.
        double chance = 1.0d / (double)num_providers;

        foreach (AdProvider p in m_list_providers)
        {
            if (p.m_priority == priority_in)
            {
                rand_value -= chance;
                if (rand_value <= 0.0d)
                {
                    return p;
                }
            }
        }

        return null;
    }

    public int get_curr_priority()
    {
        return m_curr_priority;
    }

    public AdProvider get_first_provider()
    {
        return get_provider(get_highest_priority());
    }

    /// <summary>
    /// Moves one tier below the last priority used. Once the tiers are exhausted it returns null,
    /// and further calls keep returning null.
    /// </summary>
    public AdProvider get_next_provider()
    {
        return get_provider(get_next_highest_priority(m_curr_priority));
    }
}

public class AdSystemProfile
{
    public AdLimiterSet                     m_limiter_interstitial;
    public AdLimiterSet                     m_limiter_incentivized;
    public AdLimiterSet                     m_limiter_offerwall;
    public AdLimiterSet                     m_limiter_banner;

    private List<AdMediation>               m_mediations = new List<AdMediation>();
    private List<AdProviderInfo>            m_provider_info = new List<AdProviderInfo>();
    private string                          m_name = string.Empty;

    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public AdSystemProfile(string name_in)
    {
        m_name = name_in;
    }

    public void add_mediation(AdMediation mediation)
    {
        m_mediations.Add(mediation);
    }

    public void add_provider_info(AdProviderInfo info)
    {
        m_provider_info.Add(info);
    }

    /// <summary>
    /// Returns the id table of the first info with this exact name, or null when the provider is
    /// not listed. is_provider_active relies on that null.
    /// </summary>
    public Dictionary<string, string> get_provider_info(string provider_name)
    {
        foreach (AdProviderInfo info in m_provider_info)
        {
            if (info.m_name == provider_name)
            {
                return info.m_ids;
            }
        }

        return null;
    }

    public bool is_provider_active(string provider_name)
    {
        return get_provider_info(provider_name) != null;
    }

    /// <summary>
    /// MoreGames matches no case, so its global limiter is null. A matching mediation without its
    /// own limiter is always accepted; otherwise list order decides which blocked mediation falls
    /// through to the next match.
    /// </summary>
    public AdMediation get_mediation(string placement_alias, AdMediation.ServiceType type)
    {
        AdLimiterSet limiter_service = null;
        switch (type)
        {
        case AdMediation.ServiceType.Banner:        limiter_service = m_limiter_banner;         break;
        case AdMediation.ServiceType.Interstitial:  limiter_service = m_limiter_interstitial;   break;
        case AdMediation.ServiceType.Incentivized:  limiter_service = m_limiter_incentivized;   break;
        case AdMediation.ServiceType.OfferWall:     limiter_service = m_limiter_offerwall;      break;
        }

        foreach (AdMediation mediation in m_mediations)
        {
            if (mediation.is_match(placement_alias, type))
            {
                if (mediation.m_limiter == null || mediation.m_limiter.should_show(limiter_service))
                    return mediation;
            }
        }

        return null;
    }
}

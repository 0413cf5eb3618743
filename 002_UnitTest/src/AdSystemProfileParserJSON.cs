/*
 * Builds an AdSystemProfile from JSON text whose root object has exactly one key, the profile
 * name, mapped to an array of objects. parse walks the keys of each object in that array. Global
 * limiter arrays go to parse_limiters, each "Mediation" object becomes a new AdMediation through
 * parse_mediation, and each "ID" object becomes an AdProviderInfo through parse_id. Keys that
 * match no case are ignored at every level, and numbers are expected to arrive as double values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AdSystemProfileParserJSON
{
    public AdSystemProfileParserJSON()
    {
    }

    /// <summary>
    /// Returns null when the text does not decode to a dictionary or the root does not have exactly
    /// one key. For example, {"Default":[{"ID":{...}},{"Mediation":{...}}]} yields a profile named
    /// "Default" with one provider info and one mediation.
    /// </summary>
    public static AdSystemProfile parse(string json_profile_in)
    {
        // Convert to Dictionary.
        var root_dict = (MiniJsonExtensions.dictionary_from_json(json_profile_in));

        // Early exit.
        if (root_dict == null)
            return null;

        // An empty root or a root holding two profiles both return null here.
        if (root_dict.Count != 1)
            return null;

        // A Dictionary has no positional indexer, so the single key is read through its
        // enumerator.
        var keys = root_dict.Keys.GetEnumerator();
        if (!keys.MoveNext())
            return null;
        string profile_name = keys.Current;

        // A direct cast, so a profile value that is not an array throws InvalidCastException
        // instead of returning null.
        var node_data = (List<object>)root_dict[profile_name];

        AdSystemProfile profile = new AdSystemProfile(profile_name);

        foreach (var data in node_data)
        {
            // Array entries that are not objects are skipped.
            var data_dict = data as Dictionary<string, object>;
            if (data_dict == null)
                continue;

            foreach (var pair in data_dict)
            {
                string key = pair.Key;

                // A repeated limiter key replaces the earlier set. No key here fills
                // m_limiter_incentivized, so it stays null after parsing.
                if (key == "GlobalLimiter.Interstitial")
                {
                    profile.m_limiter_interstitial = parse_limiters(pair.Value as List<object>);
                }
                else if (key == "GlobalLimiter.OfferWall")
                {
                    profile.m_limiter_offerwall = parse_limiters(pair.Value as List<object>);
                }
                else if (key == "GlobalLimiter.Banner")
                {
                    profile.m_limiter_banner = parse_limiters(pair.Value as List<object>);
                }
                else if (key == "Mediation")
                {
                    // Each "Mediation" entry adds its own AdMediation, so a profile can hold
                    // several for different placements or service types.
                    parse_mediation(profile, pair.Value as Dictionary<string, object>);
                }
                else if (key == "ID")
                {
                    parse_id(profile, pair.Value as Dictionary<string, object>);
                }
            }
        }

        return profile;
    }

    private static void parse_mediation(AdSystemProfile profile, Dictionary<string, object> data)
    {
        // The mediation is registered first and then filled in place; because it is a reference,
        // the later assignments are visible through the profile.
        AdMediation medation = new AdMediation();
        profile.add_mediation(medation);

        foreach (var pair in data)
        {
            string key = pair.Key;

            if (key == "ServiceType")
            {
                // A ServiceType string that matches none of these cases leaves m_type at the enum
                // default, Interstitial. MoreGames cannot be selected from JSON.
                string service_type = pair.Value as string;
                if (service_type == "Interstitial")
                {
                    medation.m_type = AdMediation.ServiceType.Interstitial;
                }
                else if (service_type == "Incentivized")
                {
                    medation.m_type = AdMediation.ServiceType.Incentivized;
                }
                else if (service_type == "OfferWall")
                {
                    medation.m_type = AdMediation.ServiceType.OfferWall;
                }
                else if (service_type == "Banner")
                {
                    medation.m_type = AdMediation.ServiceType.Banner;
                }
            }
            else if (key == "PlacementAlias")
            {
                medation.m_placement_alias = pair.Value as string;
            }
            else if (key == "Limiter")
            {
                medation.m_limiter = parse_limiters(pair.Value as List<object>);
            }
            else if (key == "Providers")
            {
                parse_providers(medation, pair.Value as Dictionary<string, object>);
            }
        }
    }

    /// <summary>
    /// Every key except "Provider" becomes an id entry. A value that is not a string is stored as
    /// null.
    /// </summary>
    private static void parse_id(AdSystemProfile profile, Dictionary<string, object> data)
    {
        AdProviderInfo info = new AdProviderInfo();
        profile.add_provider_info(info);

        foreach (var pair in data)
        {
            string key = pair.Key;
            string value = pair.Value as string;
            if (key == "Provider")
            {
                info.m_name = value;
            }
            else
            {
                info.m_ids.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Each key of "Providers" is a provider name and produces one AdProvider. Its value must be an
    /// object of properties.
    /// </summary>
    private static void parse_providers(AdMediation mediation, Dictionary<string, object> data)
    {
        foreach (var pair in data)
        {
            AdProvider provider = new AdProvider();
            mediation.add_provider(provider);

            string provider_name = pair.Key;
            provider.m_provider = provider_name;

            var properties_dict = pair.Value as Dictionary<string, object>;
            parse_provider_properties(provider, properties_dict);
        }
    }

    private static void parse_provider_properties(AdProvider provider, Dictionary<string, object> data)
    {
        foreach (var pair in data)
        {
            string key = pair.Key;
            // The value must be a boxed double, so 3.0 becomes 3. Convert.ToInt32 rounds to the
            // nearest even integer, so 2.5 becomes 2.
            if (key == "Priority")
                provider.m_priority = Convert.ToInt32((double)pair.Value);
            else if (key == "PlacementID")
                provider.m_placement_id = pair.Value as string;
            else if (key == "Params")
                provider.m_params = pair.Value as string;
        }
    }

    /// <summary>
    /// Every array element is cast to a dictionary by the foreach, so an element that is not an
    /// object throws. Within each object, every recognised key adds one limiter, in the order read,
    /// and unknown keys are dropped.
    /// </summary>
    private static AdLimiterSet parse_limiters(List<object> data)
    {
        AdLimiterSet limiter = new AdLimiterSet();

        foreach (Dictionary<string, object> item in data)
        {
            foreach (var pair in item)
            {
                string key = pair.Key;

                AdLimiter active_limiter = null;
                switch (key)
                {
                 case "Skip":               active_limiter = new AdLimiterSkip();               break;
                 case "Timeout":            active_limiter = new AdLimiterTimeout();            break;
                 case "MaxPerPeriod":       active_limiter = new AdLimiterMaxPerPeriod();       break;
                 case "IgnoreGlobal":       active_limiter = new AdLimiterIgnoreGlobal();       break;
                 case "HasInternet":        active_limiter = new AdLimiterHasInternet();        break;
                }

                if (active_limiter != null)
                {
                    // Each limiter reads its own settings from the nested object, which is null
                    // when the value is not an object.
                    active_limiter.parse_parameters(pair.Value as Dictionary<string, object>);
                    limiter.add_limiter(active_limiter);
                }
            }
        }
        return limiter;
    }
}

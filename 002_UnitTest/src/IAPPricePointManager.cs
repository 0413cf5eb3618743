/*
 * Tracks price points by their default offer name and by group, and resolves which offer a default
 * offer name currently maps to. initialize must run before the other calls. It restores each
 * point's index from PlayerPrefs, or forces index 0 when disabled, and builds both lookups.
 * move_price_point and reset_price_point_to_default go through set_group_indices. That method
 * writes the new index to the point and to every member of each of its groups, saves each one, and
 * raises on_price_point_group_updated once. get_current_price_point_offer turns the current index
 * back into an offer through IAPManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is responsible keeping track of IAP price points.
/// It provides alternative offers as well as binds together price points
/// if they share a group name.
/// </summary>
public class IAPPricePointManager : MonoBehaviourSingleton<IAPPricePointManager>
{
    /// <summary>
    /// Starts with an empty delegate, so raising it needs no null check.
    /// </summary>
    public static event Action<IAPPricePoint> on_price_point_group_updated = delegate { };

    /// <summary>
    /// PlayerPrefs key per price point; the point's default offer name fills the placeholder.
    /// </summary>
    private const string INDEX_SAVE_KEY = "IAPPricePoint.CurrentIndex.{0}";
    private const int INDEX_TO_USE_WHEN_DISABLED = 0;
    private IAPPricePoint[] m_price_point_list = null;
    private Dictionary<string, IAPPricePoint> m_offer_name_to_price_point = null;
    private Dictionary<string, List<IAPPricePoint>> m_group_id_to_iap_price_point_list = null;

    /// <summary>
    /// Read by initialize when restoring indices, and at the start of move and reset. Changing it
    /// later does not alter indices already set.
    /// </summary>
    private bool m_enabled = true;

    public Dictionary<string, List<IAPPricePoint>> GroupIDsToPricePointList 
    { 
        get { return m_group_id_to_iap_price_point_list; } 
    }
    public bool Enabled
    {
        get { return m_enabled; }
        set { m_enabled = value; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void initialize(IAPPricePoint[] price_points)
    {
        m_price_point_list = price_points;
        m_offer_name_to_price_point = new Dictionary<string, IAPPricePoint>();
        m_group_id_to_iap_price_point_list = new Dictionary<string, List<IAPPricePoint>>();

        for(int i = 0; i < m_price_point_list.Length; i++)
        {
            IAPPricePoint ipp = m_price_point_list[i];

            if (Enabled)
                ipp.CurrentIndex = load_index(ipp.DefaultOffer, ipp.DefaultIndex);
            else
                ipp.CurrentIndex = INDEX_TO_USE_WHEN_DISABLED; // If this feature is disabled, make sure we use the smallest index.

            // Dictionary.Add throws on a second point with the same default offer name, so these
            // names must be unique across the array.
            m_offer_name_to_price_point.Add(ipp.DefaultOffer, ipp);
            // Add to name to group mapper
            if(ipp.GroupNames != null)
            {
                for(int j = 0; j < ipp.GroupNames.Length; j++)
                {
                    string group_name = ipp.GroupNames[j];
                    List<IAPPricePoint> ipp_list = null;

                    if(m_group_id_to_iap_price_point_list.TryGetValue(group_name, out ipp_list))
                    {
                        // A point that lists the same group name twice is stored only once in that
                        // group.
                        if(!ipp_list.Contains(ipp))
                        {
                            ipp_list.Add(ipp);
                        }
                    }
                    else  // List is null. Create list.
                    {
                        ipp_list = new List<IAPPricePoint>();
                        ipp_list.Add(ipp);
                        m_group_id_to_iap_price_point_list.Add(group_name, ipp_list);
                    }
                }
            }
        }
    }

    private int load_index(string default_offer_name, int default_value)
    {
        return PlayerPrefs.GetInt(string.Format(INDEX_SAVE_KEY, default_offer_name), default_value);
    }

    private void save_index(string changed_offer_name, int index)
    {
        PlayerPrefs.SetInt(string.Format(INDEX_SAVE_KEY, changed_offer_name), index);
    }

    private void set_group_indices(string offer_name, int new_index)
    {
        IAPPricePoint ipp = null;
        if(m_offer_name_to_price_point.TryGetValue(offer_name, out ipp))
        {
            ipp.CurrentIndex = new_index;
            // The point is saved here and, when it belongs to groups, again in the loop below,
            // because it is also a member of its own groups' lists.
            save_index(ipp.DefaultOffer, new_index);

            for(int i = 0; ipp.GroupNames != null && i < ipp.GroupNames.Length; i++)
            {
                string group_name = ipp.GroupNames[i];
                // The indexer lookup relies on initialize having created a list for every group
                // name of every registered point.
                List<IAPPricePoint> group_list = m_group_id_to_iap_price_point_list[group_name];

                for(int j = 0; j < group_list.Count; j++)
                {
                    IAPPricePoint pricePoint = group_list[j];
                    // Each member clamps new_index to its own offer count, but the saved value is
                    // new_index as passed. The setter clamps it again when it is loaded.
                    pricePoint.CurrentIndex = new_index;
                    save_index(pricePoint.DefaultOffer, new_index);
                }
            }

            // Raised once with the point whose offer name was passed, not once per group member.
            on_price_point_group_updated(ipp);
        }
    }

    public IAPOffer get_current_price_point_offer(string default_offer_name)
    {
        // If no price point is found, we just return the offer with the supplied name
        IAPPricePoint ipp = null;
        if (!m_offer_name_to_price_point.TryGetValue(default_offer_name, out ipp))
        {
            return IAPManager.Instance.get_offer_by_name(default_offer_name);
        }

        if(ipp.OfferNames.Length > 0)
        {
            // CurrentIndex is clamped by its setter, so it always falls inside a non-empty list.
            string offerName = ipp.OfferNames[ipp.CurrentIndex];
            return IAPManager.Instance.get_offer_by_name(offerName);
        }

        // If the OfferNames array has a length of 0, just return the default offer.
        return IAPManager.Instance.get_offer_by_name(default_offer_name);
    }

    public void move_price_point(string default_offer_name, int amount)
    {
        if (!Enabled) return;

        IAPPricePoint ipp = null;

        if(m_offer_name_to_price_point.TryGetValue(default_offer_name, out ipp))
        {
            // amount may be negative. For example, index 1 with amount -3 gives -2, which the
            // setter clamps to 0.
            set_group_indices(default_offer_name, ipp.CurrentIndex + amount);
        }
    }

    public void reset_price_point_to_default(string default_offer_name)
    {
        if (!Enabled) return;

        IAPPricePoint ipp = null;

        if(m_offer_name_to_price_point.TryGetValue(default_offer_name, out ipp))
        {
            // reset applies the clamped DefaultIndex to this point. That resulting index is then
            // pushed to the point's groups and saved.
            ipp.reset();
            set_group_indices(default_offer_name, ipp.CurrentIndex);
        }
    }
}

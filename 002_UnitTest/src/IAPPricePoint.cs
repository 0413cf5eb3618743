/*
 * Holds one price point's alternative offer names, its default offer, default index and group
 * names, plus a current index into the offer list. Every method that moves the index goes through
 * the CurrentIndex setter, which clamps the value into the list's range.
 */
using UnityEngine;

/// <summary>
/// Makes up a price point that that allows for multiple different offers.
/// </summary>
public class IAPPricePoint : MonoBehaviour
{
    [SerializeField][HideInInspector] private string m_name = string.Empty;
    [SerializeField][HideInInspector] private string m_default_offer = string.Empty;
    [SerializeField][HideInInspector] private string[] m_offer_names;
    [SerializeField][HideInInspector] private int m_default_index;
    [SerializeField][HideInInspector] private string[] m_group_names;

    private int m_current_index = 0;

    public string Name { get { return m_name; } }
    public string DefaultOffer { get { return m_default_offer; } }
    public string[] OfferNames { get { return m_offer_names; } }
    public int DefaultIndex { get { return m_default_index; } }
    /// <summary>
    /// Defines the groups that this point belongs to.
    /// A group are other price points that should share the same indexing.
    /// Changing the offer for one of the price points within the same group will cause
    /// it to change it for all other price points in the group.
    /// </summary>
    public string[] GroupNames { get { return m_group_names; } }
    public int CurrentIndex
    {
        get { return m_current_index; }
        set
        {
            // Clamps the value into the list's range. With three offers, 5 becomes 2 and -1
            // becomes 0. With no offer list (null), the index is always 0.
            m_current_index = Mathf.Max(0, value);
            m_current_index = Mathf.Min(m_current_index, OfferNames == null ? 0 : OfferNames.Length - 1);
        }
    }

    public void reset()
    {
        CurrentIndex = DefaultIndex;
    }

    public void set_to_minimum()
    {
        CurrentIndex = 0;
    }

    public void set_to_maximum()
    {
        // Moves to the last offer by going through the clamping setter, the same as set_to_minimum
        // does for the first.
        CurrentIndex = m_offer_names.Length - 1;
    }
}

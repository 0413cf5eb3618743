using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row of the gift exchange list; shows the friend's portrait, which of accept, request or send
/// applies, and the currency amounts, and keeps the toggle in step with the data's selection flag.
/// </summary>
public class WidgetScrollableFacebook : WidgetScrollable
{
    [SerializeField] private GameObject m_display_accept;
    [SerializeField] private GameObject m_display_accept_perk_crate_key;
    [SerializeField] private GameObject m_display_request;
    [SerializeField] private GameObject m_display_send;
    [SerializeField] private UILabel m_lable_message;
    [SerializeField] private UITexture m_texture_portrait_default;
    [SerializeField] private UITexture m_texture_portrait_friend;
    [SerializeField] private UIToggle m_toggle;
    private Coroutine m_coroutine_picture = null;
    private FacebookExchangeData m_data;
    
    public override ISortable Data { get { return m_data; } }

    /// <summary>
    /// Setting writes both the data flag and the toggle, and does nothing while no data is bound;
    /// reading comes from the toggle alone.
    /// </summary>
    public bool IsSelected { get { return m_toggle.value; } set { if (m_data != null) { m_data.IsSelected = value; m_toggle.value = value; } } }

    /// <summary>
    /// Stop all coroutines overidable callback
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // Let the runtime free the memory whether or not a coroutine is running
        m_coroutine_picture = null;
    }

    /// <summary>
    /// Populate the widget with data
    /// </summary>
    public override void populate(object data)
    {
        // Any data that is not a FacebookExchangeData hides the row instead of throwing.
        m_data = data as FacebookExchangeData;

        // Invalid
        if (m_data == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        // Portrait
        if (!set_portrait_texture())
        {
            // When the picture is not loaded yet, a load is asked for and the coroutine polls
            // until it arrives, then swaps the default portrait for the friend's.
            GCFacebookManager.Instance.load_friend_picture(m_data.Friend);
            TimeHelper.start_coroutine(this, picture_coroutine(), ref m_coroutine_picture);
        }

        // Display
        PerkType perk_type_display = PerkType.Invalid;
        // With the crate key perk active, the accept state uses its own display, so exactly one of
        // the two accept displays shows for an accept row.
        if (PerkManager.is_active(PerkType.FacebookCrateKey))
        {
            perk_type_display = PerkType.FacebookCrateKey;
        }
        NGUITools.SetActive(m_display_accept, (m_data.State == FacebookExchangeState.Accept) && (perk_type_display == PerkType.Invalid));
        NGUITools.SetActive(m_display_accept_perk_crate_key, (m_data.State == FacebookExchangeState.Accept) && (perk_type_display == PerkType.FacebookCrateKey));
        NGUITools.SetActive(m_display_request, m_data.State == FacebookExchangeState.Request);
        NGUITools.SetActive(m_display_send, m_data.State == FacebookExchangeState.Send);

        // Currencies
        WidgetCurrencyDelta[] widgets_currency_delta = GameHelper.get_sorted_component_list<WidgetCurrencyDelta>(this);
        // Widgets beyond the number of deltas get a default value, so an exchange with fewer
        // deltas than widgets still fills every widget.
        for (int i = 0; i < widgets_currency_delta.Length; ++i)
        {
            CurrencyDelta currency_delta = m_data.CurrencyDelta.value_or_default(i);
            widgets_currency_delta[i].populate(currency_delta, m_data.HasVIP);
        }

        // Display the current data
        refresh();
    }

    /// <summary>
    /// Refresh overidable callback
    /// </summary>
    public override void refresh()
    {
        // Invalid
        if (m_data == null) { return; }

        // Populate
        UIHelper.set_value(m_lable_message, m_data.ToString());

        // Update
        IsSelected = m_data.IsSelected;
    }

    /// <summary>
    /// On widget toggle
    /// </summary>
    public void on_widget_toggle()
    {
        if (m_data == null) { return; }
        // Only the data flag changes here; the toggle already holds the new value.
        m_data.IsSelected = m_toggle.value;
    }

    /// <summary>
    /// Set portrait texture
    /// </summary>
    private bool set_portrait_texture()
    {
        // Both portraits are hidden first so that every path below leaves exactly one of them
        // showing.
        NGUITools.SetActive(m_texture_portrait_friend, false);
        NGUITools.SetActive(m_texture_portrait_default, false);
        if ((m_data == null) || (m_data.Friend == null) || (!m_data.Friend.PictureLoaded))
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }
        try
        {
            this.m_texture_portrait_friend.mainTexture = m_data.Friend.Picture;
            NGUITools.SetActive(m_texture_portrait_friend, true);
        }
        catch (System.Exception) // If this is called and the friend is being destroyed silently continue
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }
        return true;
    }

    /// <summary>
    /// When the friends finish loading update the pictures
    /// </summary>
    private IEnumerator picture_coroutine()
    {
        // Polls once per frame; ends early when the data or friend is cleared, and
        // set_portrait_texture then falls back to the default portrait.
        while ((m_data != null) && (m_data.Friend != null) && (!m_data.Friend.PictureLoaded)) // There is no event for Facebook picture
        {
            yield return null;
        }

        // Update the picture
        set_portrait_texture();

        // Let the runtime free the memory
        m_coroutine_picture = null;
    }
}

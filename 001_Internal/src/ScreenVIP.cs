/*
 * Presents the player's VIP status and links out to the shop. When the screen is shown,
 * on_show_start toggles its display groups from the VIP level, the max-level flag and premium sale
 * availability, and fills the points label and progress bar. It then rebuilds the scroll list with
 * one entry per level and calls refresh, which starts the sale and VIP countdown timers. The
 * button handlers dismiss this screen before opening the shop at a given product, passing the same
 * UISource to both calls.
 */
using UnityEngine;

public class ScreenVIP : ScreenScrollable
{
    [SerializeField] GameObject m_display_currency_premium_sale;
    [SerializeField] GameObject m_display_vip_locked;
    [SerializeField] GameObject m_display_vip_default;
    [SerializeField] GameObject m_display_vip_max_level;
    [SerializeField] GameObject m_display_vip_unlocked;
    [SerializeField] UISprite m_progress_bar;
    [SerializeField] UILabel m_label_expired;
    [SerializeField] UILabel m_label_timer_sale;
    [SerializeField] UILabel m_label_timer_vip;
    [SerializeField] UILabel m_label_points;
    [SerializeField] UILabel m_label_level_value;
    [SerializeField] UILabel[] m_label_level;
    
    protected override UISource UISourceDismiss { get { return UISource.ScreenVIPButtonDismiss; } }
    
    public void on_adivsors_click()
    {
        // The screen is dismissed before the shop opens, and both calls carry the same UISource,
        // so the navigation is recorded under a single source.
        dismiss(UISource.ScreenVIPButtonAnimals);
        ScreenManager.show<ScreenShop>(ProductType.Animal_00, UISource.ScreenVIPButtonAnimals);
    }
    
    public void on_currency_premium_click()
    {
        dismiss(UISource.ScreenVIPButtonCurrencyPremium);
        ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.ScreenVIPButtonCurrencyPremium);
    }
    
    public void on_multiplier_click()
    {
        dismiss(UISource.ScreenVIPButtonMultiplier);
        ScreenManager.show<ScreenShop>(ProductType.ProfitMultiplier_00, UISource.ScreenVIPButtonMultiplier);
    }
    
    public override void on_dismiss_click()
    {
        ScreenManager.go_back_to<ScreenMap>(UISource.ScreenVIPButtonDismiss);
    }
    
    public override void refresh()
    {
        base.refresh();
        // The expired label and the VIP timer never show together; at exactly 0 seconds remaining
        // the expired label is shown and the timer is hidden.
        NGUITools.SetActive(m_label_expired, VIPManager.SecondsRemaining <= 0.0);
        NGUITools.SetActive(m_label_timer_vip, VIPManager.SecondsRemaining > 0.0);
        // Both timers restart on every refresh; ticks of the sale label are also handled in
        // on_timer_changed below.
        start_timer(m_label_timer_sale, CurrencyPremiumSale.SecondsRemaining);
        start_timer(m_label_timer_vip, VIPManager.SecondsRemaining);
    }
    
    protected override void on_show_start()
    {
        base.on_show_start();
        // Opening this screen clears the new-level flag.
        VIPManager.IsNewLevel = false;
        NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);
        // The locked group shows only at level 0, and the unlocked group below covers every level
        // above 0.
        NGUITools.SetActive(m_display_vip_locked, VIPManager.Level == 0);
        NGUITools.SetActive(m_display_vip_max_level, VIPManager.IsMaxLevel);
        // This reads activeSelf of the max-level object set on the line above, so the two lines
        // must stay in this order; the default and max-level groups are always opposite.
        NGUITools.SetActive(m_display_vip_default, !m_display_vip_max_level.activeSelf);
        NGUITools.SetActive(m_display_vip_unlocked, VIPManager.Level > 0);
        UIHelper.set_value(m_label_level_value, VIPManager.Level);
        UIHelper.set_loc(m_label_level, "LABEL_LEVEL_X", VIPManager.Level.ToString());

        if (VIPManager.IsMaxLevel)
        {
            UIHelper.set_loc(m_label_points, "LABEL_MAX");
            m_progress_bar.fillAmount = 1.0f;
        }
        else
        {
            // Shows the current VIP currency against the points needed for the next level, for
            // example "120/300" at level 2 when get_required_points(3) returns 300.
            UIHelper.set_value(m_label_points, string.Format("{0}/{1}", CurrencyManager.get_amount(CurrencyType.VIP),
                               VIPManager.get_required_points(VIPManager.Level + 1)));
            m_progress_bar.fillAmount = (float)VIPManager.Progress;
        }

        // The list is rebuilt before refresh so the timers start on a screen whose content is
        // already in place.
        m_scrollable_base.rebuild(build_data());
        refresh();
    }
    
    protected override ISortable[] build_data()
    {
        int max_level = VIPManager.MaxLevel;
        var data = new System.Collections.Generic.List<WidgetScrollableVIP.WidgetData>(max_level);

        // The list starts at Mathf.Max(1, Level), so levels 0 and 1 both list from 1. For example,
        // Level 3 with MaxLevel 5 gives entries 3, 4 and 5, while a player at max level gets one
        // entry; the capacity of max_level is only an upper bound.
        for (int i = Mathf.Max(1, VIPManager.Level); i <= max_level; ++i)
        {
            data.Add(new WidgetScrollableVIP.WidgetData(i));
        }

        return data.ToArray();
    }
    
    protected override void on_timer_changed(UILabel label, double seconds)
    {
        base.on_timer_changed(label, seconds);

        // Only ticks of the sale timer re-check sale availability, which hides the sale group once
        // the sale is no longer available.
        if (label == m_label_timer_sale)
        {
            NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);
        }
    }
}

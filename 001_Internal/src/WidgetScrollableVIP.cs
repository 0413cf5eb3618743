/*
 * Renders one VIP level row. The nested WidgetData is a sortable model whose sort weight equals
 * its level and whose name and description are built on first read and cached. populate compares
 * that level with the player's current VIP level to choose the locked or unlocked display, then
 * sets the background, star count, unlock text, name and description. refresh has nothing to
 * update beyond its null check.
 */
using System;
using System.Text;
using UnityEngine;

public class WidgetScrollableVIP : WidgetScrollable
{
    public class WidgetData : ISortable
    {
        private string m_display_name;
        private string m_description;

        public WidgetData(int level)
        {
            // Sort weight equals the level, so level 3 sorts by 3.
            Level = SortWeight = level;
        }

        public int Level { get; private set; }

        public int SortWeight { get; private set; }

        public string DisplayName
        {
            get
            {
                // Built on first read and cached, so later reads return the same text.
                if (m_display_name == null)
                    m_display_name = Localization.Format("LABEL_LEVEL_X", Level.ToString());
                return m_display_name;
            }
        }

        public string UniqueID => Level.ToString();

        public string Description
        {
            get
            {
                if (m_description == null)
                {
                    // Each perk adds a line only when its value for this level is above zero, and
                    // the trailing line break is trimmed; a level with only a currency premium
                    // yields that single line.
                    var stringBuilder = new StringBuilder(100);
                    var currencyPremium = VIPManager.get_coefficient_currency_premium(Level);
                    if (currencyPremium > 0.0)
                        stringBuilder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_CURRENCY_PREMIUM", StringHelper.build_percent(currencyPremium, 0)));
                    int numCrateKeys = VIPManager.get_num_crate_keys(Level);
                    if (numCrateKeys > 0)
                        stringBuilder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_NUM_CRATE_KEY", StringHelper.build_string(CurrencyType.CrateKey, numCrateKeys, 0, 2, true)));
                    var coefficientOfflineProfit = VIPManager.get_coefficient_offline_profit(Level);
                    if (coefficientOfflineProfit > 0.0)
                        stringBuilder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_OFFLINE_PROFIT", StringHelper.build_percent(coefficientOfflineProfit, 0)));
                    var luckyEventSeconds = VIPManager.get_seconds_lucky_event(Level);
                    if (luckyEventSeconds > 0.0)
                        stringBuilder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_LUCKY_EVENT", StringHelper.to_string(luckyEventSeconds, 2, true)));
                    // The top level gets one extra line after its perks.
                    if (Level == VIPManager.MaxLevel)
                        stringBuilder.AppendLine(Localization.Get("DESCRIPTION_VIP_INFINITE_TIME"));
                    m_description = stringBuilder.ToString().Trim();
                }
                return m_description;
            }
        }
    }

    [SerializeField]
    private UIGrid m_grid_stars;
    [SerializeField]
    private UILabel m_label_description;
    [SerializeField]
    private UILabel m_label_level;
    [SerializeField]
    private UILabel m_label_unlock;
    [SerializeField]
    private GameObject m_display_locked;
    [SerializeField]
    private GameObject m_display_unlocked;
    [SerializeField]
    private GameObject[] m_displays_background;
    [SerializeField]
    private GameObject[] m_displays_star;
    private WidgetScrollableVIP.WidgetData m_data;

    public override ISortable Data => m_data;

    public override void populate(object data)
    {
        m_data = data as WidgetScrollableVIP.WidgetData;
        if (m_data == null)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            // Levels above the player's show the locked display and only the current level shows
            // the unlocked one, so lower levels show neither.
            NGUITools.SetActive(m_display_locked, m_data.Level > VIPManager.Level);
            NGUITools.SetActive(m_display_unlocked, m_data.Level == VIPManager.Level);
            // Background slot index + 1 must equal the level: level 1 shows the first background,
            // and a level past the array shows none.
            for (int index = 0; index < m_displays_background.Length; ++index)
                NGUITools.SetActive(m_displays_background[index], m_data.Level == index + 1);
            // Stars below the level light up: level 3 activates stars 0, 1 and 2.
            for (int index = 0; index < m_displays_star.Length; ++index)
                NGUITools.SetActive(m_displays_star[index], m_data.Level > index);
            // Repositioning after toggling lets the grid lay out only the active stars.
            m_grid_stars.Reposition();
            // Level 1 unlocks by purchase, levels up to MaxLevel show their required points, and
            // any higher level gets an empty label.
            if (m_data.Level == 1)
                UIHelper.set_loc(m_label_unlock, "PHRASE_VIP_UNLOCK_WITH_PURCHASE");
            else if (m_data.Level <= VIPManager.MaxLevel)
                UIHelper.set_loc(m_label_unlock, "PHRASE_VIP_UNLOCK_POINTS", VIPManager.get_required_points(m_data.Level).ToString());
            else
                UIHelper.set_value(m_label_unlock, string.Empty);
            UIHelper.set_value(m_label_level, m_data.DisplayName);
            UIHelper.set_value(m_label_description, m_data.Description);
        }
    }

    public override void refresh()
    {
        if (m_data == null)
            return;
    }
}

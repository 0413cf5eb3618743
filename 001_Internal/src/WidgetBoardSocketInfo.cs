/*
 * Shows the amount of a RewardBoardSocket as a localized label, or hides itself when no reward is
 * given.
 */
using UnityEngine;

public class WidgetBoardSocketInfo : WidgetBase
{
    #region Fields

    // Editor

    [SerializeField] private UILabel m_label_amount;

    #endregion

    #region WidgetBoardSocketInfo

    public void populate(RewardBoardSocket reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);

        int  amount = reward.Amount;
        // Only an amount of exactly 1 uses the singular key. An amount of 3 renders as "x3"
        // followed by the plural text.
        bool single = amount == 1;

        string txt_prefix = Localization.Get(single ? "DISPLAY_NAME_CANDY_SLOT" : "DISPLAY_NAME_PLURAL_CANDY_SLOT");

        UIHelper.set_value(m_label_amount, string.Format("x{0} {1}", amount, txt_prefix));
    }

    #endregion
}

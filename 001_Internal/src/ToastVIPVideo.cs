/*
 * Toast offering a VIP video reward. is_relevant fetches the reward, caches it and sets the label.
 * A click passes the reward to the video popup and clears the cache, so the next check fetches a
 * new one.
 */
using UnityEngine;

public class ToastVIPVideo : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastVIPVideo::TimeDismissed";

    [SerializeField]
    private UILabel m_label;

    private RewardCurrency m_incent_reward;

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        TimeDismissed = Main.CurrentTime;
        PopupManager.show<PopupVideoVIP>(m_incent_reward, UISource.ToastVIPVideo);
        m_incent_reward = null;
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        if (!VIPManager.IsIncentAvailable) {
            return false;
        }
        // A first check with no stored dismissal only seeds the time and keeps the toast hidden.
        if (TimeDismissed == 0) {
            TimeDismissed = Main.CurrentTime;
            return false;
        }
        if (m_incent_reward == null) {
            m_incent_reward = VIPManager.get_incent_reward();
            if (m_incent_reward != null) {
                // The label is set only when a reward is newly fetched: VIP currency rewards get
                // the points label, and any other currency gets the time label.
                UIHelper.set_loc(m_label, m_incent_reward.CurrencyType == CurrencyType.VIP ? "LABEL_VIP_POINTS_FREE" : "LABEL_VIP_TIME_FREE");
            }
        }
        return m_incent_reward != null;
    }
}

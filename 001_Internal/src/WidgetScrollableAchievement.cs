/*
 * Drives one achievement row in a scrolling list. populate() takes the row's data and shows the
 * name and icon, then calls refresh(), which sets the claim, complete, incomplete and reward
 * displays, the progress label, the reward amount, the stars and the star glows from the
 * achievement's state. on_click() claims a ready reward and redraws the row. WidgetData wraps an
 * Achievement as ISortable and records the tier it had when the wrapper was made.
 */
using UnityEngine;

public class WidgetScrollableAchievement : WidgetScrollable
{
    [SerializeField]
    GameObject m_display_incomplete;

    [SerializeField]
    GameObject m_display_complete;

    [SerializeField]
    GameObject m_display_claim;

    [SerializeField]
    GameObject m_display_reward;

    [SerializeField]
    WidgetIcon2D m_icon;

    [SerializeField]
    UILabel m_label_name = null;

    [SerializeField]
    UILabel m_label_goal = null;

    [SerializeField]
    UILabel m_label_progress = null;

    [SerializeField]
    UIButton m_button_claim = null;

    [SerializeField]
    UILabel[ ] m_labels_reward_amount = null;

    [SerializeField]
    UISpriteToggle[ ] m_stars = null;

    [SerializeField]
    GameObject[ ] m_star_glows = null;

    WidgetData m_data = null;
    public override ISortable Data
    {
        get
        {
            return m_data;
        }
    }

    public override void populate(object data)
    {
        // The `as` cast turns null, or any object that isn't WidgetData, into a hidden row; the
        // scrolling list passes null for rows past the end of its data.
        m_data = data as WidgetData;
        
        if (m_data == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        NGUITools.SetActive(this, true);

        UIHelper.set_value(m_label_name, m_data.Achievement.DisplayName);
        if (m_icon != null)
        {
            m_icon.set_sprite(m_data.Achievement.Sprite);
        }

        refresh();
    }

    public override void refresh()
    {
        // Hidden rows keep m_data null, so the list's refresh of every row does nothing for them.
        if (m_data == null)
        {
            return;
        }

        bool is_ready = m_data.Achievement.IsReady;

        {
            m_button_claim.IsAvailable = is_ready;
            NGUITools.SetActive(m_display_claim, is_ready);
        }

        NGUITools.SetActive(m_display_complete, m_data.Achievement.IsComplete);
        NGUITools.SetActive(m_display_incomplete, !m_data.Achievement.IsComplete);
        // The reward display shows only while the achievement is neither complete nor claimable;
        // when it is ready, the claim display takes its place.
        NGUITools.SetActive(m_display_reward, !m_data.Achievement.IsComplete && !is_ready);

        UIHelper.set_value(m_label_goal, m_data.Achievement.Description);

        if (m_label_progress != null)
        {
            UIHelper.set_value(m_label_progress, m_data.Achievement.IsComplete ? Localization.Get("LABEL_COMPLETE") : StringHelper.build_progress(m_data.Achievement.TierProgress, m_data.Achievement.TierGoal));

            // Wraps the progress label depending on its length.
            const int LENGTH_MAX = 16;
            // Text longer than 16 characters has each "/ " turned into "/" plus a line break, so
            // the label wraps onto two lines.
            if (m_label_progress.text.Length > LENGTH_MAX)
            {
                UIHelper.set_value(m_label_progress, m_label_progress.text.Replace("/ ", "/\n"));
            }
        }

        UIHelper.set_value(m_labels_reward_amount, m_data.Achievement.NextRewardAmount);

        for (int a = 0; a < m_stars.Length; a++)
        {
            // Star a lights when a < TierCurrent, so TierCurrent 2 lights stars 0 and 1.
            m_stars[ a ].toggle(a < m_data.Achievement.TierCurrent);
        }

        for (int a = 0; a < m_star_glows.Length; a++)
        {
            // Glows mark only tiers reached since this WidgetData was made: FirstNewTier 1 and
            // TierCurrent 3 light glows 1 and 2.
            NGUITools.SetActive(m_star_glows[ a ], a < m_data.Achievement.TierCurrent && (a >= m_data.FirstNewTier));
        }
    }

    public void on_click()
    {
        if (!m_data.Achievement.IsReady)
        {
            return;
        }

        // NextRewardAmount is read before claim(), which may change it.
        FlyoffManager.show_currency_flyoffs(this, CurrencyType.Premium, m_data.Achievement.NextRewardAmount, 0, m_display_reward.transform, false);
        m_data.Achievement.claim();
        refresh();
        wait_to_refresh(0.1f);
    }

    public class WidgetData : ISortable
    {
        public WidgetData(Achievement achievement)
        {
            Achievement = achievement;
            // Snapshot of the tier at wrap time; refresh() compares the live tier against it to
            // pick the glows.
            FirstNewTier = achievement.TierCurrent;
        }

        public Achievement Achievement { get; private set; }
        public int FirstNewTier { get; private set; }

        public string DisplayName
        {
            get
            {
                return Achievement.DisplayName;
            }
        }

        public string UniqueID
        {
            get
            {
                return Achievement.UniqueID;
            }
        }

        public int SortWeight
        {
            get
            {
                return Achievement.SortWeight;
            }
        }
    }
}

/*
 * Wraps a WidgetTournamentReward as a scrollable list row: data that is not a TournamentReward
 * clears the inner widget and hides the row, and the inner widget's reward serves as sort data.
 */
using UnityEngine;

public class WidgetScrollableTournamentReward : WidgetScrollable
{
    [SerializeField]
    private WidgetTournamentReward m_widget_reward;

    public override ISortable Data => m_widget_reward.TournamentReward;

    public override void populate(object data)
    {
        var data1 = data as TournamentReward;
        if (data1 == null)
        {
            // Clearing the inner widget also makes Data return null for a hidden row.
            m_widget_reward.populate(null);
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            m_widget_reward.populate(data1);
        }
    }

    public override void refresh()
    {
        m_widget_reward.refresh();
    }
}

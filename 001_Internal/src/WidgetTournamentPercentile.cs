/*
 * Activates only the top-rank badge that matches the given percentile; any other percentile hides
 * all three.
 */
using UnityEngine;

public class WidgetTournamentPercentile : WidgetBase
{
    [SerializeField]
    private GameObject m_display_top_one;
    [SerializeField]
    private GameObject m_display_top_two;
    [SerializeField]
    private GameObject m_display_top_three;

    public void populate(Percentile percentile)
    {
        NGUITools.SetActive(m_display_top_one, percentile == Percentile.TopOne);
        NGUITools.SetActive(m_display_top_two, percentile == Percentile.TopTwo);
        NGUITools.SetActive(m_display_top_three, percentile == Percentile.TopThree);
    }
}

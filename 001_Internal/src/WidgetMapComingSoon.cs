/*
 * Map widget that chooses between a coming-soon panel and a hidden-habitat panel, depending on
 * whether the active lineage has unlocked its final habitat. The base class handles population and
 * listener registration. This class adds a habitat-unlocked subscription so that any unlock
 * re-runs refresh.
 */
using UnityEngine;

public class WidgetMapComingSoon : WidgetMap
{
    [SerializeField] private GameObject m_display_coming_soon       = null;
    [SerializeField] private GameObject m_display_hidden_habitat    = null;
    [SerializeField] private GameObject m_display_lineage_cap       = null;

    public override void refresh()
    {
        base.refresh();
        
        // Once the final habitat is unlocked the hidden-habitat panel is turned off. Because
        // lineage_type is Earth here, the cap stays hidden and coming-soon is shown.
        if (HabitatManager.is_final_habitat_unlocked(LineageManager.ActiveLineageType))
        {
            LineageType lineage_type    = LineageType.Earth;

            NGUITools.SetActive(m_display_lineage_cap,      lineage_type        != LineageType.Earth);
            NGUITools.SetActive(m_display_coming_soon,      LineageManager.ActiveLineageType == lineage_type || lineage_type == LineageType.Earth);
            NGUITools.SetActive(m_display_hidden_habitat,   false);
        }
        else
        {
            NGUITools.SetActive(m_display_coming_soon,      false);

            NGUITools.SetActive(m_display_hidden_habitat,   true);
        }
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        HabitatManager.on_habitat_unlocked_event    += this.on_habitat_unlocked_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        HabitatManager.on_habitat_unlocked_event    -= this.on_habitat_unlocked_listener;
    }

    /// <summary>
    /// The unlocked habitat type is ignored; any unlock triggers a full refresh.
    /// </summary>
    private void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        this.refresh();
    }
}

/*
 * Fast-travel entry for one serialized lineage type. refresh hides the whole entry when the
 * lineage is not available, makes the travel button usable only when unlocked and shows the lock
 * otherwise, marks the active lineage with an arrow, and flags the video event lineage. The
 * tournament badge is cleared first and shown only when a tournament runs on this lineage and is
 * not concluding for an unenrolled player. Both clicks forward to PopupFastTravel when it is open;
 * the unavailable click passes this widget.
 */
using UnityEngine;

public class WidgetFastTravelLineage : WidgetBase
{
    [SerializeField] private GameObject m_display_arrow;
    [SerializeField] private GameObject m_display_lock;
    [SerializeField] private GameObject m_display_tournament;
    [SerializeField] private GameObject m_display_video_event;
    [SerializeField] private UIButton m_button_travel;
    [SerializeField] private LineageType m_lineage_type = LineageType.Invalid;

    /// <summary>
    /// Lineage Type
    /// </summary>
    public LineageType LineageType { get { return m_lineage_type; } }

    /// <summary>
    /// On Click
    /// </summary>
    public void on_click()
    {
        PopupFastTravel popup_fast_travel = PopupManager.get<PopupFastTravel>();
        if (popup_fast_travel == null) { return; }
        popup_fast_travel.on_lineage_click(m_lineage_type);
    }

    /// <summary>
    /// Refresh overidable callback
    /// </summary>
    public override void refresh()
    {
        // Update Base
        base.refresh();

        // Display Settings
        m_button_travel.IsAvailable = LineageManager.is_lineage_unlocked(m_lineage_type);
        NGUITools.SetActive(this, LineageManager.is_lineage_available(m_lineage_type));
        // Reads the availability just set from the unlock state.
        NGUITools.SetActive(m_display_lock, !m_button_travel.IsAvailable);
        NGUITools.SetActive(m_display_arrow, m_lineage_type == LineageManager.ActiveLineageType);
        // Reset first so the early returns below leave the badge hidden.
        NGUITools.SetActive(m_display_tournament, false);
        NGUITools.SetActive(m_display_video_event, m_lineage_type == VideoEventManager.get_lineage_type());
        if (!TournamentManager.IsAvailable || (m_lineage_type != TournamentManager.ActiveLineage)) { return; }
        // During the concluding phase the badge stays only for players who enrolled.
        if ((TournamentManager.FeatureState == FeatureState.Concluding) && (!TournamentManager.IsEnrolled)) { return; }
        NGUITools.SetActive(m_display_tournament, true);
    }

    /// <summary>
    /// On Unavailable Click
    /// </summary>
    public void on_unavailable_click()
    {
        PopupFastTravel popup_fast_travel = PopupManager.get<PopupFastTravel>();
        if (popup_fast_travel == null) { return; }
        popup_fast_travel.on_lineage_unavailable_click(this);
    }
}

using UnityEngine;

/// <summary>
/// Shows festival displays and decorations while the festival is in one of the configured states;
/// when it shows anything, it hides the lineage display.
/// </summary>
public class WidgetFestivalDisplay : WidgetBase
{
    [SerializeField] private WidgetLineageDisplay m_widget_lineage;
    [SerializeField] private GameObject[] m_displays;
    [SerializeField] private FestivalDecoration[] m_decorations;
    [SerializeField] private FeatureState[] m_feature_state;

    /// <summary>
    /// Is Any Showing
    /// </summary>
    public bool IsAnyShowing { get; private set; }

    /// <summary>
    /// Is Relevant
    /// </summary>
    public bool IsRelevant { get { return (FestivalManager.IsAvailable && (m_feature_state != null) && ZooHelper.contains_enum(m_feature_state, FestivalManager.FeatureState)); } }

    /// <summary>
    /// Is Any Showing
    /// </summary>
    public bool is_any_showing()
    {
        for (int i = 0; i < m_decorations.Length; ++i)
        {
            FestivalDecoration festival_decoration = m_decorations[i];
            // A pending load counts as showing, so the lineage display is dismissed before the
            // decoration actually appears.
            if (festival_decoration.IsShowing || (festival_decoration.ResourceLoadCounter > 0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stop All Coroutines overidable callback
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Let the runtime free the memory whether or not a coroutine is running
        for (int i = 0; i < m_decorations.Length; ++i)
        {
            // Only the handles are cleared; load counters are reset in OnDisable.
            m_decorations[i].Coroutine = null;
        }
    }

    /// <summary>
    /// Add Listeners overidable callback
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();

        // Event Listeners
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_event;
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
    }

    /// <summary>
    /// Remove Listeners overidable callback
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();

        // Event Listeners
        DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_event;
        FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
    }

    /// <summary>
    /// On Dismiss Start
    /// </summary>
    protected override void on_dismiss_start()
    {
        NGUITools.SetActive(m_displays, false);

        // Lineage
        if (m_widget_lineage != null)
        {
            m_widget_lineage.show(false);
        }

        // Decorations
        for (int i = 0; i < m_decorations.Length; ++i)
        {
            m_decorations[i].hide();
        }
    }

    /// <summary>
    /// On Show Start
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        // Not Relevant
        if (!IsRelevant)
        {
            IsAnyShowing = false;
            dismiss(false);
            return;
        }
        NGUITools.SetActive(m_displays, true);

        // Start all coroutines (if any)
        TimeHelper.stop_all_coroutines(this); // CAUTIOUS
        // Coroutines cannot start on an inactive object, so decorations are only requested while
        // active.
        if (gameObject.activeInHierarchy)
        {
            for (int i = 0; i < m_decorations.Length; ++i)
            {
                FestivalDecoration festival_decoration = m_decorations[i];
                TimeHelper.start_coroutine(this, festival_decoration.show_coroutine(), ref festival_decoration.Coroutine);
            }
        }

        // Check for “null” state
        if (!is_any_showing())
        {
            IsAnyShowing = false;
            return;
        }

        // Update (Notify WidgetLineageDisplay)
        if (m_widget_lineage != null)
        {
            m_widget_lineage.dismiss(false);
        }
        IsAnyShowing = true;
    }

    /// <summary>
    /// Called when a new asset bundle is loaded
    /// </summary>  
    private void on_bundle_load_succeeded_event(string bundle_id, AssetBundle bundle)
    {
        // Notify WidgetLineageDisplay (CAUTIOUS, if MainBase does not exist, WidgetLineageDisplay will be responsible for notifying this widget later)
        if ((m_widget_lineage == null) && (gameObject.activeInHierarchy))
        {
            show(false);
        }
    }

    /// <summary>
    /// When the festival event state changes
    /// </summary>
    private void on_festival_state_changed_listener()
    {
        // Notify WidgetLineageDisplay (CAUTIOUS, if MainBase does not exist, WidgetLineageDisplay will be responsible for notifying this widget later)
        if ((m_widget_lineage == null) && (gameObject.activeInHierarchy))
        {
            show(false);
        }
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_widget_lineage == null)
        {
            show(false);
        }
    }

    /// <summary>
    /// OnDisable
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        for (int i = 0; i < m_decorations.Length; ++i)
        {
            // The coroutines stop when the object is disabled and never reach their decrement, so
            // the counters are zeroed here, which also takes their share off the UI counter.
            m_decorations[i].ResourceLoadCounter = 0;
        }
    }
}

using UnityEngine;

/// <summary>
/// Behavior for quest event widget
/// </summary>
public class WidgetScrollableQuestEvent : WidgetScrollableQuest
{
    [SerializeField] private WidgetCurrencyDelta m_widget_currency = null;
    
    /// <summary>
    /// Populate the widget with the data. The data is a Quest instance
    /// </summary>
    /// <param name="data">The data to populate the widget. Making this a System.Object allows any type of variable to be populated, which allows us to use a single populate function in screens rather than calling cast multiple times </param>
    public override void populate(object data)
    {
        base.populate(data);
        
        // Shows one unit of the active video event currency alongside the quest reward.
        m_widget_currency.populate(new CurrencyDelta(VideoEventManager.ActiveCurrencyType, 1, CurrencySource.VideoEvent), false);
    }
}

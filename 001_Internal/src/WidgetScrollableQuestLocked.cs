using UnityEngine;

/// <summary>
/// Behavior for quest locked widget
/// </summary>
public class WidgetScrollableQuestLocked : WidgetScrollableQuest
{
    /// <summary>
    /// Populate the widget with the data. The data is an Animal instance
    /// </summary>
    /// <param name="data">The data to populate the widget. Making this a System.Object allows any type of variable to be populated, which allows us to use a single populate function in screens rather than calling cast multiple times</param>
    public override void populate(object data)
    {
        // This widget takes an Animal, not a Quest, and shows the slot that a house purchase
        // unlocks.
        Animal animal = data as Animal;
        if (animal == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);

        UIHelper.set_loc(m_label_display_name, "PHRASE_NEW_QUEST_SLOT");
        // The habitat type indexes the cached display names to fill the phrase.
        UIHelper.set_loc(m_label_description, "PHRASE_PURCHASE_HOUSE_TO_UNLOCK", StringCache.DISPLAY_NAMES_HABITAT_TYPE[animal.HabitatType]);
    }
}

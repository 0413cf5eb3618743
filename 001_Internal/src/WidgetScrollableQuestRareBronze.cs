/// <summary>
/// Behavior for quest rare bronze widget
/// </summary>
public class WidgetScrollableQuestRareBronze : WidgetScrollableQuest
{
}

/// <summary>
/// Behavior for quest rare platinum widget
/// </summary>
public class WidgetScrollableQuestRarePlatinum : WidgetScrollableQuest
{
}

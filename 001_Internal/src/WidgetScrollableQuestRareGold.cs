/// <summary>
/// Behavior for quest rare gold widget
/// </summary>
public class WidgetScrollableQuestRareGold : WidgetScrollableQuest
{
}

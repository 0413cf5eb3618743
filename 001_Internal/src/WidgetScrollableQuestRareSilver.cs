/// <summary>
/// Behavior for quest rare silver widget
/// </summary>
public class WidgetScrollableQuestRareSilver : WidgetScrollableQuest
{
}

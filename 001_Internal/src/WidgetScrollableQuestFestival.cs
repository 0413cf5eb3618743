/// <summary>
/// Behavior for quest festival widget
/// </summary>
public class WidgetScrollableQuestFestival : WidgetScrollableQuest
{
}

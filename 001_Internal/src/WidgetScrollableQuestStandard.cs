/// <summary>
/// Behavior for quest standard widget
/// </summary>
public class WidgetScrollableQuestStandard : WidgetScrollableQuest
{
}

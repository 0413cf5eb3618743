/// <summary>
/// Behavior for quest story widget
/// </summary>
public class WidgetScrollableQuestStory : WidgetScrollableQuest
{
}

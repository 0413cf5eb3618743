/// <summary>
/// Shares all its behaviour with WidgetScrollableAnimal.
/// </summary>
public class WidgetScrollableAnimalShowcase : WidgetScrollableAnimal
{
}

/// <summary>
/// Variant of WidgetUnavailableInfo that adds no members of its own.
/// </summary>
public class WidgetUnavailableInfoRHS : WidgetUnavailableInfo
{

}

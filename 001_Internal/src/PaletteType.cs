/// <summary>
/// Colour scheme keys that WidgetMaturationBar matches against its serialized palettes.
/// </summary>
public enum PaletteType
{
    Invalid                         = -1,
    Default,
    Gold,
    Platinum,
}

/// <summary>
/// Where the banner sits on screen. Adapters pass it to the native side as its integer value.
/// </summary>
public enum AdSystemBannerPosition
{
    Top = 0,
    Bottom = 1
}

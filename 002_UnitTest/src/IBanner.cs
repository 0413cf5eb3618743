/// <summary>
/// What an ad adapter implements to serve banners. enable returns false when the adapter cannot
/// create a banner, and AdSystemCore then falls through to the next provider.
/// </summary>
public interface IBanner
{
    bool enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in);
    void disable();
    void show();
    void hide();
    void next();
}

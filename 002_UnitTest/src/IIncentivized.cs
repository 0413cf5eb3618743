/// <summary>
/// What an ad adapter implements to serve incentivized (rewarded) ads. AdSystemCore finds the
/// adapter of the current provider and calls these; results come back through the adapter's
/// callback messages.
/// </summary>
public interface IIncentivized
{
    void show(string placement_alias, string placement_id);
    void cache(string placement_alias, string placement_id);
    bool has_cached(string placement_id);
    void on_pause();
    void on_unpause();
    void on_quit();
}

/// <summary>
/// What AchievementsManager asks of every achievement adapter; AchievementsAdapterBase implements it
/// for the adapters listed in AchievementsAdapterConfig.
/// </summary>
public interface IAchievementsAdapter
{
    /// <summary>
    /// Gets the name of the adapter.
    /// </summary>
    string AdapterName { get; }

    void init();

    void update_achievement_progress(string id, float target_amount, float new_amount, bool send_immediate);

    void complete_achievement(string id, float target_amount, bool send_immediate);

    void post_data();
}

using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Adapter base for leaderboard adapters: each posts level scores to one leaderboard service and
/// reports the outcome of every post through its events, with its own AdapterName.
/// </summary>
public abstract class LeaderboardsAdapterBase : ScriptableObject
{
    /// <summary>
    /// Params: adapter name.
    /// </summary>
    public abstract event Action<string> PostSuccessEvent;

    /// <summary>
    /// Params: adapter name, error.
    /// </summary>
    public abstract event Action<string, string> PostFailEvent;

    /// <summary>
    /// Gets the name of the adapter.
    /// </summary>
    public virtual string AdapterName { get { return String.Empty; } }

    public abstract void init();

    /// <summary>
    /// Posts one score a level, keyed by level id.
    /// </summary>
    public abstract void post_score(Dictionary<string, int> level_value_pairs);

    /// <summary>
    /// An empty id shows every leaderboard.
    /// </summary>
    public abstract void show_leaderboards(string leaderboard_id);

    public abstract List<string> get_loaded_level_ids();

    public abstract List<LevelUserScorePair> get_level_leaderboard(string level_id);

    /// <summary>
    /// -1 when the adapter does not support it.
    /// </summary>
    public abstract int get_user_num_levels_completed(string user_id);

    /// <summary>
    /// -1 when the adapter does not support it.
    /// </summary>
    public abstract int get_user_time_of_last_session(string user_id);
}

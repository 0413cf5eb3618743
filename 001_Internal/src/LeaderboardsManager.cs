using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the leaderboard adapters of the platform, keyed by adapter name, and passes scores and
/// show requests to the adapters named by the caller. Google Play Games serves Android; Game
/// Center (iOS) has no adapter in this build, so requests naming it are dropped.
/// </summary>
public static class LeaderboardsManager
{
    private static readonly Dictionary<string, LeaderboardsAdapterBase> s_adapters = new Dictionary<string, LeaderboardsAdapterBase>();

    public static void initialize()
    {
        // Adapters are made once; a repeated call keeps them.
        if (s_adapters.Count > 0)
        {
            return;
        }

        if (!Platforms.IsiOS && !Platforms.IsAmazon)
        {
            add_adapter(ScriptableObject.CreateInstance<GooglePlayGamesLeaderboardsAdapter>());
        }
    }

    /// <summary>
    /// Every named adapter posts the scores, keyed by leaderboard.
    /// </summary>
    public static void post_score(Dictionary<string, int> level_value_pairs, List<string> adapter_names)
    {
        if (level_value_pairs == null || adapter_names == null)
        {
            return;
        }

        for (int i = 0; i < adapter_names.Count; ++i)
        {
            LeaderboardsAdapterBase adapter = null;
            if (s_adapters.TryGetValue(adapter_names[i], out adapter))
            {
                adapter.post_score(level_value_pairs);
            }
        }
    }

    /// <summary>
    /// A null or empty id shows every leaderboard of the adapter.
    /// </summary>
    public static void show_leaderboards(string adapter_name, string leaderboard_id)
    {
        LeaderboardsAdapterBase adapter = null;
        if (string.IsNullOrEmpty(adapter_name) || !s_adapters.TryGetValue(adapter_name, out adapter))
        {
            return;
        }

        adapter.show_leaderboards(leaderboard_id ?? string.Empty);
    }

    private static void add_adapter(LeaderboardsAdapterBase adapter)
    {
        adapter.init();
        s_adapters[adapter.AdapterName] = adapter;
    }
}

using System;
using System.Collections.Generic;

using GooglePlayGames;

public class GooglePlayGamesLeaderboardsAdapter : LeaderboardsAdapterBase {
    public const string ADAPTER_NAME = "GooglePlayGamesLeaderboardsAdapter";

    public override event Action<string> PostSuccessEvent
    {
        add
        {
            m_post_success_event += value;
        }
        remove
        {
            m_post_success_event -= value;
        }
    }

    public override event Action<string, string> PostFailEvent
    {
        add
        {
            m_post_fail_event += value;
        }
        remove
        {
            m_post_fail_event -= value;
        }
    }

    private Action<string> m_post_success_event;
    private Action<string, string> m_post_fail_event;


    private Dictionary<string, string> m_leaderboard_ids = new Dictionary<string, string>();

    // ------------------ Leaderboards Interface Methods ------------------

    public override string AdapterName
    {
        get { return ADAPTER_NAME; }
    }

    public override void init() {
        if(Platforms.IsAmazon || Platforms.IsiOS)
            return;

        foreach (var leaderboard in AppIDs.GooglePlayGamesLeaderboards)
        {
            // Each entry has the form "levelId:googleId"; entries that are not in this form are
            // skipped.
            var a = leaderboard.Split(':');
            if (a.Length != 2)
            {
                continue;
            }

            m_leaderboard_ids[a[0]] = a[1];
        }
    }

    public override void post_score(Dictionary<string, int> level_value_pairs) {
        if(!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        foreach(var level in level_value_pairs){

            var google_id = get_google_id(level.Key);
            // Levels without a mapped leaderboard are skipped silently, so neither the success
            // event nor the fail event fires for them.
            if(string.IsNullOrEmpty(google_id))
                continue;

            PlayGamesPlatform.Instance.ReportScore(
                level.Value,
                google_id,
                success => on_post_complete(level.Key, success));

        }
    }

    public override void show_leaderboards(string leaderboard_id) {
        if(!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        // An empty id opens the list of all leaderboards; any other value is passed on as given.
        if(string.IsNullOrEmpty(leaderboard_id))
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        else
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboard_id);
    }

    /// <summary>
    /// All google Plays Leaderboards are loaded in the manager - so there's
    /// not much needed to be done here
    /// </summary>
    public override List<string> get_loaded_level_ids() {
        // Callers have to handle null here.
        return null;
    }

    /// <summary>
    /// All google Plays Leaderboards are loaded in the manager - so there's
    /// not much needed to be done here
    /// </summary>
    public override List<LevelUserScorePair> get_level_leaderboard(string level_id) {
        return null;
    }

    /// <summary>
    /// All google Plays Leaderboards are loaded in the manager - so there's
    /// not much needed to be done here
    /// </summary>
    public override int get_user_num_levels_completed(string user_id) {
        // This will _not_ be supported in this manager.
        return -1;
    }

    /// <summary>
    /// All google Plays Leaderboards are loaded in the manager - so there's
    /// not much needed to be done here
    /// </summary>
    public override int get_user_time_of_last_session(string user_id) {
        // This will _not_ be supported in this manager.
        return -1;
    }

    private string get_google_id(string id)
    {
        var google_id = string.Empty;
        // When the id is not found, TryGetValue sets google_id to null, so the caller has to check
        // for both null and empty.
        m_leaderboard_ids.TryGetValue(id, out google_id);

        return google_id;
    }

    private void on_post_complete(string level_id, bool success) {
        if(success)
        {
            if (m_post_success_event != null)
                m_post_success_event(AdapterName);
        }
        else
        {
            if (m_post_fail_event != null)
                m_post_fail_event(AdapterName, "unknown error");
        }
    }
}

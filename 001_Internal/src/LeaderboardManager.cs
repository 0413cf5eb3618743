/*
 * Keeps leaderboard scores and posts them through the two listed platform adapters, but only when
 * an animal has been acquired since the last post. setup subscribes to the acquisition event and
 * initializes the leaderboard system. Its call to post_scores does nothing unless the dirty flag
 * is already set.
 */
using System.Collections.Generic;

public static class LeaderboardManager
{
    private const string LEADERBOARD_LIFETIME_ANIMALS_ACQUIRED = "Lifetime Animals Acquired";

    private static readonly List<string> LEADERBOARD_ADAPTERS = new List<string>
    {
        "GameCenterLeaderboardsAdapter",
        "GooglePlayGamesLeaderboardsAdapter"
    };

    // flag
    private static bool s_is_dirty = false;

    // data
    private static Dictionary<string, int> s_leaderboards = new Dictionary<string, int>
    {
        { LEADERBOARD_LIFETIME_ANIMALS_ACQUIRED, 0 },
    };

    public static void post_scores()
    {
        if (!s_is_dirty)
            return;

        // When the time-cheat flag is set, the stored value is not refreshed, so the last accepted
        // count, initially 0, is posted instead.
        if (!Main.IsTimeCheater)
        {
            int lifetime_animals_acquired = Statistics.get_num_animals_acquired();
            s_leaderboards[LEADERBOARD_LIFETIME_ANIMALS_ACQUIRED] = lifetime_animals_acquired;
        }

        LeaderboardsManager.post_score(s_leaderboards, LEADERBOARD_ADAPTERS);

        s_is_dirty = false;
    }

    public static void setup()
    {
        add_listeners();

        LeaderboardsManager.initialize();
        post_scores();
    }

    #region events
    private static void on_animal_acquired_listener(Animal animal)
    {
        s_is_dirty = true;
    }
    #endregion

    #region mics
    private static void add_listeners()
    {
        remove_listeners();

        Animal.on_animal_acquired_event += on_animal_acquired_listener;
    }

    private static void remove_listeners()
    {
        Animal.on_animal_acquired_event -= on_animal_acquired_listener;
    }
    #endregion
}

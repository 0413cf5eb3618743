using UnityEngine;
using System;
using System.Collections.Generic;

using GooglePlayGames;

public class GooglePlayGamesAchievementsAdapter : AchievementsAdapterBase {
    public const string ADAPTER_NAME = "GooglePlayGamesAchievementsAdapter";

    public override event Action<List<AchievementBase>> OnAchievementProgressReceivedEvent
    {
        add
        {
            on_achievement_progress_received_event += value;
        }
        remove
        {
            on_achievement_progress_received_event -= value;
        }
    }
    private event Action<List<AchievementBase>> on_achievement_progress_received_event;

    private Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();

    public override string AdapterName
    {
        get { return ADAPTER_NAME; }
    }

    public override void init()
    {
        if (Platforms.IsAmazon || Platforms.IsiOS)
            return;

        foreach (var achievement in AppIDs.GooglePlayGamesAchievements)
        {
            // Each entry has the form "gameId:googleId". Entries without exactly one colon are
            // skipped, and a repeated gameId keeps the last entry.
            var a = achievement.Split(':');
            if (a.Length != 2)
            {
                continue;
            }

            //Save achievement so we can look-up the key using just the id
            m_achievements[a[0]] = new Achievement(a[1]);
        }

        // Does nothing if no user is logged in yet, so progress then stays unloaded until it is
        // first needed.
        refresh_data();
    }

    public override void update_achievement_progress(string achievement_id, float target_amount, float new_amount, bool send_immediate)
    {
        if (!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        Achievement achievement;
        if (!m_achievements.TryGetValue(achievement_id, out achievement))
        {
            return;
        }

        // Float amounts are truncated to int, so 2.9 becomes 2.
        achievement.TargetAmount = (int)target_amount;

        if (!send_immediate){
            // Only the target amount and the progress are stored; post_data sends them later.
            achievement.UnsentProgress = (int)new_amount;
            return;
        }

        // This is how we tell Google Play Games to complete an achievement
        if(target_amount == 1){
            if (new_amount >= 1)
                complete_achievement(achievement_id, target_amount, send_immediate);
            else
                PlayGamesPlatform.Instance.reveal_achievement(m_achievements[achievement_id].AchievementId);
        }else{
            // We're dealing with an incremental achievement
            
            // For Play Games to function correctly, we need to load initial achievement values
            if (!achievement.Loaded)
            {
                int current_progress = 0;
                // Server progress is loaded before the first increment so the difference is taken
                // from the real value.
                current_progress = PlayGamesPlatform.Instance.get_current_progress(achievement.AchievementId);
                achievement.load_progress(current_progress);
            }

            // Make sure it's revealed at the very least
            PlayGamesPlatform.Instance.reveal_achievement(achievement.AchievementId);

            // Sends only the difference. With a current progress of 3 and a new amount of 5, the
            // increment is 2; a new amount that is not higher sends nothing.
            int inc_amount = (int)(new_amount - achievement.CurrentProgress);
            if (inc_amount <= 0)
            {
                return;
            }
            
            // By using "increment_achievement" Play Games Services automatically
            // performs logic like converting ints to steps and checking against the total step count
            PlayGamesPlatform.Instance.IncrementAchievement(achievement.AchievementId, inc_amount, on_report_progress);

            //Update progress - needed to detect a complete achievement later
            // @NOTE: Since we assume Play Games will report the progress reliably on success,
            // we don't need to track unsent progress or attempts to sync data
            achievement.CurrentProgress = (int)new_amount;
            // Kept equal to CurrentProgress so post_data does not send the same progress again.
            achievement.UnsentProgress = (int)new_amount;
            m_achievements[achievement_id] = achievement;
        }
    }

    public override void complete_achievement(string achievement_name, float target_amount, bool send_immediate)
    {
        if (!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        Achievement achievement;
        if (!m_achievements.TryGetValue(achievement_name, out achievement))
        {
            return;
        }

        achievement.TargetAmount = (int)target_amount;

        if (!send_immediate)
        {
            achievement.UnsentProgress = (int)target_amount;
            return;
        }

        //Setting 100% unlocks the achievement!
        PlayGamesPlatform.Instance.ReportProgress(achievement.AchievementId, 100.0D, on_report_progress);

        //Update progress - needed to detect a complete achievement later
        achievement.CurrentProgress = (int)target_amount;
        achievement.UnsentProgress = (int)target_amount;
        m_achievements[achievement_name] = achievement;
    }

    public override void show_achievements()
    {
        if (!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public override void post_data()
    {
        if (!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        //This code is here to make sure changed achievements are
        //posted to the server
        foreach (var achievement_pair in new List<KeyValuePair<string, Achievement>>(m_achievements))
        {
            Achievement achievement = achievement_pair.Value;

            // Only achievements with pending progress are sent. A pending amount at or above the
            // target completes the achievement, and anything lower is sent as an increment.
            if (achievement.UnsentProgress != achievement.CurrentProgress)
            {
                if (achievement.UnsentProgress >= achievement.TargetAmount)
                {
                    complete_achievement(achievement_pair.Key, achievement.TargetAmount, true);
                }
                else
                {
                    update_achievement_progress(achievement_pair.Key, achievement.TargetAmount, achievement.UnsentProgress, true);
                }
            }

            int current_progress = 0;
            // Afterwards progress is reloaded from the server for every achievement, pending or
            // not.
            current_progress = PlayGamesPlatform.Instance.get_current_progress(achievement.AchievementId);
            achievement_pair.Value.load_progress(current_progress);
        }
    }

    public override void refresh_data()
    {
        if (!GCGooglePlayGamesManager.Instance.IsLoggedIn)
            return;

        foreach (var achievement_pair in m_achievements)
        {
            int current_progress = 0;
            current_progress = PlayGamesPlatform.Instance.get_current_progress(achievement_pair.Value.AchievementId);
            achievement_pair.Value.load_progress(current_progress);            
        }
    }

    private void on_report_progress(bool success)
    {
    }
    
    /// <summary>
    /// Since Google Play Games keeps the player's data still on the server when using an emulator,
    /// this isn't needed yet, but it is kept so that all platforms share this method
    /// </summary>
    public static void DEBUG_reset_all_achievements()
    {
        
    }

    /// <summary>
    /// Class that locally represents a google play games achievement
    /// </summary>
    private class Achievement
    {
        public Achievement(string achievement_id)
        {
            AchievementId = achievement_id;
        }

        //Google play id for the achievement
        public string AchievementId { get; private set; }
        /// <summary>
        /// Becomes true only through load_progress and never goes back to false.
        /// </summary>
        public bool Loaded { get; private set; }

        // Achievement progress that has yet to post to Google Play yet
        public int UnsentProgress { get; set; }

        // Current achievement progress
        public int CurrentProgress { get; set; }

        // Target progress to unlock this achievement
        public int TargetAmount { get; set; }

        public void load_progress(int amount)
        {
            this.CurrentProgress = amount;
            this.Loaded = true;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using UnityEngine;

using CyleBex;

/// <summary>
/// Keeps achievements in a static list, saves each one to PlayerPrefs under its own key, and sends
/// progress to every configured adapter.
/// </summary>
public class AchievementsManager : Singleton<AchievementsManager>
{
    #region Constants
    //////////////////////////////////////
    ////////////Save Constants////////////
    //////////////////////////////////////
    private const string ACHIEVEMENTS_IDS_SAVE_KEY = "AchievementsManager::AchievementIDs";
    /// <summary>
    /// Each achievement is saved under this prefix plus its identifier. The identifier list is
    /// saved separately so loading knows which keys to read.
    /// </summary>
    private const string ACHIEVEMENT_SAVE_KEY_PREFIX = "AchievementsManager::AchievementData:";

    private const string ACHIEVEMENT_DATA_IDENTIFIER_KEY = "identifier";
    private const string ACHIEVEMENT_DATA_CURRENT_AMOUNT_KEY = "current_amount";
    private const string ACHIEVEMENT_DATA_TARGET_AMOUNT_KEY = "target_amount";
    private const string ACHIEVEMENT_DATA_DISPLAY_NAME_KEY = "display_name";
    private const string ACHIEVEMENT_DATA_DESCRIPTION_KEY = "description";
    private const string ACHIEVEMENT_DATA_HIDDEN_KEY = "is_hidden";
    private const string ACHIEVEMENT_DATA_HAS_CLAIMED_KEY = "has_claimed";
    private const string ACHIEVEMENT_DATA_ADDITIONAL_DATA_KEY = "additional_data"; 
    #endregion

    #region Static Variables
    /// <summary>
    /// Invoked when the amount of progress of an Achievement is changed through a call
    /// in game code.
    /// </summary>
    public static Action<AchievementBase, float> on_achievement_updated_event;

    /// <summary>
    /// Event invoked whenever an achievement completes through a call
    /// in game code.
    /// </summary>
    public static Action<AchievementBase> on_achievement_completed_event;

    /// <summary>
    /// Invoked when progress for an achievement is recevied from the associated adapter.
    /// </summary>
    public static Action<string, List<AchievementBase>> on_achievement_progress_received_event;

    #endregion

    /// <summary>
    /// The list of all achievements currently in use.
    /// </summary>
    static List<Achievement> s_achievements = new List<Achievement>();

    /// <summary>
    /// A collection of all currently active adapters.
    /// </summary>
    static ReadOnlyCollection<AchievementsAdapterBase> s_achievements_adapters = null;

    /// <summary>
    /// The adapter that receives achievement progress from the achievement 'store'
    /// </summary>
    static AchievementsAdapterBase s_achievement_receiver = null;

    /// <summary>
    /// A value indicating whether the <see cref="AchievementsManager"/> is initialized.
    /// Prevents re-initialization.
    /// </summary>
    static bool s_is_initialized = false;

    #region Public Methods
    /// <summary>
    /// Intializes the achievements manager.
    /// Loads in Achievement data and starts a receiving adapter's requests for data from the app stores/
    /// </summary>
    /// <param name="receiver_adapter_name">
    /// Name of the adapter to assign as the receiver of achievement progress. No receiver is assigned when empty.
    /// </param>
    public void initialize(string receiver_adapter_name = "")
    {
        if (s_is_initialized)
        {
            return;
        }

        // The flag is set before loading, so a repeated call returns at once even if a later step
        // throws.
        s_is_initialized = true;

        // Loaded before adapters are fetched so stored progress exists when a receiver starts
        // reporting.
        load_data();

        s_achievements_adapters = AchievementsAdapterConfig.AchievementsAdapters;

        if (!string.IsNullOrEmpty(receiver_adapter_name))
        {
            // Must follow fetching the adapters, because the receiver setup returns early while
            // the adapter list is null.
            set_achievement_data_receiver_adapter(receiver_adapter_name);
        }

        foreach (IAchievementsAdapter adapter in s_achievements_adapters)
        {
            adapter.init();
        }
    }

    public void set_achievement_data_receiver_adapter(string receiver_adapter_name)
    {
        if (s_achievements_adapters == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(receiver_adapter_name))
        {
            return;
        }

        // Selecting the current receiver again does nothing, so the listener is never subscribed
        // twice.
        if (s_achievement_receiver != null && s_achievement_receiver.AdapterName == receiver_adapter_name)
        {
            return;
        }

        AchievementsAdapterBase achievement_adapter = s_achievements_adapters.FirstOrDefault(x => x.AdapterName == receiver_adapter_name);

        // An unknown name leaves any existing receiver in place.
        if( achievement_adapter == null )
        {
            return;
        }

        // The old receiver is unsubscribed first, so only the new one reaches the listener.
        if ( s_achievement_receiver != null )
        {
            s_achievement_receiver.OnAchievementProgressReceivedEvent -= on_achievement_progress_received_listener;
        }

        s_achievement_receiver = achievement_adapter;
        s_achievement_receiver.OnAchievementProgressReceivedEvent += on_achievement_progress_received_listener;
    }

    /// <summary>
    /// Adds an achievement for identification through the achievement platform.
    /// Use the identifier you receive with get_achievement() message achievement related updates.
    /// </summary>
    /// <param name="id">Identifier/name of the achievement to use when unlocking on adapter platform or for update with the AchievementsManager.</param>
    /// <param name="target_amount">Target amount.</param>
    /// <param name="display_name">Display name.</param>
    /// <param name="send_immediate">If set to <c>true</c> achievement is send immediate to adapter platforms.</param>
    public void add_achievement(string id,
                                int target_amount,
                                string display_name = "",
                                bool send_immediate = true)
    {
        // This overload passes the caller's send_immediate value through.
        add_achievement(id, (float)target_amount, display_name, send_immediate);
    }

    /// <summary>
    /// Adds an achievement for identification through the achievement platform.
    /// Use the identifier you receive with get_achievement() message achievement related updates.
    /// </summary>
    /// <param name="id">Identifier/name of the achievement to use when unlocking on adapter platform or for update with the AchievementsManager.</param>
    /// <param name="target_amount">Target amount.</param>
    /// <param name="display_name">Display name.</param>
    /// <param name="send_immediate">If set to <c>true</c> achievement is send immediate.</param>
    public void add_achievement(string id,
                                float target_amount,
                                string display_name = "",
                                bool send_immediate = true)
    {
        add_achievement(id, target_amount, 0, display_name, send_immediate);
    }

    /// <summary>
    /// Adds an achievement for identification through the achievement platform.
    /// Use the identifier you receive with get_achievement() message achievement related updates.
    /// </summary>
    /// <param name="id">Identifier/name of the achievement to use when unlocking on adapter platform or for update with the AchievementsManager.</param>
    /// <param name="target_amount">Target amount.</param>
    /// <param name="initial_amount">Initial amount of target completed</param>
    /// <param name="display_name">Display name.</param>
    /// <param name="send_immediate">If set to <c>true</c> achievement is send immediate.</param>
    public void add_achievement(string id,
                                int target_amount,
                                int initial_amount,
                                string display_name = "",
                                bool send_immediate = true)
    {
        add_achievement(id, (float)target_amount, (float)initial_amount, display_name, send_immediate);
    }

    /// <summary>
    /// Adds an achievement for identification through the achievement platform.
    /// Use the identifier you receive with get_achievement() message achievement related updates.
    /// </summary>
    /// <param name="id">Identifier/name of the achievement to use when unlocking on adapter platform or for update with the AchievementsManager.</param>
    /// <param name="target_amount">Target amount.</param>
    /// <param name="initial_amount">Initial amount of target completed</param>
    /// <param name="display_name">Display name.</param>
    /// <param name="send_immediate">If set to <c>true</c> achievement is send immediate.</param>
    public void add_achievement(string id,
                                float target_amount,
                                float initial_amount,
                                string display_name = "",
                                bool send_immediate = true)
    {
        // Identifiers are unique. Adding an existing id never changes its target or name and only
        // moves its progress when the initial amount differs.
        Achievement achievement = s_achievements.Find(x => x.Identifier == id);

        if (achievement != null)
        {
            if( achievement.CurrentAmount != initial_amount )
            {
                update_progress(id, initial_amount, send_immediate);
            }
            return;
        }

        // An empty display name falls back to the identifier.
        achievement = new Achievement(id,
                               target_amount,
                               initial_amount,
                               string.IsNullOrEmpty(display_name) ? id : display_name);

        s_achievements.Add(achievement);
        // The identifier list is saved right away, even when the achievement data itself is not.
        save_achievement_identifiers();

        // An achievement created at or above its target is completed at once.
        if (achievement.HasCompleted )
        {
            complete_achievement(achievement, send_immediate);
        }
        else if( send_immediate ) {
            save_achievement(achievement);
        }
    }

    /// <summary>
    /// Completes an achievement. No identifier validation is done.
    /// </summary>
    /// <param name="id">Identifier of the achievement.</param>
    /// <param name="send_immediate">If set to <c>true</c> send immediate to adapter platforms.</param>
    public void complete_achievement(string id , bool send_immediate = true)
    {
        Achievement achievement = s_achievements.Find(x => x.Identifier == id);

        if (achievement == null)
        {
            return;
        }

        complete_achievement(achievement, send_immediate);
    }

    /// <summary>
    /// Completes an achievement. No identifier validation is done.
    /// </summary>
    /// <param name="achievement">The achievement to complete.</param>
    /// <param name="send_immediate">If set to <c>true</c> send immediate to adapter platforms.</param>
    private void complete_achievement(Achievement achievement, bool send_immediate = true)
    {
        achievement.update_current_amount(achievement.TargetAmount);

        // Hidden achievements are not reported to adapters but still raise the completion event
        // and are saved.
        if(!achievement.IsHidden) {
            foreach (IAchievementsAdapter adapter in s_achievements_adapters)
            {
                adapter.complete_achievement( achievement.Identifier, achievement.TargetAmount, send_immediate);
            }
        }

        if (on_achievement_completed_event != null)
        {
            // Listeners get a copy, so they cannot change stored progress.
            on_achievement_completed_event(new Achievement(achievement));
        }

        if (send_immediate)
        {
            save_achievement(achievement);
        }
    }

    /// <summary>
    /// Updates an achievement progress. No identifier validation is done.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="new_amount">New amount to achieve with achievement.</param>
    /// <param name="send_immediate">If set to <c>true</c> sends updated progress to adpater platforms.</param>
    public void update_progress(string id, int new_amount, bool send_immediate = true)
    {
        update_progress(id, (float)new_amount, send_immediate);
    }

    /// <summary>
    /// Updates an achievement progress. No identifier validation is done.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="new_amount">New amount to achieve with achievement.</param>
    /// <param name="send_immediate">If set to <c>true</c> sends updated progress to adpater platforms.</param>
    public void update_progress(string id, float new_amount, bool send_immediate = true)
    {
        Achievement achievement = s_achievements.Find(x => x.Identifier == id);

        if (achievement == null)
        {
            return;
        }

        // Clamps to the target and raises the update event before adapters are told, so adapters
        // receive the clamped amount.
        achievement.update_current_amount(new_amount);

        if (!achievement.IsHidden)
        {
            foreach (IAchievementsAdapter adapter in s_achievements_adapters)
            {
                adapter.update_achievement_progress(achievement.Identifier,
                                                    achievement.TargetAmount,
                                                    achievement.CurrentAmount,
                                                    send_immediate);
            }
        }

        // Without send_immediate, the change stays in memory until post_data saves all
        // achievements.
        if( send_immediate )
        {
            save_achievement(achievement);
        }
    }


    /// <summary>
    /// Data post called on receiving adapter will send updates not yet sent to Achievement stores.
    /// </summary>
    /// <param name="adapter_name">Name of adapter to force send those updates to. If null or empty
    /// all adapters are signaled to flush achievement updates</param>
    public void post_data(string adapter_name = "")
    {
        if( string.IsNullOrEmpty(adapter_name) )
        {
            foreach (IAchievementsAdapter adapter in s_achievements_adapters)
            {
                adapter.post_data();
            }
        }
        else
        {
            IAchievementsAdapter adapter = s_achievements_adapters.FirstOrDefault(x => x.AdapterName == adapter_name);

            if ( adapter != null )
            {
                adapter.post_data();
            }
        }

        // Saves every achievement, whichever adapters were flushed.
        save_data(s_achievements);
    }

    /// <summary>
    /// Refresh the achievements info kept in local memory with the most recent achievements
    /// information from the achievement store the receiving adapter is connected to.
    /// </summary>
    public void refresh_data()
    {
        if (s_achievement_receiver != null)
        {
            s_achievement_receiver.refresh_data();
        }
    }

    /// <summary>
    /// Returns a copy of an Achievement frozen in time with the achievement data
    /// supplied by the adapter with the specified identifier. Returns null if the
    /// identifier not recognized.
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Returns a copy of the achievement with the specified identifier</returns>
    public AchievementBase get_current_achievement_status(string id)
    {
        Achievement achievement = s_achievements.Find(x => x.Identifier == id);

        if (achievement == null)
        {
            return null;
        }

        return new Achievement(achievement);
    }

    /// <summary>
    /// Returns a copy of every Achievement frozen in time with the achievement data
    /// supplied by the adapter.
    /// </summary>
    /// <returns>Returns a copy of every achievement</returns>
    public List<AchievementBase> get_current_achievement_status()
    {
        // Each entry is copied, so the list is a snapshot.
        return new List<AchievementBase>(s_achievements.Select(x => new Achievement(x)));
    }

    /// <summary>
    /// Checks if whether or not an achievement has been completed.
    /// </summary>
    /// <returns>Returns if the Achievement has current amount greater than or equal to the target amount</returns>
    public bool is_achievement_completed(string id)
    {
        Achievement achievement = s_achievements.Find(x => x.Identifier == id);

        if (achievement == null)
        {
            return false;
        }

        return achievement.HasCompleted;
    }

    /// <summary>
    /// Request to show achievements UI from the provided adapter name
    /// </summary>
    /// <param name="adapter_name">Name of adapter to request UI from</param>
    public void show_achievements(string adapter_name)
    {
        AchievementsAdapterBase adapter = s_achievements_adapters.ToList().Find(x => x.AdapterName == adapter_name);

        if ( adapter == null )
        {
            return;
        }

        adapter.show_achievements();
    }
    #endregion

    /////////////////////////
    ////Private Functions////
    /////////////////////////
    void on_achievement_progress_received_listener(List<AchievementBase> updated_achievements)
    {
        List<AchievementBase> updated_progress = new List<AchievementBase>();

        foreach (AchievementBase achievement in updated_achievements)
        {
            if(!achievement.IsHidden)
            {
                foreach (IAchievementsAdapter adapter in s_achievements_adapters)
                {
                    // Progress goes to every adapter except the receiver it came from.
                    // send_immediate is false, so those adapters are not asked to send at once.
                    if(adapter.AdapterName != s_achievement_receiver.AdapterName )
                    {
                        adapter.update_achievement_progress(achievement.Identifier,
                                                            achievement.TargetAmount,
                                                            achievement.CurrentAmount,
                                                            false);
                    }
                }
            }

            Achievement saved_achievement = s_achievements.Find(x => x.Identifier == achievement.Identifier);

            if (saved_achievement != null)
            {
                // Only amount, hidden and claimed state count as changes; a different target or
                // description alone is ignored.
                if( saved_achievement.CurrentAmount == achievement.CurrentAmount
                    && saved_achievement.IsHidden == achievement.IsHidden
                    && saved_achievement.HasClaimed == achievement.HasClaimed)
                { 
                    continue;
                }

                // Listeners receive the incoming object, not the stored one.
                updated_progress.Add(achievement);
                saved_achievement.update_from_achievement(achievement);

            }
            else { 
                // Achievements known only to the store are adopted and saved.
                saved_achievement = new Achievement(achievement);
                updated_progress.Add(achievement);
                s_achievements.Add(saved_achievement);
            }
            save_achievement(saved_achievement);

        }

        // Rewritten once after the loop to include newly adopted identifiers.
        save_achievement_identifiers();

        if (updated_progress.Count > 0 && on_achievement_progress_received_event != null)
        {
            on_achievement_progress_received_event(s_achievement_receiver.AdapterName, updated_progress);
        }
    }

    private void save_achievement_identifiers()
    {
        List<string> achievement_ids = s_achievements.Select(x => x.Identifier).ToList();
        // Stores only identifiers; each achievement's data lives under its own key.
        PlayerPrefs.SetString(ACHIEVEMENTS_IDS_SAVE_KEY, achievement_ids.to_json());
    }

    private void save_data( List<Achievement> achievements )
    {
        foreach( Achievement achievement in achievements )
        {
            save_achievement( achievement);
        }
    }

    /// <summary>
    /// Saves to local memory which achievements have completed and which have
    /// items which have not been awarded.
    /// </summary>
    /// <param name="achievement">Aachievement to save</param>
    private void save_achievement( Achievement achievement)
    {
        Dictionary<string, object> achievement_to_save = new Dictionary<string, object>();

        achievement_to_save[ACHIEVEMENT_DATA_IDENTIFIER_KEY] = achievement.Identifier;
        achievement_to_save[ACHIEVEMENT_DATA_CURRENT_AMOUNT_KEY] = achievement.CurrentAmount;
        achievement_to_save[ACHIEVEMENT_DATA_TARGET_AMOUNT_KEY] = achievement.TargetAmount;
        achievement_to_save[ACHIEVEMENT_DATA_DISPLAY_NAME_KEY] = achievement.DisplayName;
        achievement_to_save[ACHIEVEMENT_DATA_DESCRIPTION_KEY] = achievement.Description;
        achievement_to_save[ACHIEVEMENT_DATA_HIDDEN_KEY] = achievement.IsHidden;
        achievement_to_save[ACHIEVEMENT_DATA_HAS_CLAIMED_KEY] = achievement.HasClaimed;
        achievement_to_save[ACHIEVEMENT_DATA_ADDITIONAL_DATA_KEY] = achievement.AdditionalData;

        PlayerPrefs.SetString(ACHIEVEMENT_SAVE_KEY_PREFIX + achievement.Identifier, achievement_to_save.to_json());
    }

    public void clear_achievements ()
    {
        // Clears memory and the identifier list. Per-achievement keys stay in PlayerPrefs but are
        // no longer loaded, because loading reads only listed identifiers.
        s_achievements = new List<Achievement>();
        save_achievement_identifiers();
    }

    private void load_data()
    {
        string saved_ids = string.Empty;

        saved_ids = PlayerPrefs.GetString(ACHIEVEMENTS_IDS_SAVE_KEY, string.Empty);

        if( string.IsNullOrEmpty( saved_ids ) )
        {
            return;
        }

        ArrayList sender_ids = saved_ids.array_list_from_json();

        foreach ( object id in sender_ids )
        {
            // Entries that are not strings, or are empty, are skipped.
            string identifier = id as string;

            if (string.IsNullOrEmpty(identifier))
            {
                continue;
            }

            string achievement_info = string.Empty;
            achievement_info = PlayerPrefs.GetString(ACHIEVEMENT_SAVE_KEY_PREFIX + identifier, string.Empty);

            if (string.IsNullOrEmpty(achievement_info))
            {
                continue;
            }

            // Duplicate identifiers in the saved list are loaded only once.
            if ( s_achievements.Find(x => x.Identifier == identifier) != null )
            {
                continue;
            }

            // A parse failure for one entry is caught so the remaining entries still load.
            try
            {
                Dictionary<string, object> achievement_dict = achievement_info.dictionary_from_json();

                object loaded_value;

                float current_amount = 0;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_CURRENT_AMOUNT_KEY, out loaded_value))
                {
                    // Only a double is accepted; any other type leaves the amount at 0.
                    if (loaded_value is double)
                    {
                        current_amount = (float)((double)loaded_value);
                    }
                }

                float target_amount;

                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_TARGET_AMOUNT_KEY, out loaded_value))
                {
                    if (loaded_value is double)
                    {
                        target_amount = (float)((double)loaded_value);

                        // A missing, non-numeric or non-positive target drops the entry, so loaded
                        // achievements never divide by a zero target in PercentComplete.
                        if (target_amount <= 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                string display_name = string.Empty;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_DISPLAY_NAME_KEY, out loaded_value))
                {
                    // as string yields null for non-string values, so these fields can end up null
                    // rather than empty.
                    display_name = loaded_value as string;
                }

                string description = string.Empty;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_DESCRIPTION_KEY, out loaded_value))
                {
                    description = loaded_value as string;
                }

                bool hidden = false;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_HIDDEN_KEY, out loaded_value))
                {
                    if(loaded_value is bool)
                    {
                        hidden = (bool)loaded_value;
                    }
                }

                bool has_claimed = false;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_HAS_CLAIMED_KEY, out loaded_value))
                {
                    if (loaded_value is bool)
                    {
                        has_claimed = (bool)loaded_value;
                    }
                }

                string additional_data = string.Empty;
                if (achievement_dict.TryGetValue(ACHIEVEMENT_DATA_ADDITIONAL_DATA_KEY, out loaded_value))
                {
                    additional_data = loaded_value as string;
                }

                s_achievements.Add(new Achievement(identifier, target_amount, current_amount, display_name, description, hidden, has_claimed, additional_data));
            }
            catch (Exception)
            {
            }
        }
    }
}

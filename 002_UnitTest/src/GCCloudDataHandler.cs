using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Custom wrapper around the cloud player data system.
/// </summary>
public static class GCCloudDataHandler
{
    public enum UserDataTypes
    {
        TotalLevelsComplete,
        LevelHighScores,
        LastPlayedTime,
        TotalAppRequestsSent,
        RecentAppRequestsSent,
        TotalAppRequestsAccepted,
        RecentAppRequestsAccepted,
        FriendsInvited
    }

    /// <summary>
    /// Only one load and one post may be in flight at a time; extra posts wait in
    /// s_data_post_queue.
    /// </summary>
    private static bool s_get_process_busy = false;
    private static bool s_post_process_busy = false;
    private static Dictionary<string, object> s_data = null;
    private static Queue<PostUserData> s_data_post_queue = new Queue<PostUserData>();
    /// <summary>
    /// Names, not enum values, are stored because they are sent to the server and used as keys in
    /// the returned user dictionaries.
    /// </summary>
    private static List<string> s_requested_data_type_names = new List<string>();
    /// <summary>
    /// Shared owner for the retry coroutines started through CoroutineManager.
    /// </summary>
    private static readonly object s_coroutine_object = new object();
    private static bool s_data_is_loading = false;

    public const string USER_DATA_KEY = "UserData";
    public const string GAME_DATA_KEY = "GameData";
    private const int RETRY_DELAY_SECONDS = 5;
    /// <summary>
    /// With AttemptCount checked as greater than MaxRetries, a load gets the first try plus 3
    /// retries, 4 sends in total, each retry 5 seconds apart.
    /// </summary>
    private const int MAX_LOAD_RETRIES = 3;

    private static event Action<string> on_data_load_failed_event = null;
    /// <summary>
    /// Params: Reason for failure
    /// </summary>
    public static event Action<string> OnDataLoadFailedEvent {add { on_data_load_failed_event += value; } remove{ on_data_load_failed_event -= value;} }

    private static event Action on_data_load_success_event = null;
    /// <summary>
    /// A late subscriber is invoked at once if data is already loaded, so it never misses a
    /// completed load.
    /// </summary>
    public static event Action OnDataLoadedEvent
    {
        add
        {
            on_data_load_success_event += value;
            if (DataLoaded)
            {
                value.Invoke();
            }
        }
        remove
        {
            on_data_load_success_event -= value;
        }
    }

    private static event Action<string> on_data_post_failed_event = null;
    public static event Action<string> OnDataPostFailedEvent { add { on_data_post_failed_event += value; } remove { on_data_post_failed_event -= value; } }

    private static event Action on_data_post_success_event = null;
    public static event Action OnDataPostSucceededEvent { add { on_data_post_success_event += value; } remove { on_data_post_success_event -= value; } }

    public static bool DataLoaded
    {
        get;
        private set;
    }

    /// <summary>
    /// Also true while posts wait offline, so callers can tell that unsent data remains.
    /// </summary>
    public static bool IsPostProcessBusy
    {
        get
        {
            return s_post_process_busy || s_data_post_queue.Count > 0;
        }
    }

    private static event Action<string> on_clear_user_data_failed_event = null;
    public static event Action<string> OnClearUserDataFailedEvent { add { on_clear_user_data_failed_event += value; } remove { on_clear_user_data_failed_event -= value; } }

    private static event Action on_clear_user_data_success_event = null;
    public static event Action OnClearUserDataSucceededEvent { add { on_clear_user_data_success_event += value; } remove { on_clear_user_data_success_event -= value; } }



    /// <summary>
    /// Call this before using the cloud data handling. It registers for network connection changes
    /// so queued posts can be sent. Once you add data types you can begin loading.
    /// </summary>
    public static void initialize(string advertiser_id)
    {
        NetworkStateManager.OnConnectedEvent += on_network_connected_changed_listener;
    }

    /// <summary>
    /// Add data types that are required by the local application in order to make it easier on the server.
    /// This function is NOT thread safe, only call from Main durring a Monobehavior function or a manual coroutine. Do not use in 
    /// subroutines if possible.
    /// </summary>
    public static void add_requested_user_data_types(IEnumerable<UserDataTypes> data_types)
    {
        if (data_types == null)
        {
            return;
        }

        if (!data_types.Any())
        {
            return;
        }

        foreach (UserDataTypes type_value in data_types)
        {
            if (!s_requested_data_type_names.Contains(type_value.ToString()))
            {
                s_requested_data_type_names.Add(type_value.ToString());
            }
        }
    }

    public static void remove_requested_user_data_types(IEnumerable<UserDataTypes> data_types)
    {
        if (data_types == null)
        {
            return;
        }

        if (!data_types.Any())
        {
            return;
        }

        foreach (UserDataTypes type_value in data_types)
        {
            if (s_requested_data_type_names.Contains(type_value.ToString()))
            {
                s_requested_data_type_names.Remove(type_value.ToString());
            }
        }
    }

    /// <summary>
    /// Load player data based on the requested Datatypes and player ids
    /// </summary>
    public static void load_data(string main_user_id, Dictionary<string, string> secondary_user_ids, List<string> friend_ids)
    {
        // Cleared before the busy check, so even a rejected load makes get_all_data return null
        // until a later load succeeds.
        DataLoaded = false;

        if( s_get_process_busy )
        {
            invoke_load_data_failed_event("System currently busy");
            return;
        }

        if( !NetworkStateManager.isConnected )
        {
            invoke_load_data_failed_event("No internet");
            return;
        }

        if( string.IsNullOrEmpty(main_user_id))
        {
            invoke_load_data_failed_event("Main user id was missing");
            return;
        }

        // A null friend list is allowed; only empty entries inside it are rejected, matching
        // GetData's own check.
        if( friend_ids != null )
        {
            foreach (string id in friend_ids)
            {
                if (string.IsNullOrEmpty(id))
                {
                    invoke_load_data_failed_event("User id array was invalid");
                    return;
                }
            }
        }

        // Set before construction so the callback's reset pairs with it; if the constructor throws
        // ArgumentException the catch clears the flag so later loads are not refused.
        s_get_process_busy = true;
        s_data_is_loading = true;

        try
        {
            GetData get_request = new GetData(main_user_id, secondary_user_ids, friend_ids, s_requested_data_type_names);
            get_request.on_call_finished_event += on_load_data_finished_listener;
            get_request.MaxRetries = MAX_LOAD_RETRIES;
            get_request.send();
        }
        catch( ArgumentException exception )
        {
            s_get_process_busy = false;
            invoke_load_data_failed_event(exception.Message);
        }
    }

    /// <summary>
    /// Do things to load data in a way that emulates genuine cloud player data request so that consumers can develop without
    /// actual data side processing being done. 
    /// </summary>
    public static void load_fake_data(int num_users, int max_num_levels, int max_friends, int max_app_request_num)
    {
        s_data = generate_test_data(num_users, max_num_levels, max_friends, max_app_request_num);
        invoke_load_data_success_event();
    }

    private static Dictionary<string, object> generate_test_data(int num_users, int max_num_levels, int max_friends, int max_app_request_num)
    {
        Dictionary<string, object> root_dict = new Dictionary<string, object>();
        Dictionary<string, object> user_dict = new Dictionary<string, object>();

        string[] ids = new string[num_users];
        // Initialize users
        for (int i = 0; i < ids.Length; ++i)
        {
            ids[i] = "GCTestUser_" + i;
        }

        foreach( string id in ids )
        {
            Dictionary<string, object> user_data = new Dictionary<string, object>();
            // Last played

            user_data.Add(UserDataTypes.LastPlayedTime.ToString(), DateTimeUtilities.get_epoch_utc_timestamp_double() - UnityEngine.Random.Range(0, 12960000));

            // App request stuff
            int recently_accepted_num = UnityEngine.Random.Range(0, max_app_request_num);
            user_data.Add(UserDataTypes.RecentAppRequestsAccepted.ToString(), recently_accepted_num);
            // Range(min, max) with ints excludes max, so totals fall in [recent, max-1]; if
            // max_app_request_num is 0 the values come out 0.
            user_data.Add(UserDataTypes.TotalAppRequestsAccepted.ToString(), UnityEngine.Random.Range(recently_accepted_num, max_app_request_num));

            recently_accepted_num = UnityEngine.Random.Range(0, max_app_request_num);
            // Sent values reuse the variable but reverse the pairing: here the recent count is
            // drawn at or above the total.
            user_data.Add(UserDataTypes.TotalAppRequestsSent.ToString(), recently_accepted_num);
            user_data.Add(UserDataTypes.RecentAppRequestsSent.ToString(), UnityEngine.Random.Range(recently_accepted_num, max_app_request_num));

            // Invited friends
            List<object> friends = new List<object>();
            // Needs num_friends below num_users; otherwise the while loop cannot find an unused id
            // and never ends.
            int num_friends = UnityEngine.Random.Range(0, max_friends);
            for (int j = 0; j < num_friends; j++)
            {
                int index = UnityEngine.Random.Range(0, ids.Length);
                while (friends.Contains(ids[index]) || ids[index] == id)
                {
                    index = UnityEngine.Random.Range(0, ids.Length);
                }
                friends.Add(ids[index]);
            }
            user_data.Add(UserDataTypes.FriendsInvited.ToString(), friends);

            // Level info
            Dictionary<string, object> level_scores = new Dictionary<string, object>();
            int levels_complete = UnityEngine.Random.Range(0, max_num_levels);
            // Level ids are drawn from 1.5 times the level cap so completed levels are spread out.
            // For example, a cap of 10 gives ids 0 to 14 with at most 9 complete, so the
            // unique-index loop always ends.
            int max_levels = (int)(max_num_levels * 1.5f);
            List<object> used_indices = new List<object>();
            for (int i = 0; i < levels_complete; i++)
            {
                int index = UnityEngine.Random.Range(0, max_levels);
                while (used_indices.Contains(index))
                {
                    index = UnityEngine.Random.Range(0, max_levels);
                }
                used_indices.Add(index);
                // Scores run from 1 to 4999 because the int Range excludes its upper bound.
                level_scores.Add("level_id_" + index, UnityEngine.Random.Range(1, 5000));
            }

            user_data.Add(UserDataTypes.TotalLevelsComplete.ToString(), levels_complete);
            user_data.Add(UserDataTypes.LevelHighScores.ToString(), level_scores);

            user_dict.Add(id, user_data);
        }

        root_dict.Add(USER_DATA_KEY, user_dict);

        return root_dict;
    }

    /// <summary>
    /// Callback function for a get data processs to update the dictionary containing player data
    /// </summary>
    private static void on_load_data_finished_listener(GCServerRelay obj)
    {
        // Cleared before any check so a later load_data call is not refused, even while a retry
        // coroutine is still pending.
        s_get_process_busy = false;

        GetData data_get_form = obj as GetData;
        if( data_get_form == null)
        {
            invoke_load_data_failed_event("GetData not received from server");
            return;
        }

        if (data_get_form.ServerCode != UserDataRelay.VerificationCodes.Success)
        {
            // Retries resend the same GetData, whose send increments AttemptCount; failure is
            // reported once attempts exceed MaxRetries.
            if (data_get_form.AttemptCount > data_get_form.MaxRetries)
            {
                invoke_load_data_failed_event(((int)data_get_form.ServerCode) + ":" + data_get_form.ServerCode);
            }
            else if (!CoroutineManager.Instance.start_coroutine(s_coroutine_object, "gcclouddatahandler_load_data_retry_coroutine_" + DateTime.UtcNow.ToLongTimeString(),
                retry_data_load(data_get_form)))
            {
                invoke_load_data_failed_event(((int)data_get_form.ServerCode) + ":" + data_get_form.ServerCode);
            }
            return;
        }

        // A success without returned data keeps the earlier s_data but still marks the data as
        // loaded.
        if (data_get_form.ReturnedData != null)
        {
            s_data = data_get_form.ReturnedData;
        }
        invoke_load_data_success_event();
    }

    private static IEnumerator retry_data_load(GetData get_form)
    {
        if (get_form == null)
        {
            invoke_load_data_failed_event("Retry failed with invalid data_form");
            yield break;
        }

        // The resend reuses the existing finished-event subscription, so its result comes back
        // through on_load_data_finished_listener.
        yield return new WaitForSeconds(RETRY_DELAY_SECONDS);

        get_form.send();
    }

    private static void invoke_load_data_success_event()
    {
        DataLoaded = true;
        s_data_is_loading = false;
        if (on_data_load_success_event != null)
        {
            on_data_load_success_event.Invoke();
        }
    }

    private static void invoke_load_data_failed_event(string error)
    {
        s_data_is_loading = false;
        if (on_data_load_failed_event != null)
        {
            on_data_load_failed_event.Invoke(error);
        }
    }



    /// <summary>
    /// Post the passed in user data and ID so that it is stored on the cloud under the user ID.
    /// </summary>
    public static void post_user_data(PostUserData post_form)
    {
        if( post_form == null )
        {
            invoke_post_player_data_failed_event("Post was empty");
            return;
        }

        if( string.IsNullOrEmpty(post_form.PlayerId))
        {
            invoke_post_player_data_failed_event("Data Post had no user id");
            return;
        }

        if( post_form.UserData == null )
        {
            invoke_post_player_data_failed_event("Post had no data");
            return;
        }


        if( !NetworkStateManager.isConnected)
        {
            s_data_post_queue.Enqueue(post_form);
            return;
        }

        if( s_post_process_busy )
        {
            s_data_post_queue.Enqueue(post_form);
            return;
        }

        start_data_post(post_form);
    }

    private static void start_data_post( PostUserData post )
    {
        // Each send adds the listener once; a retry resends the same object without resubscribing,
        // so the callback fires once per attempt.
        s_post_process_busy = true;
        post.on_call_finished_event += on_post_player_data_finished_listener;
        post.send();
    }

    private static void on_post_player_data_finished_listener( GCServerRelay obj  )
    {
        PostUserData post_form = obj as PostUserData;

        if( post_form == null )
        {
            invoke_post_player_data_failed_event("PostUserData not received from server");
            return;
        }

        if (post_form.ServerCode == UserDataRelay.VerificationCodes.Success)
        {
            invoke_post_player_data_success_event();
        }
        else if( post_form.AttemptCount <= post_form.MaxRetries)
        {
            if (CoroutineManager.Instance.start_coroutine(s_coroutine_object, "gcclouddatahandler_post_data_retry_coroutine_" + DateTime.UtcNow.ToLongTimeString(),
                retry_data_post(post_form)))
            {
                // Returns with busy still set so queued posts wait until this retry finishes.
                return;
            }
            invoke_post_player_data_failed_event(((int)post_form.ServerCode) + ":" + post_form.ServerCode);
        }
        else
        {
            invoke_post_player_data_failed_event(((int)post_form.ServerCode) + ":" + post_form.ServerCode);
        }

        // Drains the queue one post at a time from each completion callback, so busy stays true
        // until the queue is empty.
        if (s_data_post_queue.Count > 0)
        {
            start_data_post(s_data_post_queue.Dequeue());
        }
        else
        {
            s_post_process_busy = false;
        }
    }

    private static IEnumerator retry_data_post(PostUserData post_form)
    {
        if (post_form == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(RETRY_DELAY_SECONDS);
        post_form.send();
    }

    private static void on_network_connected_changed_listener( bool connected )
    {
        // Reconnecting only starts the queue when no post is running; the completion callback
        // sends the rest.
        if (connected && !s_post_process_busy && s_data_post_queue.Count > 0)
        {
            start_data_post(s_data_post_queue.Dequeue());
        }
    }

    private static void invoke_post_player_data_success_event()
    {
        if( on_data_post_success_event != null )
        {
            on_data_post_success_event();
        }
    }

    private static void invoke_post_player_data_failed_event( string error)
    {
        if (on_data_post_failed_event != null)
        {
            on_data_post_failed_event(error);
        }
    }

    public static void clear_user_data( List<string> user_ids )
    {
    }

    private static void on_clear_user_data_finished_listener( object obj )
    {
        ClearDataRelay clear_form = obj as ClearDataRelay;

        if (clear_form == null)
        {
            invoke_post_player_data_failed_event("ClearDataServerCall not received from server");
            return;
        }

        if (clear_form.ServerCode == UserDataRelay.VerificationCodes.Success)
        {
            invoke_post_player_data_success_event();
        }
        else
        {
            invoke_post_player_data_failed_event(((int)clear_form.ServerCode) + ":" + clear_form.ServerCode);
        }
    }

    private static void invoke_clear_user_data_success_event()
    {
        if (on_clear_user_data_success_event != null)
        {
            on_clear_user_data_success_event.Invoke();
        }
    }

    private static void invoke_clear_user_data_failed_event(string error)
    {
        if (on_clear_user_data_failed_event != null)
        {
            on_clear_user_data_failed_event.Invoke(error);
        }
    }

    /// <summary>
    /// Get a dictionary containing all relevant user data. After data is loaded, will return dictionary
    /// of of key, value pairs, if not will return null. Will return null if data is not loaded.
    /// A dictionary can exist after a failed load event if there was data stored from a previous load operation,
    /// but the data MAY NOT BE VALID. Always wait for data load successful event to access data.
    /// </summary>
    public static Dictionary<string, object> get_all_data()
    {
        if( !DataLoaded )
        {
            return null;
        }

        return s_data;
    }

    /// <summary>
    /// Get all the user data requested and returned by the server. Key is user ID, entry is dictionary whose key is the
    /// enum name of the data requested. If no user data exists, returns null. Use the try get value function to get values from the 
    /// user data sub dictionaries.
    /// </summary>
    public static Dictionary<string, object> get_user_data()
    {
        if( !DataLoaded )
        {
            return null;
        }

        Dictionary<string, object> data_dict = get_all_data();
        if( data_dict == null )
        {
            return null;
        }

        object value;

        // Check that user data is in the result.
        if( !data_dict.TryGetValue(USER_DATA_KEY, out value))
        {
            return null;
        }

        return value as Dictionary<string, object>;
    }
}

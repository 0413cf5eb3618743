/*
 * Coordinates cloud save states: it loads a header listing the save ids available for each save
 * type, posts new save data, and loads a chosen save, reporting every outcome through static
 * events instead of return values. Each public call validates its arguments, builds a request
 * object (GetHeaderData, PostSaveState or GetStateData), attaches a private finished listener and
 * sets its retry limit before sending. That listener checks the request's ServerCode and raises
 * the matching success or failure event. The header dictionary is the shared state: load_header
 * clears and refills it, and both load methods refuse to run until it holds at least one type.
 */
using System.Collections.Generic;
using System.Linq;
using System;


public static class GCCloudSaveManager
{
    /// <summary>
    /// Each public event wraps a private delegate field so outside code can subscribe and
    /// unsubscribe but cannot raise or clear it; every raise below first checks the field for null
    /// because nobody may have subscribed.
    /// </summary>
    public static event Action OnSaveStatePostSuccessEvent
    {
        add { s_save_state_post_success_event += value; }
        remove { s_save_state_post_success_event -= value; }
    }
    public static event Action<string> OnSaveStatePostFailedEvent
    {
        add { s_save_state_post_failed_event += value; }
        remove { s_save_state_post_failed_event -= value; }
    }

    public static event Action OnHeaderInfoLoadSuccessEvent
    {
        add { s_header_info_load_success_event += value; }
        remove { s_header_info_load_success_event -= value; }
    }
    public static event Action<string> OnHeaderInfoLoadFailedEvent
    {
        add { s_header_info_load_failed_event += value; }
        remove { s_header_info_load_failed_event -= value; }
    }


    /// <summary>
    /// Load success passes the save type, the save id and the save text, in that order, read from
    /// the finished GetStateData.
    /// </summary>
    public static event Action<string, int, string> OnSaveStateLoadSuccessEvent
    {
        add { s_save_state_load_success_event += value; }
        remove { s_save_state_load_success_event -= value; }
    }
    public static event Action<string> OnSaveStateLoadFailedEvent
    {
        add { s_save_state_load_failed_event += value; }
        remove { s_save_state_load_failed_event -= value; }
    }


    /// <summary>
    /// Maps each save type to the list of save ids the server reported; it is filled only by
    /// parse_header_info and emptied at the start of each load_header that has a user id.
    /// </summary>
    private static Dictionary<string, List<int>> s_save_state_header_info = new Dictionary<string, List<int>>();
    
    public const string DATA_OBFUSCATION_KEY = "This_is_my_obfuscation_key";

    /// <summary>
    /// Values given to each request's MaxRetries: header loads use 1, while state posts and state
    /// loads both use 3.
    /// </summary>
    private const int MAX_HEADER_GET_RETRY_ATTEMPTS = 1;
    private const int MAX_STATE_POST_RETRY_ATTEMPTS = 3;
    
    private static Action s_save_state_post_success_event = null;
    private static Action<string> s_save_state_post_failed_event = null;

    private static Action s_header_info_load_success_event = null;
    private static Action<string> s_header_info_load_failed_event = null;

    private static Action<string, int, string> s_save_state_load_success_event = null;
    private static Action<string> s_save_state_load_failed_event = null;


    /// <summary>
    /// The header is cleared before the request is built, so after a failed or rejected reply
    /// get_header is empty and both load methods report "No header information has been loaded"
    /// until a later load_header succeeds. An empty user id fails before the clear, leaving the old
    /// header in place.
    /// </summary>
    public static void load_header(string user_id, Dictionary<string, string> secondary_user_ids)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            if (s_header_info_load_failed_event != null)
            {
                s_header_info_load_failed_event("User id was missing");
            }
            return;
        }

        s_save_state_header_info.Clear();

        // The request constructors throw ArgumentException for missing required values; the
        // message is passed to the failure event instead of propagating to the caller.
        try
        {
            GetHeaderData get_header_data = new GetHeaderData(user_id, secondary_user_ids);
            get_header_data.on_call_finished_event += on_load_header_finished_listener;
            get_header_data.MaxRetries = MAX_HEADER_GET_RETRY_ATTEMPTS;
            get_header_data.send();
        }
        catch (ArgumentException ae)
        {
            if (s_header_info_load_failed_event != null)
            {
                s_header_info_load_failed_event(ae.Message);
            }
        }
    }


    /// <summary>
    /// obj is the finished request; any other type is reported as a failure, and a non-success code
    /// reaches subscribers as "number:name", e.g. "50001:InvalidData".
    /// </summary>
    static void on_load_header_finished_listener(GCServerRelay obj)
    {
        GetHeaderData save_state_data = obj as GetHeaderData;
        if (save_state_data == null)
        {
            if (s_header_info_load_failed_event != null)
            {
                s_header_info_load_failed_event("GetHeaderData not received from server");
            }
            return;
        }

        if (save_state_data.ServerCode == UserDataRelay.VerificationCodes.Success)
        {
            // Parsing runs before the success event so subscribers already see the filled header.
            parse_header_info(save_state_data.ReturnedData);

            if (s_header_info_load_success_event != null)
            {
                s_header_info_load_success_event();
            }
        }
        else
        {
            if (s_header_info_load_failed_event != null)
            {
                s_header_info_load_failed_event((int)save_state_data.ServerCode + ":" + save_state_data.ServerCode.ToString());
            }
        }
    }

    private static void parse_header_info(Dictionary<string, object> data)
    {
        // GetHeaderData has already checked that this key exists, but it accepts a value that is
        // not a dictionary; in that case the header stays empty and the load success event is
        // still raised.
        Dictionary<string, object> returned_locker_info = data[GetHeaderData.SAVED_STATE_INFO_KEY] as Dictionary<string, object>;
        if (returned_locker_info == null)
        {
            return;
        }

        foreach (KeyValuePair<string, object> pair in returned_locker_info)
        {
            if (s_save_state_header_info.ContainsKey(pair.Key.ToString())) // This should never happen....
            {
                continue;
            }

            // A type whose value is not a list is left out entirely, while a single entry that
            // Convert.ToInt32 cannot convert is dropped on its own; e.g. [3, "x", 5.0] is stored
            // as [3, 5].
            List<object> returned_index_list = pair.Value as List<object>;
            if (returned_index_list == null)
            {
                continue;
            }

            List<int> int_list = new List<int>();
            for (int ii = 0; ii < returned_index_list.Count; ++ii)
            {
                int ret_val;
                try
                {
                    ret_val = Convert.ToInt32(returned_index_list[ii]);
                }
                catch
                {
                    continue;
                }

                int_list.Add(ret_val);
            }

            s_save_state_header_info[pair.Key.ToString()] = int_list;
        }
    }


    /// <summary>
    /// Checks user id, save type and data in that order and reports only the first one missing;
    /// unlike the loads, posting does not need a header.
    /// </summary>
    public static void post_state(string user_id, string save_type, string json_data)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event("User id was missing");
            }
            return;
        }

        if (string.IsNullOrEmpty(save_type))
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event("Save Type was missing");
            }
            return;
        }

        if (string.IsNullOrEmpty(json_data))
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event("Save Data was missing");
            }
            return;
        }

        try
        {
            PostSaveState save_state_data = new PostSaveState(user_id, save_type, json_data);
            save_state_data.on_call_finished_event += on_post_state_finished_listener;
            save_state_data.MaxRetries = MAX_STATE_POST_RETRY_ATTEMPTS;

            // The request is handed to GCCloudDataHandler.post_user_data rather than sent
            // directly, as the other two requests are.
            GCCloudDataHandler.post_user_data(save_state_data);

        }
        catch (ArgumentException ae)
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event(ae.Message);
            }
        }
    }


    /// <summary>
    /// Follows the same pattern as the header listener: a wrong request type or a non-success code
    /// becomes a failure message, and success raises the parameterless post event.
    /// </summary>
    static void on_post_state_finished_listener(GCServerRelay obj)
    {
        PostSaveState save_state_data = obj as PostSaveState;
        if (save_state_data == null)
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event("GCCloudSaveManager: PostSaveState not received from server");
            }
            return;
        }

        if (save_state_data.ServerCode == UserDataRelay.VerificationCodes.Success)
        {
            if (s_save_state_post_success_event != null)
            {
                s_save_state_post_success_event();
            }
        }
        else
        {
            if (s_save_state_post_failed_event != null)
            {
                s_save_state_post_failed_event((int)save_state_data.ServerCode + ":" + save_state_data.ServerCode.ToString());
            }
        }
    }


    /// <summary>
    /// Requires a header loaded by load_header; user_id is validated only later, inside
    /// load_save_state.
    /// </summary>
    public static void load_latest_save_state(string user_id, Dictionary<string, string> secondary_user_ids, string save_type)
    {
        if (s_save_state_header_info == null || s_save_state_header_info.Count == 0)
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("No header information has been loaded");
            }
            return;
        }

        if (string.IsNullOrEmpty(save_type))
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("Save Type was missing");
            }
            return;
        }

        if (!s_save_state_header_info.ContainsKey(save_type))
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("Save Type not found");
            }
            return;
        }

        // Picks the highest id listed for the type, e.g. [2, 7, 4] loads save 7; DefaultIfEmpty
        // turns an empty list into a single 0, so Max yields 0 and load_save_state then fails with
        // "Save id not valid".
        int save_id = s_save_state_header_info[save_type].DefaultIfEmpty().Max();
        load_save_state(user_id, secondary_user_ids, save_type, save_id);
    }

    public static void load_save_state(string user_id, Dictionary<string, string> secondary_user_ids, string save_type, int save_id)
    {
        if (s_save_state_header_info == null || s_save_state_header_info.Count == 0)
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("No header information has been loaded");
            }
            return;
        }

        if (string.IsNullOrEmpty(user_id))
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("User id was missing");
            }
            return;
        }

        if (string.IsNullOrEmpty(save_type))
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("Save Type was missing");
            }
            return;
        }

        // Only the type is checked against the header; the id itself is not required to appear in
        // that type's list.
        if (!s_save_state_header_info.ContainsKey(save_type))
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("Save Type not found");
            }
            return;
        }

        // Ids must be positive, matching the GetStateData constructor, so a 0 from an empty header
        // list is rejected here before any request is built.
        if (save_id <= 0)
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("Save id not valid");
            }
            return;
        }

        try
        {
            GetStateData get_state_data = new GetStateData(user_id, secondary_user_ids, save_type, save_id);
            get_state_data.on_call_finished_event += on_get_state_finished_listener;
            get_state_data.MaxRetries = MAX_STATE_POST_RETRY_ATTEMPTS;
            get_state_data.send();
        }
        catch (ArgumentException ae)
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event(ae.Message);
            }
        }
    }


    /// <summary>
    /// On success the payload comes from GetStateData properties filled while it processed the
    /// reply; SaveData has already passed through CryptoUtilities.gc_rc4_decrypt there.
    /// </summary>
    static void on_get_state_finished_listener(GCServerRelay obj)
    {
        GetStateData save_state_data = obj as GetStateData;
        if (save_state_data == null)
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event("GCCloudSaveManager: GetStateData not received from server");
            }
            return;
        }

        if (save_state_data.ServerCode == UserDataRelay.VerificationCodes.Success)
        {
            if (s_save_state_load_success_event != null)
            {
                s_save_state_load_success_event(save_state_data.SaveType, save_state_data.SaveId, save_state_data.SaveData);
            }
        }
        else
        {
            if (s_save_state_load_failed_event != null)
            {
                s_save_state_load_failed_event((int)save_state_data.ServerCode + ":" + save_state_data.ServerCode.ToString());
            }
        }
    }

    /// <summary>
    /// Returns a copy so callers cannot change the stored list, and an unknown type gives a new
    /// empty list; a null save_type makes ContainsKey throw ArgumentNullException.
    /// </summary>
    public static List<int> get_available_save_states(string save_type)
    {
        if (s_save_state_header_info == null)
        {
            return new List<int>();
        }

        if (!s_save_state_header_info.ContainsKey(save_type))
        {
            return new List<int>();
        }
        return new List<int>(s_save_state_header_info[save_type]);
    }

    /// <summary>
    /// Unlike get_available_save_states, this returns the live dictionary, so changes by the caller
    /// affect what the load methods see, and the next load_header clears it in place.
    /// </summary>
    public static Dictionary<string, List<int>> get_header()
    {
        return s_save_state_header_info;
    }
}

/*
 * Loads one save state by type and id and exposes its decoded text. The constructor rejects a
 * missing user id or type and a non-positive save id, and stores type and id both as properties
 * and in UserData, which send places in the request body. process_server_response runs the base
 * status checks, confirms the reply echoes this player and type plus a numeric id, and confirms a
 * non-empty SaveStateData string. Only then does it set ReturnedData and SaveData and raise the
 * finished event.
 */
using System.Collections.Generic;
using System;

public class GetStateData : UserDataRelay
{
    private const string USER_DATA_KEY = "UserData";
    private const string SAVE_ID_KEY = "SaveStateId";
    private const string SAVE_TYPE_KEY = "SaveStateType";
    private const string SAVE_STATE_DATA_KEY = "SaveStateData";

    private const string ACTION_TYPE = "LoadState";


    /// <summary>
    /// Created at declaration so the constructor can write into UserData immediately; send places
    /// this same dictionary into the request body.
    /// </summary>
    private Dictionary<string, object> m_user_data = new Dictionary<string, object>();


    public GetStateData(string user_id, Dictionary<string, string> secondary_user_ids, string state_type, int save_id)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("User id missing");
        }

        if (string.IsNullOrEmpty(state_type))
        {
            throw new ArgumentException("Save State type missing");
        }

        if (save_id <= 0)
        {
            throw new ArgumentException("Save State id invalid");
        }

        PlayerId = user_id;
        SecondaryPlayerIds = secondary_user_ids;

        SaveType = state_type;
        SaveId = save_id;
        UserData[SAVE_TYPE_KEY] = state_type;
        // Stored as an int; the echo check later accepts any value Convert.ToInt32 can read.
        UserData[SAVE_ID_KEY] = save_id;

        ServerCode = VerificationCodes.ServerUnreachable;
    }


    public int SaveId { get; private set; }
    public string SaveType { get; private set; }
    public string SaveData { get; private set; }

    public Dictionary<string, object> ReturnedData { get; private set; }

    public Dictionary<string, object> UserData
    {
        get
        {
            return m_user_data;
        }
        protected set
        {
            m_user_data = value;
        }
    }


    /// <summary>
    /// Like GetHeaderData.send, plus the UserData body; if get_dispatch returns null nothing is
    /// sent and no finished event is raised.
    /// </summary>
    public override void send()
    {
        Dispatch local_dispatch = get_dispatch();
        if (local_dispatch == null)
        {
            return;
        }

        Dictionary<string, object> send_data_dict = get_base_data_dictionary();
        send_data_dict[ACTION_KEY] = ACTION_TYPE;
        send_data_dict[USER_DATA_KEY] = UserData;

        Dictionary<string, object> msg_data_dict = get_base_server_data_dictionary();
        msg_data_dict[SEND_DATA_KEY] = send_data_dict;
        AttemptCount++; // Must be done after everything else is filled in to get correct sent data for processing

        set_social_api_dispatch_controls(local_dispatch);
        local_dispatch.send(msg_data_dict, process_server_response);
    }


    protected override void process_server_response(Dictionary<string, object> ret_data)
    {
        base.process_server_response(ret_data);
        if (ServerCode != VerificationCodes.Success)
        {
            invoke_on_call_finished_event();
            return;
        }

        // Both checks must pass before parsing, because verify_received_data ensures SaveStateData
        // is a non-empty string before ToString is called on it below.
        if (!verify_sent_data(ret_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            invoke_on_call_finished_event();
            return;
        }


        // Verify the returned data.
        if (!verify_received_data(ret_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            invoke_on_call_finished_event();
            return;
        }


        // If the return data is verified, parse the returned data.
        Dictionary<string, object> data = ret_data[DATA_KEY] as Dictionary<string, object>;
        // The save text is then produced by CryptoUtilities.gc_rc4_decrypt using the same
        // GCCloudSaveManager key constant that PostSaveState passes to gc_rc4_encrypt.
        ReturnedData = data[RETURN_DATA_KEY] as Dictionary<string, object>;
        
        // The data was posted encrypted.
        SaveData = CryptoUtilities.gc_rc4_decrypt(GCCloudSaveManager.DATA_OBFUSCATION_KEY, ReturnedData[SAVE_STATE_DATA_KEY].ToString());

        invoke_on_call_finished_event();
    }


    /// <summary>
    /// An empty string counts as missing, so an empty stored save is reported as InvalidData
    /// instead of being loaded.
    /// </summary>
    private bool verify_received_data(Dictionary<string, object> response_data)
    {
        Dictionary<string, object> data = response_data[DATA_KEY] as Dictionary<string, object>;

        object ret_data_obj;
        if (!data.TryGetValue(RETURN_DATA_KEY, out ret_data_obj))
        {
            return false;
        }

        Dictionary<string, object> return_data = ret_data_obj as Dictionary<string, object>;
        if (return_data == null)
        {
            return false;
        }


        if (!return_data.TryGetValue(SAVE_STATE_DATA_KEY, out ret_data_obj))
        {
            return false;
        }

        string saved_state_data = ret_data_obj as string;
        if (string.IsNullOrEmpty(saved_state_data))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Walks from the reply's Data through the echoed request's SendData and its inner SendData to
    /// UserData, then compares the player id and SaveType.
    /// </summary>
    private bool verify_sent_data(Dictionary<string, object> data)
    {
        Dictionary<string, object> val_data = data[DATA_KEY] as Dictionary<string, object>;
        Dictionary<string, object> header = val_data[SEND_DATA_KEY] as Dictionary<string, object>;


        object ret_data_obj;
        if (!header.TryGetValue(PLAYER_ID_KEY, out ret_data_obj))
        {
            return false;
        }

        string player_id = ret_data_obj as string;
        if (player_id != PlayerId)
        {
            return false;
        }


        if (!header.TryGetValue(SEND_DATA_KEY, out ret_data_obj))
        {
            return false;
        }

        Dictionary<string, object> body = ret_data_obj as Dictionary<string, object>;
        if (body == null)
        {
            return false;
        }

        if (!body.TryGetValue(USER_DATA_KEY, out ret_data_obj))
        {
            return false;
        }

        Dictionary<string, object> user_data = ret_data_obj as Dictionary<string, object>;
        if (user_data == null)
        {
            return false;
        }


        if (!user_data.TryGetValue(SAVE_TYPE_KEY, out ret_data_obj))
        {
            return false;
        }

        string state_type = ret_data_obj as string;
        if (state_type != SaveType)
        {
            return false;
        }


        if (!user_data.TryGetValue(SAVE_ID_KEY, out ret_data_obj))
        {
            return false;
        }

        // The echoed save id only has to convert to an int, so 7, "7" and 7.0 all pass, while text
        // such as "abc" throws; the converted value is discarded.
        try
        {
            Convert.ToInt32(ret_data_obj);
        }
        catch
        {
            return false;
        }
        return true;
    }
}

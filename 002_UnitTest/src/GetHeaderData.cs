/*
 * Asks the server for a player's save-state header and checks the reply before exposing it. send
 * puts the action name into the base request dictionaries and hands them to the dispatch, with
 * process_server_response as the callback. That method runs the base status checks, verifies the
 * echoed request and the shape of the reply, and always finishes by raising the finished event
 * with ServerCode set to the outcome. On success ReturnedData holds the reply's return data, whose
 * HeaderInfo entry GCCloudSaveManager parses.
 */
using System.Collections.Generic;
using System;

public class GetHeaderData : UserDataRelay
{
    public const string SAVED_STATE_INFO_KEY = "HeaderInfo";

    private const string ACTION_TYPE = "GetSaveStateHeaderData";


    public GetHeaderData(string user_id, Dictionary<string, string> secondary_user_ids)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("Main User id missing");
        }
        PlayerId = user_id;
        SecondaryPlayerIds = secondary_user_ids;

        // ServerCode starts as ServerUnreachable so a request that never gets a processed reply
        // still reports a meaningful code.
        ServerCode = VerificationCodes.ServerUnreachable;
    }


    public Dictionary<string, object> ReturnedData { get; private set; }


    /// <summary>
    /// With no dispatch the method returns without sending or raising the finished event, so the
    /// listener is never called and ServerCode stays ServerUnreachable.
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

        Dictionary<string, object> msg_data_dict = get_base_server_data_dictionary();
        msg_data_dict[SEND_DATA_KEY] = send_data_dict;
        AttemptCount++; // Must be done after everything else is filled in to get correct sent data for processing

        set_social_api_dispatch_controls(local_dispatch);
        local_dispatch.send(msg_data_dict, process_server_response);
    }


    /// <summary>
    /// Every failing check sets the code and raises the finished event exactly once before
    /// returning, and success raises it once after ReturnedData is set, so listeners never see a
    /// half-filled request.
    /// </summary>
    protected override void process_server_response(Dictionary<string, object> ret_data)
    {
        base.process_server_response(ret_data);
        if (ServerCode != VerificationCodes.Success)
        {
            invoke_on_call_finished_event();
            return;
        }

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
        ReturnedData = data[RETURN_DATA_KEY] as Dictionary<string, object>;
        invoke_on_call_finished_event();
    }

    /// <summary>
    /// HeaderInfo must be present, but a value that is not a dictionary still passes; if it is a
    /// dictionary, every value must be a list, e.g. {"slot": [1, 2]} passes and {"slot": 3} fails.
    /// </summary>
    private bool verify_received_data(Dictionary<string, object> ret_data)
    {
        Dictionary<string, object> data = ret_data[DATA_KEY] as Dictionary<string, object>;
        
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

        if (!return_data.TryGetValue(SAVED_STATE_INFO_KEY, out ret_data_obj))
        {
            return false;
        }

        Dictionary<string, object> available_index_list = ret_data_obj as Dictionary<string, object>;
        if (available_index_list == null)
        {
            return true;
        }

        foreach (KeyValuePair<string, object> pair in available_index_list)
        {
            List<object> index_list = pair.Value as List<object>;
            if (index_list == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The reply echoes the sent request under SendData; this requires its player id to equal
    /// PlayerId and an inner SendData dictionary to be present, tying the reply to this request.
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
        return true;
    }
}

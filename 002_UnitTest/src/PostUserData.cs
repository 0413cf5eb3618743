/*
 * Abstract request that uploads a user-data dictionary for one player. Subclasses supply the
 * action name, and send nests the action and UserData inside the base payload, counts the attempt
 * and dispatches it. The response is accepted only if the server's echo contains the same player
 * id and a UserData entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class PostUserData : UserDataRelay
{

    protected const string USER_DATA_KEY = "UserData";

    /// <summary>
    /// Each subclass returns the action name that send places under ACTION_KEY.
    /// </summary>
    protected abstract string ACTION_TYPE
    {
        get;
    }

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
    /// Starts as an empty dictionary, so UserData is non-null unless a subclass assigns null.
    /// </summary>
    private Dictionary<string, object> m_user_data = new Dictionary<string, object>();

    public override void send()
    {
        Dispatch dispatch = get_dispatch();
        if (dispatch == null)
        {
            return;
        }

        Dictionary<string, object> user_data = get_base_data_dictionary();
        user_data[ACTION_KEY] = ACTION_TYPE;
        user_data[USER_DATA_KEY] = UserData;

        Dictionary<string, object> server_dict = get_base_server_data_dictionary();
        server_dict[SEND_DATA_KEY] = user_data;

        // Incremented before dispatch, so GCCloudDataHandler's retry logic sees 1 after the first
        // send and compares that count with MaxRetries.
        ++AttemptCount;
        set_social_api_dispatch_controls(dispatch);
        dispatch.send(server_dict, process_server_response);
    }

    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        base.process_server_response(response_data);

        // A non-success code from the base handling is reported without checking the echo.
        if (ServerCode != VerificationCodes.Success)
        {
            invoke_on_call_finished_event();
            return;
        }

        if (!verify_sent_data(response_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            invoke_on_call_finished_event();
            return;
        }

        invoke_on_call_finished_event();
    }

    /// <summary>
    /// Subclasses can override this to check more of the echo.
    /// </summary>
    protected virtual bool verify_sent_data(Dictionary<string, object> response_data)
    {
        // Does the packet object returned include the root data item
        Dictionary<string, object> data = response_data[DATA_KEY] as Dictionary<string, object>;

        // Convert to generic dictionary.
        Dictionary<string, object> send = data[SEND_DATA_KEY] as Dictionary<string, object>;

        // Does it include player ID.
        object value = null;
        if (!send.TryGetValue(PLAYER_ID_KEY, out value))
        {
            return false;
        }

        // Does the request key match the expected value.
        string return_user_id = value as string;
        if (return_user_id != PlayerId)
        {
            return false;
        }

        if (!send.TryGetValue(SEND_DATA_KEY, out value))
        {
            return false;
        }

        Dictionary<string, object> ret_data = value as Dictionary<string, object>;

        if (ret_data == null)
        {
            return false;
        }

        // Only the presence of the UserData key in the echo is checked, not its contents.
        if (!ret_data.ContainsKey(USER_DATA_KEY))
        {
            return false;
        }

        return true;
    }
}

/*
 * Request that fetches stored data types for a main user, optional secondary users and friends.
 * The constructor validates the ids and type names, and send wraps them in the base payload with
 * the GetData action and counts the attempt. The response is checked in three stages: the base
 * result, then the server's echo of the sent player id, friend ids and types, then that each
 * returned user holds every requested type. ReturnedData is set only when all checks pass, and
 * every path ends by raising the finished event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A request that returns requested data types for a target user. Requesting data types that are not
/// found will not cause a server error. Data type values are returned as MinJSON serializable types.
/// </summary>
public class GetData : UserDataRelay
{
    protected const string FRIEND_IDS_KEY = "FriendIds";
    protected const string USER_DATA_TYPES_KEY = "RequestedUserDataTypes";
    private const string ACTION_TYPE = "GetData";

    /// <summary>
    /// Validation throws ArgumentException before any property is assigned, so a rejected request
    /// stores nothing. Null friend or type lists are allowed and cause those keys to be left out of
    /// the payload. secondary_user_ids is stored without checks.
    /// </summary>
    public GetData(string user_id, Dictionary<string,string> secondary_user_ids, 
        List<string> friend_ids = null, 
        List<string> requested_data_types = null)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("Main User id missing");
        }

        if( friend_ids != null )
        {
            foreach( string id in friend_ids )
            {
                if( string.IsNullOrEmpty(id))
                {
                    throw new ArgumentException("A friend id is missing");
                }
            }
        }

        if( requested_data_types != null )
        {
            foreach( string type in requested_data_types )
            {
                if (string.IsNullOrEmpty(type))
                {
                    throw new ArgumentException("Data type is blank");
                }
            }
        }

        PlayerId = user_id;
        SecondaryPlayerIds = secondary_user_ids;
        FriendIds = friend_ids;
        RequestedUserDataTypes = requested_data_types;

        // Until a response is processed, the code reads ServerUnreachable rather than the enum's
        // default value.
        ServerCode = VerificationCodes.ServerUnreachable;
    }

    public List<string> FriendIds { get; private set; }

    public List<string> RequestedUserDataTypes { get; private set; }

    public Dictionary<string,object> ReturnedData { get; private set; }

    public override void send()
    {
        // Without a dispatch, send returns silently: AttemptCount is not incremented and no
        // finished event is raised.
        Dispatch dispatch = get_dispatch();
        if (dispatch == null)
        {
            return;
        }

        Dictionary<string, object> send_data = get_base_data_dictionary();
        send_data[ACTION_KEY] = ACTION_TYPE;
        // An empty list is still sent, and only null omits the key. verify_sent_data skips the
        // echo comparison for empty lists.
        if (FriendIds != null)
        {
            send_data[FRIEND_IDS_KEY] = FriendIds;
        }
        if (RequestedUserDataTypes != null)
        {
            send_data[USER_DATA_TYPES_KEY] = RequestedUserDataTypes;
        }

        // The request-specific fields are nested under SEND_DATA_KEY inside the base server
        // dictionary, and verify_sent_data reads the echo back from that same nesting.
        Dictionary<string, object> server_dict = get_base_server_data_dictionary();
        server_dict[SEND_DATA_KEY] = send_data;

        // AttemptCount is incremented before dispatch, so it is 1 after the first send.
        // GCCloudDataHandler retries while it is at most MaxRetries; with MaxRetries 3, sends 1
        // through 4 happen before the load is reported as failed.
        ++AttemptCount;
        set_social_api_dispatch_controls(dispatch);
        dispatch.send(server_dict, process_server_response);
    }

    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        base.process_server_response(response_data);

        // After the base handling, any ServerCode other than Success goes straight to listeners,
        // with ReturnedData left unset.
        if( ServerCode != VerificationCodes.Success )
        {
            invoke_on_call_finished_event();
            return;
        }

        // The echo check runs before the content check. Either failure downgrades the code to
        // InvalidData and leaves ReturnedData unset.
        if( !verify_sent_data(response_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            invoke_on_call_finished_event();
            return;
        }

        if (!verify_received_data(response_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            invoke_on_call_finished_event();
            return;
        }

        Dictionary<string, object> data = response_data[DATA_KEY] as Dictionary<string, object>;
        // ReturnedData keeps the whole return dictionary. Under its UserData key, user ids map to
        // dictionaries of type name to value, which GCCloudDataHandler reads through
        // USER_DATA_KEY.
        ReturnedData = data[RETURN_DATA_KEY] as Dictionary<string, object>;

        invoke_on_call_finished_event();
    }

    private bool verify_received_data(Dictionary<string, object> response_data)
    {
        Dictionary<string, object> data = response_data[DATA_KEY] as Dictionary<string, object>;
        object value = null;

        if( !data.TryGetValue(RETURN_DATA_KEY, out value))
        {
            return false;
        }

        Dictionary<string, object> return_data = value as Dictionary<string, object>;
        if( return_data == null )
        {
            return false;
        }

        // Verify user data
        if( !return_data.TryGetValue(GCCloudDataHandler.USER_DATA_KEY, out value))
        {
            return false;
        }

         Dictionary<string,object> ret_users = value as Dictionary<string,object>;
        if( ret_users == null )
        {
            return false;
        }

        // Primary user data should include every data type.
        if( !ret_users.ContainsKey(PlayerId) )
        {
            return false;
        }

        foreach( KeyValuePair<string, object> pair in ret_users )
        {
            Dictionary<string, object> temp = pair.Value as Dictionary<string,object>;
            if( temp == null )
            {
                return false;
            }

            if( RequestedUserDataTypes != null)
            {
                foreach( string str in RequestedUserDataTypes )
                {
                    // Example: with TotalLevelsComplete and LevelHighScores requested, a user
                    // entry holding only LevelHighScores makes the whole response invalid.
                    if( !temp.ContainsKey(str))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Confirms that the server echoed this exact request. The player id must match, and, when
    /// non-empty, the friend ids and requested types must match in count, value and order.
    /// </summary>
    private bool verify_sent_data(Dictionary<string,object> response_data)
    {
        // Does the packet object returned include the root data item
        Dictionary<string, object> data = response_data[DATA_KEY] as Dictionary<string, object>;

        // Convert to generic dictionary.
        Dictionary<string, object> send = data[SEND_DATA_KEY] as Dictionary<string, object>;

        // Does it include player ID.
        object value = null;
        if( !send.TryGetValue(PLAYER_ID_KEY, out value))
        {
            return false;
        }

        // Does the request key match the expected value.
        string return_user_id = value as string;
        // The comparison is plain string equality. A non-string echoed id becomes null through the
        // as cast and fails.
        if( return_user_id != PlayerId)
        {
            return false;
        }

        if( !send.TryGetValue(SEND_DATA_KEY, out value))
        {
            return false;
        }

        Dictionary<string,object> ret_data = value as Dictionary<string,object>;

        if( ret_data == null )
        {
            return false;
        }

        // No requests means returning data on our side, the data types exist
        // The comparison here is a sanity check to make sure we dont request too much data
        if( FriendIds != null && FriendIds.Count > 0 )
        {
            // Echoed lists are read as List<object>, so each element is compared through its
            // ToString text against the sent string.
            List<object> ret_friend_ids = ret_data[FRIEND_IDS_KEY] as List<object>;
            if( ret_friend_ids == null )
            {
                return false;
            }

            if( ret_friend_ids.Count != FriendIds.Count )
            {
                return false;
            }

            // Order matters: friends sent as [a, b] but echoed as [b, a] fail the check.
            for (int i = 0; i < ret_friend_ids.Count; i++)
            {
                if( ret_friend_ids[i].ToString() != FriendIds[i] )
                {
                    return false;
                }
            }
        }

        // Ditto the above comment.
        if( RequestedUserDataTypes != null && RequestedUserDataTypes.Count > 0 )
        {
            List<object> ret_user_data_types = ret_data[USER_DATA_TYPES_KEY] as List<object>;

            if( ret_user_data_types == null )
            {
                return false;
            }

            if( ret_user_data_types.Count != RequestedUserDataTypes.Count )
            {
                return false;
            }

            for (int i = 0; i < ret_user_data_types.Count; i++)
            {
                if( ret_user_data_types[i].ToString() != RequestedUserDataTypes[i])
                {
                    return false;
                }
            }
        }

        return true;
    }
}

/*
 * Carries a report of a sent app request (its id, its type and the invited friend ids) as UserData
 * entries, and checks the server's echo of them. The constructor validates every argument before
 * storing anything and starts ServerCode at ServerUnreachable. verify_sent_data runs the base
 * check, walks data[DATA_KEY][SEND_DATA_KEY][SEND_DATA_KEY] to the user data, and requires the
 * echoed id and type to equal the stored ones and the echoed friend list to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PostAppRequestSentData : PostUserData
{
    public PostAppRequestSentData(string user_id, string request_id, string app_request_type, List<string> friend_ids)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("User id missing");
        }

        if (string.IsNullOrEmpty(request_id))
        {
            throw new ArgumentException("Request id missing");
        }

        if (string.IsNullOrEmpty(app_request_type))
        {
            throw new ArgumentException("App request type blank");
        }


        if (friend_ids == null ||
            friend_ids.Count == 0)
        {
            throw new ArgumentException("No friends in list");
        }

        // Each friend id must be non-empty, and one blank entry rejects the whole list.
        foreach (var friend_id in friend_ids)
        {
            if (string.IsNullOrEmpty(friend_id))
            {
                throw new ArgumentException("Friend invite list has empty friend ids.");
            }
        }

        PlayerId = user_id;
        RequestId = request_id;
        RequestType = app_request_type;
        TargetFriends = friend_ids;

        UserData[REQUEST_ID_KEY] = RequestId;
        UserData[REQUEST_TYPE_KEY] = RequestType;
        // The caller's list is stored as it is, so TargetFriends and this entry refer to the same
        // list.
        UserData[FRIEND_IDS_KEY] = friend_ids;

        ServerCode = UserDataRelay.VerificationCodes.ServerUnreachable;
    }

    #region Properties

    public string RequestId { get; private set; }

    public string RequestType { get; private set; }

    public List<string> TargetFriends { get; private set; }

    protected override string ACTION_TYPE
    {
        get { return "AppRequestsSent"; }
    }

    #endregion // Properties

    protected const string REQUEST_ID_KEY = "AppRequestId";
    protected const string REQUEST_TYPE_KEY = "AppRequestType";
    protected const string FRIEND_IDS_KEY = "AppRequestFriends";

    protected override bool verify_sent_data(Dictionary<string, object> data)
    {
        if (!base.verify_sent_data(data))
        {
            return false;
        }

        // The three nested lookups expect each level to be a dictionary that contains the next
        // key.
        Dictionary<string, object> received_data = data[DATA_KEY] as Dictionary<string, object>;

        received_data = received_data[SEND_DATA_KEY] as Dictionary<string, object>;
        received_data = received_data[SEND_DATA_KEY] as Dictionary<string, object>;

        object temp;

        if (!received_data.TryGetValue(USER_DATA_KEY, out temp))
        {
            return false;
        }

        Dictionary<string, object> raw_user_data = temp as Dictionary<string, object>;

        if (raw_user_data == null)
        {
            return false;
        }

        if (!raw_user_data.TryGetValue(REQUEST_ID_KEY, out temp))
        {
            return false;
        }

        string request_id = temp as string;

        // Uses exact, case-sensitive string equality. A non-string echo becomes null and fails.
        if (request_id != RequestId)
        {
            return false;
        }

        if (!raw_user_data.TryGetValue(REQUEST_TYPE_KEY, out temp))
        {
            return false;
        }

        string request_type = temp as string;


        if (request_type != UserData[REQUEST_TYPE_KEY].ToString())
        {
            return false;
        }

        if (!raw_user_data.TryGetValue(FRIEND_IDS_KEY, out temp))
        {
            return false;
        }


        // Read back from UserData as the list the constructor stored.
        List<string> friend_ids = UserData[FRIEND_IDS_KEY] as List<string>;

        List<object> raw_id_list = temp as List<object>;

        if (raw_id_list == null)
        {
            return false;
        }

        // The counts must match and every stored id must appear in the echo, in any order. With
        // stored [a, b], the echo [b, a] passes and [a, a] fails, while stored [a, a] against the
        // echo [a, b] passes.
        if (raw_id_list.Count != friend_ids.Count)
        {
            return false;
        }

        foreach (string id in friend_ids)
        {
            if (raw_id_list.Contains(id) == false)
            {
                return false;
            }
        }

        return true;
    }
}

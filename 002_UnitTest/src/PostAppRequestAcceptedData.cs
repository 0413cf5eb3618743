/*
 * Carries a report of accepted app requests as UserData entries and checks that the server echoes
 * them back. The constructor rejects empty input, stores the type and ids under their keys and
 * starts ServerCode at ServerUnreachable. verify_sent_data runs the base check first, then
 * compares the echoed type and ids with what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PostAppRequestAcceptedData : PostUserData
{
    public PostAppRequestAcceptedData(string user_id, string request_type, List<string> request_ids)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("User id missing");
        }

        if (string.IsNullOrEmpty(request_type))
        {
            throw new ArgumentException("Request type missing");
        }

        // The checks run in order, so the first empty field decides which ArgumentException
        // message is thrown.
        if (request_ids == null || request_ids.Count == 0)
        {
            throw new ArgumentException("Number of requests handled 0 or less");
        }

        foreach (string item in request_ids)
        {
            if (string.IsNullOrEmpty(item))
            {
                throw new ArgumentException("Request missing id");
            }
        }

        PlayerId = user_id;
        RequestType = request_type;
        Requests = request_ids;
        UserData[REQUEST_TYPE_KEY] = RequestType;
        UserData[REQUEST_IDS_KEY] = Requests;
        ServerCode = UserDataRelay.VerificationCodes.ServerUnreachable;

    }

    #region Properties

    public string RequestType { get; private set; }

    public List<string> Requests { get; private set; }

    protected override string ACTION_TYPE
    {
        get { return "AppRequestsAccepted"; }
    }

    #endregion // Properties

    protected const string REQUEST_IDS_KEY = "AppRequestIds";
    protected const string REQUEST_TYPE_KEY = "AppRequestType";

    protected override bool verify_sent_data(Dictionary<string, object> data)
    {
        if (!base.verify_sent_data(data))
        {
            return false;
        }

        // The echoed payload is read at data[DATA_KEY][SEND_DATA_KEY][SEND_DATA_KEY], as nested
        // dictionaries.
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

        if (!raw_user_data.TryGetValue(REQUEST_TYPE_KEY, out temp))
        {
            return false;
        }

        string request_type = temp as string;

        // Compared with the value the constructor stored, which is RequestType.
        if (request_type != UserData[REQUEST_TYPE_KEY].ToString())
        {
            return false;
        }

        if (!raw_user_data.TryGetValue(REQUEST_IDS_KEY, out temp))
        {
            return false;
        }

        List<object> id_list = temp as List<object>;

        if (id_list == null)
        {
            return false;
        }

        // Order is ignored: the counts must match and every echoed id must be in Requests. With
        // Requests [a, b], the echo [b, a] passes, and so does [a, a], because duplicates are not
        // counted.
        if (id_list.Count != Requests.Count)
        {
            return false;
        }

        foreach (string id in id_list)
        {
            if (!Requests.Contains(id))
            {
                return false;
            }
        }

        return true;
    }
}

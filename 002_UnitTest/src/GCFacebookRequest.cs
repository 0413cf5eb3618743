using System.Collections.Generic;

/// <summary>
/// An app request the player received, built from one entry of the social network's request list:
/// its id, the friend who sent it, and the data sent with it, whose AppRequestType names the kind
/// of request.
/// </summary>
public class GCFacebookRequest
{
    protected const string ID_KEY = "id";
    protected const string FROM_KEY = "from";
    protected const string DATA_KEY = "data";

    public GCFacebookRequest(Dictionary<string, object> request)
    {
        Data = new Dictionary<string, object>();

        if (request == null)
        {
            return;
        }

        object obj;
        if (request.TryGetValue(ID_KEY, out obj))
        {
            RequestId = obj as string;
        }

        if (request.TryGetValue(FROM_KEY, out obj))
        {
            Dictionary<string, object> from = obj as Dictionary<string, object>;
            if (from != null)
            {
                if (from.TryGetValue(ID_KEY, out obj))
                {
                    FriendUID = obj as string;
                }

                // A loaded friend carries the request statistics; a sender that is not loaded gets
                // a profile of its own.
                Friend = GCFacebookManager.Instance.get_friend(FriendUID) ?? new GCFacebookFriend(from);
            }
        }

        // The data goes out as a json string (see GCFacebookManager.form_data_json) and comes back
        // the same way.
        if (request.TryGetValue(DATA_KEY, out obj))
        {
            Dictionary<string, object> data = obj as Dictionary<string, object>;
            if (data == null && obj is string)
            {
                data = ((string)obj).dictionary_from_json();
            }

            if (data != null)
            {
                Data = data;
            }
        }

        if (Data.TryGetValue(GCFacebookManager.APP_REQUEST_TYPE_KEY, out obj))
        {
            RequestType = obj as string;
        }
    }

    public string RequestId { get; protected set; }

    public string FriendUID { get; protected set; }

    public GCFacebookFriend Friend { get; protected set; }

    public string RequestType { get; protected set; }

    public Dictionary<string, object> Data { get; protected set; }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the requests to the server's player data api. Every message names its player: the outer
/// message and the inner send data both carry the player id, which the server echoes back so a
/// response can be checked against the request.
/// </summary>
public abstract class SocialApiRelay : GCServerRelay
{
    private const string POST_PATH = "social_api.php";

    protected const string ACTION_KEY = "Action";
    protected const string PLAYER_ID_KEY = "PlayerId";
    protected const string SECONDARY_PLAYER_IDS_KEY = "SecondaryPlayerIds";

    /// <summary>
    /// Player data requests go out under system version 1, so GCServerCall names the app id "appid";
    /// the newer server api (version 2) names it "app_id".
    /// </summary>
    private const int SOCIAL_API_SYSTEM_VERSION = 1;

    /// <summary>
    /// One dispatch is shared by all requests that keep the default api path.
    /// </summary>
    private static Dispatch s_dispatch = null;

    protected SocialApiRelay()
    { }

    public string PlayerId { get; protected set; }

    /// <summary>
    /// Other ids of the same player, by id type; may be null.
    /// </summary>
    public Dictionary<string, string> SecondaryPlayerIds { get; protected set; }

    protected virtual Dispatch get_dispatch()
    {
        if (s_dispatch == null)
        {
            string path_str = (Debug.isDebugBuild ? DEV_URI : PRODUCTION_URI) + POST_PATH;
            s_dispatch = Dispatch.connect(path_str, string.Empty);
        }

        return s_dispatch;
    }

    /// <summary>
    /// The inner send data: who the request is for. Subclasses add the action and their data.
    /// </summary>
    protected Dictionary<string, object> get_base_data_dictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[PLAYER_ID_KEY] = PlayerId;

        if (SecondaryPlayerIds != null && SecondaryPlayerIds.Count > 0)
        {
            data[SECONDARY_PLAYER_IDS_KEY] = SecondaryPlayerIds;
        }

        return data;
    }

    /// <summary>
    /// The outer message posted to the server; subclasses put their send data in it.
    /// </summary>
    protected Dictionary<string, object> get_base_server_data_dictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[PLAYER_ID_KEY] = PlayerId;
        return data;
    }

    protected void set_social_api_dispatch_controls(Dispatch dispatch)
    {
        dispatch.set_control(DispatchGCServer.GC_SERVER_CALL_SYSTEM_VERSION_KEY, SOCIAL_API_SYSTEM_VERSION);
        dispatch.set_control(DispatchGCServer.GC_SERVER_CALL_ENCRYPTION_FLAG_KEY, false);
    }
}

/*
 * Server request that asks for the stored data of a list of user ids to be cleared. The
 * constructor rejects a missing list, and send posts the ids under the ClearUsers key through a
 * shared dispatch. The response handler records a success or error code and then raises the
 * finished event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ClearDataRelay : SocialApiRelay
{
    private const string POST_PATH = "clear_players.php";
    protected const string TARGET_USERS_KEY = "ClearUsers";

    /// <summary>
    /// Throws ArgumentException for a null or empty list. Otherwise the caller's list reference is
    /// kept as TargetIds.
    /// </summary>
    public ClearDataRelay( List<string> user_ids )
    {
        if( user_ids == null || user_ids.Count == 0)
        {
            throw new ArgumentException("User id(s) missing");
        }

        TargetIds = user_ids;
    }

    public List<string> TargetIds { get; private set; }

    public UserDataRelay.VerificationCodes ServerCode { get; protected set; }

    /// <summary>
    /// The dispatch is static, so every ClearDataRelay instance reuses the connection created by
    /// the first send.
    /// </summary>
    private static Dispatch s_dispatch = null;

    protected override Dispatch get_dispatch()
    {
        if (s_dispatch == null)
        {
            // Debug builds post to the development base URI and other builds to production. The
            // endpoint file name is appended directly to that base.
            string path_str = (Debug.isDebugBuild ? DEV_URI : PRODUCTION_URI) + POST_PATH;
            s_dispatch = Dispatch.connect(path_str, string.Empty);
        }

        return s_dispatch;
    }

    public override void send()
    {
        Dispatch dispatch = get_dispatch();

        if (dispatch == null)
        {
            return;
        }

        Dictionary<string, object> server_dict = get_base_server_data_dictionary();
        server_dict[TARGET_USERS_KEY] = TargetIds;

        set_social_api_dispatch_controls(dispatch);
        dispatch.send(server_dict, process_server_response);
    }

    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        ServerCode = UserDataRelay.VerificationCodes.ServerError;

        // Any response that carries the error key counts as a server error. Every other response
        // is recorded as Success.
        if ( response_data.ContainsKey(ERROR_STR_KEY) )
        {
            ServerCode = UserDataRelay.VerificationCodes.ServerError;
            invoke_on_call_finished_event();
            return;
        }

        ServerCode = UserDataRelay.VerificationCodes.Success;
        invoke_on_call_finished_event(); 
    }
}

/*
 * Sends one action to a REST server over a shared Dispatch connection and turns the reply into an
 * error code, a message and a data dictionary. The static send overloads build an instance, attach
 * the optional callback to on_call_finished_event and call the instance send. That send connects
 * lazily, adds the action path and device identifiers to the request, raises the send event, and
 * passes the data to Dispatch with process_server_response as the reply handler.
 * process_server_response raises the receive event, sets the response properties and finishes the
 * call; validate_response then checks the outcome and any required keys.
 */
using System;
using System.Collections.Generic;

public class RESTfulServerCall : GCServerRelay
{
    /// <summary>
    /// process_server_response casts the server's "code" value straight to this enum, so the
    /// implicit numbering from ServerError to USER_DATA_NOT_EXISTS must match the server's.
    /// UnknownError is assigned locally when "success" is false.
    /// </summary>
    public enum ErrorCode : int
    {
        None = 0,                   // 0
        ServerError,                // 1

        MISSING_NONCE,              // 2
        MISSING_KEY,                // 3
        MISSING_APP_ID,             // 4
        INVALID_JSON,               // 5
        INVALID_KEY,                // 6
        INVALID_NONCE,              // 7
        INVALID_APP_ID,             // 8
        MISSING_DEVICE_ID,          // 9
        DB_ERROR,                   // 10
        MISSING_DATA,               // 11
        INVALID_DATA,               // 12
        NOT_ALLOWED,                // 13
        USER_EXISTS,                // 14
        USER_NOT_EXISTS,            // 15
        TOKEN_EXPIRED,              // 16
        TOKEN_INVALID,              // 17
        ID_ALREADY_ASSOCIATED,      // 18
        USER_DATA_EXISTS,           // 19
        USER_DATA_NOT_EXISTS,       // 20

        UnknownError = 100,
    }

    private const string URL_STAGING = "https://api-mai-test.ngs.cyletix.com";
    private const string URL_RELEASE = "https://api-mai.ngs.cyletix.com";
    private const string URL_DEVELOPMENT = "http://10.1.24.41:4000";

    /// <summary>
    /// send writes these keys into every request dictionary.
    /// </summary>
    private const string KEY_ADVERTISER_ID = "advertiser_id";
    private const string KEY_VENDOR_ID = "vendor_id";
    private const string KEY_SESSION_TOKEN = "session_token";
    private const string KEY_ACTION = "action";

    /// <summary>
    /// The saved flag is honored only in debug builds; see IsStaging.
    /// </summary>
    private const string SAVE_KEY_IS_STAGING = "RESTfulServerCall::IsStaging";

    /// <summary>
    /// Maps each action to the path sent under the action key. send indexes this map directly, so
    /// an action with no entry throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<RESTfulActionType, string> ACTIONS = new Dictionary<RESTfulActionType, string>(default(EnumEqualityComparer<RESTfulActionType>))
    {
        { RESTfulActionType.TournamentDebugCalculate,   "debug/tournament/calculate_tournament" },
        { RESTfulActionType.TournamentDebugCreate,      "debug/tournament/create_tournament" },
        { RESTfulActionType.TournamentDebugEnd,         "debug/tournament/end_tournament" },
        { RESTfulActionType.TournamentDebugReset,       "debug/tournament/reset_tournament" },
        { RESTfulActionType.TournamentEnroll,           "tournament/enroll" },
        { RESTfulActionType.TournamentGetLeaderboard,   "tournament/get_leaderboard" },
        { RESTfulActionType.TournamentGetPercentile,    "tournament/get_percentile" },
        { RESTfulActionType.TournamentGetState,         "tournament/get_tournament_state" },
        { RESTfulActionType.TournamentPostProfit,       "tournament/post_profit_per_second" },
    };

    /// <summary>
    /// validate_response accepts codes listed here, but then passes only when no keys were
    /// requested; with no entries, every code other than None fails.
    /// </summary>
    private static List<RESTfulServerCall.ErrorCode> ERROR_WHITELIST = new List<RESTfulServerCall.ErrorCode>()
    {
    };

    /// <summary>
    /// A single connection shared by all calls. It is created on the first send and reused, and it
    /// stays null if connecting fails, so the next send tries again.
    /// </summary>
    private static Dispatch s_dispatch = null;

    public RESTfulServerCall(RESTfulActionType action, Dictionary<string, object> additional_data = null)
    {
        ActionType = action;
        Data = additional_data;
    }

    /// <summary>
    /// Both events are static. The receive event fires before the reply is parsed; the send event
    /// fires before transmission, even while the unit test suite runs.
    /// </summary>
    public static event Action<RESTfulActionType, Dictionary<string, object>> on_restful_server_call_receive_event;
    public static event Action<RESTfulActionType, Dictionary<string, object>> on_restful_server_call_send_event;

    public RESTfulActionType ActionType { get; private set; }
    public Dictionary<string, object> Data { get; private set; }

    public Dictionary<string, object> ResponseData { get; private set; }
    public RESTfulServerCall.ErrorCode ResponseErrorCode { get; private set; }
    public string ResponseErrorMessage { get; private set; }

    public string SessionToken { get; set; }

    public static bool IsStaging
    {
        // Always reads false in non-debug builds, whatever was saved, because the build check
        // short-circuits the lookup.
        get { return DebugManager.IsDebugBuild && SaveSystem.get_bool(SAVE_KEY_IS_STAGING, false); }
        set { SaveSystem.set_bool(SAVE_KEY_IS_STAGING, value); }
    }

    public static void send(RESTfulActionType action, Dictionary<string, object> additional_data = null)
    {
        send(action, additional_data, null);
    }

    public static void send(RESTfulActionType action, Action<GCServerRelay> callback)
    {
        send(action, null, callback);
    }

    /// <summary>
    /// The callback is subscribed before send, so a call that finishes immediately because there is
    /// no connection still reaches it.
    /// </summary>
    public static void send(RESTfulActionType action, Dictionary<string, object> additional_data, Action<GCServerRelay> callback)
    {
        RESTfulServerCall call = new RESTfulServerCall(action, additional_data);
        if (callback != null)
        {
            call.on_call_finished_event += callback;
        }

        call.send();
    }

    /// <summary>
    /// Passes only when the call exists and either its code is whitelisted and no keys were
    /// requested, or its code is None and ResponseData holds every required key. For example, code
    /// None with data {a, b} and key "a" passes.
    /// </summary>
    public static bool validate_response(RESTfulServerCall server_call, params string[] required_keys)
    {
        if (server_call == null)
        {
            return false;
        }

        if (ERROR_WHITELIST.Contains(server_call.ResponseErrorCode))
        {
            return required_keys == null || required_keys.Length == 0;
        }

        if (server_call.ResponseErrorCode != ErrorCode.None)
        {
            return false;
        }

        return CollectionHelper.contains_all_keys(server_call.ResponseData, required_keys);
    }

    public static void connect_dispatch()
    {
        string url = get_url();
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        // Any exception from Dispatch.connect is swallowed and leaves s_dispatch null; send then
        // finishes the call without transmitting.
        try
        {
            s_dispatch = Dispatch.connect(url, string.Empty);
        }
        catch (Exception)
        {
        }
    }

    public static string get_url()
    {
        if (DebugManager.IsDebugBuild)
        {
            return IsStaging ? URL_STAGING : URL_STAGING;
        }

        // Release builds use the release URL regardless of the staging flag.
        return URL_RELEASE;
    }

    public override void send()
    {
        if (s_dispatch == null)
        {
            connect_dispatch();
        }

        // A connection that is still null ends the call here, before the response fields below are
        // reset.
        if (s_dispatch == null)
        {
            invoke_on_call_finished_event();
            return;
        }

        ResponseErrorCode = RESTfulServerCall.ErrorCode.None;
        ResponseErrorMessage = string.Empty;
        ResponseData = null;

        // When the caller supplied a dictionary, the action and device keys are written into that
        // same dictionary and overwrite any entries with the same names.
        Data = Data ?? new Dictionary<string, object>();

        Data[KEY_ACTION] = ACTIONS[ActionType];
        Data[KEY_ADVERTISER_ID] = DeviceUtilities.AdvertiserID;
        Data[KEY_VENDOR_ID] = DeviceUtilities.get_vendor_id();

        if (on_restful_server_call_send_event != null)
        {
            on_restful_server_call_send_event(ActionType, Data);
        }

        // While a unit test suite runs, the request stops after the send event: nothing is
        // transmitted and no finished event fires, and ResponseData can be set through
        // debug_set_response_data.
        if (UnitTestManager.IsSuiteRunning)
        {
            return;
        }
        
        set_dispatch_controls(s_dispatch);
        s_dispatch.send(Data, process_server_response);
    }

    public void debug_set_response_data(Dictionary<string, object> response_data)
    {
        ResponseData = response_data;
    }

    /// <summary>
    /// Checks the reply in order. An "errorstr" key means a server error with a numeric "code";
    /// otherwise a false "success" maps to UnknownError; otherwise "data" becomes ResponseData.
    /// Each branch raises the finished event once. The enum cast succeeds only when "code" is boxed
    /// as an int or as the enum itself.
    /// </summary>
    protected override void process_server_response(Dictionary<string, object> server_response)
    {
        if (on_restful_server_call_receive_event != null)
        {
            on_restful_server_call_receive_event(ActionType, server_response);
        }

        if (server_response.ContainsKey("errorstr"))
        {
            ResponseErrorCode = (ErrorCode)server_response["code"];
            ResponseErrorMessage = server_response["errorstr"] as string;
            invoke_on_call_finished_event();
        }
        else if ((bool)server_response["success"] == false)
        {
            ResponseErrorCode = RESTfulServerCall.ErrorCode.UnknownError;
            ResponseErrorMessage = "Unknown Error";
            invoke_on_call_finished_event();
        }
        else
        {
            ResponseErrorCode = RESTfulServerCall.ErrorCode.None;
            // A "data" value that is not a Dictionary<string, object> leaves ResponseData null
            // while the code stays None.
            ResponseData = server_response["data"] as Dictionary<string, object>;
            invoke_on_call_finished_event();
        }
    }

    private void set_dispatch_controls(Dispatch dispatch)
    {
        // Runs before every transmission, so the control is reapplied to the shared connection
        // each time.
        dispatch.set_control("GCServerCallSystemVersion", 2);
    }
}

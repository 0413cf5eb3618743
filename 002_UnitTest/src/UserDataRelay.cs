/*
 * Base for user-data requests; it turns a raw server reply into a VerificationCodes value in
 * ServerCode, which subclasses check before running their own verification. It also carries the
 * MaxRetries and AttemptCount settings that the requests set and increment.
 */
using System.Collections.Generic;
using System;


public abstract class UserDataRelay : SocialApiRelay
{
    protected const string STATUS_KEY = "Status";
    protected const string SEND_DATA_KEY = "SendData";
    protected const string RETURN_DATA_KEY = "ReturnData";

    /// <summary>
    /// Success is 0, and the others are error codes reported to listeners as "number:name", e.g.
    /// "50003:Invalidated".
    /// </summary>
    public enum VerificationCodes
    {
        Success = 0,
        InvalidData = 50001,
        ServerError = 50002,
        Invalidated = 50003,
        ServerUnreachable = 50004
    }

    public VerificationCodes ServerCode { get; protected set; }
    public int MaxRetries { get; set; }
    public int AttemptCount { get; set; }


    protected UserDataRelay()
    { }


    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        // ServerError is the default, so an early return that sets no code of its own still
        // reports a server error; a reply containing ERROR_STR_KEY also ends as ServerError.
        ServerCode = VerificationCodes.ServerError;

        if (response_data.ContainsKey(ERROR_STR_KEY))
        {
            ServerCode = VerificationCodes.ServerError;
            return;
        }


        object local_return_data;
        if (!response_data.TryGetValue(DATA_KEY, out local_return_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            return;
        }

        Dictionary<string, object> local_data = local_return_data as Dictionary<string, object>;
        if (local_data == null)
        {
            ServerCode = VerificationCodes.InvalidData;
            return;
        }

        object local_status_info;
        if (!local_data.TryGetValue(STATUS_KEY, out local_status_info))
        {
            ServerCode = VerificationCodes.InvalidData;
            return;
        }

        try
        {
            // The status is cast to double, so it must arrive as a boxed double: 0.0 prints as "0"
            // and parses as Success, a boxed int or string throws InvalidCastException and becomes
            // InvalidData, and 1.5 prints "1.5", which Enum.Parse rejects.
            ServerCode = (VerificationCodes)Enum.Parse(typeof(VerificationCodes), ((double)local_status_info).ToString());
        }
        catch (Exception)
        {
            ServerCode = VerificationCodes.InvalidData;
        }

        if (ServerCode != VerificationCodes.Success)
        {
            return;
        }


        // Only a successful status needs ReturnData, and it must be a dictionary; subclasses read
        // it only after this method leaves ServerCode at Success.
        object returned_data;
        if (!local_data.TryGetValue(RETURN_DATA_KEY, out returned_data))
        {
            ServerCode = VerificationCodes.InvalidData;
            return;
        }

        Dictionary<string, object> ret_data = returned_data as Dictionary<string, object>;
        if (ret_data == null)
        {
            ServerCode = VerificationCodes.InvalidData;
            return;
        }
    }
}

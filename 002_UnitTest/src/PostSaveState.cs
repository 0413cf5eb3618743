/*
 * Posts one save for a player. The constructor checks its arguments and fills UserData with the
 * save type and with the JSON text passed through CryptoUtilities.gc_rc4_encrypt under
 * GCCloudSaveManager's key constant. ACTION_TYPE supplies the SaveState action name to the base
 * PostUserData. verify_sent_data extends the base check of the echoed request by requiring the
 * echoed type and encoded data to match what UserData holds.
 */
using System.Collections.Generic;
using System;

public class PostSaveState : PostUserData
{
    private const string SAVE_STATE_DATA_KEY = "SaveStateData";
    private const string SAVE_TYPE_KEY = "SaveStateType";


    public PostSaveState(string user_id, string state_type, string data)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            throw new ArgumentException("User id missing");
        }

        if (string.IsNullOrEmpty(state_type))
        {
            throw new ArgumentException("Save State type missing");
        }

        if (string.IsNullOrEmpty(data))
        {
            throw new ArgumentException("Save data missing");
        }

        PlayerId = user_id;
        SaveType = state_type;
        JsonData = data;

        UserData[SAVE_TYPE_KEY] = SaveType;
        // JsonData keeps the plain text, while UserData holds only the encoded form, which is what
        // the later echo comparison uses.
        UserData[SAVE_STATE_DATA_KEY] = CryptoUtilities.gc_rc4_encrypt(GCCloudSaveManager.DATA_OBFUSCATION_KEY, JsonData);

        ServerCode = VerificationCodes.ServerUnreachable;
    }

    protected override string ACTION_TYPE
    {
        get
        {
            return "SaveState";
        }
    }

    public string SaveType { get; private set; }
    public string JsonData { get; private set; }


    /// <summary>
    /// The base check runs first; the path then descends through the reply's Data, the echoed
    /// request's SendData and its inner SendData to reach UserData.
    /// </summary>
    protected override bool verify_sent_data(Dictionary<string, object> response_data)
    {
        if (!base.verify_sent_data(response_data))
        {
            return false;
        }

        Dictionary<string, object> send_data = response_data[DATA_KEY] as Dictionary<string, object>;
        send_data = send_data[SEND_DATA_KEY] as Dictionary<string, object>;
        send_data = send_data[SEND_DATA_KEY] as Dictionary<string, object>;


        object returned_data;
        if (!send_data.TryGetValue(USER_DATA_KEY, out returned_data))
        {
            return false;
        }

        Dictionary<string, object> user_data = returned_data as Dictionary<string, object>;
        if (user_data == null)
        {
            return false;
        }


        if (!user_data.TryGetValue(SAVE_TYPE_KEY, out returned_data))
        {
            return false;
        }

        string state_type = returned_data as string;
        if (state_type != UserData[SAVE_TYPE_KEY].ToString())
        {
            return false;
        }


        if (!user_data.TryGetValue(SAVE_STATE_DATA_KEY, out returned_data))
        {
            return false;
        }

        // The echoed save data must equal the stored encoded string character for character, so
        // any change made on the way back fails this check.
        string save_data = returned_data as string;
        if (save_data != UserData[SAVE_STATE_DATA_KEY].ToString())
        {
            return false;
        }
        return true;
    }
}

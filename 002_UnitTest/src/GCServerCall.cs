/*
 * Builds and sends one HTTP request to the server and turns the reply into a result dictionary
 * delivered through on_call_finished_event. connect adds an app id and nonce to the query
 * parameters, then either posts the data as JSON with a salted hash in the "key" query parameter,
 * or, with encryption on, posts encrypted bytes and puts the session token and a signed, versioned
 * token in the Authorization header; with no data it issues a GET. The success handler rejects bad
 * status codes and empty bodies, decrypts and HMAC-checks binary replies, parses JSON, reports any
 * "err" object, and for plain replies recomputes the server's key before succeeding. Every outcome
 * raises on_call_finished_event with a "success" flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
public class GCServerCall
{
    //the base server url keys
    public static string SessionToken { get; set; }

    //the keys used in the response
    const string KEY_DATA = "data";
    /// <summary>
    /// Response keys read by server_call_succeeded, also used as keys in the result dictionaries
    /// handed to listeners.
    /// </summary>
    const string KEY_KEY = "key";
    const string KEY_APPID = "appid";
    const string KEY_APP_ID_V2 = "app_id";
    const string KEY_NONCE = "nonce";
    const string KEY_SERVER_TIME = "server_time";
    const string KEY_SESSION_TOKEN = "session_token";
    const string KEY_SUCCESS = "success";
    const string KEY_ERROR_STR = "errorstr";
    const string KEY_ERROR = "err";
    const string KEY_ERROR_CODE = "code";
    const string KEY_ERROR_MSG = "msg";
    /// <summary>
    /// Markers extract_key searches for in the raw reply text; the comma form is tried first.
    /// </summary>
    const string KEY_STR_COMMA = ",\"key\"";
    const string KEY_STR_NO_COMMA = "\"key\"";
    //how many chars in the remainder of the data string
    const int KEY_STR_REMAIN_LEN = 16;

    private bool m_encrypt_data = false;
    private Dictionary<string, object> m_query_params = new Dictionary<string, object>();
    private Dictionary<string, object> m_server_data = new Dictionary<string, object>();
    private int m_system_version = CURRENT_SYSTEM_VERSION;

    const string QUERY_DELIMITER = "?";
    const string QUERY_PARAM_DELIMITER = "&";
    const string QUERY_PARAM_ASSIGN = "=";

    const string HEADER_ACCEPT = "Accept";
    const string HEADER_CONTENT_TYPE = "Content-Type";
    const string HEADER_AUTH = "Authorization";

    const string TYPE_APP_JSON = "application/json";
    const string TYPE_APP_X_BINARY = "application/x-binary";

    /// <summary>
    /// connect writes "app_id" only when m_system_version equals this value, and "appid" otherwise.
    /// </summary>
    private const int CURRENT_SYSTEM_VERSION = 2;
    /// <summary>
    /// Code reported when an encrypted call is attempted without a session token.
    /// </summary>
    const int ERROR_CODE_TOKEN_INVALID = 17;

    /// <summary>
    /// Kept only when the constructor receives a null or empty server_url.
    /// </summary>
    private string m_base_server_url = "https://dataportal.example/";

    //this is the callback function for when we have either a success or failure
    public event Action<GCServerCall, Dictionary<string, object>> on_call_finished_event;

    public Dictionary<string, object> QueryParams
    {
        get { return m_query_params; }
        private set { m_query_params = value; }
    }

    public Dictionary<string, object> Data
    {
        get { return m_server_data; }
        private set { m_server_data = value; }
    }

    public string BaseUrl
    {
        get { return m_base_server_url; }
        private set { m_base_server_url = value; }
    }
    
    //if nothing is set, we assume the default value for data posting.
    public GCServerCall(string server_url = "",
        Dictionary<string, object> query_params = null,
        Dictionary<string, object> server_data = null,
        bool encrypt_data = false,
        int system_version = CURRENT_SYSTEM_VERSION)
    {
        //set our query parameters
        if(query_params != null)
        {
            // Null arguments keep the empty defaults; non-null dictionaries are stored by
            // reference, so the entries connect adds or removes show up in the caller's own
            // objects.
            QueryParams = query_params;
        }

        //set the data object
        if(server_data != null)
        {
            Data = server_data;
        }
        //if the server url is passed in, we are good to go
        if(!string.IsNullOrEmpty(server_url))
        {
            BaseUrl = server_url;
        }

        m_encrypt_data = encrypt_data;
        m_system_version = system_version;
    }

    public bool connect()
    {
        //This magic value is expected to always be present
        var app_id_key = m_system_version == CURRENT_SYSTEM_VERSION? KEY_APP_ID_V2 : KEY_APPID;
        QueryParams[app_id_key] = AppIDs.InternalCrossPromotionID;
        // The nonce is the md5 of the vendor id followed by the epoch timestamp, so it changes
        // between calls.
        QueryParams[KEY_NONCE] = CryptoUtilities.gc_md5(DeviceUtilities.get_vendor_id() + DateTimeUtilities.get_epoch_utc_timestamp());

        HttpCallRequest request = new HttpCallRequest();

        //Decide on our http method first
        //We do this because if we have post data, we want to use the md5 list
        //Note: this means add any and all post data BEFORE copying the Key values
        int param_size = Data.Count;
        // Slots for the plain-post hash inputs: data keys, one slot for the JSON md5, then every
        // query value. Example: 3 data keys and 2 query params give 6 slots, keys[0..2] data keys,
        // keys[3] the md5, keys[4..5] query values; with no data the md5 slot is not counted.
        int total_size = param_size + QueryParams.Count + (Data.Count == 0 ? 0 : 1);
        string[] keys = null;

        if (Data.Count != 0)
        {
            //we are going to post
            request.HttpMethod = HttpCallRequest.HttpMethods.POST;

            //if we are encrypting the data, then we encrypt the value.
            if (m_encrypt_data)
            {
                // SessionToken is shared by all calls and must be set before an encrypted post;
                // failing here raises the finished event before connect returns false.
                if (string.IsNullOrEmpty(SessionToken))
                {
                    early_fail_server_connect(request, "Session token is empty.", ERROR_CODE_TOKEN_INVALID);
                    return false;
                }
                
                // Remove the key so it doesn't get encrypted.
                Data.Remove(KEY_SESSION_TOKEN);

                var json_data = Data.to_json();
                var utf8_data = Encoding.UTF8.GetBytes(json_data);
                var encrypted_data = DataEncryptor.encrypt_data_with_server_public_key(utf8_data);

                //sign the encrypted bytes
                var signedBytes = MessageAuth.sign(encrypted_data, MessageAuth.SigningKey, true);

                //build version header
                var version_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)1));
                // The 2-byte big-endian version 1 is placed before the signed bytes, and the whole
                // is base64 encoded into the gcv part of the header; the body itself carries only
                // the encrypted bytes.
                var final_message = new byte[2 + signedBytes.Length];
                //copy version + content into message
                version_bytes.CopyTo(final_message, 0);
                signedBytes.CopyTo(final_message, version_bytes.Length);
                var token = Convert.ToBase64String(final_message);

                // Generate the header value.
                var header_value = "gcst=" + SessionToken + ";gcv=" + token;

                //set sesion key in the header value
                request.set_header("Authorization", header_value);

                //note: when you pass the string content of your post data to the www object,
                //it will change your content type to whatever default value is set in their code
                //if you need separate content types, then you need to use the bytes version of this call

                //set our content type, depending on if we are encrypting
                request.set_header(HEADER_CONTENT_TYPE, TYPE_APP_X_BINARY);
                
                //other stuffs
                request.Data = encrypted_data;
            }
            else
            {
                string json_data = Data.to_json();
                string json_md5 = CryptoUtilities.gc_md5(json_data);

                // Order matters to the hash: data keys in dictionary order, then the JSON md5,
                // then query values; param_size ends up pointing at the first query slot.
                keys = new string[total_size];

                //load in post data keys
                Data.Keys.CopyTo(keys, 0);

                //load in post data MD5 hash which requires post data
                keys[param_size++] = json_md5;

                //set up the data and the url
                request.DataStr = json_data;

                //set our content type, depending on if we are encrypting or not encrypting
                request.set_header(HEADER_CONTENT_TYPE, TYPE_APP_JSON);
            }
        }
        else
        {
            //no post data, use GET
            request.HttpMethod = HttpCallRequest.HttpMethods.GET;
        }

        //if we are not encrypting, we need to fill in the key value
        //otherwise the key value is not used. Note: we have to do this after 
        //determining the post data
        if (!m_encrypt_data)
        {
            // On the encrypted path this block is skipped, so no hash is computed and no "key"
            // parameter is sent. With no post data the array is created here and query values fill
            // it from index 0.
            if (keys == null)
                keys = new string[total_size];

            foreach (var kvp in QueryParams)
            {
                // Query values are stringified in dictionary enumeration order, the same order
                // build_query_params writes them; each value must be non-null since ToString is
                // called on it.
                keys[param_size++] = kvp.Value.ToString();
            }
            //create a random salt and then hash the result as our key
            //we just want something random, so we have to pass a bad salt at the end
            var salt = CryptoUtilities.generate_crypt_salt();
            var key = CryptoUtilities.gc_hash_crypt(salt, keys);
            // The key is added after hashing, so it is not one of its own inputs, but it is sent
            // with the other query parameters.
            QueryParams[KEY_KEY] = key;
        }

        string query_params = build_query_params();
        string full_url = BaseUrl + QUERY_DELIMITER + query_params;

        request.UrlStr = full_url;

        //set other necessary headers
        request.set_header(HEADER_ACCEPT, TYPE_APP_JSON);

        //we have to add in these functions last because they may immediately get invoked
        request.on_call_failed_event += delegate(HttpCallResponse response)
        {
            server_call_failed(response);
        };
		
        request.on_call_succeeded_event += new Action<HttpCallResponse>(server_call_succeeded);
		
		//go time
        return request.Connect();
    }

    /// <summary>
    /// Every pair is prefixed with "&amp;", including the first, and keys and values are appended
    /// in their default string form.
    /// </summary>
    string build_query_params()
    {
        StringBuilder builder = new StringBuilder();

        foreach (var kvp in QueryParams)
        {
            builder.Append(QUERY_PARAM_DELIMITER);
            builder.Append(kvp.Key);
            builder.Append(QUERY_PARAM_ASSIGN);
            builder.Append(kvp.Value);
        }

        return builder.ToString();
    }

    //connection failed because we're missing something
    //could be because we are missing our session token
    private void early_fail_server_connect(HttpCallRequest request, string error_msg, int error_code = int.MinValue)
    {
        // A response is built without any network exchange so the early failure goes through the
        // same path as real failures, carrying the given code.
        INativeHttpCall call = new WWWHttpCall();
        HttpCallResponse response = new HttpCallResponse(request, call);
        response.ErrorStr = error_msg;

        server_call_failed(response, error_code);
    }

    void server_call_failed(HttpCallResponse response, int server_error_code = int.MinValue)
    {
        // Failure results always hold success false, a code and an errorstr; listeners are raised
        // only if any are attached.
        var ret = new Dictionary<string, object>();
        ret[KEY_SUCCESS] = false;
        // int.MinValue marks that no server error code was available.
        ret[KEY_ERROR_CODE] = server_error_code;

        if (response == null)
        {
            ret[KEY_ERROR_STR] = "Was passed a null HttpCallResponse object.";
        }
        else
        {
            ret[KEY_ERROR_STR] = response.ErrorStr;
        }
        //call the delegate
        if (on_call_finished_event != null)
            on_call_finished_event(this, ret);
    }

    //the call succeeded, but now we have to process it
    void server_call_succeeded(HttpCallResponse response)
    {
        // A null response is reported through the failure path with its fixed message.
        if (response == null)
        {
            server_call_failed(response);
            return;
        }

        //we got a good response back from the server, but did the server actually work
        if ((long)response.StatusCode >= 404)
        {
            //something odd happened, but at least we got a reply back from the server...
            response.ErrorStr = "Server returned a failed status code of: " + response.StatusCode;
            // Only status codes of 404 and above are rejected here; lower codes go on to the body
            // checks.
            server_call_failed(response);
            return;
        }

        if (response.Data.is_null_or_empty())
        {
            response.ErrorStr = "No data returned from the server.";
            server_call_failed(response);
            return;
        }

        string response_str = null;

        var header_content_type = response.get_header_value(HEADER_CONTENT_TYPE);

        // Binary handling applies only when the Content-Type equals application/x-binary, compared
        // without regard to case; anything else is read as JSON text.
        bool decrypt = string.Equals(header_content_type, TYPE_APP_X_BINARY, StringComparison.OrdinalIgnoreCase);

        if (decrypt)
        {
            try
            {
                using (var ms = new MemoryStream(response.Data, false))
                {
                    // Reply layout: a 2-byte big-endian version, a 4-byte big-endian signature
                    // length, the signature, then the encrypted payload.
                    var scheme_byte = new byte[2];
                    ms.Read(scheme_byte, 0, scheme_byte.Length);
                    var sigVersion = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(scheme_byte, 0));

                    if (sigVersion != 1)
                    {
                        response.ErrorStr = String.Format("Encryption version in message '{0}' does not match local version '{1}'", sigVersion, (short)1);
                        
                        server_call_failed(response);
                        return;
                    }

                    var sizeBytes = new byte[4];
                    ms.Read(sizeBytes, 0, sizeBytes.Length);
                    var sigSize = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(sizeBytes, 0));

                    // Example: a 100-byte reply with sigSize 32 has 94 bytes left after the 6
                    // header bytes, passes this check and yields a 62-byte payload; a negative or
                    // oversized length fails before any allocation.
                    if (sigSize < 0 || sigSize > ms.Length - ms.Position)
                    {
                        response.ErrorStr = String.Format("Signature size in message '{0}' is out of range.", sigSize);
                        server_call_failed(response);
                        return;
                    }

                    var senderHash = new byte[sigSize];
                    ms.Read(senderHash, 0, senderHash.Length);

                    var encrypted_data = new byte[ms.Length - ms.Position];
                    ms.Read(encrypted_data, 0, encrypted_data.Length);

                    // The HMAC is computed over the encrypted payload, not the decrypted text, and
                    // must equal the received signature byte for byte.
                    var hmac = MessageAuth.hmac_sha256(encrypted_data, MessageAuth.SigningKey);

                    //Check whether the SHA-256 for the orig on the server side equals the received ones. 
                    if (!hmac.SequenceEqual(senderHash))
                    {
                        response.ErrorStr = "Generated HMAC hash did not match received hash.";
                        server_call_failed(response);
                        return;
                    }

                    // Decryption output must be non-empty; it is then decoded as UTF-8 for JSON
                    // parsing.
                    var decrypted_data = DataEncryptor.decrypt_data_with_server_public_key(encrypted_data);

                    if (decrypted_data.is_null_or_empty())
                    {
                        response.ErrorStr = "Failed to decrypt the returned data.";
                        server_call_failed(response);
                        return;
                    }

                    response_str = Encoding.UTF8.GetString(decrypted_data);
                }
            }
            catch (Exception i_exception)
            {
                // Any exception while reading, checking or decrypting becomes a failure whose
                // message includes the exception text.
                response.ErrorStr = "Failed to parse the returned data: " + i_exception;
                server_call_failed(response);
                return;
            }
        }
        else
        {
            // Plain replies are used as text directly; the key check below reads the same string.
            response_str = response.DataStr;
        }

        var json_data = response_str.dictionary_from_json();

        if (json_data == null)
        {
            response.ErrorStr = "Failed to decode the json data. Data string: " + response_str;
            server_call_failed(response);
            return;
        }
        
        //check for an error in session it failed
        object error_data;
        
        // An "err" key fails the call even when "data" is also present.
        if (json_data.TryGetValue(KEY_ERROR, out error_data))
        {
            // int.MinValue stays as the code when the error has no convertible "code" entry.
            // Example: {"err":{"code":"5","msg":""}} converts "5" to 5, skips the empty msg, and
            // ends with "Server returned error code: 5".
            var code = int.MinValue;
            var err_dict = error_data as Dictionary<string, object>;
            
            if (err_dict == null)
            {
                response.ErrorStr = "Server returned an 'err' key, but the error value was not a Dictionary.";
            }
            else
            {
                response.ErrorStr = string.Empty;
                if (err_dict.TryGetValue(KEY_ERROR_CODE, out error_data))
                {
                    try
                    {
                        code = Convert.ToInt32(error_data);
                    }
                    catch
                    {
                        response.ErrorStr = string.Format("Server returned error code that wasn't convertible to int: '{0}'", error_data);
                    }
                }
                if (err_dict.TryGetValue(KEY_ERROR_MSG, out error_data))
                {
                    var msg = string.Format("{0}", error_data);
                    
                    if (!string.IsNullOrEmpty(msg))
                    {
                        // A non-empty msg replaces any earlier message, including the conversion
                        // failure text.
                        response.ErrorStr = string.Format("Server returned error message: '{0}', error code {1}", msg, code);
                    }
                }
                
                if (string.IsNullOrEmpty(response.ErrorStr))
                {
                    if (code != int.MinValue)
                    {
                        response.ErrorStr = string.Format("Server returned error code: {0}", code);
                    }
                    else
                    {
                        response.ErrorStr = "Server returned error, but had no code or msg.";
                    }
                }
            }
            // The parsed code, or int.MinValue, becomes the result's "code".
            server_call_failed(response, code);
            return;
        }


        // check to see if the value is empty.
        object data_obj;
        
        // The "data" key is required; its absence fails even when no error was reported.
        if (!json_data.TryGetValue(KEY_DATA, out data_obj))
        {
            response.ErrorStr = "'Data' key is missing from the returned data.";
            server_call_failed(response);
            return;
        }
        
        //get as a dictionary
        var data = data_obj as Dictionary<string, object>;
        if (data == null)
        {
            //sometimes PHP returns an empty list instead of an empty dictionary.
            var data_list = data_obj as List<object>;
            // Only an empty list is accepted in place of an empty dictionary; a non-empty list is
            // rejected.
            if (data_list != null && data_list.Count == 0)
            {
                data = new Dictionary<string, object>();
            }
            else
            {
                response.ErrorStr = "Data returned from server was not a Dictionary.";
                server_call_failed(response);
                return;
            }
            //we have a data packet
        }
		
			
        //if we aren't decrypting, check the key. This is not a valid option when you are encrypting
        //however, if you are encrypting, decryption needs to succeed
        if (!decrypt)
        {
            // Plain replies must carry a top-level "key". It is checked by hashing the data keys
            // plus the md5 of the body with the key removed, using the server key itself as salt;
            // the result must reproduce the server key exactly.
            if (!json_data.TryGetValue(KEY_KEY, out data_obj))
            {
                response.ErrorStr = "'Key' key is missing from the returned data.";
                //something bad happened, this key must exist or we know something went wrong
                server_call_failed(response);
                return;
            }

            //extract out the key string so we don't have recursion on our VERIFY ability
            var key_extract_str = extract_key(response.DataStr);

            //take the md5 of the returned data str
            string extract_key_md5 = CryptoUtilities.gc_md5(key_extract_str);

            //now pull in the key we got from the server
            string server_key = data_obj.ToString();

            //delete the key from our json data so it can be added to the other data objects
            json_data.Remove(KEY_KEY);

            // Example: data with keys x and y gives keys = [x, y, md5 of the body without the
            // key].
            int temp_index = data.Count;
            string[] keys = new string[data.Count + 1]; // data + extracted_key

            //add in each of the keys from the data
            data.Keys.CopyTo(keys, 0);

            //add in the hash value
            keys[temp_index] = extract_key_md5;

            //hash all of these, using the server key as the salt
            var salt = server_key;
            string gen_key = CryptoUtilities.gc_hash_crypt(salt, keys);

            //now, verify our key
            if (server_key != gen_key)
            {
                response.ErrorStr = "Keys failed to match.";
                server_call_failed(response);
                return;
            }

            //hey, they match! GOOD
        }

        // Success results hold success true, the data dictionary, and a parsed server_time when
        // one is available.
        var ret = new Dictionary<string, object>();
        ret[KEY_SUCCESS] = true;
        ret[KEY_DATA] = data;

        //Optional parameter. Doesn't cause failure if not present. 
        //Must parse carefully since we don't control the data inside the dictionary. 
        if (json_data.TryGetValue(KEY_SERVER_TIME, out data_obj))
        {
            // A non-string value makes time null, TryParse then fails and the entry is left out.
            var time = data_obj as string;
            if (DateTimeOffset.TryParse(time, out DateTimeOffset outTime))
            {
                ret[KEY_SERVER_TIME] = outTime;
            }
        }

        //call the delegate
        if (on_call_finished_event != null)
            on_call_finished_event(this, ret);
    }

	//Function csutom made to remove the key.
	protected string extract_key(string input_str)
	{
		//get the index of the key
		var index = input_str.IndexOf(KEY_STR_COMMA);
		// Example: for {"data":{},"key":"0123456789abc"} the marker ,"key" is found and 6 + 16 =
		// 22 characters from there are cut, leaving {"data":{}}; with the bare marker the cut is 5
		// + 16 = 21 characters.
		int diff = KEY_STR_COMMA.Length;

        if (index == -1)
        {//if you can't find that version, try this version
            index = input_str.IndexOf(KEY_STR_NO_COMMA);
            diff = KEY_STR_NO_COMMA.Length;

            if (index == -1)
            {//no key in the string, leave it as it is
                return input_str;
            }
        }

        //get the remainder of the . amount
        //+16 = remainder
        diff += KEY_STR_REMAIN_LEN;

        //now we have the result
        //however, this splits the formatting, if you don't reject key first
        //you'll get recursion in your hash. Which will prevent you from verifying
        //the key on the server side
        var split_str = input_str.Substring(index, diff);

        // Replace removes every occurrence of the cut text; Substring above throws when fewer
        // characters follow the marker than the cut length.
        var ret = input_str.Replace(split_str, string.Empty);

        //remove the key
        return ret;
	}	
}

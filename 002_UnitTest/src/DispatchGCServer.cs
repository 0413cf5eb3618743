/*
 * Sends request dictionaries to an HTTP server through GCServerCall, one call object per send, and
 * routes each finished call's result dictionary back to the caller. The registered prototype
 * answers the gc and gcs schemes; clone_and_connect turns the URI into an http or https URL and
 * returns a fresh instance holding it. Query parameters, system version and encryption flag come
 * from controls set on that instance before send. The channel form of send records the call with
 * its channel and, when the call finishes, removes it and forwards the result through
 * Dispatch.call, while the callback form hands the result straight to the supplied action.
 */
using System;
using System.Collections.Generic;
using System.Linq;


//this object is the object for making server calls to the proxy server

public class DispatchGCServer : Dispatch
{

    /// <summary>
    /// Control keys read by create_server_call; values must have exactly the types the getters test
    /// for (Dictionary&lt;string, object&gt;, int, bool) or they are ignored.
    /// </summary>
    public const string GC_SERVER_CALL_QUERY_PARAMS_KEY = "GCServerCallQueryParams";
    public const string GC_SERVER_CALL_SYSTEM_VERSION_KEY = "GCServerCallSystemVersion";
    public const string GC_SERVER_CALL_ENCRYPTION_FLAG_KEY = "GCServerCallEncryptionFlag";

    private string m_server_url;
    
    /// <summary>
    /// Calls started by the channel form of send that have not yet reported completion.
    /// </summary>
    private List<ServerCallMetadata> m_server_calls = new List<ServerCallMetadata>();

    public DispatchGCServer()
    {
        URISchemes.Add("gc");
        URISchemes.Add("gcs");
    }

    /// <summary>
    /// Instances built here add no schemes to URISchemes, so only the parameterless prototype is
    /// matched by Dispatch.connect; a null name becomes an empty string.
    /// </summary>
    public DispatchGCServer(string connection_name_in) : base(connection_name_in)
    {
        NetworkName = connection_name_in ?? string.Empty;
    }

    public override Dispatch clone_and_connect(string URI_in, string network_name_in)
    {
        UriBuilder builder = new UriBuilder(URI_in);

        //check scheme, and convert it depending on the schemed used
        //yes I know I can put these on the URI class, but we want to be able to change scheme name changes in one area
        //without having to modify every single call in the game
        if (builder.Scheme == "gc")
        {
            builder.Scheme = "http";
        }
        else if (builder.Scheme == "gcs")
        {
            builder.Scheme = "https";
        }
        else
        {
            //unrecognized scheme!
            return null;
        }

        //ok now we know our scheme is right, pop it into the class
        DispatchGCServer ret = new DispatchGCServer(network_name_in);
        ret.m_server_url = builder.Uri.AbsoluteUri;

        return ret;
    }

    public override Dispatch clone_and_listen(string URI_in)
    {
        //this dispatcher cannot listen
        return null;
    }

    public override bool is_connected()
    {
        // The prototype has no URL and reports false; every instance from clone_and_connect
        // reports true.
        return !string.IsNullOrEmpty(m_server_url);
    }

    public override void disconnect(string URI_in = null)
    {
        //nothing to do here (connections are made and destroyed per call)
    }

    public override void send(Dictionary<string, object> send_data, string target_channel = null)
    {
        GCServerCall call = create_server_call(send_data);

        // The listener is attached and the call recorded before connect because connect can report
        // failure synchronously, for example on a missing session token, and
        // on_call_finished_listener must find the entry at that moment.
        call.on_call_finished_event += on_call_finished_listener;

        m_server_calls.Add(new ServerCallMetadata(target_channel, call));

        call.connect();
    }

    public override void send(Dictionary<string, object> send_data, System.Action<Dictionary<string, object>> receive_callback)
    {
        GCServerCall call = create_server_call(send_data);

        // This form records nothing in m_server_calls, so channel callbacks are not involved and
        // the action receives both success and failure dictionaries.
        call.on_call_finished_event += delegate(GCServerCall calling_object, Dictionary<string, object> response_data)
        {
            receive_callback(response_data);
        };
        
        call.connect();
    }

    private GCServerCall create_server_call(Dictionary<string, object> send_data)
    {
        //pull out variables from query params
        Dictionary<string, object> send_query = get_query_params_from_controls();
        int? version = get_system_version_from_controls();
        bool encrypt = get_encryption_flag_from_controls();

        // Without a version control the GCServerCall constructor's default version is used.
        GCServerCall call = version == null ?
                            new GCServerCall(m_server_url, send_query, send_data, encrypt) :
                            new GCServerCall(m_server_url, send_query, send_data, encrypt, version.Value);
        return call;
    }

    private Dictionary<string, object> get_query_params_from_controls()
    {
        //check to see if caller has query parameters
        object temp;
        m_controls.TryGetValue(GC_SERVER_CALL_QUERY_PARAMS_KEY, out temp);
        // A missing key leaves temp null and yields null; the returned dictionary is the stored
        // control object itself, so entries GCServerCall writes into it remain in the control
        // afterwards.
        var dict = temp as Dictionary<string, object>;
        return dict;
    }

    private int? get_system_version_from_controls()
    {
        object temp;
        m_controls.TryGetValue(GC_SERVER_CALL_SYSTEM_VERSION_KEY, out temp);
        // Only a boxed int converts; a long such as 2L gives null and the default version is used.
        var num = temp as int?;
        return num;
    }

    private bool get_encryption_flag_from_controls()
    {
        object temp;
        m_controls.TryGetValue(GC_SERVER_CALL_ENCRYPTION_FLAG_KEY, out temp);
        var enc = temp as bool?;
        // An absent or non-bool value means no encryption.
        return enc == null ? false : enc.Value;
    }

    private void on_call_finished_listener(GCServerCall call_obj, Dictionary<string, object> response_data)
    {
        // A call that is not found, such as one from the callback form of send, is ignored.
        var index = m_server_calls.FindIndex(x => x.ServerCall == call_obj);

        if (index < 0)
        {
            return;
        }

        var call_data = m_server_calls[index];

        // Removed before dispatching, so each recorded call is reported through this path at most
        // once.
        m_server_calls.RemoveAt(index);


        var channel_name = call_data.Channel;

        // A null channel, the default of send, is routed to "default" inside call.
        call(response_data, channel_name);
    }

    public override void update()
    {
        //nothing to do here. move along
    }

    private class ServerCallMetadata
    {
        public ServerCallMetadata(string channel, GCServerCall call )
        {
            Channel = channel;
            ServerCall = call;
        }

        public string Channel { get; set; }
        public GCServerCall ServerCall { get; set; }
    }
}

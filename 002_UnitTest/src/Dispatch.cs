/*
 * Keeps a static registry of transport prototypes, picks one by URI scheme to create connection
 * objects, and routes received messages to callbacks registered per channel name. The static
 * constructor registers a DispatchGCServer prototype, so connect can resolve its schemes with no
 * other setup. connect and listen parse the URI, take the first registered handler whose
 * URISchemes list contains the scheme, and ask it to clone itself. Subclasses hand responses back
 * through call, which looks up the shared channel table, while controls are per instance and are
 * read by subclasses when they build requests.
 */
using System;
using System.Collections.Generic;

public abstract class Dispatch
{
    //the list of functions that the dispatch objects can call upon receiving a response
    protected static Dictionary<string, DispatchCallback> s_callbacks = new Dictionary<string, DispatchCallback>();
    //we can just cache this guy
    protected Dictionary<string, object> m_controls = new Dictionary<string, object>();
    protected static Dictionary<string, DispatchCallback> s_error_callbacks = new Dictionary<string, DispatchCallback>();
    /// <summary>
    /// Prototypes searched in insertion order by connect and listen; the first match wins, so a
    /// handler registered later for a scheme already claimed is never chosen.
    /// </summary>
    protected static List<Dispatch> s_dispatch_handlers = new List<Dispatch>();

    //the list of schemes that are supported by this dispatch object
    //for those classes that stubbed it out, don't wory, we can just set it up here
    public List<string> URISchemes = new List<string>();

    public Dispatch()
    {
    }

    public Dispatch(string network_name_in)
    {
        NetworkName = network_name_in;
    }

    public string NetworkName { get; set; }

    //the abstract function that we will need
    public abstract Dispatch clone_and_connect(string URI_in, string network_name_in);
    public abstract Dispatch clone_and_listen(string URI_in);
    public abstract bool is_connected();
    public abstract void disconnect(string URI_in = null);
    public abstract void send(Dictionary<string, object> send_data, string target_channel = null);
    public abstract void send(Dictionary<string, object> send_data, Action<Dictionary<string, object>> receive_callback);
    public abstract void update();

    public static void register_handler(Dispatch handler)
    {
        s_dispatch_handlers.Add(handler);
    }

    public static Dispatch connect(string URI_in, string network_name_in)
    {
        var uri = new Uri(URI_in);
        var scheme = uri.Scheme;

        foreach (var i in s_dispatch_handlers)
            if (i.URISchemes.Contains(scheme))
                return i.clone_and_connect(URI_in, network_name_in);

        return null;
    }

    public static Dispatch listen(string URI_in)
    {
        // Same lookup as connect; a handler that cannot listen, such as DispatchGCServer, returns
        // null from clone_and_listen.
        var uri = new Uri(URI_in);
        var scheme = uri.Scheme;

        foreach (var i in s_dispatch_handlers)
            if (i.URISchemes.Contains(scheme))
                return i.clone_and_listen(URI_in);

        return null;
    }

    public static void set_receive_callback(DispatchCallback fn, string channel_name = null)
    {
        channel_name = string.IsNullOrEmpty(channel_name) ? "default" : channel_name;
        // Callbacks are shared by every instance; registering again for the same channel replaces
        // the earlier callback.
        s_callbacks[channel_name] = fn;
    }

    public static void set_error_callback(DispatchCallback fn, string channel_name = null)
    {
        channel_name = string.IsNullOrEmpty(channel_name) ? "default" : channel_name;
        s_error_callbacks[channel_name] = fn;
    }

    public virtual void set_control(string key, object value)
    {
        // A null value removes the key, so readers fall back to their defaults. Controls belong to
        // this instance only, so a clone starts with none of them.
        if (value == null)
        {
            m_controls.Remove(key);
        }
        else
        {
            m_controls[key] = value;
        }
    }

    public virtual void clear_controls()
    {
        m_controls.Clear();
    }

    protected bool call(Dictionary<string, object> contents, string target_channel)
    {
        target_channel = string.IsNullOrEmpty(target_channel) ? "default" : target_channel;
        DispatchCallback cb;

        // With no callback for the channel the message is dropped and false is returned; the
        // callback receives this instance's NetworkName to tell connections apart.
        if (s_callbacks.TryGetValue(target_channel, out cb))
        {
            cb(NetworkName, contents);
            return true;
        }
        return false;
    }

    public delegate void DispatchCallback(string connection_name, Dictionary<string, object> message);

    static Dispatch()
    {
        // Runs once, before the first use of any static member or the first instance, so the gc
        // prototype is always in the registry before connect searches it.
        register_handler(new DispatchGCServer());
    }
}

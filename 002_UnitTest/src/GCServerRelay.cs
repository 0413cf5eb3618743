using System;
using System.Collections.Generic;

/// <summary>
/// Base of every request to the maker's server. A subclass builds its message in send, hands it to a
/// Dispatch, reads the answer in process_server_response and then raises on_call_finished_event with
/// itself, so listeners cast it back to the request they made.
/// </summary>
public abstract class GCServerRelay
{
    /// <summary>
    /// The data portal, at the host GCServerCall names by default; the gc scheme is the one
    /// DispatchGCServer turns into http (gcs: https).
    /// </summary>
    protected const string DEV_URI = "gc://dataportal.example/";
    protected const string PRODUCTION_URI = "gc://dataportal.example/";

    /// <summary>
    /// Keys of the dictionary GCServerCall answers with: the returned data on success, the error
    /// text on failure.
    /// </summary>
    protected const string DATA_KEY = "data";
    protected const string ERROR_STR_KEY = "errorstr";

    public event Action<GCServerRelay> on_call_finished_event;

    protected GCServerRelay()
    { }

    public abstract void send();

    protected abstract void process_server_response(Dictionary<string, object> response_data);

    protected void invoke_on_call_finished_event()
    {
        if (on_call_finished_event != null)
        {
            on_call_finished_event(this);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One HTTP call: fill in the url, method, headers and data, subscribe to the two events and
/// Connect. The call runs through a WWWHttpCall and ends on a later frame with exactly one of the
/// events; a call that cannot start fails at once.
/// </summary>
public class HttpCallRequest
{
    public enum HttpMethods
    {
        GET,
        POST
    }

    private const string CONNECT_COROUTINE_NAME = "HttpCallRequest::connect_coroutine";

    private Dictionary<string, string> m_headers = new Dictionary<string, string>();

    public event Action<HttpCallResponse> on_call_succeeded_event;
    public event Action<HttpCallResponse> on_call_failed_event;

    public HttpCallRequest()
    {
        HttpMethod = HttpMethods.GET;
    }

    public HttpCallRequest(string url, HttpMethods method)
    {
        UrlStr = url;
        HttpMethod = method;
    }

    public HttpMethods HttpMethod { get; set; }

    public string UrlStr { get; set; }

    public byte[] Data { get; set; }

    /// <summary>
    /// The data as UTF-8 text.
    /// </summary>
    public string DataStr
    {
        get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
        set { Data = value == null ? null : Encoding.UTF8.GetBytes(value); }
    }

    public Dictionary<string, string> Headers
    {
        get { return m_headers; }
    }

    public void set_header(string key, string value)
    {
        m_headers[key] = value;
    }

    /// <summary>
    /// Returns false, after raising the failed event, when the call could not be started.
    /// </summary>
    public bool Connect()
    {
        INativeHttpCall call = new WWWHttpCall();

        if (!call.start(this))
        {
            HttpCallResponse response = new HttpCallResponse(this, call);
            response.ErrorStr = "Could not start the call to: " + UrlStr;
            invoke_call_failed_event(response);
            return false;
        }

        if (!CoroutineManager.Instance.start_coroutine(this, CONNECT_COROUTINE_NAME, connect_coroutine(call)))
        {
            HttpCallResponse response = new HttpCallResponse(this, call);
            response.ErrorStr = "Could not wait for the call to: " + UrlStr;
            invoke_call_failed_event(response);
            return false;
        }

        return true;
    }

    private IEnumerator connect_coroutine(INativeHttpCall call)
    {
        while (!call.IsDone)
        {
            yield return null;
        }

        HttpCallResponse response = new HttpCallResponse(this, call);

        if (string.IsNullOrEmpty(call.Error))
        {
            invoke_call_succeeded_event(response);
        }
        else
        {
            invoke_call_failed_event(response);
        }
    }

    private void invoke_call_succeeded_event(HttpCallResponse response)
    {
        if (on_call_succeeded_event != null)
        {
            on_call_succeeded_event(response);
        }
    }

    private void invoke_call_failed_event(HttpCallResponse response)
    {
        if (on_call_failed_event != null)
        {
            on_call_failed_event(response);
        }
    }
}

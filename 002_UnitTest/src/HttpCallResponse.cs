using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// What came back for an HttpCallRequest, copied from its transport when the call ended. ErrorStr
/// starts as the transport's error and callers may replace it with their own reason.
/// </summary>
public class HttpCallResponse
{
    private Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public HttpCallResponse(HttpCallRequest request, INativeHttpCall call)
    {
        if (call == null)
        {
            return;
        }

        ErrorStr = call.Error;
        StatusCode = call.StatusCode;
        Data = call.Data;

        Dictionary<string, string> headers = call.ResponseHeaders;
        if (headers != null)
        {
            foreach (KeyValuePair<string, string> pair in headers)
            {
                m_headers[pair.Key] = pair.Value;
            }
        }
    }

    public string ErrorStr { get; set; }

    public long StatusCode { get; private set; }

    public byte[] Data { get; private set; }

    public string DataStr
    {
        get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
    }

    /// <summary>
    /// Header names match whatever their case; a header that is missing gives null.
    /// </summary>
    public string get_header_value(string header_name)
    {
        string value;
        if (string.IsNullOrEmpty(header_name) || !m_headers.TryGetValue(header_name, out value))
        {
            return null;
        }

        return value;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends an HttpCallRequest through the engine's WWW: a request with data is a POST, one without is
/// a GET. The status code is read from the WWW's STATUS response header.
/// </summary>
public class WWWHttpCall : INativeHttpCall
{
    private const string STATUS_HEADER = "STATUS";

    private WWW m_www = null;

    public WWWHttpCall()
    { }

    public bool IsDone
    {
        get { return m_www != null && m_www.isDone; }
    }

    public string Error
    {
        get { return IsDone ? m_www.error : null; }
    }

    public long StatusCode
    {
        get
        {
            if (!IsDone)
            {
                return 0;
            }

            string status_line;
            if (ResponseHeaders.TryGetValue(STATUS_HEADER, out status_line) && !string.IsNullOrEmpty(status_line))
            {
                // "HTTP/1.1 200 OK": the code is the second part.
                string[] parts = status_line.Split(' ');
                long code;
                if (parts.Length > 1 && long.TryParse(parts[1], out code))
                {
                    return code;
                }
            }

            return string.IsNullOrEmpty(m_www.error) ? 200 : 0;
        }
    }

    public byte[] Data
    {
        get { return IsDone ? m_www.bytes : null; }
    }

    public Dictionary<string, string> ResponseHeaders
    {
        get
        {
            Dictionary<string, string> headers = IsDone ? m_www.responseHeaders : null;
            return headers ?? new Dictionary<string, string>();
        }
    }

    public bool start(HttpCallRequest request)
    {
        if (request == null || string.IsNullOrEmpty(request.UrlStr))
        {
            return false;
        }

        byte[] post_data = null;
        if (request.HttpMethod == HttpCallRequest.HttpMethods.POST)
        {
            // WWW posts only when it has data, so an empty POST still sends an empty body.
            post_data = request.Data ?? new byte[0];
        }

        try
        {
            m_www = new WWW(request.UrlStr, post_data, new Dictionary<string, string>(request.Headers));
        }
        catch (Exception)
        {
            m_www = null;
            return false;
        }

        return true;
    }
}

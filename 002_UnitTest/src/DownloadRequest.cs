/*
 * Downloads one URI through UnityWebRequest in a coroutine run by CoroutineManager, and reports
 * progress, success and failure through events. send() builds the request and starts
 * connect_coroutine, which polls until the request is done and then checks the status, the data
 * and an optional MD5. Every failure goes through on_failure, which either ends the request or
 * disposes it and calls send() again after a growing delay. m_is_ongoing keeps a second run from
 * starting while one is live.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadRequest
{
    public DownloadRequest(string uri, string md5 = null)
    {
        Uri = uri;
        Status = RequestStatus.NotStarted;
        MD5 = md5;
    }

    public DownloadRequest(string uri, int num_retries, string md5 = null) : this(uri, md5)
    {
        m_num_retries = num_retries;
    }

    #region Events

    public event System.Action<DownloadRequest> on_succeeded_event;
    public event System.Action<DownloadRequest> on_failed_event;
    public event System.Action<DownloadRequest, string> on_hash_failed_event;
    public event System.Action<float> on_progress_update_event;

    #endregion // Events

    #region Properties

    public string Uri { get; protected set; } //request target

    public string MD5 { get; protected set; }

    /// <summary>
    /// Bytes received
    /// </summary>
    public byte[] Data { get; protected set; } // the result

    public long ResponseCode { get; protected set; } // the response code

    public string ErrorMessage { get; protected set; }

    public RequestStatus Status { get; protected set; }

    public string Text
    {
        get
        {
            if (Data == null)
            {
                return null;
            }

            return System.Text.Encoding.UTF8.GetString(Data, 0, Data.Length);
        }
    }

    /// <summary>
    /// Download progress (including the initial request) (0-1 range)
    /// </summary>
    public float Progress
    {
        // Raises on_progress_update_event on every set, so listeners hear once per polled frame
        // even when the value has not changed.
        protected set
        {
            m_progress = value;
            if (on_progress_update_event != null)
            {
                on_progress_update_event(m_progress);
            }
        }

        get { return m_progress; }
    }

    #endregion // Properties

    protected const string CONNECT_COROUTINE_NAME = "connect_coroutine";
    protected static readonly YieldInstruction WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();

    /// <summary>
    /// Retry n waits on entry n-1: 4, 8, 12, then 16 seconds.
    /// </summary>
    protected static readonly YieldInstruction[] WAIT_RETRY_INTERVALS = new YieldInstruction[]
    {
        new WaitForSeconds(4.0f),
        new WaitForSeconds(8.0f),
        new WaitForSeconds(12.0f),
        new WaitForSeconds(16.0f)
    };

    //typical web request objects
    protected UnityWebRequest m_request = null;

    protected bool m_is_ongoing = false;
    protected bool m_cancel_requested = false;

    protected int m_num_retries;
    protected int m_retry_count;

    protected float m_progress = 0;

    /// <summary>
    /// Does nothing while a run is live. Each call builds a fresh UnityWebRequest, because
    /// on_failure disposes the old one before it calls back in.
    /// </summary>
    public virtual void send()
    {
        if (!m_is_ongoing)
        {
            m_is_ongoing = true;

            m_request = UnityWebRequest.Get(Uri);

            CoroutineManager.Instance.start_coroutine(this, CONNECT_COROUTINE_NAME, connect_coroutine());
        }
    }

    /// <summary>
    /// Only sets a flag. The coroutine checks it before a retry delay and on each polled frame,
    /// then fails with status Canceled and does not retry.
    /// </summary>
    public void cancel()
    {
        m_cancel_requested = true;
    }

    protected virtual IEnumerator connect_coroutine()
    {
        if (m_retry_count > 0)
        {
            if (m_cancel_requested)
            {
                on_failure("Canceled", true);
                yield break;
            }

            // on_failure has already incremented m_retry_count, so the first retry uses index 0 (4
            // s). From the fifth retry on, the index check fails and last() is used.
            int index = m_retry_count - 1;

            if (WAIT_RETRY_INTERVALS.is_index_valid(index))
            {
                yield return WAIT_RETRY_INTERVALS[index];
            }
            else
            {
                yield return WAIT_RETRY_INTERVALS.last();
            }
        }

        m_request.SendWebRequest();
        Status = RequestStatus.Ongoing;

        while (!m_request.isDone)
        {
            if (m_cancel_requested)
            {
                on_failure("Canceled", true);
                yield break;
            }

            Progress = m_request.downloadProgress;

            yield return WAIT_FOR_END_OF_FRAME;
        }

        Progress = 1.0f;
        ResponseCode = m_request.responseCode;
        // Network errors and HTTP error statuses count as failure here. Other responses continue
        // to the data and hash checks.
        if (m_request.isNetworkError || m_request.isHttpError)
        {
            on_failure(m_request.error, false);
        }
        else
        {
            Data = m_request.downloadHandler.data;

            if (Data == null ||
                Data.Length <= 0)
            {
                on_failure("Received null or empty data", false);
                yield break;
            }

            // A null or empty MD5 skips the check. The match ignores case, so upper- and
            // lower-case hex digests compare equal.
            if (!string.IsNullOrEmpty(MD5))
            {
                var data_md5 = CryptoUtilities.md5_hash(Data);
                if (string.Compare(data_md5, MD5, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Handlers get the computed digest before on_failure decides on a retry, so
                    // this can fire once per attempt.
                    if (on_hash_failed_event != null)
                    {
                        on_hash_failed_event(this, data_md5);
                    }

                    on_failure("Failed hash check", false);
                    yield break;
                }
            }

            // Status and m_is_ongoing are final before handlers run, and the request is disposed
            // only after they return.
            Status = RequestStatus.Succeeded;
            m_is_ongoing = false;

            invoke_on_succeeded_event();

            m_request.Dispose();
        }
    }

    protected virtual void on_failure(string error_message, bool is_canceled)
    {
        m_is_ongoing = false;

        // The count is compared before it is incremented. With m_num_retries 2, failures at counts
        // 0, 1 and 2 retry and the fourth failure ends the request. With 0, one retry still
        // happens. A cancel always ends it.
        if (is_canceled || m_retry_count++ > m_num_retries)
        {
            ErrorMessage = error_message;

            Status = is_canceled ?
                RequestStatus.Canceled :
                RequestStatus.Failed
                ;

            invoke_on_failed_event();

            m_request.Dispose();
        }
        else
        {
            // m_is_ongoing was cleared above, so send() passes its guard and starts a new
            // coroutine under the same name.
            CoroutineManager.Instance.stop_coroutine(this, CONNECT_COROUTINE_NAME);
            m_request.Dispose();

            send();
        }
    }

    protected virtual void invoke_on_succeeded_event()
    {
        if (on_succeeded_event != null)
        {
            on_succeeded_event(this);
        }
    }

    protected virtual void invoke_on_failed_event()
    {
        if (on_failed_event != null)
        {
            on_failed_event(this);
        }
    }

    /// <summary>
    /// NotStarted is -1, so Ongoing is 0, Succeeded 1, Failed 2 and Canceled 3.
    /// </summary>
    public enum RequestStatus
    {
        NotStarted = -1,
        Ongoing,
        Succeeded,
        Failed,
        Canceled
    }
}

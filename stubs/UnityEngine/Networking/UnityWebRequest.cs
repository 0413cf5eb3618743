// Stand-in for the engine's UnityEngine.Networking.UnityWebRequest and its download/upload
// handlers: a real HTTP request that finishes asynchronously (SendWebRequest returns an
// AsyncOperation that a coroutine can yield on).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		private HttpJob m_job;
		private UnityWebRequestAsyncOperation m_operation;

		public UnityWebRequest() {}

		public UnityWebRequest(string url) { this.url = url; }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			foreach (KeyValuePair<string, string> h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
			return request;
		}

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public bool isDone { get { return m_job != null && m_job.done; } }
		public bool isNetworkError { get { return isDone && m_job.network_error != null; } }
		public bool isHttpError { get { return responseCode >= 400; } }
		public long responseCode { get { return isDone && m_job.network_error == null ? m_job.status_code : 0; } }
		public float downloadProgress { get { return m_job == null ? 0f : m_job.progress; } }
		/// <summary>
		/// Reads 0 until the request has finished and 1 after, so it does not follow the bytes sent
		/// as the engine's uploadProgress does.
		/// </summary>
		public float uploadProgress { get { return isDone ? 1f : 0f; } }

		public string error
		{
			get
			{
				if (!isDone) return null;
				if (m_job.network_error != null) return m_job.network_error;
				if (m_job.status_code >= 400) return "HTTP/1.1 " + m_job.status_code + " " + m_job.reason;
				return null;
			}
		}

		/// <summary>
		/// Headers set after SendWebRequest are stored but never sent; the engine throws
		/// InvalidOperationException in that case.
		/// </summary>
		public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A second call hands back the same operation and sends nothing more, whereas the
			// engine throws InvalidOperationException when a request is sent twice.
			if (m_operation != null) return m_operation;
			m_operation = new UnityWebRequestAsyncOperation(this);
			m_job = new HttpJob();
			byte[] payload = uploadHandler != null ? uploadHandler.data : null;
			string content_type = uploadHandler != null ? uploadHandler.contentType : null;
			Dictionary<string, string> headers = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> h in m_headers)
			{
				if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) content_type = h.Value;
				else headers[h.Key] = h.Value;
			}
			HttpJob job = m_job;
			UnityWebRequestAsyncOperation op = m_operation;
			DownloadHandler handler = downloadHandler;
			m_job.start(method, url, payload, content_type, headers, timeout,
				() => { if (handler != null) handler.store_data(job.body); },
				() => op.set_done());
			return m_operation;
		}

		[Obsolete] public AsyncOperation Send() { return SendWebRequest(); }

		public void Abort()
		{
			if (m_job != null) m_job.abort();
		}

		public void Dispose()
		{
			Abort();
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; private set; }

		public override float progress { get { return webRequest.downloadProgress; } }
	}

	public class DownloadHandler : IDisposable
	{
		private volatile byte[] m_data;

		internal void store_data(byte[] data) { m_data = data; }

		public bool isDone { get { return m_data != null; } }

		public byte[] data { get { return m_data; } }

		public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }

		public void Dispose() {}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_data;

		public byte[] data { get { return m_data; } }

		public string contentType { get; set; }

		public void Dispose() {}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_data = data;
			contentType = "application/octet-stream";
		}
	}
}

// Stand-in for the engine's WWW: a real HTTP request (GET, or POST when data or a form is given)
// that finishes asynchronously; a coroutine that yields it waits until isDone.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string m_url;
		private readonly HttpJob m_job = new HttpJob();
		private Texture2D m_texture;

		public WWW(string url) : this(url, null, null, "GET") {}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") {}

		public WWW(string url, byte[] postData) : this(url, postData, null, "POST") {}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, postData != null ? "POST" : "GET") {}

		private WWW(string url, byte[] post_data, Dictionary<string, string> headers, string method)
		{
			m_url = url;
			string content_type = "application/x-www-form-urlencoded";
			Dictionary<string, string> others = new Dictionary<string, string>();
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) content_type = h.Value;
					else others[h.Key] = h.Value;
				}
			}
			m_job.start(method, url, post_data, content_type, others, 0, null, null);
		}

		public string url { get { return m_url; } }

		public bool isDone { get { return m_job.done; } }

		public override bool keepWaiting { get { return !m_job.done; } }

		public float progress { get { return m_job.progress; } }

		public float uploadProgress { get { return m_job.done ? 1f : 0f; } }

		/// <summary>Null on success; the network error, or the HTTP status line for a status of 400 and above.</summary>
		public string error
		{
			get
			{
				if (!m_job.done) return null;
				if (m_job.network_error != null) return m_job.network_error;
				if (m_job.status_code >= 400) return m_job.status_code + " " + m_job.reason;
				return null;
			}
		}

		public byte[] bytes { get { return m_job.done ? m_job.body : new byte[0]; } }

		public string text { get { return m_job.done ? Encoding.UTF8.GetString(m_job.body) : string.Empty; } }

		public Dictionary<string, string> responseHeaders
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>(m_job.done ? m_job.response_headers : new Dictionary<string, string>());
				if (m_job.done && m_job.network_error == null) h["STATUS"] = "HTTP/1.1 " + m_job.status_code + " " + m_job.reason;
				return h;
			}
		}

		/// <summary>The downloaded image (PNG/JPG) decoded into a texture.</summary>
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					if (m_job.done) m_texture.LoadImage(m_job.body);
				}
				return m_texture;
			}
		}

		public void Dispose()
		{
			m_job.abort();
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		/// <summary>
		/// The encoding argument is ignored here and in UnEscapeURL: Uri.EscapeDataString always
		/// escapes UTF-8. The engine uses the encoding given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " ")); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}
}

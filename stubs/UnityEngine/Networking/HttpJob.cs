// Part of the engine stand-in: one real HTTP request through System.Net.Http, run off the frame
// loop's thread; WWW and UnityWebRequest read its results once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class HttpJob
	{
		private static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		private volatile bool m_done;

		public long status_code;
		public string reason = string.Empty;
		public byte[] body = new byte[0];
		public string network_error;
		public Dictionary<string, string> response_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public long expected_length = -1;
		public long received;

		public bool done { get { return m_done; } }

		public float progress
		{
			get
			{
				if (m_done) return 1f;
				long length = Interlocked.Read(ref expected_length);
				return length > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / length) : 0f;
			}
		}

		/// <summary>Starts the request; on a pool thread when it ends (also on failure) before_done runs, then done turns true, then after_done runs.</summary>
		public void start(string method, string url, byte[] payload, string content_type, Dictionary<string, string> headers, int timeout_seconds, Action before_done, Action after_done)
		{
			if (timeout_seconds > 0) m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout_seconds));
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
					if (payload != null)
					{
						request.Content = new ByteArrayContent(payload);
						if (!string.IsNullOrEmpty(content_type)) request.Content.Headers.TryAddWithoutValidation("Content-Type", content_type);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
					{
						status_code = (long)response.StatusCode;
						reason = response.ReasonPhrase ?? string.Empty;
						foreach (var h in response.Headers) response_headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in response.Content.Headers) response_headers[h.Key] = string.Join(", ", h.Value);
						Interlocked.Exchange(ref expected_length, response.Content.Headers.ContentLength ?? -1);
						using (System.IO.Stream stream = await response.Content.ReadAsStreamAsync(m_cancel.Token))
						{
							System.IO.MemoryStream buffer = new System.IO.MemoryStream();
							byte[] chunk = new byte[81920];
							int n;
							while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, m_cancel.Token)) > 0)
							{
								buffer.Write(chunk, 0, n);
								Interlocked.Add(ref received, n);
							}
							body = buffer.ToArray();
						}
					}
				}
				catch (OperationCanceledException)
				{
					network_error = m_cancel.IsCancellationRequested ? "Request timeout" : "Request aborted";
				}
				catch (Exception e)
				{
					network_error = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				if (before_done != null) before_done();
				m_done = true;
				if (after_done != null) after_done();
			});
		}

		public void abort()
		{
			if (!m_done) m_cancel.Cancel();
		}
	}
}

// Test double for the maker's web server: an HTTP listener on this machine (localhost) that
// records each request and answers with what the test's function returns (status, content type,
// body). The game's real HTTP path (GCServerCall, HttpCallRequest, the engine's WWW) talks to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class LocalHttpServer : IDisposable
{
	public sealed class Request
	{
		/// <summary>
		/// Filled on the listener thread for each incoming request, then handed to the answer
		/// function.
		/// </summary>
		public string Method;
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public string RawQuery;
		/// <summary>
		/// Body holds the same bytes decoded as UTF-8.
		/// </summary>
		public byte[] BodyBytes;
		public string Body;
		public string ContentType;
		/// <summary>
		/// Header names are matched without regard to case.
		/// </summary>
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Added to under a lock on this list from the listener thread; readers on other threads should
	/// take the same lock.
	/// </summary>
	public readonly List<Request> Requests = new List<Request>();
	/// <summary>
	/// Used only when BinaryAnswer is null; its body is sent as UTF-8 with content type
	/// application/json.
	/// </summary>
	public Func<Request, (int status, string body)> Answer;

	/// <summary>When set, answers in place of Answer with raw bytes and their content type.</summary>
	public Func<Request, (int status, string content_type, byte[] body)> BinaryAnswer;
	public readonly int Port;
	private readonly HttpListener m_listener = new HttpListener();

	public LocalHttpServer()
	{
		// Binding port 0 on loopback lets the OS pick a free port. It is read and released, then
		// the listener takes it under localhost.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_listener.Prefixes.Add("http://localhost:" + Port + "/");
		m_listener.Start();
		// A background thread does not keep the process alive after the tests finish.
		new Thread(serve) { IsBackground = true }.Start();
	}

	private void serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				// Blocks until a request arrives. It throws once Dispose stops the listener, which
				// ends the loop.
				context = m_listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}

			Request request = new Request();
			request.Method = context.Request.HttpMethod;
			request.Path = context.Request.Url.AbsolutePath;
			request.RawQuery = context.Request.Url.Query;
			foreach (string key in context.Request.QueryString.AllKeys)
			{
				// A query item without an equals sign comes back under a null key and is skipped.
				if (key != null)
				{
					request.Query[key] = context.Request.QueryString[key];
				}
			}

			using (MemoryStream body = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(body);
				request.BodyBytes = body.ToArray();
				request.Body = Encoding.UTF8.GetString(request.BodyBytes);
			}

			foreach (string header in context.Request.Headers.AllKeys)
			{
				request.Headers[header] = context.Request.Headers[header];
			}

			request.ContentType = context.Request.ContentType;
			lock (Requests)
			{
				Requests.Add(request);
			}

			(int status, string content_type, byte[] body) answer;
			try
			{
				if (BinaryAnswer != null)
				{
					answer = BinaryAnswer(request);
				}
				else
				{
					(int status, string body) text = Answer(request);
					answer = (text.status, "application/json", Encoding.UTF8.GetBytes(text.body));
				}
			}
			catch (Exception e)
			{
				// If the answer function throws, the reply is status 599 with the exception
				// message as a plain-text body, so the caller still gets a response.
				answer = (599, "text/plain", Encoding.UTF8.GetBytes(e.Message));
			}

			byte[] bytes = answer.body;
			context.Response.StatusCode = answer.status;
			context.Response.ContentType = answer.content_type;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			// Closing the response sends it and frees the connection for the next request.
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		// Stopping the listener makes the blocked GetContext throw, which ends the serving thread.
		m_listener.Stop();
		m_listener.Close();
	}
}

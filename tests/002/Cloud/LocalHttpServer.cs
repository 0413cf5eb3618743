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
		public string Method;
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public string RawQuery;
		public string Body;
		public string ContentType;
	}

	public readonly List<Request> Requests = new List<Request>();
	public Func<Request, (int status, string body)> Answer;
	public readonly int Port;
	private readonly HttpListener m_listener = new HttpListener();

	public LocalHttpServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_listener.Prefixes.Add("http://localhost:" + Port + "/");
		m_listener.Start();
		new Thread(serve) { IsBackground = true }.Start();
	}

	private void serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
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
				if (key != null)
				{
					request.Query[key] = context.Request.QueryString[key];
				}
			}

			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				request.Body = reader.ReadToEnd();
			}

			request.ContentType = context.Request.ContentType;
			lock (Requests)
			{
				Requests.Add(request);
			}

			(int status, string body) answer;
			try
			{
				answer = Answer(request);
			}
			catch (Exception e)
			{
				answer = (599, e.Message);
			}

			byte[] bytes = Encoding.UTF8.GetBytes(answer.body);
			context.Response.StatusCode = answer.status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		m_listener.Stop();
		m_listener.Close();
	}
}

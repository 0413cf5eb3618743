// Part of the outside servers' stand-ins: the HTTPS listener that the content and cross-promotion
// stand-ins share. The hosts setting (start/hosts) points all their host names at this machine, port
// 443, so one listener on 127.0.0.1:443 takes their connections, speaks TLS with the stand-ins'
// certificate (StandInCertificate), reads each request and hands its target (path and query) to the
// stand-in that serves the request's Host. An answer other than 200 has no body.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;

public static class HttpsServer
{
	public const int PORT = 443;

	static readonly ConcurrentDictionary<string, Func<string, (int status, string content_type, byte[] body)>> s_hosts =
		new ConcurrentDictionary<string, Func<string, (int, string, byte[])>>(StringComparer.OrdinalIgnoreCase);
	static readonly object s_lock = new object();
	static TcpListener s_listener;

	/// <summary>
	/// Serves the host's GET requests with the stand-in's answer to their target; false where the
	/// port or the certificate can't be had.
	/// </summary>
	public static bool serve(string host, Func<string, (int status, string content_type, byte[] body)> answer, int port = PORT)
	{
		lock (s_lock) {
			if (s_listener == null) {
				if (StandInCertificate.load() == null) return false;
				try {
					var listener = new TcpListener(IPAddress.Loopback, port);
					listener.Start();
					s_listener = listener;
				}
				catch (SocketException) {
					return false;
				}
				new Thread(accept) { IsBackground = true, Name = "HttpsServer" }.Start();
			}
			s_hosts[host] = answer;
			return true;
		}
	}

	static void accept()
	{
		try {
			while (true) {
				TcpClient client = s_listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => handle(client));
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	static void handle(TcpClient client)
	{
		using (client)
		using (var stream = new SslStream(client.GetStream())) {
			try {
				stream.AuthenticateAsServer(StandInCertificate.load());
				string[] request = read_line(stream).Split(' ');
				string host = string.Empty;
				string line;
				while (!string.IsNullOrEmpty(line = read_line(stream))) {
					int colon = line.IndexOf(':');
					if (colon > 0 && line.Substring(0, colon).Trim().Equals("Host", StringComparison.OrdinalIgnoreCase)) {
						host = line.Substring(colon + 1).Trim().Split(':')[0];
					}
				}
				Func<string, (int, string, byte[])> answer;
				(int status, string content_type, byte[] body) = (404, null, new byte[0]);
				if (request.Length < 3) status = 400;
				else if (request[0] != "GET") status = 405;
				else if (s_hosts.TryGetValue(host, out answer)) (status, content_type, body) = answer(request[1]);
				if (status != 200) body = new byte[0];
				var head = new StringBuilder("HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\n");
				if (content_type != null) head.Append("Content-Type: " + content_type + "\r\n");
				head.Append("Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				byte[] head_bytes = Encoding.ASCII.GetBytes(head.ToString());
				stream.Write(head_bytes, 0, head_bytes.Length);
				stream.Write(body, 0, body.Length);
			}
			catch (IOException) { }
			catch (AuthenticationException) { }
		}
	}

	static string read_line(Stream stream)
	{
		var line = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n') {
			if (b != '\r') line.Append((char)b);
		}
		return line.ToString();
	}
}

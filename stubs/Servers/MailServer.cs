// Stand-in for the mail server that the game's send-feedback screen mails through (the host and port of
// the A/B values Feedback.SenderHost and Feedback.SenderPort: email-smtp.us-east-1.amazonaws.com:587).
// It speaks SMTP as System.Net.Mail's client uses it with SSL on, on 127.0.0.1:587: the greeting, EHLO
// offering STARTTLS, the TLS handshake with the stand-ins' certificate (StandInCertificate), EHLO again
// offering AUTH LOGIN, the login (a user name and a password, both needed), then MAIL FROM, RCPT TO and
// DATA; mail is taken only over TLS and after the login. Each message taken is kept as it came, with the
// envelope's sender and the login in front, as <Mailbox>/<time>-<n>.eml, where a reader finds it. The
// host name points at this machine by the hosts setting (start/hosts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;

public sealed class MailServer
{
	public const int PORT = 587;
	public const string HOST = "email-smtp.us-east-1.amazonaws.com";

	public static readonly string Mailbox = Path.Combine(AppContext.BaseDirectory, "mail");

	static MailServer s_instance;
	static int s_count;

	readonly TcpListener m_listener;

	MailServer(TcpListener listener)
	{
		m_listener = listener;
		new Thread(serve) { IsBackground = true, Name = "MailServer" }.Start();
	}

	/// <summary>Starts answering on 127.0.0.1 (once a process); null where the port or the certificate can't be had.</summary>
	public static MailServer start(int port = PORT)
	{
		if (s_instance != null) return s_instance;
		if (StandInCertificate.load() == null) return null;
		try {
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			s_instance = new MailServer(listener);
		}
		catch (SocketException) {
			return null;
		}
		return s_instance;
	}

	void serve()
	{
		try {
			while (true) {
				TcpClient client = m_listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => handle(client));
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	static void handle(TcpClient client)
	{
		Stream stream = client.GetStream();
		try {
			bool tls = false;
			string user = null;
			string sender = null;
			var recipients = new List<string>();
			write(stream, "220 " + HOST + " ESMTP");
			while (true) {
				string line = read_line(stream);
				if (line == null) return;
				int space = line.IndexOf(' ');
				string verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
				string argument = space < 0 ? string.Empty : line.Substring(space + 1);
				if (verb == "EHLO") {
					write(stream, "250-" + HOST + "\r\n" + (tls ? "250 AUTH LOGIN" : "250 STARTTLS"));
				}
				else if (verb == "HELO") write(stream, "250 " + HOST);
				else if (verb == "STARTTLS" && !tls) {
					write(stream, "220 Ready to start TLS");
					var secure = new SslStream(stream);
					secure.AuthenticateAsServer(StandInCertificate.load());
					stream = secure;
					tls = true;
				}
				else if (verb == "QUIT") {
					write(stream, "221 Bye");
					return;
				}
				else if (verb == "NOOP") write(stream, "250 Ok");
				else if (verb == "RSET") {
					sender = null;
					recipients.Clear();
					write(stream, "250 Ok");
				}
				else if (!tls) write(stream, "530 Must issue a STARTTLS command first");
				else if (verb == "AUTH") {
					user = login(stream, argument);
					write(stream, user != null ? "235 Authentication successful" : "535 Authentication credentials invalid");
				}
				else if (user == null) write(stream, "530 Authentication required");
				else if (verb == "MAIL" && argument.ToUpperInvariant().StartsWith("FROM:")) {
					sender = address(argument.Substring(5));
					recipients.Clear();
					write(stream, sender != null ? "250 Ok" : "501 Invalid sender address");
				}
				else if (verb == "RCPT" && argument.ToUpperInvariant().StartsWith("TO:")) {
					string recipient = address(argument.Substring(3));
					if (sender == null) write(stream, "503 Need MAIL command");
					else if (recipient == null) write(stream, "501 Invalid recipient address");
					else {
						recipients.Add(recipient);
						write(stream, "250 Ok");
					}
				}
				else if (verb == "DATA") {
					if (recipients.Count == 0) {
						write(stream, "503 Need RCPT command");
						continue;
					}
					write(stream, "354 End data with <CR><LF>.<CR><LF>");
					string kept = keep(stream, sender, recipients, user);
					if (kept == null) return;
					write(stream, "250 Ok: kept as " + Path.GetFileName(kept));
					sender = null;
					recipients.Clear();
				}
				else write(stream, "502 Command not implemented");
			}
		}
		catch (IOException) { }
		catch (AuthenticationException) { }
		finally {
			stream.Dispose();
			client.Dispose();
		}
	}

	/// <summary>AUTH LOGIN: the user name (given with the command or asked for) and the password, in base64; null where either is missing or not base64.</summary>
	static string login(Stream stream, string argument)
	{
		string[] parts = argument.Split(' ');
		if (!parts[0].Equals("LOGIN", StringComparison.OrdinalIgnoreCase)) return null;
		string user = parts.Length > 1 ? parts[1] : null;
		if (user == null) {
			write(stream, "334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
			user = read_line(stream);
		}
		write(stream, "334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
		string password = read_line(stream);
		try {
			user = Encoding.UTF8.GetString(Convert.FromBase64String(user ?? string.Empty));
			password = Encoding.UTF8.GetString(Convert.FromBase64String(password ?? string.Empty));
		}
		catch (FormatException) {
			return null;
		}
		return user.Length > 0 && password.Length > 0 ? user : null;
	}

	/// <summary>The address of a MAIL FROM or RCPT TO argument, "&lt;address&gt;" with any parameters after it.</summary>
	static string address(string argument)
	{
		argument = argument.Trim();
		int end = argument.IndexOf('>');
		if (!argument.StartsWith("<") || end < 0) return null;
		string address = argument.Substring(1, end - 1);
		return address.Contains("@") ? address : null;
	}

	/// <summary>Reads the message up to its lone "." line (undoing the dot-stuffing) and keeps it in the mailbox; the file's path, or null where the connection ended first.</summary>
	static string keep(Stream stream, string sender, List<string> recipients, string user)
	{
		var message = new StringBuilder();
		message.Append("Return-Path: <" + sender + ">\r\n");
		message.Append("Received: by " + HOST + " with ESMTPSA (LOGIN " + user + ") for <" + string.Join(">, <", recipients) + ">; " + DateTime.UtcNow.ToString("r") + "\r\n");
		string line;
		while ((line = read_line(stream)) != ".") {
			if (line == null) return null;
			message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
		}
		Directory.CreateDirectory(Mailbox);
		string path = Path.Combine(Mailbox, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref s_count) + ".eml");
		File.WriteAllText(path, message.ToString(), Encoding.UTF8);
		return path;
	}

	static void write(Stream stream, string reply)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
		stream.Write(bytes, 0, bytes.Length);
		stream.Flush();
	}

	/// <summary>One line without its end; null at the end of the stream.</summary>
	static string read_line(Stream stream)
	{
		var line = new List<byte>();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n') {
			if (b != '\r') line.Add((byte)b);
		}
		return b < 0 && line.Count == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
	}
}

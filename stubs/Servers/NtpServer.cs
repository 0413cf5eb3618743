// Stand-in for the public NTP time servers that the game's NetworkStateManager asks for the date:
// answers each 48-byte client request on UDP with a server reply whose transmit timestamp is this
// machine's clock. The NTP host names are pointed at this machine by a hosts setting (start/hosts).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class NtpServer : IDisposable
{
	public const int PORT = 123;
	const int MESSAGE_SIZE = 48;
	static readonly DateTime NTP_EPOCH = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	readonly UdpClient m_socket;

	NtpServer(UdpClient socket)
	{
		m_socket = socket;
		new Thread(serve) { IsBackground = true, Name = "NtpServer" }.Start();
	}

	/// <summary>Starts answering on 127.0.0.1; null where the port can't be had.</summary>
	public static NtpServer start(int port = PORT)
	{
		try {
			return new NtpServer(new UdpClient(new IPEndPoint(IPAddress.Loopback, port)));
		}
		catch (SocketException) {
			return null;
		}
	}

	void serve()
	{
		try {
			while (true) {
				var client = new IPEndPoint(IPAddress.Any, 0);
				byte[] request = m_socket.Receive(ref client);
				if (request.Length < MESSAGE_SIZE) continue;
				m_socket.Send(reply(DateTime.UtcNow), MESSAGE_SIZE, client);
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	/// <summary>A server-mode reply (version 3, stratum 1) with every timestamp set to the time.</summary>
	public static byte[] reply(DateTime utc)
	{
		var data = new byte[MESSAGE_SIZE];
		data[0] = 0x1C;
		data[1] = 1;
		double seconds = (utc - NTP_EPOCH).TotalSeconds;
		uint whole = (uint)Math.Floor(seconds);
		uint fraction = (uint)((seconds - Math.Floor(seconds)) * 4294967296.0);
		for (int offset = 16; offset <= 40; offset += 8) {
			write(data, offset, whole);
			write(data, offset + 4, fraction);
		}
		return data;
	}

	static void write(byte[] data, int offset, uint value)
	{
		data[offset] = (byte)(value >> 24);
		data[offset + 1] = (byte)(value >> 16);
		data[offset + 2] = (byte)(value >> 8);
		data[offset + 3] = (byte)value;
	}

	public void Dispose() { m_socket.Dispose(); }
}

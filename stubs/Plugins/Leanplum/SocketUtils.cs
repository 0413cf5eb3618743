// Stand-in for the Leanplum SDK's socket plumbing (LeanplumSDK.ITcpClient, SocketUtils,
// SocketUtilsFactory): the TCP client interface the project's TcpClientWrapper implements, and the
// socket helper slot the game fills at start. Nothing opens a socket here.
using System.IO;
using System.Net;

namespace LeanplumSDK
{
	public interface ITcpClient
	{
		EndPoint GetLocalEndpoint();
		EndPoint GetRemoteEndpoint();
		Stream GetStream();
		void Close();
	}

	public class SocketUtils
	{
	}

	public static class SocketUtilsFactory
	{
		public static SocketUtils Utils { get; set; }
	}
}

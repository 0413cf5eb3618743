/*
 * Adapts a System.Net.Sockets.TcpClient to the ITcpClient interface. Each member forwards to the
 * single client created in the constructor. The host and port constructor connects at
 * construction, while the parameterless one leaves the client unconnected.
 */
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace LeanplumSDK
{
    /// <summary>
    /// Wrapper class for a TCP communication client, implementing ITcpClient.
    /// </summary>
    public class TcpClientWrapper : ITcpClient
    {
        TcpClient tcpClient;

        public TcpClientWrapper()
        {
            tcpClient = new TcpClient();
        }

        public TcpClientWrapper(string host, int port)
        {
            tcpClient = new TcpClient(host, port);
        }

        public TcpClient GetClient
        {
            get { return tcpClient; }
        }

        public EndPoint GetLocalEndpoint()
        {
            // Client is the underlying Socket, so both endpoint getters read from that connected
            // socket.
            return tcpClient.Client.LocalEndPoint;
        }

        public EndPoint GetRemoteEndpoint()
        {
            return tcpClient.Client.RemoteEndPoint;
        }

        public Stream GetStream()
        {
            return tcpClient.GetStream();
        }

        public void Close()
        {
            tcpClient.Close();
        }
    }
}

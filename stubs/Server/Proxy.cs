// Stand-in for a proxy server between the client and the simulation server, to try the client's
// proxy settings (LoginForm's SaveProxySettings; Sydelia.March.Connectivity): on one port of
// 127.0.0.1 it takes an HTTP CONNECT request (type 2 in the settings; any Proxy-Authorization is
// accepted) or a SOCKS4 CONNECT (type 1), connects to the address asked for and then passes the
// bytes both ways until one side closes. Tunnels counts the connections made.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sydelia.StandInServer
{
	public class Proxy
	{
		private TcpListener listener;

		public int Port;
		public int Tunnels;

		public Proxy(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Accept()
		{
			while (true)
			{
				ThreadPool.QueueUserWorkItem(Serve, listener.AcceptTcpClient());
			}
		}

		private void Serve(object state)
		{
			TcpClient client = (TcpClient)state;
			TcpClient target = new TcpClient();
			try
			{
				NetworkStream stream = client.GetStream();
				BinaryReader reader = new BinaryReader(stream);
				int first = stream.ReadByte();
				if (first == 4)
				{
					// SOCKS4: command, port, IPv4 address, user id ending in 0; reply 90 = granted.
					byte[] request = reader.ReadBytes(7);
					while (stream.ReadByte() > 0)
					{
					}
					int port = request[1] << 8 | request[2];
					target.Connect(new IPAddress(new byte[] { request[3], request[4], request[5], request[6] }), port);
					stream.Write(new byte[] { 0, 90, request[1], request[2], request[3], request[4], request[5], request[6] }, 0, 8);
				}
				else
				{
					// HTTP: "CONNECT host:port HTTP/1.0", headers, an empty line.
					StringBuilder head = new StringBuilder(((char)first).ToString());
					while (!head.ToString().EndsWith("\r\n\r\n"))
					{
						head.Append((char)reader.ReadByte());
					}
					string[] address = head.ToString().Split(' ')[1].Split(':');
					target.Connect(address[0], int.Parse(address[1]));
					byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 Connection established\r\n\r\n");
					stream.Write(reply, 0, reply.Length);
				}
				Interlocked.Increment(ref Tunnels);
				Console.WriteLine("proxy: {0} tunnel to {1}", first == 4 ? "SOCKS4" : "HTTP", target.Client.RemoteEndPoint);
				ThreadPool.QueueUserWorkItem(delegate { Pass(target.GetStream(), stream, client, target); });
				Pass(stream, target.GetStream(), client, target);
			}
			catch (Exception ex)
			{
				Console.WriteLine("proxy: " + ex.Message);
				client.Close();
				target.Close();
			}
		}

		// Copies from one side to the other until either ends, then closes both.
		private static void Pass(Stream from, Stream to, TcpClient client, TcpClient target)
		{
			try
			{
				from.CopyTo(to);
			}
			catch (Exception)
			{
			}
			client.Close();
			target.Close();
		}
	}
}

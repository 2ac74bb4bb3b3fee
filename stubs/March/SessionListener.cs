// Server side of the Sydelia.March stand-in (no counterpart in the client): the listener that the
// stand-in server (stubs/Server) takes its sessions from. Use:
//     SessionListener listener = new SessionListener(IPAddress.Loopback, port);
//     listener.SessionAccepted += delegate(object sender, SessionEventArgs e)
//     {
//         e.Session.MessageReceived += ...;   // e.Message as CommonMessage; answer with e.Session.Send
//         e.Session.Closed += ...;
//         e.Session.ExceptionCaught += ...;
//     };
//     listener.Start(); ... listener.Stop();
// SessionAccepted is raised on the accept thread before the session reads anything (e.Message is
// null). The accepted session then behaves as a client session does (Session.cs): Started,
// MessageReceived and Closed on its own worker thread; Close() ends it. It cannot be started again.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sydelia.March.Session.AIO;

namespace Sydelia.March.Server
{
	public class SessionListener
	{
		private TcpListener listener;

		public event SessionEventHandler SessionAccepted;

		public SessionListener(IPAddress address, int port)
		{
			this.listener = new TcpListener(address, port);
		}

		public void Start()
		{
			this.listener.Start();
			Thread thread = new Thread(this.Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>Stops accepting; sessions already accepted go on.</summary>
		public void Stop()
		{
			this.listener.Stop();
		}

		private void Accept()
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = this.listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;	// stopped
				}
				SocketSession session = new SocketSession(socket);
				SessionEventHandler handler = this.SessionAccepted;
				if (handler != null)
				{
					handler(this, new SessionEventArgs(session, null));
				}
				session.Start();
			}
		}
	}
}

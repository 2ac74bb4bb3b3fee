// Stand-in for the session part of Sydelia.March (Sydelia.March.dll): ISession and its events,
// Utility.SessionFactory and Session.AIO.RemoteSocketClosedException. A session is a TCP connection
// that carries CommonMessages (the framing is in CommonMessage.cs). Start() returns at once; a worker
// thread connects (through the proxy, if any), raises Started, then MessageReceived for each message
// and at the end Closed, all on that thread. A failed connect raises only ExceptionCaught (with the
// SocketException). When the peer ends a started session that was not closed here, ExceptionCaught
// gets a RemoteSocketClosedException before Closed. An exception thrown by a handler goes to
// ExceptionCaught. After Close the session can be started again.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sydelia.March.Message.Binary;

namespace Sydelia.March
{
	public delegate void SessionEventHandler(object sender, SessionEventArgs e);

	public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

	public class SessionEventArgs : EventArgs
	{
		private ISession session;
		private object message;

		public SessionEventArgs(ISession session, object message)
		{
			this.session = session;
			this.message = message;
		}

		public ISession Session { get { return this.session; } }
		/// <summary>The CommonMessage received; null for the other events.</summary>
		public object Message { get { return this.message; } }
	}

	public class ExceptionEventArgs : EventArgs
	{
		private Exception cause;

		public ExceptionEventArgs(Exception cause)
		{
			this.cause = cause;
		}

		public Exception Cause { get { return this.cause; } }
	}

	public interface ISession
	{
		bool IsStarted { get; }
		void Start();
		CloseFuture Close();
		void Send(CommonMessage message);
		event SessionEventHandler Started;
		event SessionEventHandler MessageReceived;
		event SessionEventHandler Closed;
		event ExceptionEventHandler ExceptionCaught;
	}

	/// <summary>
	/// What Close() returns. Complete() waits until the session's worker has stopped reading; called
	/// on that worker (from a handler) it returns at once.
	/// </summary>
	public class CloseFuture
	{
		private Thread worker;
		private WaitHandle stopped;

		internal CloseFuture(Thread worker, WaitHandle stopped)
		{
			this.worker = worker;
			this.stopped = stopped;
		}

		public void Complete()
		{
			if (this.stopped != null && Thread.CurrentThread != this.worker)
			{
				this.stopped.WaitOne();
			}
		}
	}
}

namespace Sydelia.March.Utility
{
	public class SessionFactory
	{
		public static ISession CreateSession(Connectivity connectivity)
		{
			return new Sydelia.March.Session.AIO.SocketSession(connectivity);
		}
	}
}

namespace Sydelia.March.Session.AIO
{
	public class RemoteSocketClosedException : Exception
	{
		public RemoteSocketClosedException(Exception cause) : base("The remote side closed the connection.", cause)
		{
		}
	}

	internal class SocketSession : ISession
	{
		/// <summary>One run of the session, from Start to the end of its worker.</summary>
		private class Connection
		{
			public Socket Socket;
			public Stream Stream;
			public bool Closing;
			public Thread Worker;
			public ManualResetEvent Stopped = new ManualResetEvent(false);
		}

		private readonly object sync = new object();
		private Connectivity connectivity;
		private Socket accepted;
		private Connection current;

		public event SessionEventHandler Started;
		public event SessionEventHandler MessageReceived;
		public event SessionEventHandler Closed;
		public event ExceptionEventHandler ExceptionCaught;

		public SocketSession(Connectivity connectivity)
		{
			this.connectivity = connectivity;
		}

		/// <summary>A session on a connection that a SessionListener accepted: it starts only once.</summary>
		public SocketSession(Socket accepted)
		{
			this.accepted = accepted;
		}

		/// <summary>True from Start until the session is closed here or by the peer.</summary>
		public bool IsStarted
		{
			get { lock (this.sync) { return this.current != null && !this.current.Closing; } }
		}

		public void Start()
		{
			lock (this.sync)
			{
				if (this.IsStarted)
				{
					throw new InvalidOperationException("The session is already started.");
				}
				if (this.connectivity == null && this.accepted == null)
				{
					throw new InvalidOperationException("An accepted session cannot be started again.");
				}
				Connection c = new Connection();
				c.Socket = this.accepted ?? new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				this.accepted = null;
				c.Worker = new Thread(this.Run);
				c.Worker.IsBackground = true;
				this.current = c;
				c.Worker.Start(c);
			}
		}

		public CloseFuture Close()
		{
			Connection c;
			bool shut;
			lock (this.sync)
			{
				c = this.current;
				shut = c != null && !c.Closing;
				if (shut)
				{
					c.Closing = true;
				}
			}
			if (shut)
			{
				// Shutdown wakes the worker from a blocking read; it then raises Closed.
				try { c.Socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
				c.Socket.Close();
			}
			return c == null ? new CloseFuture(null, null) : new CloseFuture(c.Worker, c.Stopped);
		}

		public void Send(CommonMessage message)
		{
			Stream stream;
			lock (this.sync)
			{
				stream = this.current == null || this.current.Closing ? null : this.current.Stream;
			}
			if (stream == null)
			{
				throw new InvalidOperationException("The session is not started.");
			}
			byte[] bytes = message.ToBytes();
			lock (stream)
			{
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		private void Run(object state)
		{
			Connection c = (Connection)state;
			Exception cause = null;
			try
			{
				if (!c.Socket.Connected)
				{
					this.Connect(c.Socket);
				}
			}
			catch (Exception ex)
			{
				cause = ex;
			}
			bool closedHere;
			lock (this.sync)
			{
				closedHere = c.Closing;
				if (cause == null && !closedHere)
				{
					c.Stream = new NetworkStream(c.Socket);
				}
				c.Closing = c.Stream == null;
			}
			if (c.Stream == null)
			{
				c.Socket.Close();
				c.Stopped.Set();
				if (cause != null && !closedHere)
				{
					this.RaiseException(cause);
				}
				return;
			}

			this.Raise(this.Started, null);
			BinaryReader reader = new BinaryReader(c.Stream);
			try
			{
				while (true)
				{
					this.Raise(this.MessageReceived, CommonMessage.Read(reader));
				}
			}
			catch (Exception ex)
			{
				cause = ex;
			}
			lock (this.sync)
			{
				closedHere = c.Closing;
				c.Closing = true;
			}
			c.Socket.Close();
			c.Stopped.Set();
			if (!closedHere)
			{
				this.RaiseException(new RemoteSocketClosedException(cause));
			}
			this.Raise(this.Closed, null);
		}

		/// <summary>Connects to Host:Port, directly or through an HTTP (CONNECT) or SOCKS4 proxy.</summary>
		private void Connect(Socket socket)
		{
			Connectivity c = this.connectivity;
			int port = int.Parse(c.Port);
			if (c.ProxyType == Connectivity.ProxyTypes.None)
			{
				socket.Connect(c.Host, port);
				return;
			}
			socket.Connect(c.ProxyHost, int.Parse(c.ProxyPort));
			NetworkStream stream = new NetworkStream(socket);
			if (c.ProxyType == Connectivity.ProxyTypes.Http)
			{
				string target = c.Host + ":" + c.Port;
				string request = "CONNECT " + target + " HTTP/1.0\r\nHost: " + target + "\r\n";
				if (!string.IsNullOrEmpty(c.Username))
				{
					request += "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(c.Username + ":" + c.Password)) + "\r\n";
				}
				byte[] bytes = Encoding.ASCII.GetBytes(request + "\r\n");
				stream.Write(bytes, 0, bytes.Length);
				// The reply head is read a byte at a time, so nothing after it is taken from the stream.
				StringBuilder head = new StringBuilder();
				while (!head.ToString().EndsWith("\r\n\r\n"))
				{
					int b = stream.ReadByte();
					if (b < 0)
					{
						throw new IOException("The proxy closed the connection.");
					}
					head.Append((char)b);
				}
				string status = head.ToString().Split('\r')[0];
				string[] parts = status.Split(' ');
				if (parts.Length < 2 || parts[1] != "200")
				{
					throw new IOException("The proxy refused the connection: " + status);
				}
			}
			else
			{
				// SOCKS4 CONNECT: version 4, command 1, port, IPv4 address, user id, 0. Reply code 90 = granted.
				IPAddress address = Array.Find(Dns.GetHostAddresses(c.Host), a => a.AddressFamily == AddressFamily.InterNetwork);
				MemoryStream request = new MemoryStream();
				request.WriteByte(4);
				request.WriteByte(1);
				request.WriteByte((byte)(port >> 8));
				request.WriteByte((byte)port);
				request.Write(address.GetAddressBytes(), 0, 4);
				byte[] user = Encoding.ASCII.GetBytes(c.Username ?? "");
				request.Write(user, 0, user.Length);
				request.WriteByte(0);
				stream.Write(request.ToArray(), 0, (int)request.Length);
				byte[] reply = new BinaryReader(stream).ReadBytes(8);
				if (reply.Length < 8 || reply[1] != 90)
				{
					throw new IOException("The SOCKS4 proxy refused the connection.");
				}
			}
		}

		private void Raise(SessionEventHandler handler, object message)
		{
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(this, new SessionEventArgs(this, message));
			}
			catch (Exception ex)
			{
				this.RaiseException(ex);
			}
		}

		private void RaiseException(Exception cause)
		{
			ExceptionEventHandler handler = this.ExceptionCaught;
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(this, new ExceptionEventArgs(cause));
			}
			catch (Exception)
			{
				// Nowhere left to report it; the worker thread must not end the process.
			}
		}
	}
}

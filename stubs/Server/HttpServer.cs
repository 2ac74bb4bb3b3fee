// Stand-in for the product's web site as the launcher and the client reach it: a plain HTTP/1.0
// server on 127.0.0.1 (one request per connection, then close). Route() maps each request to its
// reply; the update server's part is in UpdateSite.cs, the login server's in LoginSite.cs.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sydelia.StandInServer
{
	public class HttpServer
	{
		// The text the launcher looks for in login.aspx to accept the address (004 MainForm.cs).
		public const string SiteMarker = "0EC3894BFCF648348706E67C6504BFD7";

		private TcpListener listener;
		private string dataFolder;
		private UpdateSite updateSite;

		public int Port;
		// The simulation server that logins go on to (LoginSite.cs) and GET /sim/<command> controls.
		public SimServer Sim;

		public HttpServer(int port, string dataFolder)
		{
			this.listener = new TcpListener(IPAddress.Loopback, port);
			this.listener.Start();
			this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			this.dataFolder = Path.GetFullPath(dataFolder);
			this.updateSite = new UpdateSite(Path.Combine(this.dataFolder, "update"), BaseUrl);
		}

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		public void Start()
		{
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					ThreadPool.QueueUserWorkItem(Serve, client);
				}
			}
			catch (SocketException)
			{
				// Stop() ends the listener.
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(object state)
		{
			using (TcpClient client = (TcpClient)state)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					string method, path, query;
					byte[] body = ReadRequest(stream, out method, out path, out query);

					string contentType = "text/xml; charset=utf-8";
					byte[] reply = Route(method, path, query, body, ref contentType);
					string status = reply == null ? "404 Not Found" : "200 OK";
					if (reply == null)
					{
						reply = Encoding.UTF8.GetBytes("Not found: " + path);
						contentType = "text/plain; charset=utf-8";
					}
					byte[] head = Encoding.ASCII.GetBytes(string.Format(
						"HTTP/1.0 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n", status, contentType, reply.Length));
					stream.Write(head, 0, head.Length);
					stream.Write(reply, 0, reply.Length);
				}
				catch (Exception ex)
				{
					Console.WriteLine("http: " + ex.Message);
				}
			}
		}

		// Reads the request line, the headers and a body of Content-Length bytes. The path comes
		// back unescaped and without its query; the query (after '?') as it was sent.
		private static byte[] ReadRequest(Stream stream, out string method, out string path, out string query)
		{
			string[] requestLine = ReadLine(stream).Split(' ');
			method = requestLine[0].ToUpper();
			path = Uri.UnescapeDataString(requestLine[1].Split('?')[0]);
			query = requestLine[1].IndexOf('?') < 0 ? "" : requestLine[1].Substring(requestLine[1].IndexOf('?') + 1);
			int length = 0;
			string line;
			while ((line = ReadLine(stream)) != "")
			{
				if (line.ToLower().StartsWith("content-length:"))
				{
					length = int.Parse(line.Substring(15).Trim());
				}
			}
			byte[] body = new byte[length];
			for (int read = 0, n; read < length; read += n)
			{
				if ((n = stream.Read(body, read, length - read)) == 0)
					throw new IOException("request body cut short");
			}
			return body;
		}

		private static string ReadLine(Stream stream)
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != '\n')
			{
				if (b < 0)
					throw new IOException("connection closed in the request head");
				if (b != '\r')
					line.WriteByte((byte)b);
			}
			return Encoding.UTF8.GetString(line.ToArray());
		}

		// The routes: one branch for each kind of request. Returns null for 404.
		private byte[] Route(string method, string path, string query, byte[] body, ref string contentType)
		{
			// The site address that the launcher's address prompt probes and the client logs in
			// at: GET gives the update server's and the help site's addresses with the marker.
			if (method == "GET" && path.ToLower().EndsWith("/login.aspx"))
			{
				return Encoding.UTF8.GetBytes(string.Format("<site manifestUrl=\"{0}\" baikeUrl=\"{1}\">{2}</site>",
					updateSite.ManifestUrl, BaseUrl + "baike", SiteMarker));
			}

			// The login server: POST login.aspx gives the <r> reply. GET /sim/<command> controls the
			// simulation server (SimServer.Control).
			if (Sim != null && method == "POST" && path.ToLower().EndsWith("/login.aspx"))
			{
				return LoginSite.Reply(body, Sim, BaseUrl);
			}
			if (Sim != null && method == "GET" && path.StartsWith("/sim/"))
			{
				contentType = "text/plain; charset=utf-8";
				return Encoding.UTF8.GetBytes(Sim.Control(path.Substring(5)) + "\n");
			}

			// The simulation's web pages that the client's forms host (SimServer.Page).
			byte[] page = Sim != null ? Sim.Page(method, path, query, ref contentType) : null;
			if (page != null)
				return page;

			// The update servers: manifest.xml, the packages and test.zip.
			byte[] update = method == "GET" ? updateSite.Get(path) : null;
			if (update != null)
			{
				if (path.EndsWith(".zip"))
					contentType = "application/zip";
				return update;
			}

			// Anything else is a file of the data folder (the help pages under baike/).
			string file = Path.GetFullPath(Path.Combine(dataFolder, path.TrimStart('/')));
			if (method == "GET" && file.StartsWith(dataFolder + Path.DirectorySeparatorChar) && File.Exists(file))
			{
				contentType = file.EndsWith(".html") ? "text/html; charset=utf-8" : "application/octet-stream";
				return File.ReadAllBytes(file);
			}
			return null;
		}
	}
}

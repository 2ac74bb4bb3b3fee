using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	/// <summary>
	/// The stand-in login site and simulation server (stubs/Server, accounts.xml) started for a test
	/// class, and the client started against them as the launcher starts it.
	/// </summary>
	public abstract class StandInServers : IDisposable
	{
		protected readonly HttpServer http = new HttpServer(0, Path.Combine(Path.GetDirectoryName(ClientProcess.InstallFolder), "../stubs/Server/site"));
		protected readonly SimServer sim;

		protected StandInServers()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			sim = new SimServer(port, new Accounts(Path.Combine(Path.GetDirectoryName(typeof(SimServer).Assembly.Location), "accounts.xml")));
			sim.SiteUrl = http.BaseUrl;
			http.Sim = sim;
			http.Start();
		}

		public virtual void Dispose()
		{
			sim.Control("stop");
			http.Stop();
		}

		/// <summary>Starts the client as the launcher does and loads its login page.</summary>
		protected ClientProcess Start(ClientProcess earlier = null)
		{
			ClientProcess client = new ClientProcess(earlier, "/launcher", "-pocibmainweburl", http.BaseUrl + "login.aspx", "-pocibbaikeurl", http.BaseUrl + "baike");
			Assert.True(client.WaitFor("html-login.html"));
			client.Call("WebPage_Load");
			Assert.True(client.WaitFor("result WebPage_Load done"));
			return client;
		}
	}
}

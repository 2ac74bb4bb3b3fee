// Stand-in for Sydelia.March.Connectivity (Sydelia.March.dll): where a session connects to, and
// through which proxy. Ports are kept as the strings the client passes.
namespace Sydelia.March
{
	public class Connectivity
	{
		public enum ProxyTypes
		{
			None,
			Http,
			Socks4
		}

		private ProxyTypes proxyType;
		private string proxyHost, proxyPort, username, password, host, port;

		public Connectivity(ProxyTypes proxyType, string proxyHost, string proxyPort, string proxyUser, string proxyPassword, string host, string port)
		{
			this.proxyType = proxyType;
			this.proxyHost = proxyHost;
			this.proxyPort = proxyPort;
			this.username = proxyUser;
			this.password = proxyPassword;
			this.host = host;
			this.port = port;
		}

		public ProxyTypes ProxyType { get { return this.proxyType; } }
		public string ProxyHost { get { return this.proxyHost; } }
		public string ProxyPort { get { return this.proxyPort; } }
		/// <summary>The proxy user (the SOCKS4 user id, or the HTTP proxy's Basic user).</summary>
		public string Username { get { return this.username; } }
		public string Password { get { return this.password; } }
		public string Host { get { return this.host; } }
		public string Port { get { return this.port; } }
	}
}

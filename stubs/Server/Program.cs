// Stand-in for the servers that the launcher and the client talk to, in one program bound to
// 127.0.0.1: the web site with the update server and the login server (HttpServer.cs,
// UpdateSite.cs, LoginSite.cs), the simulation server (SimServer.cs) and a proxy to reach it
// through (Proxy.cs), and the audio server (AudioServer.cs). Each server is on its own port:
//   mono out/Server/StandInServer.exe --http PORT --data FOLDER [--sim PORT] [--proxy PORT] [--audio PORT]
// FOLDER (stubs/Server/site) holds update/ (the files offered for update) and the static pages;
// the accounts are in accounts.xml beside the program. --sim defaults to 8766, --proxy to 8767, --audio
// to 8768.
using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace Sydelia.StandInServer
{
	public class Program
	{
		static void Main(string[] args)
		{
			Hashtable options = new Hashtable();
			options["--sim"] = "8766";
			options["--proxy"] = "8767";
			options["--audio"] = "8768";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				options[args[i]] = args[i + 1];
			}
			if (options["--http"] == null || options["--data"] == null)
			{
				Console.WriteLine("usage: StandInServer.exe --http PORT --data FOLDER [--sim PORT] [--proxy PORT] [--audio PORT]");
				Environment.Exit(1);
			}

			HttpServer http = new HttpServer(int.Parse((string)options["--http"]), (string)options["--data"]);
			http.Sim = new SimServer(int.Parse((string)options["--sim"]), new Accounts(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.xml")));
			http.Sim.SiteUrl = http.BaseUrl;
			http.Sim.AudioPort = int.Parse((string)options["--audio"]);
			http.Sim.Match = (string)options["--match"] == "1" ? 1 : 0;
			http.Start();
			Proxy proxy = new Proxy(int.Parse((string)options["--proxy"]));
			Console.WriteLine("http://127.0.0.1:{0}/ serves {1}", http.Port, options["--data"]);
			Console.WriteLine("simulation server on port {0} (GET /sim/drop, /sim/push/<id>[/<field>=<value>...], /sim/stop), proxy (HTTP CONNECT, SOCKS4) on port {1}, audio server on port {2}", http.Sim.Port, proxy.Port, http.Sim.Audio.Port);

			Thread.Sleep(Timeout.Infinite);
		}
	}
}

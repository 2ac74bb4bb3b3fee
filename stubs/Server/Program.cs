// Stand-in for the servers that the launcher and the client talk to, in one program bound to
// 127.0.0.1: the web site with the update server (HttpServer.cs, UpdateSite.cs). Each server is
// started by its own option:
//   mono out/Server/StandInServer.exe --http PORT --data FOLDER
// FOLDER (stubs/Server/site) holds update/ (the files offered for update) and the static pages.
using System;
using System.Collections;
using System.Threading;

namespace Sydelia.StandInServer
{
	public class Program
	{
		static void Main(string[] args)
		{
			Hashtable options = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				options[args[i]] = args[i + 1];
			}
			if (options["--http"] == null || options["--data"] == null)
			{
				Console.WriteLine("usage: StandInServer.exe --http PORT --data FOLDER");
				Environment.Exit(1);
			}

			HttpServer http = new HttpServer(int.Parse((string)options["--http"]), (string)options["--data"]);
			http.Start();
			Console.WriteLine("http://127.0.0.1:{0}/ serves {1}", http.Port, options["--data"]);

			Thread.Sleep(Timeout.Infinite);
		}
	}
}

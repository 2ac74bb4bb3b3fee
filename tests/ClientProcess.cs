using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sydelia.Tests
{
	/// <summary>
	/// Runs the client as its users do, from a copy of out/Main, under the test run's X display; the
	/// browser stand-in writes what the pages get into a trace file and calls what is put into its
	/// command file (see stubs/Browser/AxWebBrowser.cs).
	/// </summary>
	public sealed class ClientProcess : IDisposable
	{
		public readonly string Folder;
		public readonly Process Process;
		readonly string trace;
		bool handedOn;

		public static string InstallFolder
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(dir, "out/Main")))
					dir = Path.GetDirectoryName(dir.TrimEnd('/'));
				return Path.Combine(dir, "out/Main");
			}
		}

		public ClientProcess(params string[] args) : this(null, args)
		{
		}

		/// <summary>
		/// Starts the client again in the folder of an earlier run that has ended, so that it finds
		/// what that run saved; the folder is then this run's to delete.
		/// </summary>
		public ClientProcess(ClientProcess earlier, params string[] args)
		{
			if (earlier != null)
			{
				Folder = earlier.Folder;
				earlier.handedOn = true;
			}
			else
			{
				Folder = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(Folder);
				foreach (string file in Directory.GetFiles(InstallFolder))
					File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
				// The resource folders (the views) beside the program.
				foreach (string folder in Directory.GetDirectories(InstallFolder))
				{
					Directory.CreateDirectory(Path.Combine(Folder, Path.GetFileName(folder)));
					foreach (string file in Directory.GetFiles(folder))
						File.Copy(file, Path.Combine(Folder, Path.GetFileName(folder), Path.GetFileName(file)));
				}
			}
			trace = Path.Combine(Folder, "trace-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(trace, "");
			ProcessStartInfo start = new ProcessStartInfo("mono", "SYRANORClient.exe " + string.Join(" ", args));
			start.WorkingDirectory = Folder;
			start.UseShellExecute = false;
			start.EnvironmentVariables["BROWSER_STANDIN_TRACE"] = trace;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			Process = Process.Start(start);
		}

		public string Trace { get { return File.ReadAllText(trace); } }

		/// <summary>Waits until the trace holds the text (from the index on); returns whether it came.</summary>
		public bool WaitFor(string text, int seconds = 30, int from = 0)
		{
			for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
				if (Trace.IndexOf(text, from, StringComparison.Ordinal) >= 0) return true;
			return false;
		}

		/// <summary>Calls a method of a shown page's window.external, as the page would.</summary>
		public void Call(string method, params string[] args)
		{
			File.AppendAllText(trace + ".in", method + (args.Length > 0 ? "\t" + string.Join("\t", args) : "") + "\n");
		}

		public void Dispose()
		{
			if (!Process.HasExited) Process.Kill();
			Process.WaitForExit();
			if (!handedOn) Directory.Delete(Folder, true);
		}
	}
}

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp;
using Sydelia.AutoUpdater;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	// The launcher's update jobs against the stand-in server (stubs/Server), through the launcher's
	// own code and wininet.dll's stand-in (out/Main/libwininet.so). Needs an X display.
	public class LauncherUpdateTests : IDisposable
	{
		// The installed layout: tests/bin/Debug/Tests.dll -> out/.
		static readonly string Out = Path.GetFullPath(Path.Combine(new Uri(typeof(LauncherUpdateTests).Assembly.CodeBase).LocalPath, "../../../../out"));

		// Types each argument into the launcher's address prompt and clicks OK; counts and closes the
		// message boxes that the prompt shows. Run from a folder of its own, so that the settings the
		// prompt saves go to Drive.exe.config there.
		const string Driver = @"
using System; using System.Reflection; using System.Windows.Forms;
class Driver {
	static void Main(string[] args) {
		Form prompt = (Form)Activator.CreateInstance(Type.GetType(""Sydelia.AutoUpdater.UpdateManifestServerForm, Launcher""));
		prompt.Show();
		int boxes = 0;
		Timer timer = new Timer();
		timer.Tick += delegate { foreach (Form f in Application.OpenForms) if (f != prompt) { boxes++; f.Close(); break; } };
		timer.Start();
		foreach (string address in args) {
			Field(prompt, ""updateManifestUrlTextBox"").Text = address;
			((Button)Field(prompt, ""connectUrlButton"")).PerformClick();
		}
		Console.Write(boxes + "" "" + prompt.Visible);
	}
	static Control Field(Form form, string name) { return (Control)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
}";

		// Stands in for the client: records the arguments the launcher starts it with.
		const string Client = @"
class Client {
	static void Main(string[] args) { System.IO.File.WriteAllText(""args.tmp"", string.Join(""|"", args)); System.IO.File.Move(""args.tmp"", ""args.txt""); }
}";

		readonly string root = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
		readonly string main;
		readonly HttpServer server;

		public LauncherUpdateTests()
		{
			main = Path.Combine(root, "Main");
			Directory.CreateDirectory(Path.Combine(root, "site", "update"));
			Directory.CreateDirectory(main);
			File.WriteAllText(Path.Combine(root, "site", "update", "readme.txt"), "v2");
			server = new HttpServer(0, Path.Combine(root, "site"));
			server.Start();

			// In this process the launcher's dllmap finds libwininet.so beside Launcher.exe.
			string so = Path.Combine(Path.GetDirectoryName(typeof(Updater).Assembly.Location), "libwininet.so");
			if (!File.Exists(so) || File.GetLastWriteTimeUtc(so) < File.GetLastWriteTimeUtc(Path.Combine(Out, "Main/libwininet.so")))
			{
				File.Delete(so);
				File.Copy(Path.Combine(Out, "Main/libwininet.so"), so);
			}
		}

		public void Dispose()
		{
			server.Stop();
			Directory.Delete(root, true);
		}

		// The installed starter and launcher (out/) copied into the test's folder, with settings that
		// point at the stand-in server.
		void Install(HttpServer site = null)
		{
			foreach (string file in Directory.GetFiles(Out))
				File.Copy(file, Path.Combine(root, Path.GetFileName(file)));
			string installed = Path.Combine(Out, "Main");
			foreach (string file in Directory.GetFiles(installed, "*.dll").Concat(Directory.GetFiles(installed, "lib*.so")).Concat(Directory.GetFiles(installed, "Launcher.exe*")))
				File.Copy(file, Path.Combine(main, Path.GetFileName(file)));
			string config = Path.Combine(main, "Launcher.exe.config");
			File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:8765", "127.0.0.1:" + (site ?? server).Port));
		}

		static void Compile(string source, string exe)
		{
			CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }) { GenerateExecutable = true, OutputAssembly = exe };
			Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, source).Errors);
		}

		static Process Mono(string arguments, string folder)
		{
			return Process.Start(new ProcessStartInfo("mono", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true });
		}

		Updater NewUpdater(string manifestUrl)
		{
			return new Updater { BasePath = main, UpdatePath = "Update", ManifestFileName = "", ManifestUrlPrefixs = new[] { manifestUrl } };
		}

		// Runs one update check; gives the event it ended with, or the types of the error's cause and its inner exception.
		static string Run(Updater updater)
		{
			string outcome = null;
			ManualResetEvent done = new ManualResetEvent(false);
			updater.Restart += delegate { outcome = "Restart"; done.Set(); };
			updater.RunApplication += delegate { outcome = "RunApplication"; done.Set(); };
			updater.UpdateError += (sender, e) => { outcome = e.Cause.GetType().Name + "/" + e.Cause.InnerException.GetType().Name; done.Set(); };
			updater.TryUpdate();
			Assert.True(done.WaitOne(60000));
			return outcome;
		}

		static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		[Fact]
		public void AddressPromptRefusesAnEmptyAddressThenSavesTheSiteSettings()
		{
			Install();
			Compile(Driver, Path.Combine(main, "Drive.exe"));
			Process drive = Mono("Drive.exe \"\" " + server.BaseUrl, main);
			Assert.True(drive.WaitForExit(60000));
			// One message box (for the empty address), then the prompt closed itself.
			Assert.Equal("1 False", drive.StandardOutput.ReadToEnd());

			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(main, "Drive.exe.config"));
			Func<string, string> value = key => config.SelectSingleNode("//add[@key='" + key + "']/@value").Value;
			Assert.Equal(server.BaseUrl + "update/manifest.xml", value("manifesturl"));
			Assert.Equal(server.BaseUrl + "login.aspx", value("pocibmainweburl"));
			Assert.Equal(server.BaseUrl + "baike", value("pocibbaikeurl"));
		}

		[Fact]
		public void ChangedFileIsDownloadedFromTheChosenServerThenNothingIsLeftToUpdate()
		{
			File.WriteAllText(Path.Combine(main, "readme.txt"), "v1");
			Updater updater = NewUpdater(server.BaseUrl + "update/manifest.xml");
			// The server choice: click the speed test, and once both servers have a speed, the second server.
			updater.SelectDefaultUpdateServer += (sender, e) =>
			{
				SelectUpdateServerForm form = new SelectUpdateServerForm(new Form(), e.ServerList);
				ListBox list = (ListBox)typeof(SelectUpdateServerForm).GetField("listBoxServers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Tick += delegate
				{
					if (list.Items.Cast<UpdateServer>().All(s => s.Speed == -3))
						Call(form, "labelTestSpeed", null, EventArgs.Empty);
					else if (list.Items.Cast<UpdateServer>().All(s => s.Speed > 0))
					{
						timer.Stop();
						Call(form, "ResortUpdateServers", list.Items[1]);
					}
				};
				form.Shown += delegate { timer.Start(); };
				Application.Run(form);
				Assert.True(form.UserSelect);
				return form.Servers;
			};
			Assert.Equal("Restart", Run(updater));
			Assert.Equal("v2", File.ReadAllText(Path.Combine(root, "Update", "readme.txt")));

			// The starter moves Update/ into Main/; the next check finds nothing to update.
			typeof(Starter).GetMethod("MoveDirectoryFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Path.Combine(root, "Update"), main });
			Assert.Equal("v2", File.ReadAllText(Path.Combine(main, "readme.txt")));
			Assert.Equal("RunApplication", Run(NewUpdater(server.BaseUrl + "update/manifest.xml")));
		}

		[Fact]
		public void StarterRunsTheLauncherWhichStartsTheClientWithTheSiteAddresses()
		{
			Install();
			File.WriteAllText(Path.Combine(main, "readme.txt"), "v2");
			Compile(Client, Path.Combine(main, "SYRANORClient.exe"));
			Assert.True(Mono("Starter.exe a", root).WaitForExit(60000));

			string args = Path.Combine(main, "args.txt");
			for (int i = 0; i < 150 && !File.Exists(args); i++)
				Thread.Sleep(200);
			Assert.Equal("/launcher|a|-pocibmainweburl|" + server.BaseUrl + "login.aspx|-pocibbaikeurl|" + server.BaseUrl + "baike", File.ReadAllText(args));
		}

		// What xwininfo or xdotool print on an X display.
		static string X(string display, string program, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			start.EnvironmentVariables["DISPLAY"] = display;
			Process process = Process.Start(start);
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}

		[Fact]
		public void ALargeChangedFileIsDownloadedWithItsProgressShownThenTheLauncherRestartsAndStartsTheClient()
		{
			byte[] large = new byte[40000000];
			new Random(1).NextBytes(large);
			File.WriteAllBytes(Path.Combine(root, "site", "update", "large.bin"), large);
			HttpServer site = new HttpServer(0, Path.Combine(root, "site"));
			site.Start();
			// A display of its own, so that the windows looked for are this launcher's.
			Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1024x768x24") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			string display = ":" + xvfb.StandardOutput.ReadLine();
			try
			{
				Install(site);
				File.WriteAllText(Path.Combine(main, "readme.txt"), "v2");
				Compile(Client, Path.Combine(main, "SYRANORClient.exe"));
				ProcessStartInfo start = new ProcessStartInfo("mono", "Starter.exe a") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardError = true };
				start.EnvironmentVariables["DISPLAY"] = display;
				Process starter = Process.Start(start);

				// The update site lists two servers: the launcher asks which one; a click on the first.
				string choice = null;
				for (int i = 0; i < 150 && string.IsNullOrEmpty(choice); i++, Thread.Sleep(200))
					choice = System.Text.RegularExpressions.Regex.Match(X(display, "xwininfo", "-root -tree"), "(0x[0-9a-f]+) \"自动更新\"").Groups[1].Value;
				Assert.NotEmpty(choice);
				X(display, "xdotool", "mousemove --window " + choice + " 100 125 click 1");

				// The progress window is shown while the file comes in; then the starter restarts the launcher.
				bool progress = false;
				string args = Path.Combine(main, "args.txt");
				for (int i = 0; i < 600 && !File.Exists(args); i++, Thread.Sleep(200))
					progress |= X(display, "xwininfo", "-root -tree").Contains("\"正在检查更新\"");
				Assert.True(progress);
				Assert.True(File.Exists(args));
				Assert.StartsWith("/launcher|a|-pocibmainweburl|", File.ReadAllText(args));
				Assert.Equal(large, File.ReadAllBytes(Path.Combine(main, "large.bin")));
				Assert.True(starter.WaitForExit(30000));
				Assert.Equal(0, starter.ExitCode);
				// Neither launcher run printed an exception (its error output is the starter's).
				Assert.DoesNotContain("Exception", starter.StandardError.ReadToEnd());
			}
			finally
			{
				xvfb.Kill();
				site.Stop();
			}
		}

		[Fact]
		public void ServerDownAndPackageThatIsNotAZipEndInTheirErrors()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Assert.Equal("UpdateManifestLoadException/Win32Exception", Run(NewUpdater("http://127.0.0.1:" + port + "/update/manifest.xml")));

			// A package server that answers with login.aspx's XML document.
			Updater updater = NewUpdater(server.BaseUrl + "update/manifest.xml");
			updater.SelectDefaultUpdateServer += (sender, e) => new ArrayList { new UpdateServer("login.aspx", server.BaseUrl + "login.aspx?") };
			Assert.Equal("DownloadFileException/UnzipException", Run(updater));
		}
	}
}

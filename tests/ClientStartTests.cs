using System.Diagnostics;
using Xunit;

namespace Sydelia.Tests
{
	public class ClientStartTests
	{
		[Fact]
		public void RefusesToRunWithoutArguments()
		{
			using (ClientProcess client = new ClientProcess())
			{
				// The refusal box waits for its button; the login page never loads.
				Assert.False(client.Process.WaitForExit(8000));
				Assert.DoesNotContain("html-login.html", client.Trace);
				// xwininfo lists every window on the display; the refusal box is found by its
				// title.
				Process windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
				Assert.Contains("\"错误\"", windows.StandardOutput.ReadToEnd());
			}
		}

		[Fact]
		public void StartedByTheLauncherItOpensTheLoginWindowAndExits()
		{
			// The login address given here ends up in the run folder's config file, read once the
			// client has exited.
			using (ClientProcess client = new ClientProcess("/launcher", "-pocibmainweburl", "http://127.0.0.1:1/login.aspx", "-pocibbaikeurl", "http://127.0.0.1:1/baike"))
			{
				Assert.True(client.WaitFor("navigate res://"));
				Assert.Contains("html-login.html", client.Trace);
				client.Call("WebPage_Load");
				Assert.True(client.WaitFor("result WebPage_Load done"));
				Assert.Contains("script refreshAccountList();", client.Trace);
				Assert.Contains("script loadProxySettings('0'", client.Trace);
				client.Call("Exit");
				Assert.True(client.Process.WaitForExit(20000));
				Assert.Contains("http://127.0.0.1:1/login.aspx", System.IO.File.ReadAllText(System.IO.Path.Combine(client.Folder, "SYRANORClient.exe.config")));
			}
		}
	}
}

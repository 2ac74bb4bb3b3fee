/*
 * Each test starts a client through the base class, drives it with named calls, and checks the
 * client's trace, the simulation server's log and the windows on the display. Trace lengths saved
 * as marks limit each check to what came after a step. CloseWindow calls Xlib directly through
 * P/Invoke to send a close request to a window found by its title.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	// Logging in, staying connected, reconnecting and exiting: the client run as its users run it
	// (ClientProcess), driven through its pages' calls, against the stand-in login server,
	// simulation server and proxy (stubs/Server, accounts.xml), started here. Needs an X display.
	public class LoginTests : StandInServers
	{
		/// <summary>
		/// Built on port 0; the tests read the port it got from Port and compare its Tunnels count
		/// before and after a login.
		/// </summary>
		readonly Proxy proxy = new Proxy(0);

		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
		[DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
		[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

		// Closes a window as its title bar's close button would: a WM_DELETE_WINDOW message.
		static void CloseWindow(string title)
		{
			// The id is the hex number after "Window id:" in the output, parsed in base 16.
			IntPtr window = (IntPtr)Convert.ToInt64(Regex.Match(X("-name \"" + title + "\""), "Window id: (0x[0-9a-f]+)").Groups[1].Value, 16);
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			// XClientMessageEvent on LP64: type, serial, send_event, display, window, message_type, format, data.
			long[] xevent = new long[24];
			// 33 is ClientMessage and send_event 1 marks the event as sent; format 32 makes data a
			// list of longs, the first of which is the WM_DELETE_WINDOW atom.
			xevent[0] = 33;
			xevent[2] = 1;
			xevent[3] = (long)display;
			xevent[4] = (long)window;
			xevent[5] = (long)XInternAtom(display, "WM_PROTOCOLS", false);
			xevent[6] = 32;
			xevent[7] = (long)XInternAtom(display, "WM_DELETE_WINDOW", false);
			// With an event mask of 0, the event goes to the client that created the window.
			XSendEvent(display, window, false, IntPtr.Zero, xevent);
			// XSendEvent only queues the event; XCloseDisplay flushes it to the X server before
			// closing the connection.
			XCloseDisplay(display);
		}

		[Fact]
		public void TheTeacherLogsInAndStaysConnected()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client, "2");
				Assert.True(Shown("POCIB"));
				// The keep-alive thread sends at once, then every 30 s.
				Assert.True(Logged("T0001 34448"));
				Assert.True(sim.Log.IndexOf("T0001 34305") < sim.Log.IndexOf("T0001 34448"));
			}
		}

		[Fact]
		public void FailedLoginsShowTheClientsMessagesAndTheLoginWindowStays()
		{
			using (ClientProcess client = Start())
			{
				string[,] cases = {
					{ "teacher", "wrong", "不存在此账户或者密码错误。错误代码：0x00000003。" },
					{ "nobody", "x", "不存在此账户或者密码错误。错误代码：0x00000002。" },
					{ "ended", "ended1", "服务器拒绝登录，原因：该账户选择的课程已结束" },
					{ "", "x", "请输入正确的用户名和密码。" } };
				for (int i = 0; i < cases.GetLength(0); i++)
				{
					// Alert reads only the trace after this mark, so each case sees its own
					// message and not an earlier one.
					int mark = client.Trace.Length;
					client.Call("StartLogin", cases[i, 0], cases[i, 1], "0", "");
					Assert.Contains(cases[i, 2], Alert(client, mark));
				}
				Assert.True(sim.Log.Contains("C0002 34305"));
				// After the four refusals, the teacher can still log in from the same window.
				LogInTeacher(client, "2");
			}
		}

		[Fact]
		public void SavedAccountAndProxyAreUsedAtTheNextStart()
		{
			ClientProcess first = Start();
			try
			{
				first.Call("SaveProxySettings", "1", "127.0.0.1", proxy.Port.ToString(), "", "");
				LogInTeacher(first, "2");
				int socks = proxy.Tunnels;
				Assert.True(socks > 0);
				first.Process.Kill();
				first.Process.WaitForExit();

				using (ClientProcess again = Start(first))
				{
					Assert.Contains("loadProxySettings('1', '127.0.0.1', '" + proxy.Port + "', '', '')", again.Trace);
					Assert.True(Showing("\"teacher teacher1 2\""));
					again.Call("SaveProxySettings", "2", "127.0.0.1", proxy.Port.ToString(), "", "");
					LogInTeacher(again, "2");
					// A higher count than before shows that the second login, with the setting
					// changed to 2, also opened tunnels through the proxy.
					Assert.True(proxy.Tunnels > socks);
				}
			}
			finally
			{
				first.Dispose();
			}
		}

		[Fact]
		public void DroppedMainSessionReconnectsOrTheProgramEnds()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client, "2");
				int mark = client.Trace.Length;
				sim.Control("drop");
				Assert.True(client.WaitFor("html-reconnect.html", 30, mark));
				client.Call("WebPage_Load");
				Assert.True(client.WaitFor("showTime('4')", 30, mark));
				client.Call("Login");
				// A 34305 line after the drop's log entry shows that a new login reached the
				// simulation server.
				Assert.True(Until(() => sim.Log.LastIndexOf("T0001 34305") > sim.Log.IndexOf("drop: closed 1")));
				Assert.True(Until(() => !Shown("自动重连服务器")));
				sim.Control("push/34450");
				Assert.True(Shown("POCIB"));

				// The server goes down: the attempt fails, the next countdown starts, the user gives up.
				mark = client.Trace.Length;
				// The new mark keeps the first reconnect page, already in the trace, from
				// satisfying the wait below.
				sim.Control("stop");
				Assert.True(client.WaitFor("html-reconnect.html", 30, mark));
				client.Call("WebPage_Load");
				client.Call("Login");
				// showTime('15') after Login shows that the failed attempt started a countdown
				// longer than the first one of 4.
				Assert.True(client.WaitFor("showTime('15')", 30, mark));
				client.Call("CancelLogin");
				Assert.True(client.Process.WaitForExit(20000));
			}
		}

		[Fact]
		public void ExitFromTheLoginWindowAndFromTheTeachersWindow()
		{
			using (ClientProcess client = Start())
			{
				client.Call("Exit");
				Assert.True(client.Process.WaitForExit(20000));
			}
			using (ClientProcess client = Start())
			{
				LogInTeacher(client, "2");
				Assert.True(Until(() => Shown("POCIB")));
				CloseWindow("POCIB");
				Assert.True(client.Process.WaitForExit(20000));
			}
		}
	}
}

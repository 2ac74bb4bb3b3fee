using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	/// <summary>
	/// The stand-in login site and simulation server (stubs/Server, accounts.xml) started for a test
	/// class, and the client started against them as the launcher starts it; what the tests of the
	/// client's jobs share: logging in, calling a page, its prompts and questions, the windows shown,
	/// the client's database and the server's rows.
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

		/// <summary>
		/// Logs a company in (again in the folder of an earlier run that has ended, if given); its main
		/// window opens once its data is synced. The external browser is a script that writes each
		/// address it is given into opened.txt (Opened).
		/// </summary>
		protected ClientProcess LogIn(string user, string password, ClientProcess earlier = null)
		{
			ClientProcess client = Start(earlier);
			client.Call("StartLogin", user, password, "0", "");
			Assert.True(client.WaitFor("html-toptoolbar.html", 90));

			string browser = Path.Combine(client.Folder, "browser.sh");
			File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" >> \"" + Path.Combine(client.Folder, "opened.txt") + "\"\n");
			Process.Start("chmod", "+x " + browser).WaitForExit();
			Setting(client, "IEPatch", browser);
			return client;
		}

		/// <summary>
		/// Logs the teacher in from the login page (save "2": the account kept for the next start);
		/// the teacher's window shows the class's list page from the HR site.
		/// </summary>
		protected void LogInTeacher(ClientProcess client, string save = "0")
		{
			client.Call("StartLogin", "teacher", "teacher1", save, "");
			Assert.True(client.WaitFor("html-Teacher-dstList.html", 90));
			Assert.True(client.WaitFor("page " + http.BaseUrl + "hr/Admin/UserListOfTeacher.aspx?", 60));
		}

		/// <summary>Sets a setting in the client's configuration file, which it reads at each use.</summary>
		protected static void Setting(ClientProcess client, string key, string value)
		{
			string config = Path.Combine(client.Folder, "SYRANORClient.exe.config");
			XmlDocument settings = new XmlDocument();
			settings.Load(config);
			((XmlElement)settings.SelectSingleNode("//appSettings/add[@key='" + key + "']")).SetAttribute("value", value);
			settings.Save(config);
		}

		/// <summary>
		/// Calls a page method ("Method@page": of that page) and waits for its result line (after the
		/// trace's current end).
		/// </summary>
		protected static string Result(ClientProcess client, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			client.Call(method, args);
			string name = Regex.Escape(method.Split('@')[0]);
			Assert.True(client.WaitFor("result " + method.Split('@')[0] + " ", 30, mark), method);
			return Regex.Match(client.Trace.Substring(mark), "result " + name + " (.*)").Groups[1].Value;
		}

		/// <summary>Sets elements of the page (id, value, id, value...), as typing in their boxes does ("[checked]" checks one).</summary>
		protected static void Set(ClientProcess client, string page, params string[] values)
		{
			for (int i = 0; i < values.Length; i += 2)
				Assert.Equal("done", Result(client, "=" + values[i] + "@" + page, values[i + 1]));
		}

		/// <summary>
		/// Waits for the client's prompt (html-SimMessage.html, its text from X01) opened after the mark,
		/// loads it, checks its text among the client's windows, and closes it.
		/// </summary>
		protected static void Prompt(ClientProcess client, int mark, string text)
		{
			Assert.True(client.WaitFor("html-SimMessage.html", 60, mark), "no prompt " + text);
			Assert.Equal("done", Result(client, "OnLoad@html-SimMessage"));
			Assert.True(Until(() => Windows(client).Contains(text)), "prompt " + text);
			Assert.Equal("done", Result(client, "Exit@html-SimMessage"));
			Assert.True(Until(() => !Windows(client).Contains(text), 10), "prompt closed " + text);
		}

		/// <summary>
		/// Calls a page method ("Method@page") that the client refuses with a prompt: checks the prompt's
		/// text (Prompt) and waits for the method's end.
		/// </summary>
		protected static void Refused(ClientProcess client, string text, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			client.Call(method, args);
			Prompt(client, mark, text);
			Assert.True(client.WaitFor("result " + method.Split('@')[0] + " done", 30, mark));
		}

		/// <summary>
		/// Calls a task of the city map's building of the type (its number 1); gives where the trace stood,
		/// once its window's page has come.
		/// </summary>
		protected static int Task(ClientProcess client, string building, string task, string page)
		{
			int mark = client.Trace.Length;
			client.Call("CallTask", building, "1", task);
			Assert.True(client.WaitFor(page, 30, mark));
			return mark;
		}

		/// <summary>Opens a business's window from the business centre, as its list's link does (side: 1 import, 2 export).</summary>
		protected static void OpenBusiness(ClientProcess client, string company, string business, string side)
		{
			Result(client, "MenuItemSelect", "switch_business");
			Assert.Equal("done", Result(client, "OnLoad@BusinessCenter.html"));
			int mark = client.Trace.Length;
			client.Call("btnIn_Click@BusinessCenter.html", company, business, "", side);
			Assert.True(client.WaitFor("company-BusinessManagerMenu.htm", 30, mark));
			Assert.Equal("done", Result(client, "OnLoad@BusinessManagerMenu.htm"));
			Assert.Contains("html-company-BusinessManager_Main.html", client.Trace.Substring(mark));
		}

		/// <summary>The addresses given to the external browser so far.</summary>
		protected static string Opened(ClientProcess client)
		{
			string file = Path.Combine(client.Folder, "opened.txt");
			for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(100);
			Thread.Sleep(300);
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		protected static bool Until(Func<bool> condition, int seconds = 30)
		{
			for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
				if (condition()) return true;
			return false;
		}

		/// <summary>Whether the server has logged the line (a session's message: "C0001 34448") within a while.</summary>
		protected bool Logged(string line) { return Until(() => sim.Log.Contains(line)); }

		/// <summary>What xwininfo tells of the X display's windows.</summary>
		protected static string X(string arguments)
		{
			Process xwininfo = Process.Start(new ProcessStartInfo("xwininfo", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			return xwininfo.StandardOutput.ReadToEnd();
		}

		protected static bool Shown(string title) { return X("-name \"" + title + "\"").Contains("IsViewable"); }

		/// <summary>Whether the X display's windows show the text (a page panel's element or label) within a while.</summary>
		protected static bool Showing(string text, int seconds = 30)
		{
			return Until(() => X("-root -tree").Contains(text), seconds);
		}

		/// <summary>
		/// The X windows of the client, as xwininfo tells of them: those made on its X connection (whose window
		/// ids share the client's part, the bits above the 21 of the id), which shows its own folder in the
		/// address of each page.
		/// </summary>
		protected static string Windows(ClientProcess client)
		{
			string tree = X("-root -tree");
			Match page = Regex.Match(tree, "(0x[0-9a-f]+) \"res://" + Regex.Escape(client.Folder));
			if (!page.Success) return "";
			long connection = Convert.ToInt64(page.Groups[1].Value, 16) >> 21;
			StringBuilder windows = new StringBuilder();
			foreach (string line in tree.Split('\n'))
			{
				Match id = Regex.Match(line, @"^\s*(0x[0-9a-f]+) ");
				if (id.Success && Convert.ToInt64(id.Groups[1].Value, 16) >> 21 == connection) windows.Append(line).Append('\n');
			}
			return windows.ToString();
		}

		/// <summary>The client's window of the name (WinForms names a control's X window by its text), once it is there.</summary>
		protected static Match Window(ClientProcess client, string name)
		{
			Match window = null;
			Assert.True(Until(() => (window = Regex.Match(Windows(client), "(0x[0-9a-f]+) \"" + Regex.Escape(name) + "\"")).Success), "window " + name);
			return window;
		}

		/// <summary>
		/// Clicks a window of the client: a button, or a button of a message box; its window is raised
		/// first, over the windows of other programs.
		/// </summary>
		protected static void Click(ClientProcess client, string name)
		{
			string id = Window(client, name).Groups[1].Value;
			string top = Regex.Match(X("-root -tree"), @"\n {5}(0x[0-9a-f]+) [^\n]*\n(?:(?! {5}0x)[^\n]*\n)*?\s*" + id + " ").Groups[1].Value;
			XDoTool("windowraise " + top + " mousemove --window " + id + " 8 8 click 1");
		}

		/// <summary>Answers the client's Yes/No box of the title with its default button, Yes.</summary>
		protected static void AnswerYes(ClientProcess client, string title = "提示")
		{
			Match box = null;
			Assert.True(Until(() => (box = Regex.Match(Windows(client), "(0x[0-9a-f]+) \"" + Regex.Escape(title) + "\": [^\n]*\n(?:[^\n]*\n){0,3}?[^\n]*\"Yes\"")).Success), "question " + title);
			XDoTool("key --window " + box.Groups[1].Value + " Return");
		}

		/// <summary>Runs xdotool on the X display (a key, a click).</summary>
		static void XDoTool(string arguments)
		{
			Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
		}

		static readonly object clipboard = new object();

		/// <summary>Waits for the client's message window, copies its text with the page's copy button, closes it.</summary>
		protected static string Alert(ClientProcess client, int from = 0, int seconds = 30)
		{
			Assert.True(client.WaitFor("html-alert.html", seconds, from));
			string text = null;
			// The X display's clipboard is one for all tests: one test at a time copies and reads it
			// (and Mono's reads from parallel tests crash the run).
			lock (clipboard)
			{
				client.Call("WebPage_Copy");
				Assert.True(client.WaitFor("result WebPage_Copy done", 30, from));
				Thread reader = new Thread(() => text = Clipboard.GetText());
				reader.SetApartmentState(ApartmentState.STA);
				reader.Start();
				reader.Join();
			}
			client.Call("WebPage_Ok");
			return text;
		}

		/// <summary>The client's local database (POCIBClient.dat), opened as the server's is.</summary>
		protected DbConnection Local(ClientProcess client)
		{
			DbConnection db = (DbConnection)Activator.CreateInstance(sim.Sync.Db.GetType(), "Data Source=" + Path.Combine(client.Folder, "POCIBClient.dat"));
			db.Open();
			return db;
		}

		/// <summary>The first value of a query on the client's database.</summary>
		protected object LocalValue(ClientProcess client, string sql, params object[] values)
		{
			using (DbConnection db = Local(client))
				return Scalar(db, sql, values);
		}

		/// <summary>The first value of a query (the values are its ? parameters, in order).</summary>
		protected static object Scalar(DbConnection db, string sql, params object[] values)
		{
			lock (db)
				using (DbCommand command = db.CreateCommand())
				{
					command.CommandText = sql;
					foreach (object value in values)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.Value = value;
						command.Parameters.Add(parameter);
					}
					return command.ExecuteScalar();
				}
		}

		/// <summary>The first value of a query on the server's rows (those the sync hands out).</summary>
		protected object Server(string sql, params object[] values)
		{
			return Scalar(sim.Sync.Db, sql, values);
		}

		/// <summary>The first value of a query on the server's rows, as a value of the type.</summary>
		protected T Server<T>(string sql, params object[] values)
		{
			return (T)Convert.ChangeType(Server(sql, values), typeof(T));
		}

		/// <summary>Sets a column of the company's row (A04) among the server's rows that the sync hands out.</summary>
		protected void SetCompany(string column, object value, string company = "C0001")
		{
			Server("UPDATE A04 SET " + column + " = ? WHERE A0401 = ?", value, company);
		}
	}
}

using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
	/// client's jobs share: logging in, calling a page, the windows shown, the client's database and
	/// the server's rows.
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
		/// Logs a company in; its main window opens once its data is synced. The external browser
		/// is a script that writes each address it is given into opened.txt (Opened).
		/// </summary>
		protected ClientProcess LogIn(string user, string password)
		{
			ClientProcess client = Start();
			client.Call("StartLogin", user, password, "0", "");
			Assert.True(client.WaitFor("html-toptoolbar.html", 90));

			string browser = Path.Combine(client.Folder, "browser.sh");
			File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" >> \"" + Path.Combine(client.Folder, "opened.txt") + "\"\n");
			Process.Start("chmod", "+x " + browser).WaitForExit();
			string config = Path.Combine(client.Folder, "SYRANORClient.exe.config");
			XmlDocument settings = new XmlDocument();
			settings.Load(config);
			((XmlElement)settings.SelectSingleNode("//appSettings/add[@key='IEPatch']")).SetAttribute("value", browser);
			settings.Save(config);
			return client;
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
			Assert.True(client.WaitFor("result " + method.Split('@')[0] + " ", 30, mark));
			return Regex.Match(client.Trace.Substring(mark), "result " + name + " (.*)").Groups[1].Value;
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

		/// <summary>What xwininfo tells of the X display's windows.</summary>
		protected static string X(string arguments)
		{
			Process xwininfo = Process.Start(new ProcessStartInfo("xwininfo", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			return xwininfo.StandardOutput.ReadToEnd();
		}

		protected static bool Shown(string title) { return X("-name \"" + title + "\"").Contains("IsViewable"); }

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

		/// <summary>Sets a column of the company's row (A04) among the server's rows that the sync hands out.</summary>
		protected void SetCompany(string column, object value, string company = "C0001")
		{
			Scalar(sim.Sync.Db, "UPDATE A04 SET " + column + " = ? WHERE A0401 = ?", value, company);
		}
	}
}

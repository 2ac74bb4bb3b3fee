// Stand-in for the simulation server (../shared/notes/protocol-db.md §2): takes the client's Sydelia.March
// sessions on 127.0.0.1 and answers each message in Answer(), one case per message id. A session
// logs in first: 34305 makes it a main session (LoginManager, ReconnectForm), 34309 a sub-session
// (one per business action); both are checked against the accounts (Accounts.cs), and the account
// is kept for the session's later messages. Answer() takes the logons, GetIsMatch, the data sync
// (32856 -> 32857, SyncData.cs) and the keep-alive, and hands each other message to the areas'
// AnswerXxx (Sim<Area>.cs) in turn; the helpers they share follow Execute(). The server never closes
// a session first, except when told to by Control() (GET /sim/<command>, HttpServer.Route):
//   drop       closes the main sessions (the client's reconnect window takes over)
//   push/<id>  sends a message with that id (e.g. 34450) on each main session; fields may follow,
//              push/<id>/<field>=<value>/... (e.g. push/36864/Int0=1/String0=text: Int0..3, String0..3)
//   stop       takes no more sessions and closes all: the server is down
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Security;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Server;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		private SessionListener listener;
		// Session -> the account it logged in with.
		private Hashtable accountOf = Hashtable.Synchronized(new Hashtable());
		private ArrayList sessions = ArrayList.Synchronized(new ArrayList());
		private ArrayList mains = ArrayList.Synchronized(new ArrayList());

		public readonly Accounts Accounts;
		public readonly SyncData Sync = new SyncData();
		public readonly int Port;
		// The web site's address (HttpServer.BaseUrl): the logon reply's String0 (PIPAPath).
		public string SiteUrl = "";
		// The GetIsMatch reply's Int0: 1 when the course is a match (contest), as the command line's
		// "--match 1" asks; 0 a normal course.
		public int Match;
		// What the server did, one line each ("<account id> <message id>" for a message taken); printed too.
		public readonly ArrayList Log = ArrayList.Synchronized(new ArrayList());
		// What an area's AnswerXxx gives for a message of its own that has no reply (34595).
		private static readonly CommonMessage NoReply = new CommonMessage(0);

		public SimServer(int port, Accounts accounts)
		{
			Port = port;
			Accounts = accounts;
			listener = new SessionListener(IPAddress.Loopback, port);
			listener.SessionAccepted += delegate(object sender, SessionEventArgs e)
			{
				sessions.Add(e.Session);
				e.Session.MessageReceived += Received;
				e.Session.Closed += delegate(object s, SessionEventArgs c)
				{
					sessions.Remove(c.Session);
					mains.Remove(c.Session);
				};
			};
			listener.Start();
		}

		public void Write(string line)
		{
			Log.Add(line);
			Console.WriteLine("sim: " + line);
		}

		private void Received(object sender, SessionEventArgs e)
		{
			CommonMessage message = (CommonMessage)e.Message;
			XmlElement account = (XmlElement)accountOf[e.Session];
			Write((account != null ? account.GetAttribute("id") : message.String0) + " " + message.Id);
			if (account == null && message.Id != 34305 && message.Id != 34309)
			{
				Write("not logged in: no answer");
				return;
			}
			CommonMessage reply = Answer(e.Session, message, account);
			if (reply != null)
				e.Session.Send(reply);
		}

		// The reply to a message, or null for none.
		private CommonMessage Answer(ISession session, CommonMessage message, XmlElement account)
		{
			CommonMessage reply = new CommonMessage(message.Id + 1);
			switch (message.Id)
			{
				case 34305:	// Login (main session) -> 34306: Int0 0 or the refusal code; Int1 language, Int2 type, String0..3 PIPAPath, name, privilege, database
				case 34309:	// LoginSubSession -> 34310: Int0 0 or the refusal code
					account = Accounts.Find("id", message.String0);
					reply.Int0 = account == null ? 1 : account.GetAttribute("password") != message.String1 ? 2
						: account.HasAttribute("refuse") ? int.Parse(account.GetAttribute("refuse")) : 0;
					if (reply.Int0 != 0)
						return reply;
					accountOf[session] = account;
					if (message.Id == 34305)
					{
						mains.Add(session);
						reply.Int1 = 0;	// Chinese pages
						reply.Int2 = int.Parse(account.GetAttribute("type"));
						reply.String0 = SiteUrl;
						reply.String1 = account.GetAttribute("name");
						reply.String2 = "";
						reply.String3 = account.GetAttribute("db");
					}
					return reply;

				case 33553:	// GetIsMatch -> 33554: Int0 0 (not a match) or 1 (Match), Int1 how long a contract offer stands, in minutes
					reply.Int0 = Match;
					reply.Int1 = 30;
					return reply;

				case 32856:	// SyncDatabase -> 32857: the account's rows of one table (SyncData.cs)
					return Sync.Answer(message, account.GetAttribute("id"));

				case 34448:	// KeepAlive: no reply
					return null;
			}
			reply = AnswerCompany(session, message, account) ?? AnswerBusiness(session, message, account)
				?? AnswerDocuments(session, message, account) ?? AnswerBank(session, message, account)
				?? AnswerTrade(session, message, account) ?? AnswerMarket(session, message, account)
				?? AnswerTeacher(session, message, account) ?? AnswerCommunication(session, message, account);
			if (reply == null)
				Write("no answer for " + message.Id);
			return reply != NoReply ? reply : null;
		}

		// The web page at the path (the query as given, still escaped), or null for none: the remote
		// pages that the client's forms host (HttpServer.Route).
		public byte[] Page(string method, string path, string query, ref string contentType)
		{
			return PageCompany(method, path, query, ref contentType) ?? PageBusiness(method, path, query, ref contentType)
				?? PageTeacher(method, path, query, ref contentType) ?? PageCommunication(method, path, query, ref contentType);
		}

		// The time that a changed row gets in its sync column, newer than every row the client holds.
		public static string Now
		{
			get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); }
		}

		// The rows of a query on the server's data (Sync.Db); the values are the parameters @0, @1, ...
		public DataTable Rows(string sql, params object[] values)
		{
			lock (Sync.Db)
				using (DbCommand command = Command(sql, values))
				using (DbDataReader reader = command.ExecuteReader())
				{
					DataTable rows = new DataTable();
					rows.Load(reader);
					return rows;
				}
		}

		// Runs a statement on the server's data; gives the number of rows it changed.
		public int Execute(string sql, params object[] values)
		{
			lock (Sync.Db)
				using (DbCommand command = Command(sql, values))
					return command.ExecuteNonQuery();
		}

		private DbCommand Command(string sql, object[] values)
		{
			DbCommand command = Sync.Db.CreateCommand();
			command.CommandText = sql;
			for (int i = 0; i < values.Length; i++)
			{
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = "@" + i;
				parameter.Value = values[i] ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}

		// The whole number that a request's field (or a value) holds, or 0 when it holds none.
		private static int Number(object text)
		{
			int number;
			return int.TryParse(Convert.ToString(text, CultureInfo.InvariantCulture).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
		}

		// A value as the text of a web page.
		private static string Html(object value)
		{
			return SecurityElement.Escape(Convert.ToString(value));
		}

		// The account's company row (A04), or null.
		private DataRow Company(string id)
		{
			DataTable rows = Rows("SELECT * FROM A04 WHERE A0401 = @0", id);
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// The account's business (M01) of that number, or null.
		private DataRow Business(string user, object number)
		{
			DataTable rows = Rows("SELECT * FROM M01 WHERE M0101 = @0 AND M0102 = @1", user, Number(number));
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// The company's first account (A08) in its own currency (A0425), or null.
		private DataRow CompanyAccount(string user)
		{
			DataTable rows = Rows("SELECT A0802, A0803, A0804 FROM A08 WHERE A0801 = @0 AND A0803 = (SELECT A0425 FROM A04 WHERE A0401 = @0) ORDER BY A0802", user);
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// Adds the money (taken when negative) to the account's A08 row of that number, with its cash-flow
		// row (A09): that account, its currency, the money and the summary of what it was.
		private void Pay(string user, object number, double money, string summary)
		{
			string now = Now;
			Execute("UPDATE A08 SET A0804 = A0804 + @2, A0806R = @3 WHERE A0801 = @0 AND A0802 = @1", user, number, money, now);
			Execute("INSERT INTO A09 (A0901, A0902, A0902R, A0903, A0904, A0905, A0906, A0915) "
				+ "SELECT @0, IFNULL(MAX(A0902), 0) + 1, @1, @2, (SELECT A0803 FROM A08 WHERE A0801 = @0 AND A0802 = @2), @3, @4, @1 FROM A09 WHERE A0901 = @0",
				user, now, number, money, summary);
		}

		// The record (R01) of the account's business (R0102 its M0102): the time of its latest step, which
		// the business's progress page (YeWuJinDuCtrl) shows.
		private void Record(string user, object business)
		{
			string now = Now;
			if (Execute("UPDATE R01 SET R0110 = @2 WHERE R0101 = @0 AND R0102 = @1", user, Number(business), now) == 0)
				Execute("INSERT INTO R01 (R0101, R0102, R0110) VALUES (@0, @1, @2)", user, Number(business), now);
		}

		// The next document number (M0002) of the account.
		private int NextDocument(string user)
		{
			return Convert.ToInt32(Rows("SELECT IFNULL(MAX(M0002), 0) + 1 FROM M00 WHERE M0001 = @0", user).Rows[0][0]);
		}

		// Puts a document (M00) of the type, with its number M0004 and XML, into the account's business, not
		// yet timed, scored or checked: state M0011 0 issued (or sent), 1 the account's own to fill in; name
		// M0007, amendment state M0014, seal M0023. Gives its M0002, the account's next.
		private int Issue(string user, object business, int type, object number, int state, object xml, string name = null, string amendment = "A", object seal = null)
		{
			int no = NextDocument(user);
			Execute("INSERT INTO M00 (M0001, M0002, M0004, M0005, M0007, M0008, M0011, M0012, M0013, M0014, M0016, M0017, M0018, M0021, M0022, M0023)"
				+ " VALUES (@0, @1, @2, @3, @4, @5, @6, 0, 0, @7, 0, @5, @8, 'Y', @9, @10)",
				user, no, number, type, name, Now, state, amendment, xml, Number(business), seal);
			return no;
		}

		// A notice (C02, unread) to the account about its business (0 none), from the sender (C0207; its name
		// C0209) of the kind C0208 (1 a company or institution, 2 the system), of the type C0216.
		private void Notify(string to, object business, object toName, string from, int kind, object fromName, int type, string title, string text)
		{
			string now = Now;
			Execute("INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216, C0217, C0220, C0222, C0228) "
				+ "SELECT @0, IFNULL(MAX(C0202), 0) + 1, @1, @0, @2, @3, @4, @5, @6, @6, @7, @8, 0, @9, 0, @6, 0, 0 FROM C02 WHERE C0201 = @0",
				to, business, toName, from, kind, fromName, now, title, text, type);
		}

		public string Control(string command)
		{
			ArrayList closing = new ArrayList(command == "stop" ? sessions : mains);
			if (command == "stop")
				listener.Stop();
			else if (command.StartsWith("push/"))
			{
				string[] parts = command.Substring(5).Split('/');
				CommonMessage push = new CommonMessage(int.Parse(parts[0]));
				for (int i = 1; i < parts.Length; i++)
				{
					string[] field = parts[i].Split(new char[] { '=' }, 2);
					System.Reflection.PropertyInfo property = typeof(CommonMessage).GetProperty(field[0]);
					property.SetValue(push, Convert.ChangeType(field[1], property.PropertyType, CultureInfo.InvariantCulture), null);
				}
				foreach (ISession session in closing)
					session.Send(push);
				return "pushed to " + closing.Count;
			}
			else if (command != "drop")
				return "commands: drop, push/<id>, stop";
			foreach (ISession session in closing)
				session.Close();
			Write(command + ": closed " + closing.Count);
			return "closed " + closing.Count;
		}
	}
}

// Stand-in for the simulation server's answers to the teacher's window (TMainForm, TStudentDocList,
// TStudentScoreList, DiaoCha): the connection string of the class's database (32818 -> 32819), and the
// remote pages of the HR site: the students' list, a student's score summary and a questionnaire. A
// part of SimServer (SimServer.cs), which hands it each message of a logged-in session.
// The class's database is what the teacher's client reads through its Jet stand-in (stubs/OleDb) once
// the connection string replaces its own: a SQLite file in the client's schema with the static rows
// (schema.sql and data.sql beside the program, as the client's POCIBClient.dat is made) and this
// server's rows of each table it holds rows of (the students' A04, M00, M01 ...), written anew for each
// request into a folder of this server's own, under the name that the account's conn attribute gives
// as its Data Source; the reply gives the file's full path there.
// The query values of the pages are encoded by the client with keys that this server does not know:
// it reads none of them. The list page shows the class's students from its rows (A04, A0402 2), the
// score summary each student's scores (it cannot tell which student the encoded UserId names), the
// questionnaire page the questionnaire of its plain y0101 and the students it was sent to. The calls
// that a page makes into the form that hosts it are written as window.external.<method>(...).
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerTeacher(ISession session, CommonMessage message, XmlElement account)
		{
			if (account.GetAttribute("type") != "3")
				return null;
			CommonMessage reply = new CommonMessage(message.Id + 1);
			switch (message.Id)
			{
				case 32818:	// TgetSQLConn -> 32819: String0 the connection string of the class's database, String1 the site's host (DiaoCha: http://<String1>/Teacher/...), String2 the login id
					if (!account.HasAttribute("conn"))
					{
						// A teacher without a class: Int0 1, String0 what the client shows before it ends.
						reply.Int0 = 1;
						reply.String0 = "您的账户还没有班级，不能查看学生。";
						return reply;
					}
					reply.String0 = ClassDatabase(account.GetAttribute("conn"));
					reply.String1 = new Uri(SiteUrl).Authority;
					reply.String2 = account.GetAttribute("user");
					return reply;
			}
			return null;
		}

		// Writes the class's database and gives the connection string with its full path.
		private string ClassDatabase(string conn)
		{
			Match source = Regex.Match(conn, "Data Source=([^;]*)", RegexOptions.IgnoreCase);
			string folder = Path.GetDirectoryName(typeof(SimServer).Assembly.Location);
			string file = Path.Combine(Path.GetTempPath(), "standin-class-" + Port, Path.GetFileName(source.Groups[1].Value));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			lock (Sync.Db)
			{
				if (!File.Exists(file))
				{
					Execute("ATTACH DATABASE @0 AS class", file);
					try
					{
						foreach (string sql in new string[] { "schema.sql", "data.sql" })
							Execute(Regex.Replace(File.ReadAllText(Path.Combine(folder, sql)), @"(CREATE TABLE|INSERT INTO) ", "$1 class."));
					}
					finally
					{
						Execute("DETACH DATABASE class");
					}
				}
				Execute("ATTACH DATABASE @0 AS class", file);
				try
				{
					Execute("BEGIN");
					foreach (DataRow table in Rows("SELECT name FROM main.sqlite_master WHERE type = 'table'").Rows)
					{
						string name = (string)table[0];
						// The server's own tables (not the client's) and empty ones stay out.
						if (Rows("SELECT 1 FROM class.sqlite_master WHERE type = 'table' AND name = @0", name).Rows.Count == 0
							|| Rows("SELECT 1 FROM main." + name + " LIMIT 1").Rows.Count == 0)
							continue;
						Execute("DELETE FROM class." + name);
						Execute("INSERT INTO class." + name + " SELECT * FROM main." + name);
					}
					Execute("COMMIT");
				}
				finally
				{
					Execute("DETACH DATABASE class");
				}
			}
			Write("class database " + file);
			return conn.Substring(0, source.Groups[1].Index) + file + conn.Substring(source.Groups[1].Index + source.Groups[1].Length);
		}

		// A page of this area (SimServer.Page), or null.
		private byte[] PageTeacher(string method, string path, string query, ref string contentType)
		{
			if (method != "GET")
				return null;
			StringBuilder page = new StringBuilder();
			if (path.EndsWith("/Admin/UserListOfTeacher.aspx"))
			{
				page.Append("<h3>学生列表</h3><table><tr><th>学号</th><th>姓名</th><th>公司</th><th>成绩</th><th>单据</th><th></th></tr>");
				foreach (DataRow student in Students().Rows)
					page.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5} {6} {7}</td></tr>",
						Html(student["A0401"]), Html(student["A0439"]), Html(student["A0438"]), Html(student["A0447"]), student["docs"],
						Call("onClickDst", "单据", student["A0401"]), Call("onClickDsc", "成绩", student["A0401"]),
						Call("onClickZaiXian", "模拟在线", student["A0401"], student["A0418"]));
				page.Append("</table><h3>调查问卷</h3><ul>");
				foreach (DataRow survey in Rows("SELECT C0203, MIN(C0212) AS C0212, COUNT(*) AS sent FROM C02 WHERE C0216 = 100 GROUP BY C0203 ORDER BY C0203").Rows)
					page.AppendFormat("<li>{0}（{1}）：发给{2}人</li>", Call("onClickDiaoCha", Html(survey["C0212"]), survey["C0203"]), survey["C0203"], survey["sent"]);
				page.Append("</ul>");
			}
			else if (path.EndsWith("/Doc/Summary.aspx"))
			{
				page.Append("<h3>成绩汇总</h3><table><tr><th>学号</th><th>公司</th><th>成绩</th><th>单据</th><th>已检查</th><th>单据得分</th></tr>");
				foreach (DataRow student in Students().Rows)
					page.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td></tr>",
						Html(student["A0401"]), Html(student["A0438"]), Html(student["A0447"]), student["docs"], student["checked"], student["score"]);
				page.Append("</table>");
			}
			else if (path.EndsWith("/Teacher/WenJuan.aspx"))
			{
				string y0101 = Query(query, "y0101");
				DataTable sent = Rows("SELECT C0201, C0212, C0215 FROM C02 WHERE C0216 = 100 AND C0203 = @0 ORDER BY C0201", y0101);
				page.AppendFormat("<h3>调查问卷 {0} {1}</h3><table><tr><th>学号</th><th>姓名</th><th>公司</th><th>已读</th><th></th></tr>",
					Html(y0101), sent.Rows.Count > 0 ? Html(sent.Rows[0]["C0212"]) : "（无此问卷）");
				foreach (DataRow to in sent.Rows)
				{
					DataRow[] student = Students().Select("A0401 = '" + ((string)to["C0201"]).Replace("'", "''") + "'");
					if (student.Length == 0)
						continue;
					page.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4} {5}</td></tr>",
						Html(to["C0201"]), Html(student[0]["A0439"]), Html(student[0]["A0438"]), Convert.ToInt32(to["C0215"]) == 1 ? "是" : "否",
						Call("onClickDst", "单据", to["C0201"]), Call("onClickDsc", "成绩", to["C0201"]));
				}
				page.Append("</table>");
			}
			else
				return null;
			contentType = "text/html; charset=utf-8";
			return Encoding.UTF8.GetBytes("<html><head><meta charset=\"utf-8\"></head><body>" + page + "</body></html>");
		}

		// The class's students (A04, A0402 2) with their documents: how many, how many checked, the sum of their scores.
		private DataTable Students()
		{
			return Rows("SELECT A0401, A0418, A0438, A0439, A0447, (SELECT COUNT(*) FROM M00 WHERE M0001 = A0401) AS docs, " +
				"(SELECT COUNT(*) FROM M00 WHERE M0001 = A0401 AND M0016 > 0) AS checked, " +
				"(SELECT IFNULL(SUM(M0013), 0) FROM M00 WHERE M0001 = A0401) AS score FROM A04 WHERE A0402 = 2 ORDER BY A0401");
		}

		// A link that calls the hosting form's method with the values as its arguments.
		private static string Call(string method, string text, params object[] values)
		{
			string[] arguments = Array.ConvertAll(values, value => "'" + Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "\\'") + "'");
			return string.Format("<a href=\"#\" onclick=\"window.external.{0}({1})\">{2}</a>", method, string.Join(",", arguments).Replace("&", "&amp;").Replace("\"", "&quot;"), text);
		}

		// A value of the query ("" when it is not there).
		private static string Query(string query, string name)
		{
			foreach (string pair in query.Split('&'))
				if (pair.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
					return Uri.UnescapeDataString(pair.Substring(name.Length + 1).Replace('+', ' '));
			return "";
		}
	}
}

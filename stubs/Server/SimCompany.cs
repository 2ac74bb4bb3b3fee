// Stand-in for the simulation server's answers to the company's own data: registration
// (RegCompanyinfoWebCtrl), its information (CompanyInfoWebCtrl), its picture (ModifyFace, the page
// Company/14/UserPhoto.aspx) and the simulation prompts' error log (34595). A part of SimServer
// (SimServer.cs), which hands it each message of a logged-in session.
//   33046 SaveA04 (the registration page's save): String0 the page's fields, <Root><A0401/>...</Root>;
//         they go into the company's A04 row (a new row if it has none) -> 33047 String1 "0", or the
//         error text
//   33319 CompleteReg: String0 A0401, String1 (from the registration page) its fields, stored first;
//         the registration is complete (A0445 1) -> 33320 String1 "0"; the error 33033 (AdminErr,
//         String1 the text) when the company has no row, is registered already or lacks its names
//   34595 RecordErrLog (a prompt shown): String1 the module, String2 the code; kept in the log, no reply
// Each change sets the row's sync column (A0440, M0112) to SimServer.Now, so the sync that follows
// brings it to the client.
// The picture page: GET Company/14/UserPhoto.aspx?userid=..&databasename=.. lists the pictures as links
// (the same address with &photo=NN.gif); following one stores that picture as the company's (A0415,
// and M0159 of its businesses). The page's close button calls window.external.Close(). The userid is
// encoded by the client and not decoded here: the picture is the company's that logged in last.
using System;
using System.Data;
using System.Text;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The A04 columns the registration page fills; the rest are the server's.
		private static readonly string[] RegistrationFields = { "A0403", "A0404", "A0405", "A0406", "A0407", "A0408",
			"A0409", "A0410", "A0411", "A0412", "A0413", "A0414", "A0416", "A0417", "A0419", "A0421", "A0423", "A0424",
			"A0425", "A0426", "A0427", "A0428", "A0429", "A0438", "A0439" };
		// The pictures the picture page offers (UserUrl/photo/NN.gif).
		private static readonly string[] Photos = { "01.gif", "02.gif", "03.gif", "04.gif", "05.gif", "06.gif", "07.gif", "08.gif" };

		// The reply to a message of this area (NoReply for one that has none), or null when it is not one
		// of its own.
		private CommonMessage AnswerCompany(ISession session, CommonMessage message, XmlElement account)
		{
			string user = account.GetAttribute("id");
			CommonMessage reply;
			switch (message.Id)
			{
				case 33046:	// SaveA04 -> 33047
					reply = new CommonMessage(33047);
					reply.String0 = "";
					reply.String1 = StoreRegistration(user, message.String0);
					return reply;

				case 33319:	// CompleteReg -> 33320, or 33033
					string error = message.String1 != null && message.String1 != "" ? StoreRegistration(user, message.String1) : "0";
					if (error == "0")
					{
						DataRow company = Company(user);
						error = company == null ? "没有找到公司的注册信息。"
							: Convert.ToString(company["A0445"]) == "1" ? "公司已完成注册，不能重复提交。"
							: Convert.ToString(company["A0407"]) == "" || Convert.ToString(company["A0438"]) == ""
								|| Convert.ToString(company["A0426"]) == "" ? "公司信息不完整，不能完成注册。" : "0";
					}
					if (error != "0")
					{
						reply = new CommonMessage(33033);
						reply.String1 = error;
						return reply;
					}
					Execute("UPDATE A04 SET A0445 = 1, A0440 = @0 WHERE A0401 = @1", Now, user);
					Write(user + " registered");
					reply = new CommonMessage(33320);
					reply.String0 = "";
					reply.String1 = "0";
					return reply;

				case 34595:	// RecordErrLog: no reply
					Write(user + " prompt " + message.String1 + "/" + message.String2);
					return NoReply;
			}
			return null;
		}

		// Stores the registration page's fields (<Root>, one element each) in the company's A04 row;
		// gives "0", or the error text.
		private string StoreRegistration(string user, string fields)
		{
			XmlDocument page = new XmlDocument();
			try
			{
				page.LoadXml(fields ?? "");
			}
			catch (XmlException)
			{
				return "公司信息的格式有误，没有保存。";
			}
			if (Company(user) == null)
				Execute("INSERT INTO A04 (A0401, A0402, A0415, A0418, A0445, A0440) VALUES (@0, 2, '01.gif', @0, 0, @1)", user, Now);
			foreach (string field in RegistrationFields)
			{
				XmlNode value = page.DocumentElement.SelectSingleNode(field);
				if (value != null)
					Execute("UPDATE A04 SET " + field + " = @0 WHERE A0401 = @1", value.InnerText.Trim(), user);
			}
			Execute("UPDATE A04 SET A0440 = @0 WHERE A0401 = @1", Now, user);
			Write(user + " company information saved");
			return "0";
		}

		// A page of this area (SimServer.Page), or null.
		private byte[] PageCompany(string method, string path, string query, ref string contentType)
		{
			if (method != "GET" || !path.Equals("/Company/14/UserPhoto.aspx", StringComparison.OrdinalIgnoreCase))
				return null;
			string user = null;
			foreach (ISession session in mains.ToArray())
			{
				XmlElement account = (XmlElement)accountOf[session];
				if (account != null && account.GetAttribute("type") == "2")
					user = account.GetAttribute("id");
			}
			contentType = "text/html; charset=utf-8";
			StringBuilder page = new StringBuilder("<html><head><title>修改头像</title></head><body>\n");
			string chosen = null, userQuery = "";
			foreach (string pair in query.Split('&'))
			{
				if (pair.StartsWith("photo="))
					chosen = Uri.UnescapeDataString(pair.Substring(6));
				else if (pair != "")
					userQuery += (userQuery == "" ? "" : "&") + pair;
			}
			if (user == null)
				page.Append("<p>没有登录的公司。</p>\n");
			else if (chosen != null && Array.IndexOf(Photos, chosen) >= 0)
			{
				Execute("UPDATE A04 SET A0415 = @0, A0440 = @1 WHERE A0401 = @2", chosen, Now, user);
				Execute("UPDATE M01 SET M0159 = @0, M0112 = @1 WHERE M0101 = @2", chosen, Now, user);
				Write(user + " picture " + chosen);
				page.Append("<p>头像已保存：" + chosen + "</p>\n");
			}
			else
			{
				DataRow company = Company(user);
				page.Append("<p>当前头像：" + Html(company != null ? company["A0415"] : "") + "</p>\n<p>选择新的头像：</p>\n");
				foreach (string photo in Photos)
					page.Append("<a href=\"UserPhoto.aspx?" + Html(userQuery) + "&amp;photo=" + photo + "\">" + photo + "</a>\n");
			}
			page.Append("<input type=\"button\" value=\"关闭\" onclick=\"window.external.Close()\"/>\n</body></html>\n");
			return Encoding.UTF8.GetBytes(page.ToString());
		}
	}
}

// Stand-in for the simulation server's answers to the business centre (BusinessCenterWebCtrl,
// AddBusinessWeb), the businesses' mail (MailClientUI, MailManager) and budgets (YuSuanWebCrtl); the L/C
// query page ChaXun/ChaXun.aspx. A part of SimServer (SimServer.cs), which hands it each message of a
// logged-in session. A business stands on both sides with the same start time (M0111): the company's M01
// row and its partner's (M0101 the partner, M0103 the company); a mail is a C02 row of the sender (C0215 3 sent,
// 2 a draft) and, once sent, one of the partner (C0215 0 unread), each numbered (C0202) in its owner's
// rows. Each changed row gets SimServer.Now in its sync column, so that the client's sync brings it.
// A mail read (ReadMessage 34583) is answered with the message centre's (SimCommunication.cs).
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The most businesses a company may have in market development (stage 0): AddBusinessWeb's refusals 5 and 6.
		private const int MarketBusinesses = 25;

		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerBusiness(ISession session, CommonMessage message, XmlElement account)
		{
			string user = account.GetAttribute("id");
			CommonMessage reply = new CommonMessage(message.Id + 1);
			switch (message.Id)
			{
				case 33283:	// GetA0438OfA0401: String0 the partner's id -> 33284: String0 its name (A0438), String1 "0" or the
							// refusal (1 no such company, 2 the company itself, 5 / 6 its / the partner's market businesses full),
							// String2 its picture
					DataTable partner = Rows("SELECT A0438, A0415 FROM A04 WHERE A0401 = @0 AND A0402 = 2", message.String0);
					reply.String0 = partner.Rows.Count > 0 ? partner.Rows[0]["A0438"].ToString() : "";
					reply.String2 = partner.Rows.Count > 0 ? partner.Rows[0]["A0415"].ToString() : "";
					reply.String1 = partner.Rows.Count == 0 ? "1" : message.String0.Equals(user, StringComparison.OrdinalIgnoreCase) ? "2"
						: MarketCount(user) >= MarketBusinesses ? "5" : MarketCount(message.String0) >= MarketBusinesses ? "6" : "0";
					return reply;

				case 33285:	// AddM01: String1 <Root> M0111 M0107 M0103 M0104 M0113 -> 33286: String1 the new business's number, or -1
					return AddBusiness(user, Fields(message.String1), reply);

				case 33351:	// DeleteM01 (MSG_UPDATE_M01): String1 the business -> 33352: String1 "0", "1" its contract is signed
							// (stage 5 on), "2" no such business
					DataRow business = Business(user, message.String1);
					reply.String1 = business == null ? "2" : Convert.ToInt32(business["M0109"]) >= 5 ? "1" : "0";
					if (reply.String1 == "0")
					{
						Execute("DELETE FROM M01 WHERE M0101 = @0 AND M0102 = @1", user, Number(message.String1));
						Execute("DELETE FROM M02 WHERE M0201 = @0 AND M0202 = @1", user, Number(message.String1));
						Execute("DELETE FROM C02 WHERE C0201 = @0 AND C0203 = @1", user, Number(message.String1));
					}
					return reply;

				case 33289:	// AddC02 (a draft saved) -> 33296
				case 33297:	// SendC02 -> 33298: String1 the mail's number, or "-1" (no such business)
					reply = new CommonMessage(message.Id == 33289 ? 33296 : 33298);
					reply.String1 = SaveMail(user, Fields(message.String1), message.Id == 33297);
					return reply;

				case 33299:	// DeleteC02: String1 the mail -> 33298 (the reply that MailClientUI reads): String1 the mail, or "0"
					reply = new CommonMessage(33298);
					reply.String1 = Execute("UPDATE C02 SET C0228 = 1, C0220 = @2 WHERE C0201 = @0 AND C0202 = @1 AND C0228 = 0",
						user, Number(message.String1), Now) > 0 ? message.String1 : "0";
					return reply;

				case 32854:	// SaveYuSuan: Int1 the business, String1 <M02> the figures -> 32855: Int0 0, 1 no such business,
							// 2 its contract is signed (stage 5 on)
					return SaveBudget(user, message.Int1, message.String1, reply);
			}
			return null;
		}

		// A page of this area (SimServer.Page), or null: the L/C query page, which finds the L/C (an M00
		// document of type 30) of the number that its form sends (no); its other arguments are encoded
		// and not read here.
		private byte[] PageBusiness(string method, string path, string query, ref string contentType)
		{
			string page = path.ToLowerInvariant();
			if (method != "GET" || (page != "/chaxun/chaxun.aspx" && page != "/chaxun/chaxun_en.aspx"))
				return null;
			bool english = page.EndsWith("_en.aspx");
			string number = "", hidden = "";
			foreach (string pair in (query ?? "").TrimStart('?').Split('&'))
			{
				string[] parts = pair.Split(new char[] { '=' }, 2);
				string value = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
				if (parts[0] == "no")
					number = value.Trim();
				else if (parts[0] == "userid" || parts[0] == "databasename")
					hidden += string.Format("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", parts[0], Html(value));
			}
			StringBuilder html = new StringBuilder();
			html.AppendFormat("<html><head><meta charset=\"utf-8\"/><title>{0}</title></head><body><form method=\"get\">{1}{2} ",
				english ? "L/C Query" : "信用证查询", hidden, english ? "L/C No." : "信用证号");
			html.AppendFormat("<input type=\"text\" name=\"no\" value=\"{0}\"/><input type=\"submit\" value=\"{1}\"/></form>",
				Html(number), english ? "Query" : "查询");
			if (number != "")
			{
				DataTable credits = Rows("SELECT M0004, M0001, M0022, M0008 FROM M00 WHERE M0005 = 30 AND M0004 = @0", number);
				if (credits.Rows.Count == 0)
					html.Append(english ? "<p>No such L/C.</p>" : "<p>没有找到该信用证。</p>");
				foreach (DataRow credit in credits.Rows)
					html.AppendFormat("<p>{0} {1} {2} {3}</p>", Html(credit["M0004"]), Html(credit["M0001"]), credit["M0022"], credit["M0008"]);
			}
			html.Append("</body></html>");
			contentType = "text/html; charset=utf-8";
			return Encoding.UTF8.GetBytes(html.ToString());
		}

		// A new business with the partner on both sides, each with an empty budget and the mail that opens
		// the business (C0216 0, its content M0113): sent by the company, unread by the partner.
		private CommonMessage AddBusiness(string user, XmlElement fields, CommonMessage reply)
		{
			string partner = Field(fields, "M0103");
			DataTable companies = Rows("SELECT A0401, A0438, A0415 FROM A04 WHERE (A0401 = @0 OR A0401 = @1) AND A0402 = 2", user, partner);
			DataRow own = Find(companies, user), other = Find(companies, partner);
			int type = Number(Field(fields, "M0107"));
			if (own == null || other == null || partner.Equals(user, StringComparison.OrdinalIgnoreCase) || (type != 1 && type != 2))
			{
				reply.String1 = "-1";
				return reply;
			}
			DateTime date;
			string started = DateTime.TryParse(Field(fields, "M0111"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				? date.ToString("yyyy-MM-dd HH:mm:ss") : Now;
			string now = Now;
			int number = Convert.ToInt32(Rows("SELECT IFNULL(MAX(M0102), 0) + 1 FROM M01 WHERE M0101 IN (@0, @1)", user, partner).Rows[0][0]);
			string flags = new string('N', 60);
			string insert = "INSERT INTO M01 (M0101, M0102, M0103, M0104, M0105, M0106, M0107, M0108, M0109, M0110, M0111, M0112, M0113, M0159) "
				+ "VALUES (@0, @1, @2, @3, 0, 0, @4, @5, 0, '', @6, @7, @8, @9)";
			Execute(insert, user, number, partner, other["A0438"], type, flags, started, now, Field(fields, "M0113"), other["A0415"]);
			Execute(insert, partner, number, user, own["A0438"], 3 - type, flags, started, now, Field(fields, "M0113"), own["A0415"]);
			Execute("INSERT INTO M02 (M0201, M0202, M0203) VALUES (@0, @1, @2), (@3, @1, @2)", user, number, now, partner);
			string mail = "INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216, "
				+ "C0217, C0220, C0222, C0228) VALUES (@0, @1, @2, @3, @4, @5, 1, @6, @7, @7, '建立新业务', @8, @9, 0, 1, @7, 0, 0)";
			Execute(mail, user, NextMail(user), number, partner, other["A0438"], user, own["A0438"], now, Field(fields, "M0113"), 3);
			Execute(mail, partner, NextMail(partner), number, partner, other["A0438"], user, own["A0438"], now, Field(fields, "M0113"), 0);
			reply.String1 = number.ToString();
			return reply;
		}

		// A draft saved (the company's draft C0202 again, else a new one), or a mail sent (the draft, if it
		// is one, becomes the sent mail) with a copy into the partner's inbox when the partner is a company
		// with that business. The mail's number, or "-1" when the company has no such business.
		private string SaveMail(string user, XmlElement fields, bool send)
		{
			int number = Number(Field(fields, "C0203")), id = Number(Field(fields, "C0202"));
			DataRow business = Business(user, number);
			if (business == null)
				return "-1";
			string partner = business["M0103"].ToString();
			DataRow own = Company(user);
			object[] values = { user, 0, number, partner, business["M0104"], user, own != null ? own["A0438"] : user, Now,
				Field(fields, "C0212"), Field(fields, "C0213"), send ? 3 : 2, Number(Field(fields, "C0216")), Number(Field(fields, "C0217")),
				Number(Field(fields, "C0222")) };
			if (id != 0 && Rows("SELECT C0202 FROM C02 WHERE C0201 = @0 AND C0202 = @1 AND C0215 = 2 AND C0228 = 0", user, id).Rows.Count == 0)
				id = 0;
			values[1] = id != 0 ? id : NextMail(user);
			if (id != 0)
				Execute("DELETE FROM C02 WHERE C0201 = @0 AND C0202 = @1", user, id);
			string insert = "INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216, "
				+ "C0217, C0220, C0222, C0228) VALUES (@0, @1, @2, @3, @4, @5, 1, @6, @7, @7, @8, @9, @10, @11, @12, @7, @13, 0)";
			Execute(insert, values);
			int mail = (int)values[1];
			DataRow copy = send ? DocPartnerBusiness(business) : null;
			if (copy != null)
			{
				values[0] = partner;
				values[1] = NextMail(partner);
				values[2] = copy["M0102"];
				values[10] = 0;
				Execute(insert, values);
			}
			return mail.ToString();
		}

		// The budget's figures (the M02 columns that the <M02> names; empty ones become NULL) into the
		// business's M02 row, made if there is none.
		private CommonMessage SaveBudget(string user, int number, string figures, CommonMessage reply)
		{
			DataRow business = Business(user, number);
			reply.Int0 = business == null ? 1 : Convert.ToInt32(business["M0109"]) >= 5 ? 2 : 0;
			if (reply.Int0 != 0)
				return reply;
			XmlDocument budget = new XmlDocument();
			budget.LoadXml(figures);
			DataTable columns = Rows("PRAGMA table_info(M02)");
			if (Execute("UPDATE M02 SET M0203 = @2 WHERE M0201 = @0 AND M0202 = @1", user, number, Now) == 0)
				Execute("INSERT INTO M02 (M0201, M0202, M0203) VALUES (@0, @1, @2)", user, number, Now);
			foreach (DataRow column in columns.Rows)
			{
				string name = column["name"].ToString();
				XmlNode field = budget.DocumentElement.SelectSingleNode(name);
				if (field == null || name == "M0201" || name == "M0202" || name == "M0203")
					continue;
				double figure;
				object value = field.InnerText.Trim() == "" ? null : column["type"].ToString() != "DOUBLE" ? (object)field.InnerText.Trim()
					: double.TryParse(field.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out figure) ? (object)figure : null;
				Execute("UPDATE M02 SET " + name + " = @2 WHERE M0201 = @0 AND M0202 = @1", user, number, value);
			}
			return reply;
		}

		// The number of a company's businesses in market development (stage 0).
		private int MarketCount(string company)
		{
			return Convert.ToInt32(Rows("SELECT COUNT(*) FROM M01 WHERE M0101 = @0 AND M0109 = 0", company).Rows[0][0]);
		}

		// The next mail number of a company's C02 rows.
		private int NextMail(string company)
		{
			return Convert.ToInt32(Rows("SELECT IFNULL(MAX(C0202), 0) + 1 FROM C02 WHERE C0201 = @0", company).Rows[0][0]);
		}

		// The root element of a request's <Root> XML (its values in CDATA).
		private static XmlElement Fields(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml ?? "<Root/>");
			return document.DocumentElement;
		}

		private static string Field(XmlElement fields, string name)
		{
			XmlNode field = fields.SelectSingleNode(name);
			return field == null ? "" : field.InnerText.Trim();
		}

		private static DataRow Find(DataTable companies, string id)
		{
			foreach (DataRow company in companies.Rows)
				if (company["A0401"].ToString().Equals(id, StringComparison.OrdinalIgnoreCase))
					return company;
			return null;
		}
	}
}

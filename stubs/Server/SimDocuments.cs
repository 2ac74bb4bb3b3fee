// Stand-in for the simulation server's answers to contracts (HeTongWebCtrl) and documents
// (DocListWebCtrl, AddDocWebForm, M00): drafting, saving, sealing, sending, accepting and refusing. A
// part of SimServer (SimServer.cs), which hands it each message of a logged-in session. Each answer
// comes from the request and the server's rows (M00 documents with their XML in M0018, M01 businesses,
// M02 budgets, C02 notices), and changes them as the request says, with the sync column set to Now:
//   33303 draft a contract      -> 33304  a new M00 row of type 7 (the XML as sent, with the contract's
//                                          number M0701, date M0711 and check digits M0730-M0733, M0740
//                                          filled where empty); String2 its M0002
//   33048 profit of a contract  -> 33049  String1 the profit ratio of the contract's amount (the sum of
//                                          its lines M0805 x M0808) against the business's budget M02:
//                                          exporter (amount - cost M0238) / cost, importer (income M0232 -
//                                          amount) / amount; String2 "2" (send) or "1" (accept), as Int1
//                                          asks; String3 the lowest unit price, 80% of the budget's M0207
//   33305 send a contract       -> 33312  the sender's contract is sent (M0011 0); the partner's copy of the
//                                          business (the partner's M01 row with the same start time M0111)
//                                          gets a copy to accept or refuse (M0011 1) and a '收到合同'
//                                          notice; the M01 fields of String2 go to the business
//   33313 refuse a contract     -> 33314  the refuser's copy is closed, the sender's may be changed again
//   33315 accept a contract     -> 33316  both copies take the contract of String3 and are closed, both
//                                          businesses the M01 fields of String2, both budgets the amount
//   33543/33539 save a document -> 33540  M0018, the time M0012, the score M0013, the check count M0016
//                                          (and the number M0004 of a contract); String0 the new M0017
//   33552 seal a contract       -> 33540  the seller's (String2 "2") or buyer's ("1") seal: M0742 or M0741
//                                          "1" in the XML, which Bytes0 gives back, and the company's
//                                          contract seal (C05) in M0023 or M0024
//   33555 the check count       -> 33556  M0016
//   34561/34563 accept/refuse an L/C amendment (type 32, M0014 'A') -> 34562/34564  M0014 'Y'/'N'
//   33541 delete a document     -> 33542  (not a contract, not one handed in: M0011 0)
//   33544 add a document        -> 33545  a new M00 row of the type String2 with the XML String3
// A refusal is Int0 1 (or String1 other than "0") with the reason in String0 (String1).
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
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerDocuments(ISession session, CommonMessage message, XmlElement account)
		{
			string user = account.GetAttribute("id");
			CommonMessage reply = new CommonMessage(message.Id + 1);
			DataTable rows;
			switch (message.Id)
			{
				case 33303:	// QiCaoHeTong: String1 the business, String3 the contract's XML
				{
					reply.String0 = user;
					if (Business(user, message.String1) == null)
						return DocRefused(reply, "没有这笔业务。");
					if (DocContract(user, message.String1) != null)
						return DocRefused(reply, "这笔业务已有合同。");
					XmlDocument contract = DocXml(message.String3);
					if (contract == null)
						return DocRefused(reply, "合同的内容有误。");
					int no = NextDocument(user);
					Random random = new Random();
					DocSetField(contract, "M0701", string.Format("MY{0}{1:000}", DateTime.Now.Year, no), false);
					DocSetField(contract, "M0711", DateTime.Now.ToString("yyyy-MM-dd"), false);
					foreach (string check in new string[] { "M0730", "M0731", "M0732", "M0733", "M0740" })
						DocSetField(contract, check, random.Next(1000, 10000).ToString(), false);
					string number = DocField(contract, "M0701");
					Issue(user, message.String1, 7, number, 1, Encoding.UTF8.GetBytes(contract.OuterXml));
					Write(string.Format("{0} drafted contract {1} ({2}) of business {3}", user, number, no, message.String1));
					reply.String1 = "0";
					reply.String2 = no.ToString();
					return reply;
				}

				case 33048:	// QuYinKui: String1 the contract's XML, Int1 2 send / 1 accept
				{
					XmlDocument contract = DocXml(message.String1);
					rows = contract == null ? new DataTable() : Rows("SELECT b.M0107, g.M0207, g.M0232, g.M0238 FROM M00 d JOIN M01 b ON b.M0101 = d.M0001 AND b.M0102 = d.M0022"
						+ " JOIN M02 g ON g.M0201 = d.M0001 AND g.M0202 = d.M0022 WHERE d.M0001 = @0 AND d.M0005 = 7 AND d.M0004 = @1",
						user, DocField(contract, "M0701"));
					if (rows.Rows.Count == 0)
					{
						reply = new CommonMessage(33033);	// AdminErr: String1 the reason
						reply.String1 = "没有找到这份合同的业务预算。";
						return reply;
					}
					double amount = DocAmount(contract);
					DataRow budget = rows.Rows[0];
					double income = Convert.ToInt32(budget["M0107"]) == 2 ? amount : DocDouble(budget["M0232"]);
					double cost = Convert.ToInt32(budget["M0107"]) == 2 ? DocDouble(budget["M0238"]) : amount;
					reply.String0 = user;
					reply.String1 = (cost == 0 ? 0 : (income - cost) / cost).ToString("0.####", CultureInfo.InvariantCulture);
					reply.String2 = message.Int1 == 1 ? "1" : "2";
					reply.String3 = (DocDouble(budget["M0207"]) * 0.8).ToString("0.##", CultureInfo.InvariantCulture);
					return reply;
				}

				case 33305:	// SendHeTong: String1 the business, String2 its M01 fields
				{
					reply = new CommonMessage(33312);
					DataRow business = Business(user, message.String1);
					DataRow contract = DocContract(user, message.String1);
					if (business == null || contract == null)
						return DocRefused(reply, "这笔业务还没有合同。");
					if (Convert.ToInt32(contract["M0011"]) == 0)
						return DocRefused(reply, "合同已经发送。");
					DataRow copy = DocPartnerBusiness(business);
					if (copy == null)
						return DocRefused(reply, "对方公司没有这笔业务，不能发送合同。");
					string partner = (string)copy["M0101"];
					DocSetBusinessFields(user, message.String1, message.String2);
					Execute("UPDATE M00 SET M0011 = 0, M0017 = @0 WHERE M0001 = @1 AND M0002 = @2", Now, user, contract["M0002"]);
					DataRow partnerContract = DocContract(partner, copy["M0102"].ToString());
					if (partnerContract == null)
						Issue(partner, copy["M0102"], 7, contract["M0004"], 1, contract["M0018"], seal: contract["M0023"]);
					else
						Execute("UPDATE M00 SET M0004 = @0, M0008 = @1, M0011 = 1, M0017 = @1, M0018 = @2, M0023 = @3, M0024 = NULL WHERE M0001 = @4 AND M0002 = @5",
							contract["M0004"], Now, contract["M0018"], contract["M0023"], partner, partnerContract["M0002"]);
					DocNotify(partner, copy["M0102"], user, "收到合同", string.Format("合同{0}已发送，请确认。", contract["M0004"]));
					Write(string.Format("{0} sent contract {1} to {2}", user, contract["M0004"], partner));
					reply.String1 = "0";
					return reply;
				}

				case 33313:	// RefuseHeTong: String1 the business
				case 33315:	// AcceptHeTong: String1 the business, String2 its M01 fields, String3 the contract's XML
				{
					reply = new CommonMessage(message.Id + 1);
					DataRow business = Business(user, message.String1);
					DataRow contract = DocContract(user, message.String1);
					if (business == null || contract == null)
						return DocRefused(reply, "这笔业务还没有合同。");
					if (Convert.ToInt32(contract["M0011"]) == 0)
						return DocRefused(reply, "合同已经处理。");
					DataRow copy = DocPartnerBusiness(business);
					DataRow sent = copy == null ? null : DocContract((string)copy["M0101"], copy["M0102"].ToString());
					if (sent == null)
						return DocRefused(reply, "对方公司没有这份合同。");
					string partner = (string)copy["M0101"];
					if (message.Id == 33313)
					{
						Execute("UPDATE M00 SET M0011 = 0, M0017 = @0 WHERE M0001 = @1 AND M0002 = @2", Now, user, contract["M0002"]);
						Execute("UPDATE M00 SET M0011 = 1, M0017 = @0 WHERE M0001 = @1 AND M0002 = @2", Now, partner, sent["M0002"]);
						DocNotify(partner, copy["M0102"], user, "合同被拒绝", string.Format("合同{0}已被对方拒绝。", contract["M0004"]));
					}
					else
					{
						XmlDocument signed = DocXml(message.String3);
						if (signed == null)
							return DocRefused(reply, "合同的内容有误。");
						byte[] xml = Encoding.UTF8.GetBytes(signed.OuterXml);
						double amount = DocAmount(signed);
						Execute("UPDATE M00 SET M0011 = 0, M0017 = @0, M0018 = @1 WHERE M0001 = @2 AND M0002 = @3", Now, xml, user, contract["M0002"]);
						Execute("UPDATE M00 SET M0011 = 0, M0017 = @0, M0018 = @1, M0024 = @2 WHERE M0001 = @3 AND M0002 = @4",
							Now, xml, contract["M0024"], partner, sent["M0002"]);
						DocSetBusinessFields(user, message.String1, message.String2);
						DocSetBusinessFields(partner, copy["M0102"].ToString(), message.String2);
						Execute("UPDATE M02 SET M0209 = @0, M0203 = @1 WHERE (M0201 = @2 AND M0202 = @3) OR (M0201 = @4 AND M0202 = @5)",
							amount, Now, user, Number(message.String1), partner, copy["M0102"]);
						DocNotify(partner, copy["M0102"], user, "合同已确认", string.Format("合同{0}已被对方确认。", contract["M0004"]));
					}
					Write(string.Format("{0} {1} contract {2} of {3}", user, message.Id == 33313 ? "refused" : "accepted", contract["M0004"], partner));
					reply.String1 = "0";
					return reply;
				}

				case 33543:	// SaveDoc_M07: String0 "user:M0012" (contract page) or the user with Int0 M0012, String1 M0002,
							// String2 M0004, String3 the score, Int1 M0016, Bytes0 the XML
				case 33539:	// SaveDoc: String1 M0002, String2 the score, String3 M0012, Int1 M0016, Bytes0 the XML
				{
					reply = new CommonMessage(33540);
					DataRow document = DocRow(user, message.String1);
					if (document == null)
						return DocRefused(reply, "没有这份单据。");
					if (Convert.ToInt32(document["M0011"]) == 0)
						return DocRefused(reply, "单据已经提交，不能再保存。");
					string[] time = (message.String0 ?? "").Split(':');
					bool contract = message.Id == 33543;
					double minutes = contract ? (time.Length > 1 ? DocValue(time[1]) : message.Int0) : DocValue(message.String3);
					Execute("UPDATE M00 SET M0018 = @0, M0012 = @1, M0013 = @2, M0016 = @3, M0017 = @4" + (contract ? ", M0004 = @7" : "")
						+ " WHERE M0001 = @5 AND M0002 = @6",
						message.Bytes0 ?? new byte[0], minutes, DocValue(contract ? message.String3 : message.String2), message.Int1, Now, user, document["M0002"], message.String2 ?? "");
					reply.String0 = Now;
					return reply;
				}

				case 33552:	// SaveDoc_M07_GaiZhang: String1 M0002, String2 M0107 of the business (2 the seller, 1 the buyer)
				{
					reply = new CommonMessage(33540);
					DataRow document = DocRow(user, message.String1);
					XmlDocument contract = document == null || Convert.ToInt32(document["M0005"]) != 7 ? null : DocXml(Encoding.UTF8.GetString((byte[])document["M0018"]));
					if (contract == null || Convert.ToInt32(document["M0011"]) == 0)
						return DocRefused(reply, "不能在这份合同上盖章。");
					bool seller = message.String2 == "2";
					DocSetField(contract, seller ? "M0742" : "M0741", "1", true);
					DataRow company = Company(user);
					string seal = "C05;" + (company != null ? company["A0407"].ToString() : user);
					byte[] xml = Encoding.UTF8.GetBytes(contract.OuterXml);
					Execute("UPDATE M00 SET M0018 = @0, " + (seller ? "M0023" : "M0024") + " = @1, M0017 = @2 WHERE M0001 = @3 AND M0002 = @4",
						xml, seal, Now, user, document["M0002"]);
					reply.String0 = Now;
					reply.Bytes0 = xml;
					return reply;
				}

				case 33555:	// CheckDoc: String1 M0002, Int0 the check count
					if (Execute("UPDATE M00 SET M0016 = @0, M0017 = @1 WHERE M0001 = @2 AND M0002 = @3", message.Int0, Now, user, Number(message.String1)) == 0)
						return DocRefused(reply, "没有这份单据。");
					return reply;

				case 34561:	// AcceptM32: String1 M0002, String2 the business
				case 34563:	// RefusalM32
					if (Execute("UPDATE M00 SET M0014 = @0, M0011 = 0, M0017 = @1 WHERE M0001 = @2 AND M0002 = @3 AND M0005 = 32 AND M0014 = 'A'",
						message.Id == 34561 ? "Y" : "N", Now, user, Number(message.String1)) == 0)
					{
						reply.Int0 = 1;
						reply.String0 = "这份信用证修改书已经处理。";
					}
					return reply;

				case 33541:	// DelDoc: String1 M0002
				{
					DataRow document = DocRow(user, message.String1);
					if (document == null || Convert.ToInt32(document["M0005"]) == 7 || Convert.ToInt32(document["M0011"]) == 0)
					{
						reply.Int0 = 1;
						reply.String0 = document == null ? "没有这份单据。" : "合同和已提交的单据不能删除。";
						return reply;
					}
					Execute("DELETE FROM M00 WHERE M0001 = @0 AND M0002 = @1", user, document["M0002"]);
					Write(string.Format("{0} deleted document {1}", user, document["M0002"]));
					return reply;
				}

				case 33544:	// AddDoc: String1 the business, String2 the type A1401, String3 the XML
				{
					if (Business(user, message.String1) == null
						|| Rows("SELECT 1 FROM M00 WHERE M0001 = @0 AND M0022 = @1 AND M0005 = @2", user, Number(message.String1), Number(message.String2)).Rows.Count > 0)
					{
						reply.Int0 = 1;
						reply.String0 = "这笔业务已有这种单据。";
						return reply;
					}
					int no = Issue(user, message.String1, Number(message.String2), "", 1, Encoding.UTF8.GetBytes(message.String3 ?? ""), amendment: null);
					Write(string.Format("{0} added document {1} of type {2} to business {3}", user, no, message.String2, message.String1));
					return reply;
				}
			}
			return null;
		}

		// The refusal of a contract's or document's request: String1 (33304, 33312, 33314, 33316) or
		// Int0 1 with String1 (33540) the reason.
		private static CommonMessage DocRefused(CommonMessage reply, string reason)
		{
			reply.Int0 = 1;
			reply.String1 = reason;
			return reply;
		}

		private static double DocValue(object value)
		{
			XmlNode node = value as XmlNode;
			string text = node != null ? node.InnerText : Convert.ToString(value, CultureInfo.InvariantCulture);
			double number;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
		}

		// A contract's amount: the sum of its lines' quantity M0805 x unit price M0808.
		private static double DocAmount(XmlDocument contract)
		{
			double amount = 0;
			foreach (XmlNode line in contract.SelectNodes("//M00/M08"))
				amount += DocValue(line.SelectSingleNode("M0805")) * DocValue(line.SelectSingleNode("M0808"));
			return amount;
		}

		private static double DocDouble(object value)
		{
			return value is DBNull ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		private DataRow DocRow(string user, string no)
		{
			DataTable rows = Rows("SELECT * FROM M00 WHERE M0001 = @0 AND M0002 = @1", user, Number(no));
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// The contract (type 7) of a business.
		private DataRow DocContract(string user, string business)
		{
			DataTable rows = Rows("SELECT * FROM M00 WHERE M0001 = @0 AND M0022 = @1 AND M0005 = 7", user, Number(business));
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// The partner's copy of a business: its row with the partner the other way round and the same start time.
		private DataRow DocPartnerBusiness(DataRow business)
		{
			DataTable rows = Rows("SELECT * FROM M01 WHERE M0101 = @0 AND M0103 = @1 AND M0111 = @2", business["M0103"], business["M0101"], business["M0111"]);
			return rows.Rows.Count > 0 ? rows.Rows[0] : null;
		}

		// Sets the M01 fields of an XML (<Root><M0105>...</M0105>...</Root>) that the business table has,
		// each where its text fits the column's type.
		private void DocSetBusinessFields(string user, string business, string fields)
		{
			XmlDocument xml = DocXml(fields);
			DataTable columns = Rows("SELECT * FROM M01 WHERE 1 = 0");
			if (xml != null)
				foreach (XmlNode field in xml.DocumentElement.ChildNodes)
				{
					DataColumn column = columns.Columns[field.Name];
					double number;
					if (column == null || field.Name == "M0101" || field.Name == "M0102")
						continue;
					if (column.DataType == typeof(string))
						Execute("UPDATE M01 SET " + field.Name + " = @0 WHERE M0101 = @1 AND M0102 = @2", field.InnerText, user, Number(business));
					else if (double.TryParse(field.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						Execute("UPDATE M01 SET " + field.Name + " = @0 WHERE M0101 = @1 AND M0102 = @2", number, user, Number(business));
				}
			Execute("UPDATE M01 SET M0112 = @0 WHERE M0101 = @1 AND M0102 = @2", Now, user, Number(business));
		}

		// A notice (C02) to an account about one of its businesses.
		private void DocNotify(string user, object business, string from, string title, string text)
		{
			DataTable names = Rows("SELECT (SELECT A0439 FROM A04 WHERE A0401 = @0), (SELECT A0407 FROM A04 WHERE A0401 = @1)", user, from);
			Notify(user, business, names.Rows[0][0], from, 1, names.Rows[0][1], 3, title, text);
		}

		private static XmlDocument DocXml(string text)
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(text);
				return xml;
			}
			catch (XmlException)
			{
				return null;
			}
			catch (ArgumentNullException)
			{
				return null;
			}
		}

		private static string DocField(XmlDocument document, string name)
		{
			XmlNode node = document.SelectSingleNode("//M00/" + name);
			return node == null ? "" : node.InnerText;
		}

		// Sets a field of a document's M00 where it is empty (or always, when replace), adding it if missing.
		private static void DocSetField(XmlDocument document, string name, string value, bool replace)
		{
			XmlNode m00 = document.SelectSingleNode("//M00");
			if (m00 == null)
				m00 = document.DocumentElement.AppendChild(document.CreateElement("M00"));
			XmlNode node = m00.SelectSingleNode(name) ?? m00.AppendChild(document.CreateElement(name));
			if (replace || node.InnerText.Trim() == "")
				node.InnerText = value;
		}
	}
}

// Stand-in for the simulation server's answers to the market: buying from a factory and selling on the
// market (MarketingPlaceForm), market information and advertising (MarketInfoWebForm,
// AdvertisingWebForm). A part of SimServer (SimServer.cs), which hands it each message of a logged-in
// session. Its rows (syncdata-market.sql): B07 the goods, stock and prices of each country's factories
// and market, C03 the adverts placed, X05 the advertising company's fees. A purchase or sale moves the
// goods (A11, B07) and the money (A08 in the company's money A0425, a ledger entry in A09, its funds
// A0437 in A04); an advert is kept in C03 and paid the same way.
//   34336 GetGoodsList  Int0 1: String0 a country, the factories' goods; Int0 0: String0 the company,
//                       the goods its country's market takes -> 34337 String0 the DataSet XML (B07 rows)
//   34338 BuyGoods      String0 the factory, String1 the company, String2 "goods,count,price"; Int0 1
//                       first, 0 confirmed -> 34339 Int0 0 bought; 6 the company already holds goods of
//                       this factory (Int1 how many), to confirm; 7 not enough money; 1 refused
//   34340 SellGoods     String0 the market, String1, String2 as above -> 34341 Int0 0 sold, 1 refused
//   34593 Advertising   String0 the advertising company, String1 the company, String2 the XML
//                       <Root><B0401/><C0304/><C0305/><C0306/><C0307/></Root> -> 34594 String0 "0"
//                       placed; Int0 1 not enough money; else String0 says why
using System;
using System.Data;
using System.Globalization;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerMarket(ISession session, CommonMessage message, XmlElement account)
		{
			CommonMessage reply = new CommonMessage(message.Id + 1);
			string company = account.GetAttribute("id");
			switch (message.Id)
			{
				case 34336:	// GetGoodsList
					string country = message.Int0 == 1 ? message.String0 : MarketCompany(company, "A0426");
					DataTable goods = Rows("SELECT B0702, B04.B0407, B04.B0403, B0704, B0708, B0710, B0714 FROM B07"
						+ " LEFT JOIN B04 ON B04.B0401 = B0702 WHERE B0701 = @0 ORDER BY B0702", country);
					goods.TableName = "B07";
					DataSet list = new DataSet();
					list.Tables.Add(goods);
					reply.String0 = list.GetXml();
					return reply;

				case 34338:	// BuyGoods
				case 34340:	// SellGoods
					reply.Int0 = MarketTrade(message, company, message.Id == 34338, reply);
					return reply;

				case 34593:	// Advertising
					reply.String0 = MarketAdvertise(message, company, reply);
					return reply;
			}
			return null;
		}

		// A purchase from a factory or a sale on the market; gives the reply's Int0 (for 6 it sets the reply's Int1).
		private int MarketTrade(CommonMessage message, string company, bool buy, CommonMessage reply)
		{
			string[] order = (message.String2 ?? "").Split(',');
			// The count is written as the client's float ("10", or "1.234568E+07" for a large one).
			double number;
			if (order.Length != 3 || !double.TryParse(order[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number < 1 || number > int.MaxValue
				|| Rows("SELECT A0401 FROM A04 WHERE A0401 = @0 AND A0402 = @1", message.String0, buy ? 9 : 14).Rows.Count == 0)
				return 1;
			int count = (int)number;
			DataTable goods = Rows("SELECT B0704, B0708, B0710, B0714 FROM B07 WHERE B0701 = @0 AND B0702 = @1", MarketCompany(company, "A0426"), order[0]);
			if (goods.Rows.Count == 0 || count > Convert.ToInt32(goods.Rows[0][buy ? "B0704" : "B0710"]))
				return 1;
			double amount = count * Convert.ToDouble(goods.Rows[0][buy ? "B0708" : "B0714"]);
			string money = MarketCompany(company, "A0425");
			if (buy)
			{
				object made = Rows("SELECT SUM(A1104) FROM A11 WHERE A1101 = @0 AND A1102 = @1 AND A1109 = '国内生产'", company, order[0]).Rows[0][0];
				if (message.Int0 == 1 && made != DBNull.Value)
				{
					reply.Int1 = Convert.ToInt32(made);
					return 6;
				}
				if (Rows("SELECT A0802 FROM A08 WHERE A0801 = @0 AND A0803 = @1 AND A0804 >= @2", company, money, amount).Rows.Count == 0)
					return 7;
				if (Execute("UPDATE A11 SET A1104 = A1104 + @2, A1110R = @3 WHERE A1101 = @0 AND A1102 = @1 AND A1109 = '国内生产'", company, order[0], count, Now) == 0)
					Execute("INSERT INTO A11 (A1101, A1102, A1104, A1109, A1110R) VALUES (@0, @1, @2, '国内生产', @3)", company, order[0], count, Now);
				Execute("UPDATE B07 SET B0704 = B0704 - @2 WHERE B0701 = @0 AND B0702 = @1", MarketCompany(company, "A0426"), order[0], count);
				amount = -amount;
			}
			else
			{
				// The goods come out of the imported stock, oldest first; an emptied row goes.
				int left = count;
				foreach (DataRow row in Rows("SELECT A1109, A1104 FROM A11 WHERE A1101 = @0 AND A1102 = @1 AND A1109 <> '国内生产' ORDER BY A1110R", company, order[0]).Rows)
				{
					int taken = Math.Min(left, Convert.ToInt32(row["A1104"]));
					left -= taken;
					if (taken == Convert.ToInt32(row["A1104"]))
						Execute("DELETE FROM A11 WHERE A1101 = @0 AND A1102 = @1 AND A1109 = @2", company, order[0], row["A1109"]);
					else
						Execute("UPDATE A11 SET A1104 = A1104 - @3, A1110R = @4 WHERE A1101 = @0 AND A1102 = @1 AND A1109 = @2", company, order[0], row["A1109"], taken, Now);
				}
				if (left > 0)
					return 1;
				Execute("UPDATE B07 SET B0710 = B0710 - @2 WHERE B0701 = @0 AND B0702 = @1", MarketCompany(company, "A0426"), order[0], count);
			}
			MarketPay(company, amount, (buy ? "购买 " : "销售 ") + order[0] + " x " + count);
			Write(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} x {3} at {4}: {5} {6}", company, buy ? "bought" : "sold", order[0], count, message.String0, amount, money));
			return 0;
		}

		// An advert or market information at an advertising company; gives the reply's String0 (sets its Int0 1: not enough money).
		private string MarketAdvertise(CommonMessage message, string company, CommonMessage reply)
		{
			if (Rows("SELECT A0401 FROM A04 WHERE A0401 = @0 AND A0402 = 15", message.String0).Rows.Count == 0)
				return "没有这家广告公司：" + message.String0;
			XmlDocument advert = new XmlDocument();
			try
			{
				advert.LoadXml(message.String2 ?? "");
			}
			catch (XmlException)
			{
				return "广告内容有误。";
			}
			string kind = AdvertField(advert, "C0304");
			DataTable fee = Rows("SELECT X0504, X0508 FROM X05 WHERE X0501 = '15' AND X0502 = @0", kind);
			if (fee.Rows.Count == 0)
				return "没有这种广告：" + kind;
			double amount = Convert.ToDouble(fee.Rows[0][0]);
			string money = MarketCompany(company, "A0425");
			if (Rows("SELECT A0802 FROM A08 WHERE A0801 = @0 AND A0803 = @1 AND A0804 >= @2", company, money, amount).Rows.Count == 0)
			{
				reply.Int0 = 1;
				return "1";
			}
			Execute("INSERT INTO C03 (C0301, C0302, C0303, C0304, C0305, C0306, C0307, C0308, C0309)"
				+ " VALUES (@0, (SELECT IFNULL(MAX(C0302), 0) + 1 FROM C03 WHERE C0301 = @0), @1, @2, @3, @4, @5, @6, @7)",
				company, message.String0, kind, AdvertField(advert, "C0305"), AdvertField(advert, "C0306"), AdvertField(advert, "C0307"), AdvertField(advert, "B0401"), Now);
			MarketPay(company, -amount, (string)fee.Rows[0]["X0508"]);
			Write(string.Format(CultureInfo.InvariantCulture, "{0} advert {1} at {2}: {3} {4}", company, kind, message.String0, -amount, money));
			return "0";
		}

		// Moves the amount (negative: paid) into the company's first account in its money, with a ledger entry of
		// that summary, and its funds (A0437).
		private void MarketPay(string company, double amount, string summary)
		{
			DataRow account = CompanyAccount(company);
			Pay(company, account != null ? account["A0802"] : null, amount, summary);
			Execute("UPDATE A04 SET A0437 = A0437 + @1, A0440 = @2 WHERE A0401 = @0", company, amount, Now);
		}

		// A column of the company's row (A04), as text.
		private string MarketCompany(string company, string column)
		{
			DataRow row = Company(company);
			return row == null ? "" : Convert.ToString(row[column]);
		}

		private static string AdvertField(XmlDocument document, string name)
		{
			XmlNode node = document.SelectSingleNode("Root/" + name);
			return node == null ? "" : node.InnerText;
		}
	}
}

// Stand-in for the simulation server's answers to the bank: accounts (BankOpenAccountOperation), loans
// (BankDaiKuanOperation) and repayments (BankHuanDaiOperation). A part of SimServer (SimServer.cs),
// which hands it each message of a logged-in session. Each request is the account's own (S0 its id,
// or A1001 of the loan); any other is refused with -1. What it changes, with the sync time Now:
//   32802 -> 32803  the currencies (B06) the company holds no account in yet, as <NewDataSet><B06>...
//   32800 -> 32801  a new account (A08) in the currency S1, its number the next after the company's
//                   highest; 1 when it has one in that currency already
//   32804 -> 32805  the loan amount S1 checked: 1 when it is more than the registered capital (A0430)
//   32806 -> 32807  the loan (A10, its number A1002 = A1017, A1011 'B' open) paid into the company's first
//                   account in its currency (A0425), a cash-flow row (A09); 1 when it has no such account
//   32817 -> 32818  the open loan Int0 repaid from that account (closed: A1011 'H'), a cash-flow row;
//                   1 when it is not open or the balance is short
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
		private CommonMessage AnswerBank(ISession session, CommonMessage message, XmlElement account)
		{
			string user = account.GetAttribute("id");
			CommonMessage reply = new CommonMessage(message.Id + 1);
			switch (message.Id)
			{
				case 32802:	// RequestMoneyType
					if (message.String0 != user)
					{
						reply.Int0 = -1;
						return reply;
					}
					StringBuilder list = new StringBuilder("<NewDataSet>");
					foreach (DataRow currency in Rows("SELECT B0601, B0602 FROM B06 WHERE B0601 NOT IN (SELECT A0803 FROM A08 WHERE A0801 = @0) ORDER BY B0601", user).Rows)
						list.AppendFormat("<B06><B0601>{0}</B0601><B0602>{1}</B0602></B06>", currency[0], currency[1]);
					reply.String0 = list.Append("</NewDataSet>").ToString();
					return reply;

				case 32800:	// RequestCreateGeneralAccount
					if (message.String0 != user || Rows("SELECT B0601 FROM B06 WHERE B0601 = @0", message.String1).Rows.Count == 0)
						reply.Int0 = -1;
					else if (Rows("SELECT A0802 FROM A08 WHERE A0801 = @0 AND A0803 = @1", user, message.String1).Rows.Count > 0)
						reply.Int0 = 1;
					else
					{
						object highest = Rows("SELECT MAX(A0802) FROM A08 WHERE A0801 = @0", user).Rows[0][0];
						string number = highest is string ? (string)highest : user + "0000";
						number = number.Substring(0, number.Length - 4) + (int.Parse(number.Substring(number.Length - 4)) + 1).ToString("0000");
						Execute("INSERT INTO A08 (A0801, A0802, A0803, A0804, A0806R) VALUES (@0, @1, @2, 0, @3)", user, number, message.String1, Now);
					}
					return reply;

				case 32804:	// ValidateDaiKuanMoney
					int amount;
					if (message.String0 != user || !int.TryParse(message.String1, NumberStyles.None, CultureInfo.InvariantCulture, out amount) || amount <= 0)
						reply.Int0 = -1;
					else if (amount > Convert.ToDouble(Rows("SELECT IFNULL(A0430, 0) FROM A04 WHERE A0401 = @0", user).Rows[0][0]))
						reply.Int0 = 1;
					return reply;

				case 32806:	// RequestDaiKuan: <A10><A1001/><A1003/><A1004/><A1006/><A1007/></A10>
					XmlDocument loan = new XmlDocument();
					double money;
					try
					{
						loan.LoadXml(message.String0);
						money = double.Parse(loan.SelectSingleNode("/A10/A1006").InnerText, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						reply.Int0 = -1;
						return reply;
					}
					if (loan.SelectSingleNode("/A10/A1001").InnerText != user)
					{
						reply.Int0 = -1;
						return reply;
					}
					DataRow into = CompanyAccount(user);
					if (into == null)
					{
						reply.Int0 = 1;
						return reply;
					}
					int serial = Convert.ToInt32(Rows("SELECT IFNULL(MAX(A1002), 0) + 1 FROM A10 WHERE A1001 = @0", user).Rows[0][0]);
					Execute("INSERT INTO A10 (A1001, A1002, A1003, A1004, A1006, A1007, A1011, A1016, A1017) VALUES (@0, @1, @2, @3, @4, @5, 'B', @6, @1)",
						user, serial, loan.SelectSingleNode("/A10/A1003").InnerText, loan.SelectSingleNode("/A10/A1004").InnerText, money,
						loan.SelectSingleNode("/A10/A1007").InnerText, Now);
					Pay(user, into["A0802"], money, "贷款 " + serial);
					return reply;

				case 32817:	// RequestHuanDai: Int0 the loan (A1017), String0 its A1001
					DataTable open = Rows("SELECT A1006 FROM A10 WHERE A1001 = @0 AND A1017 = @1 AND A1011 = 'B'", user, message.Int0);
					DataRow from = CompanyAccount(user);
					if (message.String0 != user)
						reply.Int0 = -1;
					else if (open.Rows.Count == 0 || from == null || Convert.ToDouble(from["A0804"]) < Convert.ToDouble(open.Rows[0][0]))
						reply.Int0 = 1;
					else
					{
						Execute("UPDATE A10 SET A1011 = 'H', A1016 = @2 WHERE A1001 = @0 AND A1017 = @1", user, message.Int0, Now);
						Pay(user, from["A0802"], -Convert.ToDouble(open.Rows[0][0]), "还贷 " + message.Int0);
					}
					return reply;
			}
			return null;
		}
	}
}

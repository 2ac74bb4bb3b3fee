// Stand-in for the simulation server's answers to the trade steps at the city's institutions: L/C,
// insurance, customs, shipping, tax, inspection, certificates and verification
// (shenqingkaizhengWebForm, ForBusinessDigWebForm, ContractUI and the operation processors,
// ASoneWebCtrl and AsoneJinKouWebCtrl). A part of SimServer (SimServer.cs), which hands it each
// message of a logged-in session.
// Each step is checked against the server's own rows: the business (M01) must be the account's, its
// step not yet done, and each document named in the request (the list "type,id,number;...") a
// document of that business (M00); otherwise the step is refused with a text that the client shows.
// A step that goes through sets its flags in M0108 (position n = step n, as the client's A15 map has
// it), moves the stage M0109 on, issues the documents that the institution hands out (M00, sent:
// M0011 0), moves money (A08, with a ledger entry in A09), keeps the business's record (R01) and, where it says so,
// stock (A11) or a notice (C02); each changed row gets the sync time Now, so the client's sync that
// follows brings it back. The flags (and which request sets them):
//   exporter  10 L/C received (33321), 11 and 24 ship booked (34565), 12, 13 and 29 export inspection
//             with the customs clearance and the electronic release (32838, "出口报检"), 15 and 49
//             certificate issued (32838, "申请证明"), 19 verification form claimed (32833), 20 verification
//             filing (33331), 21 goods delivered to the port (33333), 22 export declaration (34567),
//             25 B/L taken (34579), 27 documents presented (33335, 33345, DHL 32852), 30 proceeds received
//             (33335, 33345), 31 freight paid (33353), 32 receipts declared on the SAFE platform (32838, with the
//             notice C0216 1808), 33 tax refunded (34585), 53 invoice asked from the factory (32850)
//   importer  7 L/C state ('2' issued), 8 L/C issued and 35 documents arrived (33317: the partner, whose
//             part the stand-in plays, ships and presents at once), 6 verification form claimed (32821),
//             17 insured (33329), 36 paid (33337), 37 and 38 documents retrieved and released (33347),
//             39 delivery order taken (34581), 40 claim (33363), 41 import inspection (32838, "进口报检"),
//             43 import declaration (34569), 44 and 45 duty paid and goods released (34577), 46 goods taken
//             (32840, then 32838), 47 verification filing (32848), 48 payment verified (32838,
//             "办理进口核销"), 51 accepted (33361)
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
		private CommonMessage AnswerTrade(ISession session, CommonMessage message, XmlElement account)
		{
			string user = account.GetAttribute("id");
			switch (message.Id)
			{
				// shenqingkaizhengWebForm: String0 the user, String1 the institution, String2 the documents,
				// String3 the business; the reply's String0 "0" (or the step's own code), else 33033 with
				// String1 the server's text.
				case 33317:	// 申请开证 -> 33318
					return TradeBank(message, 33318, user, 1, 8, new int[] { 31, 7 }, delegate(DataRow business)
					{
						TradeSet(business, '2', 7);
						TradeSet(business, 8, 8, 35);
						TradeIssue(user, business, 30, "信用证", "LC-");
						return "0";
					});
				case 33321:	// 领证 -> 33328
					return TradeBank(message, 33328, user, 2, 10, new int[0], delegate(DataRow business)
					{
						TradeSet(business, 10, 10);
						return "0";
					});
				case 33329:	// 投保 -> 33330: "1", the premium taken from the account
					return TradeBank(message, 33330, user, 0, 17, new int[] { 58 }, delegate(DataRow business)
					{
						double premium = Math.Round(TradeAmount(business) * 1.1 * 0.003 * TradeRate(business), 2);
						if (!TradeMoney(user, "RMB", -premium, "保险费 " + business["M0102"]))
							return null;
						TradeSet(business, 17, 17);
						TradeIssue(user, business, 54, "海运货物保险单", "IP-");
						return "1";
					});
				case 33331:	// 出口核销备案 -> 33332
					return TradeBank(message, 33332, user, 2, 20, new int[] { 28 }, delegate(DataRow business)
					{
						TradeSet(business, 20, 20);
						return "0";
					});
				case 33333:	// 送货 -> 33334: "1", not enough stock
					return TradeBank(message, 33334, user, 2, 21, new int[0], delegate(DataRow business)
					{
						XmlNode goods = TradeGoods(user, business);
						if (!TradeStock(user, goods["M0803"].InnerText, -int.Parse(goods["M0805"].InnerText)))
							return "1";
						TradeSet(business, 21, 21);
						return "0";
					});
				case 33335:	// 交单 -> 33336
				case 33345:	// 押汇 -> 33346
					return TradeBank(message, message.Id + 1, user, 2, 27, new int[] { 30 }, delegate(DataRow business)
					{
						// The bank pays against the documents (the L/C): the amount comes into the account.
						TradeMoney(user, (string)business["M0137"], TradeAmount(business), "收汇 " + business["M0102"]);
						TradeSet(business, 27, 27, 30);
						return "0";
					});
				case 33337:	// 付款 -> 33344: "804" paid, "803" not enough money
					return TradeBank(message, 33344, user, 1, 36, new int[0], delegate(DataRow business)
					{
						if (!TradeMoney(user, (string)business["M0137"], -TradeAmount(business), "付款 " + business["M0102"]))
							return "803";
						TradeSet(business, 36, 36);
						return "804";
					});
				case 33347:	// 取回单据 -> 33348
					return TradeBank(message, 33348, user, 1, 37, new int[0], delegate(DataRow business)
					{
						TradeSet(business, 38, 37, 38);
						TradeIssue(user, business, 1, "海运提单", "BL-");
						TradeIssue(user, business, 19, "商业发票", "INV-");
						TradeIssue(user, business, 21, "装箱单", "PL-");
						return "0";
					});
				case 33349:	// 结汇 -> 33350: String2 the amount, String3 the foreign currency account; "1", more than it holds
				{
					CommonMessage reply = new CommonMessage(33350);
					double amount;
					DataTable from = Rows("SELECT A0803, A0804 FROM A08 WHERE A0801 = @0 AND A0802 = @1 AND A0803 <> 'RMB'", user, message.String3);
					if (from.Rows.Count == 0 || !double.TryParse(message.String2, NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
						return TradeRefused("没有这个外汇账户，或结汇金额有误。");
					string currency = (string)from.Rows[0]["A0803"];
					if (amount > Convert.ToDouble(from.Rows[0]["A0804"]) + 0.005)
					{
						reply.String0 = "1";
						return reply;
					}
					TradeMoney(user, currency, -amount, "结汇", message.String3);
					TradeMoney(user, "RMB", Math.Round(amount * TradeRate(currency), 2), "结汇");
					reply.String0 = "0";
					return reply;
				}
				case 33361:	// 承兑 -> 33362
					return TradeBank(message, 33362, user, 1, 51, new int[] { 90 }, delegate(DataRow business)
					{
						TradeSet(business, 51, 51);
						return "0";
					});

				// ForBusinessDigWebForm: the reply's Int0 0, else 1 with String0 the server's text.
				case 34567:	// 出口报关 -> 34568
					return TradeStep(34568, user, message.String3, message.String2, 2, 22, new int[] { 5, 19, 21 }, delegate(DataRow business)
					{
						TradeSet(business, 22, 22);
					});
				case 34569:	// 进口报关 -> 34576
					return TradeStep(34576, user, message.String3, message.String2, 1, 43, new int[] { 6, 7, 19, 21, 41 }, delegate(DataRow business)
					{
						TradeSet(business, 43, 43);
						TradeIssue(user, business, 82, "税款缴款书", "TAX-");
						TradeIssue(user, business, 83, "进口付汇证明", "FH-");
						TradeIssue(user, business, 84, "进口报关单付汇证明联", "FHL-");
					});
				case 34585:	// 出口退税 -> 34592
					return TradeStep(34592, user, message.String3, message.String2, 2, 33, new int[] { 19, 81 }, delegate(DataRow business)
					{
						if (!TradeFlag(business, 32))
							throw new InvalidOperationException("国际收支网上申报尚未办理，不能退税。");
						TradeMoney(user, "RMB", Math.Round(TradeAmount(business) * TradeRate(business) * 0.13, 2), "出口退税 " + business["M0102"]);
						TradeSet(business, 33, 33);
					});
				case 34577:	// 进口缴税 -> 34578
					return TradeStep(34578, user, message.String3, message.String2, 1, 44, new int[0], delegate(DataRow business)
					{
						if (!TradeFlag(business, 43))
							throw new InvalidOperationException("尚未办理进口报关，不能缴税。");
						if (!TradeMoney(user, "RMB", -Math.Round(TradeAmount(business) * TradeRate(business) * 0.05, 2), "进口税款 " + business["M0102"]))
							throw new InvalidOperationException("账户余额不足，缴税失败。");
						TradeSet(business, 45, 44, 45);
					});
				case 34565:	// 订舱 -> 34566: String0 the carrier, Int0 the business, String1 the documents, String2 the user
					return TradeStep(34566, user, message.Int0.ToString(), message.String1, 2, 11, new int[] { 19, 21 }, delegate(DataRow business)
					{
						TradeSet(business, 24, 11, 24);
						TradeIssue(user, business, 16, "配舱通知", "SO-");
					});
				case 34579:	// 取提单 -> 34580: String1 the business
					return TradeStep(34580, user, message.String1, "", 2, 25, new int[0], delegate(DataRow business)
					{
						if (!TradeFlag(business, 24))
							throw new InvalidOperationException("尚未完成租船订舱，不能取提单。");
						TradeSet(business, 25, 25);
						TradeIssue(user, business, 1, "海运提单", "BL-");
					});
				case 34581:	// 取提货单 -> 34582: String1 the business
					return TradeStep(34582, user, message.String1, "", 1, 39, new int[0], delegate(DataRow business)
					{
						if (!TradeFlag(business, 38))
							throw new InvalidOperationException("单据尚未放行，不能取提货单。");
						TradeSet(business, 39, 39);
						TradeIssue(user, business, 41, "提货单", "DO-");
					});
				case 33353:	// 支付运费 -> 33360: String2 the business, String3 the documents; String0 "0" paid, "1" not enough money
				{
					bool poor = false;
					CommonMessage reply = TradeStep(33360, user, message.String2, message.String3, 0, 31, new int[0], delegate(DataRow business)
					{
						poor = !TradeMoney(user, "RMB", -Math.Round(TradeAmount(business) * TradeRate(business) * 0.03, 2), "运费 " + business["M0102"]);
						if (poor)
							throw new InvalidOperationException();
						TradeSet(business, 31, 31);
					});
					// Its result is String0 alone: "2", refused for another reason.
					reply.String0 = reply.Int0 == 0 ? "0" : poor ? "1" : "2";
					return reply;
				}
				case 33363:	// 索赔 -> 33364: String2 the business, String3 the documents
					return TradeStep(33364, user, message.String2, message.String3, 0, 40, new int[] { 54 }, delegate(DataRow business)
					{
						if (!TradeFlag(business, 17))
							throw new InvalidOperationException("该业务没有投保，不能索赔。");
						TradeSet(business, 40, 40);
					});

				// The operation processors (OperationLogic): the reply's Int0 0, else the server's code.
				case 32825:	// CheckProduct -> 32832: Int0 the business, String0 the user; 0, its goods may be inspected
				{
					CommonMessage reply = new CommonMessage(32832);
					reply.Int0 = Business(user, message.Int0) == null ? 1 : 0;
					return reply;
				}
				case 32838:	// OperationClearUpByClient -> 32839 (also ASoneWebCtrl's CA_InsertM01)
					return TradeClearUp(message, user);
				case 32840:	// TiHuoByHaiGuan -> 32841: Int0 the business; 1, the goods are not released
				{
					CommonMessage reply = new CommonMessage(32841);
					DataRow business = Business(user, message.Int0);
					if (business == null)
						reply.Int0 = 4;
					else if (!TradeFlag(business, 45))
						reply.Int0 = 1;
					else
					{
						XmlNode goods = TradeGoods(user, business);
						TradeStock(user, goods["M0803"].InnerText, int.Parse(goods["M0805"].InnerText));
					}
					return reply;
				}
				case 32821:	// RequestHeXiaoDan -> 32822: String1 the business, String2 the form's XML (M40)
					return TradeForm(32822, user, message, 1, 6, 40, "进口付汇核销单", "HX-");
				case 32833:	// RequestExportHeXiaoDan -> 32834: String1 the business, String2 the form's XML (M28)
					return TradeForm(32834, user, message, 2, 19, 28, "出口收汇核销单", "HX-");
				case 32848:	// BLJKHXBABySAFE -> 32849: Int0 the business
				{
					CommonMessage reply = new CommonMessage(32849);
					DataRow business = Business(user, message.Int0);
					if (business == null || Convert.ToInt32(business["M0107"]) != 1 || TradeFlag(business, 47) || !TradeFlag(business, 8))
						reply.Int0 = 1;
					else
						TradeSet(business, 47, 47);
					return reply;
				}
				case 32850:	// SuoYaoFaPiao -> 32851: Int0 the business, String1 the user
				{
					CommonMessage reply = new CommonMessage(32851);
					DataRow business = Business(user, message.Int0);
					if (business == null || TradeFlag(business, 53) || !TradeFlag(business, 21))
						reply.Int0 = 1;
					else
					{
						TradeSet(business, 53, 53);
						TradeIssue(user, business, 81, "江苏增值税专用发票", "VAT-");
					}
					return reply;
				}
				case 32852:	// DHL -> 32853: Int0 the business, String2 the documents; 1, the mailing failed
				{
					CommonMessage reply = new CommonMessage(32853);
					DataRow business = Business(user, message.Int0);
					if (business == null || TradeFlag(business, 27) || TradeDocuments(user, business, message.String2, new int[0]) != null
						|| !TradeMoney(user, "RMB", -100, "DHL 邮费 " + business["M0102"]))
						reply.Int0 = 1;
					else
						TradeSet(business, 27, 27);
					return reply;
				}
			}
			return null;
		}

		// A step of shenqingkaizhengWebForm: the business (String3) of the account in the role (1 import, 2
		// export, 0 either), its flag not yet set, the documents (String2) of the business with the
		// required types; then the step's own work, which gives the reply's code, or null when the
		// account has not enough money ("803"-like codes are the step's own).
		private CommonMessage TradeBank(CommonMessage message, int replyId, string user, int role, int flag, int[] required, Func<DataRow, string> work)
		{
			DataRow business = Business(user, message.String3);
			string refusal = business == null ? "没有找到该业务。"
				: role != 0 && Convert.ToInt32(business["M0107"]) != role ? "该业务不能办理此步骤。"
				: TradeFlag(business, flag) ? "该步骤已经办理，不能重复办理。"
				: TradeDocuments(user, business, message.String2 ?? "", required);
			if (refusal != null)
				return TradeRefused(refusal);
			string code = work(business);
			if (code == null)
				return TradeRefused("账户余额不足，办理失败。");
			Record(user, business["M0102"]);
			CommonMessage reply = new CommonMessage(replyId);
			reply.String0 = code;
			return reply;
		}

		// A step of ForBusinessDigWebForm, checked as TradeBank's; the work throws to refuse with its text.
		private CommonMessage TradeStep(int replyId, string user, string m0102, string documents, int role, int flag, int[] required, Action<DataRow> work)
		{
			CommonMessage reply = new CommonMessage(replyId);
			DataRow business = Business(user, m0102);
			reply.String0 = business == null ? "没有找到该业务。"
				: role != 0 && Convert.ToInt32(business["M0107"]) != role ? "该业务不能办理此步骤。"
				: TradeFlag(business, flag) ? "该步骤已经办理，不能重复办理。"
				: TradeDocuments(user, business, documents ?? "", required);
			if (reply.String0 == null)
			{
				try
				{
					work(business);
					Record(user, business["M0102"]);
					return reply;
				}
				catch (Exception refused)
				{
					reply.String0 = refused.Message;
				}
			}
			reply.Int0 = 1;
			return reply;
		}

		// OperationClearUpByClient: Int0 the business, Int1 the flag that the step sets, String0
		// "institution&step&user&detail&documents&tag&reserve", String1 "type,state;..." the documents whose
		// state (M0011) the step sets.
		private CommonMessage TradeClearUp(CommonMessage message, string user)
		{
			CommonMessage reply = new CommonMessage(32839);
			string[] fields = (message.String0 ?? "").Split('&');
			DataRow business = Business(user, message.Int0);
			string refusal = business == null || fields.Length < 7 ? "没有找到该业务。"
				: message.Int1 < 1 || message.Int1 > 60 || TradeFlag(business, message.Int1) ? "该步骤已经办理，不能重复办理。"
				: TradeDocuments(user, business, fields[4].Replace("*#amp#*", "&"), new int[0]);
			if (refusal != null)
			{
				reply.Int0 = 1;
				reply.String0 = refusal;
				return reply;
			}
			switch (fields[3])
			{
				case "出口报检":
					TradeSet(business, message.Int1, message.Int1, 12, 29);
					break;
				case "申请证明":
					TradeSet(business, message.Int1, message.Int1, 49);
					break;
				case "办理出口收汇核销":
					TradeSet(business, message.Int1, message.Int1);
					Notify(user, business["M0102"], "", fields[0], 1, "国家外汇管理局", 1808, "国际收支网上申报审核通过", "您的国际收支网上申报已审核通过，可以办理出口退税。");
					break;
				default:
					TradeSet(business, message.Int1, message.Int1);
					break;
			}
			foreach (string state in (message.String1 ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = state.Split(',');
				Execute("UPDATE M00 SET M0011 = @0, M0017 = @1 WHERE M0001 = @2 AND M0022 = @3 AND M0005 = @4", int.Parse(parts[1]), Now, user, business["M0102"], int.Parse(parts[0]));
			}
			Record(user, business["M0102"]);
			return reply;
		}

		// A verification form claimed at the bank or the SAFE (32821, 32833): it is issued with the XML sent.
		private CommonMessage TradeForm(int replyId, string user, CommonMessage message, int role, int flag, int type, string name, string prefix)
		{
			CommonMessage reply = new CommonMessage(replyId);
			DataRow business = Business(user, message.String1);
			if (business == null || Convert.ToInt32(business["M0107"]) != role || TradeFlag(business, flag))
			{
				reply.Int0 = 1;
				return reply;
			}
			TradeSet(business, flag, flag);
			TradeIssue(user, business, type, name, prefix, message.String2);
			Record(user, business["M0102"]);
			return reply;
		}

		// AdminErr (33033): String1 the text.
		private static CommonMessage TradeRefused(string text)
		{
			CommonMessage reply = new CommonMessage(33033);
			reply.Int0 = 1;
			reply.String1 = text;
			return reply;
		}

		private static bool TradeFlag(DataRow business, int position)
		{
			string flags = business["M0108"] as string ?? "";
			return flags.Length >= position && flags[position - 1] == 'Y';
		}

		// Sets the flags to 'Y' and the stage to at least the given one.
		private void TradeSet(DataRow business, int stage, params int[] positions)
		{
			foreach (int position in positions)
				TradeSet(business, 'Y', position);
			Execute("UPDATE M01 SET M0109 = MAX(M0109, @0), M0112 = @1 WHERE M0101 = @2 AND M0102 = @3", stage, Now, business["M0101"], business["M0102"]);
		}

		// Sets one flag to the value, in the server's row and in the row given.
		private void TradeSet(DataRow business, char value, int position)
		{
			StringBuilder flags = new StringBuilder(((business["M0108"] as string) ?? "").PadRight(60, 'N'));
			flags[position - 1] = value;
			business["M0108"] = flags.ToString();
			Execute("UPDATE M01 SET M0108 = @0, M0112 = @1 WHERE M0101 = @2 AND M0102 = @3", flags.ToString(), Now, business["M0101"], business["M0102"]);
		}

		// Null when each document of the list is the business's, of the type the list says, and every
		// required type is among them; else the refusal.
		private string TradeDocuments(string user, DataRow business, string list, int[] required)
		{
			bool[] found = new bool[required.Length];
			foreach (string entry in list.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(',');
				long id;
				int type;
				if (parts.Length < 2 || !long.TryParse(parts[1], out id) || !int.TryParse(parts[0], out type)
					|| Rows("SELECT 1 FROM M00 WHERE M0001 = @0 AND M0002 = @1 AND M0022 = @2 AND M0005 = @3", user, id, business["M0102"], type).Rows.Count == 0)
					return string.Format("单据{0}不存在或不是该业务的单据，请重新选择单据。", parts.Length > 2 ? parts[2] : entry);
				int at = Array.IndexOf(required, type);
				if (at >= 0)
					found[at] = true;
			}
			int missing = Array.IndexOf(found, false);
			return missing < 0 ? null : string.Format("缺少该步骤所需的单据（类型{0}）。", required[missing]);
		}

		// Issues a document of the business, sent (M0011 0): its number is the prefix and the business.
		private void TradeIssue(string user, DataRow business, int type, string name, string prefix, string xml = null)
		{
			Issue(user, business["M0102"], type, prefix + business["M0102"], 0, Encoding.UTF8.GetBytes(string.IsNullOrEmpty(xml) ? "<ROOT><M00/></ROOT>" : xml), name);
		}

		// Puts the amount into (or, negative, takes it from) the account's account in that currency (or
		// the one given), with its ledger entry and its summary; false, and nothing moved, when it holds too little.
		private bool TradeMoney(string user, string currency, double amount, string summary, string number = null)
		{
			DataTable accounts = number != null ? Rows("SELECT A0802, A0804 FROM A08 WHERE A0801 = @0 AND A0802 = @1", user, number)
				: Rows("SELECT A0802, A0804 FROM A08 WHERE A0801 = @0 AND A0803 = @1 ORDER BY A0804 DESC", user, currency);
			if (accounts.Rows.Count == 0 || Convert.ToDouble(accounts.Rows[0]["A0804"]) + amount < -0.005)
				return false;
			Pay(user, accounts.Rows[0]["A0802"], amount, summary);
			return true;
		}

		// Adds (or, negative, takes) the goods to the account's stock; false when it holds too few.
		private bool TradeStock(string user, string goods, int quantity)
		{
			DataTable stock = Rows("SELECT A1109, A1104 FROM A11 WHERE A1101 = @0 AND A1102 = @1 ORDER BY A1104 DESC", user, goods);
			if (stock.Rows.Count == 0 && quantity > 0)
				Execute("INSERT INTO A11 (A1101, A1102, A1104, A1109, A1110R) VALUES (@0, @1, @2, '进口', @3)", user, goods, quantity, Now);
			else if (stock.Rows.Count == 0 || Convert.ToInt32(stock.Rows[0]["A1104"]) + quantity < 0)
				return false;
			else
				Execute("UPDATE A11 SET A1104 = A1104 + @0, A1110R = @1 WHERE A1101 = @2 AND A1102 = @3 AND A1109 = @4", quantity, Now, user, goods, stock.Rows[0]["A1109"]);
			return true;
		}

		// The first goods (M08) of the business's contract (M00 type 7).
		private XmlNode TradeGoods(string user, DataRow business)
		{
			DataTable contract = Rows("SELECT M0018 FROM M00 WHERE M0001 = @0 AND M0022 = @1 AND M0005 = 7", user, business["M0102"]);
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(Encoding.UTF8.GetString((byte[])contract.Rows[0]["M0018"]));
			return xml.SelectSingleNode("//M08");
		}

		private double TradeAmount(DataRow business)
		{
			return Convert.ToDouble(business["M0140"]);
		}

		private double TradeRate(DataRow business)
		{
			return TradeRate((string)business["M0137"]);
		}

		// RMB for one unit of the currency (B11).
		private double TradeRate(string currency)
		{
			DataTable rate = Rows("SELECT B1107 FROM B11 WHERE B1102 = @0 AND B1104 = 'RMB'", currency);
			return rate.Rows.Count > 0 ? Convert.ToDouble(rate.Rows[0]["B1107"]) : 1;
		}
	}
}

using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Sydelia.Tests
{
	// The trade steps at the city's institutions (L/C, insurance, customs, shipping, tax, inspection,
	// certificates, verification and the SAFE platform), reached as a user does: the company logged in
	// through the login page, a task of an institution on the city map, the dialog's contract and
	// document pickers, the step sent to the stand-in server (stubs/Server/SimTrade.cs, the businesses
	// and documents of syncdata-trade.sql) and its result synced back. The dialogs' pages are named in
	// the calls ("Method@page"): several of them are open at once. Needs an X display.
	public class TradeTests : StandInServers
	{
		const string Dialog = "html-ForBusinessDig.html";

		[Fact]
		public void AnExportBusinessGoesThroughItsStepsFromInspectionToTaxRefund()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");

				// Export inspection at the inspection bureau (ContractUI with the inspection behaviour).
				Open(client, "06", "0");
				Choose(client, 1301);
				Attach(client, 13001, 13002, 13003, 13004, 13005);
				Prompt(client, Submit(client, "1"), "报检成功");
				Assert.Equal("Y", Flag(client, 1301, 13));
				Close(client);

				// The certificate of origin from the same bureau: the certificate becomes the bureau's (sent).
				Open(client, "06", "2");
				Choose(client, 1301);
				Attach(client, 13003, 13004, 13007);
				Prompt(client, Submit(client, "1"), "证明申请成功");
				Assert.Equal(0L, LocalValue(client, "SELECT M0011 FROM M00 WHERE M0002 = 13007"));
				Close(client);

				// The export receipt verification form claimed at the SAFE (no documents): the form (28) is issued.
				Open(client, "05", "0");
				Choose(client, 1301);
				Prompt(client, Submit(client, "0"), "出口收汇核销单申领成功");
				Document(client, 1301, 28);
				Close(client);

				// Booking at the shipping company: the shipping order (配舱通知, 16) comes back.
				Open(client, "11", "0");
				Choose(client, 1301);
				Attach(client, 13003, 13004, 13008);
				Prompt(client, Submit(client, "1"), "租船订舱成功");
				long order = Document(client, 1301, 16);
				Close(client);

				// The goods to the port (customs): they leave the stock.
				Open(client, "13", "1");
				Choose(client, 1301);
				Prompt(client, Submit(client, "1"), "送货成功");
				Assert.Equal(100L, LocalValue(client, "SELECT A1104 FROM A11 WHERE A1102 = '01001'"));
				Close(client);

				// Export declaration at the customs.
				Open(client, "13", "2");
				Choose(client, 1301);
				Attach(client, 13009, 13003, 13004);
				Prompt(client, Submit(client, "1"), "出口报关成功");
				Close(client);

				// The bill of lading from the shipping company, against the shipping order.
				Open(client, "11", "1");
				Choose(client, 1301);
				Attach(client, (int)order);
				Prompt(client, Submit(client, "1"), "取提单成功");
				long bill = Document(client, 1301, 1);
				Close(client);

				// The documents presented at the bank under the L/C: the bank pays the amount (USD 2080).
				Open(client, "08", "6");
				Choose(client, 1301);
				Attach(client, 13005, 13003, (int)bill, 13004, 13007);
				Prompt(client, Submit(client, "1"), "交单成功");
				Assert.Equal("Y", Flag(client, 1301, 30));
				Assert.Equal(52080.0, Server("SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010002'"));
				Close(client);

				// The foreign exchange settled: USD 2080 sold for RMB at 7.10.
				Open(client, "08", "12", "html-danju_Common-HeTong.html");
				int mark = client.Trace.Length;
				client.Call("btnJieHui_Click@html-danju_Common", "<r><A0802>62170001000100010002</A0802><Money>2080</Money></r>");
				Prompt(client, mark, "结汇成功");
				Assert.Equal(50000.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010002'"));
				Assert.Equal(1014768.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010001'"));
				Close(client, "html-danju_Common");

				// The receipts declared on the SAFE platform: the business is on its export list, its record is
				// opened (the page hands its number, record number and amount on) and filled in.
				mark = client.Trace.Length;
				client.Call("CallTask", "05", "1", "1");
				Assert.True(client.WaitFor("html-safesvc-Log.html", 30, mark));
				Result(client, "pageload@safesvc-Log");
				Result(client, "pageload3@safesvc-Log");
				Set(client, "safesvc-Log", "M0102", "1301", "ShenbaoNo", "310115004501240305N000", "Money", "2080");
				Result(client, "pageload4@safesvc-Log");
				Set(client, "safesvc-Log", "sel-M0131", "america", "radio1", "[checked]", "sel-bianma", "101010", "txtM0140t", "2080", "txtfuyan", "一般贸易收入");
				mark = client.Trace.Length;
				client.Call("SaveClick@safesvc-Log");
				Prompt(client, mark, "核销单据已提交");
				Assert.Equal("Y", Flag(client, 1301, 32));

				// The SAFE's approval (a notice, C02 1808) comes with the next full sync: the company logs in again
				// and claims the tax refund with the invoice and the VAT invoice.
				client.Process.Kill();
				client.Process.WaitForExit();
				using (ClientProcess again = LogIn("company", "company1", client))
				{
					Result(again, "MenuItemSelect", "switch_citymap");
					Open(again, "10", "0");
					Choose(again, 1301);
					Attach(again, 13003, 13010);
					Prompt(again, Submit(again, "1"), "出口退税办理成功");
					Assert.Equal("Y", Flag(again, 1301, 33));
					Assert.Equal(1016687.84, Server("SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010001'"));
				}
			}
		}

		[Fact]
		public void AnImportBusinessGoesThroughItsStepsFromTheLetterOfCreditToThePaymentVerification()
		{
			long lathes = Convert.ToInt64(Server("SELECT IFNULL(SUM(A1104), 0) FROM A11 WHERE A1101 = 'C0001' AND A1102 = '02001'"));
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");

				// The L/C applied for at the bank with the contract and the application: the bank issues it (30).
				Open(client, "08", "4");
				Choose(client, 1302);
				Attach(client, 13022, 13021);
				Prompt(client, Submit(client, "1"), "开证申请已提交");
				Assert.Equal("Y", Flag(client, 1302, 8));
				long credit = Document(client, 1302, 30);
				Close(client);

				// The import payment verification form claimed at the bank (ContractUI with its behaviour, no
				// documents): the form (40), made from its schema, is issued to the business.
				Open(client, "08", "3");
				Choose(client, 1302);
				Prompt(client, Submit(client, "0"), "进口付汇核销单申领成功");
				Document(client, 1302, 40);
				Close(client);

				// Paid against the documents, with the L/C: USD 12000 from the USD account.
				Open(client, "08", "8");
				Choose(client, 1302);
				Attach(client, (int)credit);
				Prompt(client, Submit(client, "1"), "付款成功");
				Assert.Equal(38000.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010002'"));
				Close(client);

				// The documents retrieved from the bank: the bill of lading, invoice and packing list.
				Open(client, "08", "10");
				Choose(client, 1302);
				Prompt(client, Submit(client, "0"), "单据已取回");
				long bill = Document(client, 1302, 1);
				Close(client);

				// The delivery order from the shipping company, against the bill of lading.
				Open(client, "11", "2");
				Choose(client, 1302);
				Attach(client, (int)bill);
				Prompt(client, Submit(client, "1"), "取提货单成功");
				long order = Document(client, 1302, 41);
				Close(client);

				// Import declaration at the customs: the duty notice and the payment proofs come back.
				Open(client, "13", "3");
				Choose(client, 1302);
				Attach(client, 13023, 13021, (int)Document(client, 1302, 19), (int)Document(client, 1302, 21), (int)order);
				Prompt(client, Submit(client, "1"), "进口报关成功");
				Close(client);

				// The duty paid (5% of RMB 85200), which releases the goods.
				Open(client, "13", "4");
				Choose(client, 1302);
				Attach(client, (int)Document(client, 1302, 82), (int)Document(client, 1302, 83));
				Prompt(client, Submit(client, "1"), "进口缴税成功");
				Assert.Equal(995740.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010001'"));
				Close(client);

				// The goods taken at the customs (ContractUI with the delivery behaviour): they come into the stock.
				Open(client, "13", "5");
				Choose(client, 1302);
				Attach(client, (int)order);
				Prompt(client, Submit(client, "1"), "提货成功");
				Assert.Equal(lathes + 1, Convert.ToInt64(LocalValue(client, "SELECT SUM(A1104) FROM A11 WHERE A1102 = '02001'")));
				Close(client);

				// The payment verified on the SAFE platform: the business is on its import list; its record,
				// chosen, opens the verification window, where the verification documents are attached.
				int mark = client.Trace.Length;
				client.Call("CallTask", "05", "1", "3");
				Assert.True(client.WaitFor("html-safesvc-Log.html", 30, mark));
				Result(client, "pageload@safesvc-Log");
				Result(client, "pageloadj3@safesvc-Log");
				Set(client, "safesvc-Log", "HM0102", "1302", "HShenbaoNo", "310115004501240305N001", "Money", "12000");
				mark = client.Trace.Length;
				client.Call("addClick@safesvc-Log");
				Assert.True(client.WaitFor("html-safesvc-j-4.html", 30, mark));
				Result(client, "pageload@safesvc-j-4");
				client.Call("addClick@safesvc-j-4");
				Assert.True(client.WaitFor("html-bank-SelectDanJu.html", 30, mark));
				Result(client, "OnLoad@SelectDanJu");
				client.Call("btnSel_Click@SelectDanJu", Document(client, 1302, 84) + ",13024,13025");
				Assert.True(client.WaitFor("result addClick done", 30, mark));
				mark = client.Trace.Length;
				client.Call("SaveClick@safesvc-j-4");
				Prompt(client, mark, "进口付汇核销办理成功");
				Assert.True(client.WaitFor("result addClick done", 30, mark));
				Assert.Equal("Y", Flag(client, 1302, 48));
			}
		}

		[Fact]
		public void AStepWithoutItsDocumentGetsTheClientsMessageAndOneTheServerRefusesGetsItsError()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");
				Open(client, "08", "4");
				Choose(client, 1302);
				// The L/C application without the application form: the client's own refusal, nothing sent.
				Attach(client, 13021);
				Prompt(client, Submit(client, "1"), "申请开证需附合同和不可撤销信用证开证申请书");
				Assert.DoesNotContain("C0001 33317", sim.Log.ToArray());

				// The application form is gone from the server's rows (the client's copy is stale): the server
				// refuses with its text (33033), and the business stays as it was.
				Server("DELETE FROM M00 WHERE M0001 = 'C0001' AND M0002 = 13022");
				Attach(client, 13021, 13022);
				Prompt(client, Submit(client, "1"), "单据LCA-1302不存在或不是该业务的单据");
				Assert.Contains("C0001 33317", sim.Log.ToArray());
				Assert.Equal("N", Flag(client, 1302, 8));
				Assert.Equal("N", ((string)Server("SELECT M0108 FROM M01 WHERE M0101 = 'C0001' AND M0102 = 1302")).Substring(7, 1));
				Close(client);

				// A step that the server takes, but one of the tables that it syncs fails: the client says so.
				sim.Sync.FailTable = "R01";
				Open(client, "08", "3");
				Choose(client, 1302);
				Prompt(client, Submit(client, "0"), "同步表失败");
			}
		}

		[Fact]
		public void TheSafePlatformListsTheExportAndImportRecordsAndOpensTheVerificationWindowForAChosenOne()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");

				// Export: the company's codes on the login page, the declaration system linked, the businesses
				// whose proceeds came in (1304, not 1301) on the list.
				int mark = client.Trace.Length;
				client.Call("CallTask", "05", "1", "1");
				Assert.True(client.WaitFor("html-safesvc-Log.html", 30, mark));
				Result(client, "pageload@safesvc-Log");
				Result(client, "pageload2@safesvc-Log");
				Result(client, "pageload3@safesvc-Log");
				Assert.True(Showing("EX2024134"));
				Assert.DoesNotContain("EX2024131", X("-root -tree"));
				Assert.Contains("/baike/", Result(client, "CHelp@safesvc-Log", "国际收支网上申报"));
				// A record filled in with a wrong transaction code: the platform's own message, nothing sent.
				Set(client, "safesvc-Log", "M0102", "1304", "ShenbaoNo", "310115004501240305N000", "Money", "30000");
				Result(client, "pageload4@safesvc-Log");
				Set(client, "safesvc-Log", "sel-M0131", "america", "radio1", "[checked]", "sel-bianma", "102010", "txtM0140t", "30000", "txtfuyan", "一般贸易收入");
				mark = client.Trace.Length;
				client.Call("SaveClick@safesvc-Log");
				Prompt(client, mark, "交易编码选择错误");
				Assert.DoesNotContain("C0001 32838", sim.Log.ToArray());
				client.Call("Close@safesvc-Log");

				// Import: the paid businesses (1303) on the list; without a record chosen, the platform's message.
				mark = client.Trace.Length;
				client.Call("CallTask", "05", "1", "3");
				Assert.True(client.WaitFor("html-safesvc-Log.html", 30, mark));
				Result(client, "pageload@safesvc-Log");
				Result(client, "pageloadj3@safesvc-Log");
				Assert.True(Showing("IM2024133"));
				mark = client.Trace.Length;
				client.Call("addClick@safesvc-Log");
				Prompt(client, mark, "请选择一条记录");

				// The chosen record opens the verification window with its business, record and amount.
				Set(client, "safesvc-Log", "HM0102", "1303", "HShenbaoNo", "310115004501240305N000", "Money", "24000");
				mark = client.Trace.Length;
				client.Call("addClick@safesvc-Log");
				Assert.True(client.WaitFor("html-safesvc-j-4.html", 30, mark));
				Result(client, "pageload@safesvc-j-4");
				// Its document picker offers that business's documents.
				client.Call("addClick@safesvc-j-4");
				Assert.True(client.WaitFor("html-bank-SelectDanJu.html", 30, mark));
				Result(client, "OnLoad@SelectDanJu");
				Assert.True(Showing("HX-1303"));
				Result(client, "btnCancel_Click@SelectDanJu");
				// Without documents it sends nothing.
				mark = client.Trace.Length;
				client.Call("SaveClick@safesvc-j-4");
				Prompt(client, mark, "请先添加单据");
				client.Call("Close@safesvc-j-4");
				Assert.True(client.WaitFor("result addClick done", 30, mark));
			}
		}

		[Fact]
		public void TheInspectionBureauTurnsAwayTheWrongTraderAndIncompleteDocumentsAndTheServerARefusedStep()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");
				Open(client, "06", "0");
				Prompt(client, Submit(client, "1"), "请先选择合同");
				Choose(client, 1302);
				Prompt(client, Submit(client, "1"), "请先添加单据");
				// The export inspection is the exporter's, the import inspection the importer's.
				Attach(client, 13021);
				Prompt(client, Submit(client, "1"), "此步骤应由出口商完成");
				Close(client);
				Open(client, "06", "1");
				Choose(client, 1301);
				Attach(client, 13001);
				Prompt(client, Submit(client, "1"), "此步骤应由进口商完成");
				Close(client);

				// Under an L/C the L/C is one of the inspection's documents.
				Open(client, "06", "0");
				Choose(client, 1301);
				Attach(client, 13001, 13002, 13003, 13004);
				Prompt(client, Submit(client, "1"), "所附单据不全");
				// The L/C is gone from the server's rows: the server refuses the step (32839), the client says so.
				Server("DELETE FROM M00 WHERE M0001 = 'C0001' AND M0002 = 13005");
				Attach(client, 13001, 13002, 13003, 13004, 13005);
				Prompt(client, Submit(client, "1"), "业务没有成功处理");
				Assert.Contains("C0001 32838", sim.Log.ToArray());
				Assert.Equal("N", Flag(client, 1301, 13));
			}
		}

		[Fact]
		public void TheInsurerInsuresAnImportUnderFobForItsPremiumAndTakesAClaimWithItsDocuments()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");
				Open(client, "04", "0");
				// Under CFR the exporter does not insure.
				Choose(client, 1301);
				Prompt(client, Submit(client, "1"), "出口商不需要办理投保");
				// Under FOB the importer does, with the application: 0.3% of 110% of the amount, in RMB.
				Choose(client, 1302);
				Attach(client, 13026);
				Prompt(client, Submit(client, "1"), "投保成功，保险费已从账户中扣除");
				Assert.Equal("Y", Flag(client, 1302, 17));
				Assert.Equal(999718.84, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010001'"));
				long policy = Document(client, 1302, 54);
				Close(client);

				// The claim needs the inspection certificate, the policy and the claim list.
				Open(client, "04", "1");
				Choose(client, 1302);
				Attach(client, 13027, (int)policy);
				Prompt(client, Submit(client, "1"), "索赔需附检验证书、保险单和索赔清单");
				Attach(client, 13027, (int)policy, 13028);
				Prompt(client, Submit(client, "1"), "索赔申请已提交");
				Assert.Equal("Y", Flag(client, 1302, 40));
			}
		}

		[Fact]
		public void TheBankRefusesAPaymentBeyondTheAccountAndASettlementWithoutAccountOrNumberOrBeyondIt()
		{
			// The import's L/C issued and its documents arrived, but only USD 100 on the USD account.
			Server("UPDATE M01 SET M0108 = ?, M0109 = 35 WHERE M0101 = 'C0001' AND M0102 = 1302",
				"YYYYYN2Y" + new string('N', 26) + "Y" + new string('N', 25));
			Server("INSERT INTO M00 (M0001, M0002, M0004, M0005, M0007, M0011, M0017, M0018, M0021, M0022) "
				+ "VALUES ('C0001', 13029, 'LC-1302', 30, '信用证', 0, '2024-03-05 09:18:00', CAST('<ROOT><M00/></ROOT>' AS BLOB), 'Y', 1302)");
			Server("UPDATE A08 SET A0804 = 100 WHERE A0802 = '62170001000100010002'");
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");
				Open(client, "08", "8");
				Choose(client, 1302);
				Attach(client, 13029);
				Prompt(client, Submit(client, "1"), "账户余额不足，付款失败");
				Assert.Equal("N", Flag(client, 1302, 36));
				Close(client);

				Open(client, "08", "12", "html-danju_Common-HeTong.html");
				string[,] settlements = { { "<r><Money>50</Money></r>", "请选择付款账户" },
					{ "<r><A0802>62170001000100010002</A0802><Money>五十</Money></r>", "结汇金额请填写数字" },
					{ "<r><A0802>62170001000100010002</A0802><Money>500</Money></r>", "结汇金额超出可结汇额度" } };
				for (int i = 0; i < settlements.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					client.Call("btnJieHui_Click@html-danju_Common", settlements[i, 0]);
					Prompt(client, mark, settlements[i, 1]);
				}
				Assert.Equal(100.0, Server("SELECT A0804 FROM A08 WHERE A0802 = '62170001000100010002'"));
			}
		}

		// Opens the task of the city map's institution of that type (its number 1 on the map).
		void Open(ClientProcess client, string type, string task, string page = Dialog)
		{
			int mark = Task(client, type, task, page);
			Assert.True(client.WaitFor("navigate ", 30, mark));
			Result(client, "OnLoad@" + page);
		}

		// Closes the dialog (its page's close button), back to the city map.
		void Close(ClientProcess client, string page = Dialog)
		{
			int mark = client.Trace.Length;
			client.Call("Close@" + page);
			Assert.True(client.WaitFor("result CallTask done", 30, mark));
		}

		// Chooses the business in the contract picker and reloads the dialog's page.
		void Choose(ClientProcess client, int business, string page = Dialog)
		{
			int mark = client.Trace.Length;
			client.Call("btnSelect_Click@" + page);
			Assert.True(client.WaitFor("html-bank-SelectHeTong.html", 30, mark));
			Result(client, "OnLoad@SelectHeTong");
			Result(client, "btnSelect_Click@SelectHeTong", "C0001", business.ToString());
			Assert.True(Until(() => Regex.Matches(client.Trace.Substring(mark), "result btnSelect_Click done").Count == 2));
			Result(client, "OnLoad@" + page);
		}

		// Attaches the documents in the document picker and reloads the dialog's page.
		void Attach(ClientProcess client, params int[] documents)
		{
			int mark = client.Trace.Length;
			client.Call("btnAdd_Click@" + Dialog);
			Assert.True(client.WaitFor("html-bank-SelectDanJu.html", 30, mark));
			Result(client, "OnLoad@SelectDanJu");
			client.Call("btnSel_Click@SelectDanJu", string.Join(",", Array.ConvertAll(documents, d => d.ToString())));
			Assert.True(client.WaitFor("result btnAdd_Click done", 30, mark));
			Result(client, "OnLoad@" + Dialog);
		}

		// Sends the dialog's step; gives where the trace stood.
		int Submit(ClientProcess client, string index)
		{
			int mark = client.Trace.Length;
			client.Call("BusinessTreatment@" + Dialog, index);
			return mark;
		}

		// The number (M0002) of the business's document of the type, in the client's database.
		long Document(ClientProcess client, int business, int type)
		{
			object number = LocalValue(client, "SELECT M0002 FROM M00 WHERE M0001 = 'C0001' AND M0022 = ? AND M0005 = ?", business, type);
			Assert.NotNull(number);
			return Convert.ToInt64(number);
		}

		// The business's step flag in the client's database.
		string Flag(ClientProcess client, int business, int position)
		{
			string flags = (string)LocalValue(client, "SELECT M0108 FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", business);
			return flags.Substring(position - 1, 1);
		}
	}
}

using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Sydelia.Tests
{
	// A business's contract (page 3 of its window), its documents (page 4) and a document's window
	// (M00) with their checks and seals, reached as a user does: the client started as the launcher
	// starts it, the company (or its partner, account partner) logged in through the login page, its
	// business opened from the business centre, against the stand-in servers (stubs/Server,
	// syncdata-documents.sql: business 3 of C0001 has no contract yet; the partner's business 1 holds
	// the contract MY2024001 that C0001 sent on 2024-03-01). Needs an X display.
	public class DocumentsTests : StandInServers
	{
		// The contract of business 3 (green tea to the partner) as its seller fills it in.
		static readonly string[] Contract = {
			"M0704=ABC Trading Inc.", "M0705=350 FIFTH AVENUE, NEW YORK, NY, USA",
			"M0707=SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.", "M0708=100 CENTURY AVENUE, PUDONG, SHANGHAI, CHINA",
			"M0709=17000", "M0712=CIF", "M0713=New York", "M0717=RMB", "M0718=120700", "M0720=1", "M07201=1",
			"M0722=SHANGHAI", "M0723=NEW YORK", "M0739=USD", "M08/M0803=03001", "M08/M0804=GREEN TEA", "M08/M0805=2000",
			"M08/M0806=KILOGRAM", "M08/M0807=USD", "M08/M0808=8.5", "M08/M0809=17000" };

		[Fact]
		public void AContractIsDraftedSavedSealedCalculatedSentAndAcceptedByThePartner()
		{
			string number;
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "3", "2", "3"))
			{
				string contract = Draft(client);
				number = Field(contract, "M0701");
				Assert.Matches(@"^MY\d{7,}$", number);
				// The seller's page shows the draft button; the draft has the number and check digits the server gave.
				Assert.Contains("script document.all['trButton'].style.display='';", client.Trace);
				Assert.NotEqual("", Field(contract, "M0740"));

				SaveContract(client, Fill(contract, Contract));
				Assert.Equal(100.0, Server<double>("SELECT M0013 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));
				Assert.Equal(number, Server<string>("SELECT M0004 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));

				int mark = client.Trace.Length;
				Result(client, "sell_click");
				Prompt(client, mark, "\"合同盖章成功。\"");
				Assert.True(client.WaitFor("script DanJu/sellOK_click();", 30, mark));
				// The page marks the seller's seal in the form (M0742), as the stamped copy has it.
				Set(client, "HeTongManager", "DanJu/source", Fill(Form(client), "M0742=1"));
				Assert.Equal("C05;上海明远进出口有限公司", Server<string>("SELECT M0023 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));

				mark = client.Trace.Length;
				Result(client, "HeTongBut_Click", "2");
				Prompt(client, mark, "\"合同已发送。\"");
				Assert.True(client.WaitFor("navigate ", 30, mark));
				Assert.True(Logged("C0001 33048") && Logged("C0001 33305"));
				Assert.Equal(0L, LocalValue(client, "SELECT M0011 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));
				// Sent, the contract is read-only: the buttons are hidden; the seal is drawn in the form.
				mark = client.Trace.Length;
				Reload(client);
				Result(client, "pageload");
				Assert.True(client.WaitFor("script document.all['trButton'].style.display='none';", 30, mark));
				AssertSeal(client, "DanJu/div1");
			}
			// The partner's copy of the business has the contract to accept (with the seller's seal) and a notice.
			Assert.Equal(1L, Server<long>("SELECT M0011 FROM M00 WHERE M0001 = 'C0101' AND M0022 = 2 AND M0005 = 7 AND M0004 = ?", number));
			Assert.Equal(1L, Server<long>("SELECT COUNT(*) FROM C02 WHERE C0201 = 'C0101' AND C0203 = 2 AND C0212 = '收到合同'"));

			using (ClientProcess client = OpenBusiness("partner", "partner1", "C0101", "2", "1", "3"))
			{
				Result(client, "pageload");
				AssertSeal(client, "DanJu/div1");
				int mark = client.Trace.Length;
				Result(client, "buy_click");
				Prompt(client, mark, "\"合同盖章成功。\"");
				Assert.True(client.WaitFor("script DanJu/buyOK_click();", 30, mark));
				Set(client, "HeTongManager", "DanJu/source", Fill(Form(client), "M0741=1"));

				mark = client.Trace.Length;
				Result(client, "HeTongBut_Click", "4");
				Prompt(client, mark, "\"合同已确认，双方合同关系成立。\"");
				Assert.True(client.WaitFor("script showMenu()", 30, mark));
				Assert.True(Logged("C0101 33048") && Logged("C0101 33315"));
				Assert.Equal(0L, LocalValue(client, "SELECT M0011 FROM M00 WHERE M0001 = 'C0101' AND M0022 = 2 AND M0005 = 7"));
			}
			// Both copies are closed and hold the contract with both seals; the businesses take its fields.
			Assert.Equal(0L, Server<long>("SELECT COUNT(*) FROM M00 WHERE M0005 = 7 AND M0004 = ? AND M0011 <> 0", number));
			Assert.Equal("C05;ABC Trading Inc.", Server<string>("SELECT M0024 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));
			Assert.Equal(number, Server<string>("SELECT M0110 FROM M01 WHERE M0101 = 'C0001' AND M0102 = 3"));
			Assert.Equal(17000.0, Server<double>("SELECT M0209 FROM M02 WHERE M0201 = 'C0101' AND M0202 = 2"));
		}

		[Fact]
		public void ThePartnerRefusesASentContract()
		{
			using (ClientProcess client = OpenBusiness("partner", "partner1", "C0101", "1", "1", "3"))
			{
				Result(client, "pageload");
				int mark = client.Trace.Length;
				Result(client, "HeTongBut_Click", "3");
				Prompt(client, mark, "\"已拒绝该合同。\"");
				Assert.True(client.WaitFor("navigate ", 30, mark));
				Assert.Equal(0L, LocalValue(client, "SELECT M0011 FROM M00 WHERE M0001 = 'C0101' AND M0002 = 1"));
				// Refused once, the contract cannot be refused again: the client's own rule, no request.
				mark = client.Trace.Length;
				client.Call("HeTongBut_Click", "3");
				Click(client, "OK");
				Assert.True(client.WaitFor("result HeTongBut_Click done", 30, mark));
				Assert.Single(sim.Log.ToArray(), line => (string)line == "C0101 33313");
			}
			// The seller may change and send its contract again.
			Assert.Equal(1L, Server<long>("SELECT M0011 FROM M00 WHERE M0001 = 'C0001' AND M0002 = 1"));
			Assert.Equal(1L, Server<long>("SELECT COUNT(*) FROM C02 WHERE C0201 = 'C0001' AND C0212 = '合同被拒绝'"));
		}

		[Fact]
		public void AnOfferPastItsValidityIsRefusedByTheClient()
		{
			// In a match the partner has 30 minutes (ContractValidity) from the notice of 2024-03-01.
			sim.Match = 1;
			using (ClientProcess client = OpenBusiness("partner", "partner1", "C0101", "1", "1", "3"))
			{
				Result(client, "pageload");
				int mark = client.Trace.Length;
				client.Call("HeTongBut_Click", "4");
				Click(client, "OK");
				Assert.True(client.WaitFor("result HeTongBut_Click done", 30, mark));
				Assert.False(sim.Log.Contains("C0101 33048") || sim.Log.Contains("C0101 33315"));
				Assert.Equal(1L, Server<long>("SELECT M0011 FROM M00 WHERE M0001 = 'C0101' AND M0002 = 1"));
			}
		}

		[Fact]
		public void DocumentsOfThreeTypesScoreFullWhenRightAndShowAWrongFieldThatCostsItsPoint()
		{
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "3", "2", "3"))
			{
				// The contract (7): its check passes, its score is full.
				string contract = Fill(Draft(client), Contract);
				string number = Field(contract, "M0701");
				SaveContract(client, contract);
				Assert.Equal(100.0, Score("M0022 = 3 AND M0005 = 7"));
				Result(client, "HeTongCheck_Click");
				Assert.True(Until(() => Windows(client).Contains("\"<r><i><type>pass</type>")), "the contract passes");
				Assert.True(client.WaitFor("script DanJu/showBall()"));
				Result(client, "HeTongCancelCheck_Click");
				Assert.True(client.WaitFor("script DanJu/hideBall()"));

				Result(client, "ChangePage@BusinessManagerMenu", "4");
				Result(client, "OnLoad@html-DocManager");
				string today = DateTime.Now.ToString("yyyy-MM-dd");
				// The commercial invoice (19), checked against the contract: a wrong contract number costs 1 of 19 points.
				string no = AddDocument(client, "19", "M19");
				string invoice = Fill(OpenDocument(client, no, "19"), "M1901=INV2026001",
					"M1907=SHANGHAI MINGYUAN IMP. & EXP. CO., LTD. 100 CENTURY AVENUE, PUDONG, SHANGHAI, CHINA", "M1908=17000 USD",
					"M1909=" + today, "M1910=" + number, "M1912=L/C AT SIGHT", "M1913=SHANGHAI TO NEW YORK", "M1914=CIF NEW YORK,AMERICA",
					"M1917=RMB", "M1918=120700", "M20/M2003=03001", "M20/M2004=N/M", "M20/M2005=绿茶 N/M", "M20/M2006=2000",
					"M20/M2007=KILOGRAM", "M20/M2008=USD", "M20/M2009=8.5", "M20/M2010=17000");
				Assert.Equal(100.0, SaveAndCheck(client, no, "M19.html", invoice, null));
				Assert.Equal(100.0 * 18 / 19, SaveAndCheck(client, no, "M19.html", Fill(invoice, "M1910=MY0000000"), "M1910"), 3);
				Click(client, "关  闭");
				Assert.True(Until(() => !Windows(client).Contains("\"商业发票\"")));

				// The cargo insurance application (58), checked against the contract, the invoice and the route:
				// an insured amount other than 110% of the contract's costs 1 of 11 points.
				no = AddDocument(client, "58", "M58");
				string application = Fill(OpenDocument(client, no, "58"), "M5801=SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.",
					"M5802=中国人民保险公司", "M5803=INV2026001", "M5804=" + number, "M5805=18700", "M5806=USD", "M5808=绿茶",
					"M5809=上海", "M5810=纽约", "M5811=" + today, "M5836=√");
				Assert.Equal(100.0, SaveAndCheck(client, no, "M58.html", application, null));
				Assert.Equal(100.0 * 10 / 11, SaveAndCheck(client, no, "M58.html", Fill(application, "M5805=17000"), "M5805"), 3);
				Click(client, "关  闭");
			}
		}

		[Fact]
		public void TheClientSendsNoContractThatIsUnsealedUnsavedUnderpricedOrAtALoss()
		{
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "3", "2", "3"))
			{
				string contract = Fill(Draft(client), Contract);
				SaveContract(client, contract);
				Refused(client, "\"对方尚未填写完点差，暂不能确认合同。\"", "HeTongBut_Click", "2");

				int mark = client.Trace.Length;
				Result(client, "sell_click");
				Prompt(client, mark, "\"合同盖章成功。\"");
				contract = Fill(contract, "M0742=1");
				Set(client, "HeTongManager", "DanJu/source", Fill(contract, "M0713=Boston"));
				Refused(client, "\"合同尚未保存，请先保存再发送。\"", "HeTongBut_Click", "2");
				Assert.False(sim.Log.Contains("C0001 33048"));
				// Nor does it leave the page unsaved unless told to (a Yes/No box: No).
				mark = client.Trace.Length;
				client.Call("ChangePage@HeTongManager", "4");
				Click(client, "No");
				Assert.True(client.WaitFor("result ChangePage done", 30, mark));
				Assert.DoesNotContain("html-DocManager.html", client.Trace.Substring(mark));

				// The server's lowest unit price is 80% of the budget's 8.5 (6.8); its profit ratio must not be below -5%
				// (the budget's cost is 15000): 2200 at 6.5 is too cheap, 2000 at 7 a loss. Each gets a message box.
				foreach (string[] offer in new string[][] { new string[] { "2200", "6.5", "14300" }, new string[] { "2000", "7", "14000" } })
				{
					SaveContract(client, Fill(contract, "M08/M0805=" + offer[0], "M08/M0808=" + offer[1], "M08/M0809=" + offer[2], "M0709=" + offer[2]));
					mark = client.Trace.Length;
					int asked = sim.Log.ToArray().Length;
					client.Call("HeTongBut_Click", "2");
					Click(client, "OK");
					Assert.True(client.WaitFor("result HeTongBut_Click done", 30, mark));
					Assert.Contains("C0001 33048", sim.Log.GetRange(asked, sim.Log.Count - asked).ToArray());
				}
				Assert.False(sim.Log.Contains("C0001 33305"));
				Assert.Equal(1L, Server<long>("SELECT M0011 FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 7"));
			}
		}

		[Fact]
		public void TheContractCheckFindsEachWrongFieldAndWarnsAfterTooManyFailedChecks()
		{
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "3", "2", "3"))
			{
				string contract = Fill(Draft(client), Contract);
				// Each case one wrong field: a number that business 2's contract has, the company's name and address
				// (A04), the partner's name (M01), the date, price term, payment, currency, a line's goods, currency and
				// total, and the contract's total.
				string[][] cases = {
					new string[] { "M0701=MY2024002", "M0701" }, new string[] { "M0707=SHANGHAI TRADING CO.", "M0707" },
					new string[] { "M0708=1 NANJING ROAD, SHANGHAI", "M0708" }, new string[] { "M0704=XYZ CORP.", "M0704" },
					new string[] { "M0711=2024-13-45", "M0711" }, new string[] { "M0712=XYZ", "M0712" },
					new string[] { "M0720=9", "M0720" }, new string[] { "M0739=ABC", "M0739" },
					new string[] { "M08/M0803=99999", "M0803" }, new string[] { "M08/M0807=EUR", "M0807" },
					new string[] { "M08/M0809=1000", "M0809" }, new string[] { "M0709=1000", "M0709" } };
				for (int i = 0; i < cases.Length; i++)
				{
					Set(client, "HeTongManager", "DanJu/source", Fill(contract, cases[i][0]));
					int mark = client.Trace.Length;
					client.Call("HeTongCheck_Click");
					// More than twice A1411 (3) failed checks: the client warns at each further one.
					if (i >= 6) Prompt(client, mark, "\"合同检查未通过的次数过多，请仔细核对合同内容。\"");
					Assert.True(client.WaitFor("result HeTongCheck_Click done", 30, mark));
					Assert.True(Until(() => Windows(client).Contains("\"<r><i><type>error</type><id>" + cases[i][1] + "</id>"), 10), cases[i][0]);
				}
			}
		}

		[Fact]
		public void ADocumentIsAddedFromTheListFilledSavedCheckedAndDeleted()
		{
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "1", "2", "4"))
			{
				Assert.True(Until(() => Windows(client).Contains("INV2024001")), "the list");
				string no = AddDocument(client, "58", "M58");
				Assert.True(client.WaitFor("script chk_Click()"));
				Result(client, "refWeb", "YY");

				string form = OpenDocument(client, no, "58");
				Set(client, "M58.html", "source", Fill(form, "M5801=SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.", "M5836=√"));
				int mark = client.Trace.Length;
				Click(client, "保  存");
				Prompt(client, mark, "\"单据保存成功。\"");
				// Saved with its ticked risk as the stored form has it ("1"), the score of a silent check and the time.
				Assert.Contains("<M5836>1</M5836>", Server<string>("SELECT CAST(M0018 AS TEXT) FROM M00 WHERE M0001 = 'C0001' AND M0002 = ?", no));
				double score = Server<double>("SELECT M0013 FROM M00 WHERE M0001 = 'C0001' AND M0002 = ?", no);
				Assert.InRange(score, 1, 99);
				Assert.Equal(score, Convert.ToDouble(LocalValue(client, "SELECT M0013 FROM M00 WHERE M0001 = 'C0001' AND M0002 = " + no)), 3);

				// The check shows its findings (the insurer M5802 is not filled in) and is counted.
				Click(client, "检  查");
				Assert.True(Until(() => Windows(client).Contains("<id>M5802</id>")), "findings");
				Assert.True(client.WaitFor("script showBall()"));
				Click(client, "取消检查");
				Assert.True(client.WaitFor("script hideBall()"));
				Assert.Equal(1L, Server<long>("SELECT M0016 FROM M00 WHERE M0001 = 'C0001' AND M0002 = ?", no));
				Result(client, "OpenDoc@M58.html", "M58");
				Assert.Contains("/baike/M58.html", Opened(client));
				Click(client, "关  闭");
				Assert.True(Until(() => !Windows(client).Contains("\"货物运输保险投保单\"")));

				mark = client.Trace.Length;
				Result(client, "DelDoc", no);
				Assert.True(client.WaitFor("script chk_Click()", 30, mark));
				Assert.Equal(0L, Server<long>("SELECT COUNT(*) FROM M00 WHERE M0001 = 'C0001' AND M0002 = ?", no));
				Assert.Equal(0L, LocalValue(client, "SELECT COUNT(*) FROM M00 WHERE M0001 = 'C0001' AND M0002 = " + no));
			}
		}

		[Fact]
		public void AnLCAmendmentIsAcceptedAndAnotherRefusedAndTheServerRefusesWhatTheyMayNot()
		{
			// Two amendments of business 3's L/C, as the bank gives them (to be accepted or refused: M0014 'A'),
			// with the bank's seal (C06, with its date).
			for (int i = 1; i <= 2; i++)
				Server("INSERT INTO M00 (M0001, M0002, M0004, M0005, M0008, M0011, M0012, M0013, M0014, M0016, M0017, M0018,"
					+ " M0021, M0022, M0023) VALUES ('C0001', ?, ?, 32, '2024-03-04 11:00:00', 1, 0, 0, 'A', 0, '2024-03-04 11:00:00', ?, 'Y', 3, ?)",
					7 + i, "LCA202400" + i, Encoding.UTF8.GetBytes("<ROOT><M00><M3201>LCA202400" + i + "</M3201></M00></ROOT>"),
					"C06;中国银行上海市分行;2024-03-04");
			using (ClientProcess client = OpenBusiness("company", "company1", "C0001", "3", "2", "4"))
			{
				OpenDocument(client, "8", "32");
				// The bank's seal is drawn in the document.
				AssertSeal(client, "div1");
				int mark = client.Trace.Length;
				Click(client, "接  受");
				Prompt(client, mark, "\"已接受信用证修改书。\"");
				Assert.Equal("Y", Server<string>("SELECT M0014 FROM M00 WHERE M0001 = 'C0001' AND M0002 = 8"));
				Assert.Equal(0L, LocalValue(client, "SELECT M0011 FROM M00 WHERE M0001 = 'C0001' AND M0002 = 8"));
				Assert.True(Until(() => !Viewable(client, "接  受")), "accept hidden");
				Click(client, "关  闭");

				OpenDocument(client, "9", "32");
				mark = client.Trace.Length;
				Click(client, "拒  绝");
				Prompt(client, mark, "\"已拒绝信用证修改书。\"");
				Assert.Equal("N", Server<string>("SELECT M0014 FROM M00 WHERE M0001 = 'C0001' AND M0002 = 9"));
				Click(client, "关  闭");

				// An amendment that has been answered cannot be deleted; a second document of a type cannot be added.
				mark = client.Trace.Length;
				Result(client, "DelDoc", "8");
				Prompt(client, mark, "\"合同和已提交的单据不能删除。\"");
				mark = client.Trace.Length;
				client.Call("NewDoc");
				Assert.True(client.WaitFor("html-AddDoc.html", 30, mark));
				Result(client, "OnLoad@html-AddDoc");
				Result(client, "Ok@html-AddDoc", "32", "M32");
				Prompt(client, mark, "\"这笔业务已有这种单据。\"");
				Result(client, "Exit@html-AddDoc");
				Assert.True(client.WaitFor("result NewDoc done", 30, mark));
				Assert.Equal(2L, Server<long>("SELECT COUNT(*) FROM M00 WHERE M0001 = 'C0001' AND M0022 = 3 AND M0005 = 32"));
			}
		}

		// The client opened on a business's window at a page (3 the contract, 4 the documents).
		ClientProcess OpenBusiness(string user, string password, string company, string business, string side, string page)
		{
			ClientProcess client = LogIn(user, password);
			OpenBusiness(client, company, business, side);
			Result(client, "ChangePage@BusinessManagerMenu", page);
			if (page == "3") Reload(client);
			else Result(client, "OnLoad@html-DocManager");
			return client;
		}

		// Adds a document of a type to the business from its list (NewDoc, the add dialog); gives its number.
		string AddDocument(ClientProcess client, string type, string code)
		{
			int mark = client.Trace.Length;
			client.Call("NewDoc");
			Assert.True(client.WaitFor("html-AddDoc.html", 30, mark));
			Result(client, "OnLoad@html-AddDoc");
			Result(client, "Ok@html-AddDoc", type, code);
			Prompt(client, mark, "\"单据添加成功。\"");
			Result(client, "Exit@html-AddDoc");
			Assert.True(client.WaitFor("result NewDoc done", 30, mark));
			return Server<long>("SELECT MAX(M0002) FROM M00 WHERE M0001 = 'C0001' AND M0005 = ?", type).ToString();
		}

		// Opens a document from the list (its window M00 and its page); gives its form (XML).
		static string OpenDocument(ClientProcess client, string no, string type)
		{
			int mark = client.Trace.Length;
			Result(client, "UpdateDoc", no, "", type, "1");
			string page = "M" + type + ".html";
			Assert.True(client.WaitFor(page, 30, mark));
			Result(client, "pageload@" + page);
			return Result(client, "GetBytes1@" + page).Substring(2);
		}

		// Fills a document's form in its window and saves it, then checks it: it passes, or shows the
		// finding of the wrong field first; gives the score saved with it (a silent check's).
		double SaveAndCheck(ClientProcess client, string no, string page, string xml, string finding)
		{
			Set(client, page, "source", xml);
			int mark = client.Trace.Length;
			Click(client, "保  存");
			Prompt(client, mark, "\"单据保存成功。\"");
			Click(client, "检  查");
			Assert.True(Until(() => Windows(client).Contains(finding == null ? "\"<r><i><type>pass</type>" : "\"<r><i><type>error</type><id>" + finding + "</id>")), "check of " + page);
			Click(client, "取消检查");
			Assert.True(Until(() => Windows(client).Contains("\"检  查\"")));
			return Score("M0002 = " + no);
		}

		// The score M0013 that the server holds for a document of C0001.
		double Score(string where)
		{
			return Server<double>("SELECT M0013 FROM M00 WHERE M0001 = 'C0001' AND " + where);
		}

		// What the contract page does when it loads: its toolbar, then its form's page.
		static void Reload(ClientProcess client)
		{
			Result(client, "Onload");
			Result(client, "LoadPage");
		}

		// Drafts the business's contract; gives the draft as the form holds it.
		static string Draft(ClientProcess client)
		{
			int mark = client.Trace.Length;
			Result(client, "HeTongBut_Click", "1");
			Assert.True(client.WaitFor("navigate ", 30, mark));
			Reload(client);
			Result(client, "pageload");
			return Form(client);
		}

		// Fills the contract's form and saves it (its number also in the form's field M0701).
		static void SaveContract(ClientProcess client, string contract)
		{
			Set(client, "HeTongManager", "DanJu/source", contract, "DanJu/M0701", Field(contract, "M0701"));
			int mark = client.Trace.Length;
			Result(client, "On_click");
			Prompt(client, mark, "\"合同保存成功。\"");
		}

		// The contract page's form (its XML).
		static string Form(ClientProcess client)
		{
			return Result(client, "GetBytes1@HeTongManager").Substring(2);
		}

		// Sets fields of a document's XML: "name=value" (a field of M00) or "line/name=value" (of its first line).
		static string Fill(string xml, params string[] fields)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			XmlNode m00 = document.SelectSingleNode("//M00");
			foreach (string field in fields)
			{
				string[] pair = field.Split(new char[] { '=' }, 2);
				string[] path = pair[0].Split('/');
				XmlNode parent = m00;
				if (path.Length > 1)
				{
					parent = m00.SelectSingleNode(path[0]);
					if (parent == null)
					{
						// A new line has all its fields (the lines of M07 run to M0817, of M19 to M2010).
						parent = m00.AppendChild(document.CreateElement(path[0]));
						for (int i = 1; i <= (path[0] == "M08" ? 17 : 10); i++)
							parent.AppendChild(document.CreateElement(path[0] + i.ToString("00")));
					}
				}
				string name = path[path.Length - 1];
				(parent.SelectSingleNode(name) ?? parent.AppendChild(document.CreateElement(name))).InnerText = pair[1];
			}
			return document.OuterXml;
		}

		static string Field(string xml, string name)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			XmlNode node = document.SelectSingleNode("//M00/" + name);
			return node == null ? null : node.InnerText;
		}

		static bool Viewable(ClientProcess client, string name)
		{
			return X("-id " + Window(client, name).Groups[1].Value).Contains("IsViewable");
		}

		// The seal image that the element shows (an AlphaImageLoader filter): a picture drawn in red.
		static void AssertSeal(ClientProcess client, string element)
		{
			Match seal = null;
			// The element's name, then (past its box's unnamed windows) the label that describes it.
			string described = "\"" + Regex.Escape(element) + "\":[^\\n]*\\n(?:[^\\n]*(?:has no name|child:)[^\\n]*\\n)*[^\\n]*AlphaImageLoader\\(src='([^']+)'";
			Assert.True(Until(() => (seal = Regex.Match(Windows(client), described)).Success, 10), "seal in " + element);
			using (Bitmap image = new Bitmap(seal.Groups[1].Value))
			{
				bool red = false;
				for (int x = 0; x < image.Width && !red; x++)
					for (int y = 0; y < image.Height && !red; y++)
					{
						Color pixel = image.GetPixel(x, y);
						red = pixel.A > 0 && pixel.R > 150 && pixel.G < 100 && pixel.B < 100;
					}
				Assert.True(red, "a red seal in " + seal.Groups[1].Value);
			}
		}

	}
}

using Xunit;

namespace Sydelia.Tests
{
	// The bank's jobs (../shared/notes/jobs.md J21-J24): an account opened, a loan taken and repaid through the city map's
	// bank (BankOperationForm), and the finance view (BankFinance), reached as a user does: the client started
	// as the launcher starts it, the company logged in, the stand-in simulation server (stubs/Server/SimBank.cs)
	// answering from its rows and changing them. What a page shows is read off the page panel's labels (the
	// X display's window names). Needs an X display.
	public class BankTests : StandInServers
	{
		/// <summary>Logs the company in and opens a task of the city map's bank (building 08, number 1).</summary>
		ClientProcess Bank(string task, string page, string load)
		{
			ClientProcess client = LogIn("company", "company1");
			Result(client, "MenuItemSelect", "switch_citymap");
			Task(client, "08", task, page);
			Assert.Equal("done", Result(client, load));
			return client;
		}

		/// <summary>Calls a bank page's request; its reply comes as a message (the whole of its text).</summary>
		static void Request(ClientProcess client, string text, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			client.Call(method, args);
			Prompt(client, mark, "\"" + text + "\"");
		}

		/// <summary>Closes the bank's window and shows the finance view with a tab (0 accounts, 1 cash flow, 2 loans).</summary>
		static void Finance(ClientProcess client, string tab)
		{
			Assert.Equal("done", Result(client, "Exit"));
			Assert.Equal("done", Result(client, "MenuItemSelect", "switch_finance"));
			Assert.Equal("done", Result(client, "OnLoad"));
			Assert.Equal("done", Result(client, "LoadOperation", tab, "1"));
		}

		[Fact]
		public void AnAccountOpenedInASecondCurrencyIsSeenInTheFinanceView()
		{
			using (ClientProcess client = Bank("0", "html-bank-openaccount.htm", "OnOpenAccountLoad"))
			{
				// The currencies the company holds no account in (it has RMB and USD).
				Assert.True(Showing("\"AUD 澳大利亚元 CAD 加拿大元 EUR 欧元 GBP 英镑 HKD 港币 JPY 日元\""));
				Request(client, "开户成功", "RequestOpenAccount", "EUR");
				Assert.True(Showing("\"AUD 澳大利亚元 CAD 加拿大元 GBP 英镑 HKD 港币 JPY 日元\""));
				Assert.Equal(0.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0803 = ?", "EUR"));
				// A second account in a currency it holds: the server's error number.
				Request(client, "开户失败，错误号：1", "RequestOpenAccount", "USD");

				Assert.Equal("done", Result(client, "help"));
				Assert.Contains("/baike/开立一般账户常见问题.html", Opened(client));

				Finance(client, "0");
				Assert.True(Showing("\"62170001000100010001 RMB 1000000 62170001000100010002 USD 50000 62170001000100010003 EUR 0\""));
			}
		}

		[Fact]
		public void ALoanIsTakenThenSeenWithItsMoneyAndCashFlowRowAndTheClientRefusesWrongAmounts()
		{
			using (ClientProcess client = Bank("1", "html-bank-daikuan.htm", "OnDaiKuanLoad"))
			{
				Assert.Contains("script setBiBie('RMB')", client.Trace);
				Request(client, "【贷款金额】请输入大于0的正整数。", "RequestDaiKuan", "0", "零", "周转", "done");
				Request(client, "【贷款金额】请输入正整数", "RequestDaiKuan", "12a", "", "周转", "done");
				Request(client, "【贷款说明】超出说明的最大支持数，最大支持200个字符，即100个汉字。", "RequestDaiKuan", "100", "壹佰元整", new string('说', 201), "done");
				Request(client, "贷款金额不能大于公司的注册资金", "RequestDaiKuan", "214748368", "", "周转", "done");
				Assert.DoesNotContain("C0001 32804", sim.Log.ToArray());
				// More than the registered capital (A0430, 1000000): the server's check refuses it.
				Request(client, "贷款金额不能大于公司的注册资金", "RequestDaiKuan", "1000001", "", "周转", "done");
				Assert.Contains("C0001 32804", sim.Log.ToArray());
				Assert.DoesNotContain("C0001 32806", sim.Log.ToArray());

				Request(client, "贷款申请成功。", "RequestDaiKuan", "50000", "伍万元整", "周转资金", "done");
				Assert.Contains("script done()", client.Trace);
				Finance(client, "2");
				Assert.True(Showing("\"C0001 1 I08 周转资金 50000 伍万元整 B "));
			}
			// The loan's money and its cash-flow row come with the next sync of A08 and A09: the next login's.
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_finance");
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Showing(" 62170001000100010001 RMB 50000 贷款 1 "));
				Assert.Equal("done", Result(client, "LoadOperation", "0", "1"));
				Assert.True(Showing("\"62170001000100010001 RMB 1050000 62170001000100010002 USD 50000\""));
			}
		}

		[Fact]
		public void TheLoanRepaidIsShownClosedWithItsMoneyGone()
		{
			Server("INSERT INTO A10 (A1001, A1002, A1003, A1004, A1006, A1007, A1011, A1016, A1017) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
				"C0001", 1, "I08", "周转资金", 50000, "伍万元整", "B", "2024-03-04 10:00:00", 1);
			using (ClientProcess client = Bank("2", "html-bank-huandai.htm", "OnHuanDaiLoad"))
			{
				Assert.True(Showing("\"C0001 1 I08 周转资金 50000 伍万元整 B "));
				Request(client, "还贷成功。", "RequestHuanDai", "C0001", "1");
				// The list of open loans is empty now; the same loan again is refused.
				Assert.True(Until(() => !X("-root -tree").Contains("\"C0001 1 I08 ")));
				Request(client, "还贷失败，请稍后重试。", "RequestHuanDai", "C0001", "1");

				Finance(client, "2");
				Assert.True(Showing("\"C0001 1 I08 周转资金 50000 伍万元整 H "));
				Assert.Equal("done", Result(client, "LoadOperation", "0", "1"));
				Assert.True(Showing("\"62170001000100010001 RMB 950000 62170001000100010002 USD 50000\""));
				Assert.Equal("done", Result(client, "LoadOperation", "1", "1"));
				Assert.True(Showing(" 62170001000100010001 RMB -50000 还贷 1 "));
			}
		}

		[Fact]
		public void TheFinanceViewsTabsPageAndSortTheCompanysRows()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_finance");
				int mark = client.Trace.Length;
				// The cash flow, 18 rows, 16 a page, newest first; the company's summary (A04) on the left.
				Assert.Equal("done", Result(client, "OnLoad"));
				string shown = client.Trace.Substring(mark);
				Assert.Contains("script setLeftInfo('','RMB 1000000.00','RMB 0.10')", shown);
				Assert.Contains("script setPageToolbar('1','2')", shown);
				Assert.Contains("script addsortbutton('A0902')", shown);
				Assert.True(Showing("\"C0001 18 "));

				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "LoadOperation", "1", "3"));
				Assert.Contains("script setPageToolbar('2','2')", client.Trace.Substring(mark));
				Assert.True(Showing("\"C0001 2 "));
				// Sorted by amount, on the first page then the last.
				Assert.Equal("done", Result(client, "Sort", "A0905", "ASC"));
				Assert.True(Showing("\"C0001 10 "));
				Assert.Equal("done", Result(client, "Sort", "A0905", "DESC"));
				Assert.True(Showing("\"C0001 1 "));
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "LoadOperationByDirect", "4"));
				Assert.Contains("script setPageToolbar('2','2')", client.Trace.Substring(mark));
				Assert.True(Showing("\"C0001 3 "));

				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "LoadOperation", "0", "1"));
				Assert.Contains("script hiddentoolbar()", client.Trace.Substring(mark));
				Assert.True(Showing("\"62170001000100010001 RMB 1000000 62170001000100010002 USD 50000\""));
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "LoadOperation", "2", "1"));
				Assert.Contains("script addsortbutton('A1006')", client.Trace.Substring(mark));

				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "MenuItemSelect", "switch_home"));
				Assert.Contains("html-home-html.html", client.Trace.Substring(mark));
			}
		}
	}
}

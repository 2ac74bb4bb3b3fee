using System;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Sydelia.Tests
{
	// The market (Marketing/MarketingPlaceForm.cs, ShangPinZiLiaoForm.cs), the stock screen
	// (CompanyAdmin/KuCunCenterWebCtrl.cs) and the advertising company (AdvertisingCompany/*), reached
	// as a user does: the company logged in through the login page, the city map's factory (09),
	// market (14) and advertising company (15) tasks, the toolbar's stock choice; answered by the
	// stand-in simulation server from its rows (stubs/Server/SimMarket.cs, syncdata-market.sql).
	// Needs an X display.
	public class MarketTests : StandInServers
	{
		/// <summary>Calls a method of the page whose address holds the text, and waits for its result.</summary>
		static string OnPage(ClientProcess client, string page, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			string[] line = new string[args.Length + 1];
			line[0] = method;
			args.CopyTo(line, 1);
			client.Call("@" + page, line);
			Assert.True(client.WaitFor("result " + method + " ", 30, mark));
			return Regex.Match(client.Trace.Substring(mark), "result " + method + " (.*)").Groups[1].Value;
		}

		/// <summary>Waits for the simulation prompt (after the mark), checks its text and closes it.</summary>
		static void Prompt(ClientProcess client, int mark, string text)
		{
			Assert.True(client.WaitFor("html-SimMessage.html", 30, mark));
			OnPage(client, "html-SimMessage", "OnLoad");
			Assert.True(Until(() => X("-root -tree").Contains(text)), "prompt " + text);
			OnPage(client, "html-SimMessage", "Exit");
		}

		/// <summary>Calls a task of the city map's building of the type (number 1) and waits for its window's page.</summary>
		static void Task(ClientProcess client, string building, string task, string page)
		{
			Result(client, "MenuItemSelect", "switch_citymap");
			int mark = client.Trace.Length;
			client.Call("CallTask", building, "1", task);
			Assert.True(client.WaitFor(page, 30, mark));
		}

		/// <summary>Opens the factory (09) or the market (14) and waits for its goods list.</summary>
		static void Place(ClientProcess client, string building, string listed)
		{
			Task(client, building, "0", "html-marketing-jiaoyichanpin.html");
			Assert.Equal("done", OnPage(client, "jiaoyichanpin", "OnPageLoad"));
			Assert.True(Until(() => X("-root -tree").Contains(listed)), "list " + listed);
		}

		/// <summary>
		/// The Yes/No box ("提示") of the client that shows the window of the title (its windows' ids
		/// share their X client's bits), or null; other tests' clients may show theirs meanwhile.
		/// </summary>
		static string Question(string title)
		{
			string tree = X("-root -tree");
			Match own = Regex.Match(tree, "(0x[0-9a-f]+) \"" + title + "\"");
			if (!own.Success) return null;
			foreach (Match box in Regex.Matches(tree, "(0x[0-9a-f]+) \"提示\": [^\n]*\n(?:[^\n]*\n){0,3}?[^\n]*\"Yes\""))
				if ((Convert.ToInt64(box.Groups[1].Value, 16) & ~0x1FFFFFL) == (Convert.ToInt64(own.Groups[1].Value, 16) & ~0x1FFFFFL))
					return box.Groups[1].Value;
			return null;
		}

		/// <summary>How many messages of the id the company's sessions have sent.</summary>
		int Calls(int id)
		{
			return Array.FindAll(sim.Log.ToArray(), line => line.Equals("C0001 " + id)).Length;
		}

		/// <summary>The first value of a query on the server's rows.</summary>
		object Server(string sql, params object[] values)
		{
			return Scalar(sim.Sync.Db, sql, values);
		}

		[Fact]
		public void GoodsBoughtFromAFactoryCostMoneyAndAPurchaseBeyondTheMoneyIsRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			using (DbConnection local = Local(client))
			{
				long ledger = Convert.ToInt64(Server("SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Place(client, "09", "03001 绿茶 千克 20000 60");
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Buy", "03001", "10", "绿茶", "千克"));
				Prompt(client, mark, "购买成功。");
				// The money falls here (A08 synced), the goods are the server's until the next A11 sync.
				Assert.Equal(999400.0, Scalar(local, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));
				Assert.Equal(999400.0, Scalar(local, "SELECT A0437 FROM A04 WHERE A0401 = 'C0001'"));
				Assert.Equal(ledger + 1, Scalar(local, "SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Assert.Equal(10L, Server("SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '03001' AND A1109 = '国内生产'"));
				Assert.Equal(19990L, Server("SELECT B0704 FROM B07 WHERE B0701 = 'CN' AND B0702 = '03001'"));

				// 20 lathes at 85000 are more than the money: the client refuses before asking the server.
				mark = client.Trace.Length;
				client.Call("Buy", "02001", "20", "数控车床", "台");
				Prompt(client, mark, "账户余额不足，无法购买。");
				Assert.True(client.WaitFor("result Buy done", 30, mark));
				Assert.Equal(1, Calls(34338));
			}
		}

		[Fact]
		public void GoodsSoldOnTheMarketBringMoneyAndTheOpenStockScreenFollows()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			using (DbConnection local = Local(client))
			{
				Place(client, "14", "02001 数控车床 台 10 98000");
				Result(client, "MenuItemSelect", "switch_stock");
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Until(() => X("-root -tree").Contains("02001 5 德国进口")));

				// From the market's list to the goods' page, and sold there.
				OnPage(client, "jiaoyichanpin", "ShowGoods", "02001");
				Assert.True(client.WaitFor("html-marketing-shangpinziliao-1.html"));
				OnPage(client, "shangpinziliao", "OnPageLoad");
				int mark = client.Trace.Length;
				Assert.Equal("done", OnPage(client, "shangpinziliao", "Sell", "2", "sold"));
				Assert.Contains("script sold()", client.Trace.Substring(mark));
				Prompt(client, mark, "卖出成功。");
				Assert.Equal(3L, Scalar(local, "SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '02001'"));
				Assert.True(Until(() => X("-root -tree").Contains("02001 3 德国进口")), "the stock screen reloaded");
				Assert.Equal(1196000.0, Server("SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));
				Assert.Equal(8L, Server("SELECT B0710 FROM B07 WHERE B0701 = 'CN' AND B0702 = '02001'"));
			}
		}

		[Fact]
		public void TheStockScreenListsTheGoodsAndShowsOnesDetailsWithoutTheBuyBar()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_stock");
				Assert.Equal("done", Result(client, "OnLoad"));
				// The origin is shown up to its first comma.
				Assert.True(Until(() => X("-root -tree").Contains("\"商品编号 数量 来源 01001 500 国内生产 02001 5 德国进口 第1页，共1页\"")));

				Assert.Equal("done", Result(client, "ShowGoods", "02001"));
				Assert.True(client.WaitFor("html-marketing-shangpinziliao-1.html"));
				Assert.Equal("done", OnPage(client, "shangpinziliao", "OnPageLoad"));
				Assert.True(Until(() => X("-root -tree").Contains("\"商品编号 02001 中文名称 数控车床 英文名称 CNC LATHE 海关编码 84581100 规格 CNC 销售单位 台\"")));
				OnPage(client, "shangpinziliao", "help");
				Assert.Contains(http.BaseUrl + "baike/购买商品常见问题.html", Opened(client));
			}
		}

		[Fact]
		public void AnAdvertAndMarketInformationForAChosenProductArePlacedAndPaid()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			using (DbConnection local = Local(client))
			{
				long ledger = Convert.ToInt64(Server("SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Task(client, "15", "1", "html-Advertising-CompanyInfo.html");
				Assert.Equal("done", OnPage(client, "CompanyInfo", "OnLoad"));
				int mark = client.Trace.Length;
				OnPage(client, "CompanyInfo", "btnSave_Click", "Cheap tea", "Green tea from Hangzhou.");
				Prompt(client, mark, "广告投放成功。");
				// The advert's window closes itself.
				Assert.True(client.WaitFor("result CallTask done", 30, mark));
				Assert.Equal("Cheap tea", Server("SELECT C0305 FROM C03 WHERE C0301 = 'C0001' AND C0303 = 'I15' AND C0304 = '2'"));
				Assert.Equal(998000.0, Scalar(local, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));

				Task(client, "15", "0", "html-Advertising-MarketInfo.html");
				OnPage(client, "MarketInfo", "OnLoad");
				mark = client.Trace.Length;
				client.Call("btnSelProduct_Click", "4");
				Assert.True(client.WaitFor("html-Advertising-SelProduct.html", 30, mark));
				OnPage(client, "SelProduct", "OnLoad");
				// Kind 4: the goods sold in the world or in the company's country.
				Assert.True(Until(() => X("-root -tree").Contains("\"商品编号 英文名称 中文名称 01001 COTTON T-SHIRT 纯棉T恤 02001 CNC LATHE 数控车床 03001 GREEN TEA 绿茶\"")));
				OnPage(client, "SelProduct", "btnselProduct_Click", "03001");
				Assert.True(client.WaitFor("result btnSelProduct_Click done", 30, mark));
				Assert.True(Until(() => X("-root -tree").Contains("\"03001 绿茶 GREEN TEA\"")));
				mark = client.Trace.Length;
				OnPage(client, "MarketInfo", "btnSave_Click", "4", "Green tea", "Prices of green tea rise in spring.");
				Prompt(client, mark, "市场信息发布成功。");
				Assert.Equal("03001", Server("SELECT C0308 FROM C03 WHERE C0301 = 'C0001' AND C0304 = '4'"));
				Assert.Equal(997700.0, Scalar(local, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));
				Assert.Equal(ledger + 2, Scalar(local, "SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
			}
		}

		[Fact]
		public void TheFactoryRefusesCountsAndGoodsItCannotTakeWithoutAskingTheServer()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Place(client, "09", "03001 绿茶 千克 20000 60");
				// The page's own checks show their text through the form.
				int from = client.Trace.Length;
				client.Call("ShowMsg", "请输入购买数量。");
				Prompt(client, from, "请输入购买数量。");
				string[,] refused = { { "03001", "ten", "购买数量请填写整数。" }, { "03001", "0", "购买数量请填写整数。" },
					{ "03001", "20001", "购买数量过大。" }, { "09999", "1", "没有找到该商品。" } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					client.Call("Buy", refused[i, 0], refused[i, 1], "", "");
					Prompt(client, mark, refused[i, 2]);
					Assert.True(client.WaitFor("result Buy done", 30, mark));
				}
				Assert.Equal(0, Calls(34338));
			}
		}

		[Fact]
		public void TheMarketTakesOnlyImportedGoodsAndNoMoreThanItWants()
		{
			// The market takes one lathe more.
			Server("UPDATE B07 SET B0710 = 1 WHERE B0701 = 'CN' AND B0702 = '02001'");
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Place(client, "14", "02001 数控车床 台 1 98000");
				string[,] refused = { { "01001", "1", "由于从国外进口编号为01001的商品库存不足，无法卖出。" },
					{ "02001", "6", "由于从国外进口编号为02001的商品库存不足，无法卖出。" }, { "02001", "2", "库存不足，无法卖出。" } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					client.Call("Sell", refused[i, 0], refused[i, 1]);
					Prompt(client, mark, refused[i, 2]);
					Assert.True(client.WaitFor("result Sell done", 30, mark));
				}
				Assert.Equal(0, Calls(34340));
			}
		}

		[Fact]
		public void GoodsBeingMadeAskAgainAndTheServersOwnMoneyCheckRefuses()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Place(client, "09", "01001 纯棉T恤 件 100000 30");
				// The factory is making 500 T-shirts for the company: the client asks before it buys more.
				int mark = client.Trace.Length;
				Result(client, "Buy", "01001", "10", "纯棉T恤", "件");
				string box = null;
				Assert.True(Until(() => (box = Question("国内工厂")) != null));
				// Return answers with the default button, Yes: the purchase is sent again, confirmed.
				Process.Start(new ProcessStartInfo("xdotool", "key --window " + box + " Return") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
				Prompt(client, mark, "购买成功。");
				Assert.Equal(2, Calls(34338));
				Assert.Equal(510L, Server("SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '01001' AND A1109 = '国内生产'"));

				// The server holds less money than the client knows of: it refuses (7).
				Server("UPDATE A08 SET A0804 = 100 WHERE A0801 = 'C0001' AND A0803 = 'RMB'");
				mark = client.Trace.Length;
				Result(client, "Buy", "03001", "10", "绿茶", "千克");
				Prompt(client, mark, "账户余额不足，无法购买。");
				Assert.Equal(3, Calls(34338));
				Assert.Null(Server("SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '03001'"));
			}
		}

		[Fact]
		public void AdvertsAndMarketInformationAreRefusedIncompleteOrUnpaid()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Task(client, "15", "1", "html-Advertising-CompanyInfo.html");
				OnPage(client, "CompanyInfo", "OnLoad");
				string[,] refused = { { " ", "Text", "标题不能为空！" }, { "Title", new string('x', 3001), "广告内容不能超过3000个字符。" } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					client.Call("@CompanyInfo", "btnSave_Click", refused[i, 0], refused[i, 1]);
					Prompt(client, mark, refused[i, 2]);
				}
				Assert.Equal(0, Calls(34593));
				// The server's money is less than the advert's fee.
				Server("UPDATE A08 SET A0804 = 100 WHERE A0801 = 'C0001' AND A0803 = 'RMB'");
				int from = client.Trace.Length;
				OnPage(client, "CompanyInfo", "btnSave_Click", "Cheap tea", "Green tea from Hangzhou.");
				Prompt(client, from, "资金不足，无法投放。");
				Assert.True(client.WaitFor("result CallTask done", 30, from));
				Assert.Equal(0L, Server("SELECT COUNT(*) FROM C03"));

				Task(client, "15", "0", "html-Advertising-MarketInfo.html");
				OnPage(client, "MarketInfo", "OnLoad");
				from = client.Trace.Length;
				client.Call("@MarketInfo", "btnSave_Click", "4", "Green tea", "Text");
				Prompt(client, from, "请选择商品。");
				Assert.Equal(1, Calls(34593));
			}
		}
	}
}

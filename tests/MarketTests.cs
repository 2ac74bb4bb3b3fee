using System;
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
		/// <summary>Opens the factory (09) or the market (14) from the city map and waits for its goods list.</summary>
		static void Place(ClientProcess client, string building, string listed)
		{
			Result(client, "MenuItemSelect", "switch_citymap");
			Task(client, building, "0", "html-marketing-jiaoyichanpin.html");
			Assert.Equal("done", Result(client, "OnPageLoad@jiaoyichanpin"));
			Assert.True(Showing(listed), "list " + listed);
		}

		/// <summary>How many messages of the id the company's sessions have sent.</summary>
		int Calls(int id)
		{
			return Array.FindAll(sim.Log.ToArray(), line => line.Equals("C0001 " + id)).Length;
		}

		[Fact]
		public void GoodsBoughtFromAFactoryCostMoneyAndAPurchaseBeyondTheMoneyIsRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				long ledger = Convert.ToInt64(Server("SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Place(client, "09", "03001 绿茶 千克 20000 60");
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Buy", "03001", "10", "绿茶", "千克"));
				Prompt(client, mark, "购买成功。");
				// The money falls here (A08 synced), the goods are the server's until the next A11 sync.
				Assert.Equal(999400.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));
				Assert.Equal(999400.0, LocalValue(client, "SELECT A0437 FROM A04 WHERE A0401 = 'C0001'"));
				Assert.Equal(ledger + 1, LocalValue(client, "SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Assert.Equal(10L, Server("SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '03001' AND A1109 = '国内生产'"));
				Assert.Equal(19990L, Server("SELECT B0704 FROM B07 WHERE B0701 = 'CN' AND B0702 = '03001'"));

				// 20 lathes at 85000 are more than the money: the client refuses before asking the server.
				Refused(client, "账户余额不足，无法购买。", "Buy", "02001", "20", "数控车床", "台");
				Assert.Equal(1, Calls(34338));
			}
		}

		[Fact]
		public void GoodsSoldOnTheMarketBringMoneyAndTheOpenStockScreenFollows()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Place(client, "14", "02001 数控车床 台 10 98000");
				Result(client, "MenuItemSelect", "switch_stock");
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Showing("02001 5 德国进口"));

				// From the market's list to the goods' page, and sold there.
				Result(client, "ShowGoods@jiaoyichanpin", "02001");
				Assert.True(client.WaitFor("html-marketing-shangpinziliao-1.html"));
				Result(client, "OnPageLoad@shangpinziliao");
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Sell@shangpinziliao", "2", "sold"));
				Assert.Contains("script sold()", client.Trace.Substring(mark));
				Prompt(client, mark, "卖出成功。");
				Assert.Equal(3L, LocalValue(client, "SELECT A1104 FROM A11 WHERE A1101 = 'C0001' AND A1102 = '02001'"));
				Assert.True(Showing("02001 3 德国进口"), "the stock screen reloaded");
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
				Assert.True(Showing("\"商品编号 数量 来源 01001 500 国内生产 02001 5 德国进口 第1页，共1页\""));

				Assert.Equal("done", Result(client, "ShowGoods", "02001"));
				Assert.True(client.WaitFor("html-marketing-shangpinziliao-1.html"));
				Assert.Equal("done", Result(client, "OnPageLoad@shangpinziliao"));
				Assert.True(Showing("\"商品编号 02001 中文名称 数控车床 英文名称 CNC LATHE 海关编码 84581100 规格 CNC 销售单位 台\""));
				Result(client, "help@shangpinziliao");
				Assert.Contains(http.BaseUrl + "baike/购买商品常见问题.html", Opened(client));
			}
		}

		[Fact]
		public void AnAdvertAndMarketInformationForAChosenProductArePlacedAndPaid()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				long ledger = Convert.ToInt64(Server("SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
				Result(client, "MenuItemSelect", "switch_citymap");
				Task(client, "15", "1", "html-Advertising-CompanyInfo.html");
				Assert.Equal("done", Result(client, "OnLoad@CompanyInfo"));
				int mark = client.Trace.Length;
				Result(client, "btnSave_Click@CompanyInfo", "Cheap tea", "Green tea from Hangzhou.");
				Prompt(client, mark, "广告投放成功。");
				// The advert's window closes itself.
				Assert.True(client.WaitFor("result CallTask done", 30, mark));
				Assert.Equal("Cheap tea", Server("SELECT C0305 FROM C03 WHERE C0301 = 'C0001' AND C0303 = 'I15' AND C0304 = '2'"));
				Assert.Equal(998000.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));

				Result(client, "MenuItemSelect", "switch_citymap");
				Task(client, "15", "0", "html-Advertising-MarketInfo.html");
				Result(client, "OnLoad@MarketInfo");
				mark = client.Trace.Length;
				client.Call("btnSelProduct_Click", "4");
				Assert.True(client.WaitFor("html-Advertising-SelProduct.html", 30, mark));
				Result(client, "OnLoad@SelProduct");
				// Kind 4: the goods sold in the world or in the company's country.
				Assert.True(Showing("\"商品编号 英文名称 中文名称 01001 COTTON T-SHIRT 纯棉T恤 02001 CNC LATHE 数控车床 03001 GREEN TEA 绿茶\""));
				Result(client, "btnselProduct_Click@SelProduct", "03001");
				Assert.True(client.WaitFor("result btnSelProduct_Click done", 30, mark));
				Assert.True(Showing("\"03001 绿茶 GREEN TEA\""));
				mark = client.Trace.Length;
				Result(client, "btnSave_Click@MarketInfo", "4", "Green tea", "Prices of green tea rise in spring.");
				Prompt(client, mark, "市场信息发布成功。");
				Assert.Equal("03001", Server("SELECT C0308 FROM C03 WHERE C0301 = 'C0001' AND C0304 = '4'"));
				Assert.Equal(997700.0, LocalValue(client, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'"));
				Assert.Equal(ledger + 2, LocalValue(client, "SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
			}
		}

		[Fact]
		public void TheFactoryRefusesCountsAndGoodsItCannotTakeWithoutAskingTheServer()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Place(client, "09", "03001 绿茶 千克 20000 60");
				string[,] refused = { { "03001", "ten", "购买数量请填写整数。" }, { "03001", "0", "购买数量请填写整数。" },
					{ "03001", "20001", "购买数量过大。" }, { "09999", "1", "没有找到该商品。" } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					Refused(client, refused[i, 2], "Buy", refused[i, 0], refused[i, 1], "", "");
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
					Refused(client, refused[i, 2], "Sell", refused[i, 0], refused[i, 1]);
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
				// Return answers with the default button, Yes: the purchase is sent again, confirmed.
				AnswerYes(client);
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
				Result(client, "MenuItemSelect", "switch_citymap");
				Task(client, "15", "1", "html-Advertising-CompanyInfo.html");
				Result(client, "OnLoad@CompanyInfo");
				string[,] refused = { { " ", "Text", "标题不能为空！" }, { "Title", new string('x', 3001), "广告内容不能超过3000个字符。" } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					client.Call("btnSave_Click@CompanyInfo", refused[i, 0], refused[i, 1]);
					Prompt(client, mark, refused[i, 2]);
				}
				Assert.Equal(0, Calls(34593));
				// The server's money is less than the advert's fee.
				Server("UPDATE A08 SET A0804 = 100 WHERE A0801 = 'C0001' AND A0803 = 'RMB'");
				int from = client.Trace.Length;
				Result(client, "btnSave_Click@CompanyInfo", "Cheap tea", "Green tea from Hangzhou.");
				Prompt(client, from, "资金不足，无法投放。");
				Assert.True(client.WaitFor("result CallTask done", 30, from));
				Assert.Equal(0L, Server("SELECT COUNT(*) FROM C03"));

				Result(client, "MenuItemSelect", "switch_citymap");
				Task(client, "15", "0", "html-Advertising-MarketInfo.html");
				Result(client, "OnLoad@MarketInfo");
				from = client.Trace.Length;
				client.Call("btnSave_Click@MarketInfo", "4", "Green tea", "Text");
				Prompt(client, from, "请选择商品。");
				Assert.Equal(1, Calls(34593));
			}
		}
	}
}

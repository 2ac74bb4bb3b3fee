using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Sydelia.Tests
{
	// The company's main window and its screens (toolbar choices, home page, world and city maps),
	// reached as a user does: the client started as the launcher starts it, the company logged in
	// through the login page, its data synced from the stand-in servers (stubs/Server). Needs an X display.
	public class MainWindowTests : StandInServers
	{
		[Fact]
		public void EachToolbarChoiceOpensItsScreenAndExitAsksAndCloses()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				string[,] screens = { { "switch_home", "html-home-html.html" }, { "switch_worldmap", "html-worldmap-html.html" },
					{ "switch_citymap", "html-citymap-html.html" }, { "switch_business", "html-company-BusinessCenter.html" },
					{ "switch_finance", "html-bank-finance.html" }, { "switch_stock", "html-company-KuCunCenter.html" } };
				for (int i = 0; i < screens.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					Assert.Equal("done", Result(client, "MenuItemSelect", screens[i, 0]));
					Assert.Contains("navigate res://", client.Trace.Substring(mark));
					Assert.Contains(screens[i, 1], client.Trace.Substring(mark));
					// The lists of the business, finance and stock screens come through their views.
					if (i >= 3) Assert.Equal("done", Result(client, "OnLoad"));
				}
				Assert.Contains("script setLeftInfo('", client.Trace);
				// The main window's keep-alive.
				Assert.True(Logged("C0001 34448"));

				Assert.Equal("done", Result(client, "MenuItemSelect", "switch_trade"));
				Assert.Contains(http.BaseUrl.TrimEnd('/') + "/company/14/index.aspx?databasename=", Opened(client));

				client.Call("MenuItemSelect", "exit");
				Assert.True(Until(() => Windows(client).Contains("\"提示\"")));
				Assert.False(client.Process.HasExited);
				// Return answers the question with its default button, Yes.
				AnswerYes(client);
				Assert.True(client.Process.WaitForExit(20000));
			}
		}

		[Fact]
		public void TheHomePageShowsTheCompanyItsScoresTheTickingDateAndTheToDoList()
		{
			SetCompany("A0447", "21,18,15,12");
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Assert.Equal("done", Result(client, "MenuItemSelect", "switch_home"));
				Assert.Equal("done", Result(client, "WebPage_Load"));
				Assert.Contains("script SetCompanyInfo('上海明远进出口有限公司', 'CN', '", client.Trace);
				Assert.Contains("script SetCompanyScore('21', '18', '15', '12')", client.Trace);
				Assert.Contains("script ShowToDoList('<span>1.", client.Trace);
				// The simulated date starts at the login's start time (the server's now) and ticks each second.
				string date = @"script SetDateTime\('\d" + DateTime.Now.ToString("yyyyMMdd") + @"(\d{6})'\)";
				Assert.True(Until(() => Regex.Matches(client.Trace, date).Count >= 3, 10));
				MatchCollection ticks = Regex.Matches(client.Trace, date);
				Assert.NotEqual(ticks[0].Groups[1].Value, ticks[2].Groups[1].Value);
			}
		}

		[Fact]
		public void TheMapsGiveTheCountriesAndBuildingsOpenWebSitesAndDialogs()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_worldmap");
				string countries = Result(client, "GetCountryInfo");
				Assert.Contains("<B0201>CN</B0201>", countries);
				Assert.Contains("<B0201>US</B0201>", countries);

				Result(client, "MenuItemSelect", "switch_citymap");
				Assert.Equal("= 中国银行上海市分行", Result(client, "GetBuildingName", "08", "1"));
				Assert.Equal("= 上海海关", Result(client, "GetBuildingName", "13", "1"));
				Assert.Equal("done", Result(client, "CallWebsite", "08", "1"));
				Assert.Contains("/company/08/I08/index.aspx?databasename=", Opened(client));

				// Bank task 0 opens the account dialog (table of ../shared/notes/jobs.md §2.1); its Exit closes it.
				int mark = Task(client, "08", "0", "html-bank-openaccount.htm");
				client.Call("Exit");
				Assert.True(client.WaitFor("result CallTask done", 30, mark));
				mark = client.Trace.Length;
				client.Call("CallTask", "15", "1", "1");
				Assert.True(client.WaitFor("navigate ", 30, mark));
				Assert.Contains("html-Advertising", client.Trace.Substring(mark), StringComparison.OrdinalIgnoreCase);
			}
		}

		[Fact]
		public void ForACompanyNotYetRegisteredATaskGivesTheClientsPrompt()
		{
			SetCompany("A0445", 0);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_citymap");
				// The prompt (X01 X1/100) is the page panel's text of the element "content".
				Refused(client, "公司尚未注册", "CallTask", "08", "1", "0");
				Assert.DoesNotContain("html-bank-openaccount.htm", client.Trace);
			}
		}
	}
}

using System;
using System.Text.RegularExpressions;
using System.Xml;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	// The company's own pages, reached from its home page as a user does (the client started as the
	// launcher starts it, the company logged in and synced from the stand-in servers, stubs/Server):
	// the score and help links, registering the company, its information, its picture and the
	// simulation prompts. Needs an X display.
	public class CompanyTests : StandInServers
	{
		// The registration page's fields (Root, one element each) as a complete registration has them.
		static readonly string[,] Good = {
			{ "A0401", "C0001" }, { "A0426", "CN" }, { "A0407", "上海明远进出口贸易有限公司" }, { "A0438", "明远进出口" },
			{ "A0408", "SHANGHAI MINGYUAN IMPORT AND EXPORT CO LTD" }, { "A0439", "MINGYUAN TRADE" }, { "A0405", "李明" },
			{ "A0406", "LI MING" }, { "A0409", "上海市浦东新区世纪大道100号" }, { "A0410", "100 CENTURY AVENUE PUDONG SHANGHAI CHINA" },
			{ "A0413", "021-58880001" }, { "A0414", "021-58880002" }, { "A0417", "200120" }, { "A0412", "" },
			{ "A0423", "上海明远进出口贸易有限公司成立于二零零八年，主要经营纺织品、服装和机械设备的进出口业务，在国内外拥有稳定的客户和供应商，秉承诚信经营的理念为客户服务。" },
			{ "A0424", "Shanghai Mingyuan Import and Export Trading Co., Ltd. was founded in 2008 and trades in textiles, garments and machinery with steady customers at home and abroad." } };

		// The fields, one of them changed.
		static string Fields(string column = null, string value = null)
		{
			XmlDocument page = new XmlDocument();
			page.LoadXml("<Root/>");
			for (int i = 0; i < Good.GetLength(0); i++)
				page.DocumentElement.AppendChild(page.CreateElement(Good[i, 0])).InnerText = Good[i, 0] == column ? value : Good[i, 1];
			return page.OuterXml;
		}

		[Fact]
		public void TheScoreAndHelpLinksOpenTheirPages()
		{
			SetCompany("A0443", "");	// no certificate yet
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				Assert.Equal("done", Result(client, "MenuItemSelect@html-home", "fenshu"));
				Assert.Equal("done", Result(client, "ShowScore@html-home", "3"));
				string site = Regex.Escape(http.BaseUrl);
				Assert.True(Until(() => Regex.IsMatch(Opened(client), "^" + site + "hr/Doc/ZiLiao.aspx\\?UserId=([0-9A-F]+)\n" + site + "hr/Doc/ZiLiao.aspx\\?UserId=\\1&index=3\n$")), Opened(client));

				// The public edition: XJobs is the jobs site.
				Assert.Equal("done", Result(client, "XinRenCaiClick@html-home"));
				Assert.True(Until(() => Opened(client).EndsWith("\n" + http.BaseUrl + "jobs\n")));
				// The enterprise edition: XJobs is the picture window, and the to-do list offers the certificate's help page.
				Setting(client, "IsInternet", "");
				Assert.Equal("done", Result(client, "XinRenCaiClick@html-home"));
				Assert.True(Until(() => Shown("鑫人才")));
				int mark = client.Trace.Length;
				Result(client, "ShowToDoList@html-home");
				Assert.Contains("onclick=\\'javascript:window.external.ZhengshuClick();\\'", client.Trace.Substring(mark));
				Assert.Equal("done", Result(client, "ZhengshuClick@html-home"));
				Assert.True(Until(() => Opened(client).EndsWith("\n" + http.BaseUrl + "baike/如何申请POCIB证书.html\n")));
			}
		}

		[Fact]
		public void AnUnregisteredCompanyRegistersAndThenWorksOnTheHomePageAndTheCityMap()
		{
			SetCompany("A0445", 0);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				Result(client, "WebPage_Load");
				Assert.Contains("请先注册您的公司", client.Trace);
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect@html-home", "jibenziliao");
				Assert.True(client.WaitFor("html-company-RegCompany.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad@RegCompany"));
				Assert.True(Showing("上海明远进出口有限公司", 10));

				// A full-width letter in the English name: the client's own message, nothing sent.
				mark = client.Trace.Length;
				client.Call("RegComplete@RegCompany", Fields("A0408", "SHANGHAI MINGYUAN IMPORT ＡＮＤ EXPORT"));
				AnswerYes(client);
				Prompt(client, mark, "公司全称（英）不能含有全角字符！");
				Assert.True(client.WaitFor("result RegComplete done", 30, mark));
				Assert.DoesNotContain(sim.Log.ToArray(), line => line.ToString().Contains("33319"));

				// Registered meanwhile: the server's refusal is shown, and the client goes on.
				SetCompany("A0445", 1);
				mark = client.Trace.Length;
				client.Call("RegComplete@RegCompany", Fields());
				AnswerYes(client);
				Prompt(client, mark, "公司已完成注册，不能重复提交。");
				Assert.True(client.WaitFor("result RegComplete done", 30, mark));
				SetCompany("A0445", 0);

				mark = client.Trace.Length;
				client.Call("RegComplete@RegCompany", Fields());
				AnswerYes(client);
				// The registration is stored; the A04 sync closes the dialog, and the home page's call returns.
				Assert.True(client.WaitFor("result MenuItemSelect done", 60, mark));
				Assert.Contains("C0001 registered", sim.Log.ToArray());
				Assert.Equal(1L, Convert.ToInt64(LocalValue(client, "SELECT A0445 FROM A04 WHERE A0401 = 'C0001'")));
				Assert.Equal("一组", LocalValue(client, "SELECT A0412 FROM A04 WHERE A0401 = 'C0001'"));
				Assert.True(client.WaitFor("script SetCompanyInfo('明远进出口', 'CN'", 30, mark));
				mark = client.Trace.Length;
				Result(client, "ShowToDoList@html-home");
				Assert.DoesNotContain("请先注册您的公司", client.Trace.Substring(mark));

				Result(client, "MenuItemSelect", "switch_citymap");
				mark = Task(client, "08", "0", "html-bank-openaccount.htm");
				client.Call("Exit");
				Assert.True(client.WaitFor("result CallTask done", 30, mark));
			}
		}

		[Fact]
		public void ANewPictureIsStoredByThePicturePageAndShownAfterTheSync()
		{
			SetCompany("A0445", 0);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect@html-home", "jibenziliao");
				Assert.True(client.WaitFor("html-company-RegCompany.html", 30, mark));
				Result(client, "OnLoad@RegCompany");
				Assert.True(Showing("/user/photo/01.gif", 10));

				// The picture page on the web site, hosted with the dialog as window.external.
				mark = client.Trace.Length;
				client.Call("Img_Click@RegCompany");
				Assert.True(client.WaitFor("page " + http.BaseUrl + "Company/14/UserPhoto.aspx?userid=", 30, mark));
				Assert.Contains("当前头像：01.gif", client.Trace.Substring(mark));
				client.Call("03.gif@UserPhoto");
				Assert.True(client.WaitFor("头像已保存：03.gif", 30, mark));
				Result(client, "Close@UserPhoto");
				// After the A04, M01 sync the registration page is loaded again and shows the new picture.
				Assert.True(client.WaitFor("result Img_Click done", 30, mark));
				Assert.Contains("html-company-RegCompany.html", client.Trace.Substring(client.Trace.LastIndexOf("navigate ")));
				Result(client, "OnLoad@RegCompany");
				Assert.True(Showing("/user/photo/03.gif", 10));
				Assert.Equal("03.gif", LocalValue(client, "SELECT A0415 FROM A04 WHERE A0401 = 'C0001'"));
				Assert.Equal(Convert.ToInt64(Server("SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001'")),
					Convert.ToInt64(LocalValue(client, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0159 = '03.gif'")));
			}
		}

		[Fact]
		public void ARegisteredCompanySeesItsInformationAndCompletesItWhenItIsSentBack()
		{
			for (int i = 1; i < Good.GetLength(0); i++)
				SetCompany(Good[i, 0], Good[i, 1]);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect@html-home", "jibenziliao");
				Assert.True(client.WaitFor("html-company-CompanyInfo.html", 30, mark));
				Result(client, "OnLoad@CompanyInfo");
				Assert.True(Showing("上海明远进出口贸易有限公司", 10));

				// Registered: the client refuses to complete it again.
				mark = client.Trace.Length;
				client.Call("RegComplete@CompanyInfo");
				Prompt(client, mark, "公司已完成注册，不能再修改。");

				// The teacher sends the registration back; it reaches the client with the sync after a new picture.
				SetCompany("A0445", 0);
				SetCompany("A0440", SimServer.Now);
				mark = client.Trace.Length;
				client.Call("Img_Click@CompanyInfo");
				Assert.True(client.WaitFor("当前头像：01.gif", 30, mark));
				client.Call("05.gif@UserPhoto");
				Assert.True(client.WaitFor("头像已保存：05.gif", 30, mark));
				Result(client, "Close@UserPhoto");
				Assert.True(client.WaitFor("result Img_Click done", 30, mark));
				Result(client, "OnLoad@CompanyInfo");

				// Meanwhile the teacher has registered it again: the server's error, in the client's prompt.
				SetCompany("A0445", 1);
				Refused(client, "公司已完成注册，不能重复提交。", "RegComplete@CompanyInfo");

				// Sent back once more, the company completes it: 33319, then the A04, M01 sync.
				SetCompany("A0445", 0);
				client.Call("RegComplete@CompanyInfo");
				Assert.True(Logged("C0001 registered"));
				Assert.True(Until(() => Convert.ToInt32(LocalValue(client, "SELECT A0445 FROM A04 WHERE A0401 = 'C0001'")) == 1));
			}
		}

		[Fact]
		public void APromptShowsItsTextAndIsLoggedAndAnAlertCopiesItsText()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect@html-home", "jibenziliao");
				Assert.True(client.WaitFor("html-company-CompanyInfo.html", 30, mark));
				// Registered: registering again gives the prompt X1/161, which is logged on the server.
				mark = client.Trace.Length;
				client.Call("RegCompany@CompanyInfo");
				Assert.True(client.WaitFor("html-SimMessage.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad@SimMessage"));
				Assert.True(Showing("公司已完成注册。", 10));
				Assert.True(Logged("C0001 prompt X1/161"));
				Assert.Equal("done", Result(client, "HelpMe@SimMessage"));
				Assert.True(Until(() => Opened(client) == http.BaseUrl + "baike/pocib常见问题.html\n"));
				Result(client, "Exit@SimMessage");
				Assert.True(client.WaitFor("result RegCompany done", 30, mark));
				Result(client, "Exit@CompanyInfo");

				// An alert of the city map (an institution it does not know); its copy button.
				Result(client, "MenuItemSelect", "switch_citymap");
				mark = client.Trace.Length;
				client.Call("CallTask", "08", "9", "0");
				Assert.Contains("未查到此机构信息", Alert(client, mark));
				Assert.True(client.WaitFor("result CallTask done", 30, mark));
			}
		}

		[Fact]
		public void TheRegistrationPageKeepsItsRules()
		{
			SetCompany("A0445", 0);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_home");
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect@html-home", "jibenziliao");
				Assert.True(client.WaitFor("html-company-RegCompany.html", 30, mark));

				// No country chosen: the prompt X1/105, and nothing is sent.
				Refused(client, "请选择适用法律。", "RegCompany@RegCompany", Fields("A0426", "SL"));
				Assert.Equal("= 请选择国家！", Result(client, "CheckInfo@RegCompany"));
				Assert.DoesNotContain(sim.Log.ToArray(), line => line.ToString().Contains("33046"));

				// Saving an incomplete page stores it and tells what is missing for the registration.
				mark = client.Trace.Length;
				client.Call("RegCompany@RegCompany", Fields("A0424", "Too short."));
				Prompt(client, mark, "保存成功！ 公司介绍（英）不能少于100个字母！");
				Assert.Equal("Too short.", sim.Rows("SELECT A0424 FROM A04 WHERE A0401 = 'C0001'").Rows[0][0]);
				Assert.Equal("Too short.", LocalValue(client, "SELECT A0424 FROM A04 WHERE A0401 = 'C0001'"));

				Assert.Equal("= False", Result(client, "HasQuanJiao@RegCompany", "ＡＢＣ"));
				Assert.Equal("= True", Result(client, "HasQuanJiao@RegCompany", "ABC"));
				Assert.Equal("= True", Result(client, "HasChineseCharacter@RegCompany", "ab中"));
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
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

		// Calls a method of the page whose address holds the text and waits for its result.
		static string On(ClientProcess client, string page, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			client.Call(method + "@" + page, args);
			Assert.True(client.WaitFor("result " + method + " ", 30, mark));
			return Regex.Match(client.Trace.Substring(mark), "result " + method + " (.*)").Groups[1].Value;
		}

		// Waits for the simulation prompt opened after the mark, loads it and gives its text from the page panel.
		static void Prompt(ClientProcess client, int mark, string text)
		{
			Assert.True(client.WaitFor("html-SimMessage.html", 30, mark));
			Assert.Equal("done", On(client, "SimMessage", "OnLoad"));
			Assert.True(Until(() => X("-root -tree").Contains(text), 10), text);
			On(client, "SimMessage", "Exit");
		}

		// Answers the client's question box ("提示") with its default button, Yes.
		static void AnswerYes()
		{
			Match box = null;
			for (int i = 0; i < 100 && (box == null || !box.Success); i++, Thread.Sleep(200))
				box = Regex.Match(X("-root -tree"), "(0x[0-9a-f]+) \"提示\"");
			Assert.True(box.Success);
			Process.Start(new ProcessStartInfo("xdotool", "key --window " + box.Groups[1].Value + " Return") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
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
				Assert.Equal("done", On(client, "RegCompany", "OnLoad"));
				Assert.True(Until(() => X("-root -tree").Contains("上海明远进出口有限公司"), 10));

				// A full-width letter in the English name: the client's own message, nothing sent.
				mark = client.Trace.Length;
				client.Call("RegComplete@RegCompany", Fields("A0408", "SHANGHAI MINGYUAN IMPORT ＡＮＤ EXPORT"));
				AnswerYes();
				Prompt(client, mark, "公司全称（英）不能含有全角字符！");
				Assert.True(client.WaitFor("result RegComplete done", 30, mark));
				Assert.DoesNotContain(sim.Log.ToArray(), line => line.ToString().Contains("33319"));

				mark = client.Trace.Length;
				client.Call("RegComplete@RegCompany", Fields());
				AnswerYes();
				// The registration is stored; the A04 sync closes the dialog, and the home page's call returns.
				Assert.True(client.WaitFor("result MenuItemSelect done", 60, mark));
				Assert.Contains("C0001 registered", sim.Log.ToArray());
				using (var db = Local(client))
				{
					Assert.Equal(1L, Convert.ToInt64(Scalar(db, "SELECT A0445 FROM A04 WHERE A0401 = 'C0001'")));
					Assert.Equal("一组", Scalar(db, "SELECT A0412 FROM A04 WHERE A0401 = 'C0001'"));
				}
				Assert.True(client.WaitFor("script SetCompanyInfo('明远进出口', 'CN'", 30, mark));
				mark = client.Trace.Length;
				On(client, "html-home", "ShowToDoList");
				Assert.DoesNotContain("请先注册您的公司", client.Trace.Substring(mark));

				Result(client, "MenuItemSelect", "switch_citymap");
				mark = client.Trace.Length;
				client.Call("CallTask", "08", "1", "0");
				Assert.True(client.WaitFor("html-bank-openaccount.htm", 30, mark));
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
				On(client, "RegCompany", "OnLoad");
				Assert.True(Until(() => X("-root -tree").Contains("/user/photo/01.gif"), 10));

				// The picture page on the web site, hosted with the dialog as window.external.
				mark = client.Trace.Length;
				client.Call("Img_Click@RegCompany");
				Assert.True(client.WaitFor("page " + http.BaseUrl + "Company/14/UserPhoto.aspx?userid=", 30, mark));
				Assert.Contains("当前头像：01.gif", client.Trace.Substring(mark));
				client.Call("03.gif@UserPhoto");
				Assert.True(client.WaitFor("头像已保存：03.gif", 30, mark));
				On(client, "UserPhoto", "Close");
				// After the A04, M01 sync the registration page is loaded again and shows the new picture.
				Assert.True(client.WaitFor("result Img_Click done", 30, mark));
				Assert.Contains("html-company-RegCompany.html", client.Trace.Substring(client.Trace.LastIndexOf("navigate ")));
				On(client, "RegCompany", "OnLoad");
				Assert.True(Until(() => X("-root -tree").Contains("/user/photo/03.gif"), 10));
				using (var db = Local(client))
				{
					Assert.Equal("03.gif", Scalar(db, "SELECT A0415 FROM A04 WHERE A0401 = 'C0001'"));
					Assert.Equal(2L, Convert.ToInt64(Scalar(db, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0159 = '03.gif'")));
				}
			}
		}
	}
}

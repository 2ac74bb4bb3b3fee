using System;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Sydelia.Tests
{
	// The business centre (its list, adding and deleting businesses), the window of one business (its
	// first and progress pages, the mail page and the budget page), reached as a user does: the client
	// started as the launcher starts it, the company logged in, its pages called through the browser
	// stand-in; the stand-in server's answers are in stubs/Server/SimBusiness.cs. Needs an X display.
	public class BusinessTests : StandInServers
	{
		[Fact]
		public void TheBusinessCentreShowsItsViewsAddsABusinessWithAPartnerAndDeletesIt()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_business");
				Assert.Equal("done", On(client, "BusinessCenter.html", "OnLoad"));
				// View 1 holds the businesses in market development (stage 0): none yet.
				Assert.True(Shows("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));
				Assert.Equal("done", On(client, "BusinessCenter.html", "loadBusiness", "2", "0", ""));
				Assert.True(Shows("2 C0102 Euro Import GmbH 进口 2 2024-03-02 进入"));
				Assert.Equal("done", On(client, "BusinessCenter.html", "loadBusiness", "3", "0", ""));
				Assert.True(Shows("1 C0101 ABC Trading Inc. 出口 报检 2024-03-01 进入"));
				Assert.Equal("done", On(client, "BusinessCenter.html", "loadBusiness", "4", "0", ""));
				Assert.True(Shows("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));
				// View 5 is the server's L/C query page in the frame.
				Assert.Equal("done", On(client, "BusinessCenter.html", "loadBusiness", "5", "0", ""));
				Assert.True(Shows("src=" + http.BaseUrl.TrimEnd('/') + "/ChaXun/ChaXun.aspx?userid="));
				Assert.Equal("done", On(client, "BusinessCenter.html", "loadBusiness", "1", "0", ""));

				// The new business takes the company's next number.
				long next = Convert.ToInt64(Scalar(sim.Sync.Db, "SELECT MAX(M0102) FROM M01 WHERE M0101 = 'C0001'")) + 1;
				int mark = client.Trace.Length;
				client.Call("@BusinessCenter.html", "btnAdd_Click");
				Assert.True(client.WaitFor("html-company-AddBusiness.html", 30, mark));
				Assert.Equal("done", On(client, "AddBusiness.html", "OnLoad"));
				Assert.Equal("done", On(client, "AddBusiness.html", "btnAdd_Click", "C9999", "", "2", "2024-03-05", "向美国出口绿茶"));
				Assert.True(client.WaitFor("script SetM0104('找不到该公司！',1)", 30, mark));
				Assert.Equal("done", On(client, "AddBusiness.html", "btnAdd_Click", "C0101", "", "2", "2024-03-05", "向美国出口绿茶"));
				// The dialog closes, the list's page loads again and shows the new business.
				Assert.True(client.WaitFor("html-company-BusinessCenter.html", 30, mark));
				Assert.Equal("done", On(client, "BusinessCenter.html", "OnLoad"));
				Assert.True(Shows(next + " C0101 ABC Trading Inc. 出口 0 2024-03-05 进入"));
				using (DbConnection db = Local(client))
					Assert.Equal("向美国出口绿茶", Scalar(db, "SELECT M0113 FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", next));
				// The partner's side of it, and the mail that opens it in the partner's inbox.
				Assert.Equal(1L, Scalar(sim.Sync.Db, "SELECT M0107 FROM M01 WHERE M0101 = 'C0101' AND M0102 = ? AND M0103 = 'C0001'", next));
				Assert.Equal(0L, Scalar(sim.Sync.Db, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0203 = ? AND C0213 = '向美国出口绿茶'", next));

				mark = client.Trace.Length;
				client.Call("@BusinessCenter.html", "btnDelete_Click", "C0001", next.ToString());
				Confirm();
				Assert.True(client.WaitFor("result btnDelete_Click done", 30, mark));
				using (DbConnection db = Local(client))
					Assert.True(Until(() => Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", next)) == 0));
				Assert.True(Shows("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));

				// The page's menu goes to the main window's other screens.
				mark = client.Trace.Length;
				Assert.Equal("done", On(client, "BusinessCenter.html", "MenuItemSelect", "switch_home"));
				Assert.Contains("html-home-html.html", client.Trace.Substring(mark));
			}
		}

		[Fact]
		public void TheBusinessCentreRefusesABusinessWithoutTypeOrWithItselfAndDeletingASignedOne()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_business");
				Assert.Equal("done", On(client, "BusinessCenter.html", "OnLoad"));
				int mark = client.Trace.Length;
				client.Call("@BusinessCenter.html", "btnAdd_Click");
				Assert.True(client.WaitFor("html-company-AddBusiness.html", 30, mark));
				Assert.Equal("done", On(client, "AddBusiness.html", "OnLoad"));
				Refused(client, "AddBusiness.html", "请选择业务类型（进口或出口）。", "btnAdd_Click", "C0101", "", "0", "2024-03-05", "向美国出口绿茶");
				// The company's own login name is refused before anything is sent.
				Refused(client, "AddBusiness.html", "不能与本公司建立业务。", "btnAdd_Click", "company", "", "2", "2024-03-05", "向美国出口绿茶");
				Assert.DoesNotContain("C0001 33283", sim.Log.ToArray());
				Assert.Equal("done", On(client, "AddBusiness.html", "btnCancel_Click"));
				Assert.True(client.WaitFor("result btnAdd_Click done", 30, client.Trace.LastIndexOf("result btnCancel_Click")));

				// Business 1's contract is signed (stage 5): the server refuses to delete it.
				mark = client.Trace.Length;
				client.Call("@BusinessCenter.html", "btnDelete_Click", "C0001", "1");
				Confirm();
				Prompt(client, mark, "该业务已签订合同，不能删除。");
				using (DbConnection db = Local(client))
					Assert.Equal(1L, Scalar(db, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0102 = 1"));
			}
		}

		[Fact]
		public void TheBusinessWindowShowsItsBusinessOnTheFirstAndProgressPagesAndOpensEachPage()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", On(client, "BusinessManager_Main.html", "OnLoad"));
				Assert.True(Shows("业务编号 1 对方 C0101 ABC Trading Inc. 进出口 出口 阶段 5 报检 建立日期 2024-03-01 业务说明 向美国出口纯棉T恤 " +
					"单据编号 单据 日期 状态 MY2024001 合同 2024-03-01 已发送 YS2024001 进出口预算表 2024-03-01 可修改"));

				string[,] pages = { { "1", "html-company-sms.html" }, { "2", "html-company-chukouyusuan.html" }, { "3", "html-company-HeTongManager.html" },
					{ "4", "html-DocManager.html" }, { "5", "html-company-YeWuJinDu.html" } };
				for (int i = 0; i < pages.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", pages[i, 0]));
					Assert.Contains(pages[i, 1], client.Trace.Substring(mark));
					Assert.Contains("script setSelectButtonOfPageNum('" + pages[i, 0] + "')", client.Trace.Substring(mark));
				}
				// The progress: A15's steps for the business's settlement and term, done as M0108 says, the
				// current one its stage; its record's time (R01).
				Assert.Equal("done", On(client, "YeWuJinDu.html", "OnLoad"));
				Assert.True(Shows("业务 1 ABC Trading Inc.，当前阶段 5，最近记录 2024-03-01 09:00:00 步骤 名称 完成 1 业务磋商中 已完成 "));
				Assert.True(Shows(" 5 报检（当前） 已完成 6 业务执行中 未完成 "));
			}
		}

		[Fact]
		public void AMailSavedThenSentIsInThePartnersInboxWhereItIsReadAndDeleted()
		{
			// Each side numbers its mails: the draft and the partner's copy take the next numbers.
			long draft = Convert.ToInt64(Scalar(sim.Sync.Db, "SELECT MAX(C0202) FROM C02 WHERE C0201 = 'C0001'")) + 1;
			long copy = Convert.ToInt64(Scalar(sim.Sync.Db, "SELECT MAX(C0202) FROM C02 WHERE C0201 = 'C0101'")) + 1;
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", "1"));
				Assert.Equal("done", On(client, "html-company-sms.html", "OnLoad"));
				Assert.True(Shows("状态 标题 发件人 收件人 时间 已读 发盘 李明 ABC Trading Inc. 2024-03-01 10:40 删除"));
				Assert.Equal("done", On(client, "html-company-sms.html", "ChangeTabPage", "2", ""));
				int mark = client.Trace.Length;
				Assert.Equal("done", On(client, "html-company-sms.html", "Save", "装运安排", "1", "99", "货物将于三月底装运。", "saved"));
				Prompt(client, mark, "邮件已发送。");
				using (DbConnection db = Local(client))
					Assert.Equal(2L, Scalar(db, "SELECT C0215 FROM C02 WHERE C0201 = 'C0001' AND C0202 = ? AND C0212 = '装运安排'", draft));
				Assert.Equal("done", On(client, "html-company-sms.html", "UpdateMailList", "3"));
				Assert.True(Shows("\"状态 标题 发件人 收件人 时间 草稿 装运安排 上海明远进出口有限公司 ABC Trading Inc. "));

				// The draft, shown again in the editor, is sent.
				mark = client.Trace.Length;
				Assert.Equal("done", On(client, "html-company-sms.html", "Send", "装运安排", "1", "99", "货物将于三月底装运，请备妥信用证。", "sent"));
				Prompt(client, mark, "邮件已发送。");
				using (DbConnection db = Local(client))
					Assert.Equal(3L, Scalar(db, "SELECT C0215 FROM C02 WHERE C0201 = 'C0001' AND C0202 = ?", draft));
			}

			using (ClientProcess partner = LogIn("partner", "partner1"))
			{
				OpenBusiness(partner, "C0101", "1", "1");
				Assert.Equal("done", On(partner, "BusinessManagerMenu.htm", "ChangePage", "1"));
				// The newest mail is shown first; unread, it is marked read on the server and here.
				Assert.Equal("done", On(partner, "html-company-sms.html", "OnLoad"));
				Assert.True(Shows("标题 装运安排 发件人 上海明远进出口有限公司 收件人 ABC Trading Inc."));
				Assert.True(Shows("货物将于三月底装运，请备妥信用证。"));
				Assert.True(Until(() => sim.Log.Contains("C0101 34583")));
				using (DbConnection db = Local(partner))
					Assert.True(Until(() => Convert.ToInt32(Scalar(db, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy)) == 1));
				Assert.Equal(1L, Scalar(sim.Sync.Db, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy));

				int mark = partner.Trace.Length;
				Assert.Equal("done", On(partner, "html-company-sms.html", "DeleteMail", copy.ToString()));
				Prompt(partner, mark, "邮件已发送。");
				using (DbConnection db = Local(partner))
					Assert.Equal(1L, Scalar(db, "SELECT C0228 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy));
				Assert.True(Until(() => Regex.IsMatch(X("-root -tree"), "\"状态 标题 发件人 收件人 时间 [^\"]*已读 发盘 [^\"]*\"")));
			}
		}

		[Fact]
		public void AMailWithoutTitleAndAnOfferOnceTheContractIsSignedAreRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", "1"));
				Assert.Equal("done", On(client, "html-company-sms.html", "OnLoad"));
				Assert.Equal("done", On(client, "html-company-sms.html", "ChangeTabPage", "2", ""));
				Refused(client, "html-company-sms.html", "函电标题为空，无法保存/发送！", "Save", " ", "1", "99", "货物将于三月底装运。", "saved");
				// An offer (C0216 2) after the contract of business 1 is signed (stage 5).
				Refused(client, "html-company-sms.html", "合同已签订，不能再发送询盘、发盘或还盘函电。", "Send", "新报价", "1", "2", "每件5.00美元。", "sent");
				Assert.Contains("script sent()", client.Trace);
				Assert.DoesNotContain("C0001 33289", sim.Log.ToArray());
				Assert.DoesNotContain("C0001 33297", sim.Log.ToArray());
			}
		}

		[Fact]
		public void ABudgetSavedShowsItsFiguresAgain()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "2", "1");
				Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", "2"));
				Assert.Equal("done", On(client, "jinkouyusuan.html", "OnLoad"));
				// The user types the figures into the import budget's boxes.
				Assert.Equal("done", On(client, "jinkouyusuan.html", "=M0205", "EUR"));
				Assert.Equal("done", On(client, "jinkouyusuan.html", "=M0207", "7.8"));
				Assert.Equal("done", On(client, "jinkouyusuan.html", "=M0238", "12000"));
				int mark = client.Trace.Length;
				Assert.Equal("done", On(client, "jinkouyusuan.html", "Save", "saved"));
				Prompt(client, mark, "预算表保存成功。");
				using (DbConnection db = Local(client))
					Assert.Equal(12000.0, Scalar(db, "SELECT M0238 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));

				Assert.Equal("done", On(client, "jinkouyusuan.html", "OpenDoc", "M02"));
				Assert.Contains(http.BaseUrl + "baike/M02.html", Opened(client));

				// Back on the page, the figures fill its boxes again: saved once more untouched, they stay.
				Assert.Equal("done", On(client, "jinkouyusuan.html", "ChangePage", "5"));
				mark = client.Trace.Length;
				Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", "2"));
				Assert.Equal("done", On(client, "jinkouyusuan.html", "OnLoad"));
				Assert.Contains("script configSelect('EUR')", client.Trace.Substring(mark));
				string saved = Convert.ToString(Scalar(sim.Sync.Db, "SELECT M0203 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
				mark = client.Trace.Length;
				Assert.Equal("done", On(client, "jinkouyusuan.html", "Save", "saved"));
				Prompt(client, mark, "预算表保存成功。");
				Assert.NotEqual(saved, Convert.ToString(Scalar(sim.Sync.Db, "SELECT M0203 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2")));
				Assert.Equal(7.8, Scalar(sim.Sync.Db, "SELECT M0207 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
				Assert.Equal(12000.0, Scalar(sim.Sync.Db, "SELECT M0238 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
			}
		}

		[Fact]
		public void ABudgetOnceTheContractIsSignedIsRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "ChangePage", "2"));
				int mark = client.Trace.Length;
				Assert.Equal("done", On(client, "chukouyusuan.html", "OnLoad"));
				Assert.Contains("script EnablePage('false')", client.Trace.Substring(mark));
				Assert.Contains("script configSelect('USD')", client.Trace.Substring(mark));
				mark = client.Trace.Length;
				Refused(client, "chukouyusuan.html", "签订合同以后不能修改预算表。", "Save", "saved");
				Assert.Contains("script saved()", client.Trace.Substring(mark));
				Assert.DoesNotContain("C0001 32854", sim.Log.ToArray());
			}
		}

		/// <summary>Opens a business's window from the business centre, as its list's link does.</summary>
		private static void OpenBusiness(ClientProcess client, string company, string business, string type)
		{
			Result(client, "MenuItemSelect", "switch_business");
			Assert.Equal("done", On(client, "BusinessCenter.html", "OnLoad"));
			int mark = client.Trace.Length;
			client.Call("@BusinessCenter.html", "btnIn_Click", company, business, "", type);
			Assert.True(client.WaitFor("company-BusinessManagerMenu.htm", 30, mark));
			Assert.Equal("done", On(client, "BusinessManagerMenu.htm", "OnLoad"));
			Assert.Contains("html-company-BusinessManager_Main.html", client.Trace.Substring(mark));
		}

		/// <summary>Calls a method of the page whose address holds the text, and waits for its result.</summary>
		private static string On(ClientProcess client, string page, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			string[] line = new string[args.Length + 1];
			line[0] = method;
			Array.Copy(args, 0, line, 1, args.Length);
			client.Call("@" + page, line);
			Assert.True(client.WaitFor("result " + method + " ", 30, mark), "no result of " + method + " on " + page);
			return Regex.Match(client.Trace.Substring(mark), "result " + Regex.Escape(method) + " (.*)").Groups[1].Value;
		}

		/// <summary>Whether a page panel shows the text (an element's text) within a while.</summary>
		private static bool Shows(string text)
		{
			return Until(() => X("-root -tree").Contains(text), 15);
		}

		/// <summary>Waits for the client's prompt (ShowSimMessageForm) after the mark, checks its text, closes it.</summary>
		private static void Prompt(ClientProcess client, int from, string text)
		{
			Assert.True(client.WaitFor("html-SimMessage.html", 30, from), "no prompt " + text);
			Assert.Equal("done", On(client, "SimMessage.html", "OnLoad"));
			Assert.True(Shows(text), "the prompt is not " + text);
			Assert.Equal("done", On(client, "SimMessage.html", "Exit"));
		}

		/// <summary>Calls a page's method that the client refuses with a prompt, and checks the prompt's text.</summary>
		private static void Refused(ClientProcess client, string page, string text, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			string[] line = new string[args.Length + 1];
			line[0] = method;
			Array.Copy(args, 0, line, 1, args.Length);
			client.Call("@" + page, line);
			Prompt(client, mark, text);
			Assert.True(client.WaitFor("result " + method + " done", 30, mark));
		}

		/// <summary>Answers the client's question box ("提示") with its default button, Yes.</summary>
		private static void Confirm()
		{
			Match box = null;
			for (int i = 0; i < 100 && (box == null || !box.Success); i++, Thread.Sleep(200))
				box = Regex.Match(X("-root -tree"), "(0x[0-9a-f]+) \"提示\"");
			Assert.True(box.Success);
			Process.Start(new ProcessStartInfo("xdotool", "key --window " + box.Groups[1].Value + " Return") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
		}
	}
}

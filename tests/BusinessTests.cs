using System;
using System.Text.RegularExpressions;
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
				Assert.Equal("done", Result(client, "OnLoad@BusinessCenter.html"));
				// View 1 holds the businesses in market development (stage 0): none yet.
				Assert.True(Showing("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));
				Assert.Equal("done", Result(client, "loadBusiness@BusinessCenter.html", "2", "0", ""));
				Assert.True(Showing("2 C0102 Euro Import GmbH 进口 2 2024-03-02 进入"));
				Assert.Equal("done", Result(client, "loadBusiness@BusinessCenter.html", "3", "0", ""));
				Assert.True(Showing("1 C0101 ABC Trading Inc. 出口 报检 2024-03-01 进入"));
				Assert.Equal("done", Result(client, "loadBusiness@BusinessCenter.html", "4", "0", ""));
				Assert.True(Showing("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));
				// View 5 is the server's L/C query page in the frame.
				Assert.Equal("done", Result(client, "loadBusiness@BusinessCenter.html", "5", "0", ""));
				Assert.True(Showing("src=" + http.BaseUrl.TrimEnd('/') + "/ChaXun/ChaXun.aspx?userid="));
				Assert.Equal("done", Result(client, "loadBusiness@BusinessCenter.html", "1", "0", ""));

				// The new business takes the company's next number.
				long next = Convert.ToInt64(Server("SELECT MAX(M0102) FROM M01 WHERE M0101 = 'C0001'")) + 1;
				int mark = client.Trace.Length;
				client.Call("btnAdd_Click@BusinessCenter.html");
				Assert.True(client.WaitFor("html-company-AddBusiness.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad@AddBusiness.html"));
				Assert.Equal("done", Result(client, "btnAdd_Click@AddBusiness.html", "C9999", "", "2", "2024-03-05", "向美国出口绿茶"));
				Assert.True(client.WaitFor("script SetM0104('找不到该公司！',1)", 30, mark));
				Assert.Equal("done", Result(client, "btnAdd_Click@AddBusiness.html", "C0101", "", "2", "2024-03-05", "向美国出口绿茶"));
				// The dialog closes, the list's page loads again and shows the new business.
				Assert.True(client.WaitFor("html-company-BusinessCenter.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad@BusinessCenter.html"));
				Assert.True(Showing(next + " C0101 ABC Trading Inc. 出口 0 2024-03-05 进入"));
				Assert.Equal("向美国出口绿茶", LocalValue(client, "SELECT M0113 FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", next));
				// The partner's side of it, and the mail that opens it in the partner's inbox.
				Assert.Equal(1L, Server("SELECT M0107 FROM M01 WHERE M0101 = 'C0101' AND M0102 = ? AND M0103 = 'C0001'", next));
				Assert.Equal(0L, Server("SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0203 = ? AND C0213 = '向美国出口绿茶'", next));

				mark = client.Trace.Length;
				client.Call("btnDelete_Click@BusinessCenter.html", "C0001", next.ToString());
				AnswerYes(client);
				Assert.True(client.WaitFor("result btnDelete_Click done", 30, mark));
				Assert.True(Until(() => Convert.ToInt32(LocalValue(client, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", next)) == 0));
				Assert.True(Showing("\"业务编号 对方编号 对方名称 进出口 阶段 建立日期 第1页，共0页\""));

				// The page's menu goes to the main window's other screens.
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "MenuItemSelect@BusinessCenter.html", "switch_home"));
				Assert.Contains("html-home-html.html", client.Trace.Substring(mark));
			}
		}

		[Fact]
		public void TheBusinessCentreRefusesABusinessWithoutTypeOrWithItselfAndDeletingASignedOne()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				Result(client, "MenuItemSelect", "switch_business");
				Assert.Equal("done", Result(client, "OnLoad@BusinessCenter.html"));
				int mark = client.Trace.Length;
				client.Call("btnAdd_Click@BusinessCenter.html");
				Assert.True(client.WaitFor("html-company-AddBusiness.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad@AddBusiness.html"));
				Refused(client, "请选择业务类型（进口或出口）。", "btnAdd_Click@AddBusiness.html", "C0101", "", "0", "2024-03-05", "向美国出口绿茶");
				// The company's own login name is refused before anything is sent.
				Refused(client, "不能与本公司建立业务。", "btnAdd_Click@AddBusiness.html", "company", "", "2", "2024-03-05", "向美国出口绿茶");
				Assert.DoesNotContain("C0001 33283", sim.Log.ToArray());
				Assert.Equal("done", Result(client, "btnCancel_Click@AddBusiness.html"));
				Assert.True(client.WaitFor("result btnAdd_Click done", 30, client.Trace.LastIndexOf("result btnCancel_Click")));

				// Business 1's contract is signed (stage 5): the server refuses to delete it.
				mark = client.Trace.Length;
				client.Call("btnDelete_Click@BusinessCenter.html", "C0001", "1");
				AnswerYes(client);
				Prompt(client, mark, "该业务已签订合同，不能删除。");
				Assert.Equal(1L, LocalValue(client, "SELECT COUNT(*) FROM M01 WHERE M0101 = 'C0001' AND M0102 = 1"));
			}
		}

		[Fact]
		public void TheBusinessWindowShowsItsBusinessOnTheFirstAndProgressPagesAndOpensEachPage()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", Result(client, "OnLoad@BusinessManager_Main.html"));
				Assert.True(Showing("业务编号 1 对方 C0101 ABC Trading Inc. 进出口 出口 阶段 5 报检 建立日期 2024-03-01 业务说明 向美国出口纯棉T恤 " +
					"单据编号 单据 日期 状态 MY2024001 合同 2024-03-01 已发送 YS2024001 进出口预算表 2024-03-01 可修改"));

				string[,] pages = { { "1", "html-company-sms.html" }, { "2", "html-company-chukouyusuan.html" }, { "3", "html-company-HeTongManager.html" },
					{ "4", "html-DocManager.html" }, { "5", "html-company-YeWuJinDu.html" } };
				for (int i = 0; i < pages.GetLength(0); i++)
				{
					int mark = client.Trace.Length;
					Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", pages[i, 0]));
					Assert.Contains(pages[i, 1], client.Trace.Substring(mark));
					Assert.Contains("script setSelectButtonOfPageNum('" + pages[i, 0] + "')", client.Trace.Substring(mark));
				}
				// The progress: A15's steps for the business's settlement and term, done as M0108 says, the
				// current one its stage; its record's time (R01).
				Assert.Equal("done", Result(client, "OnLoad@YeWuJinDu.html"));
				Assert.True(Showing("业务 1 ABC Trading Inc.，当前阶段 5，最近记录 2024-03-01 09:00:00 步骤 名称 完成 1 业务磋商中 已完成 "));
				Assert.True(Showing(" 5 报检（当前） 已完成 6 业务执行中 未完成 "));
			}
		}

		[Fact]
		public void AMailSavedThenSentIsInThePartnersInboxWhereItIsReadAndDeleted()
		{
			// Each side numbers its mails: the draft and the partner's copy take the next numbers.
			long draft = Convert.ToInt64(Server("SELECT MAX(C0202) FROM C02 WHERE C0201 = 'C0001'")) + 1;
			long copy = Convert.ToInt64(Server("SELECT MAX(C0202) FROM C02 WHERE C0201 = 'C0101'")) + 1;
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", "1"));
				Assert.Equal("done", Result(client, "OnLoad@html-company-sms.html"));
				Assert.True(Showing("状态 标题 发件人 收件人 时间 已读 发盘 李明 ABC Trading Inc. 2024-03-01 10:40 删除"));
				Assert.Equal("done", Result(client, "ChangeTabPage@html-company-sms.html", "2", ""));
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Save@html-company-sms.html", "装运安排", "1", "99", "货物将于三月底装运。", "saved"));
				Prompt(client, mark, "邮件已发送。");
				Assert.Equal(2L, LocalValue(client, "SELECT C0215 FROM C02 WHERE C0201 = 'C0001' AND C0202 = ? AND C0212 = '装运安排'", draft));
				Assert.Equal("done", Result(client, "UpdateMailList@html-company-sms.html", "3"));
				Assert.True(Showing("\"状态 标题 发件人 收件人 时间 草稿 装运安排 上海明远进出口有限公司 ABC Trading Inc. "));

				// The draft, shown again in the editor, is sent.
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Send@html-company-sms.html", "装运安排", "1", "99", "货物将于三月底装运，请备妥信用证。", "sent"));
				Prompt(client, mark, "邮件已发送。");
				Assert.Equal(3L, LocalValue(client, "SELECT C0215 FROM C02 WHERE C0201 = 'C0001' AND C0202 = ?", draft));
			}

			using (ClientProcess partner = LogIn("partner", "partner1"))
			{
				OpenBusiness(partner, "C0101", "1", "1");
				Assert.Equal("done", Result(partner, "ChangePage@BusinessManagerMenu.htm", "1"));
				// The newest mail is shown first; unread, it is marked read on the server and here.
				Assert.Equal("done", Result(partner, "OnLoad@html-company-sms.html"));
				Assert.True(Showing("标题 装运安排 发件人 上海明远进出口有限公司 收件人 ABC Trading Inc."));
				Assert.True(Showing("货物将于三月底装运，请备妥信用证。"));
				Assert.True(Logged("C0101 34583"));
				Assert.True(Until(() => Convert.ToInt32(LocalValue(partner, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy)) == 1));
				Assert.Equal(1L, Server("SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy));

				int mark = partner.Trace.Length;
				Assert.Equal("done", Result(partner, "DeleteMail@html-company-sms.html", copy.ToString()));
				Prompt(partner, mark, "邮件已发送。");
				Assert.Equal(1L, LocalValue(partner, "SELECT C0228 FROM C02 WHERE C0201 = 'C0101' AND C0202 = ?", copy));
				Assert.True(Until(() => Regex.IsMatch(X("-root -tree"), "\"状态 标题 发件人 收件人 时间 [^\"]*已读 发盘 [^\"]*\"")));
			}
		}

		[Fact]
		public void AMailWithoutTitleAndAnOfferOnceTheContractIsSignedAreRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", "1"));
				Assert.Equal("done", Result(client, "OnLoad@html-company-sms.html"));
				Assert.Equal("done", Result(client, "ChangeTabPage@html-company-sms.html", "2", ""));
				Refused(client, "函电标题为空，无法保存/发送！", "Save@html-company-sms.html", " ", "1", "99", "货物将于三月底装运。", "saved");
				// An offer (C0216 2) after the contract of business 1 is signed (stage 5).
				Refused(client, "合同已签订，不能再发送询盘、发盘或还盘函电。", "Send@html-company-sms.html", "新报价", "1", "2", "每件5.00美元。", "sent");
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
				Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", "2"));
				Assert.Equal("done", Result(client, "OnLoad@jinkouyusuan.html"));
				// The user types the figures into the import budget's boxes.
				Set(client, "jinkouyusuan.html", "M0205", "EUR", "M0207", "7.8", "M0238", "12000");
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Save@jinkouyusuan.html", "saved"));
				Prompt(client, mark, "预算表保存成功。");
				Assert.Equal(12000.0, LocalValue(client, "SELECT M0238 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));

				Assert.Equal("done", Result(client, "OpenDoc@jinkouyusuan.html", "M02"));
				Assert.Contains(http.BaseUrl + "baike/M02.html", Opened(client));

				// Back on the page, the figures fill its boxes again: saved once more untouched, they stay.
				Assert.Equal("done", Result(client, "ChangePage@jinkouyusuan.html", "5"));
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", "2"));
				Assert.Equal("done", Result(client, "OnLoad@jinkouyusuan.html"));
				Assert.Contains("script configSelect('EUR')", client.Trace.Substring(mark));
				string saved = Convert.ToString(Server("SELECT M0203 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "Save@jinkouyusuan.html", "saved"));
				Prompt(client, mark, "预算表保存成功。");
				Assert.NotEqual(saved, Convert.ToString(Server("SELECT M0203 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2")));
				Assert.Equal(7.8, Server("SELECT M0207 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
				Assert.Equal(12000.0, Server("SELECT M0238 FROM M02 WHERE M0201 = 'C0001' AND M0202 = 2"));
			}
		}

		[Fact]
		public void ABudgetOnceTheContractIsSignedIsRefused()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			{
				OpenBusiness(client, "C0001", "1", "2");
				Assert.Equal("done", Result(client, "ChangePage@BusinessManagerMenu.htm", "2"));
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "OnLoad@chukouyusuan.html"));
				Assert.Contains("script EnablePage('false')", client.Trace.Substring(mark));
				Assert.Contains("script configSelect('USD')", client.Trace.Substring(mark));
				mark = client.Trace.Length;
				Refused(client, "签订合同以后不能修改预算表。", "Save@chukouyusuan.html", "saved");
				Assert.Contains("script saved()", client.Trace.Substring(mark));
				Assert.DoesNotContain("C0001 32854", sim.Log.ToArray());
			}
		}
	}
}

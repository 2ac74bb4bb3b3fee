using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Sydelia.Tests
{
	// The teacher's window (../shared/notes/jobs.md J34): the students' list, a student's documents and scores,
	// the questionnaire and acting as a student, reached as a teacher does: the client started as the
	// launcher starts it, the teacher logged in through the login page, the class's database (the 32819
	// connection string) and the HR site's pages from the stand-in servers (stubs/Server/SimTeacher.cs).
	// Calls meant for a dialog's page name it ("Method@address"), as the window under it declares the
	// same methods. Needs an X display.
	public class TeacherTests : StandInServers
	{
		/// <summary>The text of the page that the browser got from the address (its start), once it has come.</summary>
		static string Page(ClientProcess client, string address, int from = 0)
		{
			Assert.True(client.WaitFor("page " + address, 60, from));
			return Regex.Match(client.Trace.Substring(from), "page " + Regex.Escape(address) + ".*").Value;
		}

		[Fact]
		public void TheTeacherSeesTheStudentsOfTheClassFromTheServersRows()
		{
			Server("INSERT INTO A04 (A0401, A0402, A0418, A0438, A0439, A0440, A0447) VALUES (?, 2, ?, ?, ?, ?, ?)",
				"C0003", "C0003", "广州海天贸易有限公司", "陈静", "2024-03-01 09:00:00", "70,60,50,40");
			using (ClientProcess client = Start())
			{
				LogInTeacher(client);
				// 34309 -> 32818 -> 32819 gives the class's database; the list page's query is encoded (nothing of it plain).
				Assert.True(sim.Log.Contains("T0001 32818"));
				Assert.Matches(@"navigate http://127\.0\.0\.1:\d+/hr/Admin/UserListOfTeacher\.aspx\?A0113=[0-9A-F]{16}&databasename=[0-9A-F]{16}&UserFlag=[0-9A-F]{16}\n", client.Trace);
				string list = Page(client, http.BaseUrl + "hr/Admin/UserListOfTeacher.aspx?");
				Assert.Contains("<td>C0001</td><td>李明</td><td>上海明远进出口有限公司</td><td>85,70,60,90</td><td>" + Server("SELECT COUNT(*) FROM M00 WHERE M0001 = 'C0001'") + "</td>", list);
				Assert.Contains("window.external.onClickZaiXian('C0101','C0101')", list);
				Assert.Contains("<td>C0003</td><td>陈静</td><td>广州海天贸易有限公司</td>", list);
				Assert.Contains("window.external.onClickDst('C0003')", list);
				Assert.Contains("window.external.onClickDiaoCha('7')", list);
				// The window's keep-alive goes on the main session as the company's does.
				Assert.True(Logged("T0001 34448"));
			}
		}

		[Fact]
		public void AStudentsDocumentsAreListedAndOneOpensInTheViewerWithItsSealsAndItsCheck()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client);
				client.Call("onClickDst", "C0001");
				Assert.True(client.WaitFor("html-Teacher-dstDocList.html"));
				// The businesses whose M0110 is set (both), read from the class's database.
				Assert.Equal("done", Result(client, "OnLoad@dstDocList"));
				Assert.True(Showing("\"请选择业务 1 MY2024001 ABC Trading Inc.（出口，阶段5） 2 MY2024002 Euro Import GmbH（进口，阶段2）"));
				// No business chosen: the document list stays as it is; then business 1's documents.
				Assert.Equal("done", Result(client, "onselChange", ""));
				Assert.False(X("-root -tree").Contains("INV2024001"));
				Assert.Equal("done", Result(client, "onselChange", "1"));
				Assert.True(Showing("\"序号 单据编号 单据类型 状态 1 MY2024001 7 已发送 查看 2 YS2024001 2 未发送 查看 3 INV2024001 19 未发送 查看 4 PL2024001 21 未发送 查看 5 BL2024001 1 未发送 查看\""));
				// Document "0" opens no viewer.
				int mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "UpdateDoc", "0", "", "7", "0"));
				Assert.DoesNotContain("navigate", client.Trace.Substring(mark));

				// The contract, sent: its page and the two parties' seals, drawn from M0023 and M0024.
				Assert.Equal("done", Result(client, "UpdateDoc", "1", "MY2024001", "7", "0"));
				Assert.Contains("Sydelia.UIResource.Certificate.dll/M07.html", client.Trace.Substring(mark));
				Assert.Equal("done", Result(client, "pageload@M07"));
				string seals = @"AlphaImageLoader\(src='([^']+)',sizingMethod='image'\)";
				Assert.True(Until(() => Regex.Matches(X("-root -tree"), seals).Count == 2, 20));
				Match seal = Regex.Match(X("-root -tree"), seals);
				Assert.True(File.Exists(seal.Groups[1].Value) && new FileInfo(seal.Groups[1].Value).Length > 0);

				// The invoice, not sent: the check (the student's M00 check) lists what is wrong, and hides it again.
				mark = client.Trace.Length;
				Assert.Equal("done", Result(client, "UpdateDoc", "3", "INV2024001", "19", "1"));
				Assert.Equal("done", Result(client, "pageload@M19"));
				Assert.True(Until(() => Shown("商业发票")));
				Click(client, "检查");
				Assert.True(client.WaitFor("script showBall_tea()", 20, mark));
				Assert.True(Showing("<r><i><type>error</type>"));
				Click(client, "取消检查");
				Assert.True(client.WaitFor("script hideBall()", 20, mark));
			}
		}

		[Fact]
		public void ADocumentThatIsNotInTheClassesDatabaseIsRefused()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client);
				client.Call("onClickDst", "C0001");
				Assert.True(client.WaitFor("html-Teacher-dstDocList.html"));
				Refused(client, "无此单据记录！", "UpdateDoc", "99", "INV2024099", "19", "1");
				Assert.False(Shown("商业发票"));
			}
		}

		[Fact]
		public void TheQuestionnaireAndAStudentsScoresOpenForTheChosenStudent()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client);
				int mark = client.Trace.Length;
				client.Call("onClickDiaoCha", "7");
				// Its own sub-session asks for the connection string; the page is on the host that the reply names.
				Assert.True(Until(() => sim.Log.LastIndexOf("T0001 32818") > sim.Log.IndexOf("T0001 32818")));
				string survey = Page(client, http.BaseUrl + "Teacher/WenJuan.aspx?", mark);
				Assert.Matches(@"WenJuan\.aspx\?A0113=[0-9A-F]{16}&databasename=[0-9A-F]{16}&UserFlag=[0-9A-F]{16}&y0101=7 ", survey);
				Assert.Contains("调查问卷 7 实训满意度调查", survey);
				Assert.Contains("<td>C0101</td><td>John Smith</td><td>ABC Trading Inc.</td><td>否</td>", survey);

				// The questionnaire page's onClickDsc: the student's score window, with the summary page.
				mark = client.Trace.Length;
				client.Call("onClickDsc@WenJuan", "C0101");
				Assert.True(Until(() => Shown("C0101")));
				string summary = Page(client, http.BaseUrl + "hr/Doc/Summary.aspx?UserId=", mark);
				Assert.Matches(@"Summary\.aspx\?UserId=[0-9A-F]{16} ", summary);
				Assert.Contains("<td>C0101</td><td>ABC Trading Inc.</td><td>80,75,70,85</td>", summary);
			}
		}

		[Fact]
		public void TheTeacherActsAsAStudentAndSeesThatCompanysInformation()
		{
			using (ClientProcess client = Start())
			{
				LogInTeacher(client);
				Assert.Equal("done", Result(client, "onClickZaiXian", "C0101", "C0101"));
				Assert.True(client.WaitFor("html-company-CompanyInfo.html"));
				Assert.Equal("done", Result(client, "OnLoad@html-company-CompanyInfo"));
				Assert.True(Showing("ABC Trading Inc."));
				Assert.True(Showing("350 FIFTH AVENUE, NEW YORK, NY, USA"));
			}
		}

		[Fact]
		public void ATeacherWithoutAClassIsToldSoAndTheClientEnds()
		{
			sim.Accounts.Find("user", "teacher").RemoveAttribute("conn");
			using (ClientProcess client = Start())
			{
				client.Call("StartLogin", "teacher", "teacher1", "0", "");
				Assert.True(client.WaitFor("html-SimMessage.html", 90));
				int mark = client.Trace.Length;
				Prompt(client, 0, "您的账户还没有班级，不能查看学生。");
				// The client then ends with its own message.
				Assert.Contains("由于网络原因您的操作没有成功，请检查您的网络环境后登录系统重新操作!", Alert(client, mark));
				Assert.True(client.Process.WaitForExit(30000));
				Assert.DoesNotContain("UserListOfTeacher.aspx", client.Trace);
			}
		}
	}
}

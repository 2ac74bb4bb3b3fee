using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Sydelia.Tests
{
	// The chat room, the message centre, the voice and camera windows that the server's pushes open,
	// and arbitration, reached as a user does: the client started as the launcher starts it, the
	// company logged in through the login page, the toolbar's choices; the stand-in servers
	// (stubs/Server, SimCommunication.cs, AudioServer.cs) answer. Needs an X display.
	public class CommunicationTests : StandInServers
	{
		[Fact]
		public void TwoCompaniesInTheChatRoomSeeEachOthersLinesAndWhoLeaves()
		{
			using (ClientProcess company = LogIn("company", "company1"))
			using (ClientProcess partner = LogIn("partner", "partner1"))
			{
				foreach (ClientProcess client in new[] { company, partner })
				{
					Assert.Equal("done", Result(client, "MenuItemSelect", "chatroom"));
					Assert.True(client.WaitFor("html-chatroom-index.html"));
					Assert.Equal("done", Result(client, "OnLoad"));
					Assert.Contains("script showChatRoomUI()", client.Trace);
					// Each chat session confirms it is in the room with its heartbeat (every 3 s): the company's
					// first, then the partner comes.
					if (client == company) Assert.True(Logged("chat C0001 in the room, 1 in all"));
				}
				Assert.True(Logged("chat C0101 in the room, 2 in all"));
				// Both are in the online list, in the order they came.
				Assert.True(Until(() => Regex.IsMatch(company.Trace, @"script insertChater\('(C0001:上海明远进出口有限公司;C0101:ABC Trading Inc\.|C0101:ABC Trading Inc\.;C0001:上海明远进出口有限公司)','1'\)")));

				int mark = partner.Trace.Length;
				Assert.Equal("done", Result(company, "SendChatInfo", "你好，ABC"));
				// The line is shown at once in the sender's window, and in the other's when it polls.
				Assert.True(partner.WaitFor("script insertChatInfo('上海明远进出口有限公司','", 30, mark));
				Assert.True(Until(() => Regex.Matches(X("-root -tree"), "你好，ABC display:none").Count == 2));

				// An empty line is sent too, and shown as an empty line.
				mark = partner.Trace.Length;
				Assert.Equal("done", Result(company, "SendChatInfo", ""));
				Assert.True(partner.WaitFor("script insertChatInfo('上海明远进出口有限公司','", 30, mark));

				// A line back, in the colour chosen.
				mark = company.Trace.Length;
				Assert.Equal("done", Result(partner, "SetFontColor", "#FF0000"));
				Assert.Equal("done", Result(partner, "SendChatInfo", "Hello"));
				Assert.True(company.WaitFor("script insertChatInfo('ABC Trading Inc.','", 30, mark));
				Assert.Contains("','#FF0000')", company.Trace.Substring(mark));

				// The partner's program ends: the company's room is told who left.
				partner.Process.Kill();
				Assert.True(company.WaitFor("script deleteChater('C0101')", 30, mark));
			}
		}

		[Fact]
		public void TheMessageCentreListsByTypeAndPageAndAReadMessageOpensItsSurvey()
		{
			using (ClientProcess client = LogIn("partner", "partner1"))
			{
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect", "message");
				Assert.True(client.WaitFor("html-main-MessageList.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad"));
				// 18 unread system messages, 16 a page, newest first.
				Assert.True(Showing("系统信息 第1页，共2页"));
				Assert.Contains("118 期中成绩公布 系统", X("-root -tree"));
				Assert.Equal("done", Result(client, "PageChange", "2"));
				Assert.True(Showing("第2页，共2页"));
				Assert.Contains("102 公司注册提醒 系统", X("-root -tree"));

				Assert.Equal("done", Result(client, "MessageTypeChange", "1", "YN"));
				Assert.True(Showing("119 实训满意度调查 教师"));

				// Reading it: the server marks it read, the sync of C02 comes later; the client marks its own row.
				int before = client.Trace.Length;
				client.Call("ReadMessageInfo", "119");
				Assert.True(client.WaitFor("html-main-MessageInfo.html", 30, before));
				Assert.Equal(1L, Convert.ToInt64(Server("SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = 119")));
				Assert.True(Until(() => Convert.ToInt64(LocalValue(client, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = 119")) == 1));
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Showing("实训满意度调查 发信人：教师"));
				Assert.Equal("done", Result(client, "StartSurvey", "7"));
				Assert.Matches(Regex.Escape(http.BaseUrl) + "ask/Survey.aspx\\?id=[^\\s]+", Opened(client));
			}
		}

		[Fact]
		public void AStartRecordPushRecordsAndUploadsAndATakeAPhotoPushUploadsAPicture()
		{
			// The microphone hears a tone (the DirectX stand-in): the recording counts down only while it hears sound.
			Environment.SetEnvironmentVariable("DIRECTX_STANDIN_LEVEL", "30");
			try
			{
				using (ClientProcess client = LogIn("company", "company1"))
				{
					// Int0 1: the camera must be open; String0 the text to read, String1 the tip without a camera.
					sim.Control("push/36864/Int0=1/String0=我是上海明远进出口有限公司的李明。/String1=请先打开视频。");
					Assert.True(Until(() => Shown("声音采集")));
					Assert.True(Until(() => Shown("请先打开视频。")));
					Click(client, "打开视频");
					Assert.True(Until(() => Shown("视频组件启动成功！请开始录音。")));
					Click(client, "开始录音");
					// The question "现在将对您的身份进行验证…": Return answers it with its default button, Yes.
					Assert.True(Until(() => Regex.Matches(X("-root -tree"), "\"声音采集\"").Count == 2));
					AnswerYes(client, "声音采集");
					Assert.True(Until(() => Shown("正在录音")));
					Assert.True(Until(() => sim.Media.ContainsKey("C0001-voice.wav"), 60));
					// 20 seconds of 8 kHz 16-bit sound, and the photos at the start and the end, one above the other.
					byte[] voice = (byte[])sim.Media["C0001-voice.wav"];
					Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(voice, 0, 4));
					Assert.InRange(voice.Length, 44 + 19 * 16000, 44 + 25 * 16000);
					using (Bitmap photos = new Bitmap(new MemoryStream((byte[])sim.Media["C0001-video.jpg"])))
					{
						Assert.Equal(new Size(320, 480), photos.Size);
						Assert.InRange(photos.GetPixel(160, 400).G, 0xB0, 0xD0);
					}
					Assert.True(Until(() => !Shown("声音采集")));

					sim.Control("push/36867");
					Assert.True(Until(() => Shown("视频组件启动成功！")));
					Click(client, "拍照");
					Assert.True(Until(() => Shown("上传照片成功，请关闭窗口。")));
					using (Bitmap photo = new Bitmap(new MemoryStream((byte[])sim.Media["C0001-photo.bmp"])))
					{
						Assert.Equal(new Size(640, 480), photo.Size);
						Assert.Equal(Color.FromArgb(0xC0, 0xC0, 0xC0), photo.GetPixel(320, 240));
					}
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("DIRECTX_STANDIN_LEVEL", null);
			}
		}

		[Fact]
		public void AnArbitrationRequestIsConfirmedAndASecondOneRefused()
		{
			long ledger = Convert.ToInt64(Server("SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'"));
			using (ClientProcess client = LogIn("company", "company1"))
			{
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect", "arbitration");
				Assert.True(client.WaitFor("page " + http.BaseUrl + "ChaXun/Arbitration.aspx?databasename=", 30, mark));
				Assert.Contains("仲裁申请", client.Trace.Substring(mark));
				client.Call("isOK", "1");
				Prompt(client, mark, "仲裁请求提交成功！");
				Assert.True(client.WaitFor("result MenuItemSelect done", 30, mark));
				// The fee is paid from the company's RMB account, and the tables are synced before the prompt.
				Assert.Equal(1000000 - 1000.0, Convert.ToDouble(LocalValue(client, "SELECT A0804 FROM A08 WHERE A0801 = 'C0001' AND A0803 = 'RMB'")));
				Assert.Equal("仲裁申请已受理", LocalValue(client, "SELECT C0212 FROM C02 WHERE C0201 = 'C0001' AND C0203 = 1 AND C0208 = 2"));
				Assert.Equal(ledger + 1, Convert.ToInt64(LocalValue(client, "SELECT COUNT(*) FROM A09 WHERE A0901 = 'C0001'")));
				// The other party is told.
				Assert.Equal(1L, Convert.ToInt64(Server("SELECT COUNT(*) FROM C02 WHERE C0201 = 'C0101' AND C0212 = '仲裁通知'")));

				// The server refuses a second request for the same business: its text is shown.
				mark = client.Trace.Length;
				client.Call("MenuItemSelect", "arbitration");
				Assert.True(client.WaitFor("page " + http.BaseUrl + "ChaXun/Arbitration.aspx", 30, mark));
				client.Call("isOK", "1");
				Prompt(client, mark, "这笔业务已申请过仲裁，请等待仲裁结果。");
				Assert.True(client.WaitFor("result MenuItemSelect done", 30, mark));
			}
		}

		[Fact]
		public void TheMessageCentreFiltersByTypeAndReadStateAndShowsTheServersRefusal()
		{
			using (ClientProcess client = LogIn("partner", "partner1"))
			{
				int mark = client.Trace.Length;
				client.Call("MenuItemSelect", "message");
				Assert.True(client.WaitFor("html-main-MessageList.html", 30, mark));
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Showing("系统信息 第1页，共2页"));

				// The other messages (neither system messages nor questionnaires): the unread mail.
				Assert.Equal("done", Result(client, "MessageTypeChange", "2", "YN"));
				Assert.True(Showing("其他信息 第1页，共1页"));
				Assert.Contains("\"120 报价确认 上海明远进出口有限公司 ", X("-root -tree"));
				// No system message has been read yet.
				Assert.Equal("done", Result(client, "MessageTypeChange", "0", "NY"));
				Assert.True(Showing("系统信息 第0页，共0页"));
				Assert.Equal("done", Result(client, "MessageTypeChange", "0", "YN"));
				Assert.True(Showing("\"118 期中成绩公布 "));

				// A message that the server no longer has: its refusal is shown, the message stays unread.
				Server("UPDATE C02 SET C0228 = 1 WHERE C0201 = 'C0101' AND C0202 = 117");
				Refused(client, "该信息不存在。", "ReadMessageInfo", "117");
				Assert.Equal(0L, Convert.ToInt64(LocalValue(client, "SELECT C0215 FROM C02 WHERE C0201 = 'C0101' AND C0202 = 117")));

				// A message read leaves the list of unread ones, and opens.
				mark = client.Trace.Length;
				client.Call("ReadMessageInfo", "118");
				Assert.True(client.WaitFor("html-main-MessageInfo.html", 30, mark));
				Assert.True(Showing("\"117 实训进度通报 "));
				Assert.DoesNotContain("\"118 期中成绩公布 ", X("-root -tree"));
				Assert.Equal("done", Result(client, "OnLoad"));
				Assert.True(Showing("期中成绩公布：请登录后查看详细说明。"));
			}
		}

		[Fact]
		public void TheRecordingWaitsForTheCameraWhenItIsNeededAndCountsDownOnlyWhileItHearsSound()
		{
			Environment.SetEnvironmentVariable("DIRECTX_STANDIN_LEVEL", null);
			using (ClientProcess client = LogIn("company", "company1"))
			{
				sim.Control("push/36864/Int0=1/String0=请朗读。/String1=请先打开视频。");
				Assert.True(Until(() => Shown("请先打开视频。")));
				// The record button stays disabled until the camera is open: no question comes.
				Click(client, "开始录音");
				Thread.Sleep(2000);
				Assert.Single(Regex.Matches(X("-root -tree"), "\"声音采集\"").Cast<Match>());
				Click(client, "打开视频");
				Assert.True(Until(() => Shown("视频组件启动成功！请开始录音。")));
				Click(client, "开始录音");
				Assert.True(Until(() => Regex.Matches(X("-root -tree"), "\"声音采集\"").Count == 2));
				AnswerYes(client, "声音采集");
				Assert.True(Until(() => Shown("正在录音")));
				// The DirectX stand-in hears silence: the 20 seconds do not run, nothing is sent.
				Thread.Sleep(4000);
				Assert.True(Shown("20"));
				Assert.Empty(sim.Media.Keys.Cast<string>());
			}
		}
	}
}

using System.Text.RegularExpressions;
using Xunit;

namespace Sydelia.Tests
{
	// The data sync after a company login (Common/SyncDatabase.cs, Main/SyncDataForm.cs) against the
	// stand-in simulation server's rows (stubs/Server/SyncData.cs, syncdata.sql), started here; the
	// client run as its users run it (ClientProcess). Needs an X display.
	public class SyncTests : StandInServers
	{
		static readonly string[] Tables = { "A04", "A08", "A09", "A10", "A11", "M00", "M01", "M02", "C02", "B04", "R01", "B11", "B02" };

		// How many of the server's rows of the table the sync gives the company C0001 (SyncData.cs).
		object Synced(string table)
		{
			return Server("SELECT COUNT(*) FROM " + table + " WHERE " + (table == "A04" ? "A0401 = 'C0001' OR A0402 > 2" : table[0] == 'B' ? "1 = 1" : table + "01 = 'C0001'"));
		}

		[Fact]
		public void ACompanyLoginSyncsTheTablesThenOpensTheMainWindowAndTheNextLoginTakesOnlyNewerRows()
		{
			using (ClientProcess first = LogIn("company", "company1"))
			{
				// The login window (the page panel's address label is a window of it) has gone.
				string login = Regex.Match(first.Trace, @"navigate (\S*html-login\.html)").Groups[1].Value;
				Assert.True(Until(() => !Shown(login)));
				foreach (string table in Tables)
					Assert.Equal(Synced(table), LocalValue(first, "SELECT COUNT(*) FROM " + table));
				Assert.Equal("上海明远进出口有限公司", LocalValue(first, "SELECT A0438 FROM A04 WHERE A0401 = ?", "C0001"));
				first.Process.Kill();
				first.Process.WaitForExit();

				// A new mail, and a change to the company that keeps its sync time: only the mail is newer.
				// A deleted document: the client's documents are replaced.
				Server("INSERT INTO C02 (C0201, C0202, C0203, C0212, C0215, C0220, C0228) VALUES (?, ?, ?, ?, ?, ?, ?)",
					"C0001", 4, 1, "付款通知", 0, "2024-03-04 08:00:00", 0);
				Server("UPDATE A04 SET A0438 = ? WHERE A0401 = ?", "改名公司", "C0001");
				Server("DELETE FROM M00 WHERE M0001 = ? AND M0002 = ?", "C0001", 5);
				using (ClientProcess second = LogIn("company", "company1", first))
				{
					Assert.Equal("付款通知", LocalValue(second, "SELECT C0212 FROM C02 WHERE C0201 = ? AND C0202 = ?", "C0001", 4));
					Assert.Equal(Synced("C02"), LocalValue(second, "SELECT COUNT(*) FROM C02"));
					Assert.Equal("上海明远进出口有限公司", LocalValue(second, "SELECT A0438 FROM A04 WHERE A0401 = ?", "C0001"));
					Assert.Equal(0L, LocalValue(second, "SELECT COUNT(*) FROM M00 WHERE M0002 = 5"));
					Assert.Equal(Synced("M00"), LocalValue(second, "SELECT COUNT(*) FROM M00"));
				}
			}
		}

		[Theory]
		[InlineData("M01", false)]
		[InlineData("B02", true)]
		public void ASyncThatFailsOrGetsNoAnswerEndsTheLoginWithTheClientsMessage(string table, bool mute)
		{
			if (mute)
				sim.Sync.MuteTable = table;
			else
				sim.Sync.FailTable = table;
			using (ClientProcess client = Start())
			{
				client.Call("StartLogin", "company", "company1", "0", "");
				// The sync window waits for the table's answer (60 s at most), then gives up.
				if (mute)
					Assert.True(Until(() => Shown("数据同步")));
				Assert.Contains("由于网络原因您的操作没有成功，请检查您的网络环境后登录系统重新操作!", Alert(client, 0, 90));
				// Closing the message window ends the client.
				Assert.True(client.Process.WaitForExit(20000));
				Assert.DoesNotContain("html-toptoolbar.html", client.Trace);
				Assert.Equal(Synced("A04"), LocalValue(client, "SELECT COUNT(*) FROM A04"));
				Assert.Equal(0L, LocalValue(client, "SELECT COUNT(*) FROM " + table));
				// The client's log (out/Main/Sydelia.Logger.dll.config): ApplicationManager.Exit writes the failure
				// into X02 of the local database, over the Jet stand-in, at the levels that the settings keep.
				Assert.Equal(1L, LocalValue(client, "SELECT COUNT(*) FROM X02 WHERE X0205 = 2 AND X0206 LIKE '%更新数据失败%'"));
				Assert.Equal(0L, LocalValue(client, "SELECT COUNT(*) FROM X02 WHERE X0205 > 4 OR X0205 < 1"));
			}
		}
	}
}

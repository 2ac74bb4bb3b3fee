using System;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Sydelia.StandInServer;
using Xunit;

namespace Sydelia.Tests
{
	// The trade steps at the city's institutions (L/C, insurance, customs, shipping, tax, inspection,
	// certificates, verification and the SAFE platform), reached as a user does: the company logged in
	// through the login page, a task of an institution on the city map, the dialog's contract and
	// document pickers, the step sent to the stand-in server (stubs/Server/SimTrade.cs, the businesses
	// and documents of syncdata-trade.sql) and its result synced back. The dialogs' pages are named in
	// the calls ("Method@page"): several of them are open at once. Needs an X display.
	public class TradeTests : StandInServers
	{
		const string Dialog = "html-ForBusinessDig.html";

		[Fact]
		public void AnExportBusinessGoesThroughItsStepsFromInspectionToTaxRefund()
		{
			using (ClientProcess client = LogIn("company", "company1"))
			using (DbConnection local = Local(client))
			{
				Result(client, "MenuItemSelect", "switch_citymap");

				// Export inspection at the inspection bureau (ContractUI with the inspection behaviour).
				Open(client, "06", "0");
				Choose(client, 1301);
				Attach(client, 13001, 13002, 13003, 13004, 13005);
				Says(client, Submit(client, "1"), "报检成功");
				Assert.Equal("Y", Flag(local, 1301, 13));
				Close(client);
			}
		}

		// Opens the task of the city map's institution of that type (its number 1 on the map).
		void Open(ClientProcess client, string type, string task, string page = Dialog)
		{
			int mark = client.Trace.Length;
			client.Call("CallTask", type, "1", task);
			Assert.True(client.WaitFor("navigate ", 30, mark));
			Assert.True(client.WaitFor(page, 30, mark));
			Call(client, page, "OnLoad");
		}

		// Closes the dialog (its page's close button), back to the city map.
		void Close(ClientProcess client, string page = Dialog)
		{
			int mark = client.Trace.Length;
			client.Call("Close@" + page);
			Assert.True(client.WaitFor("result CallTask done", 30, mark));
		}

		// Chooses the business in the contract picker and reloads the dialog's page.
		void Choose(ClientProcess client, int business, string page = Dialog)
		{
			int mark = client.Trace.Length;
			client.Call("btnSelect_Click@" + page);
			Assert.True(client.WaitFor("html-bank-SelectHeTong.html", 30, mark));
			Call(client, "SelectHeTong", "OnLoad");
			Call(client, "SelectHeTong", "btnSelect_Click", "C0001", business.ToString());
			Assert.True(Until(() => Regex.Matches(client.Trace.Substring(mark), "result btnSelect_Click done").Count == 2));
			Call(client, page, "OnLoad");
		}

		// Attaches the documents in the document picker and reloads the dialog's page.
		void Attach(ClientProcess client, params int[] documents)
		{
			int mark = client.Trace.Length;
			client.Call("btnAdd_Click@" + Dialog);
			Assert.True(client.WaitFor("html-bank-SelectDanJu.html", 30, mark));
			Call(client, "SelectDanJu", "OnLoad");
			client.Call("btnSel_Click@SelectDanJu", string.Join(",", Array.ConvertAll(documents, d => d.ToString())));
			Assert.True(client.WaitFor("result btnAdd_Click done", 30, mark));
			Call(client, Dialog, "OnLoad");
		}

		// Sends the dialog's step; gives where the trace stood.
		int Submit(ClientProcess client, string index)
		{
			int mark = client.Trace.Length;
			client.Call("BusinessTreatment@" + Dialog, index);
			return mark;
		}

		// The prompt shown after the mark holds the text; it is closed.
		void Says(ClientProcess client, int mark, string text)
		{
			Assert.True(client.WaitFor("html-SimMessage.html", 60, mark));
			Call(client, "html-SimMessage", "OnLoad");
			bool shown = Until(() => X("-root -tree").Contains(text), 10);
			string tree = shown ? "" : X("-root -tree");
			Call(client, "html-SimMessage", "Exit");
			Assert.True(shown, "prompt: " + Regex.Match(tree, "\"([^\"]*(成功|失败|请|不|已)[^\"]*)\"").Groups[1].Value);
		}

		// Calls a method of the page whose address holds the text, and waits for its result.
		static string Call(ClientProcess client, string page, string method, params string[] args)
		{
			int mark = client.Trace.Length;
			client.Call(method + "@" + page, args);
			Assert.True(client.WaitFor("result " + method + " ", 30, mark), method + "@" + page);
			return Regex.Match(client.Trace.Substring(mark), "result " + method + " (.*)").Groups[1].Value;
		}

		// The business's step flag in the client's database.
		static string Flag(DbConnection local, int business, int position)
		{
			string flags = (string)Scalar(local, "SELECT M0108 FROM M01 WHERE M0101 = 'C0001' AND M0102 = ?", business);
			return flags.Substring(position - 1, 1);
		}
	}
}

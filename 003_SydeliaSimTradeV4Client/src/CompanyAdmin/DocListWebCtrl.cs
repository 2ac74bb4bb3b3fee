/*
 * Hosts a browser page that lists a user's M00 documents and deletes them through a server
 * session. refWeb picks an XSLT template and writes the result into the page. DelDoc stores the
 * chosen document, disables the browser and starts the session. The session's start sends an
 * online request, and a successful online reply sends the delete-audit request. The delete reply
 * either resyncs the M00 table or shows the server's message, then closes the session and
 * re-enables the browser. A successful M00 sync later makes the page run its chk_Click script.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.WebControls;

using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Utility;

using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;

using AxSHDocVw;


namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// Summary description for DocListWebCtrl.
	/// </summary>
	public class DocListWebCtrl : WebContainerControl, ISwitchableControl
	{
		/// <summary>
		/// The two request IDs are sent on the session, and SessionMessageReceivedHandler matches
		/// replies against the two response IDs.
		/// </summary>
		private const int OnlineRequestId = 34309;
		private const int OnlineResponseId = 34310;
		private const int DelAuditRequestId = 33541;
		private const int DelAuditResponseId = 33542;

		private DocClass docclass = new DocClass();
		/// <summary>
		/// selM0001, selM0022 and selShowAll are set only by the four-argument constructor. The
		/// parameterless one leaves them as "", "" and "N", and they are passed to GetM00OfUser on
		/// every refresh.
		/// </summary>
		private string selM0001 = "";
		private string selM0022 = "";
		/// <summary>
		/// Set by DelDoc just before the session starts, and read when the delete-audit request is
		/// built after the online reply.
		/// </summary>
		private string selM0002 = "";
		private string selShowAll = "N";
		/// <summary>
		/// Created in the Load handler, so DelDoc relies on Load having run first.
		/// </summary>
		private ISession session = null;
		private AxWebBrowser axWebBrowser1;
		private System.ComponentModel.Container components = null;
		private BusinessManagerWeb paraForm;

		#region Construction / Destruction

		public DocListWebCtrl()
		{
			this.InitializeComponent();
			this.InitializeWebControl(this, this.axWebBrowser1, "html-DocManager.html");
		}

		public DocListWebCtrl(string tM0001, string tM0022, string sShowAll, BusinessManagerWeb f)
		{
			paraForm = f;
			selM0001 = tM0001;
			selM0022 = tM0022;
			selShowAll = sShowAll;
			this.InitializeComponent();
			this.InitializeWebControl(this, this.axWebBrowser1, "html-DocManager.html");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DocListWebCtrl));
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(560, 392);
			this.axWebBrowser1.TabIndex = 2;
			// 
			// DocListWebCtrl
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "DocListWebCtrl";
			this.Size = new System.Drawing.Size(560, 392);
			this.Load += new System.EventHandler(this.DocListWebCtrl_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Initialize
		private void DocListWebCtrl_Load(object sender, System.EventArgs e)
		{
			// Removes the SyncDatabase subscription when the handle goes, so the shared
			// SyncDatabase instance stops calling into a destroyed control.
			this.HandleDestroyed += new EventHandler(this.HeTongWebCrtl_HandleDestroyed);

			// Each Load creates a new session and wires its handlers, but the session is only
			// started by DelDoc.
			session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			session.Closed += new SessionEventHandler(this.Session_Closed_Async);
			session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
			session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
			session.Started += new SessionEventHandler(this.Session_Started_Async);
		}
		#endregion

		#region Session
		private void Session_Started_Async(object sender, SessionEventArgs e)
		{
			try
			{
				//1.1 online
				CommonMessage msg = new CommonMessage(OnlineRequestId);
				// The online request carries the current account's username and password; an
				// exception here ends the application.
				msg.String0 = ApplicationManager.Instance.Account.Username;
				msg.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(msg);
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_Closed_Async(object sender, SessionEventArgs e)
		{
		}

		private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
		{
			SessionMessageReceivedDelegate SessionMessageReceivedDelegate = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
			// Session events arrive off the UI thread. BeginInvoke queues the handler on the
			// control's thread because it touches the browser and the session.
			this.BeginInvoke(SessionMessageReceivedDelegate, new object[] { e });
		}

		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			CommonMessage req,res;
			try
			{
				res = e.Message as CommonMessage;
				switch (res.Id)
				{
					case OnlineResponseId:
						// Int0 of 0 is treated as success. On success the delete request is sent
						// for the stored document; otherwise the session closes and the browser is
						// re-enabled without any delete.
						if (res.Int0 == 0)
						{
							req = new CommonMessage(DelAuditRequestId);
							req.String0 = this.selM0001;
							req.String1 = this.selM0002;
							this.session.Send(req);
						}
						else
						{
							this.session.Close();
							this.ControlWebBrowser(this.axWebBrowser1, true);
						}
						break;
					case DelAuditResponseId:
						if (res.Int0 == 0)
						{
							// After a successful delete, only the M00 table is resynced. Its
							// result comes back through SyncEventBI, which refreshes the page.
							SyncTablesHelper helper = new SyncTablesHelper();
							helper.Sync(new string[] {"M00"});
						}
						else
						{
							SimMessageWeb.ShowSimMessageWebForm(res.String0,0);
						}
						// Both outcomes close the session and re-enable the browser, undoing what
						// DelDoc disabled.
						this.session.Close();
						this.ControlWebBrowser(this.axWebBrowser1, true);
						break;
				}
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}
		#endregion

		#region Web UI
		/// <summary>
		/// Finds the element by id in the browser's current document and replaces its innerHTML
		/// with the XSLT transform of the given XML.
		/// </summary>
		private void RefHtmlUI(AxWebBrowser axwebbrowser, string elementid,string xsltName ,string xmlstr)
		{
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) axwebbrowser.Document;
			mshtml.IHTMLElement ctrlEle = doc.getElementById(elementid);
			ctrlEle.innerHTML = XsltReader.Transform(xmlstr,xsltName);
		}

		//Onload
		public void OnLoad()
		{
			string xsltName = "html-DocManager.xslt";
			string xmlstr = "<Root></Root>";
			// Renders the page frame from an empty root, fills the list with the "YY" filter, then
			// subscribes to sync results.
			this.RefHtmlUI(this.axWebBrowser1, "content", xsltName, xmlstr);
			//refreshform
			this.refWeb("YY");
			//Trig call sync m00 table and refresh
			SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDatabase_SyncResultEvent);
			SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(this.SyncDatabase_SyncResultEvent);
		}
		//refresh
		public void refWeb(string whrstr)
		{
			System.Data.DataSet data = docclass.GetM00OfUser(selM0001, selM0022, selShowAll, whrstr);
			string xsltName = "html-DocManager-NoDoc.xslt";
			string xmlstr = "<Root></Root>";
			// An empty first table selects the no-document template with an empty root. Otherwise
			// the dataset's XML, with CRLF pairs stripped, goes to the list template.
			if(data.Tables[0].Rows.Count>0)
			{
				xsltName = "html-DocManager-List.xslt";
				xmlstr=data.GetXml().Replace("\r\n","");
			}
			this.RefHtmlUI(this.axWebBrowser1, "DocList",xsltName, xmlstr);
		}
		//update doc
		public void UpdateDoc(string M0002_c, string M0004_c, string M0005_c, string M0011_c)
		{
			// A document id of "0" means nothing is selected, so nothing is opened.
			if (M0002_c != "0")
			{
				PZ_Operation pop = new PZ_Operation();
				pop.ShowM00(selM0001, M0002_c, M0004_c, M0005_c, M0011_c);
			}
		}
		//New doc
		public void NewDoc()
		{
			AddDocWebForm newDoc = new AddDocWebForm(selM0001,selM0022);
			// Opens the add-document dialog modally; the list is not refreshed here.
			newDoc.ShowDialog();
		}
		//Del doc
		public void DelDoc(string M0002_c)
		{
			if(M0002_c != "0")
			{
				// The browser is disabled before the session starts, so no further page input
				// arrives during the online and delete round trip. Starting the session fires
				// Session_Started_Async.
				this.selM0002 = M0002_c;
				this.ControlWebBrowser(this.axWebBrowser1, false);
				this.session.Start();
			}
		}
		#endregion

		#region SyncDatabase's callback methods
		private void SyncDatabase_SyncResultEvent(object sender, SyncDatabaseEventArgs args)
		{
			SyncResultEventHandler SyncResultEventHandler = new SyncResultEventHandler(this.SyncEventBI);
			// Sync results are also marshalled to the UI thread before the page script is touched.
			this.BeginInvoke(SyncResultEventHandler, new object[] { sender, args });
		}

		private void SyncEventBI(object sender, SyncDatabaseEventArgs args)
		{
			try
			{
				// Only a successful M00 sync re-runs the page's chk_Click. Errors here are logged
				// instead of ending the application.
				if (args.TableName == "M00" && args.SyncState == SyncState.Success)
				{
					//call javascript goto page javascript:void(chk_Click());
					mshtml.HTMLDocument doc = (mshtml.HTMLDocument) this.axWebBrowser1.Document;
					mshtml.IHTMLWindow2 win = doc.parentWindow;
					win.execScript("chk_Click()", "javascript");
				}
			}
			catch (Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Error, ex);
			}
		}
		#endregion

		private void HeTongWebCrtl_HandleDestroyed(object sender, EventArgs e)
		{
			SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDatabase_SyncResultEvent);
		}

		#region ISwitchableControl members

		/// <summary>
		/// ISwitchableControl member
		/// </summary>
		public void Activate()
		{
			
		}

		/// <summary>
		/// ISwitchableControl member
		/// </summary>
		public void Deactivate()
		{
			
		}

		#endregion

	}
}

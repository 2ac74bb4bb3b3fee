/*
 * Hosts a browser dialog that lists the documents for the selected M0001/M0022 pair and sends the
 * user's choice to the server. Load shows html-AddDoc.html and creates a session, and OnLoad
 * renders NeedAddDoc's data set through html-AddDoc.xslt into the page's "content" element. Ok
 * disables the page, records the choice and starts the session. The Started handler logs in with
 * message 34309. A 34310 reply with Int0 0 sends the 33544 request, and the 33545 reply syncs
 * table M00, closes the session and re-enables the page. The sessionState flag makes any unplanned
 * close end the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

using Sydelia.SimTradeV4.Client.PingZheng;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;


using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.CheckDocFolder;



using Sydelia.SimTradeV4.Client.Utility;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// New_Doc_WEB 的摘要说明。
	/// </summary>
	public class AddDocWebForm : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Provides the data set that OnLoad transforms into the page.
		/// </summary>
		DocClass docclass = new DocClass();

		/// <summary>
		/// Created in the Load handler but started only by Ok; the reply handlers close it.
		/// </summary>
		ISession session = null;

		/// <summary>
		/// M0001 and M0022 come from the constructor; A1401 and A1402 come from Ok. All four go
		/// into the 33544 request, A1402 after passing through CreatXml.
		/// </summary>
		string selM0001 = "";
		string selM0022 = "";
		string selA1401 = "";
		string selA1402 = "";
		/// <summary>
		/// False while a request is in flight. Each handler sets it back to true before it closes
		/// the session, so that Session_Closed_Async treats only other closes as failures.
		/// </summary>
		bool sessionState = true;


		/// <summary>
		/// Leaves every selection as an empty string.
		/// </summary>
		public AddDocWebForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

		}

		public AddDocWebForm(string tM0001, string tM0022)
		{
			selM0001 = tM0001;
			selM0022 = tM0022;

			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

		}

		/// <summary>
		/// 清理所有正在使用的资源。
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(AddDocWebForm));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(Resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(910, 470);
            this.axWebBrowser1.TabIndex = 3;
            // 
            // AddDocWebForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(910, 470);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDocWebForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string language = ApplicationManager.Instance.CommonSettings.UILanguage;

            if (language == "Default")
            {
                this.Text = "添加单据";
            }
            else
            {
                this.Text = "Add documents";
            }
            this.Load += new System.EventHandler(this.AddDocWebForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		#region Event Handler

		private void Session_Started_Async(object sender, SessionEventArgs e)
		{
			try
			{
				// Login request built from the current account; the server's reply is handled as
				// message 34310 below.
				CommonMessage message=new CommonMessage(34309);
				message.String0= ApplicationManager.Instance.Account.Username;
				message.String1= ApplicationManager.Instance.Account.Password;
			
				e.Session.Send(message);
			}
			catch(Exception ex)
			{

				ApplicationManager.Instance.Exit(ex);
			}
		}
		private void Session_Closed_Async(object sender, SessionEventArgs e)
		{
			try
			{
				// A close that arrives while a request is pending (flag false) counts as a failed
				// connection and ends the application.
				if(!this.sessionState)
				{
					
					Exception ex = new Exception("连接失败6!");

					ApplicationManager.Instance.Exit(ex);
				}
			}
			catch(Exception ex)
			{

				ApplicationManager.Instance.Exit(ex);
			}
		}

		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
		/// <summary>
		/// BeginInvoke queues the handling onto the thread that owns the form, so the handler can
		/// touch the browser control; this method returns without waiting.
		/// </summary>
		private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
		{

			SessionMessageReceivedDelegate d= new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
			object[] args = new object[1];
			args[0] = e;
			
			this.BeginInvoke(d, args);
		}

		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			try
			{
				// A message that is not a CommonMessage gives null here, and reading Id then
				// throws into the catch, which exits the application.
				CommonMessage commonMessage = e.Message as CommonMessage;
			
				switch (commonMessage.Id)
				{
					case 34310:
					
						// Int0 of 0 means the login succeeded; only then is the document request
						// sent. Otherwise the session is closed and the page re-enabled.
						if(commonMessage.Int0 == 0)
						{

							CommonMessage PZ_message = new CommonMessage(33544);
							PZ_message.String0 = this.selM0001;
							PZ_message.String1 = this.selM0022;
							PZ_message.String2 = this.selA1401;
							
							string result = "";

							// If CreatXml throws, result stays empty and the request is still sent
							// with an empty String3.
							try
							{
								PZ_Operation pzAct = new PZ_Operation();
								result = pzAct.CreatXml(this.selA1402);
							}
							catch
							{
							}

							PZ_message.String3 = result;

							this.session.Send(PZ_message);

						}
						else
						{
							SimMessageWeb.ShowSimMessageWebForm("登录失败！", 0);
							// Set before Close so the Closed handler does not treat this close as
							// a failure.
							sessionState = true;
							this.session.Close();
							ControlWebBrowser(axWebBrowser1,true);
						}
						break;
					case 33545:
					
						// Int0 0 means the documents were added. M00 is then re-synced, and only
						// if the sync succeeds is the confirmation shown.
						if(commonMessage.Int0==0)
						{
							
							SyncTablesHelper syncTablesHelper = new SyncTablesHelper();
							if(syncTablesHelper.Sync(new string[] { "M00" }))
							{
								SimMessageWeb.ShowSimMessageWebForm("X1", "140", 99);
								ControlWebBrowser(axWebBrowser1,true);
							}
						}
						else
						{
							SimMessageWeb.ShowSimMessageWebForm(commonMessage.String0, 0);
						}

						// Both outcomes end the exchange: the flag is reset, the session is closed
						// and the page is enabled again.
						sessionState = true;
						this.session.Close();
						ControlWebBrowser(axWebBrowser1,true);

					break;

				}
			}
			catch(Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
		{
			// Any session exception ends the application.
			ApplicationManager.Instance.Exit(e.Cause);
		}


		#endregion

		private void AddDocWebForm_Load(object sender, System.EventArgs e)
		{

			InitializeWebControl(this, axWebBrowser1,"html-AddDoc.html");


			// Handlers are attached here, before Ok ever calls Start, so the Started event cannot
			// be missed.
			this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);

			this.session.Closed += new SessionEventHandler(this.Session_Closed_Async);
			this.session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
			this.session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
			this.session.Started += new SessionEventHandler(this.Session_Started_Async);

		}

		public void OnLoad()
		{
			DataSet dsData = docclass.NeedAddDoc(this.selM0001, this.selM0022);
			
			// Line breaks are stripped from the XML before it is passed to the transform.
			string sXmlData = dsData.GetXml().Replace("\r\n","");

			string sXslFileName = "html-AddDoc.xslt";

			
            mshtml.HTMLDocument doc = ((mshtml.HTMLDocument)axWebBrowser1.Document);

            // The page must contain an element with id "content"; otherwise divElement is null and
            // the assignment throws.
            mshtml.IHTMLElement divElement = doc.getElementById("content");
			
			divElement.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.Transform(sXmlData, sXslFileName);

		}


		public void Exit()
		{
            this.Close();
		}

		public void Ok(string sA1401,string sA1402)
		{
			// Disabled so a second request cannot be made; the reply handlers re-enable the page.
			ControlWebBrowser(axWebBrowser1,false);


			this.selA1401 = sA1401;
			this.selA1402 = sA1402;
			// Must be cleared before Start so that a close during the exchange is caught as a
			// failure.
			this.sessionState = false;
			this.session.Start();

		}

	}
}

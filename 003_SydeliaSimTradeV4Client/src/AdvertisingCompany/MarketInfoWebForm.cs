/*
 * Lets the user pick a product and enter three text values in an embedded web page, then sends
 * them to the server over a March session. The page loads on the form's Load event, and OnLoad
 * fills its content area from an XSLT. btnSelProduct_Click and btnSave_Click receive the entered
 * values as strings. A save validates the input, disables the browser and starts the session, and
 * Session_Started_Async then sends a login message. Replies are handled on the UI thread: the
 * handler sends the getXML payload and finally closes the session, and sessionState tells
 * Session_Closed_Async whether that close was expected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.SimTradeV4.Client.AdvertisingCompany
{
	/// <summary>
	/// MarketInfoWebForm 的摘要说明。
	/// </summary>
	public class MarketInfoWebForm : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		// 用来保存广告市场信息
		MarketClass market = new MarketClass();

        /// <summary>
        /// UsersID and AgenciesID travel in the 34593 save request.
        /// </summary>
        public string UsersID = "";
        public string AgenciesID = "";

		/// <summary>
		/// Only the agenciesid constructor creates the session, so on a form built with the
		/// parameterless constructor btnSave_Click fails at session.Start.
		/// </summary>
		private ISession session = null;
		/// <summary>
		/// False while a save is in flight. Session_Closed_Async treats a close in that state as a
		/// lost connection and exits the application, so every deliberate Close is preceded by
		/// setting this back to true.
		/// </summary>
		private bool sessionState = true;
       
		/// <summary>
		/// Product id, set only by btnSelProduct_Click; while it is empty, saving stops with
		/// message 111.
		/// </summary>
		private string tB0401 = "";
		/// <summary>
		/// The tC fields keep the last values passed to btnSave_Click, with null mapped to "".
		/// getXML reads them later, when the login reply arrives.
		/// </summary>
		private string tC0304 = "";
		private string tC0305 = "";
		private string tC0306 = "";
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MarketInfoWebForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public MarketInfoWebForm(string agenciesid)
		{
            UsersID = ApplicationManager.Instance.Account.Username;
            AgenciesID = agenciesid;
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			session = March.Utility.SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			session.Closed += new March.SessionEventHandler(this.Session_Closed_Async);
			session.ExceptionCaught += new March.ExceptionEventHandler(this.Session_ExceptionCaught_Async);
			session.MessageReceived += new March.SessionEventHandler(this.Session_MessageReceived_Async);
			session.Started += new March.SessionEventHandler(this.Session_Started_Async);
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MarketInfoWebForm));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(922, 616);
			this.axWebBrowser1.TabIndex = 6;
			// 
			// MarketInfoWebForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(922, 616);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarketInfoWebForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			string UiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
			if (UiLanguage == "Default")
			{
                this.Text = "发布市场信息";
			}
			else
			{
				this.Text = "Release market information";
			}
			this.Load += new System.EventHandler(this.MarketInfoWebForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only loads the static page. OnLoad and btnSelProduct_Click later write into its
		/// elements, so they need this document to be loaded first.
		/// </summary>
		private void MarketInfoWebForm_Load(object sender, System.EventArgs e)
		{
			InitializeWebControl(this, this.axWebBrowser1, "html-Advertising-MarketInfo.html");
		}

		/// <summary>
		/// Transforms an empty Root document with the market-info XSLT and writes the result into
		/// the element whose id is content; the page must already contain that element.
		/// </summary>
		public void OnLoad()
		{
			string xml = "";
			string xslt = "";
			xml = "<Root></Root>";
			xslt = "html-Advertising-MarketInfo.xslt";
			mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLElement element = document.getElementById("content");
			element.innerHTML = Utility.XsltReader.Transform(xml, xslt);
		}

        public void btnSave_Click(string C0304,string C0305,string C0306)
		{
            if (C0304 != null)
            {
                tC0304 = C0304;
            }
            else
            {
                tC0304 = "";
            }
            if (C0305 != null)
            {
                tC0305 = C0305;
            }
            else
            {
                tC0305 = "";
            }
            if (C0306 != null)
            {
                tC0306 = C0306;
            }
            else
            {
                tC0306 = "";
            }
			// The checks run in a fixed order and stop at the first failure, each with its own X15
			// message: empty C0304 (110), no product picked (111), blank C0305 (112), blank C0306
			// (113). C0304 is not trimmed, so a value made only of spaces passes.
			if(tC0304.Equals(""))
			{
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "110", 50);
				return;
			}
			if(this.tB0401.Equals(""))
			{
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "111", 50);
				return;
			}
			if(tC0305.Trim().Equals(""))
			{
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "112", 50);
				return;
			}
            if (tC0306.Trim().Equals(""))
			{
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "113", 50);
				return;
			}
            // C0305 and C0306 are rejected when StrAnalyserIsExistsChs returns true for them, with
            // messages 114 and 115.
            if (CheckDocFolder.JudgeFunction.StrAnalyserIsExistsChs(tC0305))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "114", 50);
                return;
            }
            if (CheckDocFolder.JudgeFunction.StrAnalyserIsExistsChs(tC0306))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "115", 50);
                return;
            }

			// The browser stays disabled until a reply re-enables it. sessionState goes false
			// before Start, so a close that comes before the reply counts as a failure.
			this.ControlWebBrowser(axWebBrowser1,false);
			sessionState = false;
			session.Start();
		}

        /// <summary>
        /// Shows the picker modally, seeded with C0304. A non-empty b0401 becomes tB0401, and that
        /// product's data set is rendered into ProductDiv; an empty b0401 leaves the earlier choice
        /// and display as they were.
        /// </summary>
        public void btnSelProduct_Click(string c0304)
		{
            SelProductWebForm MyForm = new SelProductWebForm(c0304);
			MyForm.ShowDialog();
			if(MyForm.b0401 != "")
			{
				this.tB0401 = MyForm.b0401;
				System.Data.DataSet dstadd = this.market.GetProductsInfo(MyForm.b0401);
				string xmltadd = dstadd.GetXml().Replace("\r\n", "");;
				string xslt = "html-Advertising-SelProductInfo.xslt";
				mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
				mshtml.IHTMLElement element = document.getElementById("ProductDiv");
                // The XSLT gets one parameter, imgpath, set to the CompanyUrl setting followed by
                // /14/images/b04.
                element.innerHTML = Utility.XsltReader.TransformWithPage(xmltadd, xslt, new string[] { string.Format("imgpath,{0}", ApplicationManager.Instance.CommonSettings.CompanyUrl + "/14/images/b04") });
			}
		}

		/// <summary>
		/// Sends login message 34309 with the account name and password; any failure exits the
		/// application.
		/// </summary>
		private void Session_Started_Async(object sender, SessionEventArgs e)
		{
			try
			{
				CommonMessage mst = new CommonMessage(34309);
                mst.String0 = ApplicationManager.Instance.Account.Username;
                mst.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(mst);
			}
			catch (System.Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		private void Session_Closed_Async(object sender, SessionEventArgs e)
		{
			try
			{
				// 处理退出
				if(!this.sessionState)
				{
                    Exception exp = new Exception("连接失败!3");
					ApplicationManager.Instance.Exit(exp);
				}
			}
			catch (System.Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}
		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

		/// <summary>
		/// Message 34310 is the login reply: Int0 of 0 sends save request 34593, and any other
		/// value shows a failure, re-enables the browser and closes the session. Message 34594 is
		/// the save reply and always ends the session. Other ids are ignored.
		/// </summary>
		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{

			try
			{
				// If the message is not a CommonMessage, msg is null and reading Id throws into
				// the catch, which exits the application.
				CommonMessage msg = e.Message as CommonMessage;
				switch (msg.Id)
				{
					case 34310:
						if(msg.Int0 == 0)
						{
							CommonMessage request = new CommonMessage(34593);
							request.String0 = this.AgenciesID;
							request.String1 = this.UsersID;
							request.String2 = this.getXML();
							this.session.Send(request);
						}
						else
						{
							SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！", 0);
							this.ControlWebBrowser(axWebBrowser1, true);
							this.sessionState = true;
							this.session.Close();
						}
						break;
					case 34594:
						if (msg.String0 == "0")
						{
                            Common.SyncTablesHelper market = new Common.SyncTablesHelper();
                            // On success, tables A04, A08 and A09 are synced. Message 101 and
                            // re-enabling happen only when Sync returns true.
                            if (market.Sync("A04", "A08", "A09"))
                            {
                                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "101", 99);
                                this.ControlWebBrowser(axWebBrowser1, true);
                            }
						}
						else if (msg.Int0 == 1)
						{
                            SimMessage.SimMessageWeb.ShowSimMessageWebForm("X15", "100", 1);
                            this.ControlWebBrowser(axWebBrowser1, true);
						}
						else
						{
                            SimMessage.SimMessageWeb.ShowSimMessageWebForm(msg.String0, 3);
                            this.ControlWebBrowser(axWebBrowser1, true);
						}
						// Set before Close so that Session_Closed_Async does not exit the
						// application.
						this.sessionState = true;
						this.session.Close();

						break;
				}
			}
			catch (System.Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		/// <summary>
		/// BeginInvoke queues the handler on the form's thread, because it touches the browser
		/// control, and returns without waiting for it.
		/// </summary>
		private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
		{
			try
			{
				SessionMessageReceivedDelegate mrd = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
				object[] args = new object[] {e};
				this.BeginInvoke(mrd, args);
			}
			catch (System.Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}
		/// <summary>
		/// Builds the 34593 payload: each saved value is trimmed and wrapped in CDATA, and C0307 is
		/// always sent empty. For example, a tB0401 of " 12 " becomes
		/// &lt;B0401&gt;&lt;![CDATA[12]]&gt;&lt;/B0401&gt;.
		/// </summary>
		private string getXML()
		{
			System.Text.StringBuilder dom = new System.Text.StringBuilder();
			dom.Append("<Root>");
			dom.Append("<B0401><![CDATA[" + this.tB0401.Trim() + "]]></B0401>");
			dom.Append("<C0304><![CDATA[" + this.tC0304.Trim() + "]]></C0304>");
			dom.Append("<C0305><![CDATA[" + this.tC0305.Trim()  +"]]></C0305>");
			dom.Append("<C0306><![CDATA[" + this.tC0306.Trim() + "]]></C0306>");
			dom.Append("<C0307></C0307>");
			dom.Append("</Root>");
			return dom.ToString();
		}

		/// <summary>
		/// Passes the form title plus the suffix 常见问题 to OpenBaike.
		/// </summary>
		public void help()
		{
			string str = this.Text + "常见问题";
			string helpUrl = ApplicationManager.Instance.CommonSettings.HelpUrl;
			ApplicationManager.Instance.OpenBaike(str);
		}
	}
}

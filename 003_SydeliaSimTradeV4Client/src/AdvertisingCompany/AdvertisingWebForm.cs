/*
 * Shows a company-advertising page in an embedded web browser and sends its title and content to
 * the server. The IsMatch setting chooses the page, and the page is filled by an XSLT transform of
 * an empty root. The page calls btnSave_Click, which checks the input, disables the browser and
 * starts a session. Session events then follow in order: on start a login is sent, a successful
 * login reply triggers the advertising request built by getXML, and the last reply shows a result,
 * closes the session and closes the form. The sessionState flag tells the Closed handler whether a
 * close was expected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.SimMessage;


namespace Sydelia.SimTradeV4.Client.AdvertisingCompany
{
	/// <summary>
	/// 广告界面
	/// </summary>
	public class AdvertisingWebForm : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.ComponentModel.Container components = null;

		#region 定义参数
		public string UsersID = "";
		public string AgenciesID = "";
		/// <summary>
		/// Created only by the agenciesid constructor, which also subscribes its four events; the
		/// parameterless constructor leaves it null.
		/// </summary>
		private ISession session = null;
		/// <summary>
		/// True while a session close is expected. btnSave_Click sets it false before starting, and
		/// each reply path sets it true again before closing, so any other close ends the
		/// application.
		/// </summary>
		private bool sessionState = true;
		/// <summary>
		/// Title and content as last submitted; after btnSave_Click they are never null, and getXML
		/// reads them.
		/// </summary>
		private string tC0305 = "";
		private string tC0306 = "";
		private string helpurl = "";
		#endregion

		public AdvertisingWebForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		public AdvertisingWebForm(string agenciesid)
		{
			// The username is read once here and later sent with the advertising request.
			UsersID = ApplicationManager.Instance.Account.Username;
			AgenciesID = agenciesid;

			InitializeComponent();
			session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);

			session.Closed += new SessionEventHandler(Session_Closed_Async);
			session.ExceptionCaught += new ExceptionEventHandler(Session_ExceptionCaught_Async);
			session.MessageReceived += new SessionEventHandler(Session_MessageReceived_Async);
			session.Started += new SessionEventHandler(Session_Started_Async);
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdvertisingWebForm));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(924, 618);
			this.axWebBrowser1.TabIndex = 5;
			// 
			// AdvertisingWebForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(924, 618);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvertisingWebForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			string style=ApplicationManager.Instance.CommonSettings.UILanguage;
			if(style == "Default")
			{
				this.Text = "发布公司广告";
			}
			else
			{
				this.Text = "Advertising";
			}
			helpurl = "发布公司广告";
			this.Load += new System.EventHandler(this.AdvertisingWebForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		/// <summary>
		/// 加载广告页面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AdvertisingWebForm_Load(object sender, System.EventArgs e)
		{
			// IsMatch equal to 1 selects the GS variant of the page. OnLoad uses the same test to
			// pick the matching stylesheet, so the two must stay in step.
			if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
			{
				this.InitializeWebControl(this, this.axWebBrowser1, "html-Advertising-CompanyInfo-GS.html");
			} 
			else 
			{
				this.InitializeWebControl(this, this.axWebBrowser1, "html-Advertising-CompanyInfo.html");
			}
		}

		#region 页面数据初始化
		/// <summary>
		/// Renders the stylesheet over an empty root and puts the result into the element with id
		/// content, so the page must already be loaded and must contain that element.
		/// </summary>
		public void OnLoad()
		{
			string xml = "";
			string xslt = "";
			xml = "<Root></Root>";
			if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
			{
				xslt = "html-Advertising-CompanyInfo-GS.xslt";
			} 
			else 
			{
				xslt = "html-Advertising-CompanyInfo.xslt";
			}

			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
			mshtml.IHTMLElement content = doc.getElementById("content");
			content.innerHTML = XsltReader.Transform(xml, xslt);
		}
		#endregion

		/// <summary>
		/// Null arguments become empty strings, so a missing field is reported as empty instead of
		/// throwing.
		/// </summary>
		public void btnSave_Click(string C0305,string C0306)
		{
			if(C0305!=null)
			{
				tC0305 = C0305;
			}
			else
			{
				tC0305 = "";
			}
				
			if(C0306!=null)
			{
				tC0306 = C0306;
			}
			else
			{
				tC0306 = "";
			}

			if(tC0305.Trim().Equals(""))
			{
				SimMessageWeb.ShowSimMessageWebForm("标题不能为空！", SimTradeV4MessageBoxButtons.OK);
				return;
			}

			if(tC0306.Trim().Equals(""))
			{
				SimMessageWeb.ShowSimMessageWebForm("内容不能为空！", SimTradeV4MessageBoxButtons.OK);
				return;
			}

			// The length limit applies to the untrimmed content: 3001 characters are rejected even
			// if trailing spaces would bring the text under the limit.
			if (tC0306.Length > 3000)
			{
				SimMessageWeb.ShowSimMessageWebForm("X15", "109", 50);
				return;
			}

			// The browser stays disabled until a reply path enables it again, which blocks a
			// second submission while the request is pending.
			this.ControlWebBrowser(this.axWebBrowser1,false);
			
			sessionState = false;
			session.Start();
		}

		#region 向数据库提交信息
		/// <summary>
		/// 开始链接服务器
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Session_Started_Async(object sender, SessionEventArgs e)
		{
			
			try
			{
				// Login request; its reply arrives as message 34310 in
				// SessionMessageReceivedHandler.
				CommonMessage login = new CommonMessage(34309);
				login.String0 = ApplicationManager.Instance.Account.Username;
				login.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(login);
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
				if(!sessionState)
				{
					Exception ex = new Exception("连接失败!2");
					ApplicationManager.Instance.Exit(ex);
				}

			}
			catch(Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}  

		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

		/// <summary>
		/// 接收服务器端的处理结果
		/// </summary>
		/// <param name="e"></param>
		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			try
			{
				CommonMessage msg = e.Message as CommonMessage;
				// Messages with other ids are ignored. If the message is not a CommonMessage, msg
				// is null, reading Id throws, and the catch exits the application.
				switch (msg.Id)
				{
						//登录
					case 34310:
						if (msg.Int0 == 0)
						{
							// Sends the agency, the user and the XML from getXML; the server
							// answers with message 34594.
							CommonMessage cmsg = new CommonMessage(34593);
							cmsg.String0 = AgenciesID;
							cmsg.String1 = UsersID;
							cmsg.String2 = this.getXML();

							session.Send(cmsg);
						}
						else
						{
							SimMessageWeb.ShowSimMessageWebForm("登录失败！", SimTradeV4MessageBoxButtons.OK);
							this.ControlWebBrowser(this.axWebBrowser1, true);
							sessionState = true;
							session.Close();
							this.Close();
						}
						break;
					case 34594:
					{
						// A String0 of "0" means success. The local tables are then
						// resynchronised, and the success message and re-enabling happen only if
						// the sync returns true.
						if (msg.String0 == "0")
						{
							SyncTablesHelper sync = new SyncTablesHelper();
							if(sync.Sync(new string[] { "A04", "A08", "A09" }))
							{
								SimMessageWeb.ShowSimMessageWebForm("X15", "102", 99);
								this.ControlWebBrowser(this.axWebBrowser1, true);
							}
						}
						else if (msg.Int0 == 1)
						{
							SimMessageWeb.ShowSimMessageWebForm("X15", "100", 1);
							this.ControlWebBrowser(this.axWebBrowser1, true);
						}
						else
						{
							SimMessageWeb.ShowSimMessageWebForm(msg.String0, SimTradeV4MessageBoxButtons.OK);
							this.ControlWebBrowser(this.axWebBrowser1, true);
						}

						// Marks the close as expected before closing, so Session_Closed_Async does
						// not treat it as a failure.
						sessionState = true;
						session.Close();
						this.Close();
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}
		private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
		{
			try
			{
				// Session events may arrive off the UI thread, so handling is queued to the form's
				// thread with BeginInvoke before any control is touched.
				this.BeginInvoke(new SessionMessageReceivedDelegate(SessionMessageReceivedHandler), new object[] { e });
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		/// <summary>
		/// 获取标题和内容的XML
		/// </summary>
		/// <returns></returns>
		private string getXML()
		{
			System.Text.StringBuilder strXml = new System.Text.StringBuilder();
			strXml.Append("<Root>");
			strXml.Append("<B0401></B0401>");
			strXml.Append("<C0304>2</C0304>");	
			// Title and content are trimmed and wrapped in CDATA so markup characters in them are
			// not parsed as XML.
			strXml.Append("<C0305><![CDATA[" + tC0305.Trim() + "]]></C0305>");
			strXml.Append("<C0306><![CDATA[" + tC0306.Trim() + "]]></C0306>");
			strXml.Append("<C0307></C0307>");
			strXml.Append("</Root>");

			return strXml.ToString();
		}

		#endregion

		#region "提示" 按钮点击事件
		public void help()
		{
			// The help topic is the form's helpurl with a fixed suffix added.
			string uurl = helpurl + "常见问题";
			string url  = ApplicationManager.Instance.CommonSettings.HelpUrl;	
			ApplicationManager.Instance.OpenBaike(uurl);
		}
		#endregion
	}
}

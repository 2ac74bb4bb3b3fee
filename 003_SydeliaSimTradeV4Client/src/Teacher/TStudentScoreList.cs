/*
 * Shows a student's summary page from the HR site in an embedded browser, after fetching the
 * database connection string from the server. On Load, the form opens a session, wires its events
 * and starts it. The started handler sends a logon message with the account name and password, and
 * a LogonTimeout reply with Int0 0 triggers the connection-string request. A successful response
 * stores the string, encodes m0101 and navigates the browser; a failed one shows the server text
 * and exits the application. sessionState records whether that response was handled, so an earlier
 * close ends the application.
 */
namespace Sydelia.SimTradeV4.Client.Teacher
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Sydelia.March.Utility;
	using com.sydelia.msg;
	using Sydelia.March.Message.Binary;
	using Sydelia.SimTradeV4.Client.UI;

	/// <summary>
	/// TStudentScoreList 的摘要说明。
	/// </summary>
	public class TStudentScoreList : WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		Teacher teacherclass = new Teacher();
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string m0101 = "";
		private string URLstr1 = "";

		#region Member Attributes

		private const int LogonRequestId = 34309;
		private Sydelia.March.ISession session = null;
		/// <summary>
		/// Starts true, is set false just before the session starts, and is set true again once the
		/// connection-string response is handled; Session_Closed_Async exits only while it is
		/// false.
		/// </summary>
		private bool sessionState = true;

		#endregion

		private delegate void SessionMessageReceivedDelegate(Sydelia.March.SessionEventArgs e);

		public TStudentScoreList(string M0101)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// The raw id is used for the window title on Load; OnLoad later replaces it with its
			// encoded form.
			m0101 =M0101;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TStudentScoreList));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(1034, 726);
			this.axWebBrowser1.TabIndex = 3;
			// 
			// TStudentScoreList
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(1034, 726);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TStudentScoreList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TStudentDocList";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TStudentScoreList_Closing);
			this.Load += new System.EventHandler(this.TStudentDocList_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		private void Session_Started_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				// LogonRequestId is the id of this logon message; the reply flow continues in
				// SessionMessageReceivedHandler.
				CommonMessage message = new CommonMessage(LogonRequestId);
				message.String0 = ApplicationManager.Instance.Account.Username;
				message.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(message);
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_Closed_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				if (!sessionState)
				{
					//连接断开
					Exception ex = new Exception("连接失败17!");
					ApplicationManager.Instance.Exit(ex);
				}
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}

		private void Session_MessageReceived_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			SessionMessageReceivedDelegate sessionMessageReceivedHandler = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
			// Queues the reply onto the form's thread, so the handler touches the browser and form
			// from the UI thread.
			this.BeginInvoke(sessionMessageReceivedHandler, new object[]{e});
		}

		
		
		private void SessionMessageReceivedHandler(Sydelia.March.SessionEventArgs e)
		{
			try
			{
				CommonMessage message = e.Message as CommonMessage;

				switch (message.Id)
				{
					case SubscriptionId.ResourceGetConnectionStringResponse:
						//同步资源
						if (message.Int0 == 0)
						{
							string connectionString = message.String0;
						ApplicationManager.Instance.CommonSettings.ConnectionString = connectionString;
							string M0101 = message.String1;
							string LoginID = message.String2;
							// String1 and String2 of the reply are passed to OnLoad, but the URL
							// itself is built from m0101 and HRSiteUrl.
							OnLoad(M0101,LoginID);
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(message.String0, 0);
							Exception ex = new Exception(message.String0);
							ApplicationManager.Instance.Exit(ex);
						}
						// Set before Close so that the resulting Closed event is not treated as a
						// lost connection; this also runs after the failure branch.
						sessionState = true;
						session.Close();
						ControlWebBrowser(this.axWebBrowser1,true);
						break;
					case com.sydelia.msg.MessageID.LogonTimeout:
						if (message.Int0 == 0)
						{
							CommonMessage requestMessage = new CommonMessage(SubscriptionId.ResourceGetConnectionStringRequest);
							requestMessage.String0 = ApplicationManager.Instance.Account.Username;
							// The connection-string request goes out only when the logon step
							// reports Int0 0; other values send nothing.
							session.Send(requestMessage);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}
		}
		
		private void Session_ExceptionCaught_Async(object sender, Sydelia.March.ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}

		private void TStudentDocList_Load(object sender, System.EventArgs e)
		{
			this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);			
			this.session.Closed += new Sydelia.March.SessionEventHandler(Session_Closed_Async);
			this.session.ExceptionCaught += new Sydelia.March.ExceptionEventHandler(Session_ExceptionCaught_Async);
			this.session.MessageReceived += new Sydelia.March.SessionEventHandler(Session_MessageReceived_Async);
			this.session.Started += new Sydelia.March.SessionEventHandler(Session_Started_Async);
			// Cleared before Start so that a close before the response arrives exits the
			// application.
			sessionState = false;
			this.session.Start();
			// The title shows the unencoded id, because OnLoad has not run yet.
			this.Text = m0101;
		}


		public void OnLoad(string URLstr,string LoginID)
		{			
			URLstr1 = URLstr;
			//加密学号字符串编号
			m0101 = OperationLogic.OperationHelper.Encode(m0101,"ENCODE_KEY_PLACEHOLDER");
			// Gives HRSiteUrl followed by /Doc/Summary.aspx?UserId= and the encoded id.
			string strurl = string.Format("{0}/Doc/Summary.aspx?UserId={1}", ApplicationManager.Instance.CommonSettings.HRSiteUrl, m0101);
			object obj = null;
			this.axWebBrowser1.Navigate(strurl,ref obj,ref obj,ref obj,ref obj);
		}


		private void TMainForm_Closed(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.Exit();
		}

		private void TStudentScoreList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Handlers are detached so that later session events do not reach this form; any
			// exception while detaching is ignored.
			try
			{
				//取消事件
				this.session.Closed -= new Sydelia.March.SessionEventHandler(Session_Closed_Async);
				this.session.ExceptionCaught -= new Sydelia.March.ExceptionEventHandler(Session_ExceptionCaught_Async);
				this.session.MessageReceived -= new Sydelia.March.SessionEventHandler(Session_MessageReceived_Async);
				this.session.Started -= new Sydelia.March.SessionEventHandler(Session_Started_Async);
			}
			catch(Exception)
			{
			}
		}

	}
}

/*
 * Shows a web page in an embedded browser and, once a record is chosen through isOK, submits a
 * request for it over a messaging session. The load handler creates the session, wires its events
 * and points the browser at a URL that carries the encoded database name and user. isOK looks up a
 * second key for the chosen record and starts the session. On start the account is validated, a
 * successful validation sends the request with both keys, and the reply leads to a code table
 * sync, a message, and the closing of the session and the form. The sessionState flag tells the
 * Closed handler whether a close was planned or should end the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using AxSHDocVw;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.CompanyAdmin;

namespace Sydelia.SimTradeV4.Client.Main
{
	public class Arbitration : WebContainerForm
	{
        #region 变量定义

        public AxSHDocVw.AxWebBrowser axWebBrowser1;
        Sydelia.SimTradeV4.Client.CompanyAdmin.CompanyLogic CmpLog = new Sydelia.SimTradeV4.Client.CompanyAdmin.CompanyLogic();
        /// <summary>
        /// Starts as true. isOK clears it, and each planned close in SessionMessageReceivedHandler
        /// sets it back to true first, so only a close while a request is in flight makes
        /// Session_Closed_Async end the application.
        /// </summary>
        private bool sessionState = true;

        #endregion

        /// <summary>
        /// Created once in Arbitration_Load and started only by isOK.
        /// </summary>
        private Sydelia.March.ISession session = null;
        //保存传递过来的值
        private string M0102 = "";
        /// <summary>
        /// isOK fills both values, and after validation succeeds they are sent as String0 and
        /// String1 of the request; M0103 keeps its earlier value, empty at first, when the lookup
        /// finds no row.
        /// </summary>
        private string M0103 = "";

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Arbitration()
		{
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Arbitration));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(1092, 822);
            this.axWebBrowser1.TabIndex = 7;
            // 
            // Arbitration
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(1092, 822);
            this.Controls.Add(this.axWebBrowser1);
            this.MaximizeBox = false;
            this.Name = "Arbitration";
            this.Text = "Arbitration";
            this.Load += new System.EventHandler(this.Arbitration_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region 消息处理

        /// <summary>
        /// Sends the current account's credentials for validation as soon as the session starts;
        /// any failure ends the application.
        /// </summary>
        private void Session_Started_Async(object sender ,SessionEventArgs e)
        {
            try
            {
                CommonMessage cm = new CommonMessage((int)MessageID.ValidateAccountRequest);
                cm.String0 = ApplicationManager.Instance.Account.Username;
                cm.String1 = ApplicationManager.Instance.Account.Password;

                e.Session.Send(cm);
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        private void Session_Closed_Async(object sender ,SessionEventArgs e)
        {
            try
            {
                // Example: after isOK sets sessionState to false, a close before the reply arrives
                // ends the application with an error, while the closes in
                // SessionMessageReceivedHandler set the flag to true first and pass without
                // effect.
                if (!sessionState)
                {
                    Exception ex = new Exception("连接失败13!");

                    ApplicationManager.Instance.Exit(ex);
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

        private void Session_MessageReceived_Async(object sender ,SessionEventArgs e)
        {                      
            // The message is handled on the form's thread through BeginInvoke, because the handler
            // closes the form and changes the browser control; BeginInvoke returns at once without
            // waiting for the handler.
            SessionMessageReceivedDelegate d=new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
            BeginInvoke(d,new object[]{e});
        }    

        private void SessionMessageStartedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage cm = new CommonMessage((int)MessageID.ValidateAccountRequest);
                cm.String0 = ApplicationManager.Instance.Account.Username;
                cm.String1 = ApplicationManager.Instance.Account.Password;

                e.Session.Send(cm);
            }
            catch (Exception ex)
            {
                e.Session.Close();
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message       ,0);
            }
        }

        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage leaves message null, and the resulting
                // exception ends the application through the catch below.
                CommonMessage message = e.Message as CommonMessage;

                switch (message.Id)
                {
                    // A validation reply with Int0 = 0 means the account is valid. Any other value
                    // shows a login failure and closes the session and the form.
                    case (int)MessageID.ValidateAccountResponse :

                        if (message.Int0 == 0)
                        {
                            // Validation passed, so the request carries the two keys set by isOK.
                            CommonMessage cm = new CommonMessage((int)MessageID.CQYYTZRequest);
                            cm.String0 = M0102;
                            cm.String1 = M0103;

                            session.Send(cm);
                        }
                        else
                        {
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！",0);
                            // sessionState is set to true before Close so that
                            // Session_Closed_Async treats this close as planned and does not end
                            // the application.
                            this.sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                            this.Close();
                        }
                        break;
                        //如果查询成功，需要把相关的码表都刷新等
                    case (int)MessageID.CQYYTZResponse:                        
                        if (message.Int0 == 0)
                        {

                            Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syncTables = new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
                            // On a successful reply six code tables are refreshed, and the success
                            // message appears only when Sync returns true; a failed sync shows
                            // nothing here.
                            if (syncTables.Sync(new string[] { "C02", "A04", "A09", "A10", "A08", "R01" }))
                            {
                                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("仲裁请求提交成功！",1);
                            }
                        }
                        else
                        {
                            // On failure the server's text in String0 is shown as it is.
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(message.String0,0);
                        }
                        // Whatever the reply, the session is closed as planned, ControlWebBrowser
                        // is called with true and the form is closed.
                        this.sessionState = true;
                        this.session.Close();
                        ControlWebBrowser(this.axWebBrowser1, true);
                        this.Close();
                        break;
                 }
                
            }
            catch (Exception ex)
            {
                // Any error while handling a reply ends the application, and ControlWebBrowser is
                // called with true afterwards.
                ApplicationManager.Instance.Exit(ex);
                ControlWebBrowser(this.axWebBrowser1, true);
            }
        }

        private void Session_ExceptionCaught_Async(object sender ,ExceptionEventArgs e)
        {
            // Any exception the session reports ends the application with that exception as the
            // cause.
            ApplicationManager.Instance.Exit(e.Cause);
        }

        #endregion

        #region 事件

        private void Arbitration_Load(object sender, System.EventArgs e)
        {           
            // Handlers are wired here, but the session starts only from isOK, so nothing is
            // validated until a record is chosen.
            session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            session.Closed += new SessionEventHandler(this.Session_Closed_Async);
            session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
            session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
            session.Started += new SessionEventHandler(this.Session_Started_Async);
            

            string secure = "ENCODE_KEY_PLACEHOLDER";
            // The database name and the user name are both encoded with the same key string before
            // going into the query string.
            string databaseName = OperationHelper.Encode(OperationHelper.DataBaseName, secure);
            string userID = OperationHelper.Encode(ApplicationManager.Instance.Account.Username, secure);
            string url = ApplicationManager.Instance.CommonSettings.SiteUrl;
            string timeStamp;
            // The timestamp is appended as a bare query item, which gives the URL a different
            // value on each load.
            timeStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The result has the form
            // {SiteUrl}/ChaXun/Arbitration.aspx?databasename={encoded}&UserID={encoded}&{yyyyMMddHHmmss}.
            string u = string.Format(@"{0}/{1}/Arbitration.aspx?databasename={2}&UserID={3}&{4}",
                url, "ChaXun", databaseName, userID, timeStamp);

            InitializeWebControlWithFullURL(this, this.axWebBrowser1, u);            
        }

        public void isOK(string m0102)
        {
            this.M0102 = m0102;
            // The lookup uses the current user and the chosen M0102, and only the first returned
            // row is read.
            System.Data.DataSet  ds1 = CmpLog.GetM01ByM0102(ApplicationManager.Instance.Account.Username,M0102);
            if (ds1.Tables[0].Rows.Count >0)
            {
                this.M0103 = ds1.Tables[0].Rows[0]["M0103"].ToString();
            }
            // The flag is cleared and ControlWebBrowser is called with false before starting; a
            // planned close later calls it with true again.
            this.sessionState = false;
            ControlWebBrowser(this.axWebBrowser1, false);
            // Starting raises Started, which sends the validation request and begins the rest of
            // the exchange.
            session.Start();
        }
#endregion
    }
}

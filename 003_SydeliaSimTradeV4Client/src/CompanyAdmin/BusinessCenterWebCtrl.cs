/*
 * Shows a company's business list inside an embedded web browser and handles the page's add, open
 * and delete actions. Nothing renders until OnLoad sets _isPageLoaded. loadBusiness then stores
 * the page selector and filter and runs ReloadPageContent on the UI thread, which transforms query
 * results with XSLT into the "content" element. It then either fills the business dropdown by
 * script or, for selector "5", points an iframe at a remote query page. Deleting uses a messaging
 * session: btnDelete_Click saves the target and starts it, the Started handler sends a login, a
 * LoginAck sends the delete request, and the reply closes the session and re-enables the browser.
 * After SyncDatabase reports a successful M01 sync, the list reloads with the current selector and
 * filter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.Utility;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 企业管理，企业我的业务文件，更新成为自动化读取功能
	/// </summary>
	public class BusinessCenterWebCtrl :Sydelia.SimTradeV4.Client.UI.WebContainerControl,Sydelia.SimTradeV4.Client.UI.ISwitchableControl
	{

		#region delegate

		/// <summary>
		/// Delegate types for marshalling onto the UI thread: the page reload goes through Invoke,
		/// while sync and session callbacks are posted with BeginInvoke.
		/// </summary>
		private delegate void NoneParamDelegate();
        private delegate void SyncDataEventDelegate(object sender, SyncDatabaseEventArgs args);
        private delegate void SessionMessageReceivedDelegate(Sydelia.March.SessionEventArgs e);
		#endregion
		private AxSHDocVw.AxWebBrowser axWebBrowser1;

		/// <summary>
		/// Stays false until OnLoad runs and is cleared again after a new business is added, so
		/// loadBusiness ignores requests while the page is not ready.
		/// </summary>
		private bool _isPageLoaded = false;
		/// <summary>
		/// Set for the duration of a loadBusiness call so a nested or overlapping call returns at
		/// once; it is cleared on both success and failure.
		/// </summary>
		private bool _isRefreshingPage = false;

		/// <summary>
		/// Page selector: "5" shows the remote query iframe, "1" to "4" pick the list stylesheet,
		/// and any other value falls back to the default list stylesheet.
		/// </summary>
		private string controlFlag;
		private MainForm paraForm;

		CompanyLogic companyLogic = new CompanyLogic();
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Read once when the control is created and used for every list and company query in this
		/// class.
		/// </summary>
		private string userid = ApplicationManager.Instance.Account.Username; 
		//删除所需变量
		private string searchType = "0";
		/// <summary>
		/// searchType and searchValue are the current list filter, passed to GetM01OfUser_01 and
		/// reused by sync-triggered reloads; searchType also decides which jumpMenu option is
		/// selected.
		/// </summary>
		private string searchValue = "";
        /// <summary>
        /// The business chosen for deletion, kept from btnDelete_Click until the LoginAck that
        /// sends it to the server.
        /// </summary>
        private string selM0101 = "";
        private string selM0102 = "";
        private Sydelia.March.ISession session = null;
        /// <summary>
        /// "1" makes a successful LoginAck send the delete request; any other value sends nothing.
        /// </summary>
        private string flagEvent = "0";
        /// <summary>
        /// False while a delete is in flight; a session close seen while it is false is treated as
        /// a lost connection and ApplicationManager.Instance.Exit is called.
        /// </summary>
        private bool sessionState = true;
		//构造函数

		public BusinessCenterWebCtrl(MainForm f)
		{
			paraForm = f;			
			InitializeComponent();
			// Must follow InitializeComponent, which creates axWebBrowser1.
			InitializeWebControl(this, axWebBrowser1, "html-company-BusinessCenter.html");
			
        }


        //窗口释放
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

        #region 组件设计器生成的代码
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BusinessCenterWebCtrl));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(256, 184);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // BusinessCenterWebCtrl
            // 
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "BusinessCenterWebCtrl";
            this.Load += new System.EventHandler(this.BusinessCenterWebCtrl_Load);
            this.HandleDestroyed += new System.EventHandler(this.BusinessCenterWebCtrl_HandleDestroyed);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        //load
        private void BusinessCenterWebCtrl_Load(object sender, System.EventArgs e)
        {
            // The session is created and wired here but only started by btnDelete_Click, so no
            // server connection exists until a delete is confirmed.
            this.session = Sydelia.March.Utility.SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            this.session.Closed += new Sydelia.March.SessionEventHandler(this.Session_Closed_Async);
            this.session.ExceptionCaught += new Sydelia.March.ExceptionEventHandler(this.Session_ExceptionCaught_Async);
            this.session.MessageReceived += new Sydelia.March.SessionEventHandler(this.Session_MessageReceived_Async);
            this.session.Started += new Sydelia.March.SessionEventHandler(this.Session_Started_Async);

        }

        public void OnLoad()
        {
            // Enables loadBusiness before the first render; without it the call below would return
            // immediately.
            _isPageLoaded = true;

            this.loadBusiness(paraForm.BusinessCenterPageNo, "0", "");

            //加载完被销毁时Asynsevent被加载多次
            SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDataEvent);
            // Removing before adding leaves exactly one subscription even when OnLoad runs again
            // after a page refresh, since removing an absent handler does nothing.
            SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(this.SyncDataEvent);
        }

		//刷新业务中心界面
        private void _InternalLoadBusiness()
        {
            // Always renders page 1, so any change of selector or filter starts from the first
            // page.
            this.ReloadPageContent("1");
        }
        /// <summary>
        /// Ignored until the page is loaded and while a reload runs. Example: loadBusiness("3",
        /// "0", "") saves "3" to MainForm.BusinessCenterPageNo and controlFlag, clears the filter
        /// value, and renders page 1 with html-company-BusinessCenter02.xslt.
        /// </summary>
        public void loadBusiness(string flag, string type, string svalue)
        {
            if (!_isPageLoaded || _isRefreshingPage)
            {
                return;
            }
            _isRefreshingPage = true;

			paraForm.BusinessCenterPageNo = flag;
			controlFlag = flag;
			searchType = type;
			searchValue = svalue;
            try
            {
                // Invoke blocks until the render finishes on the UI thread, so _isRefreshingPage
                // is cleared only afterwards; on failure it is reset before the exception is
                // rethrown.
                this.Invoke(new NoneParamDelegate(this._InternalLoadBusiness));
            }
            catch
            {
                _isRefreshingPage = false;
                throw;
            }

            _isRefreshingPage = false;
		}

        //刷新网页窗体
        public void ReloadPageContent(string pageNo)
        {
            // Selector "5" skips the local query and loads the remote page into the iframe; every
            // other selector renders local data and the dropdown.
            if (controlFlag == "5")
            {
                #region 信用证查询
                string encodeKey = "ENCODE_KEY_PLACEHOLDER";
                string databasename = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.DataBaseName;
                // The user id and database name are encoded with the same key before being placed
                // on the query string.
                string encodedUserid = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(userid, encodeKey);
                databasename = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(databasename, encodeKey);

                //显示控制
                mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
                string style = "html-company-BusinessCenter04.xslt";

                mshtml.IHTMLElement content1 = document.getElementById("content");

                //--清空数据，为快速响应
                string sXml1 = "<NewDataSet></NewDataSet>";

                // An empty data set is rendered first so the old content disappears before the
                // iframe loads.
                content1.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(sXml1, style, string.Format("PageNo,{0}", pageNo));

                //数据绑定
                mshtml.IHTMLFrameBase iframe1 = document.getElementById("iframe1") as mshtml.IHTMLFrameBase;
                string strURL = ApplicationManager.Instance.CommonSettings.SiteUrl;
                // Appended as an extra query segment, giving each second a distinct URL.
                string tiemstring = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                string language = ApplicationManager.Instance.CommonSettings.UILanguage;
                // UILanguage "Default" selects ChaXun.aspx; any other language selects
                // ChaXun_EN.aspx.
                if (language == "Default")
                {
                    strURL = strURL + "/ChaXun/ChaXun.aspx?userid=" + encodedUserid + "&databasename=" + databasename + "&" + tiemstring + "";
                }
                else
                {
                    strURL = strURL + "/ChaXun/ChaXun_EN.aspx?userid=" + encodedUserid + "&databasename=" + databasename + "&" + tiemstring + "";
                }

                iframe1.src = strURL;
                #endregion 信用证查询
            }
            else//默认加载企业的3种业务
            {
                #region 三种业务
                System.Data.DataSet ds = companyLogic.GetM01OfUser_01(userid, controlFlag, searchType, searchValue);

                mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
                string sXml;
                // Line breaks in the XML are replaced with spaces before the transform.
                sXml = ds.GetXml().Replace("\r\n", " ");
                string style;
                style = "html-company-BusinessCenter.xslt";
                // Selector "1" or any unlisted value uses the default stylesheet; "2", "3" and "4"
                // each use their own.
                if (controlFlag == "1")
                {//所有
                    style = "html-company-BusinessCenter.xslt";
                }
                else if (controlFlag == "2")
                {//进口
                    style = "html-company-BusinessCenter01.xslt";
                }
                else if (controlFlag == "3")
                {//出口
                    style = "html-company-BusinessCenter02.xslt";
                }
                else if (controlFlag == "4")
                {//信用证
                    style = "html-company-BusinessCenter03.xslt";
                }
                mshtml.IHTMLElement content = document.getElementById("content");
                content.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(sXml, style, string.Format("PageNo,{0}", pageNo));


                // A second query supplies the dropdown entries; each row's M0104 becomes one
                // addSelect call.
                System.Data.DataSet ds01 = companyLogic.GetM01OfUser_02(userid, controlFlag);
                for (int i = 0; i < ds01.Tables[0].Rows.Count; i++)
                {
                    #region 业务下拉列表框
                    if (document.parentWindow == null)
                    {
                        Console.WriteLine(3);
                    }

                    // Backslashes are escaped first so the backslashes added for quotes and line
                    // breaks are not doubled; A'B reaches the script as 'A\'B'.
                    document.parentWindow.execScript("addSelect('" + ds01.Tables[0].Rows[i]["M0104"].ToString().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "');", "javascript");
                    #endregion 业务下拉列表框
                }
                // Selects the jumpMenu option whose value equals searchType, then calls
                // replaceAllSelectControls inside try so a missing function raises no script
                // error.
                document.parentWindow.execScript("for(var i=0;i<jumpMenu.options.length;i++){" +
                "if(jumpMenu.options[i].value=='" + searchType.Replace("'", "\\'") + "'){jumpMenu.options[i].selected='selected';}" +
                "}" +
                "try{replaceAllSelectControls();}catch(ex){};", "javascript");
                #endregion
            }
        }

		//新建业务
		public void btnAdd_Click()
		{
			// Adding is allowed only when the company row exists and its A0445 is "1"; otherwise
			// message X1/100 is shown.
			DataSet ds = companyLogic.GetCompanyInfo(userid);
			if(ds.Tables[0].Rows.Count > 0)
			{
				if(ds.Tables[0].Rows[0]["A0445"].ToString().Trim().Equals("1"))
				{
					AddBusinessWeb AddWeb = new AddBusinessWeb();
					if(AddWeb.ShowDialog() == DialogResult.OK)
					{
                        // After a confirmed add, loading is paused and the sync subscription is
                        // dropped; the refreshed page has to reach OnLoad again, which restores
                        // both.
                        _isPageLoaded = false;

                        //刷新后保证网站同企业同布
                        SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDataEvent);
                        //Refresh
                        object refresh = null;
                        axWebBrowser1.Refresh2(ref refresh);
					}
				}
				else
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","100", 0);
				}
			}
			else
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","100", 0);
			}
		}

		//初始化会话 begin 
        public void btnDelete_Click(string tM0101, string tM0102)
        {
            // Only the confirmation runs here; the delete itself continues in the session handlers
            // once the server answers.
            DialogResult tempResult = MessageBox.Show("确定删除该业务吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (tempResult == DialogResult.Yes)
            {
                this.selM0101 = tM0101;
                this.selM0102 = tM0102;
                this.sessionState = false;
                this.flagEvent = "1";
                // The browser stays disabled until a server reply or a refused login re-enables
                // it, blocking other clicks meanwhile.
                ControlWebBrowser(this.axWebBrowser1, false);
                this.session.Start();
            }
		}

		//查看业务明细
        public void btnIn_Click(string tM0101, string tM0102, string tM0108, string tM0107)
        {
            // M0102 "0" shows message X1/151 instead of opening; a business with no M01 row
            // returns silently.
            if (tM0102 != "0")
            {
                DataSet ds = companyLogic.GetM01OfUser(tM0101, tM0102);

                if (ds.Tables[0].Rows.Count == 0)
                {
                    return;
                }
                // Opened non-modal, so several detail windows can be open at once.
                BusinessManagerWeb AddWindow = new BusinessManagerWeb(tM0101, tM0102, tM0108, tM0107);
                AddWindow.Show();
            }
            else
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "151", 50);
            }
        }

		//删除业务 调用服务器接口 begin
        /// <summary>
        /// 消息处理委托过程:Started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Session_Started_Async(object sender, Sydelia.March.SessionEventArgs e)
        {
            try
            {
                // Logs in with the current account; the LoginAck arrives through
                // Session_MessageReceived_Async.
                Sydelia.March.Message.Binary.CommonMessage loginMessage = new Sydelia.March.Message.Binary.CommonMessage((int)MessageId.Login);
                loginMessage.String0 = ApplicationManager.Instance.Account.Username;
                loginMessage.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(loginMessage);
            }
            catch (Exception ex)
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }

        /// <summary>
        /// 消息处理委托过程:Closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Session_Closed_Async(object sender, Sydelia.March.SessionEventArgs e)
        {
            try
            {
                // Every handler that closes the session sets sessionState to true first, so a
                // close reaches this branch only while a delete is still waiting.
                if (!this.sessionState)
                {
                    Exception ex = new Exception("连接失败9!");
                    ApplicationManager.Instance.Exit(ex);
                }
            }
            catch (Exception ex)
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
                ApplicationManager.Instance.Exit(ex);
            }
        }

        private void Session_ExceptionCaught_Async(object sender, Sydelia.March.ExceptionEventArgs e)
        {
            // Any session exception ends the application with that cause.
            ApplicationManager.Instance.Exit(e.Cause);
        }

        /// <summary>
        /// 用户请求删除业务 根据服务端回应进行处理。
        /// </summary>
        /// <param name="e"></param>
        private void SessionMessageReceivedHandler(Sydelia.March.SessionEventArgs e)
        {
            // Runs on the UI thread through BeginInvoke. A message that is not a CommonMessage
            // leaves message null, and the resulting exception is shown as a message.
            try
            {
                Sydelia.March.Message.Binary.CommonMessage message = e.Message as Sydelia.March.Message.Binary.CommonMessage;

                switch (message.Id)
                {
                    //处理服务端回应
                    case (int)MessageId.MSG_RESULT_MANAGER_M01:
                        string resultMsg = message.String1;

                        // Result "0" means success and syncs tables M01 and C02; "1" and any other
                        // value show messages 152 and 153.
                        if (resultMsg == "0")
                        {
                            SyncTablesHelper sTable = new SyncTablesHelper();
                            sTable.Sync(new string[] { "M01", "C02" });
                        }
                        else if (resultMsg == "1")
                        {
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "152", 50);
                        }
                        else
                        {
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "153", 50);
                        }
                        // sessionState must become true before Close, or Session_Closed_Async
                        // would call ApplicationManager.Instance.Exit.
                        sessionState = true;
                        session.Close();

                        ControlWebBrowser(this.axWebBrowser1, true);
                        break;
                    // The browser is enabled again on this path as well.
                    case (int)MessageId.CommonNack:
                        Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(message.String1.Trim(), 0);
                        sessionState = true;
                        session.Close();

                        ControlWebBrowser(this.axWebBrowser1, true);
                        break;
                    default:
                        // Int0 equal to 0 means the login succeeded. flagEvent "1" then sends the
                        // pending delete for the stored business numbers. A refused login closes
                        // the session and enables the browser again.
                        if (message.Id == (int)MessageId.LoginAck && message.Int0 == 0)
                        {
                            switch (this.flagEvent)
                            {
                                case "1":
                                    Sydelia.March.Message.Binary.CommonMessage Cmessage = new Sydelia.March.Message.Binary.CommonMessage((int)MessageId.MSG_UPDATE_M01);
                                    Cmessage.String0 = selM0101;
                                    Cmessage.String1 = selM0102;
                                    session.Send(Cmessage);
                                    break;
                            }
                        }
                        else if (message.Id == (int)MessageId.LoginAck)
                        {
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！", 0);
                            sessionState = true;
                            session.Close();

                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }
        /// <summary>
        /// BeginInvoke queues the handler on the control's UI thread without waiting for it.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, Sydelia.March.SessionEventArgs e)
        {
            try
            {
                SessionMessageReceivedDelegate de = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
                this.BeginInvoke(de, e);
            }
            catch (Exception ex)
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }

		//删除业务 end
        /// <summary>
        /// 菜单项
        /// </summary>
        /// <param name="menuItemName"></param>
        public void MenuItemSelect(string menuItemName)
		{
			((MainForm)this.ParentForm).MenuItemSelect(menuItemName);
		}

        #region 事件处理
        //订阅同步客户端的信号
        private void SyncDataEvent(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                SyncDataEventDelegate de = new SyncDataEventDelegate(this.SyncDataEvent_Process);
                // Queued onto the UI thread so the page is only touched from there.
                this.BeginInvoke(de, sender, args);
            }
            catch (Exception ex)
            {
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }

        private void SyncDataEvent_Process(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                // Only a successful M01 sync reloads, using the stored page selector and filter;
                // loadBusiness drops the call if the page is not loaded or is already refreshing.
                if (args.TableName == "M01" && args.SyncState == SyncState.Success)
                {
                    this.loadBusiness(paraForm.BusinessCenterPageNo, this.searchType, this.searchValue);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed background reload shows nothing to the user.
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Exception, ex);
            }
        }

        #endregion


        /// <summary>
        /// 取消订阅同步数据的信号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BusinessCenterWebCtrl_HandleDestroyed(object sender, System.EventArgs e)
        {
            // Unsubscribing here stops the shared SyncDatabase instance from invoking a control
            // whose handle is gone.
            SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDataEvent);
        }

        #region ISwitchableControl 成员
        public void Activate()
        {
        }

        public void Deactivate()
        {
        }
        #endregion
    }
}

/*
 * Shows the signed-in user's A04 company record in an embedded browser page and submits it for
 * registration over a messaging session. OnLoad fills the shared XmlDocument from the user's
 * existing A04 rows, or from a blank template, and renders it through an XSLT into the page's
 * "content" element. RegComplete later reads and validates fields from that same document. When
 * validation passes, it disables the page and starts the session. The started handler sends a
 * login message, the login reply sends 33319 while flagEvent is "1", and the final reply closes
 * the session and re-enables the page. sessionState marks whether a close is expected: an
 * unexpected close, or any session exception, exits the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Data;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.March.Message;
using Sydelia.March;
using Sydelia.March.Message.Binary ;
using mshtml;                 
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Admin;
using Sydelia.SimTradeV4.Client.Utility;
namespace Sydelia.SimTradeV4.Client.CompanyAdmin {
	/// <summary>
	/// CompanyInfoWebCtrl 开户申请及公司信息完善
	/// </summary>
	public class CompanyInfoWebCtrl : WebContainerControl, ISwitchableControl
	{
		/// <summary>
		/// Has the same signature as SessionMessageReceivedHandler, so that handler can be queued
		/// through BeginInvoke with the event arguments.
		/// </summary>
		delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private CompanyInfoWebForm companyInfoWebForm;
        private System.ComponentModel.Container components = null;
        private string fA0401 = "";// 登陆用户名
        private string fA0418 = "";// 图像文件用户编号
        /// <summary>
        /// Created once in the constructor and started again by each RegComplete submission; its
        /// four events are wired before any Start.
        /// </summary>
        private ISession session = null;
        /// <summary>
        /// Only RegComplete sets "1". The login reply handler sends 33319 only while it holds "1";
        /// with any other value a successful login leads to nothing further.
        /// </summary>
        private string flagEvent = "0";
        /// <summary>
        /// False only between a submission and its reply. Session_Closed_Async exits the
        /// application if the session closes while it is false, so every reply path sets it back to
        /// true before calling Close.
        /// </summary>
        private bool sessionState = true;
        /// <summary>
        /// Filled by OnLoad and read by RegComplete through "//" XPath lookups.
        /// </summary>
        private XmlDocument doc = new XmlDocument();
        /// <summary>
        /// 1 when OnLoad found an existing A04 row for the user and 0 when it rendered the blank
        /// template; RegComplete refuses to submit while it is 0.
        /// </summary>
        private int flag = 0;
		
		/// <summary>
		/// The form passed in is kept so Exit can close it; the page is bound before the account
		/// values are read and the session is built.
		/// </summary>
		public CompanyInfoWebCtrl(CompanyInfoWebForm f){
			this.companyInfoWebForm=f;
			InitializeComponent();
			this.InitializeWebControl(this,this.axWebBrowser1, "html-company-CompanyInfo.html");
			fA0401=ApplicationManager.Instance.Account.Username;
			fA0418=ApplicationManager.Instance.Account.ExternalUserId;//上传此字段
            // Handlers are attached only here; the session is not started until RegComplete passes
            // validation.
            session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            session.Closed += new SessionEventHandler(Session_Closed_Async);
            session.ExceptionCaught += new ExceptionEventHandler(Session_ExceptionCaught_Async);
            session.MessageReceived += new SessionEventHandler(Session_MessageReceived_Async);
            session.Started += new SessionEventHandler(Session_Started_Async);
		}

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base control dispose
        /// itself and its child controls, including the browser.
        /// </summary>
        protected override void Dispose(System.Boolean disposing)
        {
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }       
		/// <summary>
		/// The browser fills the whole control, and its ActiveX state is read from the resources
		/// stored for this type.
		/// </summary>
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CompanyInfoWebCtrl));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(576, 472);
            this.axWebBrowser1.TabIndex = 0;
            
			// 
			// CompanyInfoWebCtrl
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "CompanyInfoWebCtrl";
            this.Size = new System.Drawing.Size(576, 472);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);
		}
        //页面装载
		public void OnLoad(){
            
            // A row count above zero means the user already has an A04 record; GetXml gives the
            // dataset's own XML, which is why later lookups search with "//".
            AdminLogic a = new AdminLogic();
            DataSet dsOpAccount = a.GetA04OfUser(fA0401);
            if(dsOpAccount.Tables [0].Rows.Count>0)
            {
                doc.LoadXml(dsOpAccount.GetXml());
                flag=1;
            }
            else
            {
                // No stored record: the template carries only the username, the image user id and
                // the defaults, and flag 0 blocks RegComplete from submitting it.
                doc.LoadXml(getXML1());
                flag=0;
            }
            // The page must already be loaded and contain an element with id "content"; otherwise
            // iHE is null and the assignment below throws.
            IHTMLDocument2 idoc = (IHTMLDocument2)axWebBrowser1.Document;
            IHTMLWindow2 hW = idoc.parentWindow;
            IHTMLElement iHE = ((IHTMLDocument3)idoc).getElementById("content");

            // The XSLT turns the record XML into the HTML that replaces the element's contents, so
            // each OnLoad redraws the form from doc.
            iHE.innerHTML = XsltReader.Transform(doc.InnerXml, "html-company-CompanyInfo.xslt");
            
		}
        //采集数据到xml
		public void RegCompany(){
            // The registration dialog is offered only while A0445 is not 1; when it is 1, message
            // 161 is shown instead.
            if (ApplicationManager.Instance.Account.A0445 != 1) {
				// 弹出注册窗口
				RegCompanyinfoWebCtrl f=new RegCompanyinfoWebCtrl("3");
				f.ShowDialog();
				// Only formRet 1 reruns OnLoad, so flag and doc then reflect the record stored
				// through the dialog.
				if(f.formRet==1){
					this.OnLoad();
				}
			}
			else{
				 SimMessageWeb.ShowSimMessageWebForm("X1","161",50);
			}
		}
        //关闭程序
        public void Exit() {
            // Closes the form passed to the constructor.
            this.companyInfoWebForm.Close();
        }
        //判断字符串中是否有汉字
        public bool HasChineseCharacter(string text)
        {
            // True when at least one character in the range U+4E00 to U+9FA5 appears anywhere, so
            // "ABC公司" passes and "ABC" fails; a null text makes Regex.IsMatch throw.
            return Regex.IsMatch(text, @"[\u4e00-\u9fa5]+");
        }
        public void RegComplete()
        {
            // Submission is refused when A0445 is already 1 (message 162) or when no stored record
            // was loaded (message 163), before any field is read.
            if (ApplicationManager.Instance.Account.A0445 == 1)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "162", 50);
                return;
            }

            if (flag == 0)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "163", 50);
                return;
            }
            //获取xml中的值
            //get value
            String A0426 = "";
            String A0407 = "";
            String A0438 = "";
            String A0408 = "";
            String A0439 = "";
            String A0405 = "";
            String A0406 = "";
            String A0409 = "";
            String A0410 = "";
            String A0413 = "";
            String A0414 = "";
            String A0417 = "";
            String A0423 = "";
            String A0424 = "";
            try
            {
                // A missing node makes SelectSingleNode return null and InnerText throw; the catch
                // turns that into an empty string, which then fails the matching check below.
                A0426 = doc.SelectSingleNode("//A0426").InnerText.ToString();
            }
            catch { A0426 = ""; }
            try { A0407 = doc.SelectSingleNode("//A0407").InnerText.ToString(); }
            catch { A0407 = ""; }
            try { A0438 = doc.SelectSingleNode("//A0438").InnerText.ToString(); }
            catch { A0438 = ""; }
            try { A0408 = doc.SelectSingleNode("//A0408").InnerText.ToString(); }
            catch { A0408 = ""; }
            try { A0439 = doc.SelectSingleNode("//A0439").InnerText.ToString(); }
            catch { A0439 = ""; }
            try { A0405 = doc.SelectSingleNode("//A0405").InnerText.ToString(); }
            catch { A0405 = ""; }
            try { A0406 = doc.SelectSingleNode("//A0406").InnerText.ToString(); }
            catch { A0406 = ""; }
            try { A0409 = doc.SelectSingleNode("//A0409").InnerText.ToString(); }
            catch { A0409 = ""; }
            try { A0410 = doc.SelectSingleNode("//A0410").InnerText.ToString(); }
            catch { A0410 = ""; }
            try { A0413 = doc.SelectSingleNode("//A0413").InnerText.ToString(); }
            catch { A0413 = ""; }
            try { A0414 = doc.SelectSingleNode("//A0414").InnerText.ToString(); }
            catch { A0414 = ""; }
            try { A0417 = doc.SelectSingleNode("//A0417").InnerText.ToString(); }
            catch { A0417 = ""; }
            try { A0423 = doc.SelectSingleNode("//A0423").InnerText.ToString(); }
            catch { A0423 = ""; }
            try { A0424 = doc.SelectSingleNode("//A0424").InnerText.ToString(); }
            catch { A0424 = ""; }
            //数据检查
            //data check
            if (A0426 == "SL" || A0426 == "")
            {
                //请选择适用法律 Please choose the applicable law
                SimMessageWeb.ShowSimMessageWebForm("X1", "164", 50);
                return;
            }
            // Bounds are inclusive and count UTF-16 characters: a 6-character name with at least
            // one ideograph passes, while 5 or 41 characters fail.
            if (!HasChineseCharacter(A0407)
                || A0407.Length < 6
                || A0407.Length > 40)
            {
                // 请填写单位名称 and Full name of firm hint is <6< or >40<
                SimMessageWeb.ShowSimMessageWebForm("X1", "165", 50);
                return;
            }
            if (!HasChineseCharacter(A0438)
                || A0438.Length < 4
                || A0438.Length > 9)
            {
                // 请填写注册地 and Place of registration hint is <4< or >9<
                SimMessageWeb.ShowSimMessageWebForm("X1", "166", 50);
                return;
            }
            // No ideograph is required here, only a length from 20 to 60 inclusive.
            if (A0408.Length < 20
                || A0408.Length > 60)
            {
                // 请填写商业登记号 and Business Reg. no. hint is <20< or >60<
                SimMessageWeb.ShowSimMessageWebForm("X1", "167", 50);
                return;
            }
            if (A0439.Length < 8
                || A0439.Length > 20)
            {
                //请填写公司编号 and Registration no./company id hint is <8< or >20<
                SimMessageWeb.ShowSimMessageWebForm("X1", "168", 50);
                return;
            }
            if (!HasChineseCharacter(A0405)
                || A0405.Length < 2
                || A0405.Length > 5)
            {
                //请填写法定代表人 and Representative hint is <2< or >5<
                SimMessageWeb.ShowSimMessageWebForm("X1", "169", 50);
                return;
            }
            if (A0406.Length < 3
                || A0406.Length > 20)
            {
                //请填写身份证件号码 and ID Number hint is <3< or >20<
                SimMessageWeb.ShowSimMessageWebForm("X1", "170", 50);
                return;
            }          
            if (!HasChineseCharacter(A0409)
                || A0409.Length < 10
                || A0409.Length > 60)
            {
                //清填写公司地址 and Place of business hint is <10< or >60<
                SimMessageWeb.ShowSimMessageWebForm("X1", "171", 50);
                return;
            }
            if (A0410.Length < 20
                || A0410.Length > 90)
            {
                // 请填写公司业务范围 and Business scope hint is <20< or >90<
                SimMessageWeb.ShowSimMessageWebForm("X1", "172", 50);
                return;
            }
            if (A0413.Length < 5
                || A0413.Length > 20)
            {
                //请填写公司电话 and Tel no. hint is <5< or >20<
                SimMessageWeb.ShowSimMessageWebForm("X1", "173", 50);
                return;
            }
            if (A0414.Length <5
                || A0414.Length > 20)
            {
                //请填写公司传真 and Fax no. hint is <5<or>20<
                SimMessageWeb.ShowSimMessageWebForm("X1", "174", 50);
                return;
            }

            if (A0417.Length < 5 
                || A0417.Length > 10)
            {
                //请填写公司邮编 and Postal code hint is <5< or >10<
                SimMessageWeb.ShowSimMessageWebForm("X1", "175", 50);
                return;
            }

            // The profile and the articles below have only lower bounds: at least 50 characters
            // including an ideograph, and at least 100 characters of any kind.
            if (!HasChineseCharacter(A0423)
                || A0423.Length < 50)
            {
                //请填写公司简介 and Profile of the firm
                SimMessageWeb.ShowSimMessageWebForm("X1", "176", 50);
                return;
            }
            if (A0424.Length <100 )
            {
                //请填写公司章程 and Articles of Incorporation
                SimMessageWeb.ShowSimMessageWebForm("X1", "177", 50);
                return;
            }
            // Order matters: sessionState turns false before Start so an unexpected close exits,
            // flagEvent "1" makes the login reply send 33319, and the page stays disabled until a
            // reply handler re-enables it.
            sessionState = false;
            flagEvent = "1";// 提交进入事件处理判断
            ControlWebBrowser(axWebBrowser1, false);// 屏蔽界面
            session.Start();
        }
        #region 拿到xml

        /// <summary>
        /// Builds a blank A04 record holding only the username, the image user id and the defaults
        /// A0426 "SL" and A0415 "01.gif", wrapped in NewDataSet like the dataset XML used
        /// otherwise.
        /// </summary>
        private String getXML1()
        {
            String aa = "<NewDataSet><A04>" +
                        "<A0401>" + fA0401 /*登陆用户名*/ + "</A0401>" +
                        "<A0402></A0402>" +
                        "<A0426>SL</A0426>" +
                        "<A0425></A0425>" +
                        "<A0403></A0403>" +
                        "<A0404></A0404>" +
                        "<A0405></A0405>" +
                        "<A0406></A0406>" +
                        "<A0428></A0428>" +
                        "<A0407></A0407>" +
                        "<A0408></A0408>" +
                        "<A0438></A0438>" +
                        "<A0439></A0439>" +
                        "<A0409></A0409>" +
                        "<A0410></A0410>" +
                        "<A0411></A0411>" +
                        "<A0412></A0412>" +
                        "<A0413></A0413>" +
                        "<A0414></A0414>" +
                        "<A0415>01.gif</A0415>" +
                        "<A0417></A0417>" +
                        "<A0418>" + fA0418 /*pImgNum图像文件用户编号*/ + "</A0418>" +
                        "<A0419></A0419>" +
                        "<A0421></A0421>" +
                        "<A0422></A0422>" +
                        "<A0423></A0423>" +
                        "<A0424></A0424>" +
                        "<A0416></A0416>" +
                        "<A0427></A0427>" +
                        "<A0429></A0429>" +
                        "<A0430></A0430>" +
                        "<A0431></A0431>" +
                        "<A0432></A0432>" +
                        "<A0433></A0433>" +
                        "<A0434></A0434>" +
                        "<A0435></A0435>" +
                        "<A0436></A0436>" +
                        "<A0437></A0437>" +
                        "<A0440></A0440>" +
                        "<A0441></A0441>" +
                        "<A0442></A0442>" +
                        "<A0443></A0443>" +
                        "<A0444></A0444>" +
                        "<A0445></A0445>" +
                        "</A04></NewDataSet>";
            return aa;
        }

        #endregion
        #region Image_Click
        /// <summary>
        /// The face dialog's result is not consulted; A04 and M01 are resynced every time, and only
        /// a successful sync reloads and re-enables the page.
        /// </summary>
        public void Img_Click()
        {
            ModifyFace f = new ModifyFace();
            f.ShowDialog();
            SyncTablesHelper sync = new SyncTablesHelper();
            if (sync.Sync(new String[] { "A04", "M01" }))
            {
                Object URL = null;
                // Refresh2 with a null level reloads the current page, and the page is then
                // re-enabled.
                this.axWebBrowser1.Refresh2(ref URL);
                this.ControlWebBrowser(this.axWebBrowser1, true);
            }  
        }
        #endregion
        #region 弹出信息框
        public void MessageBox(string info)
        {
            // Shows the given text without a modal button set.
            SimMessageWeb.ShowSimMessageWebForm(info,Sydelia.SimTradeV4.Client.SimMessage.Modal.None);
        }
        #endregion
        #region 消息处理Session
        private void Session_Started_Async(Object sender, SessionEventArgs e)
        {
            try
            {
                // Sent as soon as the session starts, carrying the account's username and
                // password; SessionMessageReceivedHandler treats 34310 as the answer and reports a
                // login failure when its Int0 is non-zero.
                CommonMessage m = new CommonMessage(34309);
                m.String0 = ApplicationManager.Instance.Account.Username;
                m.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(m);
            }
            catch (Exception ex)
            {
                // Any failure while building or sending the message ends the application.
                ApplicationManager.Instance.Exit(ex);
            }
        }
        // 关连接发生异常时处理
        private void Session_Closed_Async(Object sender, SessionEventArgs e)
        {
            try
            {
                // Reply handlers set sessionState to true before closing, so only a close during a
                // pending submission reaches Exit.
                if (!this.sessionState)
                {
                    Exception ex = new Exception("连接失败11!");
                    ApplicationManager.Instance.Exit(ex);
                }

            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }
        // 服务器异常发生处理
        private void Session_ExceptionCaught_Async(Object sender, ExceptionEventArgs e)
        {
            // Every session exception ends the application with its cause.
            ApplicationManager.Instance.Exit(e.Cause);
        }
        // 收到信息处理
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage leaves m null, so m.Id throws and the
                // catch exits the application; ids not listed below fall through with no action.
                CommonMessage m = e.Message as CommonMessage;
                CommonMessage cm;
                switch (m.Id)
                {
                    case 33320:
                        String ret = m.String1;
                        String retextid = m.String0;
                        // A "0" result re-syncs A04 and M01. The page is re-enabled only if that
                        // sync succeeds, and the session is closed here.
                        if (ret == "0")
                        {
                            this.sessionState = true;
                            this.session.Close();
                            SyncTablesHelper sync = new SyncTablesHelper();
                            if (sync.Sync(new String[] { "A04", "M01" }))
                            {
                                ControlWebBrowser(axWebBrowser1, true);// 解开mstclass
                            }
                        }
                        else
                        {
                            // A non-"0" String1 is shown to the user as the message text before
                            // the session is closed.
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ret, Modal.OK);
                            this.sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(axWebBrowser1, true);// 解开mstclass
                        }
                        break;
                    case 33033:
                        // The Yes/No answer is not used; the page is re-enabled and the session
                        // closed either way.
                        Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String1.Trim(), Modal.YesNo);
                        ControlWebBrowser(axWebBrowser1, true);// 解开mstclass
                        this.sessionState = true;
                        this.session.Close();
                        break;
                    case 34310:
                        // A non-zero Int0 on the login reply stops here, closing the session and
                        // re-enabling the page.
                        if (m.Int0 != 0)
                        {
                            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！");
                            this.sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(axWebBrowser1, true);// 解开mstclass
                            break;
                        }
                        switch (this.flagEvent)
                        {
                            case "1":
                                cm = new CommonMessage(33319);
                                cm.String0 = fA0401;
                                this.session.Send(cm);
                                break;
                            default:
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }
        // 收到信息处理
        private void Session_MessageReceived_Async(Object sender, SessionEventArgs e)
        {
            try
            {
                // BeginInvoke queues the handler on the thread that owns this control's handle and
                // returns at once, so browser and dialog calls run there and the session thread
                // does not wait for them.
                System.Delegate myDelegate = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
                Object[] args = new Object[] { e };
                this.BeginInvoke(myDelegate, args);
            }
            catch (Exception ex)
            {
                // If BeginInvoke throws, for example because no window handle exists yet, only its
                // message is shown and the session message is not processed.
                Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message);
            }
        }

        #endregion
        #region 操作注意事项
        /// <summary>
        /// Forwards to the main form; ParentForm must be a MainForm, or the cast throws.
        /// </summary>
        public void MenuItemSelect(string menuItemName)
        {
            ((MainForm)ParentForm).MenuItemSelect(menuItemName);
        }
        #endregion
        #region 实现接口ISwitchableControl
        /// <summary>
        /// Required by ISwitchableControl; switching to or away from this control does nothing.
        /// </summary>
        public void Activate()
        {
        }
        public void Deactivate()
        {
        }
        #endregion
	}
}

/*
 * Runs a dialog that links the signed-in company to another company as a new business, using an
 * HTML page in a hosted web browser. The public button methods copy the page's values into fields,
 * set the `flagEvent` step marker and start `session`. On start the session sends the account
 * credentials (34309). A 34310 reply sends the company lookup (33283), and the 33284 lookup result
 * is written back into the page. In the add flow that result is followed by the add request
 * (33285), whose 33286 reply syncs local tables and closes the form with OK. Session callbacks are
 * moved onto the form's thread with `BeginInvoke` before they touch the page or the session.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// AddBusinessWeb 的摘要说明。
	/// </summary>
    public class AddBusinessWeb : Sydelia.SimTradeV4.Client.UI.WebContainerForm
    {
        private System.Windows.Forms.Panel panel1;
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Created once in AddBusinessWeb_Load and started again for each check or add. Each reply
        /// path that ends a request closes it.
        /// </summary>
        ISession session = null;
        CompanyLogic companyLogic = new CompanyLogic();
        /// <summary>
        /// Step marker the reply handler reads: "1" is a lookup-only check, "2" is an add waiting
        /// for its lookup, "3" means the add request has been sent, and "0" is idle.
        /// </summary>
        string flagEvent = "0";
        /// <summary>
        /// Set to false when a request starts and back to true on the paths that close the session.
        /// </summary>
        bool sessionState = true;
        /// <summary>
        /// M0103, M0111, M0107 and M0113 keep the page input from a button click until the
        /// asynchronous replies arrive. M0104 is filled from the lookup reply, and getXML reads all
        /// five.
        /// </summary>
        private string M0103 = "";
        private string M0104 = "";
        private string M0111 = "";
        private string M0107 = "0";
        private string M0113 = "";
        /// <summary>
        /// Read once, when the form is built, and sent as the user in the 33285 add request. The
        /// credential and lookup requests read Username again at send time.
        /// </summary>
        private string userid = ApplicationManager.Instance.Account.Username;

        /// <summary>
        /// Signature used to hand a received message to SessionMessageReceivedHandler through
        /// `BeginInvoke`.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

        public AddBusinessWeb()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddBusinessWeb));
            this.panel1 = new System.Windows.Forms.Panel();
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.axWebBrowser1});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(924, 638);
            this.panel1.TabIndex = 0;
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.ContainingControl = this;
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(924, 638);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // AddBusinessWeb
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(924, 638);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.panel1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddBusinessWeb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AddBusinessWeb";
            this.Load += new System.EventHandler(this.AddBusinessWeb_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Loads the page and wires the session events but does not start the session.
        /// btnCheck_Click and btnAdd_Click start it later.
        /// </summary>
        private void AddBusinessWeb_Load(object sender, System.EventArgs e)
        {


            //InitializeWebControl
            this.InitializeWebControl(this, axWebBrowser1, "html-company-AddBusiness.html");
            session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            session.Closed += new SessionEventHandler(this.Session_Closed_Async);
            session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
            session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
            session.Started += new SessionEventHandler(this.Session_Started_Async);
        }
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
            try
            {
                // Every session start sends the username and password first. No lookup or add goes
                // out until the 34310 reply comes back with Int0 equal to 0.
                CommonMessage request = new CommonMessage(34309);
                request.String0 = ApplicationManager.Instance.Account.Username;
                request.String1 = ApplicationManager.Instance.Account.Password;
                
                e.Session.Send(request);
            }
            catch (System.Exception ex)
            {
                // Any failure while sending ends the application instead of leaving the page
                // waiting.
                ApplicationManager.Instance.Exit(ex);
            }
        }
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            // Also passes true to ControlWebBrowser, as the reply paths do after they close the
            // session.
            this.ControlWebBrowser(this.axWebBrowser1,true);
        }
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        /// <summary>
        /// Runs on the form's thread. It dispatches on the message Id and uses `flagEvent` to
        /// choose the next request or to end the current one.
        /// </summary>
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage gives null here. Reading its Id then
                // throws, and the catch below exits the application.
                CommonMessage request = e.Message as CommonMessage;
                string retStr;
                switch (request.Id)
                {
                    
                    // String0 holds the text stored in M0104 and shown on the page. String1 is a
                    // status where "0" is success. String2 is a photo file name appended to
                    // UserUrl + "/photo/".
                    case 33284  ://查询用户
                        string _C0301 = request.String0;
                        string _C0302 = request.String1;
                        string _C0303 = request.String2;
                        M0104 = _C0301;
                        string imgUrl = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/";
                        if (_C0302 == "0")
                        {
                            mshtml.HTMLDocument doc1 = (mshtml.HTMLDocument)(this.axWebBrowser1.Document);
                            mshtml.IHTMLWindow2 w = doc1.parentWindow;
                            // Backslashes are doubled before quotes are escaped, so the text stays
                            // inside the single-quoted script string. For example, O'Neil becomes
                            // O\'Neil. If quotes were escaped first, the backslash just added
                            // would be doubled as well.
                            w.execScript(string.Format("SetM0104('{0}',0)", _C0301.Trim().Replace("\\", "\\\\").Replace("'", "\\'")), "javascript");
                            w.execScript(string.Format("mface.src='{0}'", (imgUrl + _C0303).Replace("\\", "\\\\").Replace("'", "\\'")), "javascript");

                            // In the add flow a successful lookup leads straight into the add
                            // request. M0104 was set above, so getXML includes the looked-up
                            // value.
                            if (flagEvent.Equals("2"))
                            {
                                flagEvent = "3";
                                CommonMessage requestEvent = new CommonMessage(33285);   //添加业务
                                requestEvent.String0 = userid;
                                requestEvent.String1 = getXML();
                                session.Send(requestEvent);
                            }
                            else
                            {
                                // A check ends here: the session is closed and the marker goes
                                // back to idle.
                                flagEvent = "0";
                                sessionState = true;
                                session.Close();
                                this.ControlWebBrowser(this.axWebBrowser1,true);
                            }
                        }
                        else
                        {
                            mshtml.HTMLDocument doc2 = (mshtml.HTMLDocument)(this.axWebBrowser1.Document);
                            mshtml.IHTMLWindow2 w = doc2.parentWindow;
                            retStr = string.Empty;
                            // Status codes "1" to "6" each map to a fixed message. Any other
                            // non-zero code leaves retStr empty but still calls SetM0104 with
                            // status 1.
                            switch (_C0302)
                            {
                                case "1":
                                    retStr = "找不到该公司！";
                                    break;
                                case "2":
                                    retStr = "不能与同组人员建立业务！";
                                    break;
                                case "3":
                                    retStr = "我方业务数量超出系统限制，无法建立新业务！";
                                    break;
                                case "4":
                                    retStr = "对方业务数量超出系统限制，无法建立新业务！";
                                    break;
                                case "5":
                                    retStr = "您的市场开发阶段业务数量已满（最大25笔），请删除不需要的业务后再发送！";
                                    break;
                                case "6":
                                    retStr = "对方市场开发阶段业务数量已满（最大25笔），请等待对方删除不需要的业务后再发送！";
                                    break;
                            }
                            
                            // The fixed messages contain no quote or backslash, so they are
                            // inserted without escaping.
                            w.execScript(string.Format("SetM0104('{0}',1)", retStr), "javascript");
                            sessionState = true;
                            session.Close();
                            this.ControlWebBrowser(this.axWebBrowser1,true);
                        }
                        break;
                    case 33286  ://添加业务
                        string _C0305 = request.String1;
                        // The reply's String1 is trimmed and parsed. For example, " 12 " gives 12,
                        // which counts as success. "-1" shows message 130, and 0 or any other
                        // negative value shows message 131. Text that is not a number throws, and
                        // the catch below exits the application.
                        long retInt = long.Parse(_C0305.Trim());
                        if (retInt > 0)
                        {

                            SyncTablesHelper helper = new SyncTablesHelper();
                            // Refreshes the three local tables after a successful add. If this
                            // returns false, the handler returns without closing the session or
                            // the form.
                            if (!helper.Sync("M01", "M02", "C02"))
                            {
                                return;
                            }
                            this.ControlWebBrowser(this.axWebBrowser1,true);
                            // The DialogResult is set before Close so the caller sees OK for a
                            // created business.
                            this.DialogResult = DialogResult.OK;
                            flagEvent = "0";
                            sessionState = true;
                            session.Close();
                            this.Close();
                        }
                        else if (retInt == -1)
                        {
                            SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "130",50);
                            flagEvent = "0";
                            sessionState = true;
                            session.Close();
                            this.ControlWebBrowser(this.axWebBrowser1,true);
                        }
                        else
                        {
                            SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "131",50);
                            flagEvent = "0";
                            sessionState = true;
                            session.Close();
                            this.ControlWebBrowser(this.axWebBrowser1,true);
                        }
                        break;
                    // Shows the text the server sent in String1 and ends the current request.
                    case 33033:
                        SimMessage.SimMessageWeb.ShowSimMessageWebForm(request.String1.Trim(), 0);
                        flagEvent = "0";
                        sessionState = true;
                        session.Close();
                        this.ControlWebBrowser(this.axWebBrowser1,true);
                        break;
                    case 34310:
                        // Int0 0 means the login reply succeeded; only then does the lookup go
                        // out, and it is the same 33283 request for both flows. Any other value
                        // ends the request like 33033 does.
                        switch (request.Int0)
                        {
                            
                            case 0:
                                // Both flows send the same lookup here. The difference shows when
                                // 33284 arrives and `flagEvent` is checked again. With a marker of
                                // "0" or "3", nothing is sent.
                                if (flagEvent == "1")
                                {
                                    CommonMessage requestNew = new CommonMessage(33283);   //查找公司
                                    requestNew.String0 = M0103;
                                    requestNew.String1 = ApplicationManager.Instance.Account.Username;
                                    session.Send(requestNew);
                                }
                                else if (flagEvent == "2")
                                {
                                    CommonMessage requestEvent = new CommonMessage(33283);   //查找公司
                                    requestEvent.String0 = M0103;
                                    requestEvent.String1 = ApplicationManager.Instance.Account.Username;
                                    session.Send(requestEvent);
                                }
                                break;
                            default:
                                SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！", 0);
                                flagEvent = "0";
                                sessionState = true;
                                session.Close();
                                this.ControlWebBrowser(this.axWebBrowser1,true);
                                break;
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in handling, including a failed parse or cast, ends the
                // application.
                ApplicationManager.Instance.Exit(ex);
            }
            
        }

        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            try
            {
                // `BeginInvoke` queues the handler on the form's thread and returns at once, so
                // the session's callback is not blocked.
                SessionMessageReceivedDelegate d = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
                this.BeginInvoke(d, new object[] { e });

            }
            catch (System.Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        /// <summary>
        /// Builds a starting XML document (today's simulated date, M0107 of "0", other fields
        /// empty) and renders it into the page's "content" element. It then fills three inputs from
        /// the first row of the A04 data for the signed-in user.
        /// </summary>
        public void OnLoad()
        {

            System.Text.StringBuilder requestStr = new System.Text.StringBuilder();
            requestStr.Append("<Root>");
            // The simulated date is written as a four-digit year, month and day joined by dashes.
            requestStr.Append("<M0111>" + Sydelia.SimTradeV4.Client.Utility.SimClock.Instance.CurrentSimTime.ToString("yyyy-MM-dd") + "</M0111>");
            // Starts with "0", the same value btnAdd_Click rejects until the page supplies another
            // one.
            requestStr.Append("<M0107>0</M0107>");
            requestStr.Append("<M0103></M0103>");
            requestStr.Append("<M0104></M0104>");
            requestStr.Append("<M0113></M0113>");
            requestStr.Append("</Root>");
            string requestString = requestStr.ToString();
            string xslt = "";
            // An IsMatch of 0 uses the plain template. Any other value uses the "-GS" template.
            if (ApplicationManager.Instance.CommonSettings.IsMatch == 0)
            {
                xslt = "html-company-AddBusiness.xslt";
            }
            else
            {
                xslt = "html-company-AddBusiness-GS.xslt";
            }

            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(this.axWebBrowser1.Document);
            mshtml.IHTMLWindow2 w = doc.parentWindow;
            mshtml.IHTMLElement content = doc.getElementById("content");
            content.innerHTML = XsltReader.Transform(requestString, xslt);

            string A0106 = ApplicationManager.Instance.Account.Username;
            System.Data.DataSet ds = OperationHelper.GetA04(A0106);
            // Reads Rows[0] with no row check, so an empty first table throws here. OnLoad has no
            // catch of its own.
            string A0108 = ds.Tables[0].Rows[0]["A0406"].ToString();
            string A0110 = ds.Tables[0].Rows[0]["A0408"].ToString();
            string A0112 = ds.Tables[0].Rows[0]["A0410"].ToString();


            mshtml.HTMLInputElement A0108_O = (mshtml.HTMLInputElement)doc.getElementById("A0406");
            A0108_O.value = A0108;  //岗位名称

            mshtml.HTMLInputElement A0110_O = (mshtml.HTMLInputElement)doc.getElementById("A0408");
            A0110_O.value = A0110;  //负责内容

            mshtml.HTMLInputElement A0112_O = (mshtml.HTMLInputElement)doc.getElementById("A0410");
            A0112_O.value = A0112;  //工作要求


        }
        /// <summary>
        /// Lookup only. A null company id becomes "". The user's own ExternalUserId is rejected
        /// with message 132 before any session is started.
        /// </summary>
        public void btnCheck_Click(string tM0103)
        {
            this.ControlWebBrowser(this.axWebBrowser1,false);
            if (tM0103 != null)
            {
                M0103 = tM0103;
            }
            else { M0103 = ""; }
            if (M0103.Equals(ApplicationManager.Instance.Account.ExternalUserId))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "132",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);
                return;
            }

            sessionState = false;
            flagEvent = "1";
            // Starting the session raises Started, which sends the credentials. The rest of the
            // check continues in SessionMessageReceivedHandler.
            session.Start();

            return;


        }

        /// <summary>
        /// Null inputs become "", except M0107, which becomes "0". The checks run in order and only
        /// the first failure is reported: M0107 "0" shows 133, an empty M0103 shows 134, an empty
        /// M0113 shows 135, M0113 over 2000 characters shows 136, and the user's own id shows 132.
        /// M0111 is not checked.
        /// </summary>
        public void btnAdd_Click(string tM0103, string tM0104, string tM0107, string tM0111, string tM0113)
        {
            this.ControlWebBrowser(this.axWebBrowser1,false);
            if (tM0103 != null)
            {
                M0103 = tM0103;
            }
            else
            {
                M0103 = "";
            }
            if (tM0111 != null)
            {
                M0111 = tM0111;
            }
            else
            {
                M0111 = "";
            }
            if (tM0107 != null)
            {
                M0107 = tM0107;
            }
            else
            {
                M0107 = "0";
            }
            if (tM0113 != null)
            {
                M0113 = tM0113;
            }
            else
            {
                M0113 = "";
            }
            if (M0107 == "0")
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "133",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);

                return;
            }
            else if (M0103.Equals(""))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "134",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);
                return;
            }
            else if (M0113.Equals(""))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "135",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);
                return;
            }
            else if (M0113.Length > 2000)
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "136",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);
                return;
            }
            else if (M0103.Equals(ApplicationManager.Instance.Account.ExternalUserId))
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "132",50);
                this.ControlWebBrowser(this.axWebBrowser1,true);
                return;
            }

            sessionState = false;
            flagEvent = "2";
            session.Start();

            return;


        }

        /// <summary>
        /// Builds the body of the 33285 add request. Each trimmed value is wrapped in CDATA so that
        /// characters like &lt; and &amp; in free text stay literal. For example, M0113 " a&lt;b "
        /// becomes &lt;M0113&gt;&lt;![CDATA[a&lt;b]]&gt;&lt;/M0113&gt;.
        /// </summary>
        private string getXML()
        {
            System.Text.StringBuilder requestStr = new System.Text.StringBuilder();
            requestStr.Append("<Root>");
            requestStr.Append("<M0111><![CDATA[" + M0111.Trim() + "]]></M0111>");
            requestStr.Append("<M0107><![CDATA[" + M0107.Trim() + "]]></M0107>");
            requestStr.Append("<M0103><![CDATA[" + M0103.Trim() + "]]></M0103>");
            requestStr.Append("<M0104><![CDATA[" + M0104.Trim() + "]]></M0104>");
            requestStr.Append("<M0113><![CDATA[" + M0113.Trim() + "]]></M0113>");
            requestStr.Append("</Root>");
            string requestString = requestStr.ToString();
            return requestString;
        }

        /// <summary>
        /// Closes without touching the session, so no DialogResult of OK is set.
        /// </summary>
        public void btnCancel_Click()
        {
            this.Close();
        }
    }
}

/*
 * Hosts the post-login home page in an embedded web browser and fills it by running named script
 * functions inside the page: company info, company score, the simulated clock, and a numbered list
 * of tips. The page file is picked at load time from the flash setting and the UI language. When
 * WebPage_Load runs, it pushes the initial data, subscribes to database sync results, and sets the
 * loaded flag; Activate checks that flag before rebuilding the tip list. Clock, sync and session
 * callbacks are passed to the UI thread with BeginInvoke before they touch the browser document.
 * The tip list comes from a chain of queries on the local database keyed by the logged-in
 * username, or from a server reply received over a session.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.Main
{
    /// <summary>
    /// 提供登录后的主界面操作。
    /// </summary>
    public class HomeControl : Sydelia.SimTradeV4.Client.UI.WebContainerControl, Sydelia.SimTradeV4.Client.UI.ISwitchableControl
    {
        /// <summary>
        /// Every push to the page goes through this control's Document.parentWindow.execScript, so
        /// each of those calls depends on the page having loaded its script functions.
        /// </summary>
        private AxSHDocVw.AxWebBrowser webBrowserMain;

        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 页面是否已经加载完毕。
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// SessionMessageReceivedHandler uses this session to send the follow-up request and to
        /// close the exchange once the final reply has been shown.
        /// </summary>
        private Sydelia.March.ISession session = null;

        /// <summary>
        /// Session_Closed_Async reads this flag: true means the close is expected, false turns the
        /// close into an application exit. The handler sets it to true just before it closes the
        /// session itself.
        /// </summary>
        private bool sessionState = true;

        /// <summary>
        /// 初始化 HomeControl 类的新实例。
        /// </summary>
        public HomeControl()
        {
            // 初始化组件实例。
            InitializeComponent();

            // 绑定控件销毁时需要处理的事件。
            this.HandleDestroyed += new EventHandler(HomeControl_HandleDestroyed);
        }

        #region 初始化

        /// <summary>
        /// 处理页面装载事件。
        /// </summary>
        /// <param name="sender">事件的发送者。</param>
        /// <param name="e">包含事件数据的 EventArgs 实例。</param>
        private void HomeControl_Load(object sender, EventArgs e)
        {
            // A value of exactly 1 selects the plain home page. Any other value loads the
            // alternate page and passes the UI language to it as a query parameter.
            int isFlash = ApplicationManager.Instance.CommonSettings.IsFlash;
            if (isFlash == 1)
            {
                InitializeWebControl(this, webBrowserMain, "html-home.html");
            }
            else
            {
                // Appended to the page name without URL encoding. For a language setting of
                // "Default" the page requested is html-home-html.html?language=Default.
                string UILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
                InitializeWebControl(this, webBrowserMain, "html-home-html.html?language=" + UILanguage + "");
            }
        }

        /// <summary>
        /// 处理控件销毁事件。
        /// </summary>
        /// <param name="sender">事件的发送者。</param>
        /// <param name="e">包含事件数据的 EventArgs 实例。</param>
        private void HomeControl_HandleDestroyed(object sender, EventArgs e)
        {
            // 解除绑定的日期时间改变事件。
            SimClock.Instance.TimeChanged -= new SimClockEventHandler(SimClock_TimeChanged);

            // Both detachments have to match the subscriptions made in WebPage_Load and
            // SetDateTime, so that a destroyed control is no longer called back by the SimClock
            // and SyncDatabase singletons.
            SyncDatabase.Instance.SyncResult -= new Sydelia.SimTradeV4.Client.Common.SyncResultEventHandler(SyncDatabase_SyncResult);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released here, and only when called from Dispose()
            // rather than from a finalizer. The base class then cleans up its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HomeControl));
            this.webBrowserMain = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowserMain
            // 
            this.webBrowserMain.Enabled = true;
            this.webBrowserMain.Location = new System.Drawing.Point(72, 84);
            this.webBrowserMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowserMain.OcxState")));
            this.webBrowserMain.Size = new System.Drawing.Size(544, 272);
            this.webBrowserMain.TabIndex = 1;
            // 
            // HomeControl
            // 
            this.Controls.Add(this.webBrowserMain);
            this.Name = "HomeControl";
            this.Size = new System.Drawing.Size(688, 440);
            this.Load += new System.EventHandler(this.HomeControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs when a session opens and logs in right away by sending the account's username and
        /// password in one message. Any failure while building or sending it ends the application.
        /// </summary>
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
            try
            {
                // String0 carries the username and String1 carries the password, which is the
                // field order the login request uses here.
                CommonMessage request = new CommonMessage(34309);

                request.String0 = ApplicationManager.Instance.Account.Username;
                request.String1 = ApplicationManager.Instance.Account.Password;

                (e.Session as ISession).Send(request);
            }
            catch (Exception ex)
            {
                // Errors in session callbacks are not recovered from. The exception goes to
                // ApplicationManager.Exit.
                ApplicationManager.Instance.Exit(ex);
            }
        }

        /// <summary>
        /// Tells an expected close apart from a dropped connection by looking at sessionState.
        /// </summary>
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            try
            {
                // When sessionState is false, the close was not started by
                // SessionMessageReceivedHandler's normal finish, so it is reported as a connection
                // failure and the application exits.
                if (!sessionState)
                {
                    Exception ex = new Exception("连接失败14!");

                    ApplicationManager.Instance.Exit(ex);
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        /// <summary>
        /// Any transport exception on the session is fatal. Its cause is handed straight to the
        /// application exit path.
        /// </summary>
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        /// <summary>
        /// Runs on the UI thread because Session_MessageReceived_Async queues it with BeginInvoke,
        /// so it can safely touch the browser document through LoadToDoList. It is a two-step
        /// exchange: 34310 with Int0 0 triggers a 35073 request, and 35074 delivers the text that
        /// is shown.
        /// </summary>
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage leaves message null. Reading Id then
                // throws, and the catch below exits the application.
                CommonMessage message = e.Message as CommonMessage;

                switch (message.Id)
                {
                    case 34310:         // 读取待办任务回应。
                        {
                            // Only a zero result moves the exchange forward. A nonzero Int0 on
                            // 34310 sends nothing further, and the session stays open.
                            if (message.Int0 == 0)
                            {
                                CommonMessage request = new CommonMessage(35073);

                                request.String0 = ApplicationManager.Instance.Account.Username;
                                session.Send(request);
                            }
                        }
                        break;
                    case 35074:         // 读取市场信息回应
                        {
                            int ret = message.Int0;
                            string info = message.String0;

                            if (ret != 0)
                            { 
                                // On a nonzero result the server text is discarded and replaced
                                // with a fixed failure notice in a span, so the tip area always
                                // gets something to display.
                                info = String.Format(@"<span>{0}</span>","读取提示信息失败，请重新尝试！");
                            }

                            LoadToDoList(info);

                            // The flag must be set before Close so that Session_Closed_Async
                            // treats this close as normal and does not exit the application.
                            sessionState = true;
                            session.Close();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        /// <summary>
        /// Session callbacks can arrive on a thread other than the UI thread, so the handler is
        /// queued with BeginInvoke, which returns without waiting. If the control has no window
        /// handle yet, BeginInvoke throws and the catch exits the application.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            try
            {
                SessionMessageReceivedDelegate method = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);

                // The event args are wrapped in an object array to match
                // SessionMessageReceivedDelegate's single parameter.
                this.BeginInvoke(method, new object[] { e });
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }

        }


        #endregion 初始化


        #region 浏览器交互方法

        #region 日期时间

        /// <summary>
        /// 获取 UI 目录在当前系统的路径。
        /// </summary>
        /// <returns>一个表示 UI 目录的字符串。</returns>
        public string GetUIPath()
        {
            return PathManager.UIPath;
        }

        /// <summary>
        /// 通知页面已经加载完毕。
        /// </summary>
        public void WebPage_Load()
        {
            // Order matters: the clock subscription, company info and score are pushed first. The
            // sync subscription and the loaded flag follow, and the tip list comes last.
            SetDateTime();
            SetCompanyInfo();
            SetCompanyScore();

            // 绑定数据同步结果事件。
            SyncDatabase.Instance.SyncResult += new Sydelia.SimTradeV4.Client.Common.SyncResultEventHandler(SyncDatabase_SyncResult);

            // Setting this flag before ShowToDoList lets later Activate calls rebuild the list.
            // Before this point Activate does nothing, so no script is run against a page that is
            // not ready.
            loaded = true;

            // Builds the tip list from the local database and writes it into the page, with no
            // session exchange involved.
            ShowToDoList();
        }

        /// <summary>
        /// 设置当前日期时间。
        /// </summary>
        public void SetDateTime()
        {
            // 绑定日期时间改变事件。
            SimClock.Instance.TimeChanged += new SimClockEventHandler(SimClock_TimeChanged);
        }

        /// <summary>
        /// 设置公司信息。
        /// </summary>
        public void SetCompanyInfo()
        {
            try
            {
                // Reads one company row for the current user. The username's single quotes are
                // doubled by EscapeSql so the value stays inside the SQL string literal.
                using (DataTable company = DBObject.GetDataTable(string.Format("SELECT A0437,A0438, A0426,A0439 FROM A04 WHERE A0401='{0}'", EscapeSql(ApplicationManager.Instance.Account.Username))))
                {
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowserMain.Document;
                    mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.parentWindow;

                    string UILanguageForSet = ApplicationManager.Instance.CommonSettings.UILanguage;

                    // Only the exact string "Default" selects the Chinese layout, which shows
                    // A0438 as the first argument. Any other language shows A0439 instead.
                    if (UILanguageForSet == "Default")
                    {
                        // Text values get their single quotes backslash-escaped so they can sit
                        // inside the JavaScript single-quoted arguments. A0437 is passed
                        // unescaped. With no row, the fallbacks are the Chinese register prompt,
                        // an empty string and "0".
                        win.execScript(string.Format("SetCompanyInfo('{0}', '{1}', '{2}')",
                            company.Rows.Count > 0 ? company.Rows[0]["A0438"].ToString().Replace("'", "\\'") : "请注册公司",
                            company.Rows.Count > 0 ? company.Rows[0]["A0426"].ToString().Replace("'", "\\'") : "",
                            company.Rows.Count > 0 ? company.Rows[0]["A0437"].ToString() : "0"), "javascript");
                    }
                    else
                    {
                        // With a row present, A0439 is escaped first and then shortened, so the
                        // 15-character count includes any added backslashes. A 20-character name
                        // becomes its first 15 characters plus "...", which is 18 characters in
                        // all.
                        if (company.Rows.Count > 0)
                        {
                            string EmployeeName = company.Rows[0]["A0439"].ToString().Replace("'", "\\'");

                            // Names of 15 characters or fewer pass through unchanged.
                            if (EmployeeName.Length > 15)
                            {
                                EmployeeName = EmployeeName.Substring(0, 15) + "...";
                            }

                            win.execScript(string.Format("SetCompanyInfo('{0}', '{1}', '{2}')",
                            company.Rows.Count > 0 ? EmployeeName : "Register company",
                            company.Rows.Count > 0 ? company.Rows[0]["A0426"].ToString().Replace("'", "\\'") : "",
                            company.Rows.Count > 0 ? company.Rows[0]["A0437"].ToString() : "0"), "javascript");
                        }
                        else
                        {
                            // This branch runs only when there are no rows, so every conditional
                            // takes its fallback. The script receives "Register company", an empty
                            // string and "0".
                            win.execScript(string.Format("SetCompanyInfo('{0}', '{1}', '{2}')",
                            company.Rows.Count > 0 ? company.Rows[0]["A0439"].ToString().Replace("'", "\\'") : "Register company",
                            company.Rows.Count > 0 ? company.Rows[0]["A0426"].ToString().Replace("'", "\\'") : "",
                            company.Rows.Count > 0 ? company.Rows[0]["A0437"].ToString() : "0"), "javascript");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a document that is not ready yet, are logged at Exception
                // level and not rethrown, so the page keeps its previous values.
                LogManager.Instance.Write(Sydelia.Logger.LogLevel.Exception, ex);
            }
        }

        /// <summary>
        /// 设置公司得分。
        /// </summary>
        public void SetCompanyScore()
        {
            try
            {
                // A0447 is expected to hold a comma-separated list whose first four parts become
                // the four score arguments.
                using (DataTable A04 = DBObject.GetDataTable(string.Format("SELECT A0447 FROM A04 WHERE A0401='{0}'", EscapeSql(ApplicationManager.Instance.Account.Username))))
                {
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowserMain.Document;
                    mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.parentWindow;
                    int rc = A04.Rows.Count;
                    if (rc > 0)
                    {
                        string score = A04.Rows[0]["A0447"].ToString();

                        // For "80,70,60,50" the script call is SetCompanyScore('80', '70', '60',
                        // '50'). Parts after the fourth are ignored.
                        string[] scores = score.Split(',');

                        // With fewer than four parts, indexing past the end throws. The catch logs
                        // it, and the page score is not updated.
                        win.execScript(string.Format("SetCompanyScore('{0}', '{1}', '{2}', '{3}')",scores[0],scores[1],scores[2],scores[3]), "javascript");
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(Sydelia.Logger.LogLevel.Exception, ex);
            }
        }

        /// <summary>
        /// 处理日期时间改变事件。
        /// </summary>
        /// <param name="sender">事件的发送者。</param>
        /// <param name="e">包含事件数据的 SimClockEventArgs 实例。</param>
        private void SimClock_TimeChanged(object sender, SimClockEventArgs e)
        {
            // The clock event is handed to the UI thread, where SimClock_TimeChangedHandler can
            // reach the browser document.
            SimClockWithOneParamEventHandler method = new SimClockWithOneParamEventHandler(SimClock_TimeChangedHandler);

            this.BeginInvoke(method, new object[] { e });
        }

        /// <summary>
        /// Delegate type used only so BeginInvoke can call SimClock_TimeChangedHandler with a
        /// single SimClockEventArgs argument.
        /// </summary>
        private delegate void SimClockWithOneParamEventHandler(SimClockEventArgs e);

        /// <summary>
        /// 处理日期时间改变事件。
        /// </summary>
        /// <param name="e">包含事件数据的 SimClockEventArgs 实例。</param>
        private void SimClock_TimeChangedHandler(SimClockEventArgs e)
        {
            try
            {
                // Any failure in this handler, including a page that has not loaded yet, is
                // swallowed without logging, so a clock tick is silently skipped.
                mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowserMain.Document;
                mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.parentWindow;

                System.Globalization.DateTimeFormatInfo info = new System.Globalization.DateTimeFormatInfo();

                // A fresh DateTimeFormatInfo is culture-independent. Replacing the Sunday-first
                // abbreviated day names turns the "ddd" specifier into a single weekday digit:
                // Sunday gives "7" and Monday through Saturday give "1" to "6".
                info.AbbreviatedDayNames = new string[] { "7", "1", "2", "3", "4", "5", "6" };

                // The result is always 15 characters: the weekday digit, a four-digit year, then
                // two digits each for month, day, 24-hour hour, minute and second.
                win.execScript(string.Format("SetDateTime('{0}')", e.Time.ToString("dddyyyyMMddHHmmss", info)), "javascript");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 菜单项选择。
        /// </summary>
        /// <param name="menuItemName">菜单项名称。</param>
        public void MenuItemSelect(string menuItemName)
        {
            // Names handled here return right away. Any other name falls through to the parent
            // form's MenuItemSelect, which requires ParentForm to be a MainForm; otherwise the
            // cast gives null and the call throws.
            switch (menuItemName)
            {
                case "jibenziliao":
                    // An A0445 other than 1 opens the registration dialog modally instead of the
                    // company info form, and nothing else runs after the dialog closes.
                    if (ApplicationManager.Instance.Account.A0445 != 1) // 公司没有注册。
                    {
                        // The constructor argument "3" is passed as it stands to
                        // RegCompanyinfoWebCtrl.
                        Admin.RegCompanyinfoWebCtrl ctrl = new Sydelia.SimTradeV4.Client.Admin.RegCompanyinfoWebCtrl("3");
                        ctrl.ShowDialog();
                        return;
                    }
                    CompanyAdmin.CompanyInfoWebForm frm = new Sydelia.SimTradeV4.Client.CompanyAdmin.CompanyInfoWebForm();
                    frm.Show();
                    return;
                case "fenshu":                         //总分
                    ShowScore();
                    return;
                case "fenshu1":                         //市场获取得分
                    ShowScore(1);
                    return;
                case "fenshu2":                         //谈判操作得分
                    ShowScore(2);
                    return;
                case "fenshu3":                         //合同履行得分
                    ShowScore(3);
                    return;
                case "fenshu4":                         //市场经营得分
                    ShowScore(4);
                    return;
            }

            (this.ParentForm as MainForm).MenuItemSelect(menuItemName);
        }

        /// <summary>
        /// 显示分数。
        /// </summary>
        public void ShowScore()
        {
            // The external user id is encoded with OperationHelper.Encode before it goes into the
            // query string. The URL is then opened through ApplicationManager rather than inside
            // this control.
            string uid = OperationLogic.OperationHelper.Encode(ApplicationManager.Instance.Account.ExternalUserId, "ENCODE_KEY_PLACEHOLDER");

            string returnUrl = string.Format("{0}/Doc/ZiLiao.aspx?UserId={1}", ApplicationManager.Instance.CommonSettings.HRSiteUrl, uid);

            ApplicationManager.Instance.OpenLink(returnUrl);
        }

        /// <summary>
        /// 显示单项分数。
        /// </summary>
        /// <param name="i">序号。</param>
        public void ShowScore(int i)
        {
            string uid = OperationLogic.OperationHelper.Encode(ApplicationManager.Instance.Account.ExternalUserId, "ENCODE_KEY_PLACEHOLDER");

            // Same URL as the total-score link plus an index parameter. ShowScore(3) opens
            // HRSiteUrl/Doc/ZiLiao.aspx?UserId=<encoded id>&index=3.
            string returnUrl = string.Format("{0}/Doc/ZiLiao.aspx?UserId={1}&index={2}", ApplicationManager.Instance.CommonSettings.HRSiteUrl, uid, i);

            ApplicationManager.Instance.OpenLink(returnUrl);
        }
        #endregion 日期时间

        #region ISwitchableControl

        /// <summary>
        /// 激活此控件。
        /// </summary>
        public void Activate()
        {
            // Each activation after the page has loaded runs every tip query again, so the list
            // reflects the current database state.
            if (loaded)
            {
                ShowToDoList();
            }
        }

        /// <summary>
        /// 未激活此控件。
        /// </summary>
        public void Deactivate()
        {
        }
        #endregion ISwitchableControl

        /// <summary>
        /// 处理数据报更新事件。
        /// </summary>
        /// <param name="sender">事件的发送者。</param>
        /// <param name="args">包含事件数据的 SyncDatabaseEventArgs 实例。</param>
        private void SyncDatabase_SyncResult(object sender, SyncDatabaseEventArgs args)
        {
            // The SyncResultEventHandler delegate type is reused to queue the UI-thread handler
            // with both original arguments.
            Sydelia.SimTradeV4.Client.Common.SyncResultEventHandler method = new Sydelia.SimTradeV4.Client.Common.SyncResultEventHandler(SyncDatabase_SyncResultHandler);

            this.BeginInvoke(method, new object[] { sender, args });
        }

        /// <summary>
        /// 处理数据报更新事件。
        /// </summary>
        /// <param name="sender">事件的发送者。</param>
        /// <param name="args">包含事件数据的 SyncDatabaseEventArgs 实例。</param>
        private void SyncDatabase_SyncResultHandler(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                // Only a successful sync of table A04 matters here. It refreshes the company info;
                // the score and tip list are not pushed again.
                if (args.TableName == "A04" && args.SyncState == SyncState.Success)
                {
                    SetCompanyInfo();
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.Warn, ex);
            }
        }

        #endregion 浏览器交互方法

        #region 显示待办任务

        /// <summary>
        /// Writes server-provided text into the tip area. Single quotes become \' so the text stays
        /// inside the JavaScript string. A null s throws, and the calling message handler then
        /// exits the application.
        /// </summary>
        private void LoadToDoList(string s)
        {
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowserMain.Document;
            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.parentWindow;

            // The text goes in as HTML, so markup such as the failure-notice span renders as
            // markup.
            win.execScript(string.Format("ShowToDoList('{0}')", s.Replace("'", "\\'")), "javascript");
        }

        /// <summary>
        /// Nothing here catches exceptions. A query or script failure propagates to WebPage_Load or
        /// Activate.
        /// </summary>
        public void ShowToDoList()
        {
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)webBrowserMain.Document;
            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.parentWindow;
            string s="";
            // getToDoList builds the whole HTML list. Only its single quotes are escaped here
            // before execScript.
            s = getToDoList();
            win.execScript(string.Format("ShowToDoList('{0}')", s.Replace("'", "\\'")), "javascript");
        }

        /// <summary>
        /// Doubles every single quote so the value can be placed inside a '...' SQL literal: O'Neil
        /// becomes O''Neil. Null is returned as null, and string.Format then inserts it as an empty
        /// string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds an HTML fragment of numbered tips by running a fixed series of checks against the
        /// user's rows in A04, M00, M01, M02 and C02. The counter i starts at 1 and goes up after
        /// every added tip, so numbering stays consecutive whatever subset of tips appears. An
        /// unregistered company returns early with only the first few tips.
        /// </summary>
        private string getToDoList()
        {
            // Each tip is numbered with i and then i is incremented, so the next check continues
            // the sequence.
            int i = 1;
            string tempMsg="";
            string username = EscapeSql(ApplicationManager.Instance.Account.Username);
            string UILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;


            #region 认证
            bool bCert = false;

            // No row, or an A0443 other than the string "1", leaves bCert false.
            using (DataTable A04 = DBObject.GetDataTable(string.Format("SELECT A0443 FROM A04 WHERE A0401='{0}'", username)))
            {
                if (A04.Rows.Count > 0)
                {
                    if (A04.Rows[0]["A0443"].ToString() == "1")
                    {
                        bCert = true;
                    }
                }
            }

            // The certificate tip appears only when the user is not marked as certified and
            // IsPublicVersion is 0.
            if (bCert == false)
            {
                int isPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;

                if (isPublicVersion == 0)
                {
                    if (UILanguage == "Default")
                    {

                        // The span's onclick calls window.external.ZhengshuClick, which runs
                        // ZhengshuClick on this control.
                        tempMsg = addToDoList(i, tempMsg, "<span style='cursor:hand;text-decoration:underline;'  onclick='javascript:window.external.ZhengshuClick();'>POCIB课程结束后，符合要求（总成绩大于等于60分）的学员可以申请由商务部中国国际贸易学会颁发的POCIB外贸从业能力合格证书，点击此处查看详情。</span>", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "<span style='cursor:hand;text-decoration:underline;'  onclick='javascript:window.external.ZhengshuClick();'>If you want to apply for the POCIB certificate, click here for details.</span>", "");
                        i++;
                    }
                }
            }
            #endregion
            
            #region 公司信息

            bool bAudit = false;

            // A0445 is read again from the database instead of from Account.A0445, which
            // MenuItemSelect uses for its registration check.
            using (DataTable A04 = DBObject.GetDataTable(string.Format("SELECT A0445 FROM A04 WHERE A0401='{0}'", username)))
            {
                if (A04.Rows.Count > 0)
                {
                    if (A04.Rows[0]["A0445"].ToString() == "1")
                    {
                        bAudit = true;
                    }
                }
            }

            // Without A0445 equal to "1", two fixed tips are added and the method returns at once.
            // Every later query is skipped. An uncertified user on a non-public build therefore
            // sees items 1 to 3.
            if (!bAudit)
            {
                if (UILanguage == "Default")
                {
                    tempMsg = addToDoList(i, tempMsg, "Hello！点击右上角的小问号可以打开百科获得帮助信息哦。", "");
                    i++;
                    tempMsg = addToDoList(i, tempMsg, "想要开始业务，请先注册您的公司，具体方法请查看百科的操作示例。", "");
                    i++;
                }
                else
                {
                    tempMsg = addToDoList(i, tempMsg, "Hi!If you want to get help, you can click the small question mark in the upper right corner.", "");
                    i++;
                    tempMsg = addToDoList(i, tempMsg, "Please register your company before you start to do business.  You can learn from Baike about the details.", "");
                    i++;
                }
                // Early exit, so the business and message checks below run only for registered
                // companies.
                return tempMsg;
            }
            #endregion

            #region 个人信息
            int totalBusiness = 0;

            // totalBusiness counts the user's M01 rows whose M0110 is neither null nor empty. Most
            // later thresholds compare against this count.
            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and iif(isnull(M0110),'',M0110)<>''", username)))
            {
                totalBusiness = M01.Rows.Count;
            }

            #region 待回复的消息

            int totalCount = 0;
            // Each of A0450, A0451 and A0452 is parsed in its own try. A missing row, a null or an
            // unparsable value makes only that term 0. For "3", "" and "2" the total is 5.
            using (DataTable A04 = DBObject.GetDataTable(string.Format("SELECT A0450,A0451,A0452 FROM A04 WHERE A0401='{0}'", username)))
            {
                int a = 0;
                int b = 0;
                int c = 0;
                try
                {
                    // Rows[0] throws when the query returned no row. The empty catch turns that
                    // into 0 as well.
                    a = int.Parse(A04.Rows[0]["A0450"].ToString());
                }
                catch
                {
                }
                try 
                {
                    b = int.Parse(A04.Rows[0]["A0451"].ToString());
                }
                catch
                {
                }
                try
                {
                    c = int.Parse(A04.Rows[0]["A0452"].ToString());
                }
                catch
                {
                }
                // totalCount controls the welcome tip, the advertising tips and the
                // advertising-spend check further down.
                totalCount = a + b + c;
            }
            #endregion

            int newMsg = 0;

            // newMsg counts C02 rows where the user is both C0201 and C0207 and both C0216 and
            // C0228 are 0. It is used only in the welcome-tip condition.
            using (DataTable C02 = DBObject.GetDataTable(string.Format("SELECT 1 FROM C02 WHERE C0201='{0}' and C0216=0 and C0228=0 and C0207='{1}'", username, username)))
            {
                newMsg = C02.Rows.Count;
            }

            int meMsg = 0;
            using (DataTable C02 = DBObject.GetDataTable(string.Format("SELECT 1 FROM C02 WHERE C0201='{0}' and C0228=0 and C0207='{1}'", username, username)))
            {
                meMsg = C02.Rows.Count;
            }

            // The stage counts split M01 rows by M0109: jcjf is 60 or more, zxjf is 5 to 59, cjjf
            // is below 5, and kffrq is exactly 0. kffrq rows are also counted in cjjf. Unlike
            // totalBusiness, these counts do not require M0110 to be filled.
            int jcjf = 0;    //进出境阶段
            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0109>=60", username)))
            {
                jcjf = M01.Rows.Count;
            }

            int zxjf = 0;    //执行阶段
            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0109>=5 and M0109<60", username)))
            {
                zxjf = M01.Rows.Count;

            }

            int cjjf = 0;    //磋商阶段
            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0109<5", username)))
            {
                cjjf = M01.Rows.Count;
            }

            // kffrq is used only for the tip about too many businesses at M0109 equal to 0, which
            // needs more than 20 such rows.
            int kffrq = 0;   //市场开发阶段
            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0109=0", username)))
            {
                kffrq = M01.Rows.Count;
            }

            // The welcome tip needs all three counts to be zero, which means no A04 counters, no
            // matching C02 rows and no counted M01 business.
            if (totalCount == 0 && newMsg == 0 && totalBusiness == 0)
            {
                if (UILanguage == "Default")
                {
                    tempMsg = addToDoList(i, tempMsg, "注册公司完成，就到处逛逛，熟悉一下界面吧。", "");
                    i++;
                }
                else
                {
                    tempMsg = addToDoList(i, tempMsg, "After registering your company, you can glance through the interface.", "");
                    i++;
                }
            }

            // When the three A04 counters sum to zero, an advertising tip is added. Its wording
            // depends on IsPublicVersion.
            if (totalCount == 0)
            {
                int isPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
      
                if (isPublicVersion == 0)
                {                    
                    if (UILanguage == "Default")
                    {
                        tempMsg = addToDoList(i, tempMsg, "想要拓展市场？您可以去My City的广告公司发布广告，您的广告将出现在B2B网站（我的市场）的Top Companies广告列表中。", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "After advertising for your company, your AD will appear in the Top Companies ads list in B2B websites.", "");
                        i++;
                    }

                    
                }
                else
                {
                    if (UILanguage == "Default")
                    {
                        tempMsg = addToDoList(i, tempMsg, "想要拓展市场？您可以去My City的广告公司发布广告，您的广告将出现在My Trade上。", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "You can advertise your company, then your advertisement will appear on My Trade.", "");
                        i++;
                    }
                    
                }
            }

            #region 查询未读消息
            // Any C02 row for the user with C0215 and C0228 both 0 adds a single unread-message
            // tip, whatever the number of rows.
            using (DataTable C02 = DBObject.GetDataTable(string.Format("SELECT 1 FROM C02 WHERE C0201='{0}' and C0215=0 and C0228=0", username)))
            {
                if (C02.Rows.Count > 0)
                {
                    if (UILanguage == "Default")
                    {
                        tempMsg = addToDoList(i, tempMsg, "您有未读消息。", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "You have unread messages.", "");
                        i++;
                    }
                }
            }
            #endregion

            #region 业务信息

            // cjfzj adds up only the jcjf and zxjf counts. cjjf is left out, and the
            // advertising-spend check below relies on this sum.
            int cjfzj=0;
            // The summary sentence is built only when at least one of the three stage counts is
            // positive. For jcjf 2, zxjf 0 and cjjf 3 the Chinese result is 已完成2笔业务，有3笔业务正在磋商。
            if ((zxjf > 0) || (jcjf > 0) || (cjjf > 0))
            {
                string tempstr = "";
                if (jcjf > 0)
                {
                    if (UILanguage == "Default")
                    {
                        tempstr += string.Format("已完成{0}笔业务",jcjf.ToString());
                    }
                    else
                    {
                        tempstr += string.Format("You have completed {0} business(es)", jcjf.ToString());
                    }

                    cjfzj += jcjf;
                }

                if (zxjf > 0)
                {
                    if (jcjf > 0)
                    {
                        // A separator goes in only when an earlier part was written, so the
                        // sentence never starts with a comma.
                        tempstr += "，";
                    }

                    if (UILanguage == "Default")
                    {
                        tempstr += string.Format("有{0}笔业务正在履约", zxjf.ToString());
                    }
                    else
                    {
                        tempstr += string.Format("You have {0} business(es) in compliance", zxjf.ToString());
                    }
                    cjfzj += zxjf;
                }
                if (cjjf > 0)
                {
                    if (jcjf > 0 || zxjf > 0)
                    {
                        tempstr += "，";
                    }

                    if (UILanguage == "Default")
                    {
                        tempstr += string.Format("有{0}笔业务正在磋商", cjjf.ToString());
                    }
                    else
                    {
                        tempstr += string.Format("You have {0} business(es) in consultation", cjjf.ToString());
                    }
                }

                // The closing punctuation follows the language: a full-width period for "Default"
                // and "." otherwise.
                if (UILanguage == "Default")
                {
                    tempstr += "。";
                }
                else
                {
                    tempstr += ".";
                }
                
                tempMsg = addToDoList(i, tempMsg, tempstr, "");
                i++;
            }

            // The threshold is strict: 21 or more businesses at M0109 equal to 0 are needed for
            // this tip.
            if (kffrq > 20)
            {
                if (UILanguage == "Default")
                {
                    tempMsg = addToDoList(i, tempMsg, "您的”市场开发”阶段业务数量过多，您可以删除不需要的业务，将机会留给他人。", "");
                    i++;
                }
                else
                {
                    tempMsg = addToDoList(i, tempMsg, "Your has too many businesses in “Development”.You can remove unimportant business.", "");
                    i++;
                }
            }
            
            // Only totalBusiness values of 1 or 2 trigger this suggestion to run several
            // businesses at once.
            if (totalBusiness >= 1 && totalBusiness < 3)
            {
                if (UILanguage == "Default")
                {
                    tempMsg = addToDoList(i, tempMsg, "您可以同时进行多笔业务，以此提高时间利用率。", "");
                    i++;
                }
                else
                {
                    tempMsg = addToDoList(i, tempMsg, "You can do a lot of businesses at the same time.", "");
                    i++;
                }
            }

            // totalBusiness / 2 is integer division. With 7 businesses the limit is 3, so
            // totalCount of 1 or 2 qualifies as long as cjfzj is below 20.
            if ((cjfzj < 20) && (totalCount > 0) && (totalCount < (totalBusiness / 2)))
            {
                if (UILanguage == "Default")
                {
                    tempMsg = addToDoList(i, tempMsg, "不要忘记了投入些费用做广告来提高知名度，这是扩大客户群的基本方法之一。", "");
                    i++;
                }
                else
                {
                    tempMsg = addToDoList(i, tempMsg, "If you want to do more businesses, you can spend some money on advertising.", "");
                    i++;
                }
            }

            using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}'", username)))
            {
                int Mrc = M01.Rows.Count;
            }

            // The contract tip needs all of the following: no M00 row with M0005 = 7 for the user,
            // more than 5 C02 rows with the user as C0207, and more than 5 with the user as C0204.
            using (DataTable M00 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M00 WHERE M0001='{0}' and M0005=7", username)))
            {
                if (M00.Rows.Count == 0)
                {
                    using (DataTable C02 = DBObject.GetDataTable(string.Format("SELECT 1 FROM C02 WHERE C0201='{0}' and C0207='{1}'", username, username)))
                    {
                        if (C02.Rows.Count > 5)
                        {
                            using (DataTable C02w = DBObject.GetDataTable(string.Format("SELECT 1 FROM C02 WHERE C0201='{0}' and C0204='{1}'", username, username)))
                            {
                                if (C02w.Rows.Count > 5)
                                {
                                    if (UILanguage == "Default")
                                    {
                                        tempMsg = addToDoList(i, tempMsg, "交易磋商后，请尽快签订合同。", "");
                                        i++;
                                    }
                                    else
                                    {
                                        tempMsg = addToDoList(i, tempMsg, "After the negotiation, please sign the contract as soon as possible.", "");
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            if (totalBusiness > 2)
            {
                // Counts the distinct nonzero M0105 values among the user's businesses with M0109
                // of 5 or more.
                using (DataTable M01wzhif = DBObject.GetDataTable(string.Format("SELECT distinct M0105 FROM M01 WHERE M0101='{0}' and M0109>=5 and iif(isnull(M0105),0,M0105)<>0", username)))
                {
                    // The tip needs fewer than 4 distinct values and at least 2 more businesses
                    // than distinct values. With 5 businesses and 2 values, 5 - 2 = 3, so the tip
                    // appears.
                    if (M01wzhif.Rows.Count < 4 && (totalBusiness - M01wzhif.Rows.Count) >= 2)
                    {
                        if (UILanguage == "Default")
                        {
                            tempMsg = addToDoList(i, tempMsg, "请在业务中尽量运用各种不同的国际贸易结算方式。", "");
                            i++;
                        }
                        else
                        {
                            tempMsg = addToDoList(i, tempMsg, "Please try to use a variety of international trade settlement methods in your business.", "");
                            i++;
                        }
                    }
                }
                // Same test for distinct nonzero M0106 values, with a limit of 6 instead of 4.
                using (DataTable M01wzhif = DBObject.GetDataTable(string.Format("SELECT distinct M0106 FROM M01 WHERE M0101='{0}' and M0109>=5 and iif(isnull(M0106),0,M0106)<>0", username)))
                {
                    if (M01wzhif.Rows.Count < 6 && (totalBusiness - M01wzhif.Rows.Count) >= 2)
                    {
                        if (UILanguage == "Default")
                        {
                            tempMsg = addToDoList(i, tempMsg, "请尝试使用各种不同的国际贸易成交方式。", "");
                            i++;
                        }
                        else
                        {
                            tempMsg = addToDoList(i, tempMsg, "Please try different international trade terms.", "");
                            i++;
                        }
                    }
                }

                // Counts distinct non-empty M0103 values among the user's businesses with M0109 of
                // 5 or more.
                using (DataTable M01ws = DBObject.GetDataTable(string.Format("SELECT distinct M0103  " +
                                                                            "FROM M01 WHERE M0101='{0}' and M0109>=5 and iif(isnull(M0103),'',M0103)<>''", username)))
                {
                    // The count must be between 1 and 9, which also keeps the division away from
                    // zero, and there must be at least two businesses per distinct value. Six
                    // businesses with three values gives 2.0, so the tip appears.
                    if (M01ws.Rows.Count < 10 && M01ws.Rows.Count >0 && ((totalBusiness * 1.0)/M01ws.Rows.Count) >= 2.0)
                    {
                        if (UILanguage == "Default")
                        {
                            tempMsg = addToDoList(i, tempMsg, "您的交易对象过于单一，请尽可能地扩大你的客户群，和不同的客户交易。", "");
                            i++;
                        }
                        else
                        {
                            tempMsg = addToDoList(i, tempMsg, "The trading partner is too few, please expand your customer base as far as possible and deal with different customers.", "");
                            i++;
                        }
                    }
                }

 
            }
        
            if (totalBusiness > 1)
            {
                int mpinzhonglei = 0;
                // Collects every non-empty comma-separated M0160 list for the user and merges them
                // into one list of distinct entries.
                using (DataTable M01m0160 = DBObject.GetDataTable(string.Format("SELECT M0160 FROM M01 WHERE M0101='{0}' and iif(isnull(M0160),'',M0160)<>''", username)))
                {
                    if (M01m0160.Rows.Count > 0)
                    {
                        // The first row's value is taken whole as the starting text. Only the
                        // later rows are split and checked entry by entry.
                        string tempstr = M01m0160.Rows[0]["M0160"].ToString();

                        for (int ii = 1; ii < M01m0160.Rows.Count; ii++)
                        {
                            string seastr = M01m0160.Rows[ii]["M0160"].ToString();

                            string[] tempstrs = seastr.Split(',');

                            for (int jj = 0; jj < tempstrs.Length; jj++)
                            {
                                // Presence is tested with IndexOf on the merged text, so an entry
                                // that occurs as a substring of the text already collected counts
                                // as present and is not appended.
                                if (tempstr.IndexOf(tempstrs[jj]) < 0)
                                {
                                    tempstr = string.Format("{0},{1}", tempstr, tempstrs[jj]);
                                }
                            }
                        }

                        // The number of comma-separated parts gives the category count. Split
                        // always returns at least one element, so the division below never divides
                        // by zero. Rows "a,b" and "b,c" merge to "a,b,c", which is 3.
                        string[] strall = tempstr.Split(',');

                        mpinzhonglei = strall.Length;

                        // Fewer than 10 categories and at least two businesses per category
                        // triggers the tip. With 6 businesses and 3 categories the ratio is 2.0.
                        if (mpinzhonglei < 10 && totalBusiness * 1.0 / mpinzhonglei >= 2.0)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "您经营的产品品目和类别较狭窄，请扩大经营范围，了解不同产品进出口特性。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "The product items and categories are narrow. Please expand your scope of business and learn the different characteristics of products.", "");
                                i++;
                            }
                        }
                    }
                }
            }

            double a04m0437 = 0.0;

            double a04m0430 = 0.0;

            double sjzx = 0.0;
            double wcshouru = 0.0;


            #region
            if (totalBusiness >2)
            {
       
                // The profit column is A0431 + A0435 - A0432, with nulls counted as 0. A0430 goes
                // into a04m0437 and profit goes into a04m0430.
                using (DataTable dt = DBObject.GetDataTable(string.Format("SELECT  A0430, (iif(isnull(A0431),0,A0431) " +
                           "+ iif(isnull(A0435),0,A0435) - iif(isnull(A0432),0,A0432)) as profit " +
                         "from a04 WHERE  a0401 = '{0}'", username)))
                {
                    if (dt.Rows.Count > 0)
                    {
                        try
                        {
                            // Both values are parsed in one try. If the second parse fails,
                            // a04m0437 keeps its parsed value and a04m0430 stays 0.
                            a04m0437 = double.Parse(dt.Rows[0]["A0430"].ToString().Trim());
                            a04m0430 = double.Parse(dt.Rows[0]["profit"].ToString().Trim());
                        }
                        catch
                        { 
                        
                        }
                    }
                }

    
                // Sums M0119 for businesses with M0109 strictly between 5 and 60. If no rows
                // match, SUM yields null, the parse fails and wcshouru stays 0.
                using (DataTable dt = DBObject.GetDataTable(string.Format("select  SUM(iif(isnull(M0119),0,M0119)) as CM0119 from M01 where m0101 = '{0}' and M0109 >5 and M0109 <60",username)))
                {
                    if (dt.Rows.Count > 0)
                    {
                        try
                        {
                            wcshouru = double.Parse(dt.Rows[0]["CM0119"].ToString().Trim());
                        }
                        catch
                        {
                            
                        }
                    }
                }


                // sjzx is the profit figure plus that in-progress sum. It feeds both the
                // negative-profit tip and the ratio tip.
                sjzx = a04m0430 + wcshouru;
              

                if (sjzx < 0) 
                {
                    if (UILanguage == "Default")
                    {
                        tempMsg = addToDoList(i, tempMsg, "请努力实现公司的盈利。", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "Please pay attention to the profit of the company.", "");
                        i++;
                    }
                }
                // The ratio tip is skipped when a04m0437 is 0 or negative. With A0430 at 100000
                // and sjzx at 15000 the ratio is 0.15, which is below 0.2. Both profit tips can
                // appear together.
                if (a04m0437 > 0 && (sjzx / a04m0437) < 0.2)
                {
                    if (UILanguage == "Default")
                    {
                        tempMsg = addToDoList(i, tempMsg, "请继续努力，扩大公司的盈利。", "");
                        i++;
                    }
                    else
                    {
                        tempMsg = addToDoList(i, tempMsg, "Please continue to make efforts to improve the company's profitability.", "");
                        i++;
                    }
                }

                // Finds completed businesses (M0109 of 60 or more) whose M02 row has a negative
                // M0232 when M0107 is 2, or a negative M0238 when M0107 is 1.
                using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M02 a,M01 b WHERE a.M0201='{0}' and a.M0202=b.M0102 and b.M0109>=60 and ((b.M0107=2 and a.M0232<0) or (b.M0107=1 and a.M0238<0))", username)))
                {
                    if (M01.Rows.Count > 0)
                    {
                        // The division is done in double, so a jcjf of 0 gives infinity instead of
                        // an exception and passes the test. Two loss rows against 3 completed
                        // businesses gives about 0.67, so the tip appears.
                        if ((M01.Rows.Count * 1.0 / jcjf * 1.0) > 0.5) 
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请注意保证每一笔业务的盈利，尽量避免亏损。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please pay attention to the profit of each business and try to avoid losses.", "");
                                i++;
                            }
                        }
                    }
                }
            }

            if (totalBusiness > 3)
            {
                // Counts the user's businesses with M0107 = 1 and M0109 of 5 or more, then
                // compares that count with totalBusiness.
                using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0107=1 and M0109>=5", username)))
                {
                    if (M01.Rows.Count > 0)
                    {
                        // The checks run in order. If every business matches, or the non-matching
                        // share is 0.4 or less, the export tip appears. Otherwise, if the matching
                        // share is 0.4 or less, the import tip appears. With 5 businesses, 3
                        // matches gives 0.4, so export; 2 matches gives 0.6 and then 0.4, so
                        // import.
                        if (totalBusiness == M01.Rows.Count)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请尝试多做些出口业务。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to do more export businesses.", "");
                                i++;
                            }
                        }
                        else if ((totalBusiness - M01.Rows.Count) *1.0/ totalBusiness <= 0.4)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请尝试多做些出口业务。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to do more export businesses.", "");
                                i++;
                            }
                        }
                        else if (M01.Rows.Count*1.0 / totalBusiness  <= 0.4) 
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请尝试多做些进口业务。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to do more import businesses.", "");
                                i++;
                            }
                        }
                    }
                    else
                    {
                        if (UILanguage == "Default")
                        {
                            tempMsg = addToDoList(i, tempMsg, "请尝试多做些进口业务。", "");
                            i++;
                        }
                        else
                        {
                            tempMsg = addToDoList(i, tempMsg, "Please try to do more import businesses.", "");
                            i++;
                        }
                    }
                }
            }


            if (totalBusiness > 3)
            {
                // Same pattern for M0139 = '2'. If every business matches, the sea tip appears. A
                // matching share of 0.25 or less gives the air tip; otherwise a non-matching share
                // of 0.4 or less gives the sea tip. Zero matches gives the air tip. With 8
                // businesses and 2 matches the share is 0.25, so air.
                using (DataTable M01 = DBObject.GetDataTable(string.Format("SELECT 1 FROM M01 WHERE M0101='{0}' and M0139='2'", username)))
                {
                    if (M01.Rows.Count > 0)
                    {
                        // The share checks below divide by totalBusiness, which is greater than 3
                        // inside this block, so the division is always defined.
                        if (totalBusiness == M01.Rows.Count)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请多尝试海运方式运输货物。", "");
                                i++;
                            } 
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to transport the goods by sea.", "");
                                i++;
                            }
                        }
                        else if( (M01.Rows.Count*1.0 / totalBusiness) <= 0.25)   
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请多尝试空运方式运输货物。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to transport the goods by air.", "");
                                i++;
                            }
                        }
                        else if ((totalBusiness - M01.Rows.Count) * 1.0 / totalBusiness <= 0.4)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请多尝试海运方式运输货物。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please try to transport the goods by sea.", "");
                                i++;
                            }
                        }
                    }
                    else
                    {
                        if (UILanguage == "Default")
                        {
                            tempMsg = addToDoList(i, tempMsg, "请多尝试空运方式运输货物。", "");
                            i++;
                        }
                        else
                        {
                            tempMsg = addToDoList(i, tempMsg, "Please try to transport the goods by air.", "");
                            i++;
                        }
                    }
                }
            }


            // Averages M0244, with nulls counted as 0, over the user's completed businesses. An
            // aggregate always returns one row. With no matches its value is null, the parse fails
            // and the tip is skipped.
            using (DataTable M02 = DBObject.GetDataTable(string.Format("SELECT avg( iif(isnull(M0244),0,M0244)) as avgM0244 " +
                                                                     "FROM M02 a,M01 b "+
                                                                     "WHERE a.M0201='{0}' and a.M0202=b.M0102 and b.M0109>=60",username)))
            {
                if (M02.Rows.Count > 0)
                { 
                    try 
                    {
                        // An average of 60 or less, including exactly 60, adds the budget-accuracy
                        // tip.
                        double a02m0244 = double.Parse(M02.Rows[0]["avgM0244"].ToString());
                        if(a02m0244<=60)
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请切实提高进出口预算的准确性。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please improve the accuracy of the import and export budget.", "");
                                i++;
                            }
                        }
                    } 
                    catch
                    {
                    
                    }
                }
            }

            // Averages M0013 over M00 rows where the user is both M0001 and M0009. A null average
            // fails to parse, and the catch skips both tips.
            using (DataTable dt = DBObject.GetDataTable(string.Format("SELECT avg(iif(isnull(M0013),0,M0013)) as avgM0013 FROM M00 WHERE M0001='{0}' and M0009='{1}'", username, username)))
            {
                if (dt.Rows.Count > 0)
                {
                    try
                    {
                        double avgm0013 = double.Parse(dt.Rows[0]["avgM0013"].ToString());

                        // Two bands: 40 or less gives the stronger tip, and above 40 up to 70
                        // gives the milder one. An average of 55 gets the second tip, and anything
                        // above 70 gets neither.
                        if (avgm0013 <= 40) 
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请认真填写单据。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please fill in the documents carefully.", "");
                                i++;
                            }
                        }
                        else if (avgm0013 <= 70) 
                        {
                            if (UILanguage == "Default")
                            {
                                tempMsg = addToDoList(i, tempMsg, "请继续努力，提高单据填写的正确性。", "");
                                i++;
                            }
                            else
                            {
                                tempMsg = addToDoList(i, tempMsg, "Please improve the correctness of the documents.", "");
                                i++;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }

            #endregion
            
            // Returns an empty string when no check added a tip, and ShowToDoList then passes an
            // empty list to the page.
            return tempMsg;
            #endregion
            #endregion

        }

        /// <summary>
        /// Appends one numbered item as a span. The first item has no leading break, and every
        /// later one is preceded by &lt;br&gt;. addToDoList(1, "", "A") gives
        /// &lt;span&gt;1.A&lt;/span&gt;; then passing index 2 and "B" gives
        /// &lt;span&gt;1.A&lt;/span&gt;&lt;br&gt;&lt;span&gt;2.B&lt;/span&gt;.
        /// </summary>
        private string addToDoList(int iindex,string oldstr,string addstr,string srcstr)
        {
            string tempstr="";

            // The empty string marks the start of the list, which is why every caller starts
            // tempMsg as "".
            if (oldstr == "")
            {
                 tempstr = String.Format(@"<span>{0}.{1}</span>", iindex.ToString(), addstr); 
            }
            else
            {
                tempstr = String.Format(@"{0}<br><span>{1}.{2}</span>", oldstr, iindex.ToString(), addstr);
            }
            return tempstr;
        }

        /// <summary>
        /// IsPublicVersion 0 opens CodeForm as a modeless window. Any other value opens the
        /// configured jobs site URL instead.
        /// </summary>
        public void XinRenCaiClick()
        {
            int isPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;

            // Only the exact value 0 counts as non-public, matching the checks in getToDoList.
            if (isPublicVersion==0)   
            { 
            CodeForm frm = new CodeForm();

            frm.Show();
            }
            else
            {
                // The configured URL is passed through string.Format with no arguments before
                // OpenLink opens it.
                string program = ApplicationManager.Instance.CommonSettings.JobsSiteUrl;

                ApplicationManager.Instance.OpenLink(string.Format(program));
            }
        }

        /// <summary>
        /// Runs when the certificate tip's onclick calls window.external.ZhengshuClick in the page.
        /// </summary>
        public void ZhengshuClick()
        {
            string program = ApplicationManager.Instance.CommonSettings.HelpUrl;
            // Opens the Baike help entry with this fixed Chinese title rather than a URL.
            ApplicationManager.Instance.OpenBaike("如何申请POCIB证书");
        }


        #endregion 显示待办任务
        /// <summary>
        /// Delegate type used only so BeginInvoke can queue SessionMessageReceivedHandler with its
        /// single SessionEventArgs argument.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

    }
}

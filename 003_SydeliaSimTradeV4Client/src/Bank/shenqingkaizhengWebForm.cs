/*
 * Runs one server-checked step for the selected M0102 record in a dialog that hosts an ActiveX web
 * browser. The page is filled by XSLT from a working XML document that holds the record's fields
 * and its attached danju items. The constructor's flag fixes the stylesheet, the title, the
 * validation method and the request id. A validation method checks the record and the items,
 * builds C0107, disables the browser and starts the session. Session_Started_Async then sends a
 * login, and a 0x8606 answer with Int0 0 triggers the flag's request. The reply handler, queued
 * onto the UI thread, syncs local tables, shows the result, re-enables the browser and closes the
 * session.
 */
#region

using System;
using System.Data;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.DocCheck;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Utility;

#endregion

namespace Sydelia.SimTradeV4.Client.Bank
{
    /// <summary>
    /// State is per instance: one flag, one M0102 selection, one working XML document and one
    /// session, shared by the button methods and the session callbacks. flagEvent is fixed at
    /// construction, so one instance serves a single kind of step.
    /// </summary>
    public class shenqingkaizhengWebForm : WebContainerForm
    {
        /// <summary>
        /// The only control on the form. ControlWebBrowser turns it off while a request is in
        /// flight and back on in every reply branch. OnLoad writes transformed HTML into its
        /// current document.
        /// </summary>
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        /// <summary>
        /// The constructor sets this to null and InitializeComponent never assigns it, so Dispose
        /// finds it null.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Local data access keyed by M0101: the M0102 record (GetHeTongOfUser), the user's A08
        /// rows (GetA08OfUser) and the rows that GetXinYongZhengOfUser returns.
        /// </summary>
        private BankLogic bankLogic;
        /// <summary>
        /// Set to the logged-in account's username in the constructor. It is used as the user key
        /// for every lookup and as String0 of every request.
        /// </summary>
        public string M0101;
        /// <summary>
        /// Empty until a choice from SelectHeTong is accepted in btnSelect_Click. While it is
        /// empty, every validation method except the flag 17 path stops with message X1 120.
        /// </summary>
        public string M0102;
        /// <summary>
        /// Working document: a Root element with fixed empty children created in the constructor
        /// and filled in OnLoad. It also holds danju children, which the validation methods read
        /// through attributes id, M0005 and M0004 and child elements M0002, M0011 and danjuName.
        /// btnAdd_Click hands this same instance to SelectDanJu.
        /// </summary>
        public XmlDocument doc;
        /// <summary>
        /// One session per form, created in the constructor with its four handlers. Each passing
        /// validation calls Start on it and every reply branch closes it, so the same object is
        /// started once per submission.
        /// </summary>
        private ISession session;
        /// <summary>
        /// In-flight marker. It is set false just before session.Start and back to true in each
        /// reply branch before session.Close. Session_Closed_Async treats a close while it is still
        /// false as a failed connection and exits the application. The initial value true lets a
        /// close before any submission pass.
        /// </summary>
        private bool sessionState;
        /// <summary>
        /// The value passed to the constructor; sent as String1 of every flag request.
        /// </summary>
        private string jigouNumber;
        /// <summary>
        /// Built by the validation methods as one "M0005,id,M0004" triple per danju item, joined by
        /// ";". Example: items (31, A1, X) and (7, A2, Y) give "31,A1,X;7,A2,Y". It is sent as
        /// String2 for every flag except 16 and 17, and each builder resets it to empty before its
        /// loop.
        /// </summary>
        private string C0107;
        /// <summary>
        /// First set to "0" in Load. It becomes "1" when the 0x8240 reply reports "804", after
        /// which btnFuKuan_Click stops with X8 805 for the rest of this form's life.
        /// </summary>
        private string FuKuanFlag;
        /// <summary>
        /// Stylesheet parameter for OnLoad's non-17 path; for flag 17 it stays empty.
        /// </summary>
        private string ImgTopFileName;
        /// <summary>
        /// The step selector passed to the constructor, compared as a string throughout. An
        /// unlisted value leaves xsltName null, and BusinessTreatment and the 0x8606 handler then
        /// do nothing.
        /// </summary>
        private string flagEvent;
        /// <summary>
        /// Chosen in the constructor from flagEvent and passed to both XsltReader transforms in
        /// OnLoad.
        /// </summary>
        private string xsltName;
        /// <summary>
        /// Amount text from btnJieHui_Click, sent as String2 of the flag 17 request. It keeps the
        /// trimmed text as entered, since float.Parse there only checks it.
        /// </summary>
        private string tMoney;
        /// <summary>
        /// A0802 value read in btnJieHui_Click and sent as String3 of the flag 17 request.
        /// </summary>
        private string tA0802;
        /// <summary>
        /// Title text chosen in Load from flagEvent, also copied into helpurl; it stays empty for
        /// unlisted flags.
        /// </summary>
        private string texttmp;
        /// <summary>
        /// Prefix of the help topic that help() opens; it equals texttmp once Load has run.
        /// </summary>
        private string helpurl;

        /// <summary>
        /// Standard designer disposal. Since components stays null, only the base disposal does any
        /// work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets every field, then stores the flag, the account username and jigouNum before the
        /// switch reads flagEvent. InitializeComponent creates the browser before the session is
        /// built and its four handlers are attached. The session is not opened here; only a
        /// validation method's session.Start opens it.
        /// </summary>
        public shenqingkaizhengWebForm(string jigouNum, string flag)
        {
            components = null;
            bankLogic = new BankLogic();
            M0101 = "";
            M0102 = "";
            doc = new XmlDocument();
            session = null;
            sessionState = true;
            C0107 = "";
            ImgTopFileName = "";
            flagEvent = "0";
            tMoney = "0.00";
            tA0802 = "";
            texttmp = "";
            helpurl = "";
            flagEvent = flag;
            M0101 = ApplicationManager.Instance.Account.Username;
            jigouNumber = jigouNum;
            // Maps the flag to stylesheet and header image. Flags 1, 2, 3, 5, 6, 8, 9, 15 and 19
            // share html-ForBusinessDig-1.xslt and differ only in the image. Flag 16 uses the -0
            // stylesheet, and flag 17 uses html-bank-jiehui.xslt with no image.
            switch (flagEvent)
            {
                case "1":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_005.gif";
                    break;

                case "2":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_006.gif";
                    break;

                case "3":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_014.gif";
                    break;

                case "5":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_027.gif";
                    break;

                case "6":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_028.gif";
                    break;

                case "8":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_007.gif";
                    break;

                case "9":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_009.gif";
                    break;

                case "15":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_008.gif";
                    break;

                case "16":
                    xsltName = "html-ForBusinessDig-0.xslt";
                    ImgTopFileName = "images-map-yewu-t_011.gif";
                    break;

                // Flag 17 renders the user's A08 rows in OnLoad instead of the M0102 record, so
                // ImgTopFileName stays empty.
                case "17":
                    xsltName = "html-bank-jiehui.xslt";
                    break;

                case "19":
                    xsltName = "html-ForBusinessDig-1.xslt";
                    ImgTopFileName = "images-map-yewu-t_010.gif";
                    break;
            }
            InitializeComponent();
            // The session is created from the application's connectivity settings but not started;
            // starting happens only after local validation passes.
            session = Sydelia.March.Utility.SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            // Each handler is attached exactly once here. Attaching again elsewhere would deliver
            // each event twice, so a second login or request would be sent.
            session.Closed += Session_Closed_Async;
            session.ExceptionCaught += Session_ExceptionCaught_Async;
            session.MessageReceived += Session_MessageReceived_Async;
            session.Started += Session_Started_Async;
            // {0} is "Root" and serves as both opening and closing tag, giving
            // "<Root><M0101/><M0102/>…<MFace/></Root>". OnLoad depends on these children existing,
            // because it sets InnerText on nine of them through SelectSingleNode.
            string str = string.Format("<{0}><{1}/><{2}/><{3}/><{4}/><{5}/><{6}/><{7}/><{8}/><{9}/><{10}/><{11}/></{0}>", new object[] { "Root", "M0101", "M0102", "M0111", "M0103", "M0104", "M0107", "M0109", "M0110", "M0108", "A1504", "MFace" });
            doc.LoadXml(str);
        }

        /// <summary>
        /// Designer layout: one browser docked to fill a fixed 924×618 dialog, centred on screen,
        /// with no minimize or maximize box and no taskbar entry. Load is wired to
        /// shenqingkaizhengWebForm_Load. The browser's ActiveX state comes from the form's
        /// resources.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (shenqingkaizhengWebForm));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.axWebBrowser1.BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(924, 618);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // shenqingkaizhengWebForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(924, 618);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "shenqingkaizhengWebForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "shenqingkaizhengWebForm";
            this.Load += new System.EventHandler(this.shenqingkaizhengWebForm_Load);
            this.axWebBrowser1.EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// First step of every submission. Once the session is up, it sends a 0x8605 message
        /// carrying the account's username and password. The server's 0x8606 answer is what
        /// triggers the actual request in SessionMessageReceivedHandler, and any exception while
        /// sending ends the application.
        /// </summary>
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
		try
		{
			CommonMessage message = new CommonMessage(0x8605);
			message.String0 = ApplicationManager.Instance.Account.Username;
			message.String1 = ApplicationManager.Instance.Account.Password;
			e.Session.Send(message);
		}
		catch (Exception exception)
		{
			ApplicationManager.Instance.Exit(exception);
		}
        }

        /// <summary>
        /// Fires on every close, including the deliberate session.Close in each reply branch. Those
        /// branches set sessionState true first, so only a close while it is still false exits the
        /// application with a connection error.
        /// </summary>
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            try
            {
                if (!sessionState)
                {
                    Exception cause = new Exception("连接失败!4");
                    ApplicationManager.Instance.Exit(cause);
                }
            }
            catch (Exception exception)
            {
                ApplicationManager.Instance.Exit(exception);
            }
        }

        /// <summary>
        /// Any exception the session reports ends the whole application, passing on the reported
        /// cause.
        /// </summary>
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        /// <summary>
        /// Runs on the UI thread, queued there by Session_MessageReceived_Async, so it may touch
        /// the browser and open message forms. The 0x8606 case turns the login answer into the
        /// flag's request; the other cases handle replies. Every reply case re-enables the browser,
        /// sets sessionState true and closes the session. Any exception, including the one raised
        /// when e.Message is not a CommonMessage and commonMessage is null, exits the application.
        /// </summary>
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage commonMessage = e.Message as CommonMessage;
                switch (commonMessage.Id)
                {
                    case 0x8606:
                        // Int0 0 is the only value that leads to a request; any other value falls
                        // through this case without sending anything.
                        if (commonMessage.Int0 == 0)
                        {
                            // Every flag sends M0101 as String0 and jigouNumber as String1. Flags
                            // 1, 2, 3, 5, 6, 8, 9, 15 and 19 add C0107 as String2 and M0102 as
                            // String3. Their ids are 0x8225, 0x8229, 0x8231, 0x8233, 0x8235,
                            // 0x8237, 0x8239, 0x8241 and 0x8251 in that order.
                            switch (flagEvent)
                            {
                                case "1":
                                {
                                    CommonMessage message85 = new CommonMessage(0x8225);
                                    message85.String0 = M0101;
                                    message85.String1 = jigouNumber;
                                    message85.String2 = C0107;
                                    message85.String3 = M0102;
                                    session.Send(message85);
                                    break;
                                }
                                case "2":
                                {
                                    CommonMessage message86 = new CommonMessage(0x8229);
                                    message86.String0 = M0101;
                                    message86.String1 = jigouNumber;
                                    message86.String2 = C0107;
                                    message86.String3 = M0102;
                                    session.Send(message86);
                                    break;
                                }
                                case "3":
                                {
                                    CommonMessage message87 = new CommonMessage(0x8231);
                                    message87.String0 = M0101;
                                    message87.String1 = jigouNumber;
                                    message87.String2 = C0107;
                                    message87.String3 = M0102;
                                    session.Send(message87);
                                    break;
                                }
                                case "5":
                                {
                                    CommonMessage message88 = new CommonMessage(0x8233);
                                    message88.String0 = M0101;
                                    message88.String1 = jigouNumber;
                                    message88.String2 = C0107;
                                    message88.String3 = M0102;
                                    session.Send(message88);
                                    break;
                                }
                                case "6":
                                {
                                    CommonMessage message89 = new CommonMessage(0x8235);
                                    message89.String0 = M0101;
                                    message89.String1 = jigouNumber;
                                    message89.String2 = C0107;
                                    message89.String3 = M0102;
                                    session.Send(message89);
                                    break;
                                }
                                case "8":
                                {
                                    CommonMessage message90 = new CommonMessage(0x8237);
                                    message90.String0 = M0101;
                                    message90.String1 = jigouNumber;
                                    message90.String2 = C0107;
                                    message90.String3 = M0102;
                                    session.Send(message90);
                                    break;
                                }
                                case "9":
                                {
                                    CommonMessage message91 = new CommonMessage(0x8239);
                                    message91.String0 = M0101;
                                    message91.String1 = jigouNumber;
                                    message91.String2 = C0107;
                                    message91.String3 = M0102;
                                    session.Send(message91);
                                    break;
                                }
                                case "15":
                                {
                                    CommonMessage message92 = new CommonMessage(0x8241);
                                    message92.String0 = M0101;
                                    message92.String1 = jigouNumber;
                                    message92.String2 = C0107;
                                    message92.String3 = M0102;
                                    session.Send(message92);
                                    break;
                                }
                                // Flag 16 (0x8243) sets no String2. btnQuHuiDanJu_Click checks
                                // only the record's state and builds no C0107, so on a flag 16
                                // form C0107 stays empty.
                                case "16":
                                {
                                    CommonMessage message93 = new CommonMessage(0x8243);
                                    message93.String0 = M0101;
                                    message93.String1 = jigouNumber;
                                    message93.String3 = M0102;
                                    session.Send(message93);
                                    break;
                                }
                                // Flag 17 (0x8245) sends the values stored by btnJieHui_Click,
                                // tMoney as String2 and tA0802 as String3, and no M0102.
                                case "17":
                                {
                                    CommonMessage message94 = new CommonMessage(0x8245);
                                    message94.String0 = M0101;
                                    message94.String1 = jigouNumber;
                                    message94.String2 = tMoney;
                                    message94.String3 = tA0802;
                                    session.Send(message94);
                                    break;
                                }
                                case "19":
                                {
                                    CommonMessage message95 = new CommonMessage(0x8251);
                                    message95.String0 = M0101;
                                    message95.String1 = jigouNumber;
                                    message95.String2 = C0107;
                                    message95.String3 = M0102;
                                    session.Send(message95);
                                    break;
                                }
                            }
                        }
                        break;

                    // Pattern shared by most reply cases: String0 "0" means accepted, so the
                    // listed local tables are re-synced, and the success message appears only if
                    // Sync returns true. Any other String0 is passed itself to
                    // ShowSimMessageWebForm with type 1. The browser is re-enabled on every path.
                    case 0x8226:
                    {
                        string str2 = commonMessage.String0;
                        if (str2 == "0")
                        {
                            // The tables to re-sync differ per reply: this case refreshes M01, M00
                            // and R01, while 0x8232 and 0x8240 add A08, A09 and A04.
                            SyncTablesHelper helper = new SyncTablesHelper();
                            if (helper.Sync(new string[] { "M01", "M00", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "508", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str2, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        // Must come before Close, because Session_Closed_Async runs on close and
                        // would exit the application while sessionState is still false.
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    case 0x8230:
                    {
                        string str3 = commonMessage.String0;
                        if (str3 == "0")
                        {
                            SyncTablesHelper helper2 = new SyncTablesHelper();
                            if (helper2.Sync(new string[] { "M01", "M00", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "603", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str3, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Accepts two success statuses, "0" and "1", and syncs the same six tables for
                    // both. The status only picks the message, X4 103 or X4 108; anything else is
                    // shown raw.
                    case 0x8232:
                    {
                        string str4 = commonMessage.String0;
                        if ((str4 == "0") || (str4 == "1"))
                        {
                            SyncTablesHelper helper3 = new SyncTablesHelper();
                            if (helper3.Sync(new string[] { "M01", "M00", "A08", "A09", "A04", "R01" }))
                            {
                                if (str4 == "0")
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X4", "103", 0x63);
                                }
                                else if (str4 == "1")
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X4", "108", 0x63);
                                }
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str4, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Here "1" is a separate non-error outcome that shows X13 106 without syncing.
                    // Only "0" refreshes M01, M00, A04 and R01 and shows X13 103.
                    case 0x8234:
                    {
                        string str5 = commonMessage.String0;
                        if (str5 == "0")
                        {
                            SyncTablesHelper helper4 = new SyncTablesHelper();
                            if (helper4.Sync(new string[] { "M01", "M00", "A04", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X13", "103", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else if (str5 == "1")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X13", "106", 0);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str5, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Same three-way split as 0x8234, but success syncs M01, A11 and R01 and shows
                    // X13 107.
                    case 0x8236:
                    {
                        string str6 = commonMessage.String0;
                        if (str6 == "0")
                        {
                            SyncTablesHelper helper5 = new SyncTablesHelper();
                            if (helper5.Sync(new string[] { "M01", "A11", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X13", "107", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else if (str6 == "1")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X13", "106", 0);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str6, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Only "0" is treated as success; it syncs M01, M00 and R01 and shows X8 703.
                    case 0x8238:
                    {
                        string str7 = commonMessage.String0;
                        if (str7 == "0")
                        {
                            SyncTablesHelper helper6 = new SyncTablesHelper();
                            if (helper6.Sync(new string[] { "M01", "M00", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "703", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str7, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Success syncs only M01 and R01 and shows X8 703, the same message as 0x8238.
                    case 0x8242:
                    {
                        string str8 = commonMessage.String0;
                        if (str8 == "0")
                        {
                            SyncTablesHelper helper7 = new SyncTablesHelper();
                            if (helper7.Sync(new string[] { "M01", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "703", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str8, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Statuses here are "803" and "804" rather than "0". "803" is shown as X8 803
                    // without syncing. "804" sets FuKuanFlag before syncing, so btnFuKuan_Click
                    // refuses a second attempt even when Sync returns false.
                    case 0x8240:
                    {
                        string str9 = commonMessage.String0;
                        if (str9 == "803")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "803", 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        else if (str9 == "804")
                        {
                            SyncTablesHelper helper8 = new SyncTablesHelper();
                            FuKuanFlag = "1";
                            if (helper8.Sync(new string[] { "M01", "M00", "A08", "A09", "R01", "A04" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "804", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str9, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // Only the success branch syncs the local tables and shows the success message;
                    // any other status is shown as returned by the server.
                    case 0x8252:
                    {
                        string str10 = commonMessage.String0;
                        if (str10 == "0")
                        {
                            SyncTablesHelper helper9 = new SyncTablesHelper();
                            if (helper9.Sync(new string[] { "M01", "M00", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "1004", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str10, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // This message carries its text in String1, trimmed and shown with type 0.
                    // sessionState is set true before Close for the same reason as in the other
                    // cases, and the browser is re-enabled last.
                    case 0x8109:
                        SimMessageWeb.ShowSimMessageWebForm(commonMessage.String1.Trim(), 0);
                        sessionState = true;
                        session.Close();
                        ControlWebBrowser(axWebBrowser1, true);
                        break;

                    // Only "0" counts as success; it syncs M01, M00 and R01 and shows X8 903.
                    case 0x8244:
                    {
                        string str11 = commonMessage.String0;
                        if (str11 == "0")
                        {
                            SyncTablesHelper helper10 = new SyncTablesHelper();
                            if (helper10.Sync(new string[] { "M01", "M00", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "903", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str11, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                    // "0" syncs M01, A08, A09 and R01 and shows X8 952. "1" shows X8 951 without
                    // syncing, and anything else is shown raw.
                    case 0x8246:
                    {
                        string str12 = commonMessage.String0;
                        if (str12 == "0")
                        {
                            SyncTablesHelper helper11 = new SyncTablesHelper();
                            if (helper11.Sync(new string[] { "M01", "A08", "A09", "R01" }))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "952", 0x63);
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                            else
                            {
                                ControlWebBrowser(axWebBrowser1, true);
                            }
                        }
                        else if (str12 == "1")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "951", 0);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(str12, 1);
                            ControlWebBrowser(axWebBrowser1, true);
                        }
                        sessionState = true;
                        session.Close();
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                ApplicationManager.Instance.Exit(exception);
            }
        }

        /// <summary>
        /// BeginInvoke queues SessionMessageReceivedHandler on the thread that owns the form's
        /// handle and returns at once, so the handler runs there after this method has returned.
        /// This keeps browser and form access on the UI thread whichever thread raised the event.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            try
            {
                SessionMessageReceivedDelegate method = SessionMessageReceivedHandler;
                object[] args = new object[] { e };
                BeginInvoke(method, args);
            }
            catch (Exception exception)
            {
                ApplicationManager.Instance.Exit(exception);
            }
        }

        /// <summary>
        /// Load handler: resets FuKuanFlag, picks the title text and start page from flagEvent, and
        /// navigates the browser through InitializeWebControl. Every flag uses
        /// html-ForBusinessDig.html except 17, which loads html-danju_Common-HeTong.html.
        /// </summary>
        private void shenqingkaizhengWebForm_Load(object sender, EventArgs e)
        {
            // The constructor never sets FuKuanFlag, so this is its first value, and
            // btnFuKuan_Click compares against "0" rather than null.
            FuKuanFlag = "0";
            string strURL = "html-ForBusinessDig.html";
            switch (flagEvent)
            {
                case "1":
                    texttmp = "申请开证";
                    break;

                case "2":
                    texttmp = "领取信用证";
                    break;

                case "3":
                    texttmp = "投保";
                    break;

                case "5":
                    texttmp = "出口核销备案";
                    break;

                case "6":
                    texttmp = "送货";
                    break;

                case "8":
                    texttmp = "交单";
                    break;

                case "9":
                    texttmp = "付款";
                    break;

                case "15":
                    texttmp = "押汇";
                    break;

                case "16":
                    texttmp = "取回单据";
                    break;

                case "17":
                    texttmp = "结汇";
                    strURL = "html-danju_Common-HeTong.html";
                    break;

                case "19":
                    texttmp = "承兑";
                    break;
            }
            // Copied before the language check, so help() uses the Chinese topic text even when
            // the UI language is not "Default".
            helpurl = texttmp;
            string uILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            // With UILanguage "Default" the title is the flag's Chinese text; any other setting
            // gives one fixed English title for all flags.
            if (uILanguage == "Default")
            {
                Text = texttmp;
            }
            else
            {
                Text = "Business Management";
            }
            InitializeWebControl(this, axWebBrowser1, strURL);
        }

        /// <summary>
        /// Appends one empty A08 element, with empty A0801, A0802, A0803 and A08041 children, to
        /// the root of the given document and returns that same instance. OnLoad calls it to pad
        /// the flag 17 table.
        /// </summary>
        private XmlDocument AddXmlNode(XmlDocument docA08)
        {
            XmlNode documentElement = docA08.DocumentElement;
            XmlElement newChild = docA08.CreateElement("A08");
            XmlElement element2 = docA08.CreateElement("A0801");
            XmlElement element3 = docA08.CreateElement("A0802");
            XmlElement element4 = docA08.CreateElement("A0803");
            XmlElement element5 = docA08.CreateElement("A08041");
            newChild.AppendChild(element2);
            newChild.AppendChild(element3);
            newChild.AppendChild(element4);
            newChild.AppendChild(element5);
            documentElement.AppendChild(newChild);
            return docA08;
        }

        /// <summary>
        /// Fills the page body: the transform output replaces the innerHTML of the element with id
        /// "content", so the loaded page must contain that element. Flag 17 shows the user's A08
        /// rows, and every other flag shows the working document for the M0102 record.
        /// </summary>
        public void OnLoad()
        {
            if (flagEvent == "17")
            {
                DataSet set = bankLogic.GetA08OfUser(M0101);
                // Line breaks in the DataSet XML are replaced with spaces before the text is
                // loaded into a fresh document.
                string innerXml = set.GetXml().Replace("\r\n", " ");
                // This local shadows the field doc only inside this branch; the else branch,
                // including its final transform, reads the field.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(innerXml);
                // Pads the table to nine rows. With 3 stored rows the loop runs for i = 3 to 8 and
                // appends six empty rows; with nine or more rows it appends none.
                for (int i = set.Tables[0].Rows.Count; i < 9; i++)
                {
                    doc = AddXmlNode(doc);
                }
                innerXml = doc.InnerXml;
                mshtml.HTMLDocument document = (mshtml.HTMLDocument) axWebBrowser1.Document;
                mshtml.IHTMLWindow2 window = document.parentWindow;
                mshtml.IHTMLElement element = document.getElementById("content");
                element.innerHTML = XsltReader.Transform(innerXml, xsltName);
            }
            else
            {
                // Fills the nine skeleton children from the first row of the M0102 record. It
                // blanks them when no record is selected or none is found, so values from an
                // earlier selection do not linger.
                XmlNode documentElement = this.doc.DocumentElement;
                string str2 = "";
                if (!M0102.Equals(""))
                {
                    DataSet set2 = bankLogic.GetHeTongOfUser(M0101, M0102);
                    if (set2.Tables[0].Rows.Count > 0)
                    {
                        documentElement.SelectSingleNode("M0111").InnerText = set2.Tables[0].Rows[0]["M0111"].ToString();
                        documentElement.SelectSingleNode("M0103").InnerText = set2.Tables[0].Rows[0]["M0103"].ToString();
                        documentElement.SelectSingleNode("M0104").InnerText = set2.Tables[0].Rows[0]["M0104"].ToString();
                        documentElement.SelectSingleNode("M0107").InnerText = set2.Tables[0].Rows[0]["M0107"].ToString();
                        documentElement.SelectSingleNode("M0109").InnerText = set2.Tables[0].Rows[0]["M0109"].ToString();
                        documentElement.SelectSingleNode("M0110").InnerText = set2.Tables[0].Rows[0]["M0110"].ToString();
                        documentElement.SelectSingleNode("M0108").InnerText = set2.Tables[0].Rows[0]["M0108"].ToString();
                        documentElement.SelectSingleNode("A1504").InnerText = set2.Tables[0].Rows[0]["A1504"].ToString();
                        documentElement.SelectSingleNode("MFace").InnerText = set2.Tables[0].Rows[0]["MFace"].ToString();
                        // M0159 is read only to pick the user image; with no row it stays "" and
                        // that empty string is passed to GetUserImageName.
                        str2 = set2.Tables[0].Rows[0]["M0159"].ToString();
                    }
                    else
                    {
                        documentElement.SelectSingleNode("M0111").InnerText = "";
                        documentElement.SelectSingleNode("M0103").InnerText = "";
                        documentElement.SelectSingleNode("M0104").InnerText = "";
                        documentElement.SelectSingleNode("M0107").InnerText = "";
                        documentElement.SelectSingleNode("M0109").InnerText = "";
                        documentElement.SelectSingleNode("M0110").InnerText = "";
                        documentElement.SelectSingleNode("M0108").InnerText = "";
                        documentElement.SelectSingleNode("A1504").InnerText = "";
                        documentElement.SelectSingleNode("MFace").InnerText = "";
                    }
                }
                else
                {
                    documentElement.SelectSingleNode("M0111").InnerText = "";
                    documentElement.SelectSingleNode("M0103").InnerText = "";
                    documentElement.SelectSingleNode("M0104").InnerText = "";
                    documentElement.SelectSingleNode("M0107").InnerText = "";
                    documentElement.SelectSingleNode("M0109").InnerText = "";
                    documentElement.SelectSingleNode("M0110").InnerText = "";
                    documentElement.SelectSingleNode("M0108").InnerText = "";
                    documentElement.SelectSingleNode("A1504").InnerText = "";
                    documentElement.SelectSingleNode("MFace").InnerText = "";
                }
                mshtml.HTMLDocument document2 = (mshtml.HTMLDocument) axWebBrowser1.Document;
                mshtml.IHTMLWindow2 window2 = document2.parentWindow;
                mshtml.IHTMLElement element2 = document2.getElementById("content");
                // TransformWithPage takes stylesheet parameters as "name,value" strings. For flag
                // 5 the first is "ImgTopFileName,images-map-yewu-t_027.gif". The transformed XML
                // includes any danju children, so attached items appear in the page.
                element2.innerHTML = XsltReader.TransformWithPage(doc.InnerXml, xsltName, new string[] { string.Format("ImgTopFileName,{0}", ImgTopFileName), string.Format("ImgUseFileName,{0}", OperationHelper.GetUserImageName(str2)) });
            }
        }

        /// <summary>
        /// Switches records only when SelectHeTong returns OK with a different M0102. It then drops
        /// every danju item of the old record, walking from the last index down, and reloads the
        /// page with Refresh2. Choosing the same record again keeps the attached items.
        /// </summary>
        public void btnSelect_Click()
        {
            SelectHeTong tong = new SelectHeTong();
            if ((tong.ShowDialog() == System.Windows.Forms.DialogResult.OK) && !tong.M0102.Equals(M0102))
            {
                M0102 = tong.M0102;
                XmlNode documentElement = doc.DocumentElement;
                XmlNodeList list = documentElement.SelectNodes("danju");
                for (int i = list.Count - 1; i > -1; i--)
                {
                    documentElement.RemoveChild(list[i]);
                }
                object o = null;
                axWebBrowser1.Refresh2(ref o);
            }
        }

        /// <summary>
        /// Needs a selection, otherwise X1 120. It gathers the M0002 text of every attached item
        /// from last to first, each followed by ";", so items A then B give "B;A;". That list goes
        /// to SelectDanJu with the working document, M0101 and M0102, and the page reloads only
        /// when the dialog returns OK.
        /// </summary>
        public void btnAdd_Click()
        {
            if (!M0102.Equals(""))
            {
                string m0002 = "";
                XmlNode documentElement = doc.DocumentElement;
                XmlNodeList list = documentElement.SelectNodes("danju");
                for (int i = list.Count - 1; i > -1; i--)
                {
                    m0002 = string.Format("{0}{1};", m0002, list[i]["M0002"].InnerText);
                }
                SelectDanJu tu = new SelectDanJu(doc, M0101, M0102, m0002);
                if (tu.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    object o = null;
                    axWebBrowser1.Refresh2(ref o);
                }
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
        }

        /// <summary>
        /// A null strM0002 is treated as empty and shows X1 121. Otherwise the item whose id
        /// attribute equals strM0002 is removed and the page reloads; an id with no matching item
        /// changes nothing.
        /// </summary>
        public void btnRemove_Click(string strM0001, string strM0002)
        {
            string str = (strM0002 != null) ? strM0002 : "";
            if (str.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "121", 50);
            }
            else
            {
                XmlNode documentElement = doc.DocumentElement;
                if (documentElement.SelectSingleNode("//danju[@id='" + strM0002 + "']") != null)
                {
                    documentElement.RemoveChild(documentElement.SelectSingleNode("//danju[@id='" + strM0002 + "']"));
                    object o = null;
                    axWebBrowser1.Refresh2(ref o);
                }
            }
        }

        /// <summary>
        /// Checks only that strM0002 is non-empty (X1 122 otherwise), then opens the item through
        /// PZ_Operation.ShowM00 with both ids. The working document is left unchanged.
        /// </summary>
        public void btnMod_Click(string strM0001, string strM0002)
        {
            string str = (strM0002 != null) ? strM0002 : "";
            if (str.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "122", 50);
            }
            else
            {
                PZ_Operation operation = new PZ_Operation();
                operation.ShowM00(strM0001, strM0002);
            }
        }

        /// <summary>
        /// Routes the page's submit action to the validation method for this form's flag. Flag 15
        /// shares btnJiaoDan_Click, which branches on flagEvent itself. Flag 17 has no entry here
        /// and submits through btnJieHui_Click, and unlisted flags do nothing; the argument i plays
        /// no part in the choice.
        /// </summary>
        public void BusinessTreatment(int i)
        {
            switch (flagEvent)
            {
                case "1":
                    btnKaiZheng_Click();
                    break;

                case "2":
                    btnLingZheng_Click();
                    break;

                case "3":
                    btntoubao_Click();
                    break;

                case "5":
                    btnHeXiaoBeiAn_Click();
                    break;

                case "6":
                    btnSongHuo_Click();
                    break;

                case "8":
                    btnJiaoDan_Click();
                    break;

                case "9":
                    btnFuKuan_Click();
                    break;

                case "15":
                    btnJiaoDan_Click();
                    break;

                case "16":
                    btnQuHuiDanJu_Click();
                    break;

                case "19":
                    btnChengDui_Click();
                    break;
            }
        }

        /// <summary>
        /// Validation for flag 1, checked in order with X8 501, 502 and 503: the record needs M0107
        /// "1", M0105 "1" and an integer M0109 of at least 5. The items must then be either type 31
        /// plus type 7 and nothing else, or exactly one type 33 whose M0011 is not "0". After
        /// per-item checks, a clean result starts the session.
        /// </summary>
        public void btnKaiZheng_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                // The ReadString result for argument 7 matters only in the type 31 branch, where
                // "1", "2" and "3" each stop with their own message, X8 504 to 506.
                string str3 = OperationHelper.ReadString(M0101, M0102, set.Tables[0].Rows[0]["M0108"].ToString().Trim(), 7);
                int num = int.Parse(set.Tables[0].Rows[0]["M0109"].ToString().Trim());
                if (!str.Equals("1"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "501", 0);
                }
                else if (!str2.Equals("1"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "502", 0);
                }
                else if (num < 5)
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "503", 0);
                }
                else
                {
                    XmlNode node2 = doc.DocumentElement;
                    // "//danju" matches items anywhere in the document. In XPath 1.0,
                    // "@M0005!='x'" is false for an item without an M0005 attribute, so such items
                    // neither satisfy nor break these set tests.
                    if (node2.SelectSingleNode("//danju[@M0005='31']") != null)
                    {
                        if (str3.Equals("1"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "504", 1);
                            return;
                        }
                        if (str3.Equals("2"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "505", 1);
                            return;
                        }
                        if (str3.Equals("3"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "506", 1);
                            return;
                        }
                        // Inside this branch a type 31 item is known to exist, so the test comes
                        // down to whether a type 7 item is also attached. With only a 31 item it
                        // shows X8 507.
                        if ((node2.SelectSingleNode("//danju[@M0005='31']") == null) || (node2.SelectSingleNode("//danju[@M0005='7']") == null))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "507", 0);
                            return;
                        }
                        // Rejects any third type: items of types 31, 7 and 5 give X8 507.
                        if (node2.SelectSingleNode("//danju[@M0005!='31' and @M0005!='7']") != null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "507", 0);
                            return;
                        }
                    }
                    else if (node2.SelectSingleNode("//danju[@M0005='33']") != null)
                    {
                        if (node2.SelectSingleNode("//danju[@M0005!='33']") != null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "510", 0);
                            return;
                        }
                        // Counts every type 33 item, so two of them give X8 513 even though the
                        // type test above passed.
                        if (node2.SelectNodes("//danju[@M0005='33']").Count > 1)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "513", 0);
                            return;
                        }
                        XmlNode node3 = node2.SelectSingleNode("//danju[@M0005='33']");
                        // The single type 33 item's M0011 child must not be "0"; otherwise X8 514.
                        string innerText = node3.SelectSingleNode("M0011").InnerText;
                        if (innerText == "0")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "514", 0);
                            return;
                        }
                    }
                    else
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "507", 0);
                        return;
                    }
                    // From here on every item is visited in document order. Checks that stop the
                    // whole submission return at once, while form errors are collected and
                    // reported together after the loop.
                    CheckDoc checkDoc = new CheckDoc();
                    string str4 = "";
                    XmlNodeList list = node2.SelectNodes("danju");
                    C0107 = "";
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlElement element = (XmlElement) list[i];
                        string attribute = element.GetAttribute("id");
                        string str6 = element.GetAttribute("M0005");
                        string str7 = element.GetAttribute("M0004");
                        // This test does not depend on the loop item. Whenever a type 33 is
                        // attached, each item is loaded through PZ_Operation.LoadDoc, and one with
                        // M0014 "B" stops everything with X8 512. A type 33 set holds only that
                        // one item, so in practice it alone is checked.
                        if (node2.SelectSingleNode("//danju[@M0005='33']") != null)
                        {
                            PZ_Operation operation = new PZ_Operation();
                            DataSet set2 = operation.LoadDoc(M0101, attribute);
                            string str8 = set2.Tables[0].Rows[0]["M0014"].ToString();
                            if (str8.Trim().Equals("B"))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "512", 0);
                                return;
                            }
                        }
                        // The first triple has no leading separator; later ones are preceded by
                        // ";".
                        if (C0107.Equals(""))
                        {
                            C0107 = str6 + "," + attribute + "," + str7;
                        }
                        else
                        {
                            C0107 = C0107 + ";" + str6 + "," + attribute + "," + str7;
                        }
                        // CheckDocM is asked about each item by id, and a first element other than
                        // "0" counts as a form error. The item's danjuName joins a comma list such
                        // as "NameA,NameB", which later gets the fixed error suffix.
                        string[] strArray = checkDoc.CheckDocM(M0101, attribute, "");
                        if (!strArray[0].Equals("0"))
                        {
                            if (str4.Equals(""))
                            {
                                str4 = element.SelectSingleNode("danjuName").InnerText;
                            }
                            else
                            {
                                str4 = str4 + "," + element.SelectSingleNode("danjuName").InnerText;
                            }
                        }
                    }
                    // Any collected name blocks the submission and is shown with type 3; only an
                    // empty list reaches the network step.
                    if (!str4.Equals(""))
                    {
                        str4 = str4 + "填写错误！";
                        SimMessageWeb.ShowSimMessageWebForm(str4, 3);
                    }
                    else
                    {
                        // Order of the submission: mark it in flight, disable the browser so the
                        // page takes no input until a reply re-enables it, then start the session.
                        // The rest happens in Session_Started_Async and the reply handler.
                        sessionState = false;
                        ControlWebBrowser(axWebBrowser1, false);
                        session.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 2. At least one item must be attached and all must be of type 34 or
        /// 35, otherwise X8 601. Each item is loaded through PZ_Operation.LoadDoc, and one with
        /// M0014 "B" stops with X8 602. No CheckDocM pass is made, and C0107 lists all items.
        /// </summary>
        public void btnLingZheng_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                int.Parse(set.Tables[0].Rows[0]["M0109"].ToString().Trim());
                XmlNode documentElement = doc.DocumentElement;
                // The first test rejects any other type. The second rejects an empty list, since
                // both type lookups fail when nothing is attached.
                if (documentElement.SelectSingleNode("//danju[@M0005!='34' and @M0005!='35']") != null)
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "601", 0);
                }
                else if ((documentElement.SelectSingleNode("//danju[@M0005='34']") == null) && (documentElement.SelectSingleNode("//danju[@M0005='35']") == null))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "601", 0);
                }
                else
                {
                    // From here the items are visited in document order. The first one with M0014
                    // "B" returns at once, leaving C0107 partly built until the next attempt
                    // resets it.
                    new CheckDoc();
                    XmlNodeList list = documentElement.SelectNodes("danju");
                    C0107 = "";
                    PZ_Operation operation = new PZ_Operation();
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlElement element = (XmlElement) list[i];
                        string attribute = element.GetAttribute("id");
                        string str2 = element.GetAttribute("M0005");
                        string str3 = element.GetAttribute("M0004");
                        DataSet set2 = operation.LoadDoc(M0101, attribute);
                        string str4 = set2.Tables[0].Rows[0]["M0014"].ToString();
                        if (str4.Trim().Equals("B"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "602", 0);
                            return;
                        }
                        if (C0107.Equals(""))
                        {
                            C0107 = str2 + "," + attribute + "," + str3;
                        }
                        else
                        {
                            C0107 = C0107 + ";" + str2 + "," + attribute + "," + str3;
                        }
                    }
                    sessionState = false;
                    ControlWebBrowser(axWebBrowser1, false);
                    session.Start();
                }
            }
        }

        /// <summary>
        /// Validation for flag 3, where the first failing rule decides the message. ReadString 5
        /// must be "Y" (X4 102) and ReadString 0x11 (17) must not be (X4 104). Then come
        /// M0107/M0106 combinations, fM0127, ReadString 38, 0x16 and 30 according to M0107, and
        /// finally the item set. A passing record runs CheckDocM on every item.
        /// </summary>
        public void btntoubao_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0106"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                int.Parse(set.Tables[0].Rows[0]["M0109"].ToString().Trim());
                // fM0127 must parse as an integer. Any value other than 0 blocks when M0107 is "1"
                // (X4 205), so "0" passes and "2" stops.
                int num = int.Parse(set.Tables[0].Rows[0]["fM0127"].ToString().Trim());
                if (!OperationHelper.ReadString(M0101, M0102, m0108, 5).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "102", 0);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 0x11).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "104", 0);
                }
                else if (str.Equals("1") && (str3.Equals("2") || str3.Equals("5")))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "100", 0);
                }
                else if ((str.Equals("2") && !str3.Equals("2")) && !str3.Equals("5"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "101", 0);
                }
                else if (str.Equals("1") && (num != 0))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "205", 0);
                }
                else if (str.Equals("1") && OperationHelper.ReadString(M0101, M0102, m0108, 38).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "106", 0);
                }
                else if (str.Equals("2") && OperationHelper.ReadString(M0101, M0102, m0108, 0x16).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X4", "107", 0);
                }
                else if ((str2.Equals("7") && (str == "2")) && (OperationHelper.ReadString(M0101, M0102, m0108, 30) != "Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("请收到定金后再投保。", 3);
                }
                else
                {
                    XmlNode documentElement = doc.DocumentElement;
                    // Required items depend on M0107. "2" needs a type 19 and a type 58 item and
                    // nothing else, while any other value needs type 58 alone. Repeats of an
                    // allowed type pass, and all failures show X4 105.
                    if (str.Equals("2"))
                    {
                        if ((documentElement.SelectSingleNode("//danju[@M0005='19']") == null) || (documentElement.SelectSingleNode("//danju[@M0005='58']") == null))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X4", "105", 0);
                            return;
                        }
                        if (documentElement.SelectSingleNode("//danju[@M0005!='19' and @M0005!='58']") != null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X4", "105", 0);
                            return;
                        }
                    }
                    else
                    {
                        if (documentElement.SelectSingleNode("//danju[@M0005='58']") == null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X4", "105", 0);
                            return;
                        }
                        if (documentElement.SelectSingleNode("//danju[@M0005!='58' ]") != null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X4", "105", 0);
                            return;
                        }
                    }
                    // Every item contributes to C0107 and passes through CheckDocM; failing names
                    // are collected before anything is shown.
                    CheckDoc checkDoc = new CheckDoc();
                    string str5 = "";
                    XmlNodeList list = documentElement.SelectNodes("danju");
                    C0107 = "";
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlElement element = (XmlElement) list[i];
                        string attribute = element.GetAttribute("id");
                        string str7 = element.GetAttribute("M0005");
                        string str8 = element.GetAttribute("M0004");
                        if (C0107.Equals(""))
                        {
                            C0107 = str7 + "," + attribute + "," + str8;
                        }
                        else
                        {
                            C0107 = C0107 + ";" + str7 + "," + attribute + "," + str8;
                        }
                        string[] strArray2 = checkDoc.CheckDocM(M0101, attribute, "");
                        if (!strArray2[0].Equals("0"))
                        {
                            if (str5.Equals(""))
                            {
                                str5 = element.SelectSingleNode("danjuName").InnerText;
                            }
                            else
                            {
                                str5 = str5 + "," + element.SelectSingleNode("danjuName").InnerText;
                            }
                        }
                    }
                    if (!str5.Equals(""))
                    {
                        str5 = str5 + "填写错误！";
                        SimMessageWeb.ShowSimMessageWebForm(str5, 3);
                    }
                    else
                    {
                        sessionState = false;
                        ControlWebBrowser(axWebBrowser1, false);
                        session.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 5. It stops on M0107 "1" (X13 102). For M0105 "1", ReadString 10
        /// must be "Y". ReadString 0x13 (19) must be "Y" and ReadString 20 must not be. The items
        /// must all be of type 28, with at least one present.
        /// </summary>
        public void btnHeXiaoBeiAn_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                int.Parse(set.Tables[0].Rows[0]["M0109"].ToString().Trim());
                if (str.Equals("1"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X13", "102", 0);
                }
                else if ((str2 == "1") && !OperationHelper.ReadString(M0101, M0102, m0108, 10).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X13", "100", 0);
                }
                else if (!OperationHelper.ReadString(M0101, M0102, m0108, 0x13).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X13", "101", 1);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 20).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X13", "109", 1);
                }
                else
                {
                    XmlNode node2 = doc.DocumentElement;
                    // Both tests share X13 108. The first catches a list with no type 28 item,
                    // empty lists included, and the second catches any other type.
                    if (node2.SelectSingleNode("//danju[@M0005='28']") == null)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                    }
                    else if (node2.SelectSingleNode("//danju[@M0005!='28']") != null)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                    }
                    else
                    {
                        CheckDoc checkDoc = new CheckDoc();
                        string str4 = "";
                        XmlNodeList list = node2.SelectNodes("danju");
                        C0107 = "";
                        for (int i = 0; i < list.Count; i++)
                        {
                            XmlElement element = (XmlElement) list[i];
                            string attribute = element.GetAttribute("id");
                            string str6 = element.GetAttribute("M0005");
                            string str7 = element.GetAttribute("M0004");
                            if (C0107.Equals(""))
                            {
                                C0107 = str6 + "," + attribute + "," + str7;
                            }
                            else
                            {
                                C0107 = C0107 + ";" + str6 + "," + attribute + "," + str7;
                            }
                            // CheckDocM runs only for type 28 items, which after the set check are
                            // all of them.
                            if (str6 == "28")
                            {
                                string[] strArray = checkDoc.CheckDocM(M0101, attribute, "");
                                if (!strArray[0].Equals("0"))
                                {
                                    if (str4.Equals(""))
                                    {
                                        str4 = element.SelectSingleNode("danjuName").InnerText;
                                    }
                                    else
                                    {
                                        str4 = str4 + "," + element.SelectSingleNode("danjuName").InnerText;
                                    }
                                }
                            }
                        }
                        if (!str4.Equals(""))
                        {
                            str4 = str4 + "填写错误！";
                            SimMessageWeb.ShowSimMessageWebForm(str4, 3);
                        }
                        else
                        {
                            sessionState = false;
                            ControlWebBrowser(axWebBrowser1, false);
                            session.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 6, which reports most record-state failures through
        /// ShowSimMessageWebForm1. M0107 "1" blocks, and ReadString 11 and 12 must be "Y". If M0129
        /// contains 'B' or ReadString 0x38 (56) is "Y", ReadString 14 must be "Y". ReadString 0x15
        /// (21) "Y" blocks. Item rules then depend on B0418, M0139, M0105 and the contract's M0783;
        /// no CheckDocM pass is made.
        /// </summary>
        public void btnSongHuo_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm1("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                set.Tables[0].Rows[0]["M0106"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0129"].ToString().Trim();
                int.Parse(set.Tables[0].Rows[0]["M0109"].ToString().Trim());
                string str4 = set.Tables[0].Rows[0]["M0139"].ToString().Trim();
                if (str.Equals("1"))
                {
                    SimMessageWeb.ShowSimMessageWebForm1("X13", "102", 0);
                }
                else if (!OperationHelper.ReadString(M0101, M0102, m0108, 11).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm1("X13", "104", 0);
                }
                else if (!OperationHelper.ReadString(M0101, M0102, m0108, 12).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm1("X13", "607", 0);
                }
                else if (((str3.IndexOf('B') != -1) || OperationHelper.ReadString(M0101, M0102, m0108, 0x38).Equals("Y")) && !OperationHelper.ReadString(M0101, M0102, m0108, 14).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("请先完成报检", 0);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 0x15).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm1("X13", "105", 1);
                }
                else
                {
                    PublicFunction function = new PublicFunction();
                    string str5 = function.GetHeTongB0418(M0101, M0102);
                    XmlNode node2 = doc.DocumentElement;
                    // The character at index 10 of the B0418 string decides whether a type 64 item
                    // is required. For "NNNNNNNNNNY" (11 characters) it is 'Y', so a type 64 item
                    // must be attached. Strings of ten characters or fewer skip this rule.
                    if ((str5.Length > 10) && str5.Substring(10, 1).Equals("Y") && (node2.SelectSingleNode("//danju[@M0005='64']") == null))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                        return;
                    }
                    // With M0139 "2", M0105 "4" and a type 21 item attached, M0783 decides the
                    // set. It is split on ";", and entry j pairs with position j of the fixed type
                    // list. An entry whose first comma field is "1" requires that type and any
                    // other entry forbids it, while type 69 is forbidden even when flagged.
                    // Example: "1,a;0,b" requires type 19 and forbids type 1. Types outside the
                    // list, such as 64, are not checked.
                    if ((str4 == "2") && (str2 == "4") && (node2.SelectSingleNode("//danju[@M0005='21']") != null))
                    {
                        string[] strArray = new string[] { "19", "1", "69", "26", "21", "59", "24", "27", "25", "3", "60" };
                        XmlDocument contractDoc = new XmlDocument();
                        contractDoc.LoadXml(function.GetContractInfo(M0101, M0102));
                        string xmlNode = function.GetXmlNode(contractDoc, "M0783");
                        string[] strArray2 = xmlNode.Split(';');
                        for (int j = 0; j < strArray2.Length; j++)
                        {
                            string str7 = strArray2[j];
                            string[] strArray3 = str7.Split(',');
                            string m0005 = strArray[j];
                            if ((strArray3[0] == "1") && (m0005 != "69"))
                            {
                                if (node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005)) == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                    return;
                                }
                                // A required type 3 or 60 item must also count as read-only for
                                // the current account according to OperationHelper.IsM00ReadOnly,
                                // tested with the first matching item's id.
                                if ((m0005 == "3") || (m0005 == "60"))
                                {
                                    string username = ApplicationManager.Instance.Account.Username;
                                    XmlNode node3 = node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005));
                                    string strM0002 = node3.Attributes["id"].InnerText;
                                    if (!OperationHelper.IsM00ReadOnly(username, strM0002))
                                    {
                                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                        return;
                                    }
                                }
                            }
                            else if (node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005)) != null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                return;
                            }
                        }
                    }
                    else if ((str4 == "2") && (str2 == "7") && (node2.SelectSingleNode("//danju[@M0005='21']") != null))
                    {
                        string[] strArray4 = new string[] { "19", "1", "69", "26", "21", "59", "24", "27", "25", "3", "60" };
                        XmlDocument document2 = new XmlDocument();
                        document2.LoadXml(function.GetContractInfo(M0101, M0102));
                        string str9 = function.GetXmlNode(document2, "M0783");
                        string[] strArray5 = str9.Split(';');
                        for (int k = 0; k < strArray5.Length; k++)
                        {
                            string str10 = strArray5[k];
                            string[] strArray6 = str10.Split(',');
                            string str11 = strArray4[k];
                            if ((strArray6[0] == "1") && (str11 != "69"))
                            {
                                if (node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", str11)) == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                    return;
                                }
                                if ((str11 == "3") || (str11 == "60"))
                                {
                                    string username = ApplicationManager.Instance.Account.Username;
                                    XmlNode node5 = node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", str11));
                                    string str12 = node5.Attributes["id"].InnerText;
                                    if (!OperationHelper.IsM00ReadOnly(username, str12))
                                    {
                                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                        return;
                                    }
                                }
                            }
                            else if (node2.SelectSingleNode(string.Format("//danju[@M0005='{0}']", str11)) != null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                                return;
                            }
                        }
                        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("您还没有收到尾款，如果此时寄单，将可能面临损失,确定寄单吗？", "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                        if (result == System.Windows.Forms.DialogResult.No)
                        {
                            return;
                        }
                    }
                    else if (node2.SelectSingleNode("//danju[@M0005!='64']") != null)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X13", "108", 0);
                        return;
                    }
                    // C0107 is built from all items in document order; this method makes no
                    // per-item form check.
                    XmlNodeList list2 = node2.SelectNodes("danju");
                    C0107 = "";
                    for (int i = 0; i < list2.Count; i++)
                    {
                        XmlElement element2 = (XmlElement) list2[i];
                        string str13 = element2.GetAttribute("id");
                        string str14 = element2.GetAttribute("M0005");
                        string str15 = element2.GetAttribute("M0004");
                        if (C0107.Equals(""))
                        {
                            C0107 = str14 + "," + str13 + "," + str15;
                        }
                        else
                        {
                            C0107 = C0107 + ";" + str14 + "," + str13 + "," + str15;
                        }
                    }
                    sessionState = false;
                    ControlWebBrowser(axWebBrowser1, false);
                    session.Start();
                }
            }
        }

        /// <summary>
        /// Validation for flags 8 and 15. M0107 "1" stops with X8 102, M0105 "4" or "7" with 701,
        /// ReadString 0x1b (27) "Y" with 702, and M0105 "1" with ReadString 10 "N" with X13 100.
        /// The item types must come from an allowed list, then per-M0105 requirements, the M0783
        /// rules and CheckDocM follow. Item failures show X8 705.
        /// </summary>
        public void btnJiaoDan_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                set.Tables[0].Rows[0]["M0106"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                set.Tables[0].Rows[0]["M0139"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0134"].ToString().Trim();
                if (str2.Equals("1"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "102", 1);
                }
                else
                {
                    set.Tables[0].Rows[0]["M0131"].ToString().Trim();
                    PublicFunction function = new PublicFunction();
                    if (str.Equals("4") || str.Equals("7"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "701", 0);
                        return;
                    }
                    if (OperationHelper.ReadString(M0101, M0102, m0108, 0x1b).Equals("Y"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "702", 1);
                        return;
                    }
                    if ((str == "1") && OperationHelper.ReadString(M0101, M0102, m0108, 10).Equals("N"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X13", "100", 1);
                        return;
                    }
                    XmlNode documentElement = doc.DocumentElement;
                    // The two allowed lists match except that flag 15 also allows type 77. Any
                    // attached type outside them, for example 5, stops at X8 705.
                    if (flagEvent == "15")
                    {
                        if (documentElement.SelectSingleNode("//danju[@M0005!='30' and @M0005!='32' and @M0005!='42' and @M0005!='76' and @M0005!='19' and @M0005!='21' and @M0005!='1' and @M0005!='69' and @M0005!='26' and @M0005!='24' and @M0005!='25' and @M0005!='59' and @M0005!='27' and @M0005!='60' and @M0005!='3' and @M0005!='77']") != null)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                            return;
                        }
                    }
                    else if (documentElement.SelectSingleNode("//danju[@M0005!='30' and @M0005!='32' and @M0005!='42' and @M0005!='76' and @M0005!='19' and @M0005!='21' and @M0005!='1' and @M0005!='69' and @M0005!='26' and @M0005!='24' and @M0005!='25' and @M0005!='59' and @M0005!='27' and @M0005!='60' and @M0005!='3']") != null)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                        return;
                    }
                    // Flag 15 also requires at least one type 77 item.
                    if ((flagEvent == "15") && (documentElement.SelectSingleNode("//danju[@M0005='77']") == null))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                    }
                    else
                    {
                        // For M0105 "1", every row from GetXinYongZhengOfUser needs an attached
                        // item with the same M0004 attribute, so rows N1 and N2 need both items.
                        // M3133 "1" from GetM31 then requires a type 42 item, and a non-empty
                        // M0134 adds a deadline check.
                        if (str.Equals("1"))
                        {
                            DataSet set2 = bankLogic.GetXinYongZhengOfUser(M0101, M0102);
                            for (int i = 0; i < set2.Tables[0].Rows.Count; i++)
                            {
                                if (documentElement.SelectSingleNode("//danju[@M0004='" + set2.Tables[0].Rows[i]["M0004"].ToString() + "']") == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                    return;
                                }
                            }
                            XmlDocument m31Doc = new XmlDocument();
                            m31Doc.LoadXml(function.GetM31(M0101, M0102));
                            string xmlNode = function.GetXmlNode(m31Doc, "M3133");
                            if ((xmlNode == "1") && (documentElement.SelectSingleNode("//danju[@M0005='42']") == null))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                return;
                            }
                            if (str3 != "")
                            {
                                // The deadline is M0134 parsed by JudgeFunction.StrToDateTime plus
                                // one day. The submission is refused with X8 706 only when that
                                // moment is strictly earlier than the current simulated time,
                                // which is also parsed through StrToDateTime from its ToString
                                // form.
                                DateTime deadline = JudgeFunction.StrToDateTime(str3).AddDays(1.0);
                                if (deadline < JudgeFunction.StrToDateTime(Utility.SimClock.Instance.CurrentSimTime.ToString()))
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "706", 0x63);
                                    return;
                                }
                            }
                        }
                        else if (str.Equals("2"))
                        {
                            if ((documentElement.SelectSingleNode("//danju[@M0005='42']") == null) || (documentElement.SelectSingleNode("//danju[@M0005='76']") == null))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                return;
                            }
                        }
                        else if (str.Equals("3") && (documentElement.SelectSingleNode("//danju[@M0005='76']") == null))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                            return;
                        }
                        // Same positional M0783 pairing as in btnSongHuo_Click, except that type
                        // 69 is treated like the others here: flagged it is required, unflagged it
                        // is forbidden.
                        string[] strArray = new string[] { "19", "1", "69", "26", "21", "59", "24", "27", "25", "3", "60" };
                        XmlDocument document2 = new XmlDocument();
                        document2.LoadXml(function.GetContractInfo(M0101, M0102));
                        string str9 = function.GetXmlNode(document2, "M0783");
                        string[] strArray2 = str9.Split(';');
                        for (int j = 0; j < strArray2.Length; j++)
                        {
                            string str10 = strArray2[j];
                            string[] strArray3 = str10.Split(',');
                            string m0005 = strArray[j];
                            if (strArray3[0] == "1")
                            {
                                if (documentElement.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005)) == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                    return;
                                }
                                if ((m0005 == "3") || (m0005 == "60"))
                                {
                                    string username = ApplicationManager.Instance.Account.Username;
                                    XmlNode node4 = documentElement.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005));
                                    string strM0002 = node4.Attributes["id"].InnerText;
                                    if (!OperationHelper.IsM00ReadOnly(username, strM0002))
                                    {
                                        SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                        return;
                                    }
                                }
                            }
                            else if (documentElement.SelectSingleNode(string.Format("//danju[@M0005='{0}']", m0005)) != null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "705", 0);
                                return;
                            }
                        }
                        // Every attached item passes through CheckDocM, and names of failing items
                        // are collected before any message is shown.
                        CheckDoc doc2 = new CheckDoc();
                        string str11 = "";
                        XmlNodeList list2 = documentElement.SelectNodes("danju");
                        C0107 = "";
                        for (int i = 0; i < list2.Count; i++)
                        {
                            XmlElement element = (XmlElement) list2[i];
                            string attribute = element.GetAttribute("id");
                            string str13 = element.GetAttribute("M0005");
                            string str14 = element.GetAttribute("M0004");
                            if (C0107.Equals(""))
                            {
                                C0107 = str13 + "," + attribute + "," + str14;
                            }
                            else
                            {
                                C0107 = C0107 + ";" + str13 + "," + attribute + "," + str14;
                            }
                            string[] strArray4 = doc2.CheckDocM(M0101, attribute, "");
                            if (!strArray4[0].Equals("0"))
                            {
                                if (str11.Equals(""))
                                {
                                    str11 = element.SelectSingleNode("danjuName").InnerText;
                                }
                                else
                                {
                                    str11 = str11 + "," + element.SelectSingleNode("danjuName").InnerText;
                                }
                            }
                        }
                        if (!str11.Equals(""))
                        {
                            str11 = str11 + "填写错误！";
                            SimMessageWeb.ShowSimMessageWebForm(str11, 3);
                        }
                        else
                        {
                            sessionState = false;
                            ControlWebBrowser(axWebBrowser1, false);
                            session.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 9. It refuses M0107 "2" (X8 801), checks ReadString values by M0105,
        /// and blocks repeats through ReadString 0x24 (36) or FuKuanFlag. Exactly one attached item
        /// is required, whose type depends on M0105 and, for "7", on M0135. CheckDocM follows, and
        /// a clean result starts the session.
        /// </summary>
        public void btnFuKuan_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                set.Tables[0].Rows[0]["M0139"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0135"].ToString().Trim();
                if (str2.Equals("2"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "801", 1);
                }
                else
                {
                    // M0105 "1" and "3" need ReadString 0x23 (35) "Y" (X8 802), and "2" needs 0x33
                    // (51) "Y" (X8 806); other values skip this step.
                    if (str == "1")
                    {
                        if (!OperationHelper.ReadString(M0101, M0102, m0108, 0x23).Equals("Y"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "802", 1);
                            return;
                        }
                    }
                    else if (str == "2")
                    {
                        if (!OperationHelper.ReadString(M0101, M0102, m0108, 0x33).Equals("Y"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "806", 1);
                            return;
                        }
                    }
                    else if ((str == "3") && !OperationHelper.ReadString(M0101, M0102, m0108, 0x23).Equals("Y"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "802", 1);
                        return;
                    }
                    // For any M0105 other than "7", ReadString 0x24 "Y" blocks with X8 805.
                    // FuKuanFlag "1", set by an accepted 0x8240 reply in this form, blocks for
                    // every M0105.
                    if (((str != "7") && OperationHelper.ReadString(M0101, M0102, m0108, 0x24).Equals("Y")) || (FuKuanFlag == "1"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "805", 1);
                        return;
                    }
                    // M0105 "7" with M0135 "1": ReadString 0x18 (24) "N" shows a fixed wait
                    // message, and ReadString 6 "Y" blocks with X8 805. With M0135 "2", ReadString
                    // 0x24 "Y" blocks instead.
                    if ((str == "7") && (str3 == "1"))
                    {
                        if (OperationHelper.ReadString(M0101, M0102, m0108, 0x18).Equals("N"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("出口商货物尚未出运，请等待货物出运后支付尾款", 0);
                            return;
                        }
                        if (OperationHelper.ReadString(M0101, M0102, m0108, 6).Equals("Y"))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X8", "805", 1);
                            return;
                        }
                    }
                    if (((str == "7") && (str3 == "2")) && OperationHelper.ReadString(M0101, M0102, m0108, 0x24).Equals("Y"))
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "805", 1);
                    }
                    else
                    {
                        // Each M0105 value maps to one required type and allows no second item:
                        // "1"→30, "2" and "3"→90, "4"→79. For "7" it is 93 when M0135 is "0" and
                        // 94 otherwise, with the other of the pair forbidden. M0105 "2" with items
                        // 90 and 30 fails the count test with X8 816, and other M0105 values skip
                        // these rules.
                        XmlNode documentElement = doc.DocumentElement;
                        if (str == "1")
                        {
                            new XmlDocument();
                            if (documentElement.SelectSingleNode("//danju[@M0005='30']") == null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                            if (documentElement.SelectNodes("danju").Count > 1)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                        }
                        else if (str == "2")
                        {
                            if (documentElement.SelectSingleNode("//danju[@M0005='90']") == null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                            if (documentElement.SelectNodes("danju").Count > 1)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                        }
                        else if (str == "3")
                        {
                            if (documentElement.SelectSingleNode("//danju[@M0005='90']") == null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                            if (documentElement.SelectNodes("danju").Count > 1)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                        }
                        else if (str == "4")
                        {
                            if (documentElement.SelectSingleNode("//danju[@M0005='79']") == null)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                            if (documentElement.SelectNodes("danju").Count > 1)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                return;
                            }
                        }
                        else if (str == "7")
                        {
                            if (str3 == "0")
                            {
                                if (documentElement.SelectSingleNode("//danju[@M0005='93']") == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                                if (documentElement.SelectSingleNode("//danju[@M0005='94']") != null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                                if (documentElement.SelectNodes("danju").Count > 1)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                            }
                            else
                            {
                                // For any M0135 other than "0", the 0x18 shipping check is applied
                                // here too, which also covers M0135 values other than "1".
                                if (OperationHelper.ReadString(M0101, M0102, m0108, 0x18).Equals("N"))
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("出口商货物尚未出运，请等待货物出运后支付尾款", 0);
                                    return;
                                }
                                if (documentElement.SelectSingleNode("//danju[@M0005='94']") == null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                                if (documentElement.SelectSingleNode("//danju[@M0005='93']") != null)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                                if (documentElement.SelectNodes("danju").Count > 1)
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X8", "816", 0);
                                    return;
                                }
                            }
                        }
                        // All items feed C0107 and CheckDocM; after the single-item rules above
                        // this is normally one item.
                        CheckDoc doc2 = new CheckDoc();
                        string str5 = "";
                        XmlNodeList list = documentElement.SelectNodes("danju");
                        C0107 = "";
                        for (int i = 0; i < list.Count; i++)
                        {
                            XmlElement element = (XmlElement) list[i];
                            string attribute = element.GetAttribute("id");
                            string str7 = element.GetAttribute("M0005");
                            string str8 = element.GetAttribute("M0004");
                            if (C0107.Equals(""))
                            {
                                C0107 = str7 + "," + attribute + "," + str8;
                            }
                            else
                            {
                                C0107 = C0107 + ";" + str7 + "," + attribute + "," + str8;
                            }
                            string[] strArray = doc2.CheckDocM(M0101, attribute, "");
                            if (!strArray[0].Equals("0"))
                            {
                                if (str5.Equals(""))
                                {
                                    str5 = element.SelectSingleNode("danjuName").InnerText;
                                }
                                else
                                {
                                    str5 = str5 + "," + element.SelectSingleNode("danjuName").InnerText;
                                }
                            }
                        }
                        if (!str5.Equals(""))
                        {
                            str5 = str5 + "填写错误！";
                            SimMessageWeb.ShowSimMessageWebForm(str5, 3);
                        }
                        else
                        {
                            sessionState = false;
                            ControlWebBrowser(axWebBrowser1, false);
                            session.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 19. It refuses M0107 "2" (X8 1001) and needs M0154 "2" or "5" or
        /// M0105 "2" (X8 1002 otherwise). ReadString 0x33 or 0x24 returning "Y" blocks with 1003 or
        /// 1006. Exactly one attached item, of type 90, is required (X8 1005), then CheckDocM runs.
        /// </summary>
        public void btnChengDui_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                set.Tables[0].Rows[0]["M0139"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0154"].ToString().Trim();
                if (str2.Equals("2"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "1001", 0);
                }
                else if ((str3 != "2") && (str != "2") && (str3 != "5"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "1002", 0);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 0x33).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "1003", 0);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 0x24).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "1006", 0);
                }
                else
                {
                    XmlNode documentElement = doc.DocumentElement;
                    if (documentElement.SelectSingleNode("//danju[@M0005='90']") == null)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "1005", 0);
                    }
                    else if (documentElement.SelectNodes("danju").Count > 1)
                    {
                        SimMessageWeb.ShowSimMessageWebForm("X8", "1005", 0);
                    }
                    else
                    {
                        // Builds C0107 from the items and collects names of items CheckDocM
                        // rejects; only an empty list of names starts the session.
                        CheckDoc checkDoc = new CheckDoc();
                        string str4 = "";
                        XmlNodeList list = documentElement.SelectNodes("danju");
                        C0107 = "";
                        for (int i = 0; i < list.Count; i++)
                        {
                            XmlElement element = (XmlElement) list[i];
                            string attribute = element.GetAttribute("id");
                            string str6 = element.GetAttribute("M0005");
                            string str7 = element.GetAttribute("M0004");
                            if (C0107.Equals(""))
                            {
                                C0107 = str6 + "," + attribute + "," + str7;
                            }
                            else
                            {
                                C0107 = C0107 + ";" + str6 + "," + attribute + "," + str7;
                            }
                            string[] strArray = checkDoc.CheckDocM(M0101, attribute, "");
                            if (!strArray[0].Equals("0"))
                            {
                                if (str4.Equals(""))
                                {
                                    str4 = element.SelectSingleNode("danjuName").InnerText;
                                }
                                else
                                {
                                    str4 = str4 + "," + element.SelectSingleNode("danjuName").InnerText;
                                }
                            }
                        }
                        if (!str4.Equals(""))
                        {
                            str4 = str4 + "填写错误！";
                            SimMessageWeb.ShowSimMessageWebForm(str4, 3);
                        }
                        else
                        {
                            sessionState = false;
                            ControlWebBrowser(axWebBrowser1, false);
                            session.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation for flag 16, which uses record state only and no attached items. It refuses
        /// M0107 "2" with a fixed text and needs ReadString 0x23 "Y". A chain of M0105/M0154 rules
        /// follows, and ReadString 0x25 (37) "Y" blocks. Passing starts the session directly, and
        /// the flag 16 request carries no item list.
        /// </summary>
        public void btnQuHuiDanJu_Click()
        {
            if (M0102.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "120", 50);
            }
            else
            {
                DataSet set = bankLogic.GetHeTongOfUser(M0101, M0102);
                string str = set.Tables[0].Rows[0]["M0105"].ToString().Trim();
                string str2 = set.Tables[0].Rows[0]["M0107"].ToString().Trim();
                string m0108 = set.Tables[0].Rows[0]["M0108"].ToString().Trim();
                set.Tables[0].Rows[0]["M0139"].ToString().Trim();
                string str3 = set.Tables[0].Rows[0]["M0154"].ToString().Trim();
                if (str2.Equals("2"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("此步骤应该由进口商完成", 3);
                }
                else if (!OperationHelper.ReadString(M0101, M0102, m0108, 0x23).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "802", 1);
                }
                else if (((((str == "1") && ((str3 == "1") || (str3 == "4"))) || (str3 == "5")) || (str == "3")) && !OperationHelper.ReadString(M0101, M0102, m0108, 0x24).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "902", 1);
                }
                else if ((str == "1") && ((str3 == "2") && (!OperationHelper.ReadString(M0101, M0102, m0108, 0x33).Equals("Y") && !OperationHelper.ReadString(M0101, M0102, m0108, 0x24).Equals("Y"))))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "953", 1);
                }
                else if ((str == "2") && !OperationHelper.ReadString(M0101, M0102, m0108, 0x33).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "806", 1);
                }
                else if (str == "4")
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "904", 1);
                }
                else if (OperationHelper.ReadString(M0101, M0102, m0108, 0x25).Equals("Y"))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "901", 1);
                }
                else
                {
                    // No item list is built here; the flag 16 request sends only M0101,
                    // jigouNumber and M0102.
                    sessionState = false;
                    ControlWebBrowser(axWebBrowser1, false);
                    session.Start();
                }
            }
        }

        /// <summary>
        /// Flag 17 submission. It parses the XML the page supplies and needs an A0802 element,
        /// otherwise X1 124. It then stores the trimmed A0802 and Money texts and checks that Money
        /// parses as a float, showing X8 950 and leaving the session closed if not. The stored
        /// strings become String3 and String2 of the 0x8245 request.
        /// </summary>
        public void btnJieHui_Click(string infoXML)
        {
            string s = infoXML;
            XmlDocument document = new XmlDocument();
            document.LoadXml(s);
            XmlNode documentElement = document.DocumentElement;
            // The presence test searches the whole document, while the reads below take direct
            // children of the root element.
            if (documentElement.SelectSingleNode("//A0802") == null)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "124", 50);
            }
            else
            {
                tA0802 = documentElement.SelectSingleNode("A0802").InnerText.ToString().Trim();
                tMoney = documentElement.SelectSingleNode("Money").InnerText.ToString().Trim();
                try
                {
                    // float.Parse follows the current culture, so "12.50" passes and "abc" fails.
                    // The parsed number is discarded, and the trimmed text itself is what gets
                    // sent.
                    float.Parse(tMoney);
                }
                catch
                {
                    SimMessageWeb.ShowSimMessageWebForm("X8", "950", 0);
                    return;
                }
                sessionState = false;
                ControlWebBrowser(axWebBrowser1, false);
                session.Start();
            }
        }

        /// <summary>
        /// Calls OpenBaike with helpurl followed by a fixed topic suffix. Before Load has run
        /// helpurl is empty, so only the suffix is passed.
        /// </summary>
        public void help()
        {
            string helpUrl = ApplicationManager.Instance.CommonSettings.HelpUrl;
            ApplicationManager.Instance.OpenBaike(helpurl + "常见问题");
        }

        /// <summary>
        /// Delegate type that lets SessionMessageReceivedHandler be passed to BeginInvoke, which
        /// needs a concrete delegate.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
    }
}

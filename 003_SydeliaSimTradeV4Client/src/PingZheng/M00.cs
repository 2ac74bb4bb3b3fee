/*
 * Shows one stored document record in an embedded browser, keyed by m0001 and m0002, and lets the
 * user save it, check it, or accept or refuse it. M00_Load reads the template code A1402 and loads
 * <A1402>.html; pageload then injects the record's XML and seal images into that page and enables
 * the buttons. Each button sets sessiontype and starts the shared session. Session_Started_Async
 * always sends a 0x8605 login message first, and only the 0x8606 reply sends the action message
 * that sessiontype selects. Replies reach Session_MessageReceived_Async_Handler on the UI thread,
 * which updates the database, the counters and the buttons. Closing compares the page's XML with
 * Load_Xml to warn about unsaved edits.
 */
namespace Sydelia.SimTradeV4.Client.PingZheng
{
    using AxSHDocVw;
    using Sydelia.Logger;
    using Sydelia.March;
    using Sydelia.March.Message.Binary;
    using Sydelia.March.Utility;
    using Sydelia.SimTradeV4.Client;
    using Sydelia.SimTradeV4.Client.Common;
    using Sydelia.SimTradeV4.Client.DocCheck;
    using Sydelia.SimTradeV4.Client.Seal;
    using Sydelia.SimTradeV4.Client.SimMessage;
    using Sydelia.SimTradeV4.Client.UI;
    using Sydelia.SimTradeV4.Client.Utility;
    using mshtml;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// ComVisible exposes the form's public members, such as pageload, OpenDoc, checkDoc, GetBytes
    /// and GetXML, to COM clients as well as to managed callers.
    /// </summary>
    [ComVisible(true)]
    public class M00 : WebContainerForm
    {
        public Button btn_save;
        public Button btn_close;
        private DateTime inTime;
        private DateTime outTime;
        /// <summary>
        /// Cumulative editing minutes. savedanju sets it to this form's open time plus oldTime,
        /// each rounded to one decimal. SaveXML refuses to insert when it is negative. It stays 0
        /// until the first save.
        /// </summary>
        private float M0012;
        /// <summary>
        /// Parsed from the record's M0022 column by GetXML, and left unchanged when that column is
        /// empty. The accept and refusal messages read the column straight from ds, not from this
        /// field.
        /// </summary>
        private int M0022;
        /// <summary>
        /// Total check count sent to or stored with the record. SaveXML, savedanju and UpdateM0016
        /// each recompute it as newM0016 + oldM0016 just before use.
        /// </summary>
        private int M0016;
        /// <summary>
        /// Check count already stored on the record. GetXML reloads it on every call, and an empty
        /// column gives 0.
        /// </summary>
        private int oldM0016;
        /// <summary>
        /// Minutes already stored in the record's M0012 column, loaded by GetXML and added to this
        /// session's minutes in savedanju.
        /// </summary>
        private float oldTime;
        /// <summary>
        /// Last record set read by LoadDoc. GetXML, btn_jieshou_Click and btn_jujue_Click all
        /// overwrite it. The 0x8606 accept and refusal branches depend on the button handler having
        /// filled it with at least one row.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// Result of LoadA14 for m0005. Its first row supplies A1402, A1403 and A1411.
        /// </summary>
        private DataSet ds1;
        public Button btn_check;
        private Button btn_jieshou;
        private Button btn_jujue;
        public AxWebBrowser axWebBrowser1;
        private Panel panel1;
        private Panel panel2;
        /// <summary>
        /// Selects which action the 0x8606 login reply triggers: "save", "accept", "refusal" or
        /// "check". A button handler must set it before calling session.Start.
        /// </summary>
        private string sessiontype = "";
        private string m0001 = "";
        private string m0002 = "";
        private string m0004 = "";
        private string m0005 = "";
        /// <summary>
        /// Loaded from the record's M0011 column. "0" hides the save and check buttons. Only "1"
        /// turns on the unsaved-changes prompt in M00_Closing. pageload writes the value into the
        /// page's isreadonly input.
        /// </summary>
        private string m0011 = "";
        /// <summary>
        /// M0023 to M0026 hold up to four semicolon-separated seal arguments each. pageload pads
        /// them to four parts and renders them into div1 to div4.
        /// </summary>
        private string M0014 = "";
        private string M0023 = "";
        private string M0024 = "";
        private string M0025 = "";
        private string M0026 = "";
        /// <summary>
        /// Score part (index 2) of the last CheckDocM result. checkDoc fills it right before each
        /// save message is built.
        /// </summary>
        private string scores = "";
        /// <summary>
        /// Checks run in this form instance. Each check click increments it, and nothing here
        /// resets it.
        /// </summary>
        private int newM0016 = 0;
        /// <summary>
        /// Template code from table A14. It picks the HTML page, the .xsd passed to strGetXml, and
        /// the per-template element lists in GetXML and GetNewXml. It also turns on
        /// template-specific branches such as M07, M28, M30, M32 and M85.
        /// </summary>
        private string A1402 = "";
        private string A1403 = "";
        /// <summary>
        /// Check limit from A14 as text, parsed with int.Parse on each check click. It must hold an
        /// integer by then, or the parse throws.
        /// </summary>
        private string A1411 = "";
        private string new_M0004 = "";
        /// <summary>
        /// Set to 1 when the A14 row or the document record is missing. M00_Closing then closes
        /// without comparing XML.
        /// </summary>
        private int delteFlag = 0;
        /// <summary>
        /// Baseline XML used to detect unsaved edits. GetXML sets it to the raw stored XML, and a
        /// successful SaveXML replaces it with the saved GetBytes output.
        /// </summary>
        private string Load_Xml = "";
        private PZ_Operation Pz_ope = new PZ_Operation();
        /// <summary>
        /// One session object, created in M00_Load and reused for every action. Each Start runs the
        /// login exchange again.
        /// </summary>
        private ISession session = null;
        private Container components = null;

        /// <summary>
        /// The handlers are attached before InitializeComponent. Load fires only when the form is
        /// shown, so the M0001, M0002 and M0005 setters must be called before Show for M00_Load to
        /// find the record.
        /// </summary>
        public M00()
        {
            base.Closing += new CancelEventHandler(this.M00_Closing);
            base.Closed += new EventHandler(this.M00_Closed);
            base.Load += new EventHandler(this.M00_Load);
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only record keys. m0001 and m0002 identify the document in every PZ_Operation call
        /// and in every message sent to the server.
        /// </summary>
        public string M0001
        {
            set
            {
                this.m0001 = value;
            }
        }

        public string M0002
        {
            set
            {
                this.m0002 = value;
            }
        }

        /// <summary>
        /// M00_Load overwrites m0004 from the record's M0004 column whenever the record is found,
        /// so a value set here lasts only when no record exists.
        /// </summary>
        public string M0004
        {
            set
            {
                this.m0004 = value;
            }
        }

        /// <summary>
        /// Used by M00_Load as the LoadA14 key. Once the document record is read, M00_Load replaces
        /// it with the record's M0005 column.
        /// </summary>
        public string M0005
        {
            set
            {
                this.m0005 = value;
            }
        }

        /// <summary>
        /// M00_Load overwrites this from the record's M0011 column when the record exists. A value
        /// set here matters only if the record is missing.
        /// </summary>
        public string M0011
        {
            set
            {
                this.m0011 = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All five buttons start disabled, and pageload enables them. The button panel is docked
        /// at the bottom, 0x48 = 72 pixels high, with buttons at y = 0x20 = 32. The browser fills
        /// the remaining panel. The client height is 0x246 = 582, which is the 510-pixel browser
        /// area plus the 72-pixel button panel. The width is 0x3a0 = 928.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(M00));
            this.btn_save = new Button();
            this.btn_close = new Button();
            this.btn_check = new Button();
            this.btn_jieshou = new Button();
            this.btn_jujue = new Button();
            this.axWebBrowser1 = new AxWebBrowser();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.axWebBrowser1.BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.btn_save.Enabled = false;
            this.btn_save.Image = (Image) manager.GetObject("btn_save.Image");
            this.btn_save.Location = new Point(120, 0x20);
            this.btn_save.Name = "btn_save";
            this.btn_save.TabIndex = 6;
            this.btn_save.Text = "保  存";
            this.btn_save.Click += new EventHandler(this.btn_save_Click);
            this.btn_close.Enabled = false;
            this.btn_close.Image = (Image) manager.GetObject("btn_close.Image");
            this.btn_close.Location = new Point(360, 0x20);
            this.btn_close.Name = "btn_close";
            this.btn_close.TabIndex = 7;
            this.btn_close.Text = "关  闭";
            this.btn_close.Click += new EventHandler(this.btn_close_Click);
            this.btn_check.Enabled = false;
            this.btn_check.Image = (Image) manager.GetObject("btn_check.Image");
            this.btn_check.Location = new Point(240, 0x20);
            this.btn_check.Name = "btn_check";
            this.btn_check.TabIndex = 8;
            this.btn_check.Text = "检  查";
            this.btn_check.Click += new EventHandler(this.btn_check_Click);
            this.btn_jieshou.Enabled = false;
            this.btn_jieshou.Image = (Image) manager.GetObject("btn_jieshou.Image");
            this.btn_jieshou.Location = new Point(0x1d8, 0x20);
            this.btn_jieshou.Name = "btn_jieshou";
            this.btn_jieshou.Size = new Size(0x40, 0x17);
            this.btn_jieshou.TabIndex = 9;
            this.btn_jieshou.Text = "接  受";
            this.btn_jieshou.Click += new EventHandler(this.btn_jieshou_Click);
            this.btn_jujue.Enabled = false;
            this.btn_jujue.Image = (Image) manager.GetObject("btn_jujue.Image");
            this.btn_jujue.Location = new Point(0x248, 0x20);
            this.btn_jujue.Name = "btn_jujue";
            this.btn_jujue.Size = new Size(0x40, 0x17);
            this.btn_jujue.TabIndex = 10;
            this.btn_jujue.Text = "拒  绝";
            this.btn_jujue.Click += new EventHandler(this.btn_jujue_Click);
            this.axWebBrowser1.ContainingControl = this;
            this.axWebBrowser1.Dock = DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new Point(0, 0);
            this.axWebBrowser1.OcxState = (AxHost.State) manager.GetObject("axWebBrowser1.OcxState");
            this.axWebBrowser1.Size = new Size(0x3a0, 510);
            this.axWebBrowser1.TabIndex = 5;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.axWebBrowser1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x3a0, 510);
            this.panel1.TabIndex = 11;
            this.panel2.BackColor = SystemColors.ControlLightLight;
            this.panel2.Controls.Add(this.btn_save);
            this.panel2.Controls.Add(this.btn_check);
            this.panel2.Controls.Add(this.btn_close);
            this.panel2.Controls.Add(this.btn_jieshou);
            this.panel2.Controls.Add(this.btn_jujue);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Font = new Font("宋体", 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.panel2.Location = new Point(0, 510);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x3a0, 0x48);
            this.panel2.TabIndex = 12;
            this.AutoScaleBaseSize = new Size(6, 14);
            base.AutoScale = false;
            base.ClientSize = new Size(0x3a0, 0x246);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.panel2);
            base.Name = "M00";
            this.Text = "";
            this.axWebBrowser1.EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
        }

        /// <summary>
        /// Any session exception ends the whole application with the caught cause, not just this
        /// form.
        /// </summary>
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        /// <summary>
        /// Session events arrive off the UI thread. Invoke runs the handler on the form's thread,
        /// because it reads the browser document and changes controls, and it blocks the calling
        /// thread until the handler returns.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            base.Invoke(new SessionMessageReceivedDelegate(this.Session_MessageReceived_Async_Handler), new object[] { e });
        }

        /// <summary>
        /// Dispatches on the reply id. Each id answers a message this form sent, and Int0 == 0
        /// means success in every branch. The save and check replies close the session and
        /// re-enable their button. The accept and refusal replies hide both decision buttons on
        /// success and leave the session open.
        /// </summary>
        private void Session_MessageReceived_Async_Handler(SessionEventArgs e)
        {
            CommonMessage message = e.Message as CommonMessage;
            switch (message.Id)
            {
                // Reply to the 0x8605 login. A nonzero Int0 returns without sending or showing
                // anything. On success, sessiontype picks the follow-up message; it holds a single
                // value, so at most one of the independent ifs matches.
                case 0x8606:
                {
                    if (message.Int0 != 0)
                    {
                        return;
                    }
                    if (this.sessiontype == "save")
                    {
                        this.savedanju(e);
                    }
                    if (this.sessiontype == "accept")
                    {
                        // The accept message carries the two record keys plus the M0022 column
                        // from ds, which btn_jieshou_Click reloaded just before starting the
                        // session.
                        CommonMessage message11 = new CommonMessage(0x8701);
                        message11.String0 = this.m0001;
                        message11.String1 = this.m0002;
                        message11.String2 = this.ds.Tables[0].Rows[0]["M0022"].ToString();
                        this.session.Send(message11);
                    }
                    if (this.sessiontype == "refusal")
                    {
                        CommonMessage message12 = new CommonMessage(0x8703);
                        message12.String0 = this.m0001;
                        message12.String1 = this.m0002;
                        message12.String2 = this.ds.Tables[0].Rows[0]["M0022"].ToString();
                        this.session.Send(message12);
                    }
                    if (this.sessiontype == "check")
                    {
                        // The check message carries the new total in Int0. For example, 2 stored
                        // checks plus 1 made here sends 3.
                        CommonMessage message2 = new CommonMessage(0x8313);
                        message2.String0 = this.m0001;
                        message2.String1 = this.m0002;
                        message2.Int0 = this.newM0016 + this.oldM0016;
                        this.session.Send(message2);
                    }
                    return;
                }
                // Save reply. On success the server's String0 is passed to SaveXML as M0017, which
                // stores the record locally. On failure String1 is shown. Both paths close the
                // session and re-enable save.
                case 0x8304:
                    if (message.Int0 == 0)
                    {
                        this.SaveXML(message.String0);
                    }
                    else
                    {
                        SimMessageWeb.ShowSimMessageWebForm(message.String1, 0);
                    }
                    this.session.Close();
                    this.btn_save.Enabled = true;
                    return;

                // Check reply. On success the total is written locally by UpdateM0016. Either way
                // the check button changes to the "取消检查" caption, so the next click takes the
                // cancel branch of btn_check_Click.
                case 0x8314:
                    if (message.Int0 == 0)
                    {
                        this.UpdateM0016();
                    }
                    else
                    {
                        SimMessageWeb.ShowSimMessageWebForm(message.String1, 0);
                    }
                    this.session.Close();
                    this.btn_check.Text = "取消检查";
                    this.btn_check.Enabled = true;
                    return;

                // Accept reply. On success both decision buttons are hidden and tables M01 and M00
                // are synchronised. The confirmation appears only when Sync returns true. On
                // failure String0 is shown.
                case 0x8702:
                    if (message.Int0 != 0)
                    {
                        SimMessageWeb.ShowSimMessageWebForm(message.String0, 0);
                    }
                    else
                    {
                        this.btn_jieshou.Visible = false;
                        this.btn_jujue.Visible = false;
                        SyncTablesHelper helper = new SyncTablesHelper();
                        if (helper.Sync(new string[] { "M01", "M00" }))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "260", 0x63);
                        }
                    }
                    return;

                // Refusal reply. Handled like acceptance, but only table M00 is synchronised and a
                // different confirmation is shown.
                case 0x8704:
                    if (message.Int0 != 0)
                    {
                        SimMessageWeb.ShowSimMessageWebForm(message.String0, 0);
                    }
                    else
                    {
                        this.btn_jieshou.Visible = false;
                        this.btn_jujue.Visible = false;
                        SyncTablesHelper helper2 = new SyncTablesHelper();
                        if (helper2.Sync(new string[] { "M00" }))
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "261", 0x63);
                        }
                    }
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Runs each time session.Start succeeds. It sends the account's credentials as 0x8605, and
        /// the 0x8606 reply then continues the pending action. If sending throws, the session is
        /// closed and only the exception text is shown, so the action never runs.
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
                e.Session.Close();
                SimMessageWeb.ShowSimMessageWebForm(exception.Message, 0);
            }
        }

        /// <summary>
        /// The button's caption holds the check state. "检  查" runs a check and "取消检查" cancels the
        /// displayed result. Both branches act only when LoadM00 returns true for the current keys.
        /// </summary>
        private void btn_check_Click(object sender, EventArgs e)
        {
            if (this.btn_check.Text.Trim() == "取消检查")
            {
                // Cancelling only hides the result through the page's hideBall script and restores
                // the caption. No message is sent and the check count is not reduced.
                if (this.Pz_ope.LoadM00(this.m0001, this.m0002))
                {
                    this.btn_check.Enabled = false;
                    HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
                    document.parentWindow.execScript("hideBall()", "javascript");
                    this.btn_check.Text = "检  查";
                    this.btn_check.Enabled = true;
                }
            }
            else if ((this.btn_check.Text.Trim() == "检  查") && this.Pz_ope.LoadM00(this.m0001, this.m0002))
            {
                // The button stays disabled until the 0x8314 reply re-enables it. If that reply
                // never arrives, it stays disabled.
                this.btn_check.Enabled = false;
                CheckDoc check = new CheckDoc();
                string[] strArray = check.CheckDocM(this.m0001, this.m0002, this.GetBytes1());
                string xml = strArray[1];
                HTMLDocument document2 = (HTMLDocument) this.axWebBrowser1.Document;
                ((HTMLDivElement) document2.getElementById("list")).innerText = xml;
                document2.parentWindow.execScript("showBall()", "javascript");
                this.newM0016++;
                if ((this.oldM0016 + this.newM0016) > int.Parse(this.A1411))
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "268", 50);
                }
                // Starting the session triggers login, and the 0x8606 handler then sends the
                // 0x8313 message with the updated total.
                this.sessiontype = "check";
                this.session.Start();
            }
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            // Closing raises M00_Closing, which may ask about unsaved edits and cancel the close.
            this.Close();
        }

        private void btn_jieshou_Click(object sender, EventArgs e)
        {
            // Reloads ds so the 0x8606 handler can read M0022 from it. If the record is gone,
            // nothing happens and the button stays as it was.
            this.ds = this.Pz_ope.LoadDoc(this.m0001, this.m0002);
            if (this.ds.Tables[0].Rows.Count > 0)
            {
                this.sessiontype = "accept";
                this.session.Start();
            }
        }

        /// <summary>
        /// Same flow as acceptance, but sessiontype "refusal" makes the login reply send 0x8703.
        /// </summary>
        private void btn_jujue_Click(object sender, EventArgs e)
        {
            this.ds = this.Pz_ope.LoadDoc(this.m0001, this.m0002);
            if (this.ds.Tables[0].Rows.Count > 0)
            {
                this.sessiontype = "refusal";
                this.session.Start();
            }
        }

        /// <summary>
        /// Save flow: disable the button, read the page XML, confirm the record still loads,
        /// enforce the size limit, then start the session. savedanju does the rest after login. If
        /// LoadM00 returns false, nothing else runs and the button is left disabled.
        /// </summary>
        private void btn_save_Click(object sender, EventArgs e)
        {
            this.btn_save.Enabled = false;
            // If a database sync is running, the UI thread sleeps once for 0x7d0 = 2000 ms and
            // then continues without checking again.
            if (SyncDatabase.Instance.是否正在同步)
            {
                Thread.Sleep(0x7d0);
            }
            byte[] bytes = this.GetBytes();
            if (this.Pz_ope.LoadM00(this.m0001, this.m0002))
            {
                // The limit is on the UTF-8 byte count, not on characters. 0xb54 = 2900, so 2899
                // bytes proceed and 2900 are refused. A CJK character takes 3 bytes, so about 966
                // such characters reach the limit.
                if (bytes.Length < 0xb54)
                {
                    this.sessiontype = "save";
                    this.session.Start();
                }
                else
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "266", 50);
                    this.btn_save.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Recomputes only the score (index 2 of the CheckDocM result) for the current page XML.
        /// savedanju calls it before building a save message. When LoadM00 returns false, scores
        /// keeps its previous value.
        /// </summary>
        public void checkDoc()
        {
            if (this.Pz_ope.LoadM00(this.m0001, this.m0002))
            {
                CheckDoc check = new CheckDoc();
                string[] strArray = check.CheckDocM(this.m0001, this.m0002, this.GetBytes1());
                this.scores = strArray[2];
            }
        }

        /// <summary>
        /// Reads the page's XML island, the "source" element that pageload wrote from GetXML. It
        /// takes the island's "xml" attribute, removes vertical-tab characters, and applies the
        /// template's GetNewXml1 transforms. The result is returned as UTF-8 bytes, the form stored
        /// and sent on save.
        /// </summary>
        public byte[] GetBytes()
        {
            HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
            document.parentWindow.focus();
            IHTMLElement element = document.getElementById("source");
            string str = element.getAttribute("xml", 0) as string;
            str = str.Replace("\v", "");
            str = this.GetNewXml(str, this.A1402);
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Same extraction as GetBytes, but returns the string form that CheckDocM expects.
        /// </summary>
        public string GetBytes1()
        {
            HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
            document.parentWindow.focus();
            IHTMLElement element = document.getElementById("source");
            string str = element.getAttribute("xml", 0) as string;
            str = str.Replace("\v", "");
            return this.GetNewXml(str, this.A1402);
        }

        /// <summary>
        /// Outgoing counterpart of GetXML's load-time transforms. For each template code, it passes
        /// a fixed list of element names through GetNewXml1 in order, with a per-template argument
        /// ("0", "1" or "2"). Any other code returns the text unchanged. These lists omit M6514 and
        /// the M30 elements, which GetXML transforms on load, and M31 has no GetDanJuNo step here.
        /// </summary>
        private string GetNewXml(string elemtn, string XmlFlag)
        {
            switch (XmlFlag)
            {
                case "M58":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5836", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5837", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5838", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5839", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5840", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5841", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5842", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5843", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5844", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5845", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5846", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5847", "0");
                    break;

                // M31 is the only template passed "1", and its list is the longest. The names are
                // not contiguous, so each one is listed separately.
                case "M31":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3109", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3110", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3111", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3112", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3120", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3121", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3122", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3123", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3128", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3129", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3130", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3131", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3133", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3137", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3138", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3139", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3140", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3141", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3142", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3143", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3144", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3145", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3146", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3147", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3148", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3149", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3153", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3154", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3155", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3158", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3159", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3160", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3170", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3171", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3177", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3178", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3179", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3180", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3181", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3182", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3197", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M31100", "1");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M31103", "1");
                    break;

                // M54 is the only template passed "2".
                case "M54":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5415", "2");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5417", "2");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5419", "2");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5421", "2");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5423", "2");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M5425", "2");
                    break;

                case "M40":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4014", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4015", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4024", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4025", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4026", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4027", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4028", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4029", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4030", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4034", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4035", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4043", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4044", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4052", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4053", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M4087", "0");
                    break;

                case "M39":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3913", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3914", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3915", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3916", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3917", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3918", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3919", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3920", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3921", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3931", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3932", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3933", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3934", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3935", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3936", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3937", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3938", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3939", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3940", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3941", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3942", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3943", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3944", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3945", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3946", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3947", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3948", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M3949", "0");
                    break;

                case "M17":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1733", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1734", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1735", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1736", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1737", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1738", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1739", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1740", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1741", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1742", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1743", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1744", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1749", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1750", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1751", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1752", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1753", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1754", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1755", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1756", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1757", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1758", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1759", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1760", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1761", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1762", "0");
                    break;

                // M18 shares M1733 to M1754 with M17, then uses M1797, M1798 and M1786 to M1788
                // where M17 uses M1755 to M1762.
                case "M18":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1733", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1734", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1735", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1736", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1737", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1738", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1739", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1740", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1741", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1742", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1743", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1744", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1749", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1750", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1751", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1752", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1753", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1754", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1797", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1798", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1786", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1787", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M1788", "0");
                    break;

                case "M65":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6528", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6529", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6530", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6532", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6534", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6536", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6538", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6540", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6542", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6544", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6546", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6548", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6552", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6553", "0");
                    break;

                case "M67":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6752", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M6753", "0");
                    break;

                // M73 and M74 apply the same four M73xx element names.
                case "M73":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7332", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7333", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7334", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7335", "0");
                    break;

                case "M74":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7332", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7333", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7334", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7335", "0");
                    break;

                case "M76":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7616", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7617", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7621", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7622", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7623", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7624", "0");
                    break;

                case "M79":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7909", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7910", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7911", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7912", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7913", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7932", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7933", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7934", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7937", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7938", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7939", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7940", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7945", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M7946", "0");
                    break;

                case "M89":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8909", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8910", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8911", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8912", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8913", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8932", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8933", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8934", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8937", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8938", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8939", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8940", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8945", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M8946", "0");
                    break;

                case "M90":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9016", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9017", "0");
                    break;

                case "M93":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9309", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9310", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9311", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9312", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9313", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9332", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9333", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9334", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9337", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9338", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9339", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9340", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9345", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9346", "0");
                    break;

                case "M94":
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9409", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9410", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9411", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9412", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9413", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9432", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9433", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9434", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9437", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9438", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9439", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9440", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9445", "0");
                    elemtn = this.Pz_ope.GetNewXml1(elemtn, "M9446", "0");
                    break;
            }
            return elemtn;
        }

        private void M00_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Prompts only for editable records (m0011 == "1") whose record was found. Both the
        /// current page XML and the baseline Load_Xml go through the same GetNewXml transform and
        /// vertical-tab removal. Both are parsed, and their InnerXml is compared with line breaks
        /// normalized. Equal text closes silently, and a difference asks Yes/No.
        /// </summary>
        private void M00_Closing(object sender, CancelEventArgs e)
        {
            if (this.m0011 == "1")
            {
                if (this.delteFlag != 0)
                {
                    e.Cancel = false;
                }
                else
                {
                    string partName = "";
                    string s = "";
                    XmlDocument document;
                    XmlDocument document2;
                    try
                    {
                        partName = Encoding.UTF8.GetString(this.GetBytes());
                        partName = partName.Replace("\v", "");
                        document = new XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch external DTDs or
                        // entities that the page or stored XML might reference.
                        document.XmlResolver = null;
                        document.LoadXml(partName);
                        document2 = new XmlDocument();
                        document2.XmlResolver = null;
                        s = this.GetNewXml(this.Load_Xml, this.A1402);
                        s = s.Replace("\v", "");
                        document2.LoadXml(s);
                    }
                    catch
                    {
                        // If either text fails to load as XML, the handler returns without setting
                        // Cancel, so the form closes without a prompt.
                        return;
                    }
                    // CRLF is folded to CR on both sides, so text that differs only in line-break
                    // style counts as unchanged.
                    if (document.InnerXml.Replace("\r\n", "\r") != document2.InnerXml.Replace("\r\n", "\r"))
                    {
                        DialogResult result = MessageBox.Show("单据尚未保存,确定关闭窗口吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            e.Cancel = false;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        e.Cancel = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the template from A14, creates the session, loads &lt;A1402&gt;.html and reads
        /// the record's fields. Base.Close does not end this method, so after a missing-row message
        /// the remaining steps still run, with empty template and record values.
        /// </summary>
        private void M00_Load(object sender, EventArgs e)
        {
            this.ds1 = this.Pz_ope.LoadA14(this.m0005);
            if (this.ds1.Tables[0].Rows.Count > 0)
            {
                this.A1402 = string.Concat(new object[] { "", this.ds1.Tables[0].Rows[0]["A1402"] });
                this.A1403 = string.Concat(new object[] { "", this.ds1.Tables[0].Rows[0]["A1403"] });
                this.A1411 = string.Concat(new object[] { "", this.ds1.Tables[0].Rows[0]["A1411"] });
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "262", 50);
                this.delteFlag = 1;
                base.Close();
            }
            // inTime starts the clock that savedanju turns into minutes. It is taken once per
            // form, so every save counts from when the form opened.
            this.Text = this.A1403;
            this.inTime = SimClock.Instance.CurrentSysTime;
            // The session is only created and wired here. Each button later calls Start, and each
            // Start first runs the 0x8605/0x8606 login.
            this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            this.session.Closed += new SessionEventHandler(this.Session_Closed_Async);
            this.session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
            this.session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
            this.session.Started += new SessionEventHandler(this.Session_Started_Async);
            // For example, A1402 "M32" loads the page file "M32.html" through
            // PathManager.GetPingZhengFullPath.
            base.InitializeWebControlWithFullURL(this, this.axWebBrowser1, PathManager.GetPingZhengFullPath(string.Format("{0}.html", this.A1402)));
            DataSet set = new DataSet();
            set = this.Pz_ope.LoadDoc(this.m0001, this.m0002);
            if (set.Tables[0].Rows.Count > 0)
            {
                this.M0014 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0014"] });
                // Accept and refuse appear only for template M32 when the record's M0014 is "A",
                // compared case-insensitively.
                if ((this.A1402 == "M32") && (this.M0014.ToUpper() == "A"))
                {
                    this.btn_jieshou.Visible = true;
                    this.btn_jujue.Visible = true;
                }
                else
                {
                    this.btn_jieshou.Visible = false;
                    this.btn_jujue.Visible = false;
                }
                this.M0023 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0023"] });
                this.M0024 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0024"] });
                this.M0025 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0025"] });
                this.M0026 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0026"] });
                // The record's values replace the m0011, m0004 and m0005 passed in through the
                // setters.
                this.m0011 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0011"] });
                this.m0004 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0004"] });
                this.m0005 = string.Concat(new object[] { "", set.Tables[0].Rows[0]["M0005"] });
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "262", 50);
                this.delteFlag = 1;
                base.Close();
            }
            // "0" hides save and check. Any other value keeps them visible, but save stays
            // disabled until pageload runs. A value other than "0" or "1" shows the buttons but
            // skips the close prompt.
            if (this.m0011 == "0")
            {
                this.btn_save.Visible = false;
                this.btn_check.Visible = false;
            }
            else
            {
                this.btn_save.Enabled = false;
            }
        }

        /// <summary>
        /// String.Format runs with no arguments, so the help URL text must not contain a brace item
        /// such as {0}, which would throw a FormatException. Doubled braces collapse to single
        /// ones.
        /// </summary>
        public void OpenDoc(string DocName)
        {
            ApplicationManager.Instance.OpenLink(string.Format(ApplicationManager.Instance.CommonSettings.DocUrlHelp(DocName), new object[0]));
        }

        /// <summary>
        /// Fills the loaded page. It writes m0011 into the isreadonly input, replaces the "source"
        /// element with GetXML's XML island, and sets template-specific flag inputs and seal
        /// images. Each GetXML call re-reads the record and resets oldTime, oldM0016, M0022, ds and
        /// Load_Xml. An M30 or M32 page therefore loads the record six times. Any exception is
        /// shown as a message, and the finally block still enables all five buttons, including
        /// hidden ones.
        /// </summary>
        public void pageload()
        {
            try
            {
                HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
                ((HTMLInputElement) document.all.item("isreadonly", 0)).value = this.m0011;
                IHTMLElement element = document.getElementById("source");
                element.outerHTML = this.GetXML();
                // The returned XML is discarded. This call only repeats GetXML's record load and
                // field resets.
                this.GetXML();
                // Each flag input receives GetXmlIsNull's result for one element of the freshly
                // built XML. For M30 these are M3026, M3027, M3028 and M3030; the M32 block does
                // the same for M3216 to M3219.
                if (this.A1402 == "M30")
                {
                    ((HTMLInputElement) document.all.item("flag_47A", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3026");
                    ((HTMLInputElement) document.all.item("flag_71B", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3027");
                    ((HTMLInputElement) document.all.item("flag_48", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3028");
                    ((HTMLInputElement) document.all.item("flag_57D", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3030");
                }
                if (this.A1402 == "M32")
                {
                    ((HTMLInputElement) document.all.item("flag_32B", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3216");
                    ((HTMLInputElement) document.all.item("flag_33B", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3217");
                    ((HTMLInputElement) document.all.item("flag_34B", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3218");
                    ((HTMLInputElement) document.all.item("flag_79", 0)).value = this.Pz_ope.GetXmlIsNull(this.GetXML(), "M3219");
                }
                // SealFactory.GetSeal needs four arguments, so the text is padded with semicolons
                // to at least four parts. For example, "a;b" splits into 2 parts, becomes "a;b;;",
                // and splits again into "a", "b", "", "". Text with four or more parts is not
                // padded, and only its first four are used. The padded value is written back to
                // the field, so a later pageload call does not pad it again.
                if (this.M0023 != "")
                {
                    string[] strArray = new string[] { "", "", "", "" };
                    strArray = this.M0023.Split(new char[] { ';' });
                    int length = strArray.Length;
                    if (length == 1)
                    {
                        this.M0023 = this.M0023 + ";;;";
                    }
                    if (length == 2)
                    {
                        this.M0023 = this.M0023 + ";;";
                    }
                    if (length == 3)
                    {
                        this.M0023 = this.M0023 + ";";
                    }
                    strArray = this.M0023.Split(new char[] { ';' });
                    string seal = SealFactory.GetSeal(strArray[0], strArray[1], strArray[2], strArray[3]);
                    HTMLDivElement element2 = (HTMLDivElement) document.all.item("div1", 0);
                    element2.runtimeStyle.width = "100%";
                    // The seal path from GetSeal is the src of the AlphaImageLoader filter, an
                    // Internet Explorer style filter that draws the image at its own size inside
                    // the full-width div.
                    element2.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + seal + "',sizingMethod='image')";
                    // M28 pages repeat the first seal in a second div, div1_2.
                    if (this.A1402 == "M28")
                    {
                        HTMLDivElement element3 = (HTMLDivElement) document.all.item("div1_2", 0);
                        element3.runtimeStyle.width = "100%";
                        element3.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + seal + "',sizingMethod='image')";
                    }
                }
                if (this.M0024 != "")
                {
                    string[] strArray2 = new string[] { "", "", "", "" };
                    strArray2 = this.M0024.Split(new char[] { ';' });
                    int num2 = strArray2.Length;
                    if (num2 == 1)
                    {
                        this.M0024 = this.M0024 + ";;;";
                    }
                    if (num2 == 2)
                    {
                        this.M0024 = this.M0024 + ";;";
                    }
                    if (num2 == 3)
                    {
                        this.M0024 = this.M0024 + ";";
                    }
                    strArray2 = this.M0024.Split(new char[] { ';' });
                    string str2 = SealFactory.GetSeal(strArray2[0], strArray2[1], strArray2[2], strArray2[3]);
                    HTMLDivElement element4 = (HTMLDivElement) document.all.item("div2", 0);
                    element4.runtimeStyle.width = "100%";
                    element4.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + str2 + "',sizingMethod='image')";
                    // M28 and M85 pages repeat the second seal in div2_1.
                    if (this.A1402 == "M28")
                    {
                        HTMLDivElement element5 = (HTMLDivElement) document.all.item("div2_1", 0);
                        element5.runtimeStyle.width = "100%";
                        element5.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + str2 + "',sizingMethod='image')";
                    }
                    if (this.A1402 == "M85")
                    {
                        HTMLDivElement element6 = (HTMLDivElement) document.all.item("div2_1", 0);
                        element6.runtimeStyle.width = "100%";
                        element6.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + str2 + "',sizingMethod='image')";
                    }
                }
                // The third and fourth seals use the same padding rule and go to div3 and div4,
                // with no template-specific copies.
                if (this.M0025 != "")
                {
                    string[] strArray3 = new string[] { "", "", "", "" };
                    strArray3 = this.M0025.Split(new char[] { ';' });
                    int num3 = strArray3.Length;
                    if (num3 == 1)
                    {
                        this.M0025 = this.M0025 + ";;;";
                    }
                    if (num3 == 2)
                    {
                        this.M0025 = this.M0025 + ";;";
                    }
                    if (num3 == 3)
                    {
                        this.M0025 = this.M0025 + ";";
                    }
                    strArray3 = this.M0025.Split(new char[] { ';' });
                    string str3 = SealFactory.GetSeal(strArray3[0], strArray3[1], strArray3[2], strArray3[3]);
                    HTMLDivElement element7 = (HTMLDivElement) document.all.item("div3", 0);
                    element7.runtimeStyle.width = "100%";
                    element7.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + str3 + "',sizingMethod='image')";
                }
                if (this.M0026 != "")
                {
                    string[] strArray4 = new string[] { "", "", "", "" };
                    strArray4 = this.M0026.Split(new char[] { ';' });
                    int num4 = strArray4.Length;
                    if (num4 == 1)
                    {
                        this.M0026 = this.M0026 + ";;;";
                    }
                    if (num4 == 2)
                    {
                        this.M0026 = this.M0026 + ";;";
                    }
                    if (num4 == 3)
                    {
                        this.M0026 = this.M0026 + ";";
                    }
                    strArray4 = this.M0026.Split(new char[] { ';' });
                    string str4 = SealFactory.GetSeal(strArray4[0], strArray4[1], strArray4[2], strArray4[3]);
                    HTMLDivElement element8 = (HTMLDivElement) document.all.item("div4", 0);
                    element8.runtimeStyle.width = "100%";
                    element8.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + str4 + "',sizingMethod='image')";
                }
            }
            catch (Exception exception)
            {
                SimMessageWeb.ShowSimMessageWebForm(exception.Message, 0);
            }
            finally
            {
                // Runs even after an exception, so the buttons always become usable once pageload
                // has run. Enabling does not unhide the buttons that M00_Load hid.
                this.btn_save.Enabled = true;
                this.btn_check.Enabled = true;
                this.btn_close.Enabled = true;
                this.btn_jieshou.Enabled = true;
                this.btn_jujue.Enabled = true;
            }
        }

        /// <summary>
        /// Handles a successful save reply. M0017 is the server's String0. If M0012 is negative,
        /// only a message is shown. Otherwise the record is written through InsertDoc_M07 (M07
        /// pages, which add the M0701 input's value) or InsertDoc. A "0" result shows success and
        /// makes the saved XML the new Load_Xml, so closing no longer prompts. Any other result
        /// shows a different message.
        /// </summary>
        private void SaveXML(string M0017)
        {
            this.M0016 = this.newM0016 + this.oldM0016;
            if (this.M0012 < 0f)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "265", 50);
            }
            else
            {
                string str = "";
                if (this.A1402 == "M07")
                {
                    HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
                    this.new_M0004 = ((HTMLInputElement) document.all.item("M0701", 0)).value;
                    // A null input value is stored as an empty string before it reaches
                    // InsertDoc_M07.
                    if (this.new_M0004 == null)
                    {
                        this.new_M0004 = "";
                    }
                    str = this.Pz_ope.InsertDoc_M07(this.m0001, this.m0002, this.new_M0004, this.M0012, this.GetBytes(), this.scores, M0017, this.M0016);
                }
                else
                {
                    str = this.Pz_ope.InsertDoc(this.m0001, this.m0002, this.M0012, this.GetBytes(), this.scores, M0017, this.M0016);
                }
                if (str == "0")
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "263", 0x63);
                    // GetBytes reads the page again, so the baseline matches what is on screen at
                    // this moment.
                    this.Load_Xml = Encoding.UTF8.GetString(this.GetBytes());
                }
                else
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "264", 0x33);
                }
            }
        }

        /// <summary>
        /// Builds and sends the save message after login. It refreshes the score, adds this form's
        /// open time to oldTime, recomputes the check total, and sends 0x8307 for M07 pages or
        /// 0x8303 for all others, with the page XML as bytes.
        /// </summary>
        private void savedanju(SessionEventArgs e)
        {
            this.checkDoc();
            this.outTime = SimClock.Instance.CurrentSysTime;
            TimeSpan span = (TimeSpan) (this.outTime - this.inTime);
            // Minutes are rounded to one decimal by formatting and reparsing in the current
            // culture. For example, 3 min 20 s is 3.333, which becomes "3.3" and then 3.3. Adding
            // a stored 12.4 gives an M0012 of 15.7.
            float f = float.Parse(span.TotalMinutes.ToString("0.0"));
            this.M0012 = f + float.Parse(this.oldTime.ToString("0.0"));
            this.M0016 = this.newM0016 + this.oldM0016;
            if (this.A1402 == "M07")
            {
                CommonMessage message = new CommonMessage(0x8307);
                HTMLDocument document = (HTMLDocument) this.axWebBrowser1.Document;
                this.new_M0004 = ((HTMLInputElement) document.all.item("M0701", 0)).value;
                if (this.new_M0004 == null)
                {
                    this.new_M0004 = "";
                }
                message.String0 = this.m0001;
                message.String1 = this.m0002;
                // The M07 message truncates the minutes to an int, so 15.7 is sent as 15. The
                // other message sends the text "15.7" in String3.
                message.Int0 = (int) this.M0012;
                message.Bytes0 = this.GetBytes();
                message.String2 = this.new_M0004;
                message.String3 = this.scores;
                this.session.Send(message);
            }
            else
            {
                CommonMessage message2 = new CommonMessage(0x8303);
                message2.String0 = this.m0001;
                message2.String1 = this.m0002;
                message2.String2 = this.scores;
                message2.String3 = this.M0012.ToString();
                message2.Int1 = this.M0016;
                message2.Bytes0 = this.GetBytes();
                this.session.Send(message2);
            }
        }

        /// <summary>
        /// Re-reads the record and resets the counters from it: oldTime from M0012, oldM0016 from
        /// M0016, and M0022 when it is non-empty. It takes the XML from the stored M0018 bytes, or
        /// builds it from the record with &lt;A1402&gt;.xsd when none are stored. The raw text is
        /// kept as Load_Xml, wrapped as the page's "source" XML island, and passed through the
        /// template's GetNewXml steps. A missing record shows a message, sets delteFlag, closes the
        /// form and returns an empty string.
        /// </summary>
        public string GetXML()
        {
            string str = "";
            string path = string.Format("{0}.xsd", this.A1402);
            this.ds = this.Pz_ope.LoadDoc(this.m0001, this.m0002);
            if (this.ds.Tables[0].Rows.Count <= 0)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "262", 50);
                this.delteFlag = 1;
                base.Close();
                return str;
            }
            if (this.ds.Tables[0].Rows[0]["M0012"].ToString() != "")
            {
                this.oldTime = float.Parse(this.ds.Tables[0].Rows[0]["M0012"].ToString());
            }
            else
            {
                this.oldTime = 0f;
            }
            if (this.ds.Tables[0].Rows[0]["M0016"].ToString() != "")
            {
                this.oldM0016 = int.Parse(this.ds.Tables[0].Rows[0]["M0016"].ToString());
            }
            else
            {
                this.oldM0016 = 0;
            }
            if (this.ds.Tables[0].Rows[0]["M0022"].ToString() != "")
            {
                this.M0022 = int.Parse(this.ds.Tables[0].Rows[0]["M0022"].ToString());
            }
            byte[] buffer = null;
            string str3 = "";
            // A null column's ToString() is empty, which takes the schema path. A byte array's
            // ToString() is its type name, which is never empty, so stored data reaches the cast
            // and the length test.
            if (this.ds.Tables[0].Rows[0]["M0018"].ToString() == "")
            {
                str = this.Pz_ope.strGetXml(this.ds, path);
            }
            else
            {
                buffer = (byte[]) this.ds.Tables[0].Rows[0]["M0018"];
                if (buffer.Length == 0)
                {
                    str = this.Pz_ope.strGetXml(this.ds, path);
                }
                else
                {
                    str3 = Encoding.UTF8.GetString(buffer);
                    str = str3;
                }
            }
            // The baseline is taken before wrapping and before the transforms. M00_Closing applies
            // GetNewXml to it before comparing.
            this.Load_Xml = str;
            // The id 'source' is what GetBytes and GetBytes1 later look up with getElementById to
            // read the edited XML back.
            str = "<xml id='source'>" + str + "</xml>";
            switch (this.A1402)
            {
                case "M58":
                    str = this.Pz_ope.GetNewXml(str, "M5836", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5837", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5838", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5839", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5840", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5841", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5842", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5843", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5844", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5845", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5846", "0");
                    str = this.Pz_ope.GetNewXml(str, "M5847", "0");
                    break;

                case "M31":
                    str = this.Pz_ope.GetNewXml(str, "M3109", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3110", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3111", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3112", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3120", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3121", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3122", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3123", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3128", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3129", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3130", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3131", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3133", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3137", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3138", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3139", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3140", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3141", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3142", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3143", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3144", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3145", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3146", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3147", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3148", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3149", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3153", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3154", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3155", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3158", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3159", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3160", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3170", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3171", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3177", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3178", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3179", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3180", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3181", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3182", "1");
                    str = this.Pz_ope.GetNewXml(str, "M3197", "1");
                    str = this.Pz_ope.GetNewXml(str, "M31100", "1");
                    str = this.Pz_ope.GetNewXml(str, "M31103", "1");
                    // Only M31 also calls GetDanJuNo, for element M3189, after its element
                    // transforms.
                    str = this.Pz_ope.GetDanJuNo(str, "M3189", "");
                    break;

                case "M54":
                    str = this.Pz_ope.GetNewXml(str, "M5415", "2");
                    str = this.Pz_ope.GetNewXml(str, "M5417", "2");
                    str = this.Pz_ope.GetNewXml(str, "M5419", "2");
                    str = this.Pz_ope.GetNewXml(str, "M5421", "2");
                    str = this.Pz_ope.GetNewXml(str, "M5423", "2");
                    str = this.Pz_ope.GetNewXml(str, "M5425", "2");
                    break;

                case "M40":
                    str = this.Pz_ope.GetNewXml(str, "M4014", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4015", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4024", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4025", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4026", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4027", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4028", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4029", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4030", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4034", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4035", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4043", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4044", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4052", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4053", "0");
                    str = this.Pz_ope.GetNewXml(str, "M4087", "0");
                    break;

                case "M39":
                    str = this.Pz_ope.GetNewXml(str, "M3913", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3914", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3915", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3916", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3917", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3918", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3919", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3920", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3921", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3931", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3932", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3933", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3934", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3935", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3936", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3937", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3938", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3939", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3940", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3941", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3942", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3943", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3944", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3945", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3946", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3947", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3948", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3949", "0");
                    break;

                case "M17":
                    str = this.Pz_ope.GetNewXml(str, "M1733", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1734", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1735", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1736", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1737", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1738", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1739", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1740", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1741", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1742", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1743", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1744", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1749", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1750", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1751", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1752", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1753", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1754", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1755", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1756", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1757", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1758", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1759", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1760", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1761", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1762", "0");
                    break;

                case "M18":
                    str = this.Pz_ope.GetNewXml(str, "M1733", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1734", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1735", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1736", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1737", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1738", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1739", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1740", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1741", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1742", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1743", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1744", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1749", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1750", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1751", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1752", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1753", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1754", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1786", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1787", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1788", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1797", "0");
                    str = this.Pz_ope.GetNewXml(str, "M1798", "0");
                    break;

                case "M65":
                    // Unlike GetNewXml's M65 list, this one starts with M6514.
                    str = this.Pz_ope.GetNewXml(str, "M6514", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6528", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6529", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6530", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6532", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6534", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6536", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6538", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6540", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6542", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6544", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6546", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6548", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6552", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6553", "0");
                    break;

                case "M67":
                    str = this.Pz_ope.GetNewXml(str, "M6752", "0");
                    str = this.Pz_ope.GetNewXml(str, "M6753", "0");
                    break;

                case "M73":
                    str = this.Pz_ope.GetNewXml(str, "M7332", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7333", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7334", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7335", "0");
                    break;

                case "M74":
                    str = this.Pz_ope.GetNewXml(str, "M7332", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7333", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7334", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7335", "0");
                    break;

                case "M76":
                    str = this.Pz_ope.GetNewXml(str, "M7616", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7617", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7621", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7622", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7623", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7624", "0");
                    break;

                case "M79":
                    str = this.Pz_ope.GetNewXml(str, "M7909", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7910", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7911", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7912", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7913", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7932", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7933", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7934", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7937", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7938", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7939", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7940", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7945", "0");
                    str = this.Pz_ope.GetNewXml(str, "M7946", "0");
                    break;

                case "M89":
                    str = this.Pz_ope.GetNewXml(str, "M8909", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8910", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8911", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8912", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8913", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8932", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8933", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8934", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8937", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8938", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8939", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8940", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8945", "0");
                    str = this.Pz_ope.GetNewXml(str, "M8946", "0");
                    break;

                case "M90":
                    str = this.Pz_ope.GetNewXml(str, "M9016", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9017", "0");
                    break;

                // M30 has a transform list only on this load path. GetNewXml has no M30 case.
                case "M30":
                    str = this.Pz_ope.GetNewXml(str, "M3035", "0");
                    str = this.Pz_ope.GetNewXml(str, "M3010", "0");
                    break;

                case "M93":
                    str = this.Pz_ope.GetNewXml(str, "M9309", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9310", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9311", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9312", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9313", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9332", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9333", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9334", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9337", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9338", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9339", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9340", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9345", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9346", "0");
                    break;

                case "M94":
                    str = this.Pz_ope.GetNewXml(str, "M9409", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9410", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9411", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9412", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9413", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9432", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9433", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9434", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9437", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9438", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9439", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9440", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9445", "0");
                    str = this.Pz_ope.GetNewXml(str, "M9446", "0");
                    break;
            }
            return str;
        }

        /// <summary>
        /// Writes the running total after a successful check reply. newM0016 is never reset, so
        /// with 2 stored checks the first check writes 3 and a second writes 4.
        /// </summary>
        private void UpdateM0016()
        {
            this.M0016 = this.newM0016 + this.oldM0016;
            this.Pz_ope.UpCheckDoc(this.m0001, this.m0002, this.M0016);
        }

        /// <summary>
        /// Signature used to marshal session events onto the UI thread through Invoke.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
    }
}

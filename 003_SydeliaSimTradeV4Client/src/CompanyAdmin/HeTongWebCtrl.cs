/*
 * Hosts a browser page for viewing and editing one trade contract, and talks to the server for it.
 * Onload opens a session once and calls LoadM00 to read the contract header and template row. The
 * page's "DanJu" frame then gets its form fields, the contract XML (from GetXML) and seal images,
 * which LoadPage and pageload write. Save, send, refuse, confirm and stamp actions run local
 * checks, store a code in flagEvent, disable the browser and start the session. The credential
 * reply then triggers the request that flagEvent names, and each server reply re-enables the
 * browser and closes the session. sessionState marks whether a request is still in progress when
 * the session closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.DocCheck;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.Seal;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.OperationLogic;

using Sydelia.March;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// HeTongWebCtrl 的摘要说明。
	/// </summary>
	public class HeTongWebCtrl : WebContainerControl, ISwitchableControl
	{
        #region 私有成员变量
        /// <summary>
        /// Every page read and write goes through this control's Document and the "DanJu" frame
        /// inside it. ControlWebBrowser disables it for each server round trip and enables it again
        /// when the round trip ends.
        /// </summary>
        private AxSHDocVw.AxWebBrowser axWebBrowser1;

        /// <summary>
        /// Set from the constructor's tM0101 and tM0102 and never changed afterwards. The pair
        /// identifies the contract in GetHeTongOfUser, CheckDocX and most outgoing messages;
        /// selM0001 with selM0002 is the key for LoadDoc and CheckDocM.
        /// </summary>
        private string selM0001 = "";
        private string selM0022 = "";
        /// <summary>
        /// "0" means no contract row exists yet. LoadPage and Onload branch on this value. It is
        /// replaced by String2 of a successful 33304 reply, or by the row read in LoadM00.
        /// </summary>
        private string selM0002 = "0";
        private string selM0004 = "";
        /// <summary>
        /// Passed to LoadA14 to pick the template row that supplies A1402, A1403 and A1411. It
        /// defaults to "7" and is reset to "7" when no header row exists.
        /// </summary>
        private string selM0005 = "7";
        /// <summary>
        /// "1" marks an editable contract: only then does ReturnFlag compare the page against the
        /// last loaded XML. "0" hides the save buttons and makes validateHeTong refuse to send, and
        /// "" is refused as well. Successful send, refuse and confirm replies set it to "0".
        /// </summary>
        private string selM0011 = "";
        private string selM0014 = "";
        /// <summary>
        /// Total fill time in minutes. It is computed in the "5" branch of the 34310 reply as the
        /// minutes of this visit plus oldTime, and SaveXML only saves when it is not negative.
        /// </summary>
        private float selM0012;

        /// <summary>
        /// The value of the frame's M0701 input, read just before a save. A null value is turned
        /// into "".
        /// </summary>
        private string new_M0004 = "";
        /// <summary>
        /// Template code from the LoadA14 row. "M07" enables the save and stamp paths. It also
        /// names the frame page and the .xsd file, and A1411 doubled is the limit on failed checks
        /// in HeTongCheck_Click.
        /// </summary>
        private string A1402 = "";
        private string A1403 = "";
        private string A1411 = "";

        /// <summary>
        /// LoadM00 sets inTime and a save sets outTime. Their difference is this visit's fill time.
        /// </summary>
        private DateTime inTime;
        private DateTime outTime;
        /// <summary>
        /// Fill time already stored for the contract, read from column M0012 in GetXML (0 when that
        /// column is empty).
        /// </summary>
        private float oldTime;
        /// <summary>
        /// Check count sent with a save: newM0016 (error results seen in this control) plus
        /// oldM0016 (the stored count read in GetXML).
        /// </summary>
        private int M0016;
        private int newM0016 = 0;
        private int oldM0016;
        /// <summary>
        /// Seal strings of up to four ';'-separated parts, read in LoadM00. For each non-empty one,
        /// pageload draws a seal image into div1 to div4.
        /// </summary>
        private string M0023 = "";
        private string M0024 = "";
        private string M0025 = "";
        private string M0026 = "";

        /// <summary>
        /// Row set from the last LoadDoc call in GetXML. Row 0 of it supplies M0012, M0016 and
        /// M0018.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// Template row set from LoadA14. Row 0 must exist, or LoadM00 throws.
        /// </summary>
        DataSet ds1;
        /// <summary>
        /// Parent form. It is used to switch pages and to refresh the menu after a confirmation
        /// succeeds.
        /// </summary>
        private BusinessManagerWeb paraForm;
        private PZ_Operation Pz_ope = new PZ_Operation();

        //session
        private ISession session = null;
        //session
        private CompanyLogic companyLogic = new CompanyLogic();
        /// <summary>
        /// Picks which request the 34310 reply sends ("1" to "6"), and which branch handles the
        /// 33540 reply. It is set just before session.Start, so the last action started wins.
        /// </summary>
        private string flagEvent = "0";

        /// <summary>
        /// "1" or "2". It chooses the blank frame page and the visibility of the save buttons.
        /// After a stamp it also chooses which page script runs and whether M0741 or M0742 is
        /// marked "1".
        /// </summary>
        private string selM0107 = "";
        /// <summary>
        /// Third element of the CheckDocM result, refreshed by checkDoc and HeTongCheck_Click and
        /// sent with every save.
        /// </summary>
        private string scores = "";
        /// <summary>
        /// First element of CalContrInfo's result. An empty value stops a send or confirm, and it
        /// is sent in the 33315 and 33305 requests.
        /// </summary>
        private string xmlM01Up = "";

        /// <summary>
        /// Second element of CalContrInfo's result: the contract XML sent in the 33048 and 33315
        /// requests.
        /// </summary>
        private string xmlM0018 = "";

        /// <summary>
        /// Snapshot of the contract XML as last loaded or saved. ReturnFlag compares the live page
        /// against it to detect unsaved edits.
        /// </summary>
        string Load_Xml = "";

        /// <summary>
        /// Flags read from the contract XML. Confirm requires M0741 to be "1" and send requires
        /// M0742 to be "1". SaveXML_GaiZhang sets one of them after a successful stamp.
        /// </summary>
        private string M0741 = "";
        private string M0742 = "";

        /// <summary>
        /// Set false before each session.Start and true before each planned close. If the session
        /// closes while it is false, Session_Closed_Async exits the application.
        /// </summary>
        private bool sessionState = true;
        #endregion
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

		public int iiiiii = 0;

        /// <summary>
        /// Read from the contract XML in GetXML. M0717 is the key for GetB1107, and M0718 is the
        /// amount compared against available funds when confirming.
        /// </summary>
        private string M0717 = "";
        private double M0718 = 0;

        /// <summary>
        /// Read from the contract XML in GetXML. GetNewXmlM0740 writes them back into the page's
        /// XML wherever those nodes come back empty.
        /// </summary>
        private string M0731 = "";
        private string M0732 = "";
        private string M0733 = "";

        private string M0730 = "";
        private string M0740 = "";

        #region 构造函数
        /// <summary>
        /// Keeps the parent form and the three identifying values. InitializeComponent must run
        /// first, because it creates axWebBrowser1 before InitializeWebControl loads the manager
        /// page into it.
        /// </summary>
        public HeTongWebCtrl(string tM0101, string tM0102, string tM0107, BusinessManagerWeb f)
		{
            this.paraForm = f;

			//初始化用户自定义的控件

            this.selM0001 = tM0101;
            this.selM0022 = tM0102;
            this.selM0107 = tM0107;

			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Loads the outer page. Onload, LoadPage and pageload all need its DOM to be loaded
			// before they can run.
			this.InitializeWebControl(this, this.axWebBrowser1, "html-company-HeTongManager.html");
		}
        #endregion

        #region 事件
		private void HeTongWebCtrl_Load(object sender, EventArgs e)
		{
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is only non-null when the designer has created it, so it is disposed only
			// in that case before the base cleanup.
			if(disposing && this.components != null)
			{
				this.components.Dispose();
			}

            base.Dispose(disposing);
		}


		/// <summary> 
		/// Required method for Designer support
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HeTongWebCtrl));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(448, 376);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // HeTongWebCtrl
            // 
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "HeTongWebCtrl";
            this.Size = new System.Drawing.Size(448, 376);
            this.Load += new System.EventHandler(this.HeTongWebCtrl_Load);
            this.HandleDestroyed += new System.EventHandler(this.HandleDestroyed_Handler);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region ISession Event
        /// <summary>
        /// Detaches the four handlers that Onload attached, so the session stops raising events
        /// into this control once its window handle is gone.
        /// </summary>
        private void HandleDestroyed_Handler(object sender, EventArgs e)
        {
            if (session != null)
            {
                session.Closed -= new SessionEventHandler(this.Session_Closed_Async);
                session.ExceptionCaught -= new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
                session.MessageReceived -= new SessionEventHandler(this.Session_MessageReceived_Async);
                session.Started -= new SessionEventHandler(this.Session_Started_Async);
            }
        }

        /// <summary>
        /// First step of every request: when the session starts, it sends message 34309 with the
        /// account username and password. The reply, 34310, then sends whatever request flagEvent
        /// names. If sending fails, the error is shown and the session closed.
        /// </summary>
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage msg = new CommonMessage(34309); //连接成功
                msg.String0 = ApplicationManager.Instance.Account.Username;
                msg.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(msg);
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
                e.Session.Close();
            }
        }

        /// <summary>
        /// A close counts as a failure only while sessionState is false, that is, while a request
        /// is still waiting for its reply. Every reply branch sets sessionState true before it
        /// closes.
        /// </summary>
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            try
            {
                if (sessionState == false)
                {
                    Exception ex = new Exception("连接失败12!");
                    ApplicationManager.Instance.Exit(ex);
                }
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
                ApplicationManager.Instance.Exit(ex);
            }
        }

        /// <summary>
        /// Session events arrive off the UI thread, while the handler touches WinForms and the
        /// browser DOM. BeginInvoke queues the handler on the control's thread; if that throws, the
        /// application exits.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            try
            {
                this.BeginInvoke(new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler), new object[] { e });
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }
        /// <summary>
        /// Signature used to marshal a received message onto the UI thread.
        /// </summary>
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
        /// <summary>
        /// Sends the same 34309 credential message as Session_Started_Async, using the session
        /// taken from the event arguments.
        /// </summary>
        private void SessionMessageStartedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage msg = new CommonMessage(34309); //连接成功
                msg.String0 = ApplicationManager.Instance.Account.Username;
                msg.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(msg);
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
                e.Session.Close();
            }
        }
        /// <summary>
        /// Runs on the UI thread and dispatches on the message id. A message that is not a
        /// CommonMessage leaves msgRec null, so reading Id throws into the catch below, which shows
        /// the error and closes the session.
        /// </summary>
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage msgRec = (e.Message) as CommonMessage;

                switch (msgRec.Id)
                {
                    // Int0 of 0 means the credentials were accepted, and the request named by
                    // flagEvent is sent on the same session. Any other value ends the round trip
                    // with a failure message.
                    case 34310:
                        //34310 消息返回
                        if (msgRec.Int0 == 0)
                        {
                            switch (flagEvent)
                            {
                                // Sends request 33303 with a blank document XML from
                                // CreatXml("M07"). When IsMatch is 1, that XML first gets a
                                // document number and a date in its empty M0701 and M0711 nodes.
                                case "1":
                                    //init
                                    CommonMessage msg1 = new CommonMessage(33303);

                                    msg1.String0 = this.selM0001;
                                    msg1.String1 = this.selM0022;

                                    //生成单据编号

                                    string value = "";
                                    try
                                    {
                                        PZ_Operation PZope = new PZ_Operation();
                                        value = PZope.CreatXml("M07");

                                        if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
                                        {
                                            XmlDocument tDoc = new XmlDocument();
                                            tDoc.LoadXml(value);

                                            XmlNode tNode_Doc_No = tDoc.SelectSingleNode("//ROOT/M00/M0701");
                                            if (tNode_Doc_No != null && tNode_Doc_No.InnerText.Trim() == "")
                                            {
                                                // Builds the number from the current time plus
                                                // random offsets. For example, 14:05:07.042 with
                                                // offsets 3, 10 and 100 gives 17, 15 and 107
                                                // (seconds formatted "007" and parsed back to 7).
                                                // The result is "17"+"15"+"107"+"042" =
                                                // "1715107042".
                                                Random yyyy_c = new Random();
                                                int yy = yyyy_c.Next(1, 20);

                                                Random mm_c = new Random();
                                                int mm = mm_c.Next(1, 20);

                                                Random dd_c = new Random();
                                                int dd = dd_c.Next(1, 900);

                                                string hour = DateTime.Now.Hour.ToString("00");
                                                string minute = DateTime.Now.Minute.ToString("00");
                                                string second = DateTime.Now.Second.ToString("000");
                                                string millSecond = DateTime.Now.Millisecond.ToString("000");

                                                int i_hour = Int32.Parse(hour) + yy;
                                                int i_minute = Int32.Parse(minute) + mm;
                                                int i_second = Int32.Parse(second) + dd;

                                                string doc_No = i_hour.ToString() + i_minute.ToString() + i_second.ToString() + millSecond;

                                                // GetDanJuNo returns new XML text with M0701 filled.
                                                // tDoc is still the earlier parse, so the M0711
                                                // check below looks at the unmodified document.
                                                value = Pz_ope.GetDanJuNo(value, "M0701", doc_No);
                                            }

                                            XmlNode tNode_Date = tDoc.SelectSingleNode("//ROOT/M00/M0711");
                                            if (tNode_Date != null && tNode_Date.InnerText.Trim() == "")
                                            {
                                                // Dates use the simulated clock, formatted
                                                // yyyy-MM-dd, not the machine clock.
                                                value = Pz_ope.GetDanJuNo(value, "M0711", SimClock.Instance.CurrentSysTime.ToString("yyyy-MM-dd"));
                                            }
                                        }                                        
                                    }
                                    catch { }

                                    msg1.String3 = value;

                                    this.session.Send(msg1);
                                    break;
                                // Send request: 33048 with the contract XML that CalContrInfo
                                // produced in HeTongBut_Click and Int1 = 2. The reply, 33049, runs
                                // the price checks before the final send.
                                case "2":
                                    //发送
                                    CommonMessage msg2 = new CommonMessage(33048);
                                    msg2.String0 = this.selM0001;
                                    //合同内容
                                    msg2.String1 = this.xmlM0018;
                                    msg2.Int1 = 2;
                                    this.session.Send(msg2);
                                    break;
                                // Refuse request: 33313 with only the identifying pair.
                                // HeTongBut_Click checks nothing for it except the lock.
                                case "3":
                                    //拒绝
                                    CommonMessage msg3 = new CommonMessage(33313);
                                    msg3.String0 = this.selM0001;
                                    msg3.String1 = this.selM0022;
                                    this.session.Send(msg3);
                                    break;
                                // Confirm request: the same 33048 message as send, but with Int1 =
                                // 1.
                                case "4":
                                    //确认
                                    CommonMessage msg4 = new CommonMessage(33048);
                                    msg4.String0 = this.selM0001;
                                    //合同内容
                                    msg4.String1 = this.xmlM0018;
                                    msg4.Int1 = 1;
                                    this.session.Send(msg4);
                                    break;
                                // Save: fill time is this visit's minutes, rounded to one decimal,
                                // plus the stored time. For example, 12 min 30 s gives 12.5, and
                                // with an oldTime of 3.2 selM0012 becomes 15.7.
                                case "5":
                                    //合同保存
                                    outTime = SimClock.Instance.CurrentSysTime;
                                    TimeSpan sp1 = outTime - inTime;

                                    double d1 = sp1.TotalMinutes;
                                    float f1 = float.Parse(d1.ToString("0.0"));
                                    //1. 填写合同时间
                                    this.selM0012 = f1 + float.Parse(oldTime.ToString("0.0"));
                                    //合同校验次数
                                    this.M0016 = newM0016 + oldM0016;
                                    
                                    // A save request goes out only for template "M07". For any
                                    // other template this branch sends nothing.
                                    if (this.A1402 == "M07")
                                    {
                                        CommonMessage msgsave1 = new CommonMessage(33543);
                                        // Reads the document number that the user typed into the
                                        // frame's M0701 input. checkDoc then refreshes scores, so
                                        // the saved score matches the current content.
                                        mshtml.HTMLDocument document = (axWebBrowser1.Document) as mshtml.HTMLDocument;
                                        mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
                                        mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
                                        mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;
                                        mshtml.HTMLInputElement ele = document2.all.item("M0701", 0) as mshtml.HTMLInputElement;
                                        this.new_M0004 = ele.value;

                                        if (this.new_M0004 == null)
                                            this.new_M0004 = "";

                                        checkDoc();

                                        // The contract key and fill time are joined with ':'. For
                                        // example, "A" with 15.7 gives "A:15.7".
                                        msgsave1.String0 = this.selM0001 + ":" + this.selM0012;
                                        msgsave1.String1 = this.selM0002;
                                        msgsave1.Bytes0 = this.GetBytes();
                                        msgsave1.String2 = this.new_M0004;
                                        msgsave1.String3 = this.scores;
                                        msgsave1.Int1 = this.M0016;

                                        this.session.Send(msgsave1);
                                    }
                                    break;
                                // Stamp request: 33552 with selM0107. On success, the 33540 reply
                                // passes the server's string and bytes to SaveXML_GaiZhang.
                                case "6":
                                    //保存修改过的删除的合同
                                    if (this.A1402 == "M07")
                                    {
                                        CommonMessage msgsave2 = new CommonMessage(33552);

                                        msgsave2.String0 = this.selM0001;
                                        msgsave2.String1 = this.selM0002;
                                        msgsave2.String2 = this.selM0107;                                        
                                        this.session.Send(msgsave2);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Failed login: sessionState is set true first, so the close below
                            // does not exit the application, and the browser is enabled again.
                            SimMessageWeb.ShowSimMessageWebForm("登录失败！", 0);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        break;
                    // Reply to a save or stamp, told apart by flagEvent. Whether it succeeds or
                    // fails, the session is closed and the browser enabled again.
                    case 33540:
                        //合同保存
                        switch (flagEvent)
                        {
                            case "5":
                                //合同保存
                                if (msgRec.Int0 == 0)
                                {
                                    // String0 from the server becomes the M0017 argument of the
                                    // local save.
                                    this.SaveXML(msgRec.String0);
                                }
                                else
                                {
                                    SimMessageWeb.ShowSimMessageWebForm(msgRec.String1, 0);
                                }
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);
                                break;
                            case "6":
                                //保存修改过的删除的合同
                                if (msgRec.Int0 == 0)
                                {
                                    this.SaveXML_GaiZhang(msgRec.String0, msgRec.Bytes0);
                                }
                                else
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X1", "200", 50);
                                }
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);
                                break;
                        }
                        break;
                    // Reply to the init request 33303. On "0", String2 is the new contract id and
                    // the header fields are reset to an editable new contract. Only when syncing
                    // tables M00 and R01 succeeds is the session closed and the page reloaded.
                    case 33304:
                        string state1 = msgRec.String1;
                        string targetPeer1 = msgRec.String0;

                        //显示新单据
                        if (state1 == "0")
                        {
                            this.selM0002 = msgRec.String2;
                            this.selM0004 = "";
                            this.selM0005 = "7";
                            this.selM0011 = "1";

                            SyncTablesHelper syncHelper = new SyncTablesHelper();
                            if (syncHelper.Sync("M00", "R01"))
                            {
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);

                                object o = null;
                                this.axWebBrowser1.Refresh2(ref o);
                            }
                        }
                        else
                        {
                            // Any status other than "0" is itself shown as the message text.
                            SimMessageWeb.ShowSimMessageWebForm(state1.Trim(), 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        break;
                    // Reply to 33048. String1 is a ratio that is multiplied by 100 and compared
                    // with -5: "-0.06" gives -6 and blocks, while "-0.04" gives -4 and lets the
                    // request through. Status "1" leads to 33315 and status "2" to 33305.
                    case 33049:
                        //33049 合同校验确认消息返回
                        string caozuoyuan = msgRec.String0;
                        string canshu = msgRec.String1;
                        string state = msgRec.String2;
                        string danjiagouceprice = msgRec.String3;
                        if (state.Trim() == "1")
                        {
                            float currentDanJiaGouCe = float.Parse(canshu) * 100;
                            if (currentDanJiaGouCe < -5)
                            {
                                MessageBox.Show("合同无法确认。\r\n提示：该笔合同严重亏损，请重新核算价格！");
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);
                            }
                            else
                            {
                                CommonMessage msgcfrmok = new CommonMessage(33315);
                                msgcfrmok.String0 = this.selM0001;
                                msgcfrmok.String1 = this.selM0022;
                                msgcfrmok.String2 = this.xmlM01Up;
                                msgcfrmok.String3 = this.xmlM0018;
                                this.session.Send(msgcfrmok);
                            }
                        }

                        if (state.Trim() == "2")
                        {
                            // Status "2" also checks the page's unit price (M00/M08/M0808) against
                            // the standard price in String3. An empty unit price skips this check;
                            // a lower one closes the session and returns before the loss check.
                            float danjustandardprice = float.Parse(danjiagouceprice);
                            string strdoc = GetBytes1();
                            XmlDocument xd = new XmlDocument();
                            xd.LoadXml(strdoc);
                            XmlNode unitpricenode = xd.SelectSingleNode("//ROOT/M00/M08/M0808");
                            if (unitpricenode.InnerText != "")
                            {
                                float unitpricenodef = float.Parse(unitpricenode.InnerText);
                                if (unitpricenodef < danjustandardprice)
                                {
                                    MessageBox.Show("合同无法发送。\r\n提示：商品单价（Unit Price）过低，请重新核算！");
                                    sessionState = true;
                                    this.session.Close().Complete();
                                    ControlWebBrowser(this.axWebBrowser1, true);
                                    return;
                                }
                            }
                            float currentDanJiaGouCe = float.Parse(canshu) * 100;
                            if (currentDanJiaGouCe < -5)
                            {
                                MessageBox.Show("合同无法发送。\r\n提示：该笔合同严重亏损，请重新核算价格！");
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);
                            }
                            else
                            {
                                CommonMessage msgOk = new CommonMessage(33305);
                                msgOk.String0 = this.selM0001;
                                msgOk.String1 = this.selM0022;
                                msgOk.String2 = this.xmlM01Up;
                                this.session.Send(msgOk);
                            }
                        }

                        break;
                    // Reply to 33305. On "0", the contract is locked (selM0011 "0"), tables are
                    // synced and the page reloads. "1" shows a fixed message, and any other status
                    // is shown as text.
                    case 33312:
                        //合同发送后端返回

                        string state3 = msgRec.String1;

                        //显示新单据
                        if (state3 == "0")
                        {
                            this.selM0011 = "0";
                            SyncTablesHelper syncHelper = new SyncTablesHelper();
                            if (syncHelper.Sync("M00", "R01"))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "201", 99);
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);

                                object o = null;
                                this.axWebBrowser1.Refresh2(ref o);
                            }
                        }
                        else if (state3 == "1")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X2", "100", 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(state3.Trim(), 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }

                        break;
                    //拒绝
                    case 33314:
                        //合同拒绝后端返回

                        string state4 = msgRec.String1;

                        //显示新单据
                        if (state4 == "0")
                        {
                            this.selM0011 = "0";
                            SyncTablesHelper syncHelper = new SyncTablesHelper();
                            if (syncHelper.Sync("M00", "R01"))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "202", 99);
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);

                                object o = null;
                                this.axWebBrowser1.Refresh2(ref o);
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(state4.Trim(), 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }

                        break;
                    //确认
                    case 33316:
                        //合同确认后端返回

                        string state5 = msgRec.String1;

                        //显示新单据
                        if (state5 == "0")
                        {
                            this.selM0011 = "0";
                            SyncTablesHelper syncHelper = new SyncTablesHelper();
                            if (syncHelper.Sync("M00", "M01", "R01", "M02"))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "203", 99);
                                this.paraForm.ShowMenu();
                                sessionState = true;
                                this.session.Close().Complete();
                                ControlWebBrowser(this.axWebBrowser1, true);

                                object o = null;
                                this.axWebBrowser1.Refresh2(ref o);
                            }
                        }
                        else if (state5 == "1")
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X2", "100", 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm(state5.Trim(), 1);
                            sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        }
                        break;
                    // Shows String1 as an error and ends the round trip.
                    case 33033:
                        SimMessageWeb.ShowSimMessageWebForm(msgRec.String1.Trim(), 0);
                        sessionState = true;
                        this.session.Close();
                        ControlWebBrowser(this.axWebBrowser1, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
                e.Session.Close();
            }
        }

        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
        }
        #endregion

        #region 功能函数
        //加载合同头
        private void LoadM00()
        {
            // The header row comes from the user's contract list. When it is missing, every header
            // field returns to the new-contract defaults, so LoadPage shows a blank form.
            DataSet ds = companyLogic.GetHeTongOfUser(this.selM0001, this.selM0022);
            if (ds.Tables[0].Rows.Count > 0)
            {
                this.selM0002 = ds.Tables[0].Rows[0]["M0002"].ToString();//合同号
                this.selM0004 = ds.Tables[0].Rows[0]["M0004"].ToString();//合同编号
                this.selM0005 = ds.Tables[0].Rows[0]["M0005"].ToString();//表格编号//选择表格:交易合同/废纸交易合同/再生纸交易合 
                this.selM0011 = ds.Tables[0].Rows[0]["M0011"].ToString();//是否可发送//D2
                this.selM0014 = ds.Tables[0].Rows[0]["M0014"].ToString();//填写合同的时间
                this.M0023 = ds.Tables[0].Rows[0]["M0023"].ToString();//填写时单位公章信息
                this.M0024 = ds.Tables[0].Rows[0]["M0024"].ToString();//填写时单位部门章信息
                this.M0025 = ds.Tables[0].Rows[0]["M0025"].ToString();//填写时单位负责人章信息
                this.M0026 = ds.Tables[0].Rows[0]["M0026"].ToString();//填写时单位客户经理章信息
            }
            else
            {
                this.selM0002 = "0";//合同号
                this.selM0004 = "";//合同编号
                this.selM0005 = "7";//表格编号//选择表格:交易合同/废纸交易合同/再生纸交易合 
                this.selM0011 = "";//是否可发送//D2
                this.selM0014 = "";//填写合同的时间
                this.M0023 = "";//填写时单位公章信息
                this.M0024 = "";//填写时单位部门章信息
                this.M0025 = "";//填写时单位负责人章信息
                this.M0026 = "";//填写时单位客户经理章信息
            }

            // Uses selM0005 just set above. Row 0 must exist; otherwise this throws out of Onload.
            this.ds1 = Pz_ope.LoadA14(this.selM0005);
            this.A1402 = ds1.Tables[0].Rows[0]["A1402"].ToString();
            this.A1403 = ds1.Tables[0].Rows[0]["A1403"].ToString();
            this.A1411 = ds1.Tables[0].Rows[0]["A1411"].ToString();

            this.Text = A1403;

			// Starts the fill-time clock that the "5" save branch measures against.
			this.inTime = SimClock.Instance.CurrentSysTime;
        }

        /// <summary>
        /// Copies M0002, M0011 and M0107 into the outer page, then points the "DanJu" frame at a
        /// page. An existing contract gets A1402.html, or A1402-GS.html when IsMatch is 1. A new
        /// one gets null/null1 (with _en unless UILanguage is "Default"), chosen by selM0107 "2" or
        /// "1". Any other selM0107 leaves src unchanged. LoadM00 must run first, because it sets
        /// A1402.
        /// </summary>
        public void LoadPage()
        {
            mshtml.HTMLDocument document = (axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLWindow2 window1 = document.parentWindow as mshtml.IHTMLWindow2;

            mshtml.IHTMLElement element = document.getElementById("DanJu") as mshtml.IHTMLElement;
            mshtml.HTMLInputElement element3 = document.all.item("M0002", 0) as mshtml.HTMLInputElement;
            element3.value = this.selM0002;

            mshtml.HTMLInputElement element4 = document.all.item("M0011", 0) as mshtml.HTMLInputElement;
            element4.value = this.selM0011;

            mshtml.HTMLInputElement element5 = document.all.item("M0107", 0) as mshtml.HTMLInputElement;
            element5.value = this.selM0107;

            try
            {
                if (this.selM0002 != "0")
                {
                    if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
                    {
                        element.setAttribute("src", PathManager.GetPingZhengFullPath(string.Format("{0}.html", this.A1402 + "-GS")), 1);
                    }
                    else
                    {
                        element.setAttribute("src", PathManager.GetPingZhengFullPath(string.Format("{0}.html", this.A1402)), 1);
                    }
                }
                else
                {
                    string language = ApplicationManager.Instance.CommonSettings.UILanguage;
                    if (language == "Default")
                    {
                        if (this.selM0107 == "2")
                        {
                            element.setAttribute("src", PathManager.GetPingZhengFullPath("null.html"), 1);
                        }
                        if (this.selM0107 == "1")
                        {
                            element.setAttribute("src", PathManager.GetPingZhengFullPath("null1.html"), 1);
                        }
                    }
                    else
                    {
                        if (this.selM0107 == "2")
                        {
                            element.setAttribute("src", PathManager.GetPingZhengFullPath("null_en.html"), 1);
                        }
                        if (this.selM0107 == "1")
                        {
                            element.setAttribute("src", PathManager.GetPingZhengFullPath("null1_en.html"), 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }

        /// <summary>
        /// Fills the frame document, so it must run after the frame has loaded. The "source"
        /// placeholder is replaced with the XML island from GetXML, which GetBytes later reads back
        /// through its "xml" attribute. Any error is shown rather than thrown.
        /// </summary>
        public void pageload()
        {
            try
            {
                mshtml.HTMLDocument document = (axWebBrowser1.Document) as mshtml.HTMLDocument;

                mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
                mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
                mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;

                mshtml.HTMLInputElement element10 = document2.getElementById("isMatch") as mshtml.HTMLInputElement;
                if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
                {
                    element10.value = "1";
                }
                else
                {
                    element10.value = "0";
                }

                mshtml.HTMLInputElement element11 = document2.getElementById("isreadonly") as mshtml.HTMLInputElement;
                element11.value = this.selM0011;

                mshtml.HTMLInputElement element12 = document2.getElementById("M0014") as mshtml.HTMLInputElement;
                element12.value = this.selM0014;

                mshtml.HTMLInputElement element13 = document2.getElementById("M0107") as mshtml.HTMLInputElement;
                element13.value = this.selM0107;

                mshtml.IHTMLElement element14 = document2.getElementById("source") as mshtml.IHTMLElement;
                element14.outerHTML = this.GetXML();

                // Pads the seal string to at least four ';'-parts so that indexes 0 to 3 exist.
                // For example, "a;b" splits into 2 parts, gets ";;" and becomes "a;b;;". With four
                // or more parts nothing is added and only the first four are used.
                if (M0023 != "")
                {
                    string[] sealInfo = new string[4] { "", "", "", "" };
                    sealInfo = M0023.Split(';');

                    int i = sealInfo.Length;
                    if (i == 1)
                    {
                        M0023 += ";;;";
                    }
                    if (i == 2)
                    {
                        M0023 += ";;";
                    }
                    if (i == 3)
                    {
                        M0023 += ";";
                    }
                    sealInfo = M0023.Split(';');
                    string ss = SealFactory.GetSeal(sealInfo[0], sealInfo[1], sealInfo[2], sealInfo[3]);

                    mshtml.HTMLDivElement div1 = document2.all.item("div1", 0) as mshtml.HTMLDivElement;
                    div1.runtimeStyle.width = "100%";
                    // The seal image from SealFactory is shown through the AlphaImageLoader filter
                    // at its own size.
                    div1.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ss + "',sizingMethod='image')";
                }
                if (M0024 != "")
                {
                    string[] sealInfo = new string[4] { "", "", "", "" };
                    sealInfo = M0024.Split(';');

                    int i = sealInfo.Length;
                    if (i == 1)
                    {
                        M0024 += ";;;";
                    }
                    if (i == 2)
                    {
                        M0024 += ";;";
                    }
                    if (i == 3)
                    {
                        M0024 += ";";
                    }
                    sealInfo = M0024.Split(';');
                    string ss = SealFactory.GetSeal(sealInfo[0], sealInfo[1], sealInfo[2], sealInfo[3]);

                    mshtml.HTMLDivElement div1 = document2.all.item("div2", 0) as mshtml.HTMLDivElement;
                    div1.runtimeStyle.width = "100%";
                    div1.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ss + "',sizingMethod='image')";
                }
                if (M0025 != "")
                {
                    string[] sealInfo = new string[4] { "", "", "", "" };
                    sealInfo = M0025.Split(';');

                    int i = sealInfo.Length;
                    if (i == 1)
                    {
                        M0025 += ";;;";
                    }
                    if (i == 2)
                    {
                        M0025 += ";;";
                    }
                    if (i == 3)
                    {
                        M0025 += ";";
                    }
                    sealInfo = M0025.Split(';');
                    string ss = SealFactory.GetSeal(sealInfo[0], sealInfo[1], sealInfo[2], sealInfo[3]);

                    mshtml.HTMLDivElement div1 = document2.all.item("div3", 0) as mshtml.HTMLDivElement;
                    div1.runtimeStyle.width = "100%";
                    div1.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ss + "',sizingMethod='image')";
                }
                if (M0026 != "")
                {
                    string[] sealInfo = new string[4] { "", "", "", "" };
                    sealInfo = M0026.Split(';');

                    int i = sealInfo.Length;
                    if (i == 1)
                    {
                        M0026 += ";;;";
                    }
                    if (i == 2)
                    {
                        M0026 += ";;";
                    }
                    if (i == 3)
                    {
                        M0026 += ";";
                    }
                    sealInfo = M0026.Split(';');
                    string ss = SealFactory.GetSeal(sealInfo[0], sealInfo[1], sealInfo[2], sealInfo[3]);

                    mshtml.HTMLDivElement div1 = document2.all.item("div4", 0) as mshtml.HTMLDivElement;
                    div1.runtimeStyle.width = "100%";
                    div1.runtimeStyle.filter = "progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + ss + "',sizingMethod='image')";
                }
            }
            catch (Exception ex)
            {
                SimMessageWeb.ShowSimMessageWebForm(ex.Message, 0);
            }
        }

        /// <summary>
        /// Entry point after the outer page loads. The session is created and wired only once per
        /// control, and HandleDestroyed_Handler detaches it. LoadM00 then refreshes the header, and
        /// the content area is rendered by running an empty &lt;Root/&gt; through the XSLT.
        /// </summary>
        public void Onload()
        {
            //new session
            if (this.session == null)
            {
                this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);

                this.session.Closed += new SessionEventHandler(this.Session_Closed_Async);
                this.session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
                this.session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
                this.session.Started += new SessionEventHandler(this.Session_Started_Async);
            }

            this.LoadM00();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<Root>");
            sb.Append("</Root>");
            string htmlContent = sb.ToString();
            string xsltFileRelativePath = "html-company-HeTongManager.xslt";

            mshtml.HTMLDocument document = (axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLWindow2 window1 = document.parentWindow as mshtml.IHTMLWindow2;
            mshtml.IHTMLElement ele = document.getElementById("content") as mshtml.IHTMLElement;
            //正文
            ele.innerHTML = XsltReader.Transform(htmlContent, xsltFileRelativePath);

            //左边链接控制
            if (this.selM0002 != "0")
            {
                //如果不可编辑就不能save
                if (this.selM0011 == "0")
                {
                    // An existing, locked contract hides the save buttons. An existing, editable
                    // one leaves their visibility as the page set it.
                    window1.execScript("document.all['trButton'].style.display='none';", "javascript");
                }
            }
            else
            {
                // A new contract shows the buttons when selM0107 is "2" and hides them when it is
                // "1".
                if (selM0107 == "2")
                {
                    window1.execScript("document.all['trButton'].style.display='';", "javascript");
                }
                if (selM0107 == "1")
                {
                    window1.execScript("document.all['trButton'].style.display='none';", "javascript");
                }
            }
        }
        #endregion

        #region 获取合同内容
        //获取合同内容
        public string GetXML()
        {
            // Reads the stored contract and captures the values that later steps need: oldTime and
            // oldM0016 for the next save, and M0741, M0742, M0717, M0718 and M0730 to M0740 for
            // the checks and the refill. Row 0 of LoadDoc must exist.
            string xmlstring = "";

            string xsdstring = string.Format("{0}.xsd", this.A1402);

            ds = Pz_ope.LoadDoc(this.selM0001, this.selM0002);
            if (ds.Tables[0].Rows[0]["M0012"].ToString() != "")
            {
                this.oldTime = float.Parse(ds.Tables[0].Rows[0]["M0012"].ToString());
            }
            else
            {
                this.oldTime = 0;
            }

            if (ds.Tables[0].Rows[0]["M0016"].ToString() != "")
            {
                this.oldM0016 = int.Parse(ds.Tables[0].Rows[0]["M0016"].ToString());
            }
            else
            {
                this.oldM0016 = 0;
            }

            // An empty M0018 column (DBNull prints as "") leaves xmlstring as "". LoadXml then
            // throws, and pageload reports the error.
            if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
            {
                byte[] docBytes = (byte[])ds.Tables[0].Rows[0]["M0018"];
                if (docBytes.Length != 0)
                {
                    string strDocXml = System.Text.Encoding.UTF8.GetString(docBytes);
                    xmlstring = strDocXml;
                }
                else
                {
                    // Zero-length stored bytes are rebuilt from the row set against the A1402 .xsd
                    // schema, and the user is warned.
                    xmlstring = Pz_ope.strGetXml(ds, xsdstring);
                    SimMessageWeb.ShowSimMessageWebForm("读取数据库中的XML数据失败，请不要关闭此页面联系管理员!", 2);
                }
            }

            XmlDocument tDoc = new XmlDocument();
            tDoc.LoadXml(xmlstring);

            XmlNode doc_No_D4 = tDoc.SelectSingleNode("//ROOT/M00/M0741");
            if (doc_No_D4 != null)
            {
                this.M0741 = doc_No_D4.InnerText;
            }
            XmlNode doc_No_B3 = tDoc.SelectSingleNode("//ROOT/M00/M0742");
            if (doc_No_B3 != null)
            {
                this.M0742 = doc_No_B3.InnerText;
            }            

            XmlNode tNode_Doc_RandNo1 = tDoc.SelectSingleNode("//ROOT/M00/M0730");
            if (tNode_Doc_RandNo1 != null)
            {
                M0730 = tNode_Doc_RandNo1.InnerText;
            }
            XmlNode tNode_Doc_RandNo2 = tDoc.SelectSingleNode("//ROOT/M00/M0731");
            if (tNode_Doc_RandNo2 != null)
            {
                M0731 = tNode_Doc_RandNo2.InnerText;
            }
            XmlNode tNode_Doc_RandNo3 = tDoc.SelectSingleNode("//ROOT/M00/M0732");
            if (tNode_Doc_RandNo3 != null)
            {
                M0732 = tNode_Doc_RandNo3.InnerText;
            }
            XmlNode tNode_Doc_RandNo4 = tDoc.SelectSingleNode("//ROOT/M00/M0733");
            if (tNode_Doc_RandNo4 != null)
            {
                M0733 = tNode_Doc_RandNo4.InnerText;
            }
            XmlNode tNode_Doc_RandNo = tDoc.SelectSingleNode("//ROOT/M00/M0740");
            if (tNode_Doc_RandNo != null)
            {
                M0740 = tNode_Doc_RandNo.InnerText;
                // An empty M0740 only raises a warning. The empty value is kept and later written
                // back by GetNewXmlM0740.
                if (M0740.Trim() == "")
                {
                    SimMessageWeb.ShowSimMessageWebForm("数据读取那个字段为空，请不要关闭此页面联系管理员!", 2);
                }
            }

            #region 获得需求配额下的合同信息

            XmlNode tNode_M0717 = tDoc.SelectSingleNode("//ROOT/M00/M0717");
            if (tNode_M0717 != null)
            {
                M0717 = tNode_M0717.InnerText;
            }
            XmlNode tNode_M0718 = tDoc.SelectSingleNode("//ROOT/M00/M0718");
            if (tNode_M0718 != null)
            {
                // M0718 keeps its previous value (0 initially) when the node is missing or blank.
                if (tNode_M0718.InnerText.Trim() != "")
                {
                    M0718 = double.Parse(tNode_M0718.InnerText);
                }
            }

            #endregion

            XmlNode tNode_Doc_No = tDoc.SelectSingleNode("//ROOT/M00/M0701");
            tNode_Doc_No.InnerText = "NO1111111";

            // Baseline for ReturnFlag: the stored XML exactly as loaded, before the island wrapper
            // is added.
            this.Load_Xml = xmlstring;

            //更改XML块的位置不带里面的InnerText，而以OutHtm形式保存。
            xmlstring = "<xml id='source'>" + xmlstring + "</xml>";

            return xmlstring;
        }
        #endregion

        #region 保存合同内容
        //保存合同
        private void SaveXML(string M0017)
        {
            //合同校验次数
            this.M0016 = newM0016 + oldM0016;
            // The save is refused only when the fill time is negative, which happens if the
            // simulated clock is earlier than inTime.
            if (selM0012 >= 0)
            {
                string tReturnCode = "";

                // Recomputes scores from the page just before inserting, so the stored score
                // matches the stored XML.
                checkDoc();

                if (A1402 == "M07")
                {
                    mshtml.HTMLDocument document = (axWebBrowser1.Document) as mshtml.HTMLDocument;
                    mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
                    mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
                    mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;
                    mshtml.HTMLInputElement ele = document2.all.item("M0701", 0) as mshtml.HTMLInputElement;
                    this.new_M0004 = ele.value;
                    if (this.new_M0004 == null)
                        this.new_M0004 = "";

                    // The M07 template also stores the typed document number. GetBytes is called
                    // here and again afterwards, so it reads the live page both times.
                    tReturnCode = Pz_ope.InsertDoc_M07(this.selM0001, this.selM0002, this.new_M0004, this.selM0012, GetBytes(), this.scores, M0017, this.M0016);
                }
                else
                {
                    tReturnCode = Pz_ope.InsertDoc(this.selM0001, this.selM0002, this.selM0012, GetBytes(), this.scores, M0017, this.M0016);
                }

                if (tReturnCode == "0")
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "204", 99);

                    //放于GetBytes()之后，因为GetBytes()是动态取值的
                    this.Load_Xml = System.Text.Encoding.UTF8.GetString(GetBytes());
                }
                else
                {
                    // Any return code other than "0" is a failure, and Load_Xml is left unchanged,
                    // so the page still counts as unsaved.
                    SimMessageWeb.ShowSimMessageWebForm("X0", "102", 51);
                }
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "205", 50);
            }
        }
        #endregion

        //保存合同
        public void On_click()
        {
            //问题合同修改保存
            DataSet ds1 = Pz_ope.LoadDoc(this.selM0001, this.selM0002);
            // The stored M0011 is read again, so a contract locked on the server since the page
            // loaded cannot be saved. An empty value skips the check.
            if (ds1.Tables[0].Rows[0]["M0011"].ToString() != "")
            {
                int changedFlag = int.Parse(ds1.Tables[0].Rows[0]["M0011"].ToString());
                if (changedFlag == 0)
                {
                    MessageBox.Show("此合同已发送或确认，无法保存。");
                    return;
                }
            }
            //问题合同修改保存

            byte[] str = GetBytes();
            // Content of 2670 UTF-8 bytes or more is not saved; a message is shown instead. Below
            // that, the save starts: credentials go out, the 34310 reply sends 33543, and the
            // 33540 reply calls SaveXML.
            if (str.Length < 2670)
            {
                sessionState = false;
                this.flagEvent = "5";
                ControlWebBrowser(this.axWebBrowser1, false);
                this.session.Start();
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "207", 50);
            }
        }

        //点击合同的发送、拒绝、确认按钮时，请求从服务器端验证是否对该笔合同具有相应权限 state为1确认，2发送，3拒绝
        public void HeTongBut_Click(string state)
        {

            // For state "1" the stored flag is not read, so changedFlag stays 0. For other states,
            // an empty stored M0011 also leaves it 0, which blocks send, refuse and confirm.
            int changedFlag = 0;
            DataSet ds1;
            if (state != "1")//不为发送按钮点击的时候
            {
                //问题合同修改保存
                ds1 = Pz_ope.LoadDoc(this.selM0001, this.selM0002);
                if (ds1.Tables[0].Rows[0]["M0011"].ToString() != "")
                {
                    changedFlag = int.Parse(ds1.Tables[0].Rows[0]["M0011"].ToString());
                }
            }
            // The browser is disabled before the checks. Every early return below enables it
            // again, and on success it stays disabled until the server reply.
            ControlWebBrowser(this.axWebBrowser1, false);
            CalContractInfo contractInfo = new CalContractInfo();
            // Send checks, in order: not locked, no unsaved edits (ReturnFlag), the header is
            // editable, the stored contract passes CheckDocM, the counterpart flag M0742 is "1",
            // the quota check does not return "1", and CalContrInfo yields M0745 and a non-empty
            // xmlM01Up.
            if (state.Equals("2"))
            {
                //问题合同修改保存
                if (changedFlag == 0)
                {
                    MessageBox.Show("此合同已发送或确认，无法发送。");
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }
                //问题合同修改保存

                //have exist flag-------
                if (!ReturnFlag())
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "208", 50);
                    return;
                }

                if (!this.validateHeTong())
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }

                CheckDoc anc1 = new CheckDoc();
                string[] newdoc = new string[3];
                // An empty content argument is passed. The check relies on element 0 being "0".
                newdoc = anc1.CheckDocM(this.selM0001, this.selM0002, "");
                if (!newdoc[0].Trim().Equals("0"))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "209", 50);
                    return;
                }

                // 判断对方是否填写完点差
                if (!this.M0742.Equals("1"))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "212", 50);
                    return;
                }

                CheckDocM02 anc2 = new CheckDocM02();
                string tstrReturn4 = anc2.CheckDocX(this.selM0001, this.selM0022);

                //判断配额是否可用
                if (tstrReturn4 == "1")
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X2", "103", 1);
                    return;
                }

                // Uses the live page XML, including the refilled fields. The two results are kept
                // in fields for the requests that follow the 34310 and 33049 replies.
                string[] xmlM01Ups = contractInfo.CalContrInfo(GetBytes1());

                this.xmlM01Up = xmlM01Ups[0];

                this.xmlM0018 = xmlM01Ups[1];

                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(xmlM0018);

                XmlNode root = xDoc.DocumentElement;
                XmlNode M00 = root.SelectSingleNode("M00");

                // The computed contract XML must carry a non-empty M00/M0745. If that node were
                // missing, this line would throw.
                if (M00.SelectSingleNode("M0745").InnerText.Trim() == "")
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "215", 50);
                    return;
                }

                if (this.xmlM01Up.Equals(""))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }
            }
            else if (state.Equals("3"))
            {
                //问题合同修改保存
                if (changedFlag == 0)
                {
                    // Refusing needs only the lock check; it goes straight to the session start at
                    // the end.
                    MessageBox.Show("此合同已确认或拒绝，无法再次拒绝。");
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }
            }
            else if (state.Equals("4"))
            {
                //问题合同修改保存
                if (changedFlag == 0)
                {
                    // Confirm adds checks for validity time, funds and its own flag M0741, then
                    // runs the same content, quota and M0745 checks as send, each with its own
                    // message code.
                    MessageBox.Show("此合同已确认或拒绝，无法再次确认。");
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }

                //电子交易平台判断合同有效性
                if (ApplicationManager.Instance.CommonSettings.IsMatch == 1)
                {
                    string c0210 = OperationHelper.GetC0210(this.selM0001, this.selM0022);
                    DateTime dtStart = DateTime.Now;
                    try
                    {
                        // An unparseable start time falls back to the machine clock, which makes
                        // the elapsed time close to 0.
                        dtStart = DateTime.Parse(c0210);
                    }
                    catch
                    {
                        dtStart = DateTime.Now;
                    }
                    DateTime dtEnd = SimClock.Instance.CurrentSysTime;
                    // For example, a ContractValidity of 30 allows 1800 s. A start of 10:00:00 and
                    // a simulated time of 10:31:00 give 1860 s, so the contract counts as expired.
                    int ts = Convert.ToInt32(dtEnd.Subtract(dtStart).TotalSeconds);

                    int mins = ApplicationManager.Instance.CommonSettings.ContractValidity;
                    mins = mins * 60;

                    if (ts > mins)
                    {
                        MessageBox.Show("此合同已失效，无法接受。");
                        ControlWebBrowser(this.axWebBrowser1, true);
                        return;
                    }
                }

                string UName = ApplicationManager.Instance.Account.Username;

                DataSet A04 = OperationHelper.GetA04(UName);
                double A0431 = double.Parse(A04.Tables[0].Rows[0]["A0431"].ToString());
                string A0425 = A04.Tables[0].Rows[0]["A0425"].ToString();
                DataSet b1107Set = OperationHelper.GetB1107(A0425, M0717);
                double b1107 = double.Parse(b1107Set.Tables[0].Rows[0]["b1107"].ToString());

                // The amount may exceed funds times the rate by at most 0.01. For example, A0431
                // 10000 and b1107 6.5 allow 65000. An amount of 65000.005 passes; 65000.02 is
                // refused.
                if ((M0718 - A0431 * b1107) > 0.01)
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("合同金额不能大于现有资金！", 3);
                    return;
                }

                // 判断自己是否填写完补差
                if (!this.M0741.Equals("1"))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "216", 50);
                    return;
                }

                CheckDoc anc1 = new CheckDoc();
                string[] newdoc = new string[3];
                newdoc = anc1.CheckDocM(this.selM0001, this.selM0002, "");
                if (!newdoc[0].Trim().Equals("0"))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "217", 50);
                    return;
                }

                CheckDocM02 anc2 = new CheckDocM02();
                string tstrReturn4 = anc2.CheckDocX(this.selM0001, this.selM0022);

                //判断配额是否可用
                if (tstrReturn4 == "1")
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X2", "104", 1);
                    return;
                }

                string[] xmlM01Ups = contractInfo.CalContrInfo(GetBytes1());

                this.xmlM01Up = xmlM01Ups[0];

                this.xmlM0018 = xmlM01Ups[1];

                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(xmlM0018);

                XmlNode root = xDoc.DocumentElement;
                XmlNode M00 = root.SelectSingleNode("M00");

                if (M00.SelectSingleNode("M0745").InnerText.Trim() == "")
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    SimMessageWeb.ShowSimMessageWebForm("X1", "220", 50);
                    return;
                }

                if (this.xmlM01Up.Equals(""))
                {
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }
            }
            // Only reached when every check for the state has passed. The state string becomes
            // flagEvent, so "2", "3" and "4" select the send, refuse and confirm branches of the
            // 34310 reply.
            sessionState = false;
            this.flagEvent = state;
            this.session.Start();
        }

        /// <summary>
        /// Checks the live page content with CheckDocM, shows the result text in the frame's "list"
        /// div and calls the page's showBall(). A result that contains an error type adds one to
        /// newM0016. The user is warned once the total exceeds twice A1411: with A1411 = 3, from
        /// the 7th error on.
        /// </summary>
        public void HeTongCheck_Click()
        {
            //问题合同修改保存
            DataSet ds1 = this.Pz_ope.LoadDoc(this.selM0001, this.selM0002);
            // A locked contract is not checked, which also keeps newM0016 from growing.
            if (ds1.Tables[0].Rows[0]["M0011"].ToString() != "")
            {
                int changedFlag = int.Parse(ds1.Tables[0].Rows[0]["M0011"].ToString());
                if (changedFlag == 0)
                {
                    MessageBox.Show("此合同已发送或确认，无法检查。");
                    return;
                }
            }
            //问题合同修改保存

            //xml序列化
            CheckDoc anc = new CheckDoc();
            string[] newdoc = new string[3];
            newdoc = anc.CheckDocM(this.selM0001, this.selM0002, GetBytes1());

            //解析出合同信息
            string tReturnInfo = newdoc[1];
            int Indexof;
            //检查合同，返回值匹配程度0~7
            Indexof = tReturnInfo.IndexOf("<type>error</type>");

            // The score from this check is sent with the next save unless checkDoc replaces it
            // first.
            scores = newdoc[2];

            PZ_Operation Pz_ope = new PZ_Operation();
            mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
            mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
            mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;
            mshtml.HTMLDivElement ele2 = (document2.getElementById("list") as mshtml.HTMLDivElement);
            ele2.innerText = tReturnInfo;

            //更改状态
            mshtml.IHTMLWindow2 window1 = document2.parentWindow as mshtml.IHTMLWindow2;
            window1.execScript("showBall()", "javascript");

            if (Indexof >= 0)
            {
                this.newM0016++;
            }
            int tsum = this.oldM0016 + this.newM0016;
            if (tsum > (int.Parse(this.A1411) * 2))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "221", 50);
            }
        }

        /// <summary>
        /// Calls the frame page's hideBall() to reverse the display that showBall() started in
        /// HeTongCheck_Click.
        /// </summary>
        public void HeTongCancelCheck_Click()
        {
            //获取window对象
            mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
            mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
            mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;
            mshtml.IHTMLWindow2 window1 = document2.parentWindow as mshtml.IHTMLWindow2;
            window1.execScript("hideBall()", "javascript");
        }

        //获取合同内容
        public byte[] GetBytes()
        {
            // Reads the contract XML from the frame's "source" island, after focusing the frame
            // window first. Vertical-tab characters are removed because XML 1.0 does not allow
            // them and LoadXml would reject them. The values kept from load are then refilled, and
            // the text is encoded as UTF-8.
            mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
            mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
            mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;

            document2.parentWindow.focus();

            mshtml.IHTMLElement ele = document2.getElementById("source") as mshtml.IHTMLElement;

            string strDocXml = ele.getAttribute("xml", 0) as string;

            strDocXml = strDocXml.Replace("\v", "");

            strDocXml = this.GetNewXmlM0740(strDocXml);

            byte[] getByte = System.Text.Encoding.UTF8.GetBytes(strDocXml);

            return getByte;
        }

        //获取合同内容ForTextOnly
        public byte[] GetBytessw()
        {
            // Same read as GetBytes but without the GetNewXmlM0740 refill, so ReturnFlag compares
            // what the page actually holds.
            mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
            mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
            mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;

            document2.parentWindow.focus();

            mshtml.IHTMLElement ele = document2.getElementById("source") as mshtml.IHTMLElement;

            string strDocXml = ele.getAttribute("xml", 0) as string;

            strDocXml = strDocXml.Replace("\v", "");

            byte[] getByte = System.Text.Encoding.UTF8.GetBytes(strDocXml);

            return getByte;
        }

        /// <summary>
        /// Every node is tested on a single parse of the incoming text, while each edit goes into
        /// xmlstring through GetDanJuNo. A field is restored from the value captured in GetXML only
        /// when the page returns it empty, and a field that was never captured stays "".
        /// </summary>
        public string GetNewXmlM0740(string xmlstring)
        {
            XmlDocument tDoc = new XmlDocument();
            tDoc.LoadXml(xmlstring);

            XmlNode tNode_Doc_RandNo = tDoc.SelectSingleNode("//ROOT/M00/M0740");
            if (tNode_Doc_RandNo != null && tNode_Doc_RandNo.InnerText.Trim() == "")
            {
                xmlstring = Pz_ope.GetDanJuNo(xmlstring, "M0740", this.M0740);
            }
            XmlNode tNode_Doc_RandNo1 = tDoc.SelectSingleNode("//ROOT/M00/M0730");
            if (tNode_Doc_RandNo1 != null && tNode_Doc_RandNo1.InnerText.Trim() == "")
            {
                xmlstring = Pz_ope.GetDanJuNo(xmlstring, "M0730", this.M0730);
            }
            XmlNode tNode_Doc_RandNo2= tDoc.SelectSingleNode("//ROOT/M00/M0731");
            if (tNode_Doc_RandNo2 != null && tNode_Doc_RandNo2.InnerText.Trim() == "")
            {
                xmlstring = Pz_ope.GetDanJuNo(xmlstring, "M0731", this.M0731);
            }
            XmlNode tNode_Doc_RandNo3 = tDoc.SelectSingleNode("//ROOT/M00/M0732");
            if (tNode_Doc_RandNo3 != null && tNode_Doc_RandNo3.InnerText.Trim() == "")
            {
                xmlstring = Pz_ope.GetDanJuNo(xmlstring, "M0732", this.M0732);
            }
            XmlNode tNode_Doc_RandNo4 = tDoc.SelectSingleNode("//ROOT/M00/M0733");
            if (tNode_Doc_RandNo4 != null && tNode_Doc_RandNo4.InnerText.Trim() == "")
            {
                xmlstring = Pz_ope.GetDanJuNo(xmlstring, "M0733", this.M0733);
            }

            // M0722 and M0723 always have their leading and trailing spaces trimmed when present,
            // empty or not.
            XmlNode tNode_Doc_1 = tDoc.SelectSingleNode("//ROOT/M00/M0722");
            //处理前台提交的request.Form["M0722"]头尾去空格
            if (tNode_Doc_1 != null)
            {
                xmlstring = Pz_ope.GetDanJuEndTrim(xmlstring, "M0722", tNode_Doc_1.InnerText);
            }
            XmlNode tNode_Doc_2 = tDoc.SelectSingleNode("//ROOT/M00/M0723");
            //处理前台提交的request.Form["M0723"]头尾去空格
            if (tNode_Doc_2 != null)
            {
                xmlstring = Pz_ope.GetDanJuEndTrim(xmlstring, "M0723", tNode_Doc_2.InnerText);
            }

            return xmlstring;
        }

        //获取合同内容
        public string GetBytes1()
        {
            // Same as GetBytes but returns the text rather than bytes. It is the form that
            // CheckDocM and CalContrInfo take.
            mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
            mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
            mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
            mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;

            document2.parentWindow.focus();

            mshtml.IHTMLElement ele = document2.getElementById("source") as mshtml.IHTMLElement;

            string strDocXml = ele.getAttribute("xml", 0) as string;

            strDocXml = strDocXml.Replace("\v", "");

            strDocXml = this.GetNewXmlM0740(strDocXml);

            return strDocXml;
        }

        private bool validateHeTong()
        {
            bool flag = false;
            // "" and "0" are refused with different message codes. Any other value, normally "1",
            // passes.
            if (this.selM0011.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "214", 50);
            }
            else if (this.selM0011.Equals("0"))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "213", 50);

            }
            else
            {
                flag = true;
            }
            return flag;
        }

        //检查合同
        public void checkDoc()
        {
            // Runs CheckDocM on the live content and keeps only the score. The result text and the
            // error count are used only by HeTongCheck_Click.
            CheckDoc anc1 = new CheckDoc();
            string[] newdoc = new string[3];
            newdoc = anc1.CheckDocM(this.selM0001, this.selM0002, GetBytes1());

            //解析出合同信息
            string tReturnInfo = newdoc[1];
            this.scores = newdoc[2];
        }

        /// <summary>
        /// 合同切换到其他页面
        /// </summary>
        public void ChangePage(string pageNum)
        {
            // Leaving without a prompt is allowed only when ReturnFlag reports no unsaved edits.
            // Otherwise the user must answer Yes.
            if (!this.ReturnFlag())
            {
                DialogResult dr = MessageBox.Show("单据尚未保存,确定切换页面吗？", "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    this.paraForm.ChangePage(pageNum);
                }
            }
            else
            {
                this.paraForm.ChangePage(pageNum);
            }
        }

        /// <summary>
        /// 判断合同是否动过。
        /// </summary>
        public bool ReturnFlag()
        {
            // true means no unsaved edits. Only editable, existing contracts are compared. Before
            // comparing, CRLF and LF both become CR and the text is trimmed, and a missing node
            // counts as "". For example, "a\r\nb " equals "a\nb". Any parse failure also returns
            // true.
            bool flag = true;
            if (this.selM0011 == "1" && this.selM0002 != "0")
            {
                try
                {
                    string strForm = System.Text.Encoding.UTF8.GetString(GetBytessw());
                    strForm = strForm.Replace("\v", "");
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.LoadXml(strForm.Trim());
                    XmlDocument docLoad = new XmlDocument();
                    string dl = this.Load_Xml.Replace("\v", "");
                    docLoad.LoadXml(dl.Trim());
                    // Covers header nodes M0701 to M0783; i = 701 gives "M0701".
                    for (int i = 701; i <= 783; i++)
                    {
                        string s = "M0" + i.ToString();
                        XmlNode t1 = xDoc.SelectSingleNode("//ROOT/M00/" + s + "");
                        XmlNode t2 = docLoad.SelectSingleNode("//ROOT/M00/" + s + "");
                        string f1 = "";
                        string f2 = "";
                        if (t1 != null)
                        {
                            f1 = t1.InnerText;
                        }
                        if (t2 != null)
                        {
                            f2 = t2.InnerText;
                        }
                        string q1 = f1.Replace("\r\n", "\r").Replace("\n", "\r").Trim();
                        string q2 = f2.Replace("\r\n", "\r").Replace("\n", "\r").Trim();
                        if (q1 != q2)
                        {
                            flag = false;
                            break;
                        }

                    }
                    if (flag == true)
                    {
                        // Only reached when every header node matched. It then compares line nodes
                        // M0801 to M0816 under M00/M08.
                        for (int i = 801; i <= 816; i++)
                        {
                            string s = "M0" + i.ToString();
                            XmlNode t1 = xDoc.SelectSingleNode("//ROOT/M00/M08/" + s + "");
                            XmlNode t2 = docLoad.SelectSingleNode("//ROOT/M00/M08/" + s + "");
                            string f1 = "";
                            string f2 = "";
                            if (t1 != null)
                            {
                                f1 = t1.InnerText;
                            }
                            if (t2 != null)
                            {
                                f2 = t2.InnerText;
                            }
                            string q1 = f1.Replace("\r\n", "\r").Replace("\n", "\r").Trim();
                            string q2 = f2.Replace("\r\n", "\r").Replace("\n", "\r").Trim();
                            if (q1 != q2)
                            {
                                flag = false;
                                break;
                            }

                        }
                    }

                }
                catch
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// 切换合同类型
        /// </summary>
        public void sell_click()
        {
            // Starts the stamp round trip: flagEvent "6" sends 33552 after login, and the 33540
            // reply calls SaveXML_GaiZhang.
            sessionState = false;
            this.flagEvent = "6";
            ControlWebBrowser(this.axWebBrowser1, false);
            this.session.Start();
        }

        /// <summary>
        /// Starts the same stamp round trip as sell_click; selM0107, not this method, decides what
        /// follows.
        /// </summary>
        public void buy_click()
        {
            sessionState = false;
            this.flagEvent = "6";
            ControlWebBrowser(this.axWebBrowser1, false);
            this.session.Start();
        }

        public void OpenDoc(string DocName)
        {
            // Opens the help document whose address DocUrlHelp builds from DocName.
            ApplicationManager.Instance.OpenLink(string.Format(ApplicationManager.Instance.CommonSettings.DocUrlHelp(DocName)));
        }

        //保存合同,保存修改过的删除的合同
        private void SaveXML_GaiZhang(string M0017, byte[] M0018)
        {
            //问题合同修改保存
            DataSet ds1 = Pz_ope.LoadDoc(this.selM0001, this.selM0002);
            // The stored flag is read again, so a contract locked on the server is not stamped. An
            // empty value skips the check.
            if (ds1.Tables[0].Rows[0]["M0011"].ToString() != "")
            {
                int changedFlag = int.Parse(ds1.Tables[0].Rows[0]["M0011"].ToString());
                if (changedFlag == 0)
                {
                    MessageBox.Show("此合同已发送或确认或拒绝，无法盖章。");
                    return;
                }
            }
            //问题合同修改保存

            string tReturnCode = "";
            // Only template "M07" inserts. For any other template tReturnCode stays "", and the
            // failure message is shown.
            if (A1402 == "M07")
            {
                tReturnCode = Pz_ope.InsertDoc_M07_GaiZhang(this.selM0001, this.selM0002, M0018, M0017);
            }

            if (tReturnCode == "0")
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "222", 99);

                mshtml.HTMLDocument document = (this.axWebBrowser1.Document) as mshtml.HTMLDocument;
                mshtml.IHTMLFrameBase2 ifb = (mshtml.DispHTMLDocument)document.getElementById("DanJu") as mshtml.IHTMLFrameBase2;
                mshtml.IHTMLWindow2 window2 = ifb.contentWindow as mshtml.IHTMLWindow2;
                mshtml.HTMLDocument document2 = window2.document as mshtml.HTMLDocument;
                mshtml.IHTMLWindow2 window1 = document2.parentWindow as mshtml.IHTMLWindow2;

                // The server's bytes become the new baseline, so the stamped content counts as
                // saved.
                this.Load_Xml = System.Text.Encoding.UTF8.GetString(M0018);

                // Runs the matching script in the frame and sets the local flag. Send (M0742) or
                // confirm (M0741) then passes without reloading the XML.
                if (this.selM0107 == "2")
                {
                    window1.execScript("sellOK_click();", "javascript");
                    this.M0742 = "1";
                }
                if (this.selM0107 == "1")
                {
                    window1.execScript("buyOK_click();", "javascript");
                    this.M0741 = "1";
                }
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "223", 51);
            }
        }

        #region ISwitchableControl 成员

        /// <summary>
        /// Switching to or from this control needs no work; the session opens only for a request.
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

/*
 * Hosts an HTML page in a web browser control where the current user fills in, saves and finally
 * completes a company registration, and sends each step to the server over a session. OnLoad
 * renders the user's A04 record, or a blank template when none exists, through an XSLT into the
 * page's "content" element. RegCompany (save) and RegComplete (finish) store the submitted XML in
 * regInfoXML and regInfoXMLdoc, set flagEvent to "2" or "3", clear sessionState, disable the
 * browser and start the session. Session_Started_Async then sends a RegCompanyinfo request, and
 * SessionMessageReceivedHandler, run on the UI thread, uses flagEvent to send the follow-up
 * request and handle its reply. The reply handlers set sessionState back to true before closing
 * the session, because a close while it is false exits the application.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.ComponentModel;

using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Admin;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.Logger;
using System.Data;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.Main;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.Admin
{
	/// <summary>
    /// RegCompanyinfoWebCtrl 的摘要说明。
	/// </summary>
    public class RegCompanyinfoWebCtrl : WebContainerForm
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Last XML passed to RegCompany or RegComplete (after RegComplete has inserted the team
        /// name); getXML hands it to the follow-up request.
        /// </summary>
        private string regInfoXML;
        private Sydelia.March.ISession session = null;
        /// <summary>
        /// Username and external user id read once in the constructor; fA0401 keys the A04 lookup
        /// and the UpdUserCompanyinfo request, and both are written into the blank template.
        /// </summary>
        private string fA0401 = "";
        private string fA0418 = "";
        /// <summary>
        /// Selects the follow-up request after RegCompanyinfo succeeds: "2" (set by RegCompany)
        /// sends UpdCompanyinfoAndZq, "3" (set by RegComplete) sends UpdUserCompanyinfo; the
        /// initial "0" matches neither, so nothing is sent.
        /// </summary>
        private string flagEvent = "0";
        /// <summary>
        /// Parsed form of regInfoXML, shared by RegCompany, RegComplete, CheckInfo and the
        /// save-reply handler.
        /// </summary>
        private XmlDocument regInfoXMLdoc = new XmlDocument();
        /// <summary>
        /// Set to 1 once RegCompany has started a save.
        /// </summary>
        public int formRet = 0;
        /// <summary>
        /// True while no request is in flight; Session_Closed_Async exits the application if the
        /// session closes while it is false.
        /// </summary>
        private bool sessionState = true;
        private string state = "";
        
        /// <summary>
        /// A single session is created here and its four events are wired once; RegCompany and
        /// RegComplete call Start on this same session object for each request.
        /// </summary>
        public RegCompanyinfoWebCtrl( string tState )
        {
            this.InitializeComponent();
            this.fA0401 = ApplicationManager.Instance.Account.Username;
            this.fA0418 = ApplicationManager.Instance.Account.ExternalUserId;
            this.state = tState;
            
            this.session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            this.session.Closed += new SessionEventHandler(this.Session_Closed_Async);
            this.session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught_Async);
            this.session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived_Async);
            this.session.Started += new SessionEventHandler(this.Session_Started_Async);

            InitializeWebControl(this, this.axWebBrowser1, "html-company-RegCompany.html");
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

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Sydelia.SimTradeV4.Client.Admin.RegCompanyinfoWebCtrl));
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
            this.axWebBrowser1.TabIndex = 0;
            this.axWebBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete);
            // 
            // RegCompanyinfoWebCtrl
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(924, 618);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegCompanyinfoWebCtrl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            String UILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            if( UILanguage == "Default" )
            {
                this.Text = "注册公司";            
            }
            else
            {
                this.Text = "Registered company";            
            }
            this.Load += new System.EventHandler(this.RegCompanyinfoWebCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region Binding

        /// <summary>
        /// Renders either the stored A04 record or the blank template; the blank one carries A0426
        /// "SL", which RegCompany and CheckInfo treat as no country chosen.
        /// </summary>
        public void OnLoad()
        {
            AdminLogic adminLogic = new AdminLogic();
            DataSet ds = adminLogic.GetA04OfUser(this.fA0401);
            XmlDocument xmlDoc = new XmlDocument();
            // ds.Tables[0] must exist; an empty table means the user has no company record yet.
            if ( ds.Tables[0].Rows.Count > 0 )
            {
                xmlDoc.LoadXml(ds.GetXml());    
            }
            else
            {
                xmlDoc.LoadXml(this.getXML1());
            }

            mshtml.HTMLDocument hd = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
            mshtml.IHTMLWindow2 win = hd.parentWindow;
            mshtml.IHTMLElement lst = hd.getElementById("content");
            // The XSLT output replaces the whole content element; the CountryName parameter is
            // passed as one "name,value" string, "CountryName," followed by the country value.
            lst.innerHTML = SimTradeV4.Client.Utility.XsltReader.TransformWithPage(xmlDoc.InnerXml,
                "html-company-RegCompany.xslt",
                new string[] { string.Format("CountryName,{0}", SimTradeV4.Client.OperationLogic.OperationHelper.CountryName) }
                );
            return;
        }
        /// <summary>
        /// Saves draft company info without running CheckInfo: the only requirement is a chosen
        /// country (A0426 other than "SL").
        /// </summary>
        public void RegCompany(string infoXML)
        {
            this.regInfoXML = infoXML;
            this.regInfoXMLdoc.LoadXml(this.regInfoXML);
            // Reads Root/A0426 by absolute path, so infoXML must have a Root element holding
            // A0426.
            string A0426 = this.regInfoXMLdoc.SelectSingleNode("Root/A0426").InnerText.ToString().Trim();
            if ( A0426 == "SL" )
            {
                SimMessageWeb.ShowSimMessageWebForm("X1","105", (int)RetMSGTimerInfoMation.TIME_XIAOSHI);
                return;
            }
            
            // sessionState is cleared before Start so a close during the exchange counts as a lost
            // connection, and flagEvent must be set before the RegCompanyinfo reply arrives.
            this.sessionState = false;
            this.flagEvent = "2";
            ControlWebBrowser(this.axWebBrowser1, false);
            this.session.Start();

            this.formRet = 1;      
        }  

        /// <summary>
        /// True when at least one character lies in U+4E00–U+9FA5; other characters may be mixed
        /// in, so a single Chinese character among Latin letters is enough.
        /// </summary>
        public bool HasChineseCharacter(string text)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(text, @"[\u4e00-\u9fa5]+"))      
                return true;      
            else      
                return false;
        }

        /// <summary>
        /// Returns true only when every character takes one byte in the system default ANSI code
        /// page, that is, the text has no double-byte characters: "Main St" gives 7 characters and
        /// 7 bytes, so true; a full-width letter adds a second byte, so false.
        /// </summary>
        public bool HasQuanJiao(string text)
        {
            int len1 = text.Length;
            int len2 = System.Text.Encoding.Default.GetByteCount(text);
            if (len1 == len2)      
                return true;      
            else      
                return false;
        }

        /// <summary>
        /// Validates regInfoXMLdoc field by field and returns the message of the first rule broken,
        /// or "" when all pass; RegComplete and the save-reply handler treat "" as valid.
        /// </summary>
        public string CheckInfo()
        {
            string ret = "";
            string A0426 = "";
            string A0407 = "";
            string A0438 = "";
            string A0408 = "";
            string A0439 = "";
            string A0405 = "";
            string A0406 = "";
            string A0409 = "";
            string A0410 = "";
            string A0413 = "";
            string A0414 = "";
            string A0417 = "";
            string A0423 = "";
            string A0424 = "";

            // Each field is found with //name anywhere in the document, and a missing element
            // (null node) is caught and read as ""; A0426 is the only value not trimmed.
            try
            {
                A0426 = regInfoXMLdoc.SelectSingleNode("//A0426").InnerText.ToString();
            }
            catch
            {
                A0426 = "";
            }

            try
            {
                A0407 = regInfoXMLdoc.SelectSingleNode("//A0407").InnerText.ToString().Trim();
            }
            catch
            {
                A0407 = "";
            }

            try
            {
                A0438 = regInfoXMLdoc.SelectSingleNode("//A0438").InnerText.ToString().Trim();
            }
            catch
            {
                A0438 = "";
            }

            try
            {
                A0408 = regInfoXMLdoc.SelectSingleNode("//A0408").InnerText.ToString().Trim();
            }
            catch
            {
                A0408 = "";
            }

            try
            {
                A0439 = regInfoXMLdoc.SelectSingleNode("//A0439").InnerText.ToString().Trim();
            }
            catch
            {
                A0439 = "";
            }

            try
            {
                A0405 = regInfoXMLdoc.SelectSingleNode("//A0405").InnerText.ToString().Trim();
            }
            catch
            {
                A0405 = "";
            }

            try
            {
                A0406 = regInfoXMLdoc.SelectSingleNode("//A0406").InnerText.ToString().Trim();
            }
            catch
            {
                A0406 = "";
            }

            try
            {
                A0409 = regInfoXMLdoc.SelectSingleNode("//A0409").InnerText.ToString().Trim();
            }
            catch
            {
                A0409 = "";
            }

            try
            {
                A0410 = regInfoXMLdoc.SelectSingleNode("//A0410").InnerText.ToString().Trim();
            }
            catch
            {
                A0410 = "";
            }

            try
            {
                A0413 = regInfoXMLdoc.SelectSingleNode("//A0413").InnerText.ToString().Trim();
            }
            catch
            {
                A0413 = "";
            }

            try
            {
                A0414 = regInfoXMLdoc.SelectSingleNode("//A0414").InnerText.ToString().Trim();
            }
            catch
            {
                A0414 = "";
            }

            try
            {
                A0417 = regInfoXMLdoc.SelectSingleNode("//A0417").InnerText.ToString().Trim();
            }
            catch
            {
                A0417 = "";
            }

            try
            {
                A0423 = regInfoXMLdoc.SelectSingleNode("//A0423").InnerText.ToString().Trim();
            }
            catch
            {
                A0423 = "";
            }

            try
            {
                A0424 = regInfoXMLdoc.SelectSingleNode("//A0424").InnerText.ToString().Trim();
            }
            catch
            {
                A0424 = "";
            }
            
            // Rules run in this fixed order, so the reported message is always the one for the
            // earliest failing field.
            if (A0426 == "SL" || A0426 == "")
            {
                ret = "请选择国家！";
                return ret;
            }
            // Length counts all characters, not only Chinese ones: a 10-character name containing
            // one Chinese character passes, a 41-character one fails.
            if( !HasChineseCharacter(A0407) || (A0407.Length<6||A0407.Length>40) )
            {
                ret = "公司全称（中）必须为6-40个汉字！";
                return ret;
            }
            if( !HasChineseCharacter(A0438) || (A0438.Length<4||A0438.Length>9) )
            {
                ret = "公司简称（中）必须为4-9个汉字！";
                return ret;
            }
            // English fields go through their checks in turn: no Chinese (via JudgeFunction), then
            // the length range, then, for the full name and address, no double-byte characters via
            // HasQuanJiao.
            if (JudgeFunction.StrAnalyserIsExistsChs(A0408))
            {
                ret = "公司全称（英）不能含有中文！";
                return ret;
            }
            else
            {
                if( A0408.Length<20 || A0408.Length>60)
                {
                    ret = "公司全称（英）必须为20-60个字母！";
                    return ret;
                }
                else
                {
                    if( !HasQuanJiao(A0408) )
                    {
                        ret = "公司全称（英）不能含有全角字符！";
                        return ret;
                    }
                }
            }
            if (JudgeFunction.StrAnalyserIsExistsChs(A0439))
            {
                ret = "公司简称（英）不能含有中文！";
                return ret;
            }
            else
            {
                if( A0439.Length<8 || A0439.Length>20)
                {
                    ret = "公司简称（英）必须为8-20个字母！";
                    return ret;
                }
            }
            if( !HasChineseCharacter(A0405) || (A0405.Length<2||A0405.Length>5) )
            {
                ret = "企业法人（中）必须为2-5个汉字！";
                return ret;
            }
            if (JudgeFunction.StrAnalyserIsExistsChs(A0406))
            {
                ret = "企业法人（英）不能含有中文！";
                return ret;
            }
            else
            {
                if( A0406.Length<3 || A0406.Length>20)
                {
                    ret = "企业法人（英）必须为3-20个字母！";
                    return ret;
                }
            }
            if( !HasChineseCharacter(A0409) || A0409.Length<5 || A0409.Length>60 )
            {
                ret = "地址（中）必须为5-60个汉字！";
                return ret;
            }
            if (JudgeFunction.StrAnalyserIsExistsChs(A0410))
            {
                ret = "地址（英）不能含有中文！";
                return ret;
            }
            else
            {
                if( A0410.Length<20 || A0410.Length>90)
                {
                    ret = "地址（英）必须为20-90个字母！";
                    return ret;
                }
                else
                {
                    if( !HasQuanJiao(A0410) )
                    {
                        ret = "地址（英）不能含有全角字符！";
                        return ret;
                    }
                }
            }   
            // Phone, fax and postcode only have length limits; any characters are accepted.
            if ( A0413.Length<5 || A0413.Length>20 )
            {
                ret = "电话必须为5-20个字符！";
                return ret;
            }
            if ( A0414.Length<5 || A0414.Length>20 )
            {
                ret = "传真必须为5-20个字符！";
                return ret;
            }
            if ( A0417.Length<4 || A0417.Length>10 )
            {
                ret = "邮编必须为5-10个字符！";
                return ret;
            }
            // The Chinese introduction needs at least 50 characters and one Chinese character;
            // there is no upper limit.
            if( !HasChineseCharacter(A0423) || A0423.Length<50 )
            {
                ret = "公司介绍（中）不能少于50个汉字！";
                return ret;
            }
            // The English introduction has no double-byte check, only no Chinese and at least 100
            // characters.
            if (JudgeFunction.StrAnalyserIsExistsChs(A0424))
            {
                ret = "公司介绍（英）不能含有中文！";
                return ret;
            }
            if( A0424.Length<100 )
            {
                ret = "公司介绍（英）不能少于100个字母！";
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Finishes registration: after the A0445 check and the user's confirmation, the data must
        /// pass CheckInfo before the final request is sent.
        /// </summary>
        public void RegComplete(string infoXML)
        {
            this.regInfoXML = infoXML;
            this.regInfoXMLdoc.LoadXml(this.regInfoXML);
            // Writes the team name into Root/A0412 inside a CDATA section so characters such as &
            // or < in it are kept as text; the element must already exist in infoXML.
            this.regInfoXMLdoc.SelectSingleNode("Root/A0412").InnerXml = string.Format("<![CDATA[{0}]]>", OperationHelper.TeamName);
            // regInfoXML is rebuilt from the document so getXML sends the version that contains
            // the team name.
            this.regInfoXML = this.regInfoXMLdoc.InnerXml;
            
            // Account.A0445 equal to 1 stops here with message 106, before any dialog or
            // validation.
            if (ApplicationManager.Instance.Account.A0445 == 1)
            {
                //出现完成注册提示信息     微调
                SimMessageWeb.ShowSimMessageWebForm("X1","106", (int)RetMSGTimerInfoMation.TIME_XIAOSHI);
                return;
            }
            // The full System.Windows.Forms name is needed because this class's own MessageBox
            // method would otherwise be found first.
            DialogResult dRet = System.Windows.Forms.MessageBox.Show(
                "完成注册后就不能修改了，确定要完成注册吗？", 
                "提示", 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question);
            if ( dRet != DialogResult.Yes )
                return;

            // Validation runs only after the user confirms, against regInfoXMLdoc as updated
            // above.
            string checkRet = CheckInfo();
            if ( checkRet != "" )
            {
                SimMessageWeb.ShowSimMessageWebForm(checkRet, (int)RetMSGTimerInfoMation.TIME_SELF);
                return;
            }

            this.sessionState = false;
            this.flagEvent = "3";
            ControlWebBrowser(this.axWebBrowser1, false);
            this.session.Start();

        }

        /// <summary>
        /// Opens the picture editor only for users who already have an A04 row; afterwards A04 and
        /// M01 are synced, and the page is refreshed only if that sync returns true.
        /// </summary>
        public void Img_Click()
        {
            AdminLogic adminLogic = new AdminLogic();
            DataSet ds = adminLogic.GetA04OfUser(this.fA0401);
            if ( ds.Tables[0].Rows.Count == 0 )
            {
                SimMessageWeb.ShowSimMessageWebForm("X1","107", (int)RetMSGTimerInfoMation.TIME_XIAOSHI);
                return;
            }

            ModifyFace mf = new ModifyFace();
            mf.ShowDialog();
            SyncTablesHelper helper = new SyncTablesHelper();
            string[] tableNames = new string[] { "A04", "M01" };
            if (helper.Sync(tableNames))
            {
                {
                    object o = null;
                    axWebBrowser1.Refresh2(ref o);
                }
            }
        }

        public void MessageBox(string info)
        {
            SimMessageWeb.ShowSimMessageWebForm(
                    info,
                    (int)RetMSGTimerInfoMation.TIME_SELF
                    );
            return;
        }

        public void Exit()
        {
            this.Close();
        }

        #endregion
        
        #region Event Handlers

        private void RegCompanyinfoWebCtrl_Load(object sender, System.EventArgs e)
        {
            
        }
        
        #region Private methods ..............

        /// <summary>
        /// Returns the XML last stored by RegCompany or RegComplete; null until one of them has
        /// run.
        /// </summary>
        private string getXML()
        {
            return this.regInfoXML;
        }

        /// <summary>
        /// Builds a one-row NewDataSet/A04 document with empty fields so OnLoad can run a user with
        /// no record through the same XSLT; only A0401, A0418, the "SL" country placeholder and the
        /// default picture A0415 are filled.
        /// </summary>
        private string getXML1()
        {
            // The default picture path is UserUrl followed by /photo/01.gif.
            String fA0415 = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/" ;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();		
			sb.Append("<NewDataSet><A04>");
            sb.Append("<A0401>" + this.fA0401 + "</A0401>");
            sb.Append("<A0402></A0402>");
            sb.Append("<A0426>SL</A0426>");
            sb.Append("<A0425></A0425>");
            sb.Append("<A0403></A0403>");
            sb.Append("<A0404></A0404>");
            sb.Append("<A0405></A0405>");
            sb.Append("<A0406></A0406>");
            sb.Append("<A0428></A0428>");
            sb.Append("<A0407></A0407>");
            sb.Append("<A0408></A0408>");
            sb.Append("<A0438></A0438>");
            sb.Append("<A0439></A0439>");
            sb.Append("<A0409></A0409>");
            sb.Append("<A0410></A0410>");
            sb.Append("<A0411></A0411>");
            sb.Append("<A0412></A0412>");
            sb.Append("<A0413></A0413>");
            sb.Append("<A0414></A0414>");
            sb.Append("<A0415>" + fA0415 + "01.gif</A0415>");
            sb.Append("<A0417></A0417>");
            sb.Append("<A0418>" + fA0418 + "</A0418>");
            sb.Append("<A0419></A0419>");
            sb.Append("<A0421></A0421>");
            sb.Append("<A0422></A0422>");
            sb.Append("<A0423></A0423>");
            sb.Append("<A0424></A0424>");
            sb.Append("<A0416></A0416>");
            sb.Append("<A0427></A0427>");
            sb.Append("<A0429></A0429>");
            sb.Append("<A0430></A0430>");
            sb.Append("<A0431></A0431>");
            sb.Append("<A0432></A0432>");
            sb.Append("<A0433></A0433>");
            sb.Append("<A0434></A0434>");		
            sb.Append("<A0435></A0435>");		
            sb.Append("<A0436></A0436>");		
            sb.Append("<A0437></A0437>");		
            sb.Append("<A0440></A0440>");		
            sb.Append("<A0441></A0441>");		
            sb.Append("<A0442></A0442>");		
            sb.Append("<A0443></A0443>");		
            sb.Append("<A0444></A0444>");		
            sb.Append("<A0445></A0445>");		
            sb.Append("</A04></NewDataSet>");
            return sb.ToString();

        }

        #endregion

        #region Sessions

        /// <summary>
        /// Runs once the session connects and sends RegCompanyinfo with the account's username and
        /// password; its reply in SessionMessageReceivedHandler triggers the follow-up request
        /// chosen by flagEvent. A send failure exits the application.
        /// </summary>
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage message = new CommonMessage((int)OperationCodes.RegCompanyinfo);
                message.String0 = ApplicationManager.Instance.Account.Username;
                message.String1 = ApplicationManager.Instance.Account.Password;
                e.Session.Send(message);
            }
            catch ( Exception cause )
            {
                ApplicationManager.Instance.Exit(cause);
            }
        }

        /// <summary>
        /// A close while sessionState is false means a request was still pending, so it is treated
        /// as a failed connection and the application exits; the reply handlers set sessionState to
        /// true before their own Close.
        /// </summary>
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            try
            {
                if ( !this.sessionState )
                {
                    Exception cause = new Exception("连接失败!1");
                    ApplicationManager.Instance.Exit(cause);
                }

            }
            catch ( Exception cause )
            {
                ApplicationManager.Instance.Exit(cause);
            }
        }

        /// <summary>
        /// Any exception raised by the session exits the application.
        /// </summary>
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        private delegate void SessionMessageReceivedDelegate( SessionEventArgs e );
        /// <summary>
        /// Runs on the UI thread via Session_MessageReceived_Async and drives the second half of
        /// each exchange; message ids not listed here are ignored.
        /// </summary>
        private void SessionMessageReceivedHandler( SessionEventArgs e )
        {
            CommonMessage message = e.Message as CommonMessage;
            string infoXML = getXML();
            switch( message.Id )
            {
                case (int)OperationCodes.RegCompanyinfoReturn :
                {
                    // Int0 of 0 means the first request succeeded; any other value, or a flagEvent
                    // other than "2" or "3", sends nothing further.
                    if( message.Int0 == 0 )
                    {
                        switch( this.flagEvent )
                        {
                            case "2":
                            {
                                CommonMessage newinfoMessage = new CommonMessage((int)OperationCodes.UpdCompanyinfoAndZq);
                                newinfoMessage.String0 = infoXML;
                                this.session.Send(newinfoMessage);
                                return;
                            }
                            case "3":
                            {
                                CommonMessage newuserUIDMessage = new CommonMessage((int)OperationCodes.UpdUserCompanyinfo);
                                newuserUIDMessage.String0 = this.fA0401;
                                newuserUIDMessage.String1 = infoXML;
                                this.session.Send(newuserUIDMessage);
                                return;
                            }
                        }
                    }
                    return;
                }
                case (int)OperationCodes.UpdCompanyinfoAndZqReturn :
                {
                    // String1 carries the result: "0" (after trimming) for success, otherwise the
                    // text that is shown to the user.
                    string ifSucceed = message.String1.Trim();
                    string reginfoXML = message.String0;
                    if ( ifSucceed.Equals("0") )
                    {
                        try
                        {
                            // If Root/A0401 is absent this lookup throws and the catch below shows
                            // message 109.
                            string A0401 = this.regInfoXMLdoc.SelectSingleNode("Root/A0401").InnerText.ToString().Trim();
                            SyncTablesHelper helper = new SyncTablesHelper();
                            string[] tableNames = new string[] { "A04" };

                            if (helper.Sync(tableNames))
                            {
                                // A save does not require valid data: when CheckInfo fails, the
                                // success text is followed by two line breaks and the first
                                // validation message, for example 公司全称（中）必须为6-40个汉字！.
                                string checkRet = CheckInfo();
                                if ( checkRet != "" )
                                {
                                    string info = String.Format("{0}{1}{2}{3}", "保存成功！", "\r\n", "\r\n", checkRet);
                                    SimMessageWeb.ShowSimMessageWebForm(info, (int)RetMSGTimerInfoMation.TIME_LONG);
                                }
                                else
                                {
                                    //出现保存成功提示信息    微调
                                    SimMessageWeb.ShowSimMessageWebForm("X1","108", (int)RetMSGTimerInfoMation.TIME_LONG);
                                }
                                // sessionState goes back to true before Close so
                                // Session_Closed_Async does not treat the close as a failure, and
                                // the browser is re-enabled for further edits.
                                this.sessionState = true;
                                this.session.Close();
                                ControlWebBrowser(this.axWebBrowser1, true);
                            }
                        }
                        catch
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1","109", (int)RetMSGTimerInfoMation.TIME_XIAOSHI);
                            this.sessionState = true;
                            this.session.Close();
                            ControlWebBrowser(this.axWebBrowser1, true);
                        } 
                    }
                    else
                    {
                        SimMessageWeb.ShowSimMessageWebForm(
                            ifSucceed,
                            (int)RetMSGTimerInfoMation.TIME_MANUAL
                            );
                        this.sessionState = true;
                        this.session.Close();
                        ControlWebBrowser(this.axWebBrowser1, true);   
                    }
                    return;
                }
                case (int)OperationCodes.UpdUserCompanyinfoReturn :
                {
                    // Unlike the save reply, String1 is compared here without trimming.
                    string ifSucceed = message.String1;
                    string infoRet = message.String0;
                    if ( ifSucceed == "0" )
                    {
                        SyncTablesHelper helper = new SyncTablesHelper();
                        string[] tableNames = new string[] { "A04", "A08" };

                        // On success A04 and A08 are synced and, if that returns true, the form
                        // closes itself.
                        if (helper.Sync(tableNames))
                        {
                            {
                                this.sessionState = true;
                                this.session.Close();
                                ControlWebBrowser(this.axWebBrowser1, true);
                                this.Close();
                            }
                        }
                    }
                    else
                    {
                        SimMessageWeb.ShowSimMessageWebForm(
                            ifSucceed,
                            (int)RetMSGTimerInfoMation.TIME_MANUAL
                            );
                        this.sessionState = true;
                        this.session.Close();
                        ControlWebBrowser(this.axWebBrowser1, true);
                    }
                    return;
                }
                // sessionState is reset here, so the Close below is not treated as a lost
                // connection.
                case (int)OperationCodes.Failure :
                {
                    // Shows the trimmed String1 text carried by the failure message.
                    SimMessageWeb.ShowSimMessageWebForm(
                        message.String1.Trim(), 
                        (int)RetMSGTimerInfoMation.TIME_MANUAL
                        );   
                    this.sessionState = true;
                    this.session.Close();
                    ControlWebBrowser(this.axWebBrowser1, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Session events are moved onto the form's UI thread with BeginInvoke, which queues
        /// SessionMessageReceivedHandler and returns without waiting, so the handler can touch the
        /// browser and close the form.
        /// </summary>
        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            SessionMessageReceivedDelegate d = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
            this.BeginInvoke(d, new object[] { e });
        }
        #endregion 

        #region WebBrower callback functions
        private void axWebBrowser1_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
           
        }
        #endregion

        #endregion
    }
}

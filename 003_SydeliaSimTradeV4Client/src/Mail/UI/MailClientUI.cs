/*
 * Hosts a browser page that shows and edits the mails of one business, identified by the operation
 * number given to the constructor. Mail lists and single mails come from MailManager as XML, are
 * reshaped with XmlDocument, and are turned into HTML by XSLT inside named page elements. The
 * public methods, which the comments tie to clicks in the page, check the input, build a
 * CommonMessage into tempMessage, disable the browser and open a session through SessionHelper.
 * Session replies arrive off the UI thread and are re-posted with BeginInvoke. The reply handler
 * stops the session, syncs local tables, redraws the list and enables the browser again. A
 * SyncDatabase subscription, made in the constructor and removed when the handle is destroyed,
 * redraws the list whenever table C02 is synced after the first load.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using mshtml;
using System.Web;

using Sydelia.SimTradeV4.Client.Mail.Logic;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.Mail.Logic.Manager;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.CheckDocFolder;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using System.Text.RegularExpressions;

namespace Sydelia.SimTradeV4.Client.Mail.UI
{
    // 邮箱类型
    enum MailState
    {
        /// <summary>
        /// The reply handler reopens a mail after a Save or a Send. DeleteMail sets Normal, so its
        /// success reply only redraws the list.
        /// </summary>
        Send = 0, // 发送邮件
        Save = 1, // 保存邮件
        Normal = 2, // 普通状态
    }

    /// <summary>
    /// Activate and Deactivate come from ISwitchableControl. The Session_* handlers come from
    /// ISessionUser and receive events once SessionHelper.Start(this) opens a session.
    /// </summary>
    public class MailClientUI : WebContainerControl, ISwitchableControl, ISessionUser
    {
        /// <summary>
        /// Fills the whole control. Every XSLT result, script call and input write in this class
        /// goes through this browser's document.
        /// </summary>
        private AxSHDocVw.AxWebBrowser axWebBrowser;

        #region 构造函数和初始化控件
        public MailClientUI(int operationNo)
        {
            // Stored before anything else because every mail query uses it, and every outgoing
            // mail sends it as C0203.
            m_operationNo = operationNo;

            InitializeComponent();

            this.HandleDestroyed += new EventHandler(this.MailClientUI_HandleDestroyed);

            // The singleton holds this handler, and with it the control, until
            // MailClientUI_HandleDestroyed removes the subscription.
            SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(SyncDatabase_SyncResultEvent);
        }

        /* 清理所有正在使用的资源。
         * 
         */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MailClientUI));
            this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser
            // 
            this.axWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser.Enabled = true;
            this.axWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
            this.axWebBrowser.Size = new System.Drawing.Size(512, 368);
            this.axWebBrowser.TabIndex = 0;
            // 
            // MailClientUI
            // 
            this.Controls.Add(this.axWebBrowser);
            this.Name = "MailClientUI";
            this.Size = new System.Drawing.Size(512, 368);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region ISwitchableControl Members

        /// <summary>
        /// Nothing happens unless MailManager.Instance.SyncMessageListTable returns true; otherwise
        /// the page stays as it was.
        /// </summary>
        public void Activate()
        {
            // 同步邮件列表
            if (MailManager.Instance.SyncMessageListTable())
            {
                // 第二次初始化此Form中的控件时执行
                if (this.bLoad)
                {
                    // OnLoad sets bLoad, so after the first load the data is refreshed without
                    // loading the HTML page again.
                    OnLoad();
                }
                // 初始化此Form中的控件
                else if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Normal)
                {
                    // The page depends on IsMatch: Normal gets the plain page and any other value
                    // gets the -GS page.
                    InitializeWebControl(this, axWebBrowser, "html-company-sms.html");
                }
                else
                {
                    InitializeWebControl(this, axWebBrowser, "html-company-sms-GS.html");
                }
            }
        }

        public void Deactivate()
        {
        }

        #endregion

        #region UI updating

        /// <summary>
        /// Replaces the innerHTML of the element whose id is uiContainer with xmlData transformed
        /// by xsltName, and passes the help page URL as the mailHelpUrl parameter. Any failure,
        /// such as a missing element or a bad transform, is logged and swallowed, so callers see no
        /// exception and the element keeps its old content.
        /// </summary>
        private void UpdateHtmlUI(string uiContainer, string xmlData, string xsltName)
        {
            try
            {
                IHTMLElement div = WebPageProcessor.GetHTMLElement(this.axWebBrowser, uiContainer);

                div.innerHTML = XsltReader.TransformWithPage(xmlData, xsltName, new string[1] { string.Format("mailHelpUrl,{0}/{1}", ApplicationManager.Instance.CommonSettings.HelpUrl, "贸易函电范本.html") });
            }
            catch (Exception x)
            {
                LogManager.Instance.Write(LogLevel.Error, "开发者甲", 0, "UpdateHtmlUI", x);
            }

        }

        /// <summary>
        /// Chooses the list XSLT for the box and renders into the maillist element, which is
        /// separate from the msglist element filled by the parameterless overload.
        /// </summary>
        private void UpdateMailList(DirectoryType type)
        {
            string xsltName = "";
            switch (type)
            {
                case DirectoryType.ReceiveBox:
                    xsltName += "html-mail-inBoxMailList.xslt";
                    break;
                case DirectoryType.DraftBox:
                    xsltName += "html-mail-draftBoxMailList.xslt";
                    break;
                case DirectoryType.SentBox:
                    xsltName += "html-mail-sentBoxMailList.xslt";
                    break;
                default:
                    // Thrown before any query runs, so a type without a case, such as
                    // DirectoryType.All, leaves the page untouched.
                    throw new Exception("DirectoryType为非法类型。");
            }

            // GetMails sits outside the try, so a query failure propagates to the caller.
            string mailsXml = MailManager.Instance.GetMails(ApplicationManager.Instance.Account.Username, this.m_operationNo, type);
            try
            {
                UpdateHtmlUI("maillist", mailsXml, xsltName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        #endregion UI updating

        #region public start

        // 条目点击后，更换邮件列表内容
        public void UpdateMailListView(int dirId)
        {
            // An id that matches none of the three handled members ends in the exception thrown by
            // UpdateMailList(DirectoryType).
            this.m_curDirType = (DirectoryType)dirId;
            UpdateMailList(this.m_curDirType);
        }

        // 加载邮箱首页并显示最后一封邮件
        public void OnLoad()
        {
            // Set first, so later Activate calls and C02 sync events treat the page as loaded even
            // if a later step here throws.
            bLoad = true;
            string username = ApplicationManager.Instance.Account.Username;
            // Only the first row of the A04 result is read. Its three values are kept in fields
            // and copied into the page in Match mode.
            DataSet a04Set = OperationHelper.GetA04(username);
            A0406 = a04Set.Tables[0].Rows[0]["A0406"].ToString();
            A0408 = a04Set.Tables[0].Rows[0]["A0408"].ToString();
            A0410 = a04Set.Tables[0].Rows[0]["A0410"].ToString();

            // The content skeleton is drawn from an empty root first, then the list, then the
            // first mail in it.
            UpdateHtmlUI("content", "<Root />", "html-company-sms.xslt");

            // UpdateMailList returns the XML it rendered, so the first mail is picked from the
            // same data that is shown.
            DisplayFirstMail(UpdateMailList());

            if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Match)
            {
                // In Match mode the A04 values and the XML of the product data set are written
                // into page inputs by id. A missing element makes the cast or the assignment
                // throw.
                mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser.Document;
                HTMLInputElement inputA0406 = (HTMLInputElement)doc.getElementById("A0406");
                inputA0406.value = A0406;
                HTMLInputElement inputA0408 = (HTMLInputElement)doc.getElementById("A0408");
                inputA0408.value = A0408;
                HTMLInputElement inputA0410 = (HTMLInputElement)doc.getElementById("A0410");
                inputA0410.value = A0410;


                HTMLInputElement productXmlinput = (HTMLInputElement)doc.getElementById("ProductXml");
                PublicFunction pf = new PublicFunction();
                DataSet product = pf.GetProductInfo();
                string productXmlstr = product.GetXml();
                productXmlinput.value = productXmlstr;
            }
        }

        // 页签的点击动作
        public void ChangePage(string pageNum)
        {
            ((BusinessManagerWeb)(this.ParentForm)).ChangePage(pageNum);
        }

        // 删除邮件列表中的项
        public void DeleteMail(string c0202)
        {
            // A null id shows message 240 and sends nothing.
            if (c0202 == null)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "240", 50);
                return;
            }

            // The delete request is message 33299 and carries the username, the mail id and the
            // operation number. It is sent only after the session's 34310 reply arrives.
            this.curMailState = MailState.Normal;
            this.tempMessage = new CommonMessage(33299);
            this.tempMessage.String0 = ApplicationManager.Instance.Account.Username;
            this.tempMessage.String1 = c0202;
            this.tempMessage.String2 = this.m_operationNo.ToString();

            // Opens the session. Session_Started and the 34310 branch of
            // Session_MessageReceivedHandler do the actual sending.
            SessionHelper.Start(this);
        }

        // 不同的按钮点击，更换邮件列表下部的内容
        // index=1,点击邮件列表。index=2，点击撰写新邮件的“清空”重写按钮。index=3，点击“修改”按钮。
        // c0202代表所点击的邮件ID，原样返回。
        public void ChangeTabPage(string index, string c0202)
        {
            string xslt = "";
            string c0213 = "";
            // Both the XSLT and the default C0213 text depend on IsMatch; only Normal mode puts
            // the reminder text into a new mail.
            if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Normal)
            {
                xslt = "html-company-sms-editmessage.xslt";
                c0213 = "注意：\r\n请依外贸业务函电规范认真撰写，此部分内容极大影响您的业务能力得分。";
            }
            else
            {
                xslt = "html-company-sms-editmessage-GS.xslt";
                c0213 = "";
            }



            // Remembered as the mail being shown or edited. CheckAction turns an empty value into
            // "0", and getXML sends it as C0202.
            this.saveC0202 = c0202;

            switch (index)
            {
                case "1": // 点击列表
                    DetailMail(c0202);
                    break;
                case "2": // 撰写新邮件
                    // A new mail gets only its id and the default C0213 text, so every other field
                    // of the edit form starts empty.
                    UpdateHtmlUI("readmsg", string.Format("<root><Table><C0202>{0}</C0202><C0213>{1}</C0213></Table></root>", c0202, c0213), xslt);
                    break;
                case "3": // 点击修改按钮
                    // int.Parse throws on a null or non-numeric id. When called from
                    // DisplayFirstMail, that exception lands in its catch and a blank form is
                    // shown.
                    string concat = MailManager.Instance.GetMail(ApplicationManager.Instance.Account.Username, int.Parse(c0202));
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(concat);
                    string c0217 = xmldoc.DocumentElement.SelectSingleNode("//Table/C0217").InnerText;
                    string c0216 = xmldoc.DocumentElement.SelectSingleNode("//Table/C0216").InnerText;
                    string c0213temp = xmldoc.DocumentElement.SelectSingleNode("//Table/C0213").InnerText;

                    // In Match mode three elements are appended to the mail's Table: mailtitle
                    // copies C0212, mailtext is C0213 converted by MailTextXMLToStr with type
                    // C0216, and isSelectReady is 1.
                    if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Match)
                    {
                        XmlNode tableNode = xmldoc.DocumentElement.SelectSingleNode("//Table");
                        XmlElement mailtitel = xmldoc.CreateElement("mailtitle");
                        XmlElement mailtext = xmldoc.CreateElement("mailtext");

                        XmlElement isSelectReady = xmldoc.CreateElement("isSelectReady");
                        tableNode.AppendChild(mailtitel);
                        tableNode.AppendChild(mailtext);
                        tableNode.AppendChild(isSelectReady);

                        xmldoc.DocumentElement.SelectSingleNode("//Table/isSelectReady").InnerText = "1";
                        xmldoc.DocumentElement.SelectSingleNode("//Table/mailtitle").InnerText = xmldoc.DocumentElement.SelectSingleNode("//Table/C0212").InnerText;
                        xmldoc.DocumentElement.SelectSingleNode("//Table/mailtext").InnerText = MailManager.Instance.MailTextXMLToStr(c0213temp, c0216);
                    }
                    UpdateHtmlUI("readmsg", xmldoc.InnerXml, xslt);

                    // Single quotes are escaped so the values stay inside the JavaScript string
                    // literals; for example, a value it's becomes it\'s.
                    WebPageProcessor.ExecScript(this.axWebBrowser, "configSelect('" + c0216.Replace("'", "\\'") + "','" + c0217.Replace("'", "\\'") + "')");

                    break;
                default:
                    break;
            }

            // Runs for every index, including unknown ones that fall through the switch.
            WebPageProcessor.ExecScript(this.axWebBrowser, "replaceAllSelectControls()");
        }

        /// <summary>
        /// Shows one mail read-only. It loads the mail by id, replaces coded fields with display
        /// text, renders the result into readmsg, and marks the mail read when C0215 is 0.
        /// </summary>
        private void DetailMail(string c0202)
        {
            string concat1 = MailManager.Instance.GetMail(ApplicationManager.Instance.Account.Username, int.Parse(c0202));

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(concat1);
            string c0216 = xmldoc.DocumentElement.SelectSingleNode("//Table/C0216").InnerText;
            string c0213 = xmldoc.DocumentElement.SelectSingleNode("//Table/C0213").InnerText;

            if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Match)
            {
                // In Match mode C0213 is converted with MailTextXMLToStr before display, using the
                // raw C0216 code read above.
                xmldoc.DocumentElement.SelectSingleNode("//Table/C0213").InnerText = MailManager.Instance.MailTextXMLToStr(c0213, c0216);
            }

            // Read before any relabelling, so the unread test below uses the stored value.
            string c0215 = xmldoc.DocumentElement.SelectSingleNode("//Table/C0215").InnerText;
            try
            {
                // Priority codes 0, 1 and 2 become 高, 普通 and 低, and any other value is kept as is.
                // If the mail has no C0217 element, SelectSingleNode returns null, the resulting
                // exception is caught, and a C0217 of 高 is appended instead.
                string temp = xmldoc.DocumentElement.SelectSingleNode("//Table/C0217").InnerText;
                switch (temp)
                {
                    case "0":
                        temp = "高";
                        break;
                    case "1":
                        temp = "普通";
                        break;
                    case "2":
                        temp = "低";
                        break;
                }
                xmldoc.DocumentElement.SelectSingleNode("//Table/C0217").InnerText = temp;
            }
            catch
            {
                XmlNode xmlnode = xmldoc.CreateNode(XmlNodeType.Element, "C0217", "");
                xmlnode.InnerText = "高";
                xmldoc.DocumentElement.SelectSingleNode("//Table").AppendChild(xmlnode);
            }

            // Maps the business type code to its label; for example, 1803 becomes 银行开证. A code
            // with no case, such as 7, is shown as the number.
            switch (c0216)// 业务往来类型
            {
                case "0":
                    c0216 = "建立新业务";
                    break;
                case "1":
                    c0216 = "询盘";
                    break;
                case "2":
                    c0216 = "发盘";
                    break;
                case "3":
                    c0216 = "还盘";
                    break;
                case "4":
                    c0216 = "接受";
                    break;
                case "5":
                    c0216 = "拒绝合同";
                    break;
                case "6":
                    c0216 = "确认合同";
                    break;
                case "26":
                    c0216 = "通知装运";
                    break;
                case "50":
                    c0216 = "指定运输公司";
                    break;
                case "1801":
                    c0216 = "银行发放贷款";
                    break;
                case "1802":
                    c0216 = "银行拒绝开证";
                    break;
                case "1803":
                    c0216 = "银行开证";
                    break;
                case "1804":
                    c0216 = "银行通知信用证";
                    break;
                case "1805":
                    c0216 = "租船完成";
                    break;
                case "1806":
                    c0216 = "报检完成";
                    break;
                case "1807":
                    c0216 = "办理完成";
                    break;
                case "1808":
                    c0216 = "国际收支网上申报完成";
                    break;
                case "1809":
                    c0216 = "航空公司出具运单";
                    break;
                case "1810":
                    c0216 = "通关放行";
                    break;
                case "1811":
                    c0216 = "返回通关单";
                    break;
                case "1812":
                    c0216 = "运输公司通知出口商出运";
                    break;
                case "1813":
                    c0216 = "到货通知";
                    break;
                case "1814":
                    c0216 = "通知赎单";
                    break;
                case "1815":
                    c0216 = "通知入账";
                    break;
                case "1817":
                    c0216 = "进口报关完成";
                    break;
                case "1818":
                    c0216 = "进口报关退税单据返回";
                    break;
                case "1819":
                    c0216 = "出口商发送合同";
                    break;
                case "1820":
                    c0216 = "进口商确认合同";
                    break;
                case "1821":
                    c0216 = "进口商拒绝合同";
                    break;
                case "1822":
                    c0216 = "出口退税完成";
                    break;
                case "1823":
                    c0216 = "出口退税发放";
                    break;
                case "1824":
                    c0216 = "DHL到达";
                    break;
                case "1825":
                    c0216 = "进口通关完成";
                    break;
                case "1826":
                    c0216 = "发票已签发";
                    break;
                case "1828":
                    c0216 = "索赔完成";
                    break;
                case "99":
                    c0216 = "其它";
                    break;

            }
            xmldoc.DocumentElement.SelectSingleNode("//Table/C0216").InnerText = c0216;

            UpdateHtmlUI("readmsg", xmldoc.InnerXml, "html-company-sms-message.xslt");
            if (c0215.Equals("0")) // C0215为0表示未读
            {
                // The handler removes itself on its first call, so each opened unread mail adds
                // one subscription that lasts until ReadMessage completes.
                MailManager.Instance.ReadMessageComplete += new ReadmessageDelegate(MailManager_ReadMessageComplete);
                MailManager.Instance.ReadMessage(c0202);
            }
        }
        #endregion public end

        #region Event listening

        /// <summary>
        /// ValidateAccount receives the id of tempMessage, so DeleteMail, Save or Send must set
        /// tempMessage before SessionHelper.Start.
        /// </summary>
        public void Session_Started(object sender, SessionEventArgs e)
        {
            SessionHelper.ValidateAccount(
                e.Session,
                ref this.hasPendingOperation,
                this.tempMessage.Id);
        }

        delegate void Session_MessageReceivedDelegae(object sender, SessionEventArgs e);

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. Any exception goes to
        /// SessionHelper.ProcessException, including the one raised when a reply is not a
        /// CommonMessage and msg is null.
        /// </summary>
        private void Session_MessageReceivedHandler(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage msg = e.Message as CommonMessage;

                switch (msg.Id)
                {
                    // Both reply ids clear hasPendingOperation before the session is stopped, so
                    // Session_Closed does not report this close as a lost connection.
                    case 33296:
                    case 33298:
                        this.hasPendingOperation = false;
                        SessionHelper.Stop(e.Session);

                        // String1 of a 33296/33298 reply is the mail id on success, or a code of
                        // 0, -1 or -2 on failure; on success it overwrites saveC0202, so a later
                        // Save edits the stored mail instead of creating a new one.
                        // delete的时候不用处理content

                        switch (msg.String1)
                        {
                            case "0":
                                SimMessageWeb.ShowSimMessageWebForm("发送邮件失败，请重新发送！", 1);
                                break;
                            case "-1":
                                SimMessageWeb.ShowSimMessageWebForm("X1", "242", 50);
                                break;
                            case "-2":
                                SimMessageWeb.ShowSimMessageWebForm("业务笔数已达上限，无法建立新业务和发送邮件！", 1);
                                break;
                            default:
                                this.saveC0202 = msg.String1;
                                SyncTablesHelper sync = new SyncTablesHelper();
                                // On success the local C02, M01 and M00 tables are synced first.
                                // Only if that works is the list redrawn and the mail reopened;
                                // otherwise message 101 is shown and the list stays as it was.
                                if (sync.Sync("C02", "M01", "M00"))
                                {
                                    // 本地化成功后，重新打开邮箱功能，更新邮箱列表中的内容。
                                    this.UpdateMailList();

                                    // Save reopens the stored mail in the edit tab under its new
                                    // id. Send shows it read-only and then clears saveC0202.
                                    // Normal, set by DeleteMail, reopens nothing.
                                    switch (curMailState)
                                    {
                                        case MailState.Save:
                                            ChangeTabPage("3", this.saveC0202);
                                            break;
                                        case MailState.Send:
                                            ChangeTabPage("1", this.saveC0202);
                                            this.saveC0202 = string.Empty;
                                            break;
                                    }
                                    // After a send, a DelayCloseForm is shown for about two
                                    // seconds; the wait happens on the UI thread between Show and
                                    // Close.
                                    if (curMailState == MailState.Send)
                                    {
                                        DelayCloseForm delayForm = new DelayCloseForm();

                                        delayForm.Show();
                                        System.Threading.Thread.Sleep(2000);
                                        delayForm.Close();
                                    }

                                    SimMessageWeb.ShowSimMessageWebForm("X1", "243", 99);
                                }
                                else
                                {
                                    SimMessageWeb.ShowSimMessageWebForm("X0", "101", 50);
                                }
                                break;
                        }
                        ((WebContainerForm)this.ParentForm).ControlWebBrowser(this.axWebBrowser, true);
                        break;
                    // A 33033 reply ends the operation and shows the trimmed text from String1
                    // after the session is stopped.
                    case 33033:
                        this.hasPendingOperation = false;
                        SessionHelper.Stop(e.Session);

                        Utility.Alert.Show(msg.String1.Trim());
                        break;
                    case 34310:
                        // Only an Int0 of 0 sends the queued tempMessage. Any other value returns
                        // without setting hasPendingOperation or stopping the session here.
                        if (msg.Int0 != 0) break;

                        // Set before sending, so a close while the reply is outstanding is
                        // reported by Session_Closed.
                        this.hasPendingOperation = true;
                        SessionHelper.Send(e.Session, this.tempMessage);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception x)
            {
                SessionHelper.ProcessException(x);
            }
        }

        /// <summary>
        /// Session events arrive on another thread. BeginInvoke queues the handler on the control's
        /// UI thread and returns at once.
        /// </summary>
        public void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            Session_MessageReceivedDelegae smrd = new Session_MessageReceivedDelegae(this.Session_MessageReceivedHandler);
            object[] args = new object[2] { sender, e };
            this.BeginInvoke(smrd, args);
        }

        /// <summary>
        /// Only a close while a request is outstanding is reported as an error.
        /// </summary>
        public void Session_Closed(object sender, SessionEventArgs e)
        {
            if (this.hasPendingOperation)
            {
                SessionHelper.ProcessException(new Exception("断线了"));
            }
        }

        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            SessionHelper.ProcessException(e.Cause);
        }
        #endregion Event listening

        #region private method
        /// <summary>
        /// Removing with a new delegate works because delegates compare by target and method. This
        /// pairs with the subscription made in the constructor.
        /// </summary>
        void MailClientUI_HandleDestroyed(object sender, EventArgs e)
        {
            SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(this.SyncDatabase_SyncResultEvent);
        }

        #region 消息管理器和反馈事件
        /// <summary>
        /// Unsubscribes itself first so each ReadMessage call is handled once, then moves the
        /// result onto the UI thread.
        /// </summary>
        private void MailManager_ReadMessageComplete(OperationResult result)
        {
            MailManager.Instance.ReadMessageComplete -= new ReadmessageDelegate(this.MailManager_ReadMessageComplete);

            ReadmessageDelegate handler = new ReadmessageDelegate(this.MailManager_ReadMessageCompleteHandler);
            object[] args = new object[1] { result };
            this.BeginInvoke(handler, args);
        }

        /// <summary>
        /// Renders the list for dirType into msglist and returns the XML it used, which
        /// DisplayFirstMail then reads. In Match mode each Table's C0213 is replaced by
        /// MailTextXMLToStr(C0213, C0216) before rendering.
        /// </summary>
        private string UpdateMailList()
        {
            string mailsXml = MailManager.Instance.GetMails(ApplicationManager.Instance.Account.Username, this.m_operationNo, this.dirType);

            if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Match)
            {
                // 显示的标题不包括附件
                XmlDocument xxdoc = new XmlDocument();
                xxdoc.LoadXml(mailsXml);

                XmlNode root = xxdoc.DocumentElement.SelectSingleNode("//NewDataSet");
                int count = root.ChildNodes.Count;
                // XPath positions start at 1, so Table[1] through Table[count] are visited. count
                // is the number of child nodes of NewDataSet; for example, 3 Table rows give i =
                // 1, 2, 3.
                for (int i = 1; i <= count; i++)
                {
                    string c0216 = root.SelectSingleNode("//Table[" + i + "]/C0216").InnerText;
                    string c0213 = root.SelectSingleNode("//Table[" + i + "]/C0213").InnerText;
                    root.SelectSingleNode("//Table[" + i + "]/C0213").InnerText = MailManager.Instance.MailTextXMLToStr(c0213, c0216);
                }
                mailsXml = xxdoc.InnerXml;
            }

            UpdateHtmlUI("msglist", mailsXml, "html-company-sms-messagelist.xslt");

            return mailsXml;
        }

        // 双击列表条目，更换邮件列表内容
        public void UpdateMailList(string cmdId)
        {
            // Any other cmdId keeps the current dirType and just redraws it.
            switch (cmdId)
            {
                case "1":
                    this.dirType = DirectoryType.All; // 发件和收件都读取本地数据库的数据
                    break;
                case "2":
                    this.dirType = DirectoryType.AllC02ByCurUser; // 读取本地数据库C02数据
                    break;
                case "3":
                    this.dirType = DirectoryType.DraftBox; // 读取草稿箱
                    break;
            }

            this.DisplayFirstMail(this.UpdateMailList());
        }

        /// <summary>
        /// 显示邮箱中的第一封邮件。
        /// </summary>
        /// <param name="mailsXml"></param>
        private void DisplayFirstMail(string mailsXml)
        {
            // An empty list has no Table, so SelectSingleNode returns null and the catch shows a
            // blank edit form chosen by IsMatch. The same catch also takes any exception thrown
            // from ChangeTabPage.
            XmlDocument xxdoc = new XmlDocument();
            xxdoc.LoadXml(mailsXml);

            try
            {
                string c0202 = xxdoc.DocumentElement.SelectSingleNode("//Table/C0202").InnerText;
                string c0215 = xxdoc.DocumentElement.SelectSingleNode("//Table/C0215").InnerText;
                // A C0215 of 2 opens the first mail in the edit tab; any other value opens it
                // read-only.
                if (c0215 == "2")
                {
                    ChangeTabPage("3", c0202);
                }
                else
                {
                    ChangeTabPage("1", c0202);
                }
            }
            catch
            {
                if (ApplicationManager.Instance.CommonSettings.IsMatch == (int)MatchType.Normal)
                {
                    UpdateHtmlUI("readmsg", "<root><Table /></root>", "html-company-sms-editmessage.xslt");
                }
                else
                {
                    UpdateHtmlUI("readmsg", "<root><Table /></root>", "html-company-sms-editmessage-GS.xslt");
                }
            }
        }

        private void MailManager_ReadMessageCompleteHandler(OperationResult result)
        {
            // On success the list is redrawn from dirType; on failure the text of the result's
            // cause is shown.
            if (result.Result == OTResult.Success)
            {
                UpdateMailList();
            }
            else
            {
                Alert.Show(result.Cause.Content);
            }
        }

        #endregion 消息管理器和反馈事件

        #region 发送和保存邮件的业务
        //使校验代码和保存代码重复
        private bool CheckAction(string title, string content)
        {
            // Because of Trim, a title of only spaces counts as empty. Each rule shows a message
            // and returns false at the first failure.
            if (title == null || title.Trim().Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("函电标题为空，无法保存/发送！", 3);
                return false;
            }

            if (content == null || content.Trim().Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("函电内容为空，无法保存/发送！", 3);
                return false;
            }

            // The limit applies to the untrimmed length: 2000 characters pass and 2001 are
            // rejected with message 270.
            if (content.Length > 2000)
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "270", 50);
                return false;
            }

            // An empty saveC0202 becomes "0" before getXML runs, so a mail never opened from the
            // list goes out with C0202 set to 0.
            if (this.saveC0202 == string.Empty)
            {
                this.saveC0202 = "0";
            }

            return true;
        }

        /// <summary>
        /// Disables the browser, fills String0 and String1 of the tempMessage the caller has just
        /// created, and opens the session. The order matters because Session_Started reads
        /// tempMessage.Id.
        /// </summary>
        private void ClearUpAction(string title, string c0217, string c0216, string content)
        {
            ((WebContainerForm)this.ParentForm).ControlWebBrowser(this.axWebBrowser, false);

            this.tempMessage.String0 = ApplicationManager.Instance.Account.Username;
            this.tempMessage.String1 = getXML(this.saveC0202, title, c0217, c0216, content);
            SessionHelper.Start(this);
        }

        // savecallback:保存邮件后调用的JS。
        public void Save(string title, string c0217, string c0216, string content, string savecallback)
        {
            // The callback runs in finally, so the page gets it whether validation fails, the
            // request starts or an exception is rethrown; a savecallback of onSaved runs
            // onSaved().
            try
            {
                if (!CheckAction(title, content))
                    return;
                this.curMailState = MailState.Save;
                // Message 33289 carries the save. Its mail id is saveC0202, which is "0" for a
                // mail not yet stored.
                this.tempMessage = new CommonMessage(33289);
                this.ClearUpAction(title, c0217, c0216, content);
            }
            catch
            {
                throw;
            }
            finally
            {
                WebPageProcessor.ExecScript(this.axWebBrowser, string.Format("{0}()", savecallback));
            }
        }

        // sendcallback:发送邮件后调用的JS。
        public void Send(string title, string c0217, string c0216, string content, string sendcallback)
        {
            // Follows the same flow as Save, using message 33297, but first checks the business
            // record M01. Each failed check shows a message and returns before any session is
            // opened, while finally still runs sendcallback.
            try
            {
                if (!CheckAction(title, content))
                    return;

                #region 权限校验

                string username = ApplicationManager.Instance.Account.Username;
                M01 m01 = OperationHelper.GetM01(username, this.m_operationNo);
                if (m01 == null)
                {
                    SimMessageWeb.ShowSimMessageWebForm("X1", "247", 50);
                    return;
                }
                // An M0109 of 60 or more blocks every send, whatever the type.
                if (m01.M0109 >= 60)
                {
                    SimMessageWeb.ShowSimMessageWebForm("该业务已经进入历史，不能发送邮件！", 1);
                    return;
                }
                switch (c0216)
                {
                    case "-1":
                        SimMessageWeb.ShowSimMessageWebForm("X1", "248", 50);
                        return;
                    // Types 1 to 4 pass only while M0109 is 4 or less; at 5 they show message 103.
                    case "1": // 发送询盘需要在得到盘之前操作
                    case "2":
                    case "3":
                    case "4":
                        if (m01.M0109 > 4)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "103", 1);
                            return;
                        }
                        break;
                    // Applies only in Match mode. Earlier C02 mails for this title and type are
                    // counted: two earlier ones allow a third, and three block a fourth.
                    case "99": // 其他
                        if (ApplicationManager.Instance.CommonSettings.IsMatch != (int)MatchType.Match) break;

                        DataSet c02ds = messagemanager.GetC02(username, title, c0216, this.m_operationNo);
                        int c02Count = c02ds.Tables[0].Rows.Count;
                        if (c02Count >= 3)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("每笔业务中，类型为“其他”的邮件每个主题最多发送3封。", 1);
                            return;
                        }
                        break;
                    // Type 26 needs the ReadString flags 5 and 24 for M0108 to be Y, and M0107
                    // must not be 1.
                    case "26": // 通知装运
                        if (OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 5).Equals("Y") == false)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "249", 50);
                            return;

                        }

                        if (OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 24).Equals("Y") == false)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "250", 50);
                            return;
                        }

                        if (m01.M0107 == 1)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("进口商不能通知装运。", 3);
                            return;
                        }
                        break;
                    // Type 50 needs flag 5 to be Y. With an M0105 of 1 flag 10 must also be Y;
                    // otherwise flag 5 is checked again. In both branches flag 11 must not be Y.
                    // Finally M0106 must be 1 or 4, with M0107 not 2.
                    case "50": // 指定运输公司
                        if (OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 5).Equals("Y") == false)
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "251", 50);
                            return;
                        }

                        if (m01.M0105 == 1)
                        {
                            if ((OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 10).Equals("Y") == false)
                                || (OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 11).Equals("Y") == true))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "252", 50);
                                return;
                            }
                        }
                        else
                        {
                            if ((OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 5).Equals("Y") == false)
                                || (OperationHelper.ReadString(username, this.m_operationNo.ToString(), m01.M0108, 11).Equals("Y") == true))
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "253", 50);
                                return;
                            }
                        }

                        if (m01.M0106 == 1 || m01.M0106 == 4)
                        {
                            if (m01.M0107 == 2)
                            {
                                SimMessageWeb.ShowSimMessageWebForm("X1", "254", 50);
                                return;
                            }
                        }
                        else
                        {
                            SimMessageWeb.ShowSimMessageWebForm("X1", "255", 50);
                            return;
                        }
                        break;
                }
                #endregion

                // Reached only when every check passes; types without a case, such as 0 or 5, come
                // straight here.
                curMailState = MailState.Send;
                this.tempMessage = new CommonMessage(33297);
                this.ClearUpAction(title, c0217, c0216, content);
            }
            catch
            {
                throw;
            }
            finally
            {
                WebPageProcessor.ExecScript(this.axWebBrowser, string.Format("{0}()", sendcallback));
            }
        }

        /// <summary>
        /// 拼接传送到服务器端的xml字符串,
        /// </summary>
        /// <param name="c0202">邮件ID, 发送/保存信件时，传"0"</param>
        /// <param name="title">信件的标题</param>
        /// <param name="c0216">信件类型</param>
        /// <param name="c0217">邮件的优先等级:0-高,1-普通,2-低</param>
        /// <param name="content">信件的内容(<2000)</param>
        /// <returns></returns>
        private string getXML(string c0202, string title, string c0217, string c0216, string content)
        {
            // Every value is wrapped in CDATA, so characters such as < and & in the title or the
            // content are written without escaping.
            StringBuilder xml = new StringBuilder();

            xml.Append("<Root>");
            xml.Append("<C0202><![CDATA[" + c0202 + "]]></C0202>");
            xml.Append("<C0203><![CDATA[" + this.m_operationNo.ToString() + "]]></C0203>");
            xml.Append("<C0216><![CDATA[" + c0216.Trim() + "]]></C0216>");
            xml.Append("<C0217><![CDATA[" + c0217.Trim() + "]]></C0217>");
            xml.Append("<C0212><![CDATA[" + title.Trim() + "]]></C0212>");
            xml.Append("<C0213><![CDATA[" + content + "]]></C0213>");
            // C0221 is the untrimmed content length. C0222 is 0 when StrAnalyserIsExistsChs
            // returns true for the content and 1 otherwise.
            xml.Append("<C0221><![CDATA[" + content.Length + "]]></C0221>");
            xml.Append("<C0222><![CDATA[" + (JudgeFunction.StrAnalyserIsExistsChs(content) ? "0" : "1") + "]]></C0222>");

            // C0223 counts matches of L/C, D/A, D/P and T/T; for example, "Pay by L/C or T/T"
            // gives 2.
            Regex regex = new Regex("L/C|D/A|D/P|T/T");
            xml.Append("<C0223><![CDATA[" + regex.Matches(content).Count.ToString() + "]]></C0223>");

            xml.Append("</Root>");

            return xml.ToString();
        }
        #endregion

        #region 本地化刷新
        /// <summary>
        /// Sync results may come from another thread, so the handler is queued onto the UI thread.
        /// </summary>
        void SyncDatabase_SyncResultEvent(object sender, SyncDatabaseEventArgs args)
        {
            SyncResultEventHandler eventHandler = new SyncResultEventHandler(this.SyncDatabase_SyncResultEventHandler);
            object[] param = new object[2] { sender, args };
            this.BeginInvoke(eventHandler, param);
        }

        void SyncDatabase_SyncResultEventHandler(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                // Only a C02 sync after the first OnLoad redraws the list. Other tables and
                // earlier syncs are ignored, and errors are logged.
                switch (args.TableName)
                {
                    case "C02":
                        if (this.bLoad)
                            this.UpdateMailList();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception x)
            {
                LogManager.Instance.Write(LogLevel.Error, x);
            }
        }
        #endregion
        #endregion private method

        #region private filed

        /// <summary>
        /// Operation number passed to every mail query and sent as C0203.
        /// </summary>
        private int m_operationNo;
        /// <summary>
        /// Set by OnLoad. It makes Activate call OnLoad directly and lets C02 sync events redraw
        /// the list.
        /// </summary>
        private bool bLoad = false;

        /// <summary>
        /// Set by DeleteMail, Save or Send before the request and read by the reply handler to pick
        /// what to reopen.
        /// </summary>
        MailState curMailState = MailState.Normal;
        /// <summary>
        /// Box used by the parameterless UpdateMailList; only UpdateMailList(string) changes it.
        /// </summary>
        DirectoryType dirType = DirectoryType.All;

        /// <summary>
        /// Request built by DeleteMail, Save or Send. Its Id is checked in Session_Started, and it
        /// is sent on a 34310 reply.
        /// </summary>
        CommonMessage tempMessage = null;
        /// <summary>
        /// True from sending tempMessage until a 33296, 33298 or 33033 reply arrives.
        /// </summary>
        bool hasPendingOperation = false;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Box for the maillist view, set by UpdateMailListView.
        /// </summary>
        DirectoryType m_curDirType = DirectoryType.ReceiveBox;

        /// <summary>
        /// Copied from the first A04 row by OnLoad and written into page inputs in Match mode.
        /// </summary>
        private string A0406 = "";
        private string A0408 = "";
        private string A0410 = "";

        /// <summary>
        /// Used only for the per-title count of type 99 mails in Send.
        /// </summary>
        MessageManager messagemanager = new MessageManager();
        #endregion private filed

        #region private field

        /// <summary>
        /// Empty means no mail is open; CheckAction turns empty into "0", and ChangeTabPage and the
        /// reply handler set it.
        /// </summary>
        private string saveC0202 = string.Empty;

        #endregion
    }
}

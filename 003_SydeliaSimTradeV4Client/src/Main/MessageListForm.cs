/*
 * A dialog that hosts an embedded web browser and shows a paged message list, built by XSLT
 * transforms that write HTML into elements of the loaded page. On load it opens a session whose
 * Started handler sends the account's username and password. Any session exception exits the
 * application. Paging state is kept in fields shared by the list methods: page number, page count,
 * message type, read filter and page size. refMessageListOfType recomputes the page count, renders
 * the pager header, then calls PageNumChange to fill the rows. Reading a message disables the
 * browser and waits for MailManager's completion event, which is handled on the UI thread before
 * the browser is enabled again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.Mail.Logic.Manager;
using Sydelia.SimTradeV4.Client.SimMessage;

namespace Sydelia.SimTradeV4.Client.Main
{
    public class MessageListForm : WebContainerForm
    {
        /// <summary>
        /// Every RefHtmlUI call in this form writes into the document of this browser.
        /// </summary>
        AxSHDocVw.AxWebBrowser axWebBrowser1;

        private System.ComponentModel.Container components = null;
        private ISession session = null;

        /// <summary>
        /// Raised only after a successful read, before the list is re-rendered and the details
        /// dialog opens.
        /// </summary>
        public event ReadMessageDelegate ReadMessageComplete;

        private void OnReadMessageComplete()
        {
            if (ReadMessageComplete != null)
            {
                ReadMessageComplete.Invoke();
            }
        }

        #region Constructor and Destructor

        public MessageListForm()
        {
            //
            // Windows Form 디자이너 지원에 필요합니다.
            //
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
			if (disposing && components != null) 
			{
				components.Dispose();
			}
            base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent() 
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageListForm));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(922, 616);
            this.axWebBrowser1.TabIndex = 4;
            // 
            // MessageListForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(922, 616);
            this.Controls.Add(this.axWebBrowser1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "信息";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MessageListForm_Closing);
            this.Load += new System.EventHandler(this.MessageListForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        #region MessageForm LoadEvent
        private void MessageListForm_Load(object sender, System.EventArgs e)
        {
            // The HTML shell must be loaded first, because later renders look up elements inside
            // it by id.
            InitializeWebControl(this, axWebBrowser1, "html-main-MessageList.html");

            session = SessionFactory.CreateSession(
                ApplicationManager.Instance.Connectivity);
            // Each handler attached here is removed again in MessageListForm_Closing.
            session.Closed += new SessionEventHandler(Session_Closed_Async);
            session.ExceptionCaught += new ExceptionEventHandler(
                Session_ExceptionCaught_Async);
            session.MessageReceived += new SessionEventHandler(
                Session_MessageReceived_Async);
            session.Started += new SessionEventHandler(Session_Started_Async);
        }
        #endregion


        #region Session Event Handler
        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

        private void Session_Started_Async(Object sender, SessionEventArgs e)
        {
            try
            {
                // The message carries the current account's username in String0 and password in
                // String1; any failure while building or sending it exits the application.
                CommonMessage msg = new CommonMessage(34309);

                msg.String0 =ApplicationManager.Instance.Account.Username;//用户名
                msg.String1 = ApplicationManager.Instance.Account.Password;//密码
                e.Session.Send (msg);		
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Exit(ex);
            }
        }

        private void Session_Closed_Async(Object sender, SessionEventArgs e)
        {
        }

        private void Session_MessageReceived_Async(Object sender, SessionEventArgs e)
        {
            SessionMessageReceivedDelegate method = new
                SessionMessageReceivedDelegate(SessionMessageReceivedHandler);

            // BeginInvoke queues the handler on the UI thread without blocking the session's
            // thread.
            BeginInvoke(method, new Object[] { e });
        }

        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {

        }

        private void Session_ExceptionCaught_Async(Object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }
        #endregion

        #region 信息 Details
        /// <summary>
        /// 刷新接受到的信息
        /// </summary>
        private void RefHtmlUI(AxSHDocVw.AxWebBrowser axwebbrowser,string elementid,string xsltName,string xmlstr)
        {
            // The target element must exist in the current page, or the innerHTML assignment fails
            // on a null reference.
            mshtml.HTMLDocument hDoc = (mshtml.HTMLDocument)axwebbrowser.Document;
            mshtml.IHTMLElement elemObj = hDoc.getElementById(elementid);
            elemObj.innerHTML = XsltReader.Transform(xmlstr,xsltName);

            string strDefUILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            // The title is reset on every render: only the "Default" UI language gives the Chinese
            // title, and any other value gives "Message".
            if (strDefUILanguage == "Default")
            {
                this.Text = "信息";
            }
            else
            {
                this.Text = "Message";
            }
        }

        private DocClass docclass = new DocClass();
        /// <summary>
        /// Read once when the form is constructed, then used as the owner filter for every count
        /// and page query.
        /// </summary>
        private string C0201 =ApplicationManager.Instance.Account.Username;
        /// <summary>
        /// Set by ReadMessageInfo and used when opening the details dialog after the read
        /// completes.
        /// </summary>
        private string C0202="";
        private int PageNum = 1;                        //当前页号
        private int PageCount = 1;                      //总页数
        private int MessageType = 0;                    //信息类型
        private string RW = "YN";                      //阅读状态
        /// <summary>
        /// Rows per page; it drives both the page-count division and the row query.
        /// </summary>
        private int pagerownum = 16;                    //每页显示条数

        public void OnLoad()
        {
            string xsltName = @"html-main-MessageList.xslt";
            string xmlstr = "<Root></Root>";
            // Renders an empty Root into "content" to build the list containers, then shows page 1
            // with the current read filter.
            RefHtmlUI(axWebBrowser1, "content", xsltName, xmlstr);

           
            refMessageListOfType(1, RW);
        }
        /// <summary>
        /// 刷新接受到的信封
        /// </summary>
        /// <param name="i">页</param>
        public void refMessageListOfType(int i, string rw)
        {
            if (i <= 0) i = 1;

            int totalrow = docclass.GetC02Count(C0201, MessageType, rw);
            // Ceiling division, for example 35 rows / 16 = 2.1875, giving 3 pages; with 0 rows
            // PageCount is 0, so i is clamped down to 0 and PageNum becomes 0.
            PageCount = (int)Math.Ceiling((totalrow * 1.0) / pagerownum);
            if (i > PageCount) i = PageCount;
            PageNum = i; 

            string strMessageType = MessageType.ToString();
            // Header XML only, for example
            // <PageNum>2</PageNum><PageCount>3</PageCount><DataType>0</DataType>, transformed into
            // the "MessageList" element.
            string xmlstr = string.Format("<Root><PageNum>{0}</PageNum><PageCount>{1}</PageCount><DataType>{2}</DataType></Root>", PageNum.ToString(), PageCount.ToString(), strMessageType);
            string xsltName = @"html-main-MessageList01.xslt";
            RefHtmlUI(axWebBrowser1, "MessageList", xsltName, xmlstr);
            // The clamped page is passed on, so header and rows show the same page.
            PageNumChange(i);
        }

        /// <summary>
        /// 消息类型
        /// </summary>
        public void MessageTypeChange(int i, string rw)
        {
            MessageType = i;
            RW = rw;
            // Changing the type or the read filter always restarts at page 1.
            refMessageListOfType(1, rw);
        }

        /// <summary>
        /// 切换到当前页
        /// </summary>
        public void PageNumChange(int i)
        {
            if (i <= 0) i = 1;
            // The lower bound is applied before the upper one, so when PageCount is 0 the query
            // asks for page 0.
            if (i > PageCount) i = PageCount;

            // Uses the RW field rather than a parameter, so rows follow the filter last stored by
            // MessageTypeChange.
            DataSet ds = docclass.GetC02(C0201, MessageType, i, pagerownum,RW);
            // CRLF pairs are stripped from the DataSet XML before the transform fills
            // "MessageInfoList".
            string xmlstr = ds.GetXml().Replace("\r\n","");
            string xsltName = @"html-main-MessageList02.xslt";
            RefHtmlUI(axWebBrowser1, "MessageInfoList", xsltName, xmlstr);
        }

        /// <summary>
        /// 切换其它页
        /// </summary>
        /// <param name="changtype"></param>
        public void PageChange(int changtype) //0：首页 1：上一页  2：下一页  3：尾页
        {
            // Codes 0 to 3 mean first, previous, next and last; any other value does nothing. The
            // guards skip a re-render at the edges, for example code 2 on page 3 of 3.
            int i = changtype;
            switch (i)
            {
                case 0:
                    if (PageNum > 1)
                    {
                        refMessageListOfType(1, RW);
                    }
                    break;
                case 1:
                    if (PageNum > 1)
                    {
                        refMessageListOfType(PageNum-1, RW);
                    }
                    break;
                case 2:
                    if (PageNum < PageCount)
                    {
                        refMessageListOfType(PageNum+1, RW);
                    }
                    break;
                case 3:
                    if (PageNum < PageCount)
                    {
                        refMessageListOfType(PageCount, RW);
                    }
                    break;
            }
        }       

        /// <summary>
        /// 读取信件
        /// </summary>
        /// <param name="sC0202"></param>
        public void ReadMessageInfo(string sC0202)
        {
            // Disabling the browser blocks further clicks until the read result has been handled.
            ControlWebBrowser(axWebBrowser1, false);
            this.C0202 = sC0202;

            // A new subscription is added per call; the handler removes itself when the event
            // fires, and Closing also removes it.
            MailManager.Instance.ReadMessageComplete +=new ReadmessageDelegate (MailManager_ReadMessageComplete);
            MailManager.Instance.ReadMessage(this.C0202);
        }

        private void MailManager_ReadMessageComplete(OperationResult result)
        {
            // Unsubscribing first keeps this form from being called again for later reads. The
            // result is then marshalled to the UI thread, because the handler touches the browser
            // and opens a dialog.
            MailManager.Instance.ReadMessageComplete -= MailManager_ReadMessageComplete;
            this.BeginInvoke(new
                ReadmessageDelegate(MailManager_ReadMessageCompleteHandler), new object[] { result });           
        }

        private void MailManager_ReadMessageCompleteHandler(OperationResult result)
        {
            if (result.Result == OTResult.Success)
            {
                OnReadMessageComplete();
                // The current page is re-rendered before the details dialog opens.
                refMessageListOfType(PageNum, RW);

                // Type 1 also passes the account's ExternalUserId to the details form.
                if (MessageType == 1)
                {
                    string strC0101 = ApplicationManager.Instance.Account.ExternalUserId;
                    MessageInfoForm MF = new MessageInfoForm(this.C0202, strC0101);
                    // ShowDialog blocks, so the browser stays disabled until the details dialog
                    // closes.
                    MF.ShowDialog();
                }
                else
                {
                    MessageInfoForm MF = new MessageInfoForm(this.C0202);
                    MF.ShowDialog();
                }
            }
            else
            {
                // On failure the cause's content is shown in an information window, and no event
                // is raised.
                SimMessageWeb.ShowSimMessageWebForm(result.Cause.Content, SimMessageType.Information);
            }

            // Reached on both branches, so the browser is always re-enabled once a result arrives.
            ControlWebBrowser(axWebBrowser1, true);
        }

        #endregion

        private void MessageListForm_Closing(object sender, CancelEventArgs e)
        {
            // Drops any pending read subscription so MailManager cannot call back into a closed
            // form.
            MailManager.Instance.ReadMessageComplete -= MailManager_ReadMessageComplete;

            if (session != null)
            {
                // Removing with new delegate instances works, because delegates compare equal by
                // target and method.
                session.Closed -= new SessionEventHandler(Session_Closed_Async);
                session.ExceptionCaught -= new ExceptionEventHandler(
                    Session_ExceptionCaught_Async);
                session.MessageReceived -= new SessionEventHandler(
                    Session_MessageReceived_Async);
                session.Started -= new SessionEventHandler(Session_Started_Async);
            }
        }
    }
}

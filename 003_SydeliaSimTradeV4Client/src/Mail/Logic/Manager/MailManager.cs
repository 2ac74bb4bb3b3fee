/*
 * Gives a mail client its folder tree, its mail lists and single mails, reads one mail through a
 * server session, and renders structured mail XML as plain text. List and single-mail queries
 * build SQL over table C02 and pass it to the AccessMailBox held in m_mailBox. Reading a mail runs
 * as a chain of calls: ReadMessage stores a request in tempMessage and starts a session.
 * Session_Started validates the account, the validation reply sends the stored request, and the
 * mail reply marks the row read locally and raises ReadMessageComplete. tempMessage and
 * hasPendingOperation are single fields on the one shared instance, so one read must finish before
 * the next ReadMessage call.
 */
using System;
using System.Xml;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;

//POCIBClient转自MailWin/MailManager


namespace Sydelia.SimTradeV4.Client.Mail.Logic.Manager
{
    /// <summary>
    /// 业务管理类
    /// </summary>
    public class MailManager: ISessionUser
    {
        //验证结果报文
        private const int MSG_CM_VALIDATE_RESULT = 34310;
        //读取邮件请求报文
        private const int MSG_C02_GET_1 = 34583;
        //读取邮件返回报文
        private const int MSG_C02_GET_2 = 34584;

        /// <summary>
        /// Created once in the private constructor; every list and single-mail query in this class
        /// is delegated to it.
        /// </summary>
        public MailBox.AccessMailBox m_mailBox;

        /// <summary>
        /// Private, so the only instance is the one Nested builds on first access to Instance.
        /// </summary>
        private MailManager()
        {
            m_mailBox = new MailBox.AccessMailBox();
        }

        #region public方法

        /// <summary>
        /// 获取目录
        /// </summary>
        /// <returns></returns>
        public string GetDirectory()
        {
            // A fixed XML tree with three locked folders, ids 1, 2 and 3 (inbox, drafts, sent); no
            // database access is involved.
            string directory = "<root><dir><locked>1</locked><id>1</id><name>收件箱</name><icon>receive</icon></dir>" +
                "<dir><locked>1</locked><id>2</id><name>草稿箱</name><icon>draft</icon></dir>" +
                "<dir><locked>1</locked><id>3</id><name>已发送</name><icon>sent</icon></dir>" +
                "</root>";

            return directory;

        }

        /// <summary>
        /// 获取邮件列表
        /// </summary>
        /// <param name="operationNo">操作员编号</param>
        /// <param name="type">目录类型</param>
        public string GetMails(string account, int operationNo, DirectoryType type)
        {
            // Assigned only by the draft and sent cases; every other case returns or throws inside
            // the switch, so the call at the end of the method sees a set value.
            int mailType;

            // Inbox, All and AllC02ByCurUser build their own SQL and return at once; DraftBox and
            // SentBox only choose a type code for the AccessMailBox overload.
            switch (type)
            {
                //收件箱
                case DirectoryType.ReceiveBox:
                    {
                        //0 未读 1 已读
                        string sql = string.Format("SELECT C0201,C0202,C0215,C0217,C0210,C0216,C0207,C0209,C0204,C0206,C0212 FROM C02 WHERE C0201='{0}' AND C0203={1} AND (C0215=0 OR C0215=1) AND C0228=0 ORDER BY C0215 ASC,C0202 DESC", EscapeSqlText(account), operationNo);
                        // Keeps rows whose C0215 is 0 or 1 and whose C0228 is 0, sorted with C0215
                        // ascending (unread first) and then C0202 newest first. The account goes
                        // through EscapeSqlText, so O'Neil becomes O''Neil; operationNo is an int
                        // and is formatted without quotes.
                        return m_mailBox.GetMails(sql);
                    }
                //草稿箱
                case DirectoryType.DraftBox:
                    {
                        // Drafts are passed to AccessMailBox.GetMails as type code 2.
                        mailType = 2;
                    }
                    break;
                //已发送
                case DirectoryType.SentBox:
                    {
                        // Sent mail is passed as type code 3.
                        mailType = 3;
                    }
                    break;
                //所有邮件类型
                case DirectoryType.All:
                    {
                        // Same account and operator filter as the inbox, but with no status
                        // filter, so rows of every C0215 value and every column are returned.
                        string sql = string.Format("SELECT * FROM C02 WHERE C0201='{0}' AND C0203={1}  ORDER BY C0202 DESC", EscapeSqlText(account), operationNo);
                        return m_mailBox.GetMails(sql);
                    }
                //所有邮件类型
                case DirectoryType.AllC02ByCurUser:
                    {
                        // Filters by account alone, so mails of all operator numbers under that
                        // account are returned.
                        string sql = string.Format("SELECT * FROM C02 WHERE C0201='{0}'  ORDER BY C0202 DESC", EscapeSqlText(account));
                        return m_mailBox.GetMails(sql);
                    }
                default:
                    {
                        // Any DirectoryType value outside the five handled ones throws here,
                        // before any query runs.
                        throw new Exception("DirectoryType未知类型");
                    }
            }

            // Only drafts and sent mail reach this line, with mailType set to 2 or 3 above.
            return m_mailBox.GetMails(account, operationNo, mailType);
        }

        /// <summary>
        /// 获取邮件
        /// </summary>
        /// <param name="c0201"></param>
        /// <param name="c0202"></param>
        public string GetMail(string c0201, int c0202)
        {
            // The pair account (c0201) and mail number (c0202) identifies one C02 row; the lookup
            // itself belongs to AccessMailBox.
            return m_mailBox.GetMail(c0201, c0202);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubles every single quote so the value stays inside the quoted SQL literal; for
            // example a'b becomes a''b. A null input returns null, which string.Format writes as
            // an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region SyncMessageListTable

        //声明了
        SyncMessageListTableDelegate syncMessageListTableEvent;
        /// <summary>
        /// Add and remove are marked Synchronized, which on instance members locks this object
        /// while handlers are combined or removed.
        /// </summary>
        public event SyncMessageListTableDelegate SyncMessageListTableEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.syncMessageListTableEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.syncMessageListTableEvent -= value;
            }
        }

        /// <summary>
        /// Calls every attached handler with the result and does nothing when none is attached.
        /// </summary>
        private void OnSyncMessageListTable(OperationResult result)
        {
            if (this.syncMessageListTableEvent != null)
            {
                this.syncMessageListTableEvent(result);
            }
        }

        /// <summary>
        /// The flag is raised from outside this class and cleared only by a successful
        /// SyncMessageListTable.
        /// </summary>
        public bool IsNeedSync
        {
            get { return bNeedSync; }
            set
            {
                bNeedSync = value;
            }
        }
        /// <summary>
        /// Starts false, so SyncMessageListTable returns true without syncing until something sets
        /// IsNeedSync.
        /// </summary>
        private bool bNeedSync = false;

        /// <summary>
        /// 同步列表数据
        /// </summary>
        public bool SyncMessageListTable()
        {
            // When no sync is requested, the method reports success without touching any table.
            if (IsNeedSync)
            {
                SyncTablesHelper helper = new SyncTablesHelper();
                {
                    // All eight tables go to one Sync call. The flag is cleared only when that
                    // call returns true, so a failed sync is tried again on the next call.
                    if (helper.Sync(new string[] { "M01", "C02", "M00", "A04", "A08", "A09", "A11", "A10" }))
                    {
                        IsNeedSync = false;
                        // After this, further calls return true at once until IsNeedSync is set
                        // again.
                        return true;
                    }
                    else return false;
                }
            }
            else return true;
        }

        /// <summary>
        /// This overload throws on every call; only the parameterless SyncMessageListTable does
        /// work.
        /// </summary>
        public void SyncMessageListTable(string[] tables)
        {
            throw new System.Exception("采用全新的同步模块，该方法作废。");
        }

        #endregion

        #region 读取消息
        /// <summary>
        /// Holds the request built by ReadMessage. Session_Started reads its Id, the validation
        /// handler sends it, and the reply handler reads String0 and String1 back from it to update
        /// the local row.
        /// </summary>
        CommonMessage tempMessage;

        /// <summary>
        /// Backing delegate for ReadMessageComplete; it is raised once per reply and once per
        /// unexpected close while a request is pending.
        /// </summary>
        ReadmessageDelegate readMessageComplete;
        public event ReadmessageDelegate ReadMessageComplete
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.readMessageComplete += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.readMessageComplete -= value;
            }
        }

        /// <summary>
        /// Raised with success or failure from the reply handler, and with failure from
        /// Session_Closed.
        /// </summary>
        private void OnReadMessageComplete(OperationResult result)
        {
            if (this.readMessageComplete != null)
            {
                this.readMessageComplete(result);
            }
        }

        /// <summary>
        /// 发送收取单个邮件请求
        /// </summary>
        /// <param name="c0202">邮件编号</param>
        public void ReadMessage(string c0202)
        {
            // Builds the read request: String0 is the current login user name and String1 is the
            // mail number as text. Overwrites any earlier request still held in the field.
            tempMessage = new CommonMessage(MSG_C02_GET_1);
            tempMessage.String0 = ApplicationManager.Instance.Account.Username;
            tempMessage.String1 = c0202;

            // Passes this object as the session user; Session_Started, Session_MessageReceived and
            // Session_Closed below then carry the exchange forward.
            SessionHelper.Start(this);
        }

        /// <summary>
        /// Set true when the read request is sent and false when its reply arrives. It is also
        /// passed by ref to ValidateAccount. Session_Closed reports a failure only while it is
        /// true.
        /// </summary>
        private bool hasPendingOperation = false;

        /// <summary>
        /// 收取单个邮件
        /// </summary>
        /// <param name="C0201">账户编号(用户名)</param>
        /// <param name="C0202">短信编号</param>
        public void ReadMessageLocal(string C0201,string C0202)
        {
            //收取后修改为已读状态
            const string SQL_C02 = "update C02 set C0215=1 where C0201=@C0201 and C0202=@C0202";

            //修改数据
            try
            {
                // The update binds two parameters. OleDb matches parameters by position rather
                // than name, so the Add calls must follow the order of the placeholders in
                // SQL_C02.
                using (OleDbConnection cn = DBObject.GetConnection())
                {
                    cn.Open();

                    OleDbCommand cmC02 = new OleDbCommand(SQL_C02, cn);
                    cmC02.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmC02.Parameters["@C0201"].Value = C0201;
                    cmC02.Parameters.Add(new OleDbParameter("@C0202", OleDbType.Integer, 32));
                    // The mail number arrives as text. int.Parse throws on non-numeric or
                    // out-of-range input, and that exception goes to the catch below, so the row
                    // is not updated.
                    cmC02.Parameters["@C0202"].Value = int.Parse(C0202);
                    cmC02.ExecuteNonQuery();
                    // The command is disposed explicitly; the using block disposes the connection
                    // even if ExecuteNonQuery throws.
                    cmC02.Dispose();

                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are handed to ProcessException and not rethrown, so the caller gets
                // no sign of a failed update.
                SessionHelper.ProcessException(ex);
            }
        }

        #endregion


        #region Session_Handler
        /// <summary>
        /// ISession实现成员
        /// </summary>
        public static MailManager Instance
        {
            // The singleton is built in Nested's static constructor, which the runtime runs once,
            // on first use of Nested. That happens on first access to Instance.
            get { return Nested.instance; }
        }

        private class Nested
        {
            /// <summary>
            /// Only Nested's static constructor assigns this.
            /// </summary>
            internal static readonly MailManager instance;

            static Nested()
            {
                instance = new MailManager();
            }			
        }

        public void Session_Started(object sender, SessionEventArgs e)
        {
            // Starts account validation with the stored request's Id, so ReadMessage must have set
            // tempMessage first; otherwise tempMessage is null here.
            SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
        }

        private OperationResult m_result = new OperationResult();

        public void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                // A message that is not a CommonMessage gives null, and reading its Id throws; the
                // catch below passes that exception to ProcessException.
                CommonMessage message = e.Message as CommonMessage;
                switch (message.Id)
                {
                    //验证
                    case MSG_CM_VALIDATE_RESULT:
                        {
                            // Only a validation result with Int0 equal to 0 sends the stored
                            // request. Any other value sends nothing and raises no event.
                            if (message.Int0 == 0)
                            {
                                // The flag is raised before Send, so a session that closes while
                                // the reply is outstanding is reported as a failure by
                                // Session_Closed.
                                hasPendingOperation = true;
                                e.Session.Send(tempMessage);
                            }
                        }
                        break;
                    //POCIB服务器返回读取邮件
                    //2004-12-17 修改 更改收发邮件时POCIB服务器返回的报文
                    case MSG_C02_GET_2:
                        {
                            // The flag is cleared before the session is stopped, so if stopping
                            // leads to Session_Closed, no second, failing result is raised there.
                            hasPendingOperation = false;
                            SessionHelper.Stop(e.Session);

                            // Int0 equal to 0 marks the local row read, using the account and mail
                            // number kept in tempMessage, and gives Success. Any other value gives
                            // Fail with the server's text. ReadMessageComplete is raised in both
                            // cases.
                            OperationResult result = new OperationResult();

                            //POCIB服务器返回成功
                            if (message.Int0 == 0)
                            {
                                //接收成功调用ReadMessageLocal修改邮件状态
                                ReadMessageLocal(this.tempMessage.String0, this.tempMessage.String1);

                                result.Result = OTResult.Success;
                            }
                            //POCIB服务器返回错误
                            else
                            {
                                result.Result = OTResult.Fail;
                                // The server's error text arrives in String0 of the reply and is
                                // passed on as the failure cause.
                                result.Cause.Content = message.String0;
                            }
                            OnReadMessageComplete(result);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }

        public void Session_Closed(object sender, SessionEventArgs e)
        {
            // Still true here means the request went out and no reply arrived before the session
            // closed.
            if (hasPendingOperation)//会话意外关闭
            {
                OperationResult result = new OperationResult();

                result.Result = OTResult.Fail;

                // A fixed cause text marks the dropped connection for the ReadMessageComplete
                // handlers.
                result.Cause.Content = "MailManager::Session_Closed - server 断线";

                OnReadMessageComplete(result);
            }

            // Runs on every close, whether or not a failure was reported, so this object stops
            // receiving that session's events.
            SessionHelper.UnLoadEvent(e.Session, this);
        }

        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            // Session exceptions go to the same handler used elsewhere in this class and raise no
            // ReadMessageComplete.
            SessionHelper.ProcessException(e.Cause);
        }

        #endregion
        #region 收发邮件


        #region 取邮件文本方法
        /// <summary>
        /// 转换邮件文本
        /// </summary>
        /// <param name="C0213">xml文件</param>
        /// <param name="C0216">类型标志</param>
        /// <returns></returns>
        public string MailTextXMLToStr(string C0213, string C0216)
        {
            #region 变量定义

            // Both start as the input, so a C0216 other than "1", "2", "3" or "4" returns C0213
            // unchanged.
            string Ltemp = C0213;

            string Return = Ltemp;

            #endregion
            // Type "1" is rendered with the MailTypeinquiry section of the template: opening text,
            // up to six product lines, then the closing text.
            if (C0216 == "1")
            {
                //读取discuss邮件XML
                XmlDocument root = new XmlDocument();
                // LoadXml throws on text that is not well-formed XML. Each SelectSingleNode below
                // returns null for a missing element, and reading InnerText on it throws. None of
                // these are caught in this method.
                root.LoadXml(C0213);
                #region 变量赋值
                // t3 and t5 are ids that pick the opening and closing template nodes; t7, t8 and
                // t9 are copied verbatim after the closing text.
                string t3 = root.DocumentElement.SelectSingleNode("//MailXMLText/t3").InnerText;

                string t5 = root.DocumentElement.SelectSingleNode("//MailXMLText/t5").InnerText;

                string t7 = root.DocumentElement.SelectSingleNode("//MailXMLText/t7").InnerText;

                string t8 = root.DocumentElement.SelectSingleNode("//MailXMLText/t8").InnerText;

                string t9 = root.DocumentElement.SelectSingleNode("//MailXMLText/t9").InnerText;
                #endregion

                //MailTemplateStr=mailtemplatestr.xml模板
                string MailTemplateStr = XsltReader.Read("xml-MailTemplate.xml");
                // The template file is read and parsed again on every call to this branch.
                XmlDocument MailMoule = new XmlDocument();
                MailMoule.LoadXml(MailTemplateStr);

                #region 从模板中调取内容

                #region 调取t3
                // Selects the opening node whose id attribute equals t3. If none matches, Ltemp
                // still holds the raw input XML, and the product lines below are appended to it.
                XmlNode node1 = MailMoule.SelectSingleNode("//root/MailTypeinquiry/TemplateTextStart/TemplateTextStartNode[@id='" + t3 + "']");
                string mailtext1 = "";
                if (node1 != null)
                {
                    mailtext1 = node1.SelectSingleNode("MailText").InnerText;

                    // Line breaks and tabs are removed so the template text becomes one line; two
                    // line breaks then separate it from the products.
                    mailtext1 = mailtext1.Replace("\r\n", "");

                    mailtext1 = mailtext1.Replace("\t", "");
                    // This assignment replaces Ltemp, so the raw input XML is dropped once an
                    // opening node is found.
                    Ltemp = mailtext1 + "\r\n\r\n";
                }

                #endregion

                #region 调取t5
                // Same lookup as the opening text, but for the closing node whose id equals t5.
                XmlNode node2 = MailMoule.SelectSingleNode("//root/MailTypeinquiry/TemplateTextEnd/TemplateTextEndNode[@id='" + t5 + "']");
                string mailtext2 = "";
                if (node2 != null)
                {
                    mailtext2 = node2.SelectSingleNode("MailText").InnerText;

                    mailtext2 = mailtext2.Replace("\r\n", "");
                    mailtext2 = mailtext2.Replace("\t", "");
                    // With a closing node, the result is the closing text, a blank line, then t7,
                    // t8 and t9 on separate lines. Without one, mailtext2 stays empty and t7 to t9
                    // do not appear.
                    mailtext2 = mailtext2 + "\r\n\r\n" + t7 + "\r\n" + t8 + "\r\n" + t9;
                }
                #endregion
                #endregion

                #region 取p1-p6
                // Products 1 to 6 are each gated by their own flag element; a product appears only
                // when the flag is exactly "1".
                for (int j = 1; j <= 6; j++)
                {
                    // For j = 3 the path is //MailXMLText/p3/p31, and the fields that follow are
                    // p3/s31 to p3/s36.
                    string p = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/p" + j + "1").InnerText;
                    if (p == "1")
                    {
                        string v_strProduct = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "1").InnerText;
                        string v_strCatalog = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "2").InnerText;
                        string v_strProductVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "3").InnerText;
                        string v_strProductAltVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "4").InnerText;
                        string v_strProductAltAltVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "5").InnerText;
                        string v_strQuantity = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/s" + j + "6").InnerText;

                        // Only one of variety and catalog is decorated. The variety wins when it
                        // is non-empty; otherwise the catalog gets " ...;". Both are still
                        // concatenated on the output line.
                        if (v_strProductVarietie != "")
                        {
                            v_strProductVarietie = " " + v_strProductVarietie + ";";
                        }
                        else if (v_strCatalog != "")
                        {
                            v_strCatalog = " " + v_strCatalog + ";";
                        }
                        // Two alternatives give " a " and " b Price;"; one alone gives " x
                        // Price;". Example: s11 Tea, s12 empty, s13 Green, s14 12, s15 empty, s16
                        // 500 gives Product1:Tea; Green; 12 Price;500.
                        if (v_strProductAltVarietie != "")
                        {
                            if (v_strProductAltAltVarietie != "")
                            {
                                v_strProductAltVarietie = " " + v_strProductAltVarietie + " ";
                                v_strProductAltAltVarietie = " " + v_strProductAltAltVarietie + " Price;";
                            }
                            else
                            {
                                v_strProductAltVarietie = " " + v_strProductAltVarietie + " Price;";
                            }
                        }
                        else if (v_strProductAltAltVarietie != "")
                        {
                            v_strProductAltAltVarietie = " " + v_strProductAltAltVarietie + " Price;";
                        }

                        Ltemp = Ltemp + "Product" + j + ":" + v_strProduct + ";" + v_strCatalog + v_strProductVarietie + v_strProductAltVarietie + v_strProductAltAltVarietie + v_strQuantity + "\r\n\r\n";
                    }
                }
                #endregion

                // A blank line separates the last product from the closing text, which may be
                // empty.
                Ltemp = Ltemp + "\r\n" + mailtext2;

                Return = Ltemp;
            }

            #region offer邮件
            // Type "3" is rendered with the MailTypeCounterOffer section: the same opening and
            // closing logic, but with up to four products and different field elements.
            if (C0216 == "3")
            {
                //读取discuss邮件XML
                XmlDocument root = new XmlDocument();
                root.LoadXml(C0213);
                #region 变量赋值
                string t3 = root.DocumentElement.SelectSingleNode("//MailXMLText/t3").InnerText;

                string t5 = root.DocumentElement.SelectSingleNode("//MailXMLText/t5").InnerText;

                string t7 = root.DocumentElement.SelectSingleNode("//MailXMLText/t7").InnerText;

                string t8 = root.DocumentElement.SelectSingleNode("//MailXMLText/t8").InnerText;

                string t9 = root.DocumentElement.SelectSingleNode("//MailXMLText/t9").InnerText;
                #endregion

                //MailTemplateStr=mailtemplatestr.xml模板
                string MailTemplateStr = XsltReader.Read("xml-MailTemplate.xml");
                XmlDocument MailMoule = new XmlDocument();
                MailMoule.LoadXml(MailTemplateStr);

                #region 从模板中调取内容

                #region 调取t3
                XmlNode node1 = MailMoule.SelectSingleNode("//root/MailTypeCounterOffer/TemplateTextStart/TemplateTextStartNode[@id='" + t3 + "']");
                string mailtext1 = "";
                if (node1 != null)
                {
                    mailtext1 = node1.SelectSingleNode("MailText").InnerText;

                    mailtext1 = mailtext1.Replace("\r\n", "");

                    mailtext1 = mailtext1.Replace("\t", "");
                    Ltemp = mailtext1 + "\r\n\r\n";
                }

                #endregion

                #region 调取t5
                XmlNode node2 = MailMoule.SelectSingleNode("//root/MailTypeCounterOffer/TemplateTextEnd/TemplateTextEndNode[@id='" + t5 + "']");
                string mailtext2 = "";
                if (node2 != null)
                {
                    mailtext2 = node2.SelectSingleNode("MailText").InnerText;

                    mailtext2 = mailtext2.Replace("\r\n", "");
                    mailtext2 = mailtext2.Replace("\t", "");
                    mailtext2 = mailtext2 + "\r\n\r\n" + t7 + "\r\n" + t8 + "\r\n" + t9;
                }
                #endregion
                #endregion

                #region 取p1-p4
                // Products 1 to 4, each included only when its pj/pj1 flag is "1".
                for (int j = 1; j <= 4; j++)
                {
                    string p = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/p" + j + "1").InnerText;
                    if (p == "1")
                    {
                        // Each field sits in element letter + j + "1" under pj; for j = 2 the
                        // product is p2/a21 and the quantity-up-down field is p2/m21.
                        string Product = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/a" + j + "1").InnerText;
                        string Catalog = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/b" + j + "1").InnerText;
                        string ProductVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/c" + j + "1").InnerText;

                        string v_strQuantity = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/d" + j + "1").InnerText;


                        string v_strUnitPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/e" + j + "1").InnerText;

                        string v_strCurrencyType = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/f" + j + "1").InnerText;

                        string v_strPriceArea = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/g" + j + "1").InnerText;

                        string v_strPriceAreaPortName = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/h" + j + "1").InnerText;


                        string v_strPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/i" + j + "1").InnerText;

                        string v_strCurrencyPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/j" + j + "1").InnerText;

                        string v_strPriceValidate = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/k" + j + "1").InnerText;


                        string v_strDeal = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/l" + j + "1").InnerText;


                        string v_strQuantityUpDown = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/m" + j + "1").InnerText;


                        if (ProductVarietie != "")
                        {
                            ProductVarietie = " " + ProductVarietie + ";";
                        }
                        else if (Catalog != "")
                        {
                            Catalog = " " + Catalog + ";";
                        }

                        string v_strQuantityStr = "";
                        v_strQuantityStr = Catalog + ProductVarietie;

                        string v_str3 = "";
                        // The unit-price segment appears when any of its five parts is non-empty.
                        // Example: d 10, e USD, f CTN, g FOB, h empty gives " Unit Price: 10 USD
                        // PER CTN FOB;".
                        if (v_strQuantity != "" || v_strUnitPrice != "" || v_strCurrencyType != "" || v_strPriceArea != "" || v_strPriceAreaPortName != "")
                        {
                            v_str3 = v_str3 + " Unit Price:";

                            if (v_strQuantity != "")
                            {
                                v_strQuantity = " " + v_strQuantity;
                            }
                            if (v_strUnitPrice != "")
                            {
                                v_strUnitPrice = " " + v_strUnitPrice;
                            }
                            if (v_strCurrencyType != "")
                            {
                                v_strCurrencyType = " PER " + v_strCurrencyType;
                            }
                            if (v_strPriceArea != "")
                            {
                                v_strPriceArea = " " + v_strPriceArea;
                            }
                            if (v_strPriceAreaPortName != "")
                            {
                                v_strPriceAreaPortName = " " + v_strPriceAreaPortName;
                            }

                            v_str3 = v_str3 + v_strQuantity + v_strUnitPrice + v_strCurrencyType + v_strPriceArea + v_strPriceAreaPortName + ";";
                        }

                        string v_str4 = "";
                        // Amount appears when either part is non-empty; for example i 500 and j
                        // USD give " Amount: 500 USD;".
                        if (v_strPrice != "" || v_strCurrencyPrice != "")
                        {
                            v_str4 = v_str4 + " Amount:";

                            if (v_strPrice != "")
                            {
                                v_strPrice = " " + v_strPrice;
                            }
                            if (v_strCurrencyPrice != "")
                            {
                                v_strCurrencyPrice = " " + v_strCurrencyPrice;
                            }
                            v_str4 = v_str4 + v_strPrice + v_strCurrencyPrice + ";";
                        }

                        // The validity text gets a leading space and a trailing semicolon only
                        // when present; when empty it adds nothing.
                        if (v_strPriceValidate != "")
                        {
                            v_strPriceValidate = " " + v_strPriceValidate + ";";
                        }

                        // Starts as one space. With both deal and up-down it is replaced by "D *
                        // U;" with no leading space; with only one it becomes " D;" or " U;"; with
                        // neither it stays " ".
                        string v_str6 = " ";
                        if (v_strDeal != "" && v_strQuantityUpDown != "")
                        {
                            v_str6 = v_strDeal + " * " + v_strQuantityUpDown + ";";
                        }
                        else if (v_strDeal != "")
                        {
                            v_str6 = v_str6 + v_strDeal + ";";
                        }
                        else if (v_strQuantityUpDown != "")
                        {
                            v_str6 = v_str6 + v_strQuantityUpDown + ";";
                        }

                        // All segments go on one line per product, and the line ends with a blank
                        // line; empty segments add nothing.
                        Ltemp = Ltemp + "Product" + j + ":" + Product + ";" + v_strQuantityStr + v_str3 + v_str4 + v_strPriceValidate + v_str6 + "\r\n\r\n";
                    }
                }
                #endregion

                Ltemp = Ltemp + "\r\n" + mailtext2;

                Return = Ltemp;
            }
            #endregion

            #region 原始报价邮件
            // Type "2" is rendered with the MailTypeOriginalOffer section. It has exactly one
            // product, and each field goes on its own labelled line rather than all on one line.
            if (C0216 == "2")
            {
                //读取discuss邮件XML
                XmlDocument root = new XmlDocument();
                root.LoadXml(C0213);
                #region 变量赋值
                string t3 = root.DocumentElement.SelectSingleNode("//MailXMLText/t3").InnerText;

                string t5 = root.DocumentElement.SelectSingleNode("//MailXMLText/t5").InnerText;

                string t7 = root.DocumentElement.SelectSingleNode("//MailXMLText/t7").InnerText;

                string t8 = root.DocumentElement.SelectSingleNode("//MailXMLText/t8").InnerText;

                string t9 = root.DocumentElement.SelectSingleNode("//MailXMLText/t9").InnerText;
                #endregion

                //MailTemplateStr=mailtemplatestr.xml模板
                string MailTemplateStr = XsltReader.Read("xml-MailTemplate.xml");
                XmlDocument MailMoule = new XmlDocument();
                MailMoule.LoadXml(MailTemplateStr);

                #region 从模板中调取内容

                #region 调取t3
                XmlNode node1 = MailMoule.SelectSingleNode("//root/MailTypeOriginalOffer/TemplateTextStart/TemplateTextStartNode[@id='" + t3 + "']");
                string mailtext1 = "";
                if (node1 != null)
                {
                    mailtext1 = node1.SelectSingleNode("MailText").InnerText;

                    mailtext1 = mailtext1.Replace("\r\n", "");

                    mailtext1 = mailtext1.Replace("\t", "");
                    Ltemp = mailtext1 + "\r\n\r\n";
                }

                #endregion

                #region 调取t5
                XmlNode node2 = MailMoule.SelectSingleNode("//root/MailTypeOriginalOffer/TemplateTextEnd/TemplateTextEndNode[@id='" + t5 + "']");
                string mailtext2 = "";
                if (node2 != null)
                {
                    mailtext2 = node2.SelectSingleNode("MailText").InnerText;

                    mailtext2 = mailtext2.Replace("\r\n", "");
                    mailtext2 = mailtext2.Replace("\t", "");
                    mailtext2 = mailtext2 + "\r\n\r\n" + t7 + "\r\n" + t8 + "\r\n" + t9;
                }
                #endregion
                #endregion

                #region 取p1
                // The loop runs once with j = 1, so the paths are p1/a11 through p1/o11; there is
                // no inclusion flag here, and all fifteen fields are required.
                for (int j = 1; j <= 1; j++)
                {
                    string Product = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/a" + j + "1").InnerText;

                    string Catalog = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/b" + j + "1").InnerText;

                    string ProductVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/c" + j + "1").InnerText;

                    string v_strQuantity = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/d" + j + "1").InnerText;


                    string v_strUnitPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/e" + j + "1").InnerText;

                    string v_strCurrencyType = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/f" + j + "1").InnerText;

                    string v_strPriceArea = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/g" + j + "1").InnerText;

                    string v_strPriceAreaPortName = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/h" + j + "1").InnerText;


                    string v_strPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/i" + j + "1").InnerText;

                    string v_strCurrencyPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/j" + j + "1").InnerText;


                    string v_strPayment = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/k" + j + "1").InnerText;


                    string v_strTransportType = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/l" + j + "1").InnerText;

                    string v_strPortOfShipment = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/m" + j + "1").InnerText;

                    string v_strPortOfDestination = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/n" + j + "1").InnerText;
                    string v_strInsurance = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/o" + j + "1").InnerText;

                    #region v_str

                    // The product line is always written, even when the product text is empty;
                    // every later line appears only when its inputs are non-empty.
                    Ltemp = Ltemp + "Product:" + Product + ";\r\n";

                    //数量
                    string v_str1 = "";
                    if (ProductVarietie != "")
                    {
                        ProductVarietie = " " + ProductVarietie + ";";
                    }
                    else if (Catalog != "")
                    {
                        Catalog = " " + Catalog + ";";
                    }

                    v_str1 = Catalog + ProductVarietie;

                    // With both catalog and variety empty, the Quantity line is left out entirely.
                    if (v_str1 != "")
                    {
                        Ltemp = Ltemp + "Quantity:" + v_str1 + "\r\n";
                    }



                    //unit price
                    string v_str2 = "";
                    // Same unit-price rule as the counter-offer, but written as its own line
                    // without the leading space before the label.
                    if (v_strQuantity != "" || v_strUnitPrice != "" || v_strCurrencyType != "" || v_strPriceArea != "" || v_strPriceAreaPortName != "")
                    {
                        v_str2 = v_str2 + "Unit Price:";

                        if (v_strQuantity != "")
                        {
                            v_strQuantity = " " + v_strQuantity;
                        }
                        if (v_strUnitPrice != "")
                        {
                            v_strUnitPrice = " " + v_strUnitPrice;
                        }
                        if (v_strCurrencyType != "")
                        {
                            v_strCurrencyType = " PER " + v_strCurrencyType;
                        }
                        if (v_strPriceArea != "")
                        {
                            v_strPriceArea = " " + v_strPriceArea;
                        }
                        if (v_strPriceAreaPortName != "")
                        {
                            v_strPriceAreaPortName = " " + v_strPriceAreaPortName;
                        }

                        v_str2 = v_str2 + v_strQuantity + v_strUnitPrice + v_strCurrencyType + v_strPriceArea + v_strPriceAreaPortName + ";";

                        Ltemp = Ltemp + v_str2 + "\r\n";
                    }


                    //amount
                    string v_str3 = "";
                    // The Amount line appears only when the amount or its currency is non-empty.
                    if (v_strPrice != "" || v_strCurrencyPrice != "")
                    {
                        v_str3 = v_str3 + "Amount:";

                        if (v_strPrice != "")
                        {
                            v_strPrice = " " + v_strPrice;
                        }
                        if (v_strCurrencyPrice != "")
                        {
                            v_strCurrencyPrice = " " + v_strCurrencyPrice;
                        }
                        v_str3 = v_str3 + v_strPrice + v_strCurrencyPrice + ";";

                        Ltemp = Ltemp + v_str3 + "\r\n";
                    }


                    //payment
                    string v_str4 = "";
                    // Payment, transport, both ports and insurance each produce one "Label:
                    // value;" line only when their field is non-empty.
                    if (v_strPayment != "")
                    {
                        v_str4 = v_str4 + "Payment: " + v_strPayment + ";";

                        Ltemp = Ltemp + v_str4 + "\r\n";
                    }

                    //运输方式
                    string v_str5 = "";
                    if (v_strTransportType != "")
                    {
                        v_str5 = v_str5 + "Means of Transport: " + v_strTransportType + ";";


                        Ltemp = Ltemp + v_str5 + "\r\n";
                    }

                    //port
                    string v_str6 = "";
                    if (v_strPortOfShipment != "")
                    {
                        v_str6 = v_str6 + "Port of Shipment: " + v_strPortOfShipment + ";";

                        Ltemp = Ltemp + v_str6 + "\r\n";
                    }

                    string v_str7 = "";
                    if (v_strPortOfDestination != "")
                    {
                        v_str7 = v_str7 + "Port of Destination: " + v_strPortOfDestination + ";";

                        Ltemp = Ltemp + v_str7 + "\r\n";
                    }

                    string v_str8 = "";
                    // Insurance is the last optional line, and the closing text follows after a
                    // blank line.
                    if (v_strInsurance != "")
                    {
                        v_str8 = v_str8 + "Insurance: " + v_strInsurance + ";";


                        Ltemp = Ltemp + v_str8 + "\r\n";

                    }
                    #endregion
                }
                #endregion

                Ltemp = Ltemp + "\r\n" + mailtext2;

                Return = Ltemp;
            }
            #endregion

            #region 接受报价邮件
            // Type "4" is rendered with the MailTypeAcceptOffer section. It uses one product with
            // fields a11 through i11 and no amount, transport, port or insurance lines.
            if (C0216 == "4")
            {
                //读取discuss邮件XML
                XmlDocument root = new XmlDocument();
                root.LoadXml(C0213);
                #region 变量赋值
                string t3 = root.DocumentElement.SelectSingleNode("//MailXMLText/t3").InnerText;

                string t5 = root.DocumentElement.SelectSingleNode("//MailXMLText/t5").InnerText;

                string t7 = root.DocumentElement.SelectSingleNode("//MailXMLText/t7").InnerText;

                string t8 = root.DocumentElement.SelectSingleNode("//MailXMLText/t8").InnerText;

                string t9 = root.DocumentElement.SelectSingleNode("//MailXMLText/t9").InnerText;
                #endregion

                //MailTemplateStr=mailtemplatestr.xml模板
                string MailTemplateStr = XsltReader.Read("xml-MailTemplate.xml");

                XmlDocument MailMoule = new XmlDocument();
                MailMoule.LoadXml(MailTemplateStr);

                #region 从模板中调取内容

                #region 调取t3
                XmlNode node1 = MailMoule.SelectSingleNode("//root/MailTypeAcceptOffer/TemplateTextStart/TemplateTextStartNode[@id='" + t3 + "']");
                string mailtext1 = "";
                if (node1 != null)
                {
                    mailtext1 = node1.SelectSingleNode("MailText").InnerText;

                    mailtext1 = mailtext1.Replace("\r\n", "");

                    mailtext1 = mailtext1.Replace("\t", "");
                    Ltemp = mailtext1 + "\r\n\r\n";
                }

                #endregion


                #region 调取t5
                XmlNode node2 = MailMoule.SelectSingleNode("//root/MailTypeAcceptOffer/TemplateTextEnd/TemplateTextEndNode[@id='" + t5 + "']");
                string mailtext2 = "";
                if (node2 != null)
                {
                    mailtext2 = node2.SelectSingleNode("MailText").InnerText;

                    mailtext2 = mailtext2.Replace("\r\n", "");

                    mailtext2 = mailtext2.Replace("\t", "");
                    mailtext2 = mailtext2 + "\r\n\r\n" + t7 + "\r\n" + t8 + "\r\n" + t9;
                }
                #endregion
                #endregion

                #region 取p1
                for (int j = 1; j <= 1; j++)
                {
                    string Product = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/a" + j + "1").InnerText;

                    string Catalog = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/b" + j + "1").InnerText;

                    string ProductVarietie = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/c" + j + "1").InnerText;

                    string v_strQuantity = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/d" + j + "1").InnerText;

                    string v_strUnitPrice = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/e" + j + "1").InnerText;

                    string v_strCurrencyType = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/f" + j + "1").InnerText;

                    string v_strPriceArea = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/g" + j + "1").InnerText;

                    string v_strPriceAreaPortName = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/h" + j + "1").InnerText;


                    // Payment is read from element i here, while the type "2" layout reads it from
                    // k.
                    string v_strPayment = root.DocumentElement.SelectSingleNode("//MailXMLText/p" + j + "/i" + j + "1").InnerText;


                    #region v_str

                    Ltemp = Ltemp + "Product:" + Product + ";\r\n";

                    //数量
                    string v_str1 = "";

                    if (ProductVarietie != "")
                    {
                        ProductVarietie = " " + ProductVarietie + ";";
                    }
                    else if (Catalog != "")
                    {
                        Catalog = " " + Catalog + ";";
                    }


                    v_str1 = Catalog + ProductVarietie;

                    if (v_str1 != "")
                    {
                        Ltemp = Ltemp + "Quantity:" + v_str1 + "\r\n";
                    }



                    //unit price
                    string v_str2 = "";
                    if (v_strQuantity != "" || v_strUnitPrice != "" || v_strCurrencyType != "" || v_strPriceArea != "" || v_strPriceAreaPortName != "")
                    {
                        v_str2 = v_str2 + "Unit Price:";

                        if (v_strQuantity != "")
                        {
                            v_strQuantity = " " + v_strQuantity;
                        }
                        if (v_strUnitPrice != "")
                        {
                            v_strUnitPrice = " " + v_strUnitPrice;
                        }
                        if (v_strCurrencyType != "")
                        {
                            v_strCurrencyType = " PER " + v_strCurrencyType;
                        }
                        if (v_strPriceArea != "")
                        {
                            v_strPriceArea = " " + v_strPriceArea;
                        }
                        if (v_strPriceAreaPortName != "")
                        {
                            v_strPriceAreaPortName = " " + v_strPriceAreaPortName;
                        }

                        v_str2 = v_str2 + v_strQuantity + v_strUnitPrice + v_strCurrencyType + v_strPriceArea + v_strPriceAreaPortName + ";";

                        Ltemp = Ltemp + v_str2 + "\r\n";
                    }


                    //payment
                    string v_str4 = "";
                    if (v_strPayment != "")
                    {
                        v_str4 = v_str4 + "Payment: " + v_strPayment + ";";

                        Ltemp = Ltemp + v_str4 + "\r\n";
                    }
                    #endregion
                }
                #endregion

                Ltemp = Ltemp + "\r\n" + mailtext2;

                Return = Ltemp;
            }
            #endregion
            // The four branches test distinct C0216 values, so at most one rewrites the result
            // before it is returned.
            return Return;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Both event delegates take the same OperationResult, the type that carries Success or Fail
    /// and a cause text.
    /// </summary>
    public delegate void SyncMessageListTableDelegate(OperationResult result);
    //ReadmessageDelegate
    public delegate void ReadmessageDelegate(OperationResult result);
}

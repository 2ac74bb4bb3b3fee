/*
 * Runs the bank page that opens a general account for the logged-in user over a server session.
 * OnPageLoad and RequestOperation each store an outgoing CommonMessage in tempMessage and start a
 * session. Session_Started validates the account, and a 34310 reply with Int0 0 sends the stored
 * message and marks an operation as pending. Replies are passed onto the form's thread: 32803
 * fills the money-type list through XSLT, and 32801 reports the account result. BoForm must be
 * assigned before any session starts, because every reply handler writes to that form.
 */
using System;
using System.Web;
using System.Windows.Forms;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using mshtml;

namespace Sydelia.SimTradeV4.Client.Bank
{
    public class BankOpenAccountOperation : IBankOperation, ISessionUser
    {

        #region IBankOperation 成员
        /// <summary>
        /// Holds the message sent after the account check passes. Each call that starts a session
        /// overwrites it, so the most recent caller decides what is sent.
        /// </summary>
        private CommonMessage tempMessage = null;
        private BankOperationForm boForm = null;
        /// <summary>
        /// Set to true when tempMessage is sent and reset when a 32801 or 32803 reply arrives. If
        /// it is still true when the session closes, Session_Closed reports a lost connection.
        /// </summary>
        private Boolean hasPendingOperation = false;
        public void OnPageLoad()
        {
            try
            {
                // Carries only the username. The 32803 reply handled below brings the XML that
                // LoadMoneyType renders.
                tempMessage = new CommonMessage(32802);
                tempMessage.String0 = ApplicationManager.Instance.Account.Username;

                SessionHelper.Start(this);
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }
        public string BankPageURL
        {
            get
            {
                return "html-bank-openaccount.htm";
            }
        }

        public BankOperationForm BoForm
        {
            set
            {
                boForm = value;
                String uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
                // Tag always holds the Chinese title. Only Text follows the UI language, using
                // English for any setting other than Default.
                boForm.Tag = "开立一般账户";
                if (String.Equals(uiLanguage, "Default"))
                {
                    boForm.Text = "开立一般账户";
                }
                else
                {
                    boForm.Text = "Open an Account";
                }
            }
        }
        public void RequestOperation(String string0, String string1, String string2)
        {
            // Only string0 is sent; string1 and string2 are not used.
            tempMessage = new CommonMessage(32800);
            tempMessage.String0 = ApplicationManager.Instance.Account.Username;
            tempMessage.String1 = string0;
            SessionHelper.Start(this);
        }

        #endregion

        #region ISessionUser 成员

        public void Session_Started(object sender, SessionEventArgs e)
        {
            // Reads tempMessage.Id, so tempMessage must be set before SessionHelper.Start is
            // called, as both callers do.
            SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
        }

        public void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                // Passes the reply to the form's UI thread without waiting, because the handler
                // touches form controls.
                boForm.BeginInvoke(new SessionMessageReceivedDelegate(SessionMessageReceivedHandler), new Object[] { e });
                return;

            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }
        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage message = e.Message as CommonMessage;

                switch (message.Id)
                {
                    case 34310:
                        // A non-zero Int0 sends nothing and leaves the session to the caller.
                        if (message.Int0 == 0)
                        {
                            hasPendingOperation = true;
                            SessionHelper.Send(e.Session, tempMessage);
                        }
                        break;
                    case 32801:
                        hasPendingOperation = false;
                        if (message.Int0 == -1)
                        {
                            boForm.ShowInfo("数据在服务器验证失败，请联系管理员。");
                        }
                        else if (message.Int0 == 0)
                        {
                            // On success the A08 and R01 tables are synced first. Only if that
                            // succeeds is the page reloaded through OnPageLoad, which replaces
                            // tempMessage and starts a new session.
                            SyncTablesHelper stHelper = new SyncTablesHelper();
                            if (stHelper.Sync(new String[] { "A08", "R01" }))
                            {
                                OnPageLoad();
                                boForm.ShowInfo("开户成功");
                            }
                            else
                            {
                                boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate1(boForm.ShowInfo), "同步失败。");
                            }
                        }
                        else
                        {
                            boForm.ShowInfo(String.Format(@"开户失败，错误号：{0}", message.Int0));
                        }
                        // The session is stopped for every 32801 outcome, whether it succeeded or
                        // failed.
                        SessionHelper.Stop(e.Session);
                        break;
                    case 32802:
                        break;
                    case 32803:
                        hasPendingOperation = false;
                        if (message.Int0 == 0)
                        {
                            LoadMoneyType(message.String0);
                        }
                        else
                        {
                            boForm.ShowInfo("数据在服务器验证失败，请联系管理员。");
                            // A failed check closes the whole form, not just the session.
                            boForm.Close();
                        }
                        SessionHelper.Stop(e.Session);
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
            try
            {
                SessionHelper.UnLoadEvent(e.Session, this);
                if (hasPendingOperation)
                {
                    SessionHelper.ProcessException(new System.Exception("服务器断掉了连接，点确定后关闭窗口。"));
                }
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }

        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            SessionHelper.ProcessException(e.Cause);
        }




        #endregion
        private void LoadMoneyType(String xmlData)
        {
            try
            {

                IHTMLElement element1 = WebPageProcessor.GetHTMLElement(boForm.WBrowser, "moneytype");

                // The stylesheet name is derived from BankPageURL, so html-bank-openaccount.htm
                // uses html-bank-openaccount.xslt. The transformed markup replaces the inner HTML
                // of the element found by moneytype.
                element1.innerHTML = XsltReader.Transform(xmlData, this.BankPageURL.Replace(".htm", ".xslt"));
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }
    }
}

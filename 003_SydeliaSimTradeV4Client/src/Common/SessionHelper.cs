/*
 * Static helpers manage one messaging session for an ISessionUser. Start creates a session from
 * the application's connectivity settings, routes its four events to the user's handlers and
 * starts it. Stop closes the session, and UnLoadEvent detaches those handlers. ValidateAccount
 * builds an account validation request from the current account's credentials and sends it through
 * Send, and failures on these paths are logged by ProcessException instead of being thrown.
 */
using System;
using Sydelia.March;
using Sydelia.March.Utility;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// 会话协助类
    /// </summary>
    public class SessionHelper
    {
        public static string AudioServerIP;
        public static string AudioServerPort;

        /// <summary>
        /// 启动新的会话
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static ISession Start(ISessionUser user)
        {
            try
            {
                ISession session = null;

                // The handlers are attached before Start is called, so every event the session
                // raises after starting reaches the user.
                session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);                
                session.Started += new SessionEventHandler(user.Session_Started);
                session.MessageReceived += new SessionEventHandler(user.Session_MessageReceived);
                session.Closed += new SessionEventHandler(user.Session_Closed);
                session.ExceptionCaught += new ExceptionEventHandler(user.Session_ExceptionCaught);

                session.Start();

                return session;
            }
            catch (Exception ex)
            {
                // Any failure in creating, wiring or starting is logged and becomes a null return,
                // so callers must check the result before using it.
                ProcessException(ex);
                return null;
            }
        }

        /// <summary>
        /// 关闭会话
        /// </summary>
        public static void Stop(ISession session)
        {
            // A null session or one that has not started is left alone, so calling Stop twice or
            // before Start does nothing.
            if (session != null && session.IsStarted)
            {
                session.Close();
            }
        }
        /// <summary>
        /// 删除注册的消息处理事件，以免应用程序关闭时再次捕获消息
        /// </summary>
        /// <param name="user"></param>
        public static void UnLoadEvent(ISession session, ISessionUser user)
        {
            if (session != null)
            {
                // Removal works with newly built delegates because .NET delegate equality compares
                // the target object and the method, so these match the delegates added in Start.
                session.Started -= new SessionEventHandler(user.Session_Started);
                session.MessageReceived -= new SessionEventHandler(user.Session_MessageReceived);
                session.Closed -= new SessionEventHandler(user.Session_Closed);
                session.ExceptionCaught -= new ExceptionEventHandler(user.Session_ExceptionCaught);
            }
        }
                        
        /// <summary>
        /// 验证操作员有效性
        /// </summary>
        /// <param name="message"></param>
        public static void ValidateAccount(ISession session, ref bool hasPendingOperation, int messageId)
        {
            try
            {
                // The pending flag is set before sending and is not cleared here, even when
                // sending fails and the exception is only logged.
                hasPendingOperation = true;

                CommonMessage cm = new CommonMessage((int)MessageID.ValidateAccountRequest);
                cm.String0 = ApplicationManager.Instance.Account.Username;
                cm.String1 = ApplicationManager.Instance.Account.Password;

                Send(session, cm);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message"></param>
        public static void Send(ISession session, CommonMessage message)
        {
            try
            {
                // Exceptions from sending are logged and swallowed, including the one a null
                // session causes, so the caller gets no sign that the message was not sent.
                session.Send(message);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }
        public static void ProcessException(Exception ex)
        {
            // Writes the exception at Failure level with "SessionHelper" as the source and does
            // not rethrow it.
            LogManager.Instance.Write(LogLevel.Failure, "brabera", 0, "SessionHelper", ex);
        }
    }
}

/*
 * Runs one business operation as a fixed chain of checks followed by a network exchange. Execute
 * calls the step checks, a used-product check, the injected document check, an optional document
 * validation and Process in turn, and returns at the first stage whose result is not Success. It
 * then lets the subclass prepare a clear-up message and sends it. Network work goes through
 * SessionHelper: StartNet starts a session with this object as event handler and blocks on a
 * ManualResetEvent that the session callbacks set when the exchange ends, fails or closes early.
 * Every stage writes into the one m_result object that Execute returns.
 */
using System;
using System.Threading;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.CheckDocFolder;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public abstract class OperationProcessorBase : IOperationProcessor, ISessionUser
    {
        protected bool bCheckProduct = false;//是否检查已使用过的产品
        protected bool bValidateDocs = true; //是否通过了单据完整性检查

        /// <summary>
        /// True from the moment the queued message is sent after login until StopNet;
        /// Session_Closed uses it to tell an early disconnect from a normal close.
        /// </summary>
        private bool hasPendingOperation;
        /// <summary>
        /// Created unsignalled; StopNet, Session_Closed and Session_ExceptionCaught set it to
        /// release StartNet, which resets it afterwards for the next exchange.
        /// </summary>
        private ManualResetEvent syncSessionResetEvent;
        /// <summary>
        /// The message sent once the account check succeeds; it must be built before each StartNet,
        /// and its Id is also handed to the account check in Session_Started.
        /// </summary>
        protected CommonMessage tempMessage;
        protected OperationResult m_result;

        private OperationDataBase m_OperationData;
        protected OperationDataBase OperationData
        {
            get
            {
                if (m_OperationData == null)
                {
                    // SetOperationData must run before Execute reaches any stage that reads this.
                    throw new ArgumentNullException("OperationData为空，请赋值。");
                }
                return m_OperationData;
            }
            set
            {
                m_OperationData = value;
            }
        }

        private ICheckDocsBehavior m_CheckDocsBehavior = null;
        protected ICheckDocsBehavior CheckDocsBehavior
        {
            get
            {
                if (m_CheckDocsBehavior == null)
                {
                    // Same rule as OperationData: SetCheckDocsBehavior must run before Execute
                    // reaches the document check.
                    throw new System.ArgumentNullException("m_CheckDocsBehavior", "没有给m_CheckDocsBehavior赋值");
                }

                return m_CheckDocsBehavior;
            }
            set
            {
                m_CheckDocsBehavior = value;
            }

        }

        public OperationProcessorBase()
        {
            syncSessionResetEvent = new ManualResetEvent(false);
            m_result = new OperationResult();
        }

        public OperationResult Execute()
        {

            // CheckSteps and the later stages receive m_result by ref, so inside them result and
            // m_result are the same object.
            CheckSteps(ref m_result);
            if (!IsPass(ref m_result))
            {
                return m_result;
            }

            // ResetResult sets Fail with a default message before each stage, so a stage that
            // never sets Success counts as failed. It leaves Tag alone, so a Tag written by
            // Process survives into ClearUp.
            ResetResult();  //清空m_result,否则影响以下条件检查
            CheckProduct(ref m_result);
            if (!IsPass(ref m_result))
            {   //使用了已使用过的产品
                return m_result;
            }

            ResetResult();
            this.CheckDocsBehavior.CheckDocs(this.OperationData, ref m_result);
            if (!IsPass(ref m_result))
            {   //单据完整性不符合出口要求
                return m_result;
            }

            ResetResult();

            // bValidateDocs starts true and is protected, so a subclass can turn this extra
            // validation off; on failure the validator's message becomes the cause content.
            if (bValidateDocs)
            {
                CheckDocsResult checkResult = CheckDocsMachine.Validate(OperationData.M0101, OperationData.DanJuList);
                if (checkResult.Result == CDResult.Success)
                {
                    m_result.Result = OTResult.Success;
                }
                else
                {
                    m_result.Result = OTResult.Fail;
                    m_result.Cause.Title = null;
                    m_result.Cause.Content = checkResult.Cause.Message;
                }

                if (!IsPass(ref m_result))
                {   //单据完整性不符合要求
                    return m_result;
                }
                ResetResult();  //清空m_result,否则影响以下条件处理
            }

            Process(ref m_result);  //完成了通道层的聊天工作
            if (!IsPass(ref m_result))
            {   //办理失败则不进行后续处理工作
                return m_result;
            }
            ResetResult();  //清空m_OperationResult,否则影响以下后续处理方式的获取

            // The clear-up message is created before ClearUp so the subclass can fill its fields,
            // and StartNet sends it after login. No pass check follows ClearUp, so whatever it set
            // is returned unless the exchange overwrites it with a failure.
            tempMessage = new CommonMessage(MessageId.OperationClearUpByClient);
            ClearUp(m_result.Tag, ref m_result);  //获取后续处理方式

            StartNet();
            return m_result;		//返回办理结果
        }

        private void ResetResult()
        {
            m_result.Result = OTResult.Fail;
            m_result.Cause.Title = null;
            m_result.Cause.Content = "办理业务失败，请重新办理。";
            m_result.Cause.Grade = 0;
        }

        protected void StartNet()
        {
            //启动网络
            SessionHelper.Start(this);

            //注：Session_MessageReceived()会被调用，然后会传出信号
            if (syncSessionResetEvent.WaitOne(120000, false) == false)
            {
                // After 120000 ms (two minutes) with no signal, the result becomes a timeout
                // failure no matter what the stages had set.
                m_result.Result = OTResult.Fail;
                m_result.Cause.Title = null;
                m_result.Cause.Content = "网络连接超时，请重新办理。";
                m_result.Cause.Grade = 0;
                LogManager.Instance.Write(LogLevel.ERROR, "OperationProcessorBase::StartNet - syncSessionResetEvent.WaitOne超时了");
            }
            // Reset runs whether the wait succeeded or timed out, so a second StartNet in the same
            // Execute (CheckProduct, then clear-up) waits afresh.
            syncSessionResetEvent.Reset();
        }

        /// <summary>
        /// 完成报文交换后要完成的工作
        /// </summary>
        /// <param name="session"></param>
        protected void StopNet(ISession session)
        {
            // Cleared before stopping the session, so the Session_Closed call this triggers does
            // not report a disconnect failure.
            hasPendingOperation = false;

            //关闭网络
            SessionHelper.Stop(session);

            //注Session_Closed()会被调用
            syncSessionResetEvent.Set();
        }

        /// <summary>
        /// 判断办理结果是否通过
        /// </summary>
        /// <param name="result">业务逻辑层的办理结果</param>
        /// <returns>true为通过，false为没有通过</returns>
        private bool IsPass(ref OperationResult result)
        {
            // Only Success passes; every other OTResult value stops Execute.
            if (result.Result != OTResult.Success)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 执行办理业务必须的过程，包括任何网络传输以及数据准备等工作
        /// </summary>
        /// <returns>true表示办理成功，false表示办理失败</returns>
        protected virtual void Process(ref OperationResult result)
        {
            result.Result = OTResult.Success;
        }

        /// <summary>
        /// 判断是否使用的是已使用过的产品
        /// </summary>
        /// <param name="result">办理结果</param>
        /// <returns>检查结果，假定符合下一步的流程则返回true，否则返回false</returns>
        private void CheckProduct(ref OperationResult result)
        {
            // With the check on and field M0049 not "Y", the server is asked and
            // ProcessCheckProduct sets the outcome from its reply. With M0049 "Y" or the check
            // off, the step passes without network use.
            if (bCheckProduct)
            {
                if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, (int)BankField.已经出口使用过M0049).Equals("Y"))
                {
				    tempMessage = new CommonMessage((int)(MessageId.NormalBankOperation_CheckProduct));
				    tempMessage.Int0 = OperationData.OperationNo;
				    tempMessage.String0 = OperationData.M0101;
				    StartNet();
                }
                else
                {
                    m_result.Result = OTResult.Success;
                }
            }
            else
            {
                m_result.Result = OTResult.Success;
            }

            // Called from Execute with ref m_result, result and m_result are one object, so this
            // copy changes nothing there; it matters only for a caller passing a different result.
            result.Result = m_result.Result;
        }

        /// <summary>
        /// 如果配证成功则向服务器发起确认操作，失败则结束本次操作
        /// </summary>
        /// <param name="bPass">是否配证成功</param>
        /// <param name="result">业务逻辑层的办理结果</param>
        protected virtual void ProcessCheckProduct(bool bPass, ref OperationResult result)
        {
            // The base treats any reply as passing; a subclass overrides this to act on bPass.
            result.Result = OTResult.Success;
        }

        /// <summary>
        /// 办理原因对象
        /// </summary>
        /// <param name="otResult">原因对象</param>
        /// <param name="result">原因对象</param>
        /// <param name="title">原因对象</param>
        /// <param name="content">原因对象</param>
        /// <param name="grade">原因对象</param>
        protected void SetOperationResult(ref OperationResult otResult, OTResult result, String title, String content, int grade)
        {
            otResult.Result = result;
            otResult.Cause.Title = title;
            otResult.Cause.Content = content;
            otResult.Cause.Grade = grade;
        }

        #region SessionHandler

        public void Session_Started(object sender, SessionEventArgs e)
        {
            // The session begins with an account check, whose reply arrives as VerifyAccountReply
            // in Session_MessageReceived.
            SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
        }

        public virtual void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage message = e.Message as CommonMessage;

                switch (message.Id)
                {
                    case (int)(MessageId.cCheckProductReply):
                        // An Int0 of 0 in the reply means the product check passed.
                        ProcessCheckProduct(message.Int0 == 0 ? true : false, ref m_result);
                        StopNet(e.Session);
                        break;
                    case (int)(MessageId.OperationClearUpByClientReply):
                        {
                            // A non-zero Int0 is an error number; it is logged, and the result
                            // becomes a failure before the session is stopped.
                            if (message.Int0 != 0)
                            {
                                LogManager.Instance.Write(LogLevel.ERROR, string.Format("OperationClearUpByClientReply 失败，错误号为：{0}", message.Int0));
                                m_result.Result = OTResult.Fail;
                                m_result.Cause.Title = null;
                                m_result.Cause.Content = "业务没有成功处理，请重新办理。";
                                m_result.Cause.Grade = 0;
                            }
                            StopNet(e.Session);
                        }
                        break;
                    case (int)(MessageId.VerifyAccountReply):
                        // A failed login fails the operation and ends the wait of StartNet.
                        if (message.Int0 == 0)
                        {	//登录账户成功
                            // Set before sending, so a close before the reply arrives counts as a
                            // failure in Session_Closed.
                            hasPendingOperation = true;
                            e.Session.Send(tempMessage);
                        }
                        else
                        {
                            m_result.Result = OTResult.Fail;
                            m_result.Cause.Title = null;
                            m_result.Cause.Content = "办理业务失败，请重新办理。";
                            m_result.Cause.Grade = 0;
                            StopNet(e.Session);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception cause)
            {
                // Any exception while handling a message, including a message that is not a
                // CommonMessage (the as cast then yields null), fails the operation and stops the
                // session so StartNet is released.
                m_result.Result = OTResult.Fail;
                m_result.Cause.Title = null;
                m_result.Cause.Content = "网络连接出错，请重新办理。";
                m_result.Cause.Grade = 0;
                StopNet(e.Session);
                SessionHelper.ProcessException(cause);
            }
        }

        /// <summary> 当关闭连接后，该函数自动被调用，
        /// 并结束session的send/Receive </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Session_Closed(object sender, SessionEventArgs e)
        {
            // Only a close while a reply is still awaited is a failure; this path signals the
            // event itself because StopNet never ran.
            if (hasPendingOperation)
            {
                m_result.Result = OTResult.Fail;
                m_result.Cause.Title = null;
                m_result.Cause.Content = "服务器断开了连接,因为客户端传入了非法的字符串";

                syncSessionResetEvent.Set();
            }

            SessionHelper.UnLoadEvent(e.Session, this);
        }

        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            // Signals the wait directly, without stopping the session.
            m_result.Result = OTResult.Fail;
            m_result.Cause.Title = null;
            m_result.Cause.Content = "网络连接出错，请重新办理。";
            m_result.Cause.Grade = 0;

            SessionHelper.ProcessException(e.Cause);
            syncSessionResetEvent.Set();
        }
        #endregion

        #region IOperationProcessor 成员

        /// <summary>
        /// Keeps the reference given, so callers sharing one data object see the same instance; a
        /// type that is not OperationDataBase yields null, and the OperationData getter then
        /// throws.
        /// </summary>
        public void SetOperationData(IOperationData data)
        {
            //不可改为common，需要common和unicode共享一份数据
            OperationData = data as OperationDataBase;
        }

        public void SetCheckDocsBehavior(ICheckDocsBehavior behavior)
        {
            this.CheckDocsBehavior = behavior;
        }
        #endregion

        /// <summary>
        /// 业务流程的检查的代码
        /// </summary>
        /// <param name="result">返回办理的结果</param>
        /// <returns>检查结果，假定符合下一步的流程则返回true，否则返回false</returns>
        protected abstract void CheckSteps(ref OperationResult result);

        /// <summary>
        /// 业务流程的后续处理方式的代码
        /// </summary>
        /// <param name="tag">由通道层返回给业务逻辑层的参数，该参数决定着应该采用什么方式来处理后面的业务</param>
        /// <param name="result">办理结果。在这里办理结果表示的是采用了什么后续处理方式，而不是本此办理的业务的结果</param>
        protected abstract void ClearUp(string tag, ref OperationResult result);
    }
}

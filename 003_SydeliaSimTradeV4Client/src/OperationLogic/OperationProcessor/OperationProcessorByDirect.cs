/*
 * Base for operations that run three stages, CheckSteps, Process and ClearUp, and that exchange
 * messages with the server over a session. Execute stops at the first stage that leaves a result
 * other than Success. In Process a subclass sets tempMessage and calls StartNet, which starts a
 * session and blocks until StopNet signals or 120 seconds pass. Once the session starts, the
 * account is validated: a zero reply sends tempMessage, and a nonzero or unexpected reply calls
 * StopNet. OperationData and CheckDocsBehavior must be assigned first, because their getters throw
 * while unset.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public abstract class OperationProcessorByDirect : IOperationProcessor, ISessionUser
    {
        protected abstract void CheckSteps(ref OperationResult result);

        protected abstract void Process(ref OperationResult result);

        protected abstract void ClearUp(ref OperationResult result);

        //业务处理类是否有普通业务在处理的标志
        private Boolean hasPendingOperation;
        //同步Session请求资源
        private ManualResetEvent syncSessionResetEvent;
        //需要进行处理的数据
        protected CommonMessage tempMessage;

        public OperationProcessorByDirect()
        {
            // Created unsignaled, so StartNet blocks until StopNet sets it or the timeout ends.
            syncSessionResetEvent = new ManualResetEvent(false);
        }

        //操作相关数据就应该是操作所需的参数
        private OperationData.OperationDataByDirect m_OperationData;
        protected OperationData.OperationDataByDirect OperationData
        {
            get
            {
                if (null == m_OperationData)
                {
                    throw new ArgumentNullException("OperationData为空，请赋值。");
                }
                return m_OperationData;
            }
            set
            {
                m_OperationData = value;
            }
        }

        /// <summary>
        /// 操作执行
        /// </summary>
        public OperationResult Execute()
        {
            // Process runs only if CheckSteps leaves Success, and ClearUp only if Process does.
            // Whatever ClearUp sets is returned unchanged.
            OperationResult operationResult = new OperationResult();

            //检查步骤
            CheckSteps(ref operationResult);
            if (!IsPass(ref operationResult))
            {
                return operationResult;
            }

            // 处理逻辑步骤
            Process(ref operationResult);
            if (!IsPass(ref operationResult))
            {
                return operationResult;
            }

            //结尾步骤，数据刷新等
            ClearUp(ref operationResult);
            return operationResult;
        }

        /// <summary>
        /// IOperationProcessor 接口实现——将数据设置给操作类
        /// </summary>
        /// <param name="data"></param>
        public void SetOperationData(IOperationData data)
        {
            // The 'as' cast stores null for data of any other type, so the error surfaces at the
            // first OperationData read, not here.
            this.OperationData = data as OperationData.OperationDataByDirect;
        }

        //检查单据文件夹的行为对象
        private ICheckDocsBehavior m_CheckDocsBehavior = null;
        protected ICheckDocsBehavior CheckDocsBehavior
        {
            get
            {
                if (null == m_CheckDocsBehavior)
                {
                    throw new ArgumentNullException("m_CheckDocsBehavior", "没有给m_CheckDocsBehavior赋值");
                }
                return m_CheckDocsBehavior;
            }
            set
            {
                m_CheckDocsBehavior = value;
            }
        }

        /// <summary>
        /// IOperationProcessor接口实现——将检查单据文件夹行为对象设置给操作类
        /// </summary>
        /// <param name="behavior"></param>
        public void SetCheckDocsBehavior(ICheckDocsBehavior behavior)
        {
            this.CheckDocsBehavior = behavior;
        }

        /// <summary>
        /// 成功与失败验证
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected bool IsPass(ref OperationResult result)
        {
            // Any value other than Success, including SyncData, counts as a stop here.
            if (result.Result != OTResult.Success)
            {
                return false;
            }
            return true;
        }

        protected void StartNet()
        {
            SessionHelper.Start(this);
            // Waits at most 120000 ms and then returns whether or not a reply arrived. Reset
            // rearms the event for the next StartNet on this instance.
            syncSessionResetEvent.WaitOne(120000, false);
            syncSessionResetEvent.Reset();
        }

        protected void StopNet(ISession session)
        {
            // Signals before stopping the session, so the thread waiting in StartNet is released
            // first.
            hasPendingOperation = false;
            syncSessionResetEvent.Set();
            SessionHelper.Stop(session);
        }

        protected void SetOperationResult(ref OperationResult otResult, OTResult result, string title, string content,int grade)
        {
            otResult.Result = result;

            otResult.Cause.Title = title;
            otResult.Cause.Content = content;
            otResult.Cause.Grade = grade;
        }
        
        #region ISessionUser 成员
        /// <summary>
        /// 下层SESSION开始时的处理
        /// </summary>
        public void Session_Started(object sender, SessionEventArgs e)
        {
            // tempMessage must be set before StartNet, because its Id is read here. The flag is
            // passed by reference so the helper can update it.
            SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
        }

        /// <summary>
        /// 下层SESSION接收数据
        /// </summary>
        public virtual void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                CommonMessage reveiceMessage = e.Message as CommonMessage;
                int id = reveiceMessage.Id;
                // An Int0 of 0 on the validation reply means the account passed: the prepared
                // tempMessage is sent and StartNet keeps waiting. A nonzero code or any other
                // message ends the session and releases StartNet.
                if (id == (int)MessageType.BINARY_CF_ValidateAccount_Reply)
                {
                    if (reveiceMessage.Int0 == 0)
                    {
                        hasPendingOperation = true;
                        e.Session.Send(tempMessage);
                    }
                    else
                    {
                        StopNet(e.Session);
                    }
                }
                else
                {
                    StopNet(e.Session);
                }
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }


        public void Session_Closed(object sender, SessionEventArgs e)
        {
            // Detaches this object's handlers from the closed session.
            SessionHelper.UnLoadEvent(e.Session, this);
        }

        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            SessionHelper.ProcessException(e.Cause);
        }
        #endregion
    }
}

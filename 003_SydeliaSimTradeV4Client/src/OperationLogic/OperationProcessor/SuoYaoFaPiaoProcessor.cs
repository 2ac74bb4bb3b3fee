/*
 * Runs one client operation in three stages that share one flag. CheckSteps stops at the first
 * failing condition on OperationData and reports its code under title "X14". Process sends message
 * 32850 with the operation number, company number and M0101, calls StartNet, then reads
 * bReceiveSuoYaoFaPiaoReply. Session_MessageReceived sets that flag when reply 32851 arrives and
 * calls StopNet, and hands every other message to the base handler. ClearUp turns the same flag
 * into either a SyncData result or a failure.
 */
using System;
using Sydelia.March.Message.Binary;
using Sydelia.March;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    /// <summary>
    /// 索要发票处理逻辑类
    /// </summary>
    public class SuoYaoFaPiaoProcessor : Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor.OperationProcessorByDirect
    {
        /// <summary>
        /// Starts false and is set only when reply 32851 arrives, so without a reply both Process
        /// and ClearUp take their failure branches.
        /// </summary>
        private bool bReceiveSuoYaoFaPiaoReply = false;

        /// <summary>
        /// 检查索要发票操作条件
        /// </summary>
        /// <param name="result"></param>
        protected override void CheckSteps(ref OperationResult result)
        {
            // Each failed check returns at once, so only the first failing code ("107", "108" or
            // "109") is reported; the third check uses grade 1 where the other two use 0.
            if (1 == base.OperationData.M0107)
            {
                SetOperationResult(ref result, OTResult.Fail, "X14", "107", 0);
                return;
            }

            if(!OperationHelper.ReadString(base.OperationData, 21).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X14", "108", 0);
                return;
            }

            if (OperationHelper.ReadString(base.OperationData, 53).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X14", "109", 1);
                return;
            }

            result.Result = OTResult.Success;
        }


        /// <summary>
        /// 循环发送请求，直到接收反馈或发送失败为止。
        /// </summary>
        /// <param name="result"></param>
        protected override void Process(ref OperationResult result)
        {
            tempMessage = new CommonMessage(32850);

            tempMessage.Int0 = OperationData.OperationNo;
            tempMessage.String0 = OperationData.CompanyNo;
            tempMessage.String1 = OperationData.M0101;
            StartNet();

            // The flag is read as soon as StartNet returns, so success depends on the reply
            // handler having run by then.
            if (bReceiveSuoYaoFaPiaoReply)
            {
                result.Result = OTResult.Success;
            }
            else
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = "服务器处理索要发票失败。";
                result.Cause.Grade = 0;
            }
        }


        protected override void ClearUp(ref OperationResult result)
        {
            // Even after Process succeeded, a good reply becomes SyncData with tag "M01,R01" here,
            // carrying code "110" under title "X14" with grade 99.
            if (bReceiveSuoYaoFaPiaoReply)
            {
                result.Result = OTResult.SyncData;
                result.Tag = "M01,R01";
                result.Cause.Title = "X14";
                result.Cause.Content = "110";
                result.Cause.Grade = 99;
            }
            else
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = "索要发票失败，请联系开发人员。";
                result.Cause.Grade = 0;
            }
        }
        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage comMessage = e.Message as CommonMessage;
            if (comMessage.Id == 32851)
            {
                // An Int0 of 0 means success; any other value leaves the flag false and is logged
                // as the error number.
                bReceiveSuoYaoFaPiaoReply = comMessage.Int0 == 0 ? true : false;
                if (comMessage.Int0 != 0)
                {
                    LogManager.Instance.Write(LogLevel.Error, string.Format("SuoYaoFaPiaoReply 处理失败，错误号：{0}", comMessage.Int0));
                }
                // The session is stopped for both outcomes, which ends the network exchange
                // started in Process.
                StopNet(e.Session);
            }
            else
            {
                // Messages with any other id are passed on, so the base processor still handles
                // them.
                base.Session_MessageReceived(sender, e);
            }
        }
    }


}

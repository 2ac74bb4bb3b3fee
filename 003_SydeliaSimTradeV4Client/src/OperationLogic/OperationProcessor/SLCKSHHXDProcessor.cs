/*
 * Runs one operation that sends a RequestExportHeXiaoDan message over a session and waits for its
 * reply. CheckSteps rejects the operation when M0107 is 1, when flag position 5 of M0108 is not
 * "Y", or when flag position 19 is "Y", each with its own X5 content code. Process sends the
 * account, the operation number and an M28 XML built by PZ_Operation. The overridden handler marks
 * success on a zero reply code. ClearUp turns success into a SyncData result that names M01, M00
 * and R01.
 */
using System;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;
namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class SLCKSHHXDProcessor : OperationProcessorByDirect
    {
        #region 需要填写的方法
        protected override void CheckSteps(ref OperationResult result)
        {
            if (this.OperationData.M0107 == 1)
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "102",0);
                return;
            }
            // ReadString returns an empty string on any lookup failure, which fails this test and
            // reports "100". The same empty result passes the position-19 test.
            if (!OperationHelper.ReadString(this.OperationData, 5).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "100",0);//寄销合同只有做”寄销天津保税区监管仓库销售功能“申报才允许办理该业务
                return;
            }
            if (OperationHelper.ReadString(this.OperationData, 19).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "101",0);//该票合同的协议金额尚未支付，还不能办理该业务
                return;
            } 
            result.Result = OTResult.Success;     
        }

        protected override void Process(ref OperationResult result)
        {
            tempMessage = new CommonMessage((int)MessageType.BINARY_CF_RequestExportHeXiaoDan);
            tempMessage.String0 = this.OperationData.M0101;
            tempMessage.String1 = this.OperationData.OperationNo.ToString();
            PZ_Operation pzCreate = new PZ_Operation();
            tempMessage.String2 = pzCreate.CreatXml("M28");//核销单
            StartNet();
            // If StartNet timed out before the reply, the flag is still false and the result is
            // Fail.
            result.Result = bReceiveRequestExportHeXiaoDanReply ? OTResult.Success : OTResult.Fail;//通知客户端刷新的结果
        }

        protected override void ClearUp(ref OperationResult result)
        {
            // Replaces Success with SyncData, and that value is what Execute returns. Tag lists
            // the names the client refreshes, with content "103" and grade 99 as the message
            // shown.
            result.Result = OTResult.SyncData;
            result.Tag = "M01,M00,R01";
            result.Cause.Title = "X5";
            result.Cause.Content = "103";
            result.Cause.Grade = 99;//核销单打印成功
        }
        #endregion

        #region 私有变量及方法
        /// <summary>
        /// Starts false for each new instance and is never cleared in this class.
        /// </summary>
        bool bReceiveRequestExportHeXiaoDanReply = false;//申领出口核销单成功标志

        /// <summary>
        /// 会话数据接收处理，收到成功回复时标志为真
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage messg = e.Message as CommonMessage;
            int messgId = messg.Id;
            // Only this reply type is handled here, and StopNet runs on both outcomes so StartNet
            // returns. Any other message, including the account-validation reply, goes to the base
            // handler, which sends tempMessage.
            if (messgId == (int)MessageType.BINARY_CF_RequestExportHeXiaoDanReply)
            {
                messgId = messg.Int0;
                if (messgId == 0)
                {                    
                    bReceiveRequestExportHeXiaoDanReply = true;
                }
                else
                {
                    LogManager.Instance.Write(LogLevel.ERROR, String.Format("SLCKSHHXDProcessor业务失败，错误号：{0}", messg.Int0));
                }
                StopNet(e.Session);
            }
            else
            {
                base.Session_MessageReceived(sender, e);
            }
        }
        #endregion     
    }
}

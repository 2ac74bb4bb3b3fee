/*
 * Sends message 32821 carrying M0101, the operation number and the XML that CreatXml builds for
 * "M40", and reports success only when a 32822 reply with Int0 equal to 0 arrives. CheckSteps must
 * pass first; ClearUp then asks for a data sync.
 */
using System;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;

using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class SLJKFHHXDProcessor : OperationProcessorByDirect
    {
        bool bReceiveRequestImportHeXiaoDanReply = false;

        protected override void CheckSteps(ref OperationResult result)
        {
            // M0107 must be 1 and the text at position 6 must not be "Y"; these fail with causes
            // X8/401 and X8/402.
            if (!OperationData.M0107.Equals(1))
            {
                SetOperationResult(ref result, OTResult.Fail, "X8", "401", 0);
                return;
            }

            if (OperationHelper.ReadString(OperationData, 6).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X8", "402", 0);
                return;
            }

            result.Result = OTResult.Success;
        }

        protected override void Process(ref OperationResult result)
        {
            tempMessage = new CommonMessage(32821);

            tempMessage.String0 = OperationData.M0101;
            tempMessage.String1 = OperationData.OperationNo.ToString();
            PZ_Operation pzOpe = new PZ_Operation();
            tempMessage.String2 = pzOpe.CreatXml("M40");

            StartNet();
            // Only the reply handler sets the flag, so the result is Success only if that reply
            // arrived before StartNet returned.
            result.Result = bReceiveRequestImportHeXiaoDanReply ? OTResult.Success : OTResult.Fail;
        }

        protected override void ClearUp(ref OperationResult result)
        {
            // ClearUp requests a sync of M01, M00 and R01 with cause X8/403.
            result.Result = OTResult.SyncData;
            result.Tag = "M01,M00,R01";
            result.Cause.Title = "X8";
            result.Cause.Content = "403";
            result.Cause.Grade = 99;
        }

        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage message = e.Message as CommonMessage;

            int i = message.Id;
            // A 32822 reply stops the session whether it reports success or not; other messages go
            // to the base handler.
            if (i == 32822)
            {
                if (message.Int0 == 0)
                {
                    bReceiveRequestImportHeXiaoDanReply = true;
                }
                else
                {
                    LogManager.Instance.Write(LogLevel.Error, string.Format("RequestHeXiaoDanReply 业务失败，错误号：{0}", message.Int0));
                }
                StopNet(e.Session);
                return;
            }
            base.Session_MessageReceived(sender, e);
        }
    }
}

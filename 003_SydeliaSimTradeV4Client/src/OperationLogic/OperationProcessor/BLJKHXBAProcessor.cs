/*
 * Runs one operation step through the processor base: CheckSteps tests preconditions, Process
 * checks the documents and then asks the server to confirm the business, and ClearUp requests a
 * data sync. The server's answer arrives in Session_MessageReceived, which records success in
 * bProcessSuccess and stops the network session; Process reads that flag after StartNet.
 */
using System;
using Sydelia.Logger;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class BLJKHXBAProcessor : OperationProcessorByDirect
    {
        protected override void CheckSteps(ref OperationResult result)
        {
            OperationDataByBLJKHXBA operationData = this.OperationData as OperationDataByBLJKHXBA;
            // Checks run in order and the first failure ends them: M0107 equal to 2, then entry 47
            // read as "Y", each with its own cause code.
            if (2 == operationData.M0107)
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "700", 0);
                return;
            }
            if ("Y".Equals(OperationHelper.ReadString(operationData, 47)))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "705", 1);
                return;
            }
            // For M0105 of 1, entry 08 must be "Y"; for 3, entry 35 must be; any other M0105 value
            // needs neither.
            switch (operationData.M0105)
            {
                case 1:
                    if (!"Y".Equals(OperationHelper.ReadString(operationData, 08)))
                    {
                        SetOperationResult(ref result, OTResult.Fail, "X5", "701", 1);
                        return;
                    }
                    break;
                case 3:
                    if (!"Y".Equals(OperationHelper.ReadString(operationData, 35)))
                    {
                        SetOperationResult(ref result, OTResult.Fail, "X5", "702", 1);
                        return;
                    }
                    break;
            }
            result.Result = OTResult.Success;
        }

        protected override void Process(ref OperationResult result)
        {
            OperationDataByBLJKHXBA operationData = this.OperationData as OperationDataByBLJKHXBA;

            CheckDocsBehavior.CheckDocs(this.OperationData, ref result);
            // Stops on a failed document check before the server is contacted.
            if (!IsPass(ref result))
            {
                return;
            }
            // A validation failure carries its own message as the cause, with no title.
            CheckDocsResult ret = CheckDocsMachine.Validate(this.OperationData.M0101, operationData.DanJuList);
            if (CDResult.Fail == ret.Result)
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = ret.Cause.Message;
                return;
            }

            tempMessage = new CommonMessage((int)MessageType.BankConfirmBusiness);
            tempMessage.String0 = operationData.M0101;
            tempMessage.Int0 = operationData.OperationNo;
            StartNet();
            // The reply handler must already have set bProcessSuccess by the time StartNet
            // returns; if it has not, the step fails with a fixed message.
            if (false == this.bProcessSuccess)
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = "办理进口核销备案失败。";
                return;
            }

            result.Result = OTResult.Success;
        }

        protected override void ClearUp(ref OperationResult result)
        {
            result.Result = OTResult.SyncData;
            // Asks for M01, A04 and R01 to be refreshed after the step.
            result.Tag = "M01,A04,R01";

            result.Cause.Title = "X5";
            result.Cause.Content = "704";
            result.Cause.Grade = 99;
        }

        private bool bProcessSuccess = false;

        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage message = e.Message as CommonMessage;

            switch ((MessageType)message.Id)
            {
                case MessageType.BankConfirmBusinessReply:
                    // Only Int0 0 counts as success; any other code is logged with its number.
                    // Either way the network session is stopped.
                    if (0 == message.Int0)
                    {
                        bProcessSuccess = true;
                    }
                    else
                    {
                        LogManager.Instance.Write(LogLevel.Error, string.Format("BLJKHXBABySAFEReply 业务失败，错误号：{0}", message.Int0));
                    }
                    this.StopNet(e.Session);
                    break;
                default:
                    // Any other message is left to the base class.
                    base.Session_MessageReceived(sender, e);
                    break;
            }
        }
    }
}

/*
 * Checks and completes one operation on import verification data. CheckSteps runs four checks in a
 * fixed order and stops at the first failure, with title X5 and codes 800 to 803. It succeeds only
 * when all four checks pass. ClearUp fills the shared outgoing message and returns SyncData naming
 * three tables.
 */
using Sydelia.Logger;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    /// <summary>
    /// 作业流程——办理进口核销
    /// </summary>
    public class BLJKFHHXProcessor : OperationProcessorBase
    {
        protected override void CheckSteps(ref OperationResult result)
        {
            // The as cast gives null for any other data type, so this processor expects
            // OperationDataByBLJKFHHX.
            OperationDataByBLJKFHHX operationData = this.OperationData as OperationDataByBLJKFHHX;

            // Example: with M0107 equal to 2 the result is code 800, whatever the other fields
            // hold.
            if (operationData.M0107 == 2)
            {
                //文件传输单中核销标志为：不核销
                SetOperationResult(ref result, OTResult.Fail, "X5", "800", 0);
                return;
            }
            else if (OperationHelper.ReadString(operationData, 45) != "Y" && operationData.M0127 == 0)
            {
                //进口报关单只有收单之后才能操作
                SetOperationResult(ref result, OTResult.Fail, "X5", "801", 0);
                return;
            }
            else if (operationData.A0444 != (int)ReportType.进口报关单未核销 && operationData.A0444 != (int)ReportType.进口报关单已核销)
            {
                //报关单类型为：未核销、已核销；否则不能核销
                SetOperationResult(ref result, OTResult.Fail, "X5", "802", 0);
                return;
            }
            else if (OperationHelper.ReadString(operationData, 48) == "Y")
            {
                //已过最终核销日，不可办理核销
                SetOperationResult(ref result, OTResult.Fail, "X5", "803", 0);
                return;
            }

            result.Result = OTResult.Success;
        }

        protected override void ClearUp(string tag, ref OperationResult result)
        {
            // String0 joins seven fields with &; the fourth is empty and the sixth is the caller's
            // tag.
            tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}", this.OperationData.CompanyNo, "办理进口核销", this.OperationData.M0101, "",
                       this.OperationData.DanJuList, tag, this.OperationData.Reserve1);
            tempMessage.Int0 = this.OperationData.OperationNo;
            tempMessage.String1 = "43,0;40,0";//不更新状态
            tempMessage.Int1 = 48;


            // The result is SyncData with the table list M00,M01,R01 in Tag and X5/804 as the
            // cause at grade 99.
            result.Result = OTResult.SyncData;
            result.Tag = "M00,M01,R01";
            result.Cause.Title = "X5";
            result.Cause.Content = "804";
            result.Cause.Grade = 99;
        }
    }
}

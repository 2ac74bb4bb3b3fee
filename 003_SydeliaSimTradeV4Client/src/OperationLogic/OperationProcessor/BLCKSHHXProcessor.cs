/*
 * Runs the export collection write-off operation. CheckSteps tests the operation data in a fixed
 * order and stops at the first failure, reporting title X5 with a distinct code. ClearUp fills
 * tempMessage with the operation's details and marks the result for data sync.
 */
using System;
using System.Windows.Forms;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class BLCKSHHXProcessor : OperationProcessorBase
    {
        /// <summary>
        /// 定义操作涉及到单据的Start,OnlyPre,Rear,End相关处理
        /// </summary>
        /// <param name="result"></param>
        protected override void CheckSteps(ref OperationResult result)
        {
            //转向客户操作不校验权限,故在此处添加
            if (OperationData.M0107.Equals(1))
            {
                // M0107 equal to 1 fails at once with code 102, before any flag is read.
                SetOperationResult(ref result, OTResult.Fail, "X5", "102", 0);
                return;
            }

            // The value at index 5 must be exactly "Y"; anything else, including "y", fails with
            // 100.
            if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, 5).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "100", 0);
                return;
            }

            // Index 30 has the same rule and fails with 104.
            if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, 30).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "104", 0);
                return;
            }

            // The as cast needs OperationData to be an OperationDataByBaoJian, or ObjBaoJian is
            // null on the next line.
            OperationDataByBaoJian ObjBaoJian = OperationData as OperationDataByBaoJian;

            // Index 23 has to be "Y" only when M0105 is 4, and fails with 106 otherwise.
            if (ObjBaoJian.M0105.Equals(4))
            {
                if (!OperationHelper.ReadString((OperationDataByDirect)ObjBaoJian, 23).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X5", "106", 0);
                    return;
                }
            }

            // Index 32 works the other way: "Y" there fails with 105. Example: 5=Y, 30=Y, 32=N and
            // M0105 not 4 reach Success.
            if (OperationHelper.ReadString((OperationDataByDirect)OperationData, 32).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X5", "105", 0);
                return;
            }

            result.Result = OTResult.Success;
        }


      
        /// <summary>
        /// 清场操作，清除所有揽单的信息
        /// </summary>
        protected override void ClearUp(string tag, ref OperationResult result)
        {

            // String0 is seven values joined by '&': company number, two fixed operation names,
            // M0101, the document list, the tag and Reserve1.
            tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}", OperationData.CompanyNo, "办理出口核销",OperationData.M0101, "办理出口收汇核销", OperationData.DanJuList, tag, OperationData.Reserve1);
            tempMessage.Int0 = OperationData.OperationNo;
            tempMessage.String1 = "36,0;37,0;62,0;28,0;19,0";
            tempMessage.Int1 = 32;

            // SyncData with tag M00,M01,R01 and cause X5/204 at grade 99, while the check failures
            // above use grade 0.
            result.Result   = OTResult.SyncData;
            result.Tag      = "M00,M01,R01";
            result.Cause.Title   = "X5";
            result.Cause.Content = "204";
            result.Cause.Grade   = 99;
        }
    }
}

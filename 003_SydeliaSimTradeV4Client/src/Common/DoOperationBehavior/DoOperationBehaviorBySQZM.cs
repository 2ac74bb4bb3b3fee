/*
 * Builds the data for the OperationType.申请证明 operation from an M01 record and submits it. It
 * fetches the data object that OperationWaiter holds for that type, copies selected M01 fields,
 * the document list and the company number into it, and returns whatever TakeOrder returns.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    /// <summary>
    /// 名称:DoOperationBehaviorBySQZM
    /// 描述:上传申请证明
    /// </summary>
    public class DoOperationBehaviorBySQZM : IDoOperationBehavior
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="m01"></param>
        /// <param name="docList"></param>
        /// <param name="companyNo"></param>
        /// <param name="ctType"></param>
        /// <returns></returns>
        public OperationResult Execute(M01 m01, String docList, String companyNo, CompanyType ctType)
        {
            OperationDataBase data = OperationWaiter.Instance.GetOperationData(OperationType.申请证明) as OperationDataBase;
            data.M0101 = m01.M0101;
            data.M0107 = m01.M0107;
            data.M0108 = m01.M0108;
            data.M0131 = m01.M0131;
            data.DanJuList = docList;
            // OperationNo comes from M0102, the int number of the M01 record.
            data.OperationNo = m01.M0102;
            data.CompanyNo = companyNo;
            // Reserve1 carries the company type as the text of its integer enum value, e.g. a
            // CompanyType member with value 2 becomes "2".
            data.Reserve1 = Convert.ToInt32(ctType).ToString();
            return OperationWaiter.Instance.TakeOrder(OperationType.申请证明, data, ctType);                      
        }
    }
}

/*
 * Places the order for OperationType.申领出口收汇核销单: the operation data object is fetched from
 * OperationWaiter, filled from m01 and companyNo, and passed to TakeOrder, whose result is
 * returned.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorBySQCKSHHXD : IDoOperationBehavior
    {
        public OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
        {
            // The as-cast gives null if the stored data is not an OperationDataByDirect.
            OperationDataByDirect operationData = OperationWaiter.Instance.GetOperationData(OperationType.申领出口收汇核销单) as OperationDataByDirect;
            operationData.M0101 = m01.M0101;
            operationData.M0107 = m01.M0107;
            operationData.M0108 = m01.M0108;
            operationData.OperationNo = m01.M0102;
            operationData.CompanyNo = companyNo;
            return OperationWaiter.Instance.TakeOrder(OperationType.申领出口收汇核销单, operationData, ctType);
        }
    }
}

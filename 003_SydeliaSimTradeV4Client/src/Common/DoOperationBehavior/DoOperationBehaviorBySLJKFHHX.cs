/*
 * Copies the M01 record's M0101, M0107, M0108 and M0102 fields and the company number into the
 * operation data that OperationWaiter returns for one operation type. It then submits that data
 * through TakeOrder under the same type and the given company type, and returns TakeOrder's
 * result.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorBySLJKFHHX : IDoOperationBehavior
    {
        public OperationResult Execute(M01 m01, string docList, string companyNo,CompanyType ctType)
        {
            // The data object is fetched and submitted under the import payment type.
            OperationDataByDirect data = OperationWaiter.Instance.GetOperationData(OperationType.申领进口付汇核销单) as OperationDataByDirect;

            data.M0101 = m01.M0101;
            data.M0107 = m01.M0107;
            data.M0108 = m01.M0108;
            // OperationNo comes from M0102, not from a field of its own name.
            data.OperationNo = m01.M0102;
            
            data.CompanyNo = companyNo;
            
            return OperationWaiter.Instance.TakeOrder(OperationType.申领进口付汇核销单, data,ctType);
        }
    }
}

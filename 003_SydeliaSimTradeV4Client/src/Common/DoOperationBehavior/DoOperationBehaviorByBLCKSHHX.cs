/*
 * Fills the operation data object that OperationWaiter hands out for OperationType.办理出口收汇核销 with
 * values from the M01 record, the document list, the company number and the company type. It then
 * submits that object through OperationWaiter.TakeOrder and returns TakeOrder's result.
 */
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;
namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorByBLCKSHHX:IDoOperationBehavior
    {
        public OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
        {
            // GetOperationData must return an OperationDataByBaoJian for this operation type;
            // otherwise the as-cast yields null and the first assignment below throws.
            OperationLogic.OperationData.OperationDataByBaoJian data = OperationWaiter.Instance.GetOperationData(OperationType.办理出口收汇核销) as OperationLogic.OperationData.OperationDataByBaoJian;
            data.M0101 = m01.M0101;
            data.M0107 = m01.M0107;
            data.M0108 = m01.M0108;
            data.DanJuList = docList;
            data.OperationNo = m01.M0102;
            data.CompanyNo = companyNo;
            // Stores the enum's numeric value as text; for example, a CompanyType whose underlying
            // value is 2 becomes "2".
            data.Reserve1 = ((int)ctType).ToString();
            data.M0105 = m01.M0105;
            return OperationWaiter.Instance.TakeOrder(OperationType.办理出口收汇核销, data, ctType);
        }
    }
}

/*
 * Copies the M01 keys and the company number into the direct-operation data object for
 * OperationType.索要发票. It then places the order through OperationWaiter.TakeOrder and returns that
 * call's result.
 */
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;
namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
   public class DoOperationBehaviorBySuoYaoFaPiao:IDoOperationBehavior
    {
       public  OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
       {
            // The as-cast gives null unless GetOperationData returns an OperationDataByDirect for
            // this type, and the next line would then throw.
            OperationLogic.OperationData.OperationDataByDirect data = OperationWaiter.Instance.GetOperationData(OperationType.索要发票) as OperationLogic.OperationData.OperationDataByDirect;
            data.M0101 = m01.M0101;
            data.M0107 = m01.M0107;
            data.M0108 = m01.M0108;
            data.OperationNo = m01.M0102;
            data.CompanyNo = companyNo;

            return OperationWaiter.Instance.TakeOrder(OperationType.索要发票, data, ctType);
       
       }
    }
}

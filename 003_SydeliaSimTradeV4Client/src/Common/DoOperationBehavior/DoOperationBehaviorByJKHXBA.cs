/*
 * Fills the shared operation data object for this operation type from an M01 row, the document
 * list and the company number. It then submits the object through OperationWaiter.TakeOrder and
 * returns that result.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorByJKHXBA : IDoOperationBehavior
    {
        #region IDoOperationBehavior 成员

        public OperationResult Execute(M01 m01, string docList, string companyNo,
            Sydelia.SimTradeV4.Client.OperationLogic.CompanyType ctType)
        {
            OperationDataByBLJKHXBA odata = OperationWaiter.Instance.GetOperationData(OperationType.办理进口核销备案) as OperationDataByBLJKHXBA;
            odata.M0101 = m01.M0101;
            odata.M0107 = m01.M0107;
            odata.M0108 = m01.M0108;
            odata.DanJuList = docList;
            odata.OperationNo = m01.M0102;
            odata.CompanyNo = companyNo;
            // Reserve1 holds the enum's numeric value as text, so a CompanyType of value 2 becomes
            // "2".
            odata.Reserve1 = ((int)ctType).ToString();
            odata.M0105 = m01.M0105;    //机器的唯一代码
            odata.M0139 = m01.M0139;    //离线订单编号
            return OperationWaiter.Instance.TakeOrder(OperationType.办理进口核销备案, odata, ctType);
        }
        #endregion
    }
}

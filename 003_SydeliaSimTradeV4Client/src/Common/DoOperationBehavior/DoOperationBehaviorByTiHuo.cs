/*
 * Places a 提货 order: it takes the OperationWaiter's data object for OperationType.提货, fills it
 * from the M01 record and the arguments, and hands it back to TakeOrder, whose OperationResult is
 * returned unchanged.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorByTiHuo : IDoOperationBehavior
    {
        #region IDoOperationBehavior 成员

        public Sydelia.SimTradeV4.Client.OperationLogic.OperationResult Execute(Sydelia.SimTradeV4.Client.OperationLogic.M01 m01, string docList, string companyNo, Sydelia.SimTradeV4.Client.OperationLogic.CompanyType ctType)
        {
            // The as cast yields null if GetOperationData returns an object of any other type, and
            // the first assignment below would then throw NullReferenceException.
            Sydelia.SimTradeV4.Client.OperationLogic.OperationData.OperationDataByTiHuo operationData = OperationWaiter.Instance.GetOperationData(Sydelia.SimTradeV4.Client.OperationLogic.OperationType.提货) as Sydelia.SimTradeV4.Client.OperationLogic.OperationData.OperationDataByTiHuo;
            operationData.M0101 = m01.M0101;
            operationData.M0107 = m01.M0107;
            operationData.M0108 = m01.M0108;
            operationData.DanJuList = docList;
            operationData.OperationNo = m01.M0102;
            operationData.CompanyNo = companyNo;
            // The company type travels as its integer enum value in text form, for example a
            // member with value 2 becomes "2".
            operationData.Reserve1 = ((int)ctType).ToString();
            operationData.M0139 = m01.M0139;
            operationData.M0140 = m01.M0140;
            operationData.M0152 = m01.M0152;
            operationData.M0127 = m01.M0127;
            // The same OperationType.提货 and ctType go to TakeOrder, so the data filled above and
            // the order type stay in step.
            return OperationWaiter.Instance.TakeOrder(Sydelia.SimTradeV4.Client.OperationLogic.OperationType.提货, operationData, ctType);
        }

        #endregion
    }
}

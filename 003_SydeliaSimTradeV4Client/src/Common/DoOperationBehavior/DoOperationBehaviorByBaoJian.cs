/*
 * Checks that the caller's institution is allowed to run this inspection step, and hands the
 * operation to OperationWaiter if it is. The operation data comes from OperationWaiter and is
 * filled from the M01 record and the call's arguments. Only when the role check passes does
 * OperationWaiter's TakeOrder produce the result.
 */
namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    using Sydelia.SimTradeV4.Client.OperationLogic;
    using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

    /// <summary>
    /// DoOperationBehaviorByBaoJian 的摘要说明。
    /// </summary>
    public class DoOperationBehaviorByBaoJian : IDoOperationBehavior
    {
        #region IDoOperationBehavior 成员

        public OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
        {
            // The cast with as needs GetOperationData to return an OperationDataByBaoJian for this
            // operation type.
            OperationDataByBaoJian operationData = OperationWaiter.Instance.GetOperationData(OperationType.报检) as OperationDataByBaoJian;
            // M0107 is copied before the role checks because both checks read it.
            operationData.M0101 = m01.M0101;
            operationData.M0107 = m01.M0107;
            operationData.M0139 = m01.M0139;
            operationData.M0127 = m01.M0127;
            operationData.M0131 = m01.M0131;

            OperationResult operationResult = new OperationResult();
            // The result starts as a failure with no title and grade 0, so each early return only
            // has to set Content.
            operationResult.Result = OTResult.Fail;
            operationResult.Cause.Title = null;
            operationResult.Cause.Grade = 0;
            // Each of the two institution types may only act for one side: the first rejects
            // records whose role is the exporter, the second rejects records whose role is the
            // importer.
            if (ctType == CompanyType.国家出入境检验检疫局 && operationData.M0107 == (int)DealRoleType.出口商)
            {
                operationResult.Cause.Content = "此步骤应由出口商完成。";
                return operationResult;
            }
            if (ctType == CompanyType.国家出入境检验检疫局2 && operationData.M0107 == (int)DealRoleType.进口商)
            {
                operationResult.Cause.Content = "此步骤应由进口商完成。";
                return operationResult;
            }

            operationData.M0108 = m01.M0108;
            operationData.DanJuList = docList;
            operationData.OperationNo = m01.M0102;
            operationData.CompanyNo = companyNo;
            operationData.M0105 = m01.M0105;
            // Stores the numeric company type as text.
            operationData.Reserve1 = ((int)ctType).ToString(); //保存步骤属于哪家机构的excute方法

            return OperationWaiter.Instance.TakeOrder(OperationType.报检, operationData, ctType);
        }

        #endregion
    }
}

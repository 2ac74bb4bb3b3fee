/*
 * Fills the operation data for OperationType.办理进口付汇核销 from the M01 entity, the document list, the
 * company number and the company type. It then passes that data to
 * OperationWaiter.Instance.TakeOrder and returns that call's result.
 */
using System;
using System.Data;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
    public class DoOperationBehaviorByBLJKFHHX : IDoOperationBehavior
    {
        #region IDoOperationBehavior 成员

        /// <summary>
        /// 执行操作的行为
        /// </summary>
        /// <param name="m01">实体M01</param>
        /// <param name="docList">执行操作的数据列表</param>
        /// <param name="companyNo">操作的企业</param>
        /// <param name="ctType">企业类型，进口/出口</param>
        /// <returns>操作执行结果</returns>
        public OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
        {
           

            // The object returned must be an OperationDataByBLJKFHHX. With any other type the
            // as-cast yields null and the next assignment throws NullReferenceException.
            OperationDataByBLJKFHHX opDataByBLJKFHHX = OperationWaiter.Instance.GetOperationData(OperationType.办理进口付汇核销) as OperationDataByBLJKFHHX;
            opDataByBLJKFHHX.M0101 = m01.M0101;
            opDataByBLJKFHHX.M0107 = m01.M0107;
            opDataByBLJKFHHX.M0108 = m01.M0108;
            opDataByBLJKFHHX.M0127 = m01.M0127;
            opDataByBLJKFHHX.DanJuList = docList;
            opDataByBLJKFHHX.OperationNo = m01.M0102;
            opDataByBLJKFHHX.CompanyNo = companyNo;
            // Reserve1 holds the numeric value of ctType as a decimal string, not the member name.
            opDataByBLJKFHHX.Reserve1 = ((int)ctType).ToString();

            DataSet ds = OperationHelper.GetA04(m01.M0101);
            // A0444 comes from the first row of the first table. This throws if there is no row,
            // or if the text is not an integer in Int16 range (-32768 to 32767); for example "12"
            // becomes 12.
            opDataByBLJKFHHX.A0444 = Int16.Parse(ds.Tables[0].Rows[0]["A0444"].ToString());

            return OperationWaiter.Instance.TakeOrder(OperationType.办理进口付汇核销, opDataByBLJKFHHX, ctType);
        }

        #endregion
    }
}

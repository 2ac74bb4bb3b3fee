/*
 * Copies the needed fields of the M01 record, the company number and the document list into the
 * DHL operation data object from OperationWaiter. It then passes that object and the company type
 * to TakeOrder and returns its result. M0102 is stored as OperationNo and the document list as
 * DanJuList.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Common.DoOperationBehavior
{
	/// <summary>
	/// DoOperationBehaviorByDHL 的摘要说明。
	/// </summary>
	public class DoOperationBehaviorByDHL : IDoOperationBehavior
	{
		public DoOperationBehaviorByDHL()
		{
		}
		#region IDoOperationBehavior 成员

		public OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType)
		{
			OperationDataByDHL data = OperationWaiter.Instance.GetOperationData(OperationType.DHL) as OperationDataByDHL;
			data.M0101 = m01.M0101;
			data.OperationNo = m01.M0102;
			data.M0105 = m01.M0105;
			data.M0108 = m01.M0108;
			data.CompanyNo = companyNo;
			data.DanJuList = docList;
			data.M0106 = m01.M0106;
			data.M0139 = m01.M0139;
			return OperationWaiter.Instance.TakeOrder(OperationType.DHL,data, ctType);
		}

		#endregion
	}
}

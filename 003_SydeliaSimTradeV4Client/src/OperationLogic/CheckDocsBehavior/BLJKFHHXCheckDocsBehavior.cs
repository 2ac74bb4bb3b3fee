/*
 * Chooses which documents to check from the operation's M0127 flag and hands that list, together
 * with the operation's DanJuList, to the base CheckHelper, which records the outcome in the result
 * passed by reference.
 */
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
	/// <summary>
	/// BLJKFHHXCheckDocsBehavior 的摘要说明。
	/// </summary>
	public class BLJKFHHXCheckDocsBehavior : CheckDocsBehaviorBase
	{
		/*业务规则：当M0127 = 0
			 * 	合同处理标志：自筹资金
			 *		需要检查的材料：1.5报关单;2.核销单;3.金抵汇-付汇到货核销表
			 * 	合同处理标志：其他
			 *		需要检查的材料：1.核销单;2.金抵汇-付汇到货核销表
			 * 
			 * */
		#region ICheckDocsBehavior 成员
		public override void CheckDocs(IOperationData data, ref OperationResult result)
		{
			string m0001=((OperationDataByBLJKFHHX)data).M0101;
			DocType[] typeByM0127;
			// M0127 equal to 0 adds the customs declaration to the two documents that are checked
			// in every case.
			if(((OperationDataByBLJKFHHX)data).M0127 == 0)
			{
				//合同处理标志是自筹资金的合同：检查核销单、金抵汇-付汇到货核销表、报关单
				typeByM0127 = new DocType[]{DocType.进口报关单付汇证明联,DocType.进口付汇核销单,DocType.进口付汇到货核销表};
			}else{
				//其他合同：检查核销单、金抵汇-付汇到货核销表
				typeByM0127 = new DocType[]{DocType.进口付汇核销单,DocType.进口付汇到货核销表};
			}

			CheckHelper(((OperationDataByBLJKFHHX)data).DanJuList,typeByM0127,string.Empty,ref result); 
		}
		#endregion
	}
}

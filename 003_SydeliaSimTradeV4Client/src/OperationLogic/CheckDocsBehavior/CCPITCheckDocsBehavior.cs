/*
 * Checks documents for the 一般原产地证 step. A document that is read-only for flag 3 fails with cause
 * X6/110 before any document is examined; otherwise CheckHelper checks the operation's documents
 * against the three related DocType values.
 */
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior {
	/// <summary>
	/// CCPITCheckDocsBehavior 的摘要说明。
	/// </summary>
	public class CCPITCheckDocsBehavior : CheckDocsBehaviorBase {
		public override void CheckDocs(IOperationData data, ref OperationResult result) {
			OperationDataBase operationData = data as OperationDataBase;
			// 检查权限。
			if (CheckDocsMachine.DocIsReadOnly(operationData.M0101, operationData.OperationNo, 3)) {
				result.Result = OTResult.Fail;
				result.Cause.Title = "X6";
				result.Cause.Content = "110";
				result.Cause.Grade = 0;
				return;
			}
			// 检查单据。
			DocType[] relatedDocs = {
                                         DocType.商业发票,
                                         DocType.装箱单,
                                         DocType.原产地证明书
                                     };
			CheckHelper(operationData.DanJuList, relatedDocs, "一般原产地证", ref result);
		}
	}
}

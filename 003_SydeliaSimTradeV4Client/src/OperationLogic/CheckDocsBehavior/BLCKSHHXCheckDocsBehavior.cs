/*
 * Checks the documents for one operation kind: the operation's document list goes to the shared
 * CheckHelper with five accepted document types and an empty string, and the outcome is written
 * into result.
 */
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
    public class BLCKSHHXCheckDocsBehavior : CheckDocsBehaviorBase
    {
        public override void CheckDocs(IOperationData data, ref OperationResult result)
        {
            OperationDataBase operationData = data as OperationDataBase;
            DocType[] validDocs = new DocType[] 
            { 
                DocType.出口收汇核销专用联,
                DocType.出口收汇核销单送审登记表,
                DocType.报关单收汇核销联,
                DocType.出口收汇核销单,
                DocType.商业发票
            };

            CheckHelper(operationData.DanJuList, validDocs, string.Empty, ref result);
        }
    }
}

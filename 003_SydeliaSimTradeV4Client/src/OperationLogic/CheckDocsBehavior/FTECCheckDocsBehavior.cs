/*
 * Checks the documents for the 输欧盟纺织品产地证 operation. When CheckDocsMachine.DocIsReadOnly reports
 * the document for code 61, it sets the result to Fail with cause X6, content 110 and grade 0, and
 * stops. Otherwise it passes the document list and three required document types to the base
 * CheckHelper.
 */
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
    public class FTECCheckDocsBehavior: CheckDocsBehaviorBase
    {
        public override void CheckDocs(IOperationData data, ref OperationResult result)
        {
            OperationDataBase docData = data as OperationDataBase;

                //作废和待退单件不允许操作
            if (CheckDocsMachine.DocIsReadOnly(docData.M0101, docData.OperationNo, 61))
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = "X6";
                result.Cause.Content = "110";
                result.Cause.Grade = 0;
                return;
            }

            DocType[] docTypeArray = 
                 {
                    DocType.商业发票,
                    DocType.装箱单,
                    DocType.输欧盟纺织品产地证,
                    };

            CheckHelper(docData.DanJuList, docTypeArray, "输欧盟纺织品产地证", ref result);
        }
    }
}

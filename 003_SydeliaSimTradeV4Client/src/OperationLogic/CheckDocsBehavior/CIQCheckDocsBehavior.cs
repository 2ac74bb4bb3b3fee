/*
 * Checks a CIQ operation's documents. It fails with X6/110 when DanJuList holds 普惠制产地证明书 and
 * DocIsReadOnly reports true for code 60, or otherwise holds 原产地证明书 and DocIsReadOnly reports true
 * for code 3. After that it checks the 一般原产地证 set and, if CheckHelper does not return true for it,
 * the 普惠制产地证 set.
 */
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
    public class CIQCheckDocsBehavior : CheckDocsBehaviorBase
    {
        /// <summary>
        /// 检查单证规则
        /// </summary>
        /// <param name="data">要检查的数据</param>
        /// <param name="result">处理的结果</param>
        public override void CheckDocs(IOperationData data, ref OperationResult result)
        {
            OperationDataBase op = data as OperationDataBase;
            bool b = false;
            // Because of the else if, 原产地证明书 is tested only when 普惠制产地证明书 is absent from
            // DanJuList.
            if (CheckDocsMachine.Contain(op.DanJuList, DocType.普惠制产地证明书))
            {
                if (CheckDocsMachine.DocIsReadOnly(op.M0101, op.OperationNo, 60))
                {
                    b = true;
                }
            }
            else if (CheckDocsMachine.Contain(op.DanJuList, DocType.原产地证明书))
            {
                if (CheckDocsMachine.DocIsReadOnly(op.M0101, op.OperationNo, 3))
                {
                    b = true;
                }
            }
            if (b)
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = "X6";
                result.Cause.Content = "110";
                result.Cause.Grade = 0;
                return;
            }
            DocType[] doclist;
            doclist = new DocType[] { DocType.商业发票, DocType.装箱单, DocType.原产地证明书};
            if (CheckHelper(op.DanJuList, doclist, "一般原产地证", ref result))
            {
                return;
            }
            doclist = new DocType[] { DocType.商业发票, DocType.装箱单, DocType.普惠制产地证明书};
            CheckHelper(op.DanJuList, doclist, "普惠制产地证", ref result);
        }
    }
}

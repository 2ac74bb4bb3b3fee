/*
 * Handles the certificate request operation on top of OperationProcessorBase. CheckSteps rejects
 * the request on document mode, release mode, a free flag, the mix of certificate types for the
 * destination and an unconfirmed charge. Each rejection carries title "X6" and a numeric code in
 * Content. ClearUp fills the shared clear-up message with an '&'-joined summary and a type code
 * chosen by the tag, then marks the result as SyncData.
 */
using System;
using System.Data;

using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.Bank;
using Sydelia.March.Message.Binary;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class ShenQingZhengMingProcessor : OperationProcessorBase
    {
        private BankLogic bankLogic = new BankLogic();
        /// <summary>
        /// 业务流程的检查的代码
        /// </summary>
        /// <param name="result">返回办理的结果</param>
        /// <returns>检查结果，假定符合下一步的流程则返回true，否则返回false</returns>
        protected override void CheckSteps(ref OperationResult result)
        {
            // Checks run in order and the first failure returns, so a request breaking several
            // rules reports only the earliest code.
            if (OperationData.M0107 == (int)DocMode.Pre)
            {   //先办后传模式下，不允许申请证明
                SetOperationResult(ref result, OTResult.Fail, "X6", "106", 0);
                return;
            }

            // Only Pre and Real are accepted; any other M0107 value throws instead of producing a
            // result. In Real mode field M0029 must be exactly "Y".
            if (OperationData.M0107 == (int)DocMode.Real)
            {   //实时传输且电讯放行模式下，不允许申请证明
                if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, (int)BankField.电讯放行模式M0029).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "107", 0);
                    return;
                }
            }
            else
            {
                throw new ArgumentNullException("M0107", "无效的参数。");
            }

            if (OperationHelper.ReadString((OperationDataByDirect)OperationData, (int)BankField.可以免费M0049).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X6", "108", 0);
                return;
            }

            // Holding both certificate types fails with 112 before the destination test below.
            if (CheckDocsMachine.Contain(OperationData.DanJuList, DocType.原产地证明书) &&
                CheckDocsMachine.Contain(OperationData.DanJuList, DocType.普惠制产地证明书))
            {
                SetOperationResult(ref result, OTResult.Fail, "X6", "112", 0);
                return;
            }

            // The destination is lower-cased and trimmed first, so " America " also counts.
            // Elsewhere 原产地证明书 fails with 114; for "america", 普惠制产地证明书 fails with 113.
            if (OperationData.M0131.ToString().ToLower().Trim()!="america")
            {
                if (CheckDocsMachine.Contain(OperationData.DanJuList, DocType.原产地证明书))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "114", 0);
                    return;
                }
            }
            else
            {
                if (CheckDocsMachine.Contain(OperationData.DanJuList, DocType.普惠制产地证明书))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "113", 0);
                    return;
                }
            }

            // Only the first row of the contract data is read; a value of "7" in column M0105
            // requires the 确认收费 field to be "Y".
            DataSet dsHeTong = bankLogic.GetHeTongOfUser(OperationData.M0101, OperationData.OperationNo.ToString());
            string sM0030 = dsHeTong.Tables[0].Rows[0]["M0105"].ToString().Trim();
            if (sM0030.Equals("7") &&
                !OperationHelper.ReadString((OperationDataByDirect)OperationData, (int)BankField.确认收费).Equals("Y"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X6", "116", 0);
                return;
            }

            result.Result = OTResult.Success;
        }
        /// <summary>
        /// 业务流程的后续处理方式的代码
        /// </summary>
        /// <param name="tag">由通道层返回给业务逻辑层的参数，该参数决定着应该采用什么方式来处理后面的业务</param>
        /// <param name="result">办理结果。在这里办理结果表示的是采用了什么后续处理方式，而不是本此办理的业务的结果</param>
        protected override void ClearUp(string tag, ref OperationResult result)
        {
            // Seven fields joined by '&': company number, the operation name, M0101, the operation
            // name again, the document list, the tag and Reserve1, each in its string form.
            tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}",
                                                OperationData.CompanyNo,
                                                "申请证明",
                                                OperationData.M0101,
                                                "申请证明",
                                                OperationData.DanJuList,
                                                tag,
                                                OperationData.Reserve1);
            tempMessage.Int0 = OperationData.OperationNo;

            // String1 is set only when the tag matches one of these three cases and the matching
            // document exists; otherwise it is left unset here.
            switch (tag)
            {
                case "货物运输条件鉴定书":
                    if (CheckDocsMachine.Contain(OperationData.M0101,
                                                 OperationData.OperationNo,
                                                 DocType.化学材料申请鉴定表))
                    {
                        tempMessage.String1 = "63,0";
                    }
                    break;
                case "一般原产地证":
                    if (CheckDocsMachine.Contain(OperationData.M0101,
                                                 OperationData.OperationNo,
                                                 DocType.原产地证明书))
                    {
                        tempMessage.String1 = "3,0";
                    }
                    break;
                case "普惠制产地证":
                    if (CheckDocsMachine.Contain(OperationData.M0101,
                                                 OperationData.OperationNo,
                                                 DocType.普惠制产地证明书))
                    {
                        tempMessage.String1 = "60,0";
                    }
                    break;
            }

            tempMessage.Int1 = 15;

            // SyncData is not Success, yet Execute returns it without a pass check after StartNet
            // sends the message; a failed exchange replaces it with Fail.
            result.Result = OTResult.SyncData;
            result.Tag = "M00,M01,R01";
            result.Cause.Title = "X6";
            result.Cause.Content = "109";
            result.Cause.Grade = 99;
        }
    }
}

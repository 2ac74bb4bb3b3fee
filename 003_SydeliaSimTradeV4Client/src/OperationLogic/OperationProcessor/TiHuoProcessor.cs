/*
 * Handles a TiHuo operation against the server. CheckSteps validates the operation data, and
 * Process fills request 0x8048 and starts networking. Session_MessageReceived turns the 0x8049
 * reply into m_result and stops the session. ClearUp reloads tempMessage with a sync record and
 * marks the result SyncData.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    using System;
    using Sydelia.March;
    using Sydelia.March.Message.Binary;
    using Sydelia.SimTradeV4.Client.OperationLogic;
    using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

    /// <summary>
    /// 提货流程处理器
    /// </summary>
    public class TiHuoProcessor : OperationProcessorBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TiHuoProcessor():base()
        {
            this.bValidateDocs = false;
        }

        /// <summary>
        /// 检查是否满足运行条件
        /// </summary>
        /// <param name="result">处理的结果</param>
        protected override void CheckSteps(ref OperationResult result)
        {
            // Checks run in order and the first failure wins: M0127 above 0 gives 701, M0107 other
            // than 1 gives 601, ReadString field 45 not "Y" gives 602 with grade 0, and field 46
            // equal to "Y" gives 603. The result is Success only when all four checks pass.
            OperationDataByTiHuo data = this.OperationData as OperationDataByTiHuo;
            if (data.M0127 > 0)
            {
                SetOperationResult(ref result, OTResult.Fail, "X13", "701", 1);
                return;
            }
           
            if (!this.OperationData.M0107.Equals(1))
            {
                SetOperationResult(ref result, OTResult.Fail, "X13", "601", 1);
                return;
            }
            else
            {
                // The explicit cast throws InvalidCastException if OperationData is not an
                // OperationDataByDirect.
                if (!OperationHelper.ReadString((OperationDataByDirect)this.OperationData, 45).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X13", "602", 0);
                    return;
                }
                if (OperationHelper.ReadString((OperationDataByDirect)this.OperationData, 46).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X13", "603", 1);
                    return;
                }
                result.Result = OTResult.Success;
            }
        }

        /// <summary>
        /// 处理流程
        /// </summary>
        /// <param name="result">处理的结果</param>
        protected override void Process(ref OperationResult result)
        {
             OperationDataByTiHuo data = this.OperationData as OperationDataByTiHuo;

             // The request carries OperationNo in Int0 and M0101, CompanyNo and M0152 in String0
             // to String2. StartNet is called only after the message is filled.
             this.tempMessage = new CommonMessage(0x8048);
             this.tempMessage.Int0 = data.OperationNo;
             this.tempMessage.String0 = data.M0101;
             this.tempMessage.String1 = data.CompanyNo;
             this.tempMessage.String2 = data.M0152;
             this.StartNet();
        }

        /// <summary>
        /// 接收报文
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="e">会话消息参数</param>
        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage m = e.Message as CommonMessage;
            switch (m.Id)
            {
                 case 0x8049:

                    // Int0 0 means success and 1 maps to X13/606. Codes 2, 3 and 4 give fail
                    // results with a fixed text and no title, and any other code leaves m_result
                    // as it was.
                    int k = m.Int0;
                    switch (k)
                    {
                        case 0:
                            this.m_result.Result = OTResult.Success;
                            break;
                        case 1:
                            this.m_result.Result = OTResult.Fail;
                            this.m_result.Cause.Title = "X13";
                            this.m_result.Cause.Content = "606";
                            this.m_result.Cause.Grade = 1;
                            break;
                        case 2:
                            this.m_result.Result = OTResult.Fail;
                            this.m_result.Cause.Title = null;
                            this.m_result.Cause.Content = "TiHuoProcessor:Session_MessageReceived() - 服务器扣钱Charge出错。";
                            this.m_result.Cause.Grade = 0;
                            break;
                        case 3:
                            this.m_result.Result = OTResult.Fail;
                            this.m_result.Cause.Title = null;
                            this.m_result.Cause.Content = "TiHuoProcessor:Session_MessageReceived() - 服务器添加库存出错。";
                            this.m_result.Cause.Grade = 0;
                            break;
                        case 4:
                            this.m_result.Result = OTResult.Fail;
                            this.m_result.Cause.Title = null;
                            this.m_result.Cause.Content = "TiHuoProcessor:Session_MessageReceived() - 服务器发生异常，提货失败。";
                            this.m_result.Cause.Grade = 0;
                            break;
                        default:
                            break;
                    }
                    // After a 0x8049 reply the session is stopped and the base handler is skipped.
                    // Every other message id falls through to base.Session_MessageReceived.
                    this.StopNet(e.Session);
                    return;

            }
            base.Session_MessageReceived(sender, e);
        }

        /// <summary>
        /// 清理临时的变量和状态
        /// </summary>
        /// <param name="tag">清除的方法</param>
        /// <param name="result">处理的结果</param>
        protected override void ClearUp(string tag, ref OperationResult result)
        {
            // String0 joins seven fields with '&': CompanyNo, "提货", M0101, "提货", DanJuList, tag
            // and Reserve1. For example, CompanyNo C1, M0101 U1 and tag T, with DanJuList and
            // Reserve1 null, give C1&提货&U1&提货&&T&.
            this.tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}", new object[] { this.OperationData.CompanyNo, "提货", this.OperationData.M0101, "提货", this.OperationData.DanJuList, tag, this.OperationData.Reserve1 });
            this.tempMessage.Int0 = this.OperationData.OperationNo;
            this.tempMessage.Int1 = 0x2e; 
            // The result becomes SyncData with the X13/605 cause whatever tag is passed in. Tag
            // names the tables as one comma-separated string.
            result.Result = OTResult.SyncData;
            result.Tag = "M01,M00,A08,A09,A10,A11,R01";
            result.Cause.Title = "X13";
            result.Cause.Content = "605";
            result.Cause.Grade = 0x63;
        }
    }
}

/*
 * Carries out a direct document-submission operation. CheckSteps tests permission and state fields
 * of OperationDataByDHL and then runs CheckDocs and the rule validator. Process sends
 * CommonMessage 32852 with the account, company and document list, then opens the network.
 * Session_MessageReceived stores Int0 of reply 32853 in receiveDHLReply and stops the network.
 * Process and ClearUp both turn that flag into the result. Because the flag starts at -1, a reply
 * that never arrives is treated as failure.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
    public class DHLProcessor : OperationProcessorByDirect
    {
        /// <summary>
        /// 预存该交单的回复结果是否成功 
        /// 先默认为失败，需要打开网络后，使用网络返回并修改此值
        /// </summary>
        private int receiveDHLReply = -1;


        #region OperationProcessorBase 重写方法
        protected override void CheckSteps(ref OperationResult result)
        {
            OperationDataByDHL hlData = OperationData as OperationDataByDHL;

            //限制交单权限
            if (hlData.M0107.Equals(1))
            {
                SetOperationResult(ref result, OTResult.Fail, "X18", "102", 0);
                return;
            }

            //判断是否可以做进口，出口
            if (!hlData.M0105.Equals(4))
            {
                if (!hlData.M0105.Equals(7))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X18", "103", 0);
                    return;
                }
            }

            //判断是否处于备案期
            if (hlData.M0105.Equals(7) && OperationHelper.ReadString(hlData, 20).Equals("N"))
            {
                SetOperationResult(ref result, OTResult.Fail, "X18", "105", 0);
                return;
            }

            // Field 27 reading "Y" fails with X18/104 at grade 1, whereas the earlier checks use
            // grade 0.
            if (OperationHelper.ReadString(hlData, 27).Equals("Y"))  //已交单
            {
                SetOperationResult(ref result, OTResult.Fail, "X18", "104", 1);
                return;
            }
            //检查单据
            CheckDocsBehavior.CheckDocs(hlData, ref result);
            // Rule validation runs only if CheckDocs left the result passing.
            if (IsPass(ref result))
            {
                //检查规则
                CheckDocsResult chkResult = CheckDocsMachine.Validate(this.OperationData.M0101, hlData.DanJuList);
                if (chkResult.Result == CDResult.Success)
                {
                    result.Result = OTResult.Success;
                }
                else
                {
                    result.Result = OTResult.Fail;      //单据规则检查失败
                    // Title is cleared so that Content carries the validator's message text
                    // instead of a code pair.
                    result.Cause.Title = null;
                    result.Cause.Content = chkResult.Cause.Message;
                }
            }
        }

        protected override void Process(ref OperationResult result)
        {
            tempMessage = new CommonMessage(32852);

            OperationDataBase data = OperationData as OperationDataBase;

            tempMessage.String0 = data.M0101;           //账户代码
            tempMessage.String1 = data.CompanyNo;       //产生这个操作的企业代码            
            tempMessage.String2 = data.DanJuList;       //DHL报文
            tempMessage.Int0 = data.OperationNo;        //操作号
            StartNet();                                 //打开网络连接DHL系统并发送交单信息
            //打网络交单，判断DHL是否同意
            switch (receiveDHLReply)
            {
                case 0://交单成功
                    result.Result = OTResult.Success;
                    break;
                case 1:
                    SetOperationResult(ref result, OTResult.Fail, "X18", "100", 1);
                    break;
                default:
                    result.Result = OTResult.Fail;
                    break;
            }

        }


        protected override void ClearUp(ref OperationResult result)
        {
            // Only reply 0 gives SyncData, with the comma-separated names in Tag and cause X18/101
            // at grade 99. Every other value ends as Fail with a literal message at grade 0.
            if (receiveDHLReply == 0)
            {
                result.Result = OTResult.SyncData;
                result.Tag = "M01,A04,A08,A09,R01";
                result.Cause.Title = "X18";
                result.Cause.Content = "101";
                result.Cause.Grade = 99;
            }
            else
            {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = "DHL失败，请联系开发人员。";
                result.Cause.Grade = 0;
            }
        }
        #endregion


        public override void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage recvmsg = e.Message as CommonMessage;
            int recvmsgid = recvmsg.Id;
            // Only 32853 is handled here. Every other message id goes to the base handler.
            if (recvmsgid == 32853)
            {
                //接收到了DHL服务器的返回消息
                receiveDHLReply = recvmsg.Int0;//得到交单是否成功的标志 
                // The session is stopped as soon as the reply flag has been stored.
                StopNet(e.Session);
            }
            else
            {
                base.Session_MessageReceived(sender, e);
            }
        }
    }
}

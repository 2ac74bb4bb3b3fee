/*
 * Applies the inspection-declaration (报检) operation rules to an OperationProcessorBase. CheckSteps
 * branches on M0107, which is 1 for import and 2 for export (as ClearUp labels them). It reads "Y"
 * flags by index through OperationHelper.ReadString and reports the first failing rule with a
 * message code. ProcessCheckProduct can let flag 21 override a failed product check. ClearUp fills
 * the shared tempMessage with the notification for the server and marks the result for data sync.
 */
#region

using System;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

#endregion

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor
{
	/// <summary>
	/// 报检处理程序，报检业务的操作处理过程以本类为基础实现。
	/// </summary>
	public class BaoJianProcessor : OperationProcessorBase
	{
		/// <summary>
		/// 检查数据。
		/// 检查是否已经报检
		/// 检查是否已报关
		/// </summary>
		/// <param name="result">检查阶段的操作结果对象。</param>
		protected override void CheckSteps(ref OperationResult result)
		{
			// tempData gives access to the BaoJian-specific fields M0127 and M0105; the common
			// fields are read through OperationData itself.
			OperationDataByBaoJian tempData = this.OperationData as OperationDataByBaoJian;

            // Checks run in order, and each failure sets its code and returns, so at most one
            // cause is reported.
            if (OperationData.M0107 == 1)
            {
                if (tempData.M0127 >= 1)
                {
                    // Unlike the X6 failures below, this one uses title X13 and grade 1.
                    SetOperationResult(ref result, OTResult.Fail, "X13", "701", 1);
                    return;
                }
                
                if (OperationHelper.ReadString((OperationDataByDirect)OperationData, 41).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "102", 0);
                    return;
                }

                if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, 39).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "103", 0);
                    return;
                }
            }
            else if (OperationData.M0107 == 2)
            {
                // Only the export path sets the base-class flag bCheckProduct.
                bCheckProduct = true;

                if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, 5).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "100", 0);
                    return;
                }

                if (OperationHelper.ReadString((OperationDataByDirect)OperationData, 13).Equals("Y"))
                {
                    SetOperationResult(ref result, OTResult.Fail, "X6", "101", 0);
                    return;
                }
            }
            else
            {
                // Any M0107 other than 1 or 2 is rejected by throwing, not by returning a failed
                // result.
                throw new ArgumentNullException("M0107", "无效的参数。");
            }

			// This rule applies in both directions, once the direction checks have passed.
			if (tempData.M0105 == 7)
			{
				if (!OperationHelper.ReadString((OperationDataByDirect)OperationData, 30).Equals("Y"))
				{
					SetOperationResult(ref result, OTResult.Fail, "X6", "115", 0);
					return;
				}
			}

			result.Result = OTResult.Success;
		}

        /// <summary>
        /// 产品检查方法
        /// </summary>
        protected override void ProcessCheckProduct( bool bPass, ref OperationResult result)
        {
            // When flag 21 is "Y", the base handling runs whatever bPass is; otherwise a failed
            // product check ends here with X6/104.
            if (OperationHelper.ReadString((OperationDataByDirect)OperationData, 21).Equals("Y"))
            {
                base.ProcessCheckProduct(bPass, ref result);
            }
            else
            {
                if (bPass)
                {
                    base.ProcessCheckProduct(bPass, ref result);
                }
                else
                {
                    result.Result = OTResult.Fail;
                    result.Cause.Title ="X6";
                    result.Cause.Content = "104";
                    result.Cause.Grade = 0;
                }
            }
        }

		/// <summary>
		/// 整理数据。
		/// </summary>
		/// <param name="result">整理阶段的操作结果对象。</param>
		protected override void ClearUp(string tag, ref OperationResult result)
		{
			tempMessage.Int0 = OperationData.OperationNo;
			switch (OperationData.M0107)
			{
				case 1:
			// The value 41 matches the flag index that CheckSteps rejects for import when it is
			// already "Y".
			tempMessage.Int1 = 41;
			//向服务器发送保存业务单及明细数据的通知
			tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}",
							   OperationData.CompanyNo,
							   "报检", OperationData.M0101,
							   "进口报检", OperationData.DanJuList, tag,
							   OperationData.Reserve1);
			// The pairs are separated by ';', and each pair is a department number and the object
			// sent to it, separated by ','.
			tempMessage.String1 = "18,0;19,0;21,0";
            //备注：这个地方是通知服务器发送给哪些部门接受，格式---：部门编号，给它发送的对象
            break;
				case 2:
			// The value 13 matches the flag index that CheckSteps rejects for export when it is
			// already "Y".
			tempMessage.Int1 = 13;
			//向服务器发送保存业务单及明细数据的通知
			tempMessage.String0 = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}",
							   OperationData.CompanyNo,
							   "报检", OperationData.M0101,
							   "出口报检", OperationData.DanJuList, tag,
							   OperationData.Reserve1);
			tempMessage.String1 = "17,0;19,0;21,0";
            
			break;
			}

            // The result asks for a sync of the tables named in Tag and carries grade 99 with the
            // X6/105 message.
            result.Result = OTResult.SyncData;
			result.Tag = "M00,M01,R01";
			result.Cause.Title = "X6";
			result.Cause.Content = "105";
			result.Cause.Grade = 99;
		}
	}
}

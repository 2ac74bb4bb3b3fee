/*
 * Checks that a pickup operation's document list holds the document types its M0139 value
 * requires. A value of "2" requires two types, "1" requires one, and any other value throws
 * ArgumentException. If CheckHelper fails, the result's cause gets title "X13", content "604" and
 * grade 1.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
	/// <summary>
	/// TiHuoCheckDocsBehavior 的摘要说明。
	/// </summary>
	public class TiHuoCheckDocsBehavior : CheckDocsBehaviorBase
	{
		public TiHuoCheckDocsBehavior()
		{
		}

		public override void CheckDocs(IOperationData data, ref OperationResult result)
		{
			OperationDataByTiHuo data1 = data as OperationDataByTiHuo;
			DocType[] DocTypes=null;
			if(data1.M0139.Equals("2"))	//期货提货
			{
				DocTypes = new DocType[]{DocType.提货通知单,DocType.航空运单};
			}
			else if(data1.M0139.Equals("1"))	//现货提货
			{
				DocTypes = new DocType[]{DocType.提货单};
			}
			else
				throw new ArgumentException("TiHuoCheckDocsBehavior:CheckDocs() - 不存在的M0139。");

			if (!this.CheckHelper(data1.DanJuList, DocTypes, string.Empty, ref result))
			{
				result.Cause.Title = "X13";
				result.Cause.Content = "604";
				result.Cause.Grade = 1;
			}
		}
	}
}

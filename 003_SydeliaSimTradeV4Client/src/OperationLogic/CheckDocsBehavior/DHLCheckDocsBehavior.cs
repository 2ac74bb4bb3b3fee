/*
 * Checks a DHL submission of documents against its contract in two passes. The first pass fails
 * the result and returns if any submitted entry names a DocType outside the eleven in doc1. It
 * also fails on an origin certificate whose second field does not pass
 * OperationHelper.IsM00ReadOnly for the logged-in user. The second pass reads node M0783 from the
 * contract XML, picks the doc1 types it flags, and hands them to CheckHelper with the submitted
 * list.
 */
using System;
using System.Collections;
using System.Xml;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
	/// <summary>
	/// DHLCheckDocsBehavior 的摘要说明。
	/// </summary>
	public class DHLCheckDocsBehavior : CheckDocsBehaviorBase
	{
		public override void CheckDocs(IOperationData data, ref OperationResult result)
		{
			OperationDataByDHL opData = data as OperationDataByDHL;
			ArrayList checkDocList=new ArrayList();

			// 读取合同信息
			XmlDocument ctDoc = new XmlDocument();
			PublicFunction pubFunc = new PublicFunction();

			#region 判断是否有权利提交单据
			/********************************************************************************
			 * 检查用户是否有提交的权利
			 * 提交的单据只能是合同中列的单据或原产地证书中列出的单据，若不是将不允许提交
			*********************************************************************************/
			ctDoc.LoadXml(pubFunc.GetContractInfo(opData.M0101, opData.OperationNo.ToString()));
			string xmlJie = pubFunc.GetXmlNode(ctDoc, "M0783");
			DocType[] doc1={DocType.商业发票,DocType.海运提单,DocType.航空运单,DocType.货物运输保险单,DocType.装箱单,
							DocType.商检证书数量重量证书,DocType.商检证书品质证书,DocType.商检证书植物检疫证书,DocType.商检证书健康证书,
							DocType.原产地证明书,DocType.普惠制产地证明书};
			ArrayList arrAbleDoc=new ArrayList();
			arrAbleDoc.AddRange(doc1);
			// DanJuList entries are separated by ';'; each entry is split on ',' and its first
			// field is the numeric DocType.
			foreach(string danJu in opData.DanJuList.Split(';'))
			{
                string[] docArr = danJu.Split(',');
				DocType type = (DocType)int.Parse(docArr[0]);
				if(!arrAbleDoc.Contains(type))
				{
					result.Result = OTResult.Fail;
					result.Cause.Title=null;
					result.Cause.Content = "提交了不允许提交的单据，请查看帮助。";
					result.Cause.Grade = 0;
					return;
				}
                // Origin certificates pass only when IsM00ReadOnly returns true for the current
                // username and the entry's second field.
                if (type == DocType.原产地证明书 || type == DocType.普惠制产地证明书)
				{
					string m00=docArr[1];
                    string username = ApplicationManager.Instance.Account.Username;

                    if (!OperationHelper.IsM00ReadOnly(username, m00))
					{
						result.Result = OTResult.Fail;
						result.Cause.Title=null;
						result.Cause.Content = "提交了不允许提交的单据，请查看帮助。";
						result.Cause.Grade = 0;
						return;
					}
				}
			}
			#endregion

			#region 判断提交单据是否正确
			/********************************************************************************
			 * 获取提交的单据列表
			 *********************************************************************************/
			string[] jieArr = xmlJie.Split(';');
			for(int i = 0; i < jieArr.Length; i++)
			{
			    string[] arrTemp = jieArr[i].Split(',');
				// M0783 entries map to doc1 by position: a first field of "1" in the i-th entry
				// selects doc1[i], so the order of doc1 must stay aligned with M0783.
				if(arrTemp[0].Equals("1"))
				{
					checkDocList.Add(doc1[i]);
				}
			}
			DocType[] tmpDocs = new DocType[checkDocList.Count];
			checkDocList.CopyTo(tmpDocs);
			CheckHelper(opData.DanJuList, tmpDocs, 
                string.Empty, ref result);
			#endregion
		}
	}
}

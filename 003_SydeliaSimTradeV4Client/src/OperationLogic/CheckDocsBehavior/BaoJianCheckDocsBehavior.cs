/*
 * Builds the list of document types a BaoJian operation must carry and hands it to CheckHelper,
 * which records the outcome in result. M0107 2 selects a fixed outbound set, which is extended
 * from M00 rows when M0105 is 1. M0107 1 builds an inbound set whose certificate entries depend on
 * what CheckDocsMachine.Contain reports for the operation, plus transport documents chosen by
 * M0139. Any other M0107 throws ArgumentNullException.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
    using System;
    using System.Collections;
    using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

    public class BaoJianCheckDocsBehavior : CheckDocsBehaviorBase
    {
        /// <summary>
        /// 检查单证规则
        /// </summary>
        /// <param name="data">要检查的数据</param>
        /// <param name="result">处理的结果</param>
        public override void CheckDocs(IOperationData data, ref OperationResult result)
        {
            // The as cast yields null for any other IOperationData, and the M0107 read below then
            // throws NullReferenceException.
            OperationDataByBaoJian baoJianData = data as OperationDataByBaoJian;
            ArrayList list;

            #region 出境货物报检
            if (baoJianData.M0107 == 2)
            {
                list = new ArrayList();
                list.AddRange(new DocType[] { DocType.出境货物报检单, DocType.商业发票, DocType.装箱单, DocType.合同 });

                if (baoJianData.M0105 == 1)
                {
                    // Single quotes are doubled because M0101 is embedded in the SQL as a literal.
                    // OperationNo is appended as a bare number.
                    string m0101 = baoJianData.M0101 == null ? null : baoJianData.M0101.Replace("'", "''");
                    string tmpsql = "SELECT * FROM M00 WHERE M0001='" + m0101 + "' AND M0022=" + baoJianData.OperationNo + " AND (M0005=30 OR (M0005=32 AND M0014='B'))";
                    System.Data.DataTable dt = DBObject.GetDataTable(tmpsql);
                    System.Data.DataRowCollection rows = dt.Rows;
                    // Each M0005 30 row adds 信用证 and each qualifying 32 row adds 信用证修改书, one entry
                    // per row, so two 30 rows add 信用证 twice.
                    foreach (System.Data.DataRow row in rows)
                    {
                        string typ = row["M0005"].ToString();
                        if (typ.Equals("30"))
                        {
                            list.Add(DocType.信用证);
                        }
                        else if (typ.Equals("32"))
                        {
                            list.Add(DocType.信用证修改书);
                        }
                    }
                }

                DocType[] docTypeList = new DocType[list.Count];
                list.CopyTo(docTypeList);

                CheckHelper(baoJianData.DanJuList, docTypeList, string.Empty, ref result);
            }
            #endregion

            #region 入境货物报检
            else if (baoJianData.M0107 == 1)
            {
                list = new ArrayList();

                // Each certificate type is required only when CheckDocsMachine.Contain reports it
                // for this M0101 and OperationNo.
                if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.商检证书品质证书))
                {
                    list.Add(DocType.商检证书品质证书);
                }
                if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.商检证书健康证书))
                {
                    list.Add(DocType.商检证书健康证书);
                }
                if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.商检证书数量重量证书))
                {
                    list.Add(DocType.商检证书数量重量证书);
                }
                if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.商检证书植物检疫证书))
                {
                    list.Add(DocType.商检证书植物检疫证书);
                }
                // M0131 is lowercased before the comparison, so America and AMERICA both select
                // 原产地证明书; any other value selects 普惠制产地证明书.
                if (baoJianData.M0131.ToString().ToLower() == "america")
                {
                    if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.原产地证明书))
                    {
                        list.Add(DocType.原产地证明书);
                    }
                }
                else
                {
                    if (CheckDocsMachine.Contain(baoJianData.M0101, baoJianData.OperationNo, DocType.普惠制产地证明书))
                    {
                        list.Add(DocType.普惠制产地证明书);
                    }
                }
                // M0139 "1" requires 提货单. Any other value requires 航空运单 and 提货通知单 instead, and the
                // remaining four types are shared by both branches.
                if (baoJianData.M0139 == "1")
                {
                    list.AddRange(new DocType[] { DocType.提货单, 
                                                  DocType.入境货物报检单, 
                                                  DocType.装箱单, 
                                                  DocType.合同, 
                                                  DocType.商业发票 });
                }
                else
                {
                    list.AddRange(new DocType[] { DocType.航空运单, 
                                                  DocType.提货通知单, 
                                                  DocType.入境货物报检单,
                                                  DocType.装箱单,
                                                  DocType.合同,
                                                  DocType.商业发票 });
                }

                DocType[] docTypeList = (DocType[])list.ToArray(typeof(DocType));
                CheckHelper(baoJianData.DanJuList, docTypeList, string.Empty, ref result);
            }
            #endregion
            else
            {
                throw new ArgumentNullException("M0107", "无效的值");
            }
        }
    }
}

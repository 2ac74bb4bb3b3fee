/*
 * Derives hidden packing and summary fields for a contract XML document. CalContrInfo loads the
 * contract into the shared doc field and reads header nodes. For each M08 row under M00 it calls
 * GetProductPackingInfo, which looks up one product through PublicFunction.GetProductInfo and
 * turns the quantity into package count, volume, weights and unit names. Per-row results are
 * written back into the row nodes and summed into contract totals on M00. A separate <Root> XML
 * string collects header values, totals, the joined product IDs and a Y/N flag parsed from M0783.
 * GetProductsPackingInfo is an older numeric variant marked obsolete and is not called here.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// Instance state is only the doc field, so every CalContrInfo call on one object loads into
    /// and rewrites the same XmlDocument.
    /// </summary>
    public class CalContractInfo
    {
        /// <summary>
        /// Holds the contract loaded by the latest CalContrInfo call; after a successful call it
        /// contains the rows and totals rewritten by that call.
        /// </summary>
        public XmlDocument doc = new XmlDocument();

        public CalContractInfo()
        {
        }
        #region //[M0811]--体积 
        #region //[M0812]--毛重
        #region //[M0813]--净重
        #region //[M0814]--包装单位数
        #region //[M0815]--包装单位
        #region //[M0743]--总净重
        #region //[M0744]--总包装单位数
        #region //[M0745]--总包装单位
        /// <summary>
        /// 根据商品的单位及数量计算，货物体积、毛重、净重、包装单位件数
        /// </summary>
        /// <param name="ProductsID"></param>
        /// <param name="ProductsNumber"></param>
        /// <returns>double[0]--体积 ；double[1]--毛重；double[2]--净重；double[3]包装单位件数</returns>
        [Obsolete("该函数无效.--[M0811]--体积 [M0812]--毛重 [M0813]--净重 [M0814]--包装单位数 [M0815]--包装单位 [M0743]--总净重 [M0744]--总包装单位数 [M0745]--总包装单位")]
        public static double[] GetProductsPackingInfo(string ProductsID, int ProductsNumber)
        {
            // Stays all zeros if anything below throws, because the empty catch swallows the error
            // and the array is still returned.
            double[] dResult = new double[] { 0d, 0d, 0d, 0 };
            try
            {
                double dMinMateriall = 0d;
                double dMinMaterialc = 0d;
                double dMinQuantity = 0d;

                CheckDocFolder.PublicFunction pubfun = new CheckDocFolder.PublicFunction();
                DataSet ds = new DataSet();
                ds = pubfun.GetProductInfo(ProductsID);

                double dConvertNumber = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0411"].ToString());
                // Package count rounds up: 25 units with B0411 = 10 per package gives ceil(2.5) =
                // 3 packages.
                int iPackingCount = (int)(Math.Ceiling(ProductsNumber * 1.0d / dConvertNumber));
                dMinMateriall = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0413"].ToString());
                dMinMaterialc = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0415"].ToString());
                dMinQuantity = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0422"].ToString());

                dResult[0] = dMinQuantity * iPackingCount;
                dResult[2] = dMinMaterialc * iPackingCount;
                // Gross adds (B0413 - B0415) per package to the net, so it reduces to B0413 times
                // the package count; with 3 packages and B0413 = 9 it is 27.
                dResult[1] = dResult[2] + (dMinMateriall - dMinMaterialc) * iPackingCount;
                dResult[3] = iPackingCount;
            }
            catch
            {
            }
            return dResult;
        }
        /// <summary>
        /// 根据商品的单位及数量计算，货物体积、毛重、净重、包装单位件数
        /// </summary>
        /// <param name="ProductsID"></param>
        /// <param name="ProductsNumber"></param>
        /// <returns>
        /// double[0]-体积 ；double[1]-毛重；double[2]-净重；double[3]包装单位数;
        /// string[4]包装单位; string[5]体积单位; string[6]重量单位;
        /// string[7]毛净重基本单位;string[8]毛净重量复合单位单位;
        /// string[9]基本包装单位;string[10]复合包装单位;
        /// </returns>
        public static string[] GetProductPackingInfo(string ProductsID, int ProductsNumber)
        {
            // Eleven slots preset to empty strings; these blanks are what the caller gets when the
            // lookup or any step below throws, since the catch only logs.
            string[] dResult = new string[] { "", "", "", "", "", "", "", "","","","" };
            try
            {
                double dMinMateriall = 0d;
                double dMinMaterialc = 0d;
                double dMinQuantity = 0d;

                CheckDocFolder.PublicFunction pubfun = new CheckDocFolder.PublicFunction();
                DataSet ds = new DataSet();
                ds = pubfun.GetProductInfo(ProductsID);

                double dConvertNumber = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0411"].ToString());
                // Same round-up as the obsolete variant: the quantity divided by B0411, taken to
                // the next whole package.
                int iPackingCount = (int)(Math.Ceiling(ProductsNumber * 1.0d / dConvertNumber));
                dMinMateriall = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0413"].ToString());
                dMinMaterialc = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0415"].ToString());
                dMinQuantity = CheckDocFolder.JudgeFunction.StrToDouble(ds.Tables[0].Rows[0]["B0422"].ToString());

                // Volume scales by whole packages: B0422 = 0.05 with 3 packages gives "0.150000",
                // always with six decimals from the format string.
                dResult[0] = (dMinQuantity * iPackingCount).ToString("0.000000"); 
                // Net weight is prorated by the actual quantity, and only the per-package
                // difference B0413 - B0415 uses the rounded count. With 25 units, B0411 = 10,
                // B0415 = 8 and B0413 = 9: net = 8 / 10 * 25 = 20, gross = 20 + 1 * 3 = 23.
                dResult[1] = ((dMinMaterialc / dConvertNumber) * ProductsNumber + (dMinMateriall - dMinMaterialc) * iPackingCount).ToString("0.000000");
                dResult[2] = ((dMinMaterialc / dConvertNumber) * ProductsNumber).ToString("0.000000");
                dResult[3] = iPackingCount.ToString();
                // Picks B0412S when more than one package is needed and B0412 otherwise; slots 9
                // and 10 carry both forms so the caller can choose again from contract-wide
                // totals.
                dResult[4] = iPackingCount > 1 ? ds.Tables[0].Rows[0]["B0412S"].ToString() : ds.Tables[0].Rows[0]["B0412"].ToString();
                dResult[5] = ds.Tables[0].Rows[0]["B0410C"].ToString();
                dResult[6] = ds.Tables[0].Rows[0]["B0412C"].ToString();
                dResult[7] = ds.Tables[0].Rows[0]["B0410"].ToString();
                dResult[8] = ds.Tables[0].Rows[0]["B0410S"].ToString();
                dResult[9] = ds.Tables[0].Rows[0]["B0412"].ToString();
                dResult[10] = ds.Tables[0].Rows[0]["B0412S"].ToString();
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the caller only sees the blank strings.
                LogManager.Instance.Write(LogLevel.ERROR,"计算合同商品明细隐藏栏位出错", 0, "计算合同商品明细隐藏栏位出错", ex);
            }
            return dResult;
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        /// <summary>
        ///计算合同隐藏栏位信息
        /// </summary>
        /// <param name="ContrXML">合同XML</param>
        /// <returns>string[0]计算隐藏栏位以后的M07XML;string[1]处理以后ContrXML</returns>
        public string[] CalContrInfo(string ContrXML)
        {
            // Index 0 receives the generated <Root> XML and index 1 the updated contract XML; on
            // failure index 0 stays empty and index 1 falls back to the input.
            string[] dResult = new string[2];
            //隐藏栏位信息
            StringBuilder sbM0700 = new StringBuilder();
            CheckDocFolder.PublicFunction pubfun = new CheckDocFolder.PublicFunction();

            string ProductsID = "";
            int ProductsNumber = 0;
            //合同总计信息
            double dContractArea = 0d;
            double dContractMateriall = 0d;
            double dContractMaterialc = 0d;
            double dContractQuantity = 0d;
            string sContractPackUnitS = "";
            string sContractPackUnitC = ""; //重量单位
            // Collects every row's M0803 as a comma-separated list, keeping duplicates and row
            // order.
            string sProductsIds = "";
            dResult[0] = "";

            try
            {
                //生成合同隐藏区栏位信息
                sbM0700.Append("<Root>");
                // Loading into the shared field replaces any earlier contract; malformed ContrXML
                // throws here and goes to the outer catch.
                doc.LoadXml(ContrXML);
                //合同编号
                string M0105 = pubfun.GetXmlNode(doc, "M0720");
                sbM0700.Append("<M0105>" + M0105.Trim() + "</M0105>");
                //价格条件
                string M0106 = pubfun.GetXmlNode(doc, "M0712");
                // Trade terms are matched case-insensitively to codes 1 to 9; a value outside the
                // nine listed leaves M0106 out of the output entirely.
                if (M0106.ToUpper() == "FOB")
                {
                    sbM0700.Append("<M0106>1</M0106>");
                }
                if (M0106.ToUpper() == "CIF")
                {
                    sbM0700.Append("<M0106>2</M0106>");
                }
                if (M0106.ToUpper() == "CFR")
                {
                    sbM0700.Append("<M0106>3</M0106>");
                }

                if (M0106.ToUpper() == "FCA")
                {
                    sbM0700.Append("<M0106>4</M0106>");
                }
                if (M0106.ToUpper() == "CIP")
                {
                    sbM0700.Append("<M0106>5</M0106>");
                }
                if (M0106.ToUpper() == "CPT")
                {
                    sbM0700.Append("<M0106>6</M0106>");
                }
                if (M0106.ToUpper() == "FAS")
                {
                    sbM0700.Append("<M0106>7</M0106>");
                }
                if (M0106.ToUpper() == "DAP")
                {
                    sbM0700.Append("<M0106>8</M0106>");
                }
                if (M0106.ToUpper() == "DPU")
                {
                    sbM0700.Append("<M0106>9</M0106>");
                }
                //成交总价
                string M0110 = pubfun.GetXmlNode(doc, "M0701");
                // Free-text values are wrapped in CDATA so characters such as & or < do not break
                // the generated XML.
                sbM0700.Append("<M0110><![CDATA[" + M0110.Trim() + "]]></M0110>");
                //起运地
                string M0137 = pubfun.GetXmlNode(doc, "M0717");
                sbM0700.Append("<M0137><![CDATA[" + M0137.Trim() + "]]></M0137>");
                //目的地
                string M0140 = pubfun.GetXmlNode(doc, "M0718");
                sbM0700.Append("<M0140><![CDATA[" + M0140.Trim() + "]]></M0140>");
                //基本计量单位
                string sMeasuerS = "";
                string sMeasuerC = "";
                // Becomes true once any row's base packing unit differs from the first row's and
                // never resets, so the total unit stays generic for the rest of the loop.
                bool bMixedPackUnit = false;


                XmlNode root = doc.DocumentElement;
                // Product rows and contract totals both live under M00; if it is absent,
                // SelectNodes below throws and the whole calculation falls back to the input XML.
                XmlNode xNode = root.SelectSingleNode("M00");
                XmlNode trnode;


                //0811体积    -   产品体积 * 产品数量                 
                //0812毛重    -   见下锁分析                          
                //0813净重    -   产品净重 * 产品数量                 
                //0814包装单位数 -产品数量转换为包装单位后计算（带进位） 
                //0815包装单位 -复合包装单位 or 基本包装单位             

                if (xNode.SelectNodes("M08").Count > 0)
                {
                    // Rows are processed in document order, so i == 0 is always the first M08 row.
                    for (int i = 0; i < xNode.SelectNodes("M08").Count; i++)
                    {
                        trnode = xNode.SelectNodes("M08").Item(i);
                        ProductsID = trnode.SelectSingleNode("M0803").InnerText;
                        if (sProductsIds == "")
                        {
                            sProductsIds = ProductsID;
                        }
                        else
                        {
                            sProductsIds = sProductsIds + "," + ProductsID;
                        }
                        // The M0805 quantity goes in as the product count that
                        // GetProductPackingInfo rounds into packages.
                        ProductsNumber = CheckDocFolder.JudgeFunction.StrToInt(trnode.SelectSingleNode("M0805").InnerText);
                        string[] myPackingInfo = GetProductPackingInfo(ProductsID, ProductsNumber);
                        // Totals are built by parsing back the six-decimal strings, so each row
                        // adds the same rounded value it stores in its own nodes.
                        dContractArea += CheckDocFolder.JudgeFunction.StrToDouble(myPackingInfo[0]);
                        dContractMateriall += CheckDocFolder.JudgeFunction.StrToDouble(myPackingInfo[1]);
                        dContractMaterialc += CheckDocFolder.JudgeFunction.StrToDouble(myPackingInfo[2]);
                        dContractQuantity += CheckDocFolder.JudgeFunction.StrToDouble(myPackingInfo[3]);
                        // The first row fixes the reference packing unit (slot 9) and the starting
                        // label (slot 4).
                        if (i == 0)
                        {
                            sContractPackUnitS = myPackingInfo[9];
                            sMeasuerS = myPackingInfo[4];
                        }
                        else if (bMixedPackUnit || myPackingInfo[9].Trim().ToLower() != sContractPackUnitS.Trim().ToLower())
                        {
                            bMixedPackUnit = true;
                            // With mixed units the label is generic English, plural when the
                            // running package total so far exceeds 1.
                            sMeasuerS = dContractQuantity > 1 ? "packages" : "package";
                        }
                        else
                        {
                            // Units still match, so singular or plural of the shared unit is
                            // chosen from the running total; two rows of one package each reach 2
                            // on the second row and select slot 10.
                            sMeasuerS = dContractQuantity > 1  ? myPackingInfo[10].Trim().ToLower(): myPackingInfo[9].Trim().ToLower() ;
                        }
                        if (i == 0)
                        {
                            // Weight-side unit: slot 7 is the comparison key while slot 5 supplies
                            // the label kept in M0747.
                            sContractPackUnitC = myPackingInfo[7];
                            sMeasuerC = myPackingInfo[5];
                        }
                        else if (myPackingInfo[7].Trim().ToLower() != sContractPackUnitC.Trim().ToLower())
                        {
                            // A differing slot 7 switches the label to 件, and later matching rows
                            // do not switch it back.
                            sMeasuerC = "件";
                        }
                        // Results are written into existing child nodes M0811 to M0817; a row
                        // missing any of them throws and aborts the whole calculation.
                        trnode.SelectSingleNode("M0811").InnerText = myPackingInfo[0];
                        trnode.SelectSingleNode("M0812").InnerText = myPackingInfo[1];
                        trnode.SelectSingleNode("M0813").InnerText = myPackingInfo[2];
                        trnode.SelectSingleNode("M0814").InnerText = myPackingInfo[3];
                        trnode.SelectSingleNode("M0815").InnerText = myPackingInfo[4];
                        trnode.SelectSingleNode("M0816").InnerText = myPackingInfo[5];
                        trnode.SelectSingleNode("M0817").InnerText = myPackingInfo[6];
                    }
                }
                // Totals get six decimals here but default ToString in M0141 and M0142 below; with
                // no M08 rows all totals are 0 and both unit labels are empty.
                xNode.SelectSingleNode("M0743").InnerText = dContractMaterialc.ToString("0.000000");
                xNode.SelectSingleNode("M0744").InnerText = dContractQuantity.ToString("0.000000");
                xNode.SelectSingleNode("M0745").InnerText = sMeasuerS.ToString(); 
                xNode.SelectSingleNode("M0747").InnerText = sMeasuerC.ToString(); 
           
                // Captured after the row and total updates so the caller receives the rewritten
                // contract.
                dResult[1] = doc.InnerXml;
                sbM0700.Append("<M0141>" + dContractMateriall.ToString() + "</M0141>");
                sbM0700.Append("<M0142>" + dContractMaterialc.ToString() + "</M0142>");

                //增加合同数量，合同数量单位
                string M0139 = pubfun.GetXmlNode(doc, "M0738").Trim();
                string rM0139 = M0139;
                sbM0700.Append(string.Format("<M0139>{0}</M0139>", rM0139));
                string M0140a = pubfun.GetXmlNode(doc, "M0722").Trim();
                string M0140b = pubfun.GetXmlNode(doc, "M0723").Trim();
                // Joins M0722 and M0723 with a hyphen, giving just "-" when both are empty.
                sbM0700.Append(string.Format("<M0138><![CDATA[{0}-{1}]]></M0138>", M0140a, M0140b));
                sbM0700.Append("<M0160><![CDATA[" + sProductsIds.Trim() + "]]></M0160>");

                string sM0783 = pubfun.GetXmlNode(doc, "M0783").Trim();
                // Defaults to N and stays N whenever M0783 cannot be parsed, because the inner
                // catch swallows the error.
                string sIsDoubleCarrier = "N";
                try
                {
                    #region //处理双船注记，货轮，承运人，运输方式
                    string[] cPackageListS;
                    string[][] cLast = new string[11][];
                    // M0783 is read as at least 11 semicolon-separated groups of comma-separated
                    // fields; fewer groups throw into the inner catch.
                    cPackageListS = sM0783.Split(';');
                    for (int mm = 0; mm < cLast.Length; mm++)
                    {
                        cLast[mm] = cPackageListS[mm].Split(',');
                    }
                    // Y when any of groups 5 to 8 (zero-based) has first field "1" and second
                    // field other than "0"; "1,3" in group 6 sets Y, "1,0" does not, and a group
                    // without a comma throws into the catch.
                    if ((cLast[5][0] == "1" && cLast[5][1] != "0") ||
                        (cLast[6][0] == "1" && cLast[6][1] != "0") ||
                        (cLast[7][0] == "1" && cLast[7][1] != "0") ||
                        (cLast[8][0] == "1" && cLast[8][1] != "0"))
                    {
                        sIsDoubleCarrier = "Y";
                    }
                    #endregion
                }
                catch
                {
                }
                sbM0700.Append("<M0783>" + sIsDoubleCarrier.Trim() + "</M0783>");
                sbM0700.Append("</Root>");
                dResult[0] = sbM0700.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, even after dResult[1] was set, returns the untouched input XML,
                // while dResult[0] keeps its empty default.
                dResult[1] = ContrXML;
                LogManager.Instance.Write(LogLevel.ERROR, "计算合同隐藏栏位出错",0,"计算合同隐藏栏位出错",ex);
            }
            return dResult;
        }
    }
}

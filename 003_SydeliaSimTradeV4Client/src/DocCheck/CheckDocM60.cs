/*
 * Scores an answer document of DocType.普惠制产地证明书 against the M08 products in docM07, the operation
 * data and a second document loaded in the constructor. CheckDetail first checks four header
 * fields through CheckDocBase helpers, then adds 7 points per M08 item and takes points back for
 * missing M61 answer rows. Each M61 row is matched to a product by M6103, ProductInfo.Prepare
 * loads that product, and the row's fields are compared with values derived from it.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;
using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Xml;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    public class CheckDocM60 : CheckDocBase
    {
        /// <summary>
        /// When this is null, CheckDetail deducts 2 points for each matched product row instead of
        /// checking M6109 and M6110.
        /// </summary>
        private XmlDocument docM19;

        /// <summary>
        /// docM19 is fetched for the same m0001 under DocType.商业发票.
        /// </summary>
        public CheckDocM60(string m0001, string m0002, string answerXML)
            : base(m0001, m0002, answerXML)
        {
            docType = DocType.普惠制产地证明书;//单证类型;
            CheckFieldCount = 4; //业务唯一性核对字段数

            //根据业务号获取M19
            docM19 = GetDocXmlDocument(m0001, DocType.商业发票);
        }

        //检查题目
        protected override void CheckDetail()
        {
            //添加分数并检查第一部分的 15项填写
            //比较三次公司,注册地必须是中文
            string destXpath1 = "M6007";
            string srcXpath1 = "1";
            CheckWithCompanyByFuzzy1(destXpath1, srcXpath1, new string[] { "A0408", "A0410", "A0426" });//出口商+发货人+收货人

            //第2部分 运输说明
            string destXpath2 = "M6008";
            string srcXpath2 = "2";
            CheckWithContractAndOperationByFuzzy1(destXpath2, srcXpath2, "M0131", new string[] { "M0709", "M0739"});//路线+目的地名称

            //4项  出口口岸
            string destXpath3 = "M6009";
            string srcXpath3 = "3";
            CheckWithContractByFuzzy1(destXpath3, srcXpath3, new string[] { "M0722", "M0723" });//起运地点+到达地点

            //6项 进口商品的唛头及包装号码
            CheckWithOperationNotCase("M6012", "M0131", "4");

            //M08
            XmlNodeList nodes_M08 = docM07.SelectNodes("//M08");
            // Every M08 item is worth 7 points, e.g. 3 items add 21 before any deduction.
            int score = nodes_M08.Count * 7;
            AddScore(score);
            //检查M61个数
            XmlNodeList m61nodes = docAnswer.SelectNodes("//M61");
            // With no M61 rows, the full amount just added is subtracted again and the method
            // returns before any row checks.
            if (m61nodes.Count == 0)
            {
                SubScore1(score);
                RecordCheckInfoByUser(0, "商品明细与合同不符。", "M6102", "");
                return;
            }
            //比较数量
            int delta = nodes_M08.Count - m61nodes.Count;
            // Fewer answer rows cost 7 points each (3 items, 2 rows: minus 7); extra rows only
            // record the message and cost nothing here.
            if (Math.Abs(delta) > 0)
            {
                if (delta > 0)
                {
                    SubScore1(delta * 7);
                }
                RecordCheckInfoByUser(0, "商品明细与合同不符。", "M6102", "");
            }
            // The counter numbers rows in answer order from 1 and is the expected M6102 value, so
            // the second row must carry 2.
            int prdReordNo = 0;
            //元件检验
            //商品顺序号/偏移量
            foreach (XmlNode n in m61nodes)
            {
                prdReordNo++;
                //商品编号
                string productNo = n.SelectSingleNode("M6103").InnerText.Trim();
                string productOrder = prdReordNo.ToString();
                XmlNode product = OperationHelper.GetProductNode(docM07, productNo);
                if (product == null)
                {
                    // An unknown product number only records a message; none of that row's other
                    // fields are checked.
                    RecordCheckInfoByUser(7, string.Format("<![CDATA[合同中没有商品编号为{0}的商品。]]>", productNo), "M6102", "");
                }
                else
                {
                    // ProductInfo is set to this product here, and every ProductInfo value used
                    // later in this iteration is read after this call.
                    ProductInfo.Prepare(productNo, product);
                    XmlNode node_M0805packageNumberPerProduct = product["M0805"];
                    // M0805 is parsed with int.Parse below, so non-integer text throws
                    // FormatException.
                    string packageNumberPerProductStr = node_M0805packageNumberPerProduct.InnerText;
                    CheckWithOneToOneByPrecision(n["M6102"].InnerText, productOrder, "M6102", string.Format("商品{0}项目号填写错误。", productNo));
                    CheckWithContractByAnswer("M6104", "M0725", n["M6104"].InnerText, string.Format("商品{0}运输标志与合同不符。", productNo));
                    #region 直接填写方式
                    //直接填写的方式
                    int packageCountLong = ProductInfo.获得外包装总数量(int.Parse(packageNumberPerProductStr));
                    // Full-width brackets become ASCII first so the passes below see them, e.g.
                    // "10 （ TEN ） CARTONS" ends up as "10(TEN)CARTONS".
                    string descriptionInput = n["M6105"].InnerText;
                    descriptionInput = descriptionInput.Replace("（", "(");
                    descriptionInput = descriptionInput.Replace("）", ")");
                    // This pass trims the spaces around each "(", so "10 ( TEN )" and "10(TEN )"
                    // compare alike. If there is no "(" at all, yarnStr is the trimmed input.
                    string[] yarn1 = descriptionInput.Split('(');
                    string yarnStr = "";
                    if (yarn1.Length > 0)
                    {
                        for (int j = 0; j < yarn1.Length; j++)
                        {
                            if (j == 0)
                            {
                                yarnStr += yarn1[j].Trim();
                            }
                            else
                            {
                                yarnStr += "(" + yarn1[j].Trim();
                            }
                        }
                    }

                    // This pass trims the spaces around each ")". It works on the result of
                    // the first pass; with no ")" the compared text is that result trimmed.
                    string[] yarn2 = yarnStr.Split(')');
                    string yarnStr2 = "";
                    if (yarn2.Length > 0)
                    {
                        for (int j = 0; j < yarn2.Length; j++)
                        {
                            if (j == 0)
                            {
                                yarnStr2 += yarn2[j].Trim();
                            }
                            else
                            {
                                yarnStr2 += ")" + yarn2[j].Trim();
                            }
                        }
                    }
                    string destXpathM6105 = "M6105";
                    string msgM6105 = string.Format("商品{0}包装数量和商品描述填写不准确,应填写货物包装数（英文、数字和单位）、货物英文名称、货物英文描述", productNo);
                    // The expected parts are the package count as text from Saynumeric, the count
                    // in brackets such as "(10)" for 10, the package unit, "OF", and the English
                    // name and description; the bracket part has no spaces, like the normalized
                    // input.
                    string[] targetTxtM6105 = new string[] { digitaltest.Reportaps.Saynumeric(packageCountLong),
            string.Format("({0})",packageCountLong),
            ProductInfo.外包装单位(packageCountLong),
            "OF",
            ProductInfo.英文名称,
            ProductInfo.英文描述};
                    CheckWithOneToOneByFuzzyM07(yarnStr2, destXpathM6105, msgM6105, targetTxtM6105);
                    #endregion
                    // The expected value includes the quote marks, so it is the three characters
                    // "P" in quotes.
                    CheckWithSpecialDataBySmallTable("M6106", "\"P\"" ,string.Format("商品{0}原产地标准填写错误", productNo), "M61", n);
                    if (ProductInfo.销售单位 == "MT")/*计量单位为实际重量的，填写实际重量要用毛重。计量单位为吨的，填写实际数量为外包装*500kg*/
                    {
                        // For the MT unit, M6107 is compared with the total gross weight, and the
                        // unit must be KGS above 1 and KG otherwise, e.g. 1200 gives KGS and 1
                        // gives KG.
                        double packageGrossWeight = ProductInfo.获得外包装毛重总重量(int.Parse(packageNumberPerProductStr));
                        CheckWithOneToOneByPrecision(n["M6107"].InnerText, packageGrossWeight.ToString(), "M6107", string.Format("商品{0}重量填写错误", productNo));
                        CheckWithSpecialDataBySmallTable("M6108", packageGrossWeight>1? "KGS" : "KG", "商品" + productNo + "重量单位填写错误", "M61", n);
                    }
                    else//产品数量数的2位小数后的值。
                    {
                        // Other units compare M6107 with the sales quantity and M6108 with the
                        // sales unit itself.
                        CheckWithOneToOneByPrecision(n["M6107"].InnerText, ProductInfo.获得产品销售数量.ToString(), "M6107", string.Format("商品{0}数量填写错误", productNo));
                        CheckWithSpecialDataBySmallTable("M6108", ProductInfo.销售单位, string.Format("商品{0}数量单位填写错误", productNo), "M61", n);
                    }

                    if (docM19 == null)
                    {
                        SubScore1(2);
                    }
                    else
                    {

                        // M6109 must match M1901, and M6110 must match M1909 at month precision.
                        CheckWithOneToOneByPrecision(n["M6109"].InnerText, publicfunction.GetXmlNode(docM19, "M1901"), "M6109", "发票号不正确");
                        CheckWithSpecticalTimeByMonthPrecision(n["M6110"].InnerText, publicfunction.GetXmlNode(docM19, "M1909"), "M6110", "发票时间填写不正确");
                    }
                }
            }
        }
    }
}

/*
 * Grades one edited document against the contract it was built from and returns a pass flag, an
 * XML list of findings and a percentage score. CheckDocX loads the answer XML, either passed in or
 * read from the stored record, and the contract XML from PublicFunction, then compares field by
 * field. Each mismatch lowers ScoresDst and appends an item to the findings builder. Contract
 * products are then matched one by one, and the totals, the two flag fields and two summary fields
 * are checked last. Score is ScoresDst divided by ScoresAll times 100, and it passes when it
 * reaches the pass rate.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;

using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;

using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// Holds per-call state in instance fields: the score totals and the loaded documents are not
    /// reset at the start of CheckDocX, so a second call on the same instance starts from the
    /// previous call's totals.
    /// </summary>
    public class CheckDocM67
    {
        /// <summary>
        /// Filled only when CheckDocX is called with an empty answer string and the stored record
        /// has to be loaded.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// Both keys stay at these defaults when the parameterless constructor is used, and
        /// CheckDocX passes them unchanged to every PublicFunction lookup and to LoadDoc.
        /// </summary>
        private string sM0001 = "";
        private string sM0002 = "0";

        /// <summary>
        /// Pass mark as a percentage, replaced on each call by GetDocPassRate("67"); a Scores value
        /// below it fails the document.
        /// </summary>
        private double Degree = 50;
        private double ScoresAll = 20;  //满分
        private double ScoresDst = 20;  //扣分后得分
        private double Scores = 0;  //最终得分
        /// <summary>
        /// Loads the stored record when CheckDocX is given no answer XML.
        /// </summary>
        private PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Answer document being graded; public, so callers can read the parsed answer after
        /// CheckDocX returns.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Contract document that supplies most expected values, loaded from GetContractInfo before
        /// the try block.
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();

        public CheckDocM67()
        {
        }
        /// <summary>
        /// Stores the two keys that every lookup in CheckDocX is made with.
        /// </summary>
        public CheckDocM67(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }


        /// <summary>
        /// 单独验证一个类型
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            // Reused for every partial-match result; a value of 1 is treated as a full match,
            // anything lower costs 1 - i points.
            double i = 0;
            string AnswerXML = "";
            string sTmpL;
            string sTmpR;

            StringBuilder stbError = new StringBuilder();

            stbError.Append("<r>");
            // Result slots: [0] is "0" for pass and "1" for fail, [1] the findings XML, [2] the
            // score text, which stays "0" if an exception stops grading.
            string[] lstResult = { "0", "", "0" };

            // The calls from here to the contract load run outside the try block, so a failed
            // lookup, an empty result table or bad contract XML throws to the caller instead of
            // producing a fail result.
            PublicFunction PbFun = new PublicFunction();
            //获取通过率
            Degree = PbFun.GetDocPassRate("67");

            //获取当前登陆用户所使用的合同所在的业务环节，本单证可修改到的环节
            string strBusinessNo = PbFun.GetBusinessNo(sM0001, sM0002);
            // Row 0 of this data set supplies M0106 and later the expected M0142 and M0141 totals.
            DataSet dsProInfo = PbFun.GetBusinessData(sM0001, strBusinessNo);

            string M0106 = dsProInfo.Tables[0].Rows[0]["M0106"].ToString();
            //获取合同信息
            docM07.LoadXml(PbFun.GetContractInfo(sM0001, strBusinessNo));

            // Any exception inside, such as a missing child element whose InnerText is read, sets
            // the result to fail and is logged instead of propagating.
            try
            {
                // An empty argument means grade the stored record; otherwise the given XML is
                // graded as is.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    // A DBNull column converts to "", so AnswerXML stays empty, LoadXml throws an
                    // XmlException, and the catch block reports a fail.
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] bSelectContents = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        AnswerXML = System.Text.Encoding.UTF8.GetString(bSelectContents);
                    }
                }
                else
                {
                    AnswerXML = AnXML;
                }

                // All later lookups read this answer document; its first failed lookup of a child
                // element ends grading through the catch block.
                doc.LoadXml(AnswerXML);

                #region //检查正确性

                // OrgM0707 keeps the trimmed contract value so it can be reused at the end to
                // build the expected M6756 text.
                string orgnode = PbFun.GetXmlNode(docM07, "M0707").Trim();
                string OrgM0707 = orgnode;
                string corrnode = PbFun.GetXmlNode(doc, "M6707").Trim();
                sTmpL = orgnode;
                if (!JudgeFunction.StrEquals(sTmpL, corrnode))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "1");
                    stbError.Append(PbFun.SetXmlNode("M6707", strMsg1, sTmpL));
                }

                orgnode = PbFun.GetXmlNode(docM07, "M0708").Trim();
                string OrgM0708 = orgnode;
                corrnode = PbFun.GetXmlNode(doc, "M6708").Trim();
                sTmpL = orgnode;
                // Partial credit: if StringAnalyser returns 0.75, ScoresDst drops by 0.25 and the
                // finding shows the contract text.
                i = JudgeFunction.StringAnalyser(sTmpL, corrnode);
                if (i < 1)
                {
                    ScoresDst -= (1 - i);
                    string strMsg1 = PbFun.GetMsgStr("M67", "2");
                    stbError.Append(PbFun.SetXmlNode("M6708", strMsg1, sTmpL));
                }

                // M6710 must parse as a date and must not be earlier than the contract's M0711
                // date; an unparsable value and an early date each cost one point, with different
                // message keys.
                corrnode = PbFun.GetXmlNode(doc, "M6710");
                if (JudgeFunction.StrIsDate(corrnode))
                {
                    orgnode = PbFun.GetXmlNode(docM07, "M0711");
                    DateTime orgTime = JudgeFunction.StrToDateTime(orgnode);
                    DateTime corrTime = JudgeFunction.StrToDateTime(corrnode);

                    if (corrTime < orgTime)
                    {
                        ScoresDst -= 1;
                        string strMsg1 = PbFun.GetMsgStr("M67", "5");
                        stbError.Append(PbFun.SetXmlNode("M6710", strMsg1, ""));
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "4");
                    stbError.Append(PbFun.SetXmlNode("M6710", strMsg1, ""));
                }

                // OrgM0709 is kept because M6714 is checked against the same contract value below.
                orgnode = PbFun.GetXmlNode(docM07, "M0709").Trim();
                string OrgM0709 = orgnode;
                
                corrnode = PbFun.GetXmlNode(doc, "M6711").Trim();
                sTmpL = orgnode;
                if (!JudgeFunction.StrEquals(sTmpL, corrnode))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "6");
                    stbError.Append(PbFun.SetXmlNode("M6711", strMsg1, sTmpL));
                }

                // orgnode keeps this M0739 value through the next two checks, so both M6713 and
                // M6716 are compared with it.
                orgnode = PbFun.GetXmlNode(docM07, "M0739").Trim();

                corrnode = PbFun.GetXmlNode(doc, "M6713").Trim();

                sTmpL = orgnode;
                i = JudgeFunction.StringAnalyser(sTmpL, corrnode);
                if (i < 1)
                {
                    ScoresDst -= (1 - i);
                    string strMsg1 = PbFun.GetMsgStr("M67", "8");
                    stbError.Append(PbFun.SetXmlNode("M6713", strMsg1, sTmpL));
                }

                // Compared with the saved M0709 value, since sTmpL and orgnode have since been
                // overwritten.
                corrnode = PbFun.GetXmlNode(doc, "M6714").Trim();
                sTmpL = OrgM0709;
                if (!JudgeFunction.StrEquals(sTmpL, corrnode))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "9");
                    stbError.Append(PbFun.SetXmlNode("M6714", strMsg1, sTmpL));
                }

                corrnode = PbFun.GetXmlNode(doc, "M6716").Trim();
                sTmpL = orgnode;
                i = JudgeFunction.StringAnalyser(sTmpL, corrnode);
                if (i < 1)
                {
                    ScoresDst -= (1 - i);
                    string strMsg1 = PbFun.GetMsgStr("M67", "11");
                    stbError.Append(PbFun.SetXmlNode("M6716", strMsg1, sTmpL));
                }

                // The contract holds a bare city name, while the answer is expected as
                // "City,Country".
                orgnode = PbFun.GetXmlNode(docM07, "M0722").Trim();

                corrnode = PbFun.GetXmlNode(doc, "M6717").Trim();

                // Full-width commas are turned into ASCII commas, and only the first two parts are
                // kept and trimmed, so "Hamburg , Germany, EU" becomes "Hamburg,Germany" before
                // comparison.
                corrnode = corrnode.Replace("，", ",");
                string strCityM6717 = corrnode;
                string[] lstCityM6717 = strCityM6717.Split(new char[] { ',' });
                if (lstCityM6717.Length > 1)
                {
                    corrnode = lstCityM6717[0].Trim() + "," + lstCityM6717[1].Trim();
                }

                sTmpL = "";
                // Maps the contract city to its expected "City,Country" text; a city not listed
                // here leaves the expected text empty.
                switch (orgnode)
                {
                    case "Capetown":
                        sTmpL = "Capetown,South Africa";
                        break;
                    case "Liverpool":
                        sTmpL = "Liverpool,UK";
                        break;
                    case "Melbourne":
                        sTmpL = "Melbourne,Australia";
                        break;
                    case "Hamburg":
                        sTmpL = "Hamburg,Germany";
                        break;
                    case "New York":
                        sTmpL = "New York,America";
                        break;
                    case "Nagoya":
                        sTmpL = "Nagoya,Japan";
                        break;
                    case "Rio De Janeiro":
                        sTmpL = "Rio De Janeiro,Brazil";
                        break;
                    case "Santiagos":
                        sTmpL = "Santiagos,Cuba";
                        break;
                    case "Shanghai":
                        sTmpL = "Shanghai,China";
                        break;
                    case "St.Petersburg":
                        sTmpL = "St.Petersburg,Russia";
                        break;
                }

                // Both sides are upper-cased, so "hamburg,germany" matches "Hamburg,Germany".
                sTmpR = corrnode;
                if (!JudgeFunction.StrEquals(sTmpL.ToUpper(), sTmpR.ToUpper()))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "12");
                    stbError.Append(PbFun.SetXmlNode("M6717", strMsg1, sTmpL));
                }

                // Same normalisation and city mapping as for M6717, applied to the contract's
                // M0723 and the answer's M6718.
                orgnode = PbFun.GetXmlNode(docM07, "M0723").Trim();

                corrnode = PbFun.GetXmlNode(doc, "M6718").Trim();
                corrnode = corrnode.Replace("，", ",");
                string strCityM6718 = corrnode;
                string[] lstCityM6718 = strCityM6718.Split(new char[] { ',' });
                if (lstCityM6718.Length > 1)
                {
                    corrnode = lstCityM6718[0].Trim() + "," + lstCityM6718[1].Trim();
                }

                sTmpL = "";
                switch (orgnode)
                {
                    case "Capetown":
                        sTmpL = "Capetown,South Africa";
                        break;
                    case "Liverpool":
                        sTmpL = "Liverpool,UK";
                        break;
                    case "Melbourne":
                        sTmpL = "Melbourne,Australia";
                        break;
                    case "Hamburg":
                        sTmpL = "Hamburg,Germany";
                        break;
                    case "New York":
                        sTmpL = "New York,America";
                        break;
                    case "Nagoya":
                        sTmpL = "Nagoya,Japan";
                        break;
                    case "Rio De Janeiro":
                        sTmpL = "Rio De Janeiro,Brazil";
                        break;
                    case "Santiagos":
                        sTmpL = "Santiagos,Cuba";
                        break;
                    case "Shanghai":
                        sTmpL = "Shanghai,China";
                        break;
                    case "St.Petersburg":
                        sTmpL = "St.Petersburg,Russia";
                        break;
                }

                sTmpR = corrnode;
                if (!JudgeFunction.StrEquals(sTmpL.ToUpper(), sTmpR.ToUpper()))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "13");
                    stbError.Append(PbFun.SetXmlNode("M6718", strMsg1, sTmpL));
                }

                // Same date rule as M6710, measured from M0711, but this finding carries the
                // contract date as its expected value.
                corrnode = PbFun.GetXmlNode(doc, "M6719");
                if (JudgeFunction.StrIsDate(corrnode))
                {
                    orgnode = PbFun.GetXmlNode(docM07, "M0711");
                    sTmpL = orgnode;
                    DateTime orgTime = JudgeFunction.StrToDateTime(sTmpL);
                    DateTime corrTime = JudgeFunction.StrToDateTime(corrnode);

                    if (corrTime < orgTime)
                    {
                        ScoresDst -= 1;
                        string strMsg1 = PbFun.GetMsgStr("M67", "27");
                        stbError.Append(PbFun.SetXmlNode("M6719", strMsg1, sTmpL));
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "26");
                    stbError.Append(PbFun.SetXmlNode("M6719", strMsg1, ""));
                }

                //商品
                XmlNodeList orgNl = docM07.SelectNodes("//M08");
                // Contract product rows are M08 elements and answer product rows are M68 elements,
                // both searched anywhere in their document.
                XmlNodeList corrNl = doc.SelectNodes("//M68");
                //每条明细9分
                int per = 9;
                // Each contract product is worth 9 points; with 2 products sum is 18 and ScoresAll
                // grows from 20 to 38.
                int sum = orgNl.Count * per;

                // Products are graded only when the counts match; otherwise only a finding is
                // written and none of the 9-point blocks are credited.
                if (orgNl.Count == corrNl.Count)//条数相等
                {
                    // The full product credit is granted up front and each later mismatch is
                    // subtracted from it, so with 2 products and no errors ScoresDst goes from 20
                    // to 38.
                    ScoresDst = ScoresDst + sum;
                    foreach (XmlNode node in corrNl)
                    {
                        string CorrM0803 = node.SelectSingleNode("M6803").InnerText;
                        // Looks up the contract product by the code in the answer row, so answer
                        // rows can be in any order.
                        XmlNode OrgProductNode = OperationHelper.GetProductNode(docM07, CorrM0803);

                        // An unknown code removes that row's whole 9 points and skips its
                        // remaining checks.
                        if (OrgProductNode == null)
                        {
                            //没有编号对应的商品
                            ScoresDst = ScoresDst - per;
                            stbError.Append(PbFun.SetXmlNode("M6805", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", CorrM0803), ""));
                            continue;
                        }
                        // Expected name text is the catalogue fields B0407 and B0409 joined by a
                        // space, graded with partial credit.
                        DataSet dsProduct = PbFun.GetProductInfo(CorrM0803);
                        string M0407 = dsProduct.Tables[0].Rows[0]["B0407"].ToString();
                        string M0409 = dsProduct.Tables[0].Rows[0]["B0409"].ToString();

                        string CorrM6804 = node.SelectSingleNode("M6804").InnerText;
                        if (CorrM6804.Trim() == "")
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}标志唛头未填写", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6804", strMsg1, ""));
                        }

                        string CorrM6805 = node.SelectSingleNode("M6805").InnerText;
                        sTmpL = M0407 + " " + M0409;
                        i = JudgeFunction.StringAnalyser(sTmpL, CorrM6805);
                        if (i < 1)
                        {
                            ScoresDst -= (1 - i);
                            string strMsg1 = string.Format("商品{0}名称及描述填写不准确", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6805", strMsg1, sTmpL));
                        }

                        // The XmlNode indexer returns the first child element with this name; if
                        // there is none, reading InnerText throws and the catch block fails the
                        // document.
                        sTmpL = OrgProductNode["M0814"].InnerText;
                        int iOrgCount = JudgeFunction.StrToInt(sTmpL);
                        string CorrM6806 = node.SelectSingleNode("M6806").InnerText.Trim();
                        // Both sides go through StrToInt, so the count must match as an integer,
                        // not as text.
                        if (JudgeFunction.StrToInt(CorrM6806) != iOrgCount)
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}件数填写错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6806", strMsg1, sTmpL));
                        }

                        string CorrM6807 = node.SelectSingleNode("M6807").InnerText.Trim();
                        sTmpL = OrgProductNode["M0815"].InnerText;
                        if (!JudgeFunction.StrEquals(CorrM6807, sTmpL))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}件数单位填写错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6807", strMsg1, sTmpL));
                        }

                        // Gross weight, net weight and volume are compared as doubles with
                        // DoubleEquals instead of as text.
                        sTmpL = OrgProductNode["M0812"].InnerText;
                        double dOrgGross = JudgeFunction.StrToDouble(sTmpL);
                        string CorrM6810 = node.SelectSingleNode("M6810").InnerText.Trim();
                        double dCorrGross = JudgeFunction.StrToDouble(CorrM6810);
                        if (!JudgeFunction.DoubleEquals(dOrgGross, dCorrGross))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}总毛重计算错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6810", strMsg1, sTmpL));
                        }

                        string CorrM6811 = node.SelectSingleNode("M6811").InnerText.Trim();
                        // Unit follows the contract weight: 1 gives "KG", 1.5 gives "KGS".
                        sTmpL = dOrgGross > 1 ? "KGS" : "KG";
                        if (!JudgeFunction.StrEquals(CorrM6811, sTmpL))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}重量单位填写错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6811", strMsg1, sTmpL));
                        }

                        sTmpL = OrgProductNode["M0813"].InnerText;
                        double dOrgNet = JudgeFunction.StrToDouble(sTmpL);
                        string CorrM6812 = node.SelectSingleNode("M6812").InnerText.Trim();
                        double dCorrNet = JudgeFunction.StrToDouble(CorrM6812);
                        if (!JudgeFunction.DoubleEquals(dOrgNet, dCorrNet))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}总净重计算错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6812", strMsg1, sTmpL));
                        }

                        string CorrM6815 = node.SelectSingleNode("M6815").InnerText.Trim();
                        sTmpL = dOrgNet > 1 ? "KGS" : "KG";
                        if (!JudgeFunction.StrEquals(CorrM6815, sTmpL))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}重量单位填写错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6815", strMsg1, sTmpL));
                        }

                        sTmpL = OrgProductNode["M0811"].InnerText;
                        double dOrgVolume = JudgeFunction.StrToDouble(sTmpL);
                        string CorrM6813 = node.SelectSingleNode("M6813").InnerText.Trim();
                        double dCorrVolume = JudgeFunction.StrToDouble(CorrM6813);
                        if (!JudgeFunction.DoubleEquals(dOrgVolume, dCorrVolume))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}总体积计算错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6813", strMsg1, sTmpL));
                        }

                        string CorrM6814 = node.SelectSingleNode("M6814").InnerText.Trim();
                        sTmpL = "CBM";
                        if (!JudgeFunction.StrEquals(CorrM6814, sTmpL))
                        {
                            ScoresDst -= 1;
                            string strMsg1 = string.Format("商品{0}体积单位填写错误", CorrM0803);
                            stbError.Append(PbFun.SetXmlNode("M6814", strMsg1, sTmpL));
                        }

                    }
                }
                else//商品条数不等于检查点条数，无须再进行本单证动态校验
                {
                    // With mismatched counts ScoresDst keeps none of the product points while
                    // ScoresAll still adds them below; for 2 products the best result is 20 / 38 *
                    // 100, about 52.6.
                    stbError.Append(PbFun.SetXmlNode("M6805", "商品明细条数与合同不符。", ""));
                }
                // Runs in both branches, so the denominator always includes 9 points per contract
                // product.
                ScoresAll = ScoresAll + sum;

                //检查合计表头
                string CorrM6720 = PbFun.GetXmlNode(doc, "M6720");      //修改人认为的总件数
                string OrgM0744 = PbFun.GetXmlNode(docM07, "M0744").Trim();      //原始数据中的总件数
                sTmpL = OrgM0744;
                // Header totals are checked against the contract's M0744 and M0745 values, the
                // count as an integer and its unit as a string.
                if (JudgeFunction.StrToInt(CorrM6720) != JudgeFunction.StrToInt(sTmpL))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "14");
                    stbError.Append(PbFun.SetXmlNode("M6720", strMsg1, sTmpL));
                }
                string CorrM6721 = PbFun.GetXmlNode(doc, "M6721");
                string OrgM0745 = PbFun.GetXmlNode(docM07, "M0745").Trim();
                sTmpL = OrgM0745;
                if (!JudgeFunction.StrEquals(CorrM6721, sTmpL))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "15");
                    stbError.Append(PbFun.SetXmlNode("M6721", strMsg1, sTmpL));
                }
                // The expected M6722 value comes from the business data row, not the contract XML,
                // and its unit is then chosen from the same number.
                string OrgM0142 = dsProInfo.Tables[0].Rows[0]["M0142"].ToString();
                string CorrM6722 = PbFun.GetXmlNode(doc, "M6722");
                sTmpL = OrgM0142;

                double d1 = JudgeFunction.StrToDouble(sTmpL);
                double d2 = JudgeFunction.StrToDouble(CorrM6722);
                if (!JudgeFunction.DoubleEquals(d1, d2))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "16");
                    stbError.Append(PbFun.SetXmlNode("M6722", strMsg1, sTmpL));
                }
                string CorrM6723 = PbFun.GetXmlNode(doc, "M6723");
                // Same unit rule as for the products: "KG" up to 1, "KGS" above it.
                sTmpL = d1 > 1 ? "KGS" : "KG";
                if (!JudgeFunction.StrEquals(CorrM6723, sTmpL))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "17");
                    stbError.Append(PbFun.SetXmlNode("M6723", strMsg1, sTmpL));
                }


                // The expected M6724 value comes from the contract XML, and the unit for M6725 is
                // picked from this value.
                string CorrM6724 = PbFun.GetXmlNode(doc, "M6724");
                string OrgM0743 = PbFun.GetXmlNode(docM07, "M0743");
                sTmpL = OrgM0743;
                d1 = JudgeFunction.StrToDouble(sTmpL);
                d2 = JudgeFunction.StrToDouble(CorrM6724);
                if (!JudgeFunction.DoubleEquals(d1, d2))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "18");
                    stbError.Append(PbFun.SetXmlNode("M6724", strMsg1, sTmpL));
                }
                string CorrM6725 = PbFun.GetXmlNode(doc, "M6725");
                sTmpL = d1 > 1 ? "KGS" : "KG";
                if (!JudgeFunction.StrEquals(CorrM6725, sTmpL))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "19");
                    stbError.Append(PbFun.SetXmlNode("M6725", strMsg1, sTmpL));
                }


                string CorrM6726 = PbFun.GetXmlNode(doc, "M6726");
                // The expected M6726 value is also read from the business data row.
                string OrgM0141 = dsProInfo.Tables[0].Rows[0]["M0141"].ToString();
                sTmpL = OrgM0141;
                d1 = JudgeFunction.StrToDouble(sTmpL);
                d2 = JudgeFunction.StrToDouble(CorrM6726);
                if (!JudgeFunction.DoubleEquals(d1, d2))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "20");
                    stbError.Append(PbFun.SetXmlNode("M6726", strMsg1, sTmpL));
                }
                string CorrM6727 = PbFun.GetXmlNode(doc, "M6727");
                sTmpL = "CBM";
                if (!JudgeFunction.StrEquals(CorrM6727, sTmpL))
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "21");
                    stbError.Append(PbFun.SetXmlNode("M6727", strMsg1, sTmpL));
                }

                //检查是否扶正
                string CorrM6752 = PbFun.GetXmlNode(doc, "M6752");
                // Exactly one of the two flags must be "1", and which one depends on M0106 from
                // the business data.
                string CorrM6753 = PbFun.GetXmlNode(doc, "M6753");
                //先检查是不是和修改之前贸易术语大类一致
                if (M0106 == "1" || M0106 == "4")
                {
                    // With M0106 "1" or "4", M6753 must be "1" and M6752 "0"; any other
                    // combination costs one point, recorded against M6753.
                    if (!(CorrM6753 == "1" && CorrM6752 == "0"))
                    {
                        ScoresDst -= 1;
                        string strMsg1 = PbFun.GetMsgStr("M67", "28");
                        stbError.Append(PbFun.SetXmlNode("M6753", strMsg1, ""));
                    }

                }
                else
                {
                    //C-F or C-I 类
                    if (!(CorrM6753 == "0" && CorrM6752 == "1"))
                    {
                        ScoresDst -= 1;
                        string strMsg1 = PbFun.GetMsgStr("M67", "28");
                        stbError.Append(PbFun.SetXmlNode("M6752", strMsg1, ""));
                    }

                }

                // Expected text is the trimmed contract M0707 and M0708 values joined by a space,
                // graded with partial credit.
                string CorrM6756 = PbFun.GetXmlNode(doc, "M6756").Trim();
                sTmpL = OrgM0707 + " " + OrgM0708;
                i = JudgeFunction.StringAnalyser(sTmpL, CorrM6756);
                if (i < 1)
                {
                    ScoresDst -= (1 - i);
                    string strMsg1 = PbFun.GetMsgStr("M67", "24");
                    stbError.Append(PbFun.SetXmlNode("M6756", strMsg1, sTmpL));
                }

                string CorrM6757 = PbFun.GetXmlNode(doc, "M6757").Trim();
                string OrgM0733 = PbFun.GetXmlNode(docM07, "M0733").Trim();
                sTmpL = OrgM0733;
                // A plain case-insensitive comparison rather than StrEquals.
                if (CorrM6757.ToUpper() != sTmpL.ToUpper())
                {
                    ScoresDst -= 1;
                    string strMsg1 = PbFun.GetMsgStr("M67", "25");
                    stbError.Append(PbFun.SetXmlNode("M6757", strMsg1, sTmpL));
                }
                #endregion//检查正确性
                // Example: ScoresDst 34.5 over ScoresAll 38 gives about 90.8, which passes against
                // the default pass rate of 50.
                Scores = ScoresDst / ScoresAll * 100;
                if (Scores < Degree)
                {
                    lstResult[0] = "1";
                }
                else
                {
                    lstResult[0] = "0";
                }
                // Only reached when grading completes, so the score text is written only for a
                // graded document.
                lstResult[2] = Scores.ToString();
            }
            catch(Exception ex)
            {
                // Any exception counts as a fail, and the score slot keeps its initial "0".
                lstResult[0] = "1";

                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }

            // Exactly one status item closes the findings; its id is "pass" in both cases and only
            // the type and message differ.
            if (lstResult[0] == "0")
            {
                stbError.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                stbError.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            stbError.Append("</r>");

            // The findings are returned as one "<r>" element holding every item appended above,
            // followed by the status item.
            lstResult[1] = stbError.ToString();
            return lstResult;
        }
    }
}

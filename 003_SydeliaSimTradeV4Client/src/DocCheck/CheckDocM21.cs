/*
 * Scores an M21 document, with its M22 product rows, against the contract data and returns pass or
 * fail. CheckDocX reads the document XML either from its argument or, when that argument is empty,
 * from the stored M0018 bytes. It loads the contract XML from PublicFunction into docM07. Each
 * check compares one document field with a contract value; a mismatch lowers ScoresDst and appends
 * an <i> message made by SetXmlNode. The final percentage ScoresDst/ScoresAll*100 is compared with
 * the pass rate for document type 21.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 装箱单验证M21
    /// </summary>
    public class CheckDocM21
    {
        /// <summary>
        /// Set only when the document is read from the database; its first row's M0018 column holds
        /// the XML bytes.
        /// </summary>
        private DataSet ds;
        private string sM0001 = "";
        /// <summary>
        /// The default constructor leaves these as "" and "0", which are then passed unchanged to
        /// every lookup.
        /// </summary>
        private string sM0002 = "0";

        /// <summary>
        /// Pass threshold in percent; CheckDocX overwrites it with GetDocPassRate("21") before any
        /// scoring.
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// ScoresAll is the maximum reachable and ScoresDst the points kept. Both start at 13, one
        /// point per header check. CheckDocX changes them without resetting them, so a second call
        /// on the same instance continues from the totals the first call left.
        /// </summary>
        double ScoresAll = 13;
        double ScoresDst = 13;
        double Scores = 0;

        PZ_Operation Pz_ope = new PZ_Operation();
        
        /// <summary>
        /// 文档
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// M0单据信息M07
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();
        
        public CheckDocM21() { }
        public CheckDocM21(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }
        /// <summary>
        /// 返回类,返回Doc的验证结果(0 or 1),和验证的消息
        /// </summary>
        /// <param name="AnXML"></param>
        /// <returns></returns>
        public string[] CheckDocX(string AnXML)
        {
            double StrScores = 0;
            string sXml = "";
            string A4 = "";
            string msg = "";
            StringBuilder sb = new StringBuilder();
            // <r> wraps every <i> message appended below and is closed only after the final
            // pass/fail item.
            sb.Append("<r>");
            // result[0] is "1" for fail and "0" for pass, result[1] is the <r> message XML, and
            // result[2] is the score text; "0" stays in result[2] if an exception occurs.
            string[] result = new string[3];
            result[0] = "0";
            result[1] = "";
            result[2] = "0";

            PublicFunction pub = new PublicFunction();
            Degree = pub.GetDocPassRate("21");
            // GetBusinessNo maps the business number. The mapped value is used for the contract
            // and business lookups, while LoadDoc below still receives the raw sM0002.
            string M0002 = pub.GetBusinessNo(sM0001, sM0002);
            // The first row of this set later supplies the contract totals M0142 (gross weight)
            // and M0141 (volume).
            DataSet dsTmpM00 = pub.GetBusinessData(sM0001, M0002);
            //M0单据信息
            docM07.LoadXml(pub.GetContractInfo(sM0001, M0002));

            // Everything up to the score is inside this try, so any exception, such as a missing
            // XML element, makes the document fail.
            try
            {
                //从数据库读取单据信息(验证提交保存时不往数据库写单据信息),分析后把验证结果保存到数据库
                byte[] buffer;
                // An empty argument means load the saved document; otherwise the given XML is
                // checked without storing it first.
                if (AnXML == "")
                {
                    //从数据库读
                    ds = Pz_ope.LoadDoc(sM0001,sM0002);
                    // An empty M0018 leaves sXml as "", so LoadXml below throws and the catch
                    // marks the document as failed.
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        buffer = (Byte[])ds.Tables[0].Rows[0]["M0018"];
                        sXml = System.Text.Encoding.UTF8.GetString(buffer);
                    }
                }
                else
                {
                    //验证提交保存时,先不保存单据信息到数据库
                    sXml = AnXML;
                }

                doc.LoadXml(sXml);

                //一装货港(英文)
                string m0707 = pub.GetXmlNode(docM07, "M0707");
                string m0708 = pub.GetXmlNode(docM07, "M0708");
                string m2107 = pub.GetXmlNode(doc, "M2107");
                A4 = string.Format("{0} {1}", m0707, m0708);
                // The string match gives partial credit: a result of 0.6 removes 0.4 points, and
                // only a full 1 avoids a message.
                StrScores = CheckDocFolder.JudgeFunction.StringAnalyser(A4, m2107);
                if (StrScores < 1)
                {
                    ScoresDst = ScoresDst - (1 - StrScores);
                    msg = pub.GetMsgStr("M21", "1");
                    sb.Append(pub.SetXmlNode("M2107", msg, A4));
                }

                //二装货港(中文)
                string m0709 = pub.GetXmlNode(docM07, "M0709");
                // Same partial scoring as the English port, using M0709 and M0739 joined by a
                // space.
                string m0739 = pub.GetXmlNode(docM07, "M0739");
                string m2108 = pub.GetXmlNode(doc, "M2108");
                A4 = string.Format("{0} {1}", m0709, m0739);
                StrScores = CheckDocFolder.JudgeFunction.StringAnalyser(A4, m2108);
                if (StrScores < 1)
                {
                    ScoresDst = ScoresDst - (1 - StrScores);
                    msg = pub.GetMsgStr("M21", "2");
                    sb.Append(pub.SetXmlNode("M2108", msg, A4));
                }

                string m2109 = pub.GetXmlNode(doc, "M2109");
                DataSet dsTmpM03 = new DataSet();
                pub.GetM00(sM0001, 19, M0002, ref dsTmpM03);
                // The document's M2109 is compared with M0004 from the first row GetM00 returned.
                if (dsTmpM03.Tables[0].Rows.Count > 0)
                {
                    A4 = dsTmpM03.Tables[0].Rows[0]["M0004"].ToString();

                    if (!CheckDocFolder.JudgeFunction.StrEquals(m2109, A4))
                    {
                        ScoresDst = ScoresDst - 1;
                        msg = pub.GetMsgStr("M21", "3");
                        sb.Append(pub.SetXmlNode("M2109", msg, A4));
                    }
                }
                else
                {
                    // With no row, the M2109 check is removed from both totals, so it neither adds
                    // nor costs a point; ScoresAll drops to 12 here.
                    ScoresAll--;
                    ScoresDst--;
                }


                string m2110 = pub.GetXmlNode(doc, "M2110");
                // At most one point is lost here: message 5 when the date is earlier than contract
                // M0711, or message 4 when it is not a date.
                if (CheckDocFolder.JudgeFunction.StrIsDate(m2110))
                {
                    string sdate = pub.GetXmlNode(docM07, "M0711");
                    DateTime dt0 = CheckDocFolder.JudgeFunction.StrToDateTime(sdate);
                    DateTime dt1 = CheckDocFolder.JudgeFunction.StrToDateTime(m2110);
                    // The comparison is strict, so a date equal to M0711 passes.
                    if (dt1 < dt0)
                    {
                        ScoresDst = ScoresDst - 1;
                        msg = pub.GetMsgStr("M21", "5");
                        sb.Append(pub.SetXmlNode("M2110", msg, ""));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    msg = pub.GetMsgStr("M21", "4");
                    sb.Append(pub.SetXmlNode("M2110", msg, ""));
                }

                //货物及包装-------------------------------------------------------------

                XmlNodeList list7 = docM07.SelectNodes("//M08");

                {
                    XmlNodeList list2 = doc.SelectNodes("//M22");

                    // Each contract product line adds this many points to ScoresAll.
                    int iCheckItemCount = 9;//子项数量
                    // For example, 3 contract lines give 27 extra points.
                    int checkItemMaxCount = list7.Count * iCheckItemCount;
                    // The row counts must match exactly. Order does not matter, because each row
                    // is matched to the contract by its M2203 code.
                    if (list7.Count == list2.Count)
                    {
                        // The whole product pool is credited up front, and each failed item check
                        // below subtracts from it.
                        ScoresDst += checkItemMaxCount;

                        foreach (XmlNode node in list2)
                        {
                            // A missing M2203 element throws, and the outer catch then fails the
                            // document.
                            string code = node.SelectSingleNode("M2203").InnerText;
                            //check goods info
                            XmlNode pNode = OperationHelper.GetProductNode(docM07, code);
                            // A code missing from the contract costs all 9 of that row's points
                            // and skips its remaining checks.
                            if (pNode == null)
                            {
                                ScoresDst -= iCheckItemCount;

                                sb.Append(pub.SetXmlNode("M2204", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", code), ""));
                                continue;
                            }
                            // Product master data: B0407 and B0409, joined by a space, form the
                            // expected name and specification text, read from the first row.
                            DataSet dstmp = pub.GetProductInfo(code);
                            string Unit = dstmp.Tables[0].Rows[0]["B0407"].ToString();
                            string Unit1 = dstmp.Tables[0].Rows[0]["B0409"].ToString();

                            //包装物标志唛头
                            string m2204 = node.SelectSingleNode("M2204").InnerText;
                            if (m2204.Trim() == "")
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}标志唛头未填写", code);
                                sb.Append(pub.SetXmlNode("M2204", msg, ""));
                            }

                            //货物名称及规格
                            string m2205 = node.SelectSingleNode("M2205").InnerText;
                            A4 = string.Format("{0} {1}", Unit, Unit1);
                            StrScores = CheckDocFolder.JudgeFunction.StringAnalyser(A4, m2205);
                            if (StrScores < 1)
                            {
                                ScoresDst = ScoresDst - (1 - StrScores);
                                msg = string.Format("商品{0}货名规格填写不准确", code);
                                sb.Append(pub.SetXmlNode("M2205", msg, A4));
                            }

                            //包装数
                            int m0814 = CheckDocFolder.JudgeFunction.StrToInt(((XmlNode)pNode["M0814"]).InnerText);
                            // Both sides go through StrToInt before comparing; A4 holds the
                            // contract count M0814 for the message.
                            string m2206 = node.SelectSingleNode("M2206").InnerText.Trim();
                            A4 = m0814.ToString();
                            if (CheckDocFolder.JudgeFunction.StrToInt(m2206) != m0814)
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}包装数量计算错误", code);
                                sb.Append(pub.SetXmlNode("M2206", msg, A4));
                            }

                            //包装单位
                            string m2207 = node.SelectSingleNode("M2207").InnerText.Trim();
                            string m0815 = ((XmlNode)pNode["M0815"]).InnerText;
                            A4 = m0815;
                            // The packing unit must equal contract M0815 according to StrEquals.
                            if (!CheckDocFolder.JudgeFunction.StrEquals(m2207, A4))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}包装单位填写错误", code);
                                sb.Append(pub.SetXmlNode("M2207", msg, A4));
                            }

                            //总毛重
                            A4 = ((XmlNode)pNode["M0812"]).InnerText;
                            double m0812 = CheckDocFolder.JudgeFunction.StrToDouble(A4);
                            string m2208 = node.SelectSingleNode("M2208").InnerText.Trim();
                            double m22081 = CheckDocFolder.JudgeFunction.StrToDouble(m2208);
                            // Item weights and volumes are compared unrounded, unlike the rounded
                            // totals further down.
                            if (!CheckDocFolder.JudgeFunction.DoubleEquals(m0812, m22081))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}总毛重计算错误", code);
                                sb.Append(pub.SetXmlNode("M2208", msg, A4));
                            }

                            //毛重单位
                            string m2209 = node.SelectSingleNode("M2209").InnerText.Trim();
                            // The expected unit depends on the contract weight: 1 or less expects
                            // KG, so 0.8 and 1 give KG, while 1.5 gives KGS.
                            A4 = m0812 > 1 ? "KGS" : "KG";
                            if (!CheckDocFolder.JudgeFunction.StrEquals(m2209, A4))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}毛重单位填写错误", code);
                                sb.Append(pub.SetXmlNode("M2209", msg, A4));
                            }

                            //总净重
                            A4 = ((XmlNode)pNode["M0813"]).InnerText;
                            double m0813 = CheckDocFolder.JudgeFunction.StrToDouble(A4);
                            string m2210 = node.SelectSingleNode("M2210").InnerText.Trim();
                            double m2210_tmp = CheckDocFolder.JudgeFunction.StrToDouble(m2210);
                            if (!CheckDocFolder.JudgeFunction.DoubleEquals(m0813, m2210_tmp))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}总净重计算错误", code);
                                sb.Append(pub.SetXmlNode("M2210", msg, A4));
                            }

                            //净重单位
                            string m2213 = node.SelectSingleNode("M2213").InnerText.Trim();
                            // The same KG/KGS rule, applied to the contract net weight M0813.
                            A4 = m0813 > 1 ? "KGS" : "KG";
                            if (!CheckDocFolder.JudgeFunction.StrEquals(m2213, A4))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}净重单位填写错误", code);
                                sb.Append(pub.SetXmlNode("M2213", msg, A4));
                            }

                            //总体积
                            A4 = ((XmlNode)pNode["M0811"]).InnerText;
                            double m0811 = CheckDocFolder.JudgeFunction.StrToDouble(A4);
                            string m2211 = node.SelectSingleNode("M2211").InnerText.Trim();
                            double m22111 = CheckDocFolder.JudgeFunction.StrToDouble(m2211);
                            if (!CheckDocFolder.JudgeFunction.DoubleEquals(m0811, m22111))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}总体积计算错误", code);
                                sb.Append(pub.SetXmlNode("M2211", msg, A4));
                            }

                            //体积单位
                            string m2212 = node.SelectSingleNode("M2212").InnerText.Trim();
                            // The volume unit is always expected to be CBM, whatever the amount.
                            A4 = "CBM";
                            if (!CheckDocFolder.JudgeFunction.StrEquals(m2212, A4))
                            {
                                ScoresDst--;
                                msg = string.Format("商品{0}体积单位填写错误", code);
                                sb.Append(pub.SetXmlNode("M2212", msg, A4));
                            }
                        }// end of foreach
                    }//end if Equals
                    else
                    {
                        // On a count mismatch no item checks run and ScoresDst gets no pool. With
                        // 2 contract lines, all 18 points are lost.
                        sb.Append(pub.SetXmlNode("M2204", "商品明细条数与合同不符。", ""));
                    }
                    // ScoresAll grows in both branches, so a mismatch pulls the percentage down.
                    ScoresAll += checkItemMaxCount;
                }

                //总件数(包装及合计)
                string m2111 = pub.GetXmlNode(doc, "M2111");
                string m0744 = pub.GetXmlNode(docM07, "M0744").Trim();
                A4 = m0744;
                // Total package count is compared as integers against contract M0744.
                if (CheckDocFolder.JudgeFunction.StrToInt(m2111) != CheckDocFolder.JudgeFunction.StrToInt(A4))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "6");
                    sb.Append(pub.SetXmlNode("M2111", msg, A4));
                }

                //包装种类
                string m2112 = pub.GetXmlNode(doc, "M2112");
                string m0745 = pub.GetXmlNode(docM07, "M0745").Trim();
                A4 = m0745;
                if (!CheckDocFolder.JudgeFunction.StrEquals(m2112, A4))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "7");
                    sb.Append(pub.SetXmlNode("M2112", msg, A4));
                }

                //总毛重
                string m2113 = pub.GetXmlNode(doc, "M2113");
                string m0742 = dsTmpM00.Tables[0].Rows[0]["M0142"].ToString();
                A4 = m0742;
                // Both values are rounded to two decimals by formatting and parsing, so 12.346
                // becomes 12.35. m0742_tmp holds the document's M2113 and m2113_tmp holds the
                // contract's M0142.
                double m0742_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(m2113).ToString("0.00"));
                double m2113_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(A4).ToString("0.00"));
                if (!CheckDocFolder.JudgeFunction.DoubleEquals(m2113_tmp, m0742_tmp))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "8");
                    sb.Append(pub.SetXmlNode("M2113", msg, A4));
                }

                //毛重单位
                string m2114 = pub.GetXmlNode(doc, "M2114");
                // The unit rule uses m2113_tmp, the rounded contract gross weight; 0.80 expects
                // KG.
                A4 = m2113_tmp > 1 ? "KGS" : "KG";
                if (!CheckDocFolder.JudgeFunction.StrEquals(m2114, A4))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "9");
                    sb.Append(pub.SetXmlNode("M2114", msg, A4));
                }

                //总净重
                string m2115 = pub.GetXmlNode(doc, "M2115");
                A4 = pub.GetXmlNode(docM07, "M0743");
                // m0743_tmp holds the rounded document M2115 and m2115_tmp the rounded contract
                // M0743; the unit check below uses the latter.
                double m0743_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(m2115).ToString("0.00"));
                double m2115_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(A4).ToString("0.00"));
                if (!CheckDocFolder.JudgeFunction.DoubleEquals(m2115_tmp, m0743_tmp))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "10");
                    sb.Append(pub.SetXmlNode("M2115", msg, A4));
                }

                //净重单位
                string m2116 = pub.GetXmlNode(doc, "M2116");
                A4 = m2115_tmp > 1 ? "KGS" : "KG";
                if (!CheckDocFolder.JudgeFunction.StrEquals(m2116, A4))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "11");
                    sb.Append(pub.SetXmlNode("M2116", msg, A4));
                }

                //总体积
                string m2117 = pub.GetXmlNode(doc, "M2117");
                string m0741 = dsTmpM00.Tables[0].Rows[0]["M0141"].ToString();
                A4 = m0741;
                // m0741_tmp holds the rounded document M2117 and m2117_tmp the rounded business
                // total M0141.
                double m0741_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(m2117).ToString("0.00"));
                double m2117_tmp = double.Parse(CheckDocFolder.JudgeFunction.StrToDouble(A4).ToString("0.00"));
                if (!CheckDocFolder.JudgeFunction.DoubleEquals(m2117_tmp, m0741_tmp))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "12");
                    sb.Append(pub.SetXmlNode("M2117", msg, A4));
                }

                //体积单位
                string m2118 = pub.GetXmlNode(doc, "M2118");
                A4 = "CBM";
                if (!CheckDocFolder.JudgeFunction.StrEquals(m2118, A4))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "13");
                    sb.Append(pub.SetXmlNode("M2118", msg, A4));
                }

                string m2119 = pub.GetXmlNode(doc, "M2119");
                // Only an empty M2119 costs a point; any content passes.
                if (CheckDocFolder.JudgeFunction.StrEquals(m2119, ""))
                {
                    ScoresDst--;
                    msg = pub.GetMsgStr("M21", "14");
                    sb.Append(pub.SetXmlNode("M2119", msg, ""));
                }

                // For example, 2 product lines give ScoresAll 31. If ScoresDst ends at 28, the
                // score is about 90.3.
                Scores = ScoresDst / ScoresAll * 100;
                // The comparison is strict, so a score equal to Degree passes.
                if (Scores < Degree)
                {
                    result[0] = "1";
                }
                else
                {
                    result[0] = "0";
                }
                result[2] = Scores.ToString();
            }
            catch (Exception ex)
            {
                // Any failure marks the document as failed; result[2] keeps "0", and the messages
                // gathered so far are still returned.
                result[0] = "1";
                LogManager.Instance.Write(Sydelia.Logger.LogLevel.ERROR, ex);
            }
            // The closing item always carries id pass; only its type and text differ between the
            // two outcomes.
            if (result[0] == "0")
            {
                sb.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                sb.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            sb.Append("</r>");

            // The message XML is stored even when scoring stopped on an exception.
            result[1] = sb.ToString();
            return result;
        }
    }
}

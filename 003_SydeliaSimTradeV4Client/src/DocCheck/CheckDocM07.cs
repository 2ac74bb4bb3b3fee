/*
 * Checks one contract document and scores it. CheckDocX loads the XML, either the XML passed in or
 * the stored M0018 bytes. It runs nine checks on the contract's head and three on each goods line,
 * and appends F.SetXmlNode's entry to <r> for each failure. It then compares the percentage
 * ScoresDst / ScoresAll with the pass rate for document type 7. The name and address checks
 * subtract only the unmatched fraction, so a partial match costs less than one point. ScoresAll,
 * ScoresDst and doc are fields, so a second call on the same instance starts from the totals left
 * by the first call.
 */
using System;
using System.Data;
using System.Xml;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.CheckDocFolder;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 合同
    /// </summary>
    /// <remarks>
    /// Scores a contract against its business (M01: the side M0107 and the partner's name M0104), the
    /// company (A04: its English name and address), the goods (B04) and currencies (B06). CheckDocX
    /// returns [0] "0" for pass or "1" for fail, [1] the error items inside &lt;r&gt;, and [2] the
    /// score in percent.
    /// </remarks>
    public class CheckDocM07
    {
        DataSet ds = null;
        string sM0001 = "";
        string sM0002 = "0";
        /// <summary>
        /// A pass rate in percent; CheckDocX replaces it with GetDocPassRate("7") before using it.
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// Nine checks on the contract's head, and three more for each goods line M08; each failure
        /// decrements ScoresDst, a name or address by the part that does not match.
        /// </summary>
        double ScoresAll = 9;
        double ScoresDst = 9;
        double Scores = 0;

        PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Holds the parsed contract after CheckDocX; its XmlResolver is set to null before loading
        /// so the parser resolves no external resources.
        /// </summary>
        public XmlDocument doc = new XmlDocument();

        public CheckDocM07(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 单证审核
        /// </summary>
        /// <param name="AnXML">文档字符串</param>
        /// <returns>array</returns>
        public string[] CheckDocX(string AnXML)
        {
            string AMessage = "";
            string str1 = "";
            string v = "";
            double dTemp = 0;
            System.Text.StringBuilder doms = new System.Text.StringBuilder();
            doms.Append("<r>");

            string[] reStr = new string[3];

            reStr[0] = "0";
            reStr[1] = "";
            // The score stays 0 when loading or any check throws.
            reStr[2] = "" + "0";

            doc.XmlResolver = null;

            PublicFunction F = new PublicFunction();

            Degree = F.GetDocPassRate("7");

            // These lookups and the Rows[0] reads below run outside the try, so a missing business
            // or company row throws to the caller instead of giving a fail result.
            string M0022 = F.GetBusinessNo(sM0001, sM0002);
            DataSet DSOrder = F.GetBusinessData(sM0001, M0022);
            DataSet DSS2 = F.GetCompanyInfo(sM0001);

            // The company is the seller of an export (M0107 2) and the buyer of an import; the
            // partner's name is the one the business was set up with.
            string M0107 = DSOrder.Tables[0].Rows[0]["M0107"].ToString();
            string M0104 = DSOrder.Tables[0].Rows[0]["M0104"].ToString();
            // For example, with M0107 = "2" the own name is checked in M0707 and the partner's
            // name in M0704; any other value swaps the two.
            string sOwnName = M0107 == "2" ? "M0707" : "M0704";
            string sOwnAddress = M0107 == "2" ? "M0708" : "M0705";
            string sPartnerName = M0107 == "2" ? "M0704" : "M0707";

            try
            {
                // An empty AnXML means the stored copy is checked.
                if (AnXML == "")
                {
                    // M0018 holds the document as UTF-8 bytes; when it is empty, str1 stays empty,
                    // LoadXml throws, and the check fails.
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] b = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        str1 = System.Text.Encoding.UTF8.GetString(b);
                    }
                }
                else
                {
                    str1 = AnXML;
                }

                doc.LoadXml(str1);

                //字段1-合同编号
                string str1001 = F.GetXmlNode(doc, "M0701").Trim();
                // Fails when the number is empty or when IsExistsContract returns "0" for it
                // within this business.
                if (str1001 == "" || F.IsExistsContract(sM0001, str1001, M0022) == "0")
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "1");
                    doms.Append(F.SetXmlNode("M0701", AMessage, ""));
                }

                //字段2-本公司名称
                v = DSS2.Tables[0].Rows[0]["A0408"].ToString();
                // StringAnalyserM07 returns a match fraction; for example 0.75 subtracts 0.25 and
                // records the expected A0408 as the answer.
                dTemp = JudgeFunction.StringAnalyserM07(v, F.GetXmlNode(doc, sOwnName));
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    AMessage = F.GetMsgStr("M07", "2");
                    doms.Append(F.SetXmlNode(sOwnName, AMessage, v));
                }

                //字段3-本公司地址
                v = DSS2.Tables[0].Rows[0]["A0410"].ToString();
                dTemp = JudgeFunction.StringAnalyserM07(v, F.GetXmlNode(doc, sOwnAddress));
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    AMessage = F.GetMsgStr("M07", "3");
                    doms.Append(F.SetXmlNode(sOwnAddress, AMessage, v));
                }

                //字段4-对方公司名称
                v = M0104;
                dTemp = JudgeFunction.StringAnalyserM07(v, F.GetXmlNode(doc, sPartnerName));
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    AMessage = F.GetMsgStr("M07", "4");
                    doms.Append(F.SetXmlNode(sPartnerName, AMessage, v));
                }

                //字段5-签订日期
                if (!JudgeFunction.StrIsDate(F.GetXmlNode(doc, "M0711").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "5");
                    doms.Append(F.SetXmlNode("M0711", AMessage, ""));
                }

                //字段6-价格条件
                string str6001 = F.GetXmlNode(doc, "M0712").Trim().ToUpper();
                // The term is upper-cased first, so "fob" passes; anything outside these nine
                // terms fails.
                if (Array.IndexOf(new string[] { "FOB", "CIF", "CFR", "FCA", "CIP", "CPT", "FAS", "DAP", "DPU" }, str6001) < 0)
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "6");
                    doms.Append(F.SetXmlNode("M0712", AMessage, ""));
                }

                //字段7-支付方式
                string str7001 = F.GetXmlNode(doc, "M0720").Trim();
                // Only the codes "1" to "4" pass.
                if (str7001 != "1" && str7001 != "2" && str7001 != "3" && str7001 != "4")
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "7");
                    doms.Append(F.SetXmlNode("M0720", AMessage, ""));
                }

                //字段8-币别
                string M0739 = F.GetXmlNode(doc, "M0739").Trim();
                // The currency must be non-empty and known to GetB0602; each goods line's currency
                // is also compared with it below.
                if (M0739 == "" || F.GetB0602(M0739) == "")
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "8");
                    doms.Append(F.SetXmlNode("M0739", AMessage, ""));
                }

                //商品明细：每条3分
                XmlNodeList xmlListM08 = doc.SelectNodes("//M08");
                // Both totals grow by three per line before the line checks. For example, two
                // lines give ScoresAll 15, and one failed check leaves 14 / 15, about 93.3.
                ScoresAll += xmlListM08.Count * 3;
                ScoresDst += xmlListM08.Count * 3;
                double dTotal = 0;
                foreach (XmlNode line in xmlListM08)
                {
                    XmlNode node = line.SelectSingleNode("M0803");
                    string M0803 = node == null ? "" : node.InnerText.Trim();

                    //商品编号
                    if (M0803 == "" || F.GetProductInfo(M0803).Tables[0].Rows.Count == 0)
                    {
                        ScoresDst--;
                        AMessage = F.GetMsgStr("M07", "9");
                        doms.Append(F.SetXmlNode("M0803", AMessage, M0803));
                    }

                    //商品币别
                    node = line.SelectSingleNode("M0807");
                    // Each line's currency is compared with M0739 even when M0739 itself failed
                    // check 8.
                    if (!JudgeFunction.StrEquals(M0739, node == null ? "" : node.InnerText))
                    {
                        ScoresDst--;
                        AMessage = F.GetMsgStr("M07", "10");
                        doms.Append(F.SetXmlNode("M0807", AMessage, M0739));
                    }

                    //商品总价=数量*单价
                    node = line.SelectSingleNode("M0805");
                    double dCount = JudgeFunction.StrToDouble(node == null ? "" : node.InnerText);
                    node = line.SelectSingleNode("M0808");
                    double dPrice = JudgeFunction.StrToDouble(node == null ? "" : node.InnerText);
                    node = line.SelectSingleNode("M0809");
                    double dAmount = JudgeFunction.StrToDouble(node == null ? "" : node.InnerText);
                    // A line fails unless quantity and price are positive and their product equals
                    // the amount; for example 10 × 2.5 must give 25, and the expected product is
                    // recorded as the answer.
                    if (dCount <= 0 || dPrice <= 0 || !JudgeFunction.DoubleEquals(dCount * dPrice, dAmount))
                    {
                        ScoresDst--;
                        AMessage = F.GetMsgStr("M07", "11");
                        doms.Append(F.SetXmlNode("M0809", AMessage, (dCount * dPrice).ToString()));
                    }
                    // The product, not the stated amount, is added to the total, even for a line
                    // that failed.
                    dTotal += dCount * dPrice;
                }

                //字段9-合同总金额：各商品总价之和，至少一条商品
                v = dTotal.ToString();
                // With no goods lines this check always fails; otherwise the stated M0709 must
                // equal the sum of the products.
                if (xmlListM08.Count == 0 || !JudgeFunction.DoubleEquals(dTotal, JudgeFunction.StrToDouble(F.GetXmlNode(doc, "M0709").Trim())))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M07", "12");
                    doms.Append(F.SetXmlNode("M0709", AMessage, v));
                }

                // For example, with a correct head and one line with a wrong product, the score is
                // (12 − 1) / 12 × 100 ≈ 91.7, which passes a rate of 50.
                Scores = (ScoresDst / ScoresAll) * 100;
                if (Scores < Degree)//得分<标准分,则验证不通过
                {
                    reStr[0] = "1";
                }
                else
                {
                    reStr[0] = "0";
                }

                reStr[2] = "" + Scores;
            }
            catch (Exception e)
            {
                // Any exception means fail; the items already appended stay in the output.
                reStr[0] = "1";
                LogManager.Instance.Write(LogLevel.ERROR, e);
            }

            // A pass or nopass item is appended even after an exception, so <r> always ends with
            // one verdict item.
            if (reStr[0] == "0")
            {
                doms.Append("<i><type>" + "pass" + "</type>"
                    + "<id>" + "pass" + "</id>"
                    + "<msg>" + "此单据验证通过" + "</msg>"
                    + "<asw>" + "" + "</asw></i>");
            }
            else
            {
                doms.Append("<i><type>" + "nopass" + "</type>"
                    + "<id>" + "pass" + "</id>"
                    + "<msg>" + "此单据验证不通过" + "</msg>"
                    + "<asw>" + "" + "</asw></i>");
            }

            doms.Append("</r>");
            reStr[1] = doms.ToString();
            return reStr;
        }
    }
}

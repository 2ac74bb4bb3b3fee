/*
 * Scores one cargo insurance application and returns its verdict, error items and percentage
 * score. CheckDocX first loads the contract, the invoice when one is stored, the business's route
 * row and the company row. It then reads the application from AnXML, or from the stored copy when
 * AnXML is empty. Eleven field checks follow. Each failed check lowers ScoresDst by one point, or
 * by the shortfall of a fuzzy match, and appends an error item to the <r> text. The ratio
 * ScoresDst/ScoresAll, as a percentage, is then compared with the pass rate for document 58.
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
    /// 货物运输保险投保单
    /// </summary>
    /// <remarks>
    /// Scores a cargo insurance application against the contract (docM07), the invoice (docM19), the
    /// business's route (B05: insurer and ports) and the company. CheckDocX returns [0] "0" for pass
    /// or "1" for fail, [1] the error items inside &lt;r&gt;, and [2] the score in percent.
    /// </remarks>
    public class CheckDocM58
    {
        /// <summary>
        /// Holds the stored document row that Pz_ope.LoadDoc returns when no XML is passed in; its
        /// M0018 column carries the application XML as UTF-8 bytes.
        /// </summary>
        DataSet ds = null;
        /// <summary>
        /// Both constructor keys are passed unchanged to the business-number lookup, and sM0001 is
        /// also passed to the contract, document and company lookups.
        /// </summary>
        string sM0001 = "";
        string sM0002 = "0";
        /// <summary>
        /// Pass threshold in percent, compared with Scores; CheckDocX replaces this default of 50
        /// with GetDocPassRate("58").
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// There are 11 checks, and each failure decrements ScoresDst; the invoice number leaves
        /// both counts when there is no invoice to compare with.
        /// </summary>
        double ScoresAll = 11;
        /// <summary>
        /// Points earned so far; it starts equal to ScoresAll and only goes down.
        /// </summary>
        double ScoresDst = 11;
        double Scores = 0;

        PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// The application, contract and invoice documents are public and stay loaded after
        /// CheckDocX returns.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();
        public XmlDocument docM19 = new XmlDocument();

        /// <summary>
        /// Raw invoice XML; an empty string means there is no stored invoice, and then docM19 is
        /// never loaded.
        /// </summary>
        string M19s = "";

        public CheckDocM58(string M0001, string M0002)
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

            // Result slots: [0] "0" pass or "1" fail, [1] the <r> item list, [2] the score; they
            // stay pass and "0" until the try block sets them.
            string[] reStr = new string[3];

            reStr[0] = "0";
            reStr[1] = "";
            reStr[2] = "" + "0";

            // Clearing XmlResolver makes LoadXml resolve no external DTDs or entities referenced
            // by the loaded texts.
            doc.XmlResolver = null;
            docM07.XmlResolver = null;
            docM19.XmlResolver = null;

            PublicFunction F = new PublicFunction();

            // These lookups run before the try block, so an exception here, including LoadXml on
            // the contract text, reaches the caller instead of setting reStr[0] to "1".
            Degree = F.GetDocPassRate("58");

            string M3001 = F.GetBusinessNo(sM0001, sM0002);
            DataSet DSOrder = F.GetBusinessData(sM0001, M3001);

            docM07.LoadXml(F.GetContractInfo(sM0001, M3001));

            M19s = F.GetDoc(sM0001, M3001, 19);
            if (M19s != "")
            {
                docM19.LoadXml(M19s);
            }

            // The route M0138 of the business gives the insurer and the ports.
            string M07002 = DSOrder.Tables[0].Rows[0]["M0138"].ToString();
            // Row 0 of DS05 supplies the expected insurer (B0509), port of loading (B0503) and
            // port of destination (B0506).
            DataSet DS05 = F.GetB05(M07002);
            // Row 0 of the company data supplies A0408, the expected applicant name.
            DataSet DSS2 = F.GetCompanyInfo(sM0001);

            try
            {
                // An empty AnXML means the stored copy is checked.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    // When the stored M0018 column is empty, str1 stays "" and doc.LoadXml below
                    // throws, so the catch marks the document failed.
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

                //字段1-投保人
                v = DSS2.Tables[0].Rows[0]["A0408"].ToString();
                // StringAnalyser yields a match degree, and any value under 1 costs only the
                // shortfall: 0.75 lowers ScoresDst by 0.25.
                dTemp = JudgeFunction.StringAnalyser(v, F.GetXmlNode(doc, "M5801"));
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    AMessage = F.GetMsgStr("M58", "1");
                    // Each failure appends the item built by SetXmlNode from the field id, the M58
                    // message and the expected value v.
                    doms.Append(F.SetXmlNode("M5801", AMessage, v));
                }

                //字段2-保险公司
                v = DS05.Tables[0].Rows[0]["B0509"].ToString();
                // Only the application's value is trimmed; the route value is compared as read.
                if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5802").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "2");
                    doms.Append(F.SetXmlNode("M5802", AMessage, v));
                }

                //字段3-发票号
                v = F.GetXmlNode(docM19, "M1901").Trim();
                // A blank invoice number takes the check out of scoring.
                if (v != "")
                {
                    if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5803").Trim()))
                    {
                        ScoresDst--;
                        AMessage = F.GetMsgStr("M58", "3");
                        doms.Append(F.SetXmlNode("M5803", AMessage, v));
                    }
                }
                else
                {
                    // Lowering both counts removes one point from each side of the ratio: with no
                    // other failures the score is 10/10 = 100.
                    ScoresDst--;
                    ScoresAll--;
                }

                //字段4-合同号
                v = F.GetXmlNode(docM07, "M0701").Trim();
                if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5804").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "4");
                    doms.Append(F.SetXmlNode("M5804", AMessage, v));
                }

                //字段5-保险金额：合同总金额加一成
                double dAmount = JudgeFunction.StrToDouble(F.GetXmlNode(docM07, "M0709").Trim()) * 1.1;
                // Only the message shows at most two decimals; DoubleEquals compares the unrounded
                // dAmount.
                v = dAmount.ToString("0.##");
                if (!JudgeFunction.DoubleEquals(dAmount, JudgeFunction.StrToDouble(F.GetXmlNode(doc, "M5805").Trim())))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "5");
                    doms.Append(F.SetXmlNode("M5805", AMessage, v));
                }

                //字段6-币别
                v = F.GetXmlNode(docM07, "M0739").Trim();
                if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5806").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "6");
                    doms.Append(F.SetXmlNode("M5806", AMessage, v));
                }

                //字段7-货物名称
                v = F.GetXmlB0407Str(docM07);
                dTemp = JudgeFunction.StringAnalyser(v, F.GetXmlNode(doc, "M5808"));
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    AMessage = F.GetMsgStr("M58", "7");
                    doms.Append(F.SetXmlNode("M5808", AMessage, v));
                }

                //字段8-装运港
                v = DS05.Tables[0].Rows[0]["B0503"].ToString();
                if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5809").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "8");
                    doms.Append(F.SetXmlNode("M5809", AMessage, v));
                }

                //字段9-目的港
                v = DS05.Tables[0].Rows[0]["B0506"].ToString();
                if (!JudgeFunction.StrEquals(v, F.GetXmlNode(doc, "M5810").Trim()))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "9");
                    doms.Append(F.SetXmlNode("M5810", AMessage, v));
                }

                //字段10-投保日期：不早于合同日期
                string str10001 = F.GetXmlNode(doc, "M5811").Trim();
                // An unparseable date fails without the comparison being run. A date equal to the
                // contract date M0711 passes; only an earlier date fails.
                if (!JudgeFunction.StrIsDate(str10001)
                    || JudgeFunction.StrToDateTime(str10001) < JudgeFunction.StrToDateTime(F.GetXmlNode(docM07, "M0711")))
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "10");
                    // The expected value is left blank because any date from the contract date
                    // onward is accepted.
                    doms.Append(F.SetXmlNode("M5811", AMessage, ""));
                }

                //字段11-投保险别：一切险、水渍险、平安险至少勾选一项
                if (F.GetXmlNode(doc, "M5836").Trim() != "1" && F.GetXmlNode(doc, "M5837").Trim() != "1"
                    && F.GetXmlNode(doc, "M5838").Trim() != "1")
                {
                    ScoresDst--;
                    AMessage = F.GetMsgStr("M58", "11");
                    doms.Append(F.SetXmlNode("M5836", AMessage, ""));
                }

                // Example: two failed checks and one fuzzy match of 0.5 give ScoresDst 8.5, and
                // 8.5/11*100 ≈ 77.27. With Degree 50 that passes.
                Scores = (ScoresDst / ScoresAll) * 100;
                if (Scores < Degree)//得分<标准分,则验证不通过
                {
                    reStr[0] = "1";
                }
                else
                {
                    reStr[0] = "0";
                }

                // The double is written with default formatting, unrounded.
                reStr[2] = "" + Scores;
            }
            catch (Exception e)
            {
                // Any exception means fail; the items already appended stay in the output.
                reStr[0] = "1";
                // When an exception is logged here, reStr[2] keeps "0", and the items appended
                // before the exception stay in doms.
                LogManager.Instance.Write(LogLevel.ERROR, e);
            }

            // The overall verdict item is appended after all field items, just before </r> closes
            // the list.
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

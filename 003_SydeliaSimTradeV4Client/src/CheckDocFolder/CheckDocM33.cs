/*
 * Scores a submitted document against the records of one business: the buyer company's data, the
 * contract XML, the document returned by GetM30 and a total from GetM32Tot. CheckDocX takes the
 * XML from AnXML, or from the stored copy when AnXML is empty, and compares it field by field.
 * Each mismatch subtracts points from ScoresDst and appends an item through SetXmlNode to an <r>
 * result. The points left, as a share of ScoresAll, become a percentage that is tested against the
 * pass rate from GetDocPassRate. Failures on M3313 or M3314 also clear DegreeTmp, which fails the
 * document whatever its score.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    /// <summary>
    /// 一致性验证
    /// </summary>
    public class CheckDocM33
    {
        /// <summary>
        /// Filled by LoadDoc only when CheckDocX gets an empty AnXML; the M0018 column of its first
        /// row holds the stored document as bytes.
        /// </summary>
        DataSet ds;

        /// <summary>
        /// sM0001 and sM0002 are the keys for every lookup in CheckDocX; the parameterless
        /// constructor leaves them at "" and "0".
        /// </summary>
        string sM0001 = "";
        string sM0002 = "0";

        /// <summary>
        /// Set false by a failed M3313 or M3314 check. After the try block, a false value forces
        /// Rel[0] to "1" even when the percentage reaches the pass rate.
        /// </summary>
        bool DegreeTmp = true;

        /// <summary>
        /// CheckDocX overwrites this with GetDocPassRate("33"), so 50.0 only stands until the first
        /// call.
        /// </summary>
        double Degree = 50.0;  //及格率
        /// <summary>
        /// Divisor of the final percentage. There are nine checks; most cost one point, but M3314
        /// can cost two. An empty M3313 or M3314 takes one point from both ScoresAll and ScoresDst,
        /// so that check drops out of the total.
        /// </summary>
        double ScoresAll = 9.0;
        double ScoresDst = 9.0;
        /// <summary>
        /// Holds ScoresDst / ScoresAll * 100; for example, 7 of 9 points left gives about 77.8.
        /// </summary>
        double Scores = 0;

        PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Public, and still holds the submitted XML and the contract XML after CheckDocX returns.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();

        public CheckDocM33() { }

        public CheckDocM33(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 一致性验证
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            // Fraction returned by StringAnalyser for the M3312 comparison; a value below 1 costs
            // 1 minus that value.
            double iScoresDst = 1.0;

            string sMsg = "";
            string sAllXml = "";
            string sCompareStr = "";
            PublicFunction pubFun = new PublicFunction();
            pubFun.GetCompanyInfo(sM0001);

            Degree = pubFun.GetDocPassRate("33");

            // sB0401 is the business number used by the business-row, contract, GetM30 and
            // GetM32Tot lookups.
            string sB0401 = pubFun.GetBusinessNo(sM0001, sM0002);

            DataSet dsB03 = pubFun.GetBusinessData(sM0001, sB0401);

            //获得信用证
            XmlDocument M30Doc = new XmlDocument();
            // An empty string here sends control to the else branch, which sets ScoresDst to 0.
            // The score is then 0 and fails against any positive pass rate.
            string sM30 = pubFun.GetM30(sM0001, sB0401);
            StringBuilder Sbe = new StringBuilder();
            Sbe.Append("<r>");
            // Rel[0] is the status, "0" for pass and "1" for fail. Rel[1] receives the result XML
            // and Rel[2] the percentage as text. Rel[2] stays "0" when the try block throws.
            string[] Rel = new string[3] { "0", "", "0" };
            try
            {
                // Buyer company record, found through column M0133 of the first business row; its
                // A0408 value is the expected M3307. A missing row throws into the catch, which
                // fails the document.
                DataSet dsBuyCompia = pubFun.GetCompanyInfo(dsB03.Tables[0].Rows[0]["M0133"].ToString());

                //主合同
                docM07.LoadXml(pubFun.GetContractInfo(sM0001, sB0401));

                // An empty AnXML means the stored document is scored from its UTF-8 bytes. When
                // M0018 is DBNull its ToString is empty, so sAllXml stays "" and LoadXml throws
                // into the catch.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);

                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] utf8 = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        sAllXml = Encoding.UTF8.GetString(utf8);
                    }
                }
                else
                {
                    sAllXml = AnXML;
                }

                doc.LoadXml(sAllXml);


                if (!sM30.Equals(""))
                {

                    M30Doc.LoadXml(sM30);

                    //"MS3307", "S3307", "HS3307", "ZZ3307", "2"
                    string M3307 = pubFun.GetXmlNode(doc, "M3307");
                    string C0102 = dsBuyCompia.Tables[0].Rows[0]["A0408"].ToString();

                    //检查C0102
                    sCompareStr = C0102;
                    if (!JudgeFunction.StrEquals(M3307, sCompareStr))
                    {
                        ScoresDst = ScoresDst - 1.0;
                        sMsg = pubFun.GetMsgStr("M33", "1");
                        Sbe.Append(pubFun.SetXmlNode("M3307", sMsg, sCompareStr));
                    }

                    //"MS3308", "S3308", "HS3308", "ZZ3308", "2|20610010|大于等于开证日期"
                    string M3308 = pubFun.GetXmlNode(doc, "M3308");
                    // M3010 from the GetM30 document is the reference date for the M3308, M3313
                    // and M3314 checks.
                    string M3010 = pubFun.GetXmlNode(M30Doc, "M3010");
                    //检查日期格式合法性
                    if (JudgeFunction.StrIsDate(M3308))
                    {
                        //检查日期是否合法
                        if (JudgeFunction.StrIsDate(M3010))
                        {
                            //进行日期比较
                            DateTime dtM3308 = JudgeFunction.StrToDateTime(M3308),
                                     dtM3010 = JudgeFunction.StrToDateTime(M3010);

                            // Only a date earlier than M3010 fails; an equal date passes. If M3010
                            // itself is not a date, M3308 is not compared and nothing is deducted.
                            if (dtM3308 < dtM3010)
                            {
                                ScoresDst = ScoresDst - 1;
                                sMsg = pubFun.GetMsgStr("M33", "3");
                                Sbe.Append(pubFun.SetXmlNode("M3308", sMsg, ""));
                            }
                        }
                    }
                    else
                    {
                        // A non-date M3308 costs one point, with message 2 instead of message 3.
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M33", "2");
                        Sbe.Append(pubFun.SetXmlNode("M3308", sMsg, ""));
                    }

                    //"MS3309", "S3309", "HS3309", "ZZ3309", "2|20610015|跟单信用证"
                    string M3309 = pubFun.GetXmlNode(doc, "M3309");
                    string M3009 = pubFun.GetXmlNode(M30Doc, "M3009");

                    //检查M3009
                    sCompareStr = M3009;
                    if (!JudgeFunction.StrEquals(M3309, sCompareStr))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M33", "4");
                        Sbe.Append(pubFun.SetXmlNode("M3309", sMsg, ""));
                    }

                    //"MS3325", "S3325", "HS3325", "ZZ3325", "1"
                    string M3325 = pubFun.GetXmlNode(doc, "M3325");
                    string M3015 = pubFun.GetXmlNode(M30Doc, "M3015");
                    //检查M3015
                    sCompareStr = M3015;
                    if (!JudgeFunction.StrEquals(M3325, M3015))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M33", "5");
                        Sbe.Append(pubFun.SetXmlNode("M3325", sMsg, sCompareStr));
                    }

                    //"MS3310", "S3310", "HS3310", "ZZ3310", "2"
                    string M3310 = pubFun.GetXmlNode(doc, "M3310");
                    string M3035 = pubFun.GetXmlNode(M30Doc, "M3035");

                    //检查
                    sCompareStr = M3035;
                    double dM3310, dM3035;
                    // A non-numeric M3310 fails without any comparison. A numeric one must satisfy
                    // DoubleEquals against M3035.
                    if (JudgeFunction.StrIsDouble(M3310))
                    {
                        dM3310 = 0;
                        dM3035 = 1;

                        dM3310 = JudgeFunction.StrToDouble(M3310);
                        dM3035 = JudgeFunction.StrToDouble(sCompareStr);
                        if (!JudgeFunction.DoubleEquals(dM3035, dM3310))
                        {
                            ScoresDst = ScoresDst - 1;
                            sMsg = pubFun.GetMsgStr("M33", "6");
                            Sbe.Append(pubFun.SetXmlNode("M3310", sMsg, sCompareStr));
                        }
                    }
                    else
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M33", "6");
                        Sbe.Append(pubFun.SetXmlNode("M3310", sMsg, sCompareStr));
                    }

                    //"MS3311", "S3311", "HS3311", "ZZ3311", "2"
                    string M3311 = pubFun.GetXmlNode(doc, "M3311");

                    //检查
                    int iM3311 = 0;

                    // The expected M3311 is the GetM32Tot total plus one; for example, a total of
                    // 3 expects "4".
                    int iC0112 = pubFun.GetM32Tot(sM0001, sB0401);
                    iC0112++; //标签本身
                    sCompareStr = iC0112.ToString();
                    // int.Parse throws on an empty, non-numeric or out-of-range M3311. The local
                    // catch turns that into the same one-point deduction as a mismatch, instead of
                    // letting it reach the outer catch.
                    try
                    {
                        iM3311 = int.Parse(M3311);
                        if (iM3311 != iC0112)
                        {
                            ScoresDst = ScoresDst - 1;
                            sMsg = pubFun.GetMsgStr("M33", "7");
                            Sbe.Append(pubFun.SetXmlNode("M3311", sMsg, sCompareStr));
                        }
                    }
                    catch
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M33", "7");
                        Sbe.Append(pubFun.SetXmlNode("M3311", sMsg, sCompareStr));
                    }

                    //"MS3312", "S3312", "HS3312", "ZZ3312", "2"
                    string M3312 = pubFun.GetXmlNode(doc, "M3312");
                    string C0106 = pubFun.GetXmlNode(docM07, "M0707");
                    string C0107 = pubFun.GetXmlNode(docM07, "M0708");
                    //检查
                    sCompareStr = string.Format("{0} {1}", C0106, C0107);
                    // Gives partial credit: a StringAnalyser result of 0.6 deducts 0.4, while a
                    // result of 1 or more deducts nothing.
                    iScoresDst = JudgeFunction.StringAnalyser(sCompareStr, M3312);
                    if (iScoresDst < 1)
                    {
                        ScoresDst = ScoresDst - (1.0 - iScoresDst);
                        sMsg = pubFun.GetMsgStr("M33", "8");
                        Sbe.Append(pubFun.SetXmlNode("M3312", sMsg, sCompareStr));

                    }

                    //"MS3313", "S3313", "HS3313", "ZZ3313", "4"
                    string M3313 = pubFun.GetXmlNode(doc, "M3313");
                    //检查日期格式合法性
                    if (!M3313.Equals(""))
                    {
                        // An eight-character value is rewritten from yyyyMMdd to yyyy-MM-dd so
                        // that StrIsDate and Convert.ToDateTime can read it. The M3314 check later
                        // compares against this rewritten value.
                        if (M3313.Length == 8)
                        {
                            M3313 = string.Format("{0}-{1}-{2}", M3313.Substring(0, 4), M3313.Substring(4, 2), M3313.Substring(6, 2));
                        }
                        if (JudgeFunction.StrIsDate(M3313))
                        {
                            //检查日期差距合法性
                            string C0112 = M3010;

                            // M3010 is read by JudgeFunction, in yyyyMMdd or a separated form, as the
                            // M3308 and M3314 checks read it.
                            if (JudgeFunction.StrIsDate(C0112))
                            {
                                // Convert.ToDateTime parses with the current culture, which reads
                                // the hyphenated form built above.
                                DateTime dt_3313 = System.Convert.ToDateTime(M3313);
                                DateTime dt_2012 = JudgeFunction.StrToDateTime(C0112);

                                System.TimeSpan span = dt_3313.Subtract(dt_2012);
                                string s_tmp = span.Days.ToString();

                                // span.Days counts whole days, truncated, and is negative when
                                // M3313 falls before M3010. A gap of 8 days fails; a gap of 9 or
                                // more passes.
                                if (int.Parse(s_tmp) < 9)
                                {
                                    DegreeTmp = false;
                                    ScoresDst = ScoresDst - 1;
                                    sMsg = pubFun.GetMsgStr("M33", "10");
                                    Sbe.Append(pubFun.SetXmlNode("M3313", sMsg, ""));
                                }
                            }

                        }
                        else
                        {
                            DegreeTmp = false;
                            ScoresDst = ScoresDst - 1;
                            sMsg = pubFun.GetMsgStr("M33", "9");
                            Sbe.Append(pubFun.SetXmlNode("M3313", sMsg, ""));
                        }
                    }
                    else
                    {
                        // An empty M3313 is not counted as wrong: one point leaves both totals, so
                        // 9 of 9 becomes 8 of 8.
                        ScoresDst = ScoresDst - 1;
                        ScoresAll = ScoresAll - 1;
                    }

                    //"MS3314", "S3314", "HS3314", "ZZ3314", "4"
                    string M3314 = pubFun.GetXmlNode(doc, "M3314");
                    //检查日期格式合法性
                    if (!M3314.Equals(""))
                    {
                        // A valid M3314 must fall on or after M3010 and on or before M3313.
                        // Failing both comparisons loses two points. The M3313 comparison runs
                        // only when M3313 passes StrIsDate.
                        if (JudgeFunction.StrIsDate(M3314))
                        {
                            string C0112 = M3010;

                            if (JudgeFunction.StrIsDate(C0112))
                            {
                                //进行日期比较
                                DateTime dtM3314 = JudgeFunction.StrToDateTime(M3314),
                                         dtC0112 = JudgeFunction.StrToDateTime(C0112);
                                if (dtM3314 < dtC0112)
                                {
                                    DegreeTmp = false;
                                    ScoresDst = ScoresDst - 1;
                                    sMsg = pubFun.GetMsgStr("M33", "12");
                                    Sbe.Append(pubFun.SetXmlNode("M3314", sMsg, ""));
                                }
                            }
                            if (JudgeFunction.StrIsDate(M3313))
                            {
                                //进行日期比较
                                DateTime dtM3314 = JudgeFunction.StrToDateTime(M3314),
                                         dtM3313 = JudgeFunction.StrToDateTime(M3313);
                                if (dtM3314 > dtM3313)
                                {
                                    DegreeTmp = false;
                                    ScoresDst = ScoresDst - 1;
                                    sMsg = pubFun.GetMsgStr("M33", "13");
                                    Sbe.Append(pubFun.SetXmlNode("M3314", sMsg, ""));
                                }
                            }
                        }
                        else
                        {
                            DegreeTmp = false;
                            ScoresDst = ScoresDst - 1;
                            sMsg = pubFun.GetMsgStr("M33", "11");
                            Sbe.Append(pubFun.SetXmlNode("M3314", sMsg, ""));
                        }
                    }
                    else
                    {
                        // As with M3313, an empty M3314 removes its point from both totals rather
                        // than counting as a mistake.
                        ScoresDst = ScoresDst - 1;
                        ScoresAll = ScoresAll - 1;
                    }

                }
                else
                {
                    //无信用证
                    ScoresDst = 0;
                    sMsg = "找不到信用证";
                    Sbe.Append(pubFun.SetXmlNode("M33", sMsg, ""));

                }

                //计算分数
                Scores = ScoresDst / ScoresAll * 100;
                // A percentage below Degree fails and an equal one passes; for example, 4.5 of 9
                // points gives 50, which passes a rate of 50.
                if (Rel[0] == "0")
                {
                    if (Scores < Degree)
                    {
                        Rel[0] = "1";
                    }
                    else
                    {
                        Rel[0] = "0";
                    }
                }
                Rel[2] = Scores.ToString();
            }
            catch (System.Exception ex)
            {
                // Any exception from the lookups, the XML loading or parsing lands here. The
                // document fails, Rel[2] stays "0", and the items appended before the throw remain
                // in the result.
                Rel[0] = "1";
                LogManager.Instance.Write(LogLevel.System, ex);
            }

            // Runs after the catch, so a failed M3313 or M3314 check fails the document even when
            // the score passed.
            if (!DegreeTmp)
            {
                Rel[0] = "1";
            }

            // The closing pass or nopass item is appended in every case, after the field items, so
            // Rel[1] is always a closed <r> element.
            if (Rel[0] == "0")
            {
                Sbe.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                Sbe.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            Sbe.Append("</r>");
            Rel[1] = Sbe.ToString();
            return Rel;
        }
    }
}

/*
 * Scores a submitted document against the company's own record, the buyer's record, the contract
 * XML and a document number from GetDocMNo. CheckDocX resets the running points and loads the XML
 * from AnXML or from the stored M0018 bytes. It then runs each field check in turn: a mismatch
 * deducts a point, or part of one for StringAnalyser comparisons, and appends an item through
 * SetXmlNode to an <r> result. The points left, as a percentage of ScoresAll, are tested against
 * the pass rate from GetDocPassRate, and any exception fails the document. Rel returns the status,
 * the result XML and the percentage.
 */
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
    public class CheckDocM39
    {
        /// <summary>
        /// Filled by LoadDoc only when CheckDocX receives an empty AnXML; the M0018 column of its
        /// first row holds the stored document bytes.
        /// </summary>
        DataSet ds;

        /// <summary>
        /// sM0001 and sM0002 are the keys for every lookup; the parameterless constructor leaves
        /// them at "" and "0".
        /// </summary>
        string sM0001 = "";
        string sM0002 = "0";

        /// <summary>
        /// CheckDocX overwrites this with GetDocPassRate("39"), so 50.0 only stands until the first
        /// call.
        /// </summary>
        double Degree = 50.0;  //及格率
        /// <summary>
        /// Divisor of the final percentage; it is also the value ScoresDst is restored to at each
        /// call.
        /// </summary>
        double ScoresAll = 19.0;
        /// <summary>
        /// Running points left after deductions. It is a field, not a local, and CheckDocX resets
        /// it to ScoresAll at the start of each call.
        /// </summary>
        double ScoresDst = 19.0;
        /// <summary>
        /// Holds ScoresDst / ScoresAll * 100; for example, 15 of 19 points left gives about 78.9.
        /// </summary>
        double Scores = 0;

        PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Public, and still holds the submitted XML and the contract XML after CheckDocX returns.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();

        public CheckDocM39()
        { }

        public CheckDocM39(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 一致性验证
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            // Fraction returned by StringAnalyser for the M3907 and M3922 comparisons; a value
            // below 1 costs 1 minus that value.
            double iScoresDst = 1.0;
            ScoresDst = ScoresAll;

            string sMsg = "";
            string sAllXml = "";
            string sCompareStr = "";
            PublicFunction pubFun = new PublicFunction();
            // The company's own record for sM0001. Its first row supplies A0422, expected in
            // M3910, and A0408, expected in M3950.
            DataSet dsCompia = pubFun.GetCompanyInfo(sM0001);

            Degree = pubFun.GetDocPassRate("39");

            // sB0401 is the business number used by the business-row, contract and GetDocMNo
            // lookups.
            string sB0401 = pubFun.GetBusinessNo(sM0001, sM0002);

            DataSet dsB03 = pubFun.GetBusinessData(sM0001, sB0401);

            StringBuilder Sbe = new StringBuilder();
            Sbe.Append("<r>");
            // Rel[0] is the status, "0" for pass and "1" for fail. Rel[1] receives the result XML
            // and Rel[2] the percentage as text. Rel[2] stays "0" when the try block throws.
            string[] Rel = new string[3] { "0", "", "0" };

            try
            {
                // The buyer's company record, looked up through column M0133 of the business row. This
                // throws if the business has no row, and the catch marks the document as failed.
                DataSet dsBuyCompia = pubFun.GetCompanyInfo(dsB03.Tables[0].Rows[0]["M0133"].ToString());

                //主合同
                docM07.LoadXml(pubFun.GetContractInfo(sM0001, sB0401));

                // An empty AnXML means the stored document is scored: its M0018 bytes are decoded
                // as UTF-8. A DBNull column gives an empty ToString, so sAllXml stays "".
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

                // LoadXml throws on empty or malformed text, which sends control to the catch and
                // fails the document.
                doc.LoadXml(sAllXml);

                //"MS3907", "S3907", "HS3907", "ZZ3907", "4"
                string M3907 = pubFun.GetXmlNode(doc, "M3907");
                // The buyer's A0408 is the expected M3907 and is scored with partial credit; for
                // example, a StringAnalyser result of 0.75 deducts 0.25.
                string C0102 = dsBuyCompia.Tables[0].Rows[0]["A0408"].ToString();

                //检查C0102
                sCompareStr = C0102;
                iScoresDst = JudgeFunction.StringAnalyser(sCompareStr, M3907);
                if (iScoresDst < 1)
                {
                    ScoresDst = ScoresDst - (1.0 - iScoresDst);
                    sMsg = pubFun.GetMsgStr("M39", "1");
                    Sbe.Append(pubFun.SetXmlNode("M3907", sMsg, sCompareStr));
                }

                //"MS3909", "S3909", "HS3909", "ZZ3909", "2"
                string M3909 = pubFun.GetXmlNode(doc, "M3909");
                // The contract's M0701 is the expected value for both M3909 and M3925.
                string C0108 = pubFun.GetXmlNode(docM07, "M0701");

                sCompareStr = C0108;
                if (!JudgeFunction.StrEquals(M3909, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1.0;
                    sMsg = pubFun.GetMsgStr("M39", "2");
                    Sbe.Append(pubFun.SetXmlNode("M3909", sMsg, sCompareStr));
                }

                //"MS3910", "S3910", "HS3910", "ZZ3910", "2"
                string M3910 = pubFun.GetXmlNode(doc, "M3910");
                string C0703 = dsCompia.Tables[0].Rows[0]["A0422"].ToString();

                //检查C0703
                sCompareStr = C0703;
                if (!JudgeFunction.StrEquals(M3910, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "23");
                    Sbe.Append(pubFun.SetXmlNode("M3910", sMsg, sCompareStr));
                }

                //"MS3911", "S3911", "HS3911", "ZZ3911", "2"
                string M3911 = pubFun.GetXmlNode(doc, "M3911");
                // The contract's M0717 is the expected value for M3911, M3926 and M3929.
                string C0114 = pubFun.GetXmlNode(docM07, "M0717");

                sCompareStr = C0114;
                if (!JudgeFunction.StrEquals(M3911, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "3");
                    Sbe.Append(pubFun.SetXmlNode("M3911", sMsg, sCompareStr));
                }

                //"MS3912", "S3912", "HS3912", "ZZ3912", "2"
                string M3912 = pubFun.GetXmlNode(doc, "M3912");
                // The contract's M0718 is an upper bound for M3912 and an exact value for M3927
                // and M3930.
                string C0115 = pubFun.GetXmlNode(docM07, "M0718");

                //检查
                sCompareStr = C0115;
                double dM3912, dC0115;
                if (JudgeFunction.StrIsDouble(M3912))
                {
                    dM3912 = 0;
                    dC0115 = 1;

                    dM3912 = JudgeFunction.StrToDouble(M3912);
                    dC0115 = JudgeFunction.StrToDouble(sCompareStr);
                    // Only a value above the contract value fails; for example, 100 against 120
                    // passes and 130 fails. A non-numeric M3912 fails in the else branch.
                    if (dM3912 > dC0115)
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "4");
                        Sbe.Append(pubFun.SetXmlNode("M3912", sMsg, sCompareStr));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "4");
                    Sbe.Append(pubFun.SetXmlNode("M3912", sMsg, sCompareStr));
                }

                //"MS3913", "S3913", "HS3913", "ZZ3925", "2"
                //"MS3914", "S3914", "HS3914", "ZZ3914", "2"
                //"MS3915", "S3915", "HS3915", "ZZ3915", "2"
                //"MS3916", "S3916", "HS3916", "ZZ3916", "2"
                string M3913 = pubFun.GetXmlNode(doc, "M3913");
                string M3914 = pubFun.GetXmlNode(doc, "M3914");
                string M3915 = pubFun.GetXmlNode(doc, "M3915");
                string M3916 = pubFun.GetXmlNode(doc, "M3916");

                // All four flags must read exactly "1", "0", "0", "0" after trimming. Any other
                // combination costs one point, reported on M3913.
                if (!M3913.Trim().Equals("1") ||
                    !M3914.Trim().Equals("0") ||
                    !M3915.Trim().Equals("0") ||
                    !M3916.Trim().Equals("0"))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "5");
                    Sbe.Append(pubFun.SetXmlNode("M3913", sMsg, ""));
                }

                //"MS3917", "S3917", "HS3917", "ZZ3917", "2"
                //"MS3918", "S3918", "HS3918", "ZZ3918", "2"
                //"MS3919", "S3919", "HS3919", "ZZ3919", "2"
                //"MS3920", "S3920", "HS3920", "ZZ3920", "2"
                //"MS3921", "S3921", "HS3921", "ZZ3921", "2"
                string M3917 = pubFun.GetXmlNode(doc, "M3917");
                string M3918 = pubFun.GetXmlNode(doc, "M3918");
                string M3919 = pubFun.GetXmlNode(doc, "M3919");
                string M3920 = pubFun.GetXmlNode(doc, "M3920");
                string M3921 = pubFun.GetXmlNode(doc, "M3921");
                string C0120 = pubFun.GetXmlNode(docM07, "M0720");
                //检查1
                if (C0120.Equals("1"))
                {
                    if (!M3917.Trim().Equals("1") ||
                        !M3918.Trim().Equals("0") ||
                        !M3919.Trim().Equals("0"))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "6");
                        Sbe.Append(pubFun.SetXmlNode("M3917", sMsg, ""));
                    }
                }
                //检查2、3
                if (C0120.Equals("2") || C0120.Equals("3"))
                {
                    if (!M3917.Trim().Equals("0") ||
                        !M3918.Trim().Equals("1") ||
                        !M3919.Trim().Equals("0"))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "6");
                        Sbe.Append(pubFun.SetXmlNode("M3918", sMsg, ""));
                    }
                }
                //检查4
                if (C0120.Equals("4"))
                {
                    if (!M3917.Trim().Equals("0") ||
                        !M3918.Trim().Equals("0") ||
                        !M3919.Trim().Equals("1"))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "6");
                        Sbe.Append(pubFun.SetXmlNode("M3919", sMsg, ""));
                    }
                }

                // When M0720 is "4", M3920 and M3921 must be one "1" and one "0" in either order,
                // so (0,0) or (1,1) fails. For any other M0720 value, both must be "0".
                if (C0120.Equals("4"))
                {
                    //汇票种类，1代表即期汇票，0代表远期汇票
                    if ((!M3920.Trim().Equals("0") || !M3921.Trim().Equals("1")) && (!M3920.Trim().Equals("1") || !M3921.Trim().Equals("0")))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "22");
                        Sbe.Append(pubFun.SetXmlNode("M3920", sMsg, ""));
                    }
                }
                else
                {
                    if (!M3920.Trim().Equals("0") || !M3921.Trim().Equals("0"))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "22");
                        Sbe.Append(pubFun.SetXmlNode("M3920", sMsg, ""));
                    }
                }
                //"MS3922", "S3922", "HS3922", "ZZ3922", "4"
                string M3922 = pubFun.GetXmlNode(doc, "M3922");

                //检查B0407
                string B0407 = pubFun.GetXmlB0407Str(docM07);
                sCompareStr = B0407;
                iScoresDst = JudgeFunction.StringAnalyser(sCompareStr, M3922);
                if (iScoresDst < 1)
                {
                    ScoresDst = ScoresDst - (1.0 - iScoresDst);
                    sMsg = pubFun.GetMsgStr("M39", "7");
                    Sbe.Append(pubFun.SetXmlNode("M3922", sMsg, sCompareStr));

                }

                //"MS3923", "S3923", "HS3923", "ZZ3923", "2"
                string M3923 = pubFun.GetXmlNode(doc, "M3923");
                string C0109 = pubFun.GetXmlNode(docM07, "M0714");
                //检查
                sCompareStr = C0109;
                int iM3923, iC0109;
                // M3923 must pass the numeric test before StrToInt converts both sides; the two
                // are then compared as whole numbers. A non-numeric M3923 fails in the else
                // branch.
                if (JudgeFunction.StrIsDouble(M3923))
                {
                    iM3923 = 0;
                    iC0109 = 1;
                    iM3923 = JudgeFunction.StrToInt(M3923); ;
                    iC0109 = JudgeFunction.StrToInt(sCompareStr);
                    if (iM3923 != iC0109)
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "8");
                        Sbe.Append(pubFun.SetXmlNode("M3923", sMsg, sCompareStr));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "8");
                    Sbe.Append(pubFun.SetXmlNode("M3923", sMsg, sCompareStr));
                }

                //"MS3924", "S3924", "HS3924", "ZZ3924", "2"
                string M3924 = pubFun.GetXmlNode(doc, "M3924");
                string C0110 = pubFun.GetXmlNode(docM07, "M0715");
                sCompareStr = C0110;
                if (!JudgeFunction.StrEquals(M3924, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "9");
                    Sbe.Append(pubFun.SetXmlNode("M3924", sMsg, sCompareStr));
                }
                //"MS3925", "S3925", "HS3925", "ZZ3925", "2"
                string M3925 = pubFun.GetXmlNode(doc, "M3925");
                sCompareStr = C0108;
                if (!JudgeFunction.StrEquals(M3925, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "10");
                    Sbe.Append(pubFun.SetXmlNode("M3925", sMsg, sCompareStr));
                }
                //"MS3926", "S3926", "HS3926", "ZZ3926", "2"
                string M3926 = pubFun.GetXmlNode(doc, "M3926");
                sCompareStr = C0114;
                if (!JudgeFunction.StrEquals(M3926, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "11");
                    Sbe.Append(pubFun.SetXmlNode("M3926", sMsg, sCompareStr));
                }

                //"MS3927", "S3927", "HS3927", "ZZ3927", "2"
                string M3927 = pubFun.GetXmlNode(doc, "M3927");

                //检查
                sCompareStr = C0115;
                double dM3927, dC0116;
                if (JudgeFunction.StrIsDouble(M3927))
                {
                    dM3927 = 0;
                    dC0116 = 1;

                    dM3927 = JudgeFunction.StrToDouble(M3927);
                    dC0116 = JudgeFunction.StrToDouble(sCompareStr);
                    // Unlike M3912, M3927 must equal the M0718 value under DoubleEquals; being
                    // lower is a mismatch too.
                    if (!JudgeFunction.DoubleEquals(dC0116, dM3927))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "12");
                        Sbe.Append(pubFun.SetXmlNode("M3927", sMsg, sCompareStr));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "12");
                    Sbe.Append(pubFun.SetXmlNode("M3927", sMsg, sCompareStr));
                }
                // The number of document 19 for this business, upper-cased, is the expected M3928.
                string doc19No = pubFun.GetDocMNo(sM0001, sB0401, 19).ToUpper();
                //"MS3928", "S3928", "HS3928", "ZZ3928", "2"
                string M3928 = pubFun.GetXmlNode(doc, "M3928");
                sCompareStr = doc19No;
                if (!JudgeFunction.StrEquals(M3928, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "13");
                    Sbe.Append(pubFun.SetXmlNode("M3928", sMsg, sCompareStr));
                }
                //"MS3929", "S3929", "HS3929", "ZZ3929", "2"
                string M3929 = pubFun.GetXmlNode(doc, "M3929");
                sCompareStr = C0114;
                if (!JudgeFunction.StrEquals(M3929, C0114))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "14");
                    Sbe.Append(pubFun.SetXmlNode("M3929", sMsg, sCompareStr));
                }

                //"MS3930", "S3930", "HS3930", "ZZ3930", "2"
                string M3930 = pubFun.GetXmlNode(doc, "M3930");

                //检查
                sCompareStr = C0115;
                double dM3930, dC0118;
                if (JudgeFunction.StrIsDouble(M3930))
                {
                    dM3930 = 0;
                    dC0118 = 1;

                    dM3930 = JudgeFunction.StrToDouble(M3930);
                    dC0118 = JudgeFunction.StrToDouble(sCompareStr);
                    // Uses the same equality test as M3927 against the same M0718 value, but
                    // reports message 15.
                    if (!JudgeFunction.DoubleEquals(dC0118, dM3930))
                    {
                        ScoresDst = ScoresDst - 1;
                        sMsg = pubFun.GetMsgStr("M39", "15");
                        Sbe.Append(pubFun.SetXmlNode("M3930", sMsg, sCompareStr));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "15");
                    Sbe.Append(pubFun.SetXmlNode("M3930", sMsg, sCompareStr));
                }
                //"MS3940", "S3940", "HS3940", "ZZ3940", "12"
                string M3940 = pubFun.GetXmlNode(doc, "M3940");
                // M3940 must be "1" after trimming; any other value costs one point.
                if (!M3940.Trim().Equals("1"))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "17");
                    Sbe.Append(pubFun.SetXmlNode("M3940", sMsg, ""));
                }
                //"MS3950", "S3950", "HS3950", "ZZ3950", "1"
                string M3950 = pubFun.GetXmlNode(doc, "M3950");
                // The expected M3950 is the company's own A0408, not the buyer's A0408 used for
                // M3907.
                string A0408 = dsCompia.Tables[0].Rows[0]["A0408"].ToString();
                sCompareStr = A0408;
                if (!JudgeFunction.StrEquals(M3950, sCompareStr))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "18");
                    Sbe.Append(pubFun.SetXmlNode("M3950", sMsg, sCompareStr));
                }
                //"MS3951", "S3951", "HS3951", "ZZ3951", "1"
                string M3951Y = pubFun.GetXmlNode(doc, "M3951");
                string M3951M = pubFun.GetXmlNode(doc, "M3952");
                string M3951D = pubFun.GetXmlNode(doc, "M3953");
                // The date comes from three nodes: M3951 for the year, M3952 for the month and
                // M3953 for the day. A two-character year gets "20" in front, and a one-character
                // month or day gets a leading "0", so month "3" becomes "03". Lengths are tested
                // before trimming, so a padded " 3" is not zero-filled.
                if (M3951Y.Length == 2)
                {
                    M3951Y = "20" + M3951Y;
                }
                if (M3951M.Length == 1)
                {
                    M3951M = "0" + M3951M;
                }
                if (M3951D.Length == 1)
                {
                    M3951D = "0" + M3951D;
                }
                string M3951;
                M3951 = M3951Y.Trim() + "-" + M3951M.Trim() + "-" + M3951D.Trim();

                // All spaces are removed before StrIsDate. The assembled value is only tested for
                // validity and is not compared with any other date.
                M3951 = M3951.Replace(" ", "");
                if (!JudgeFunction.StrIsDate(M3951))
                {
                    ScoresDst = ScoresDst - 1;
                    sMsg = pubFun.GetMsgStr("M39", "19");
                    Sbe.Append(pubFun.SetXmlNode("M3951", sMsg, ""));
                }
                //计算分数
                Scores = ScoresDst / ScoresAll * 100;
                // A percentage below Degree fails and an equal one passes; for example, 9.5 of 19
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
                // Any exception from the lookups, XML loading or conversions lands here. The
                // document fails, Rel[2] stays "0", and items appended before the throw remain in
                // the result.
                Rel[0] = "1";
                LogManager.Instance.Write(LogLevel.System, ex);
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

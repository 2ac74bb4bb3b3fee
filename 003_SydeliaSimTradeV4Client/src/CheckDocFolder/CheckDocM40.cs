/*
 * Checks a filled-in M40 form, given as XML, against the company, business and original-contract
 * records that PublicFunction fetches, and scores it. CheckDocX loads the form from the AnXML
 * argument or from the stored M0018 column. It then runs a fixed sequence of field checks. Each
 * mismatch appends a problem entry built by SetXmlNode and lowers ScoresDst, and checks that do
 * not apply to the company lower both ScoresDst and ScoresAll. The returned array holds the pass
 * flag, the problem XML and the percentage score, which is compared with the pass rate for
 * document 40.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    /// <summary>
    /// Keeps its working state in fields, and CheckDocX decrements the score fields without
    /// resetting them, so a second call on the same instance starts from the already reduced
    /// values.
    /// </summary>
    public class CheckDocM40
    {
        /// <summary>
        /// Filled only when CheckDocX reads the form from the database; the first row's M0018
        /// column holds the form XML as UTF-8 bytes.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// sM0001 and sM0002 are the keys passed to the PublicFunction lookups; the parameterless
        /// constructor leaves them as "" and "0".
        /// </summary>
        string sM0001 = "";
        string sM0002 = "0";
        /// <summary>
        /// Pass threshold in percent; CheckDocX overwrites this 60.0 with GetDocPassRate("40")
        /// before any check runs.
        /// </summary>
        double Degree = 60.0;
        /// <summary>
        /// Number of checks that count toward the score; a check that does not apply subtracts 1
        /// here and from ScoresDst, which removes it from both sides of the ratio.
        /// </summary>
        double ScoresAll = 23.0;
        double ScoresDst = 23.0;       //审查得分
        /// <summary>
        /// Final percentage, ScoresDst / ScoresAll * 100, also returned as text in retStr[2].
        /// </summary>
        double Scores = 0.0;
        PZ_Operation Pz_ope = new PZ_Operation();
        /// <summary>
        /// Public; after CheckDocX, doc holds the parsed form and docM07 holds the original
        /// contract XML from GetContractInfo.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();

        public CheckDocM40()
        {
        }

        /// <summary>
        /// Stores the company key and batch number that CheckDocX uses for every lookup.
        /// </summary>
        public CheckDocM40(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// Returns three strings: [0] is "0" for pass or "1" for fail, [1] is the problem list
        /// wrapped in &lt;r&gt;...&lt;/r&gt;, and [2] is the score. Pass "" as AnXML to check the
        /// form stored in the database.
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            double dblSimilarity = 1.0;
            string sNoticeTxt = "";
            string sDstTxt = "";
            string sActTxt = "";
            PublicFunction pf = new PublicFunction();
            //读取公司信息
            DataSet dsCompany = pf.GetCompanyInfo(sM0001);
            // Replaces the field default, so the threshold always comes from the stored pass rate
            // for document 40.
            Degree = pf.GetDocPassRate("40");
            //根据更名批号，读取公司的原信息
            string sB0010 = pf.GetBusinessNo(sM0001,sM0002);
            DataSet dsM04 = pf.GetBusinessData(sM0001, sB0010);

            //初始化XML节点
            StringBuilder ProblemBuilder = new StringBuilder();
            ProblemBuilder.Append("<r>");

            //返回值规定:符合、不符合,xml(告知申请人信息、文件名称)
            string[] retStr = new string[3]{"0","","0"};
            // Any exception, such as a missing row or an empty form string, goes to the catch,
            // which marks the form as failed; problem entries appended before the exception stay
            // in the output.
            try
            {
                //公司原信息
                DataSet dsOldCompany = pf.GetCompanyInfo(dsM04.Tables[0].Rows[0]["M0133"].ToString());
                //读取公司原合同
                docM07.LoadXml(pf.GetContractInfo(sM0001, sB0010));
                // An empty argument means "check the stored copy": the form bytes are read from
                // column M0018 and decoded as UTF-8.
                if (AnXML == "")
                {
                    //从数据库读取XML   
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    // A DBNull or empty column gives "" here, so sDstTxt stays empty and LoadXml
                    // below throws an XmlException, which the catch turns into a failure.
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        Byte[] mybyte=(Byte[])ds.Tables[0].Rows[0]["M0018"];
                        sDstTxt = Encoding.UTF8.GetString(mybyte);
                    }
                }
                else
                {
                    sDstTxt = AnXML;
                }
                // From here sDstTxt is reused to hold each form field in turn.
                doc.LoadXml(sDstTxt);
                //1、判断申请人名称
                sDstTxt = pf.GetXmlNode(doc, "M4008");
                sActTxt = dsCompany.Tables[0].Rows[0]["A0403"].ToString();
                // Applicant name M4008 must match the company's A0403 value.
                if(!JudgeFunction.StrEquals(sDstTxt,sActTxt))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "1");
                    ProblemBuilder.Append(pf.SetXmlNode("M4008", sNoticeTxt, sActTxt));
                }
                //2、判断企业名称
                sDstTxt = pf.GetXmlNode(doc, "M4009");
                string sA0407 = dsCompany.Tables[0].Rows[0]["A0407"].ToString();
                sActTxt = sA0407;
                // Any similarity below 1.0 counts as a mismatch. The deduction is only the
                // shortfall: a similarity of 0.75 removes 0.25 of a point instead of a whole one.
                dblSimilarity = JudgeFunction.StringAnalyser(sActTxt, sDstTxt);
                if (dblSimilarity < 1.0)
                {
                    retStr[0] = "1";
                    ScoresDst -= (1.0 - dblSimilarity);
                    sNoticeTxt = pf.GetMsgStr("M40", "2");
                    ProblemBuilder.Append(pf.SetXmlNode("M4009", sNoticeTxt, sActTxt));
                }
                //3、判断原企业名称
                sDstTxt = pf.GetXmlNode(doc, "M4011");
                // The original company is the record keyed by M0133 of the business data, and form
                // field M4011 must match its A0407 name.
                string sOldA0407 = dsOldCompany.Tables[0].Rows[0]["A0407"].ToString();
                sActTxt = sOldA0407;
                if (!JudgeFunction.StrEquals(sDstTxt, sActTxt))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "3");
                    ProblemBuilder.Append(pf.SetXmlNode("M4011", sNoticeTxt, sActTxt));
                }
                //4、判断联系地址
                sDstTxt = pf.GetXmlNode(doc, "M4012");
                 // The contact address M4012 is compared with B0202 of the B02 record keyed by the
                 // business data's M0130.
                 DataSet dsB02 = pf.GetB02Info(dsM04.Tables[0].Rows[0]["M0130"].ToString());
                 sActTxt = dsB02.Tables[0].Rows[0]["B0202"].ToString();
                if(!JudgeFunction.StrEquals(sDstTxt,sActTxt))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "4");
                    ProblemBuilder.Append(pf.SetXmlNode("M4012", sNoticeTxt, sActTxt));
                }
                //5、判断企业联系电话
                sDstTxt = pf.GetXmlNode(doc, "M4013");
                // sM07tel, read from contract node M0720, is not compared in this check. From item
                // 34 on it selects which option tables apply: "1", "2" or "3", "4", or anything
                // else.
                string sM07tel = pf.GetXmlNode(docM07, "M0720");
                // M4013 is compared, after trimming, with the fixed literal held in sActTxt, not
                // with sM07tel.
                sActTxt = "101010";
                if (!sDstTxt.Trim().Equals(sActTxt))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "5");
                    ProblemBuilder.Append(pf.SetXmlNode("M4013", sNoticeTxt, sActTxt));
                }
                //7、判断原企业的联系电话
                sDstTxt = pf.GetXmlNode(doc, "M4017");
                // The contract's M0717 value is the expected original phone here. The same value
                // is the expected contact person in item 61 and the key passed to GetA0802 in item
                // 23.
                string sM03tel = pf.GetXmlNode(docM07, "M0717");
                sActTxt = sM03tel;
                if (!JudgeFunction.StrEquals(sDstTxt, sActTxt))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "7");
                    ProblemBuilder.Append(pf.SetXmlNode("M4017", sNoticeTxt, sActTxt));
                }
                //8、判断法人代表（负责人）姓名
                sDstTxt = pf.GetXmlNode(doc, "M4018");
                string sM07fr = pf.GetXmlNode(docM07, "M0718");
                sActTxt = sM07fr;
                // The contract's M0718 value is parsed once and reused as the expected total in
                // item 19.
                double dblActFR = JudgeFunction.StrToDouble(sActTxt);
                // A numeric M4018 is compared as a number. A non-numeric one is counted as wrong
                // without comparing.
                if (JudgeFunction.StrIsDouble(sDstTxt))
                {
                    double dblDstFR = JudgeFunction.StrToDouble(sDstTxt);
                    if (!JudgeFunction.DoubleEquals(dblActFR, dblDstFR))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "8");
                        ProblemBuilder.Append(pf.SetXmlNode("M4018", sNoticeTxt, sActTxt));
                    }
                }
                else
                {
                    // This branch lowers only the score and leaves retStr[0] alone, so it fails
                    // the form only if the final percentage drops below Degree.
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "8");
                    ProblemBuilder.Append(pf.SetXmlNode("M4018", sNoticeTxt, sActTxt));
                }
                //19、判断出资额
                string sM07 = pf.GetXmlNode(doc, "M4019").Trim();
                string sM07mortgage = pf.GetXmlNode(doc, "M4020").Trim();
                sActTxt = sM07fr;
                double dblSum = JudgeFunction.StrToDouble(sM07) + JudgeFunction.StrToDouble(sM07mortgage);
                if (!JudgeFunction.DoubleEquals(dblActFR, dblSum))
                {
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "27");
                    ProblemBuilder.Append(pf.SetXmlNode("M4019", sNoticeTxt, sActTxt));
                }
                //22、认缴金额
                string sM22 = pf.GetXmlNode(doc, "M4022").Trim();
                string sA0425 = dsCompany.Tables[0].Rows[0]["A0425"].ToString();
                // When M4019 is empty, the subscribed-amount check is removed from both sides of
                // the score. Otherwise M4022 must equal the GetA0802 value for the company's
                // A0425.
                if (sM07 != "")
                {
                    sActTxt = pf.GetA0802(sM0001, sA0425).Trim();
                    if (!JudgeFunction.StrEquals(sM22, sActTxt))
                    {
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "38");
                        ProblemBuilder.Append(pf.SetXmlNode("M4022", sNoticeTxt, sActTxt));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                //23、实缴金额
                string sM23 = pf.GetXmlNode(doc, "M4023").Trim();
                // When M4020 is empty, the paid-in check is removed from the score. Otherwise
                // M4023 must equal the GetA0802 value looked up with the contract's M0717 value.
                if (sM07mortgage != "")
                {
                    sActTxt = pf.GetA0802(sM0001, sM03tel).Trim();
                    if (!JudgeFunction.StrEquals(sM23, sActTxt))
                    {
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "39");
                        ProblemBuilder.Append(pf.SetXmlNode("M4023", sNoticeTxt, sActTxt));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                //24、企业类型
                string sM24 = pf.GetXmlNode(doc, "M4024");
                string sM25 = pf.GetXmlNode(doc, "M4025");
                string sM26 = pf.GetXmlNode(doc, "M4026");
                string sM27 = pf.GetXmlNode(doc, "M4027");
                string sM28 = pf.GetXmlNode(doc, "M4028");
                string sM29 = pf.GetXmlNode(doc, "M4029");
                string sM30 = pf.GetXmlNode(doc, "M4030");
                // Only the exact combination passes: M4024 "1" and M4025 through M4030 all "0".
                // Blanks or any other value fail the whole group with one entry.
                if (!sM24.Trim().Equals("1") || !sM25.Trim().Equals("0")
                    || !sM26.Trim().Equals("0") || !sM27.Trim().Equals("0")
                    || !sM28.Trim().Equals("0") || !sM29.Trim().Equals("0")
                    || !sM30.Trim().Equals("0"))
                {
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "9");
                    ProblemBuilder.Append(pf.SetXmlNode("M4024", sNoticeTxt, ""));
                }
                //31、经营范围核准日期
                string sM31 = pf.GetXmlNode(doc, "M4031");
                // An unparseable M4031 costs a point with message 10 but does not set the fail
                // flag. A valid date earlier than the contract's M0711 date fails with message 11.
                // If the contract date cannot be parsed, the check is skipped.
                if (JudgeFunction.StrIsDate(sM31))
                {
                    sActTxt= pf.GetXmlNode(docM07, "M0711");
                    if (JudgeFunction.StrIsDate(sActTxt))
                    {
                        DateTime dtSrc = JudgeFunction.StrToDateTime(sM31);
                        DateTime dtAct = JudgeFunction.StrToDateTime(sActTxt);
                        if (dtSrc < dtAct)
                        {
                            retStr[0] = "1";
                            ScoresDst -= 1;
                            sNoticeTxt = pf.GetMsgStr("M40", "11");
                            ProblemBuilder.Append(pf.SetXmlNode("M4031", sNoticeTxt, ""));
                        }
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "10");
                    ProblemBuilder.Append(pf.SetXmlNode("M4031", sNoticeTxt, ""));
                }
                //33、营业执照号
                string sM33 = pf.GetXmlNode(doc, "M4033").ToUpper();
                string fileM0019 = pf.GetDocMNo(sM0001, sB0010, 19).ToUpper();
                string sM01sum = pf.GetXmlNode(docM07, "M0701").ToUpper();
                if (!JudgeFunction.StrExistsStr(sM33, sM01sum) || !JudgeFunction.StrExistsStr(sM33, fileM0019))
                {
                    sActTxt = string.Format("{0}或{1}", sM01sum,fileM0019);
                    retStr[0] = "1";
                    ScoresDst -= 1;
                    sNoticeTxt = pf.GetMsgStr("M40", "12");
                    ProblemBuilder.Append(pf.SetXmlNode("M4033", sNoticeTxt, sActTxt));
                }
                //34、法律地位选项表
                string sM34 = pf.GetXmlNode(doc, "M4034");
                string sM35 = pf.GetXmlNode(doc, "M4035");
                // Type "1" requires M4034 "1" and M4035 "0"; every other type requires both to be
                // "0", with a different message.
                if (sM07tel.Equals("1"))
                {
                    if (!sM34.Trim().Equals("1") || !sM35.Trim().Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "13");
                        ProblemBuilder.Append(pf.SetXmlNode("M4034", sNoticeTxt, ""));
                    }
                }
                else
                {
                    if (!sM34.Trim().Equals("0") || !sM35.Trim().Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "20");
                        ProblemBuilder.Append(pf.SetXmlNode("M4034", sNoticeTxt, ""));
                    }
                }
                //36、具体情况选项表
                string sM36 = pf.GetXmlNode(doc, "M4036");
                string sM37 = pf.GetXmlNode(doc, "M4037");
                string sM38 = pf.GetXmlNode(doc, "M4038");
                string sM39 = pf.GetXmlNode(doc, "M4039");
                string sM40 = pf.GetXmlNode(doc, "M4040");
                string sM41 = pf.GetXmlNode(doc, "M4041");
                string sM42 = pf.GetXmlNode(doc, "M4042");
                // Items 36 to 42 must be blank unless the type is "1". For type "1" the group is
                // removed from the score without being checked.
                if (!sM07tel.Equals("1"))
                {
                    if (!sM36.Trim().Equals("") || !sM37.Trim().Equals("")
                        || !sM38.Trim().Equals("") || !sM39.Trim().Equals("")
                        || !sM40.Trim().Equals("") || !sM41.Trim().Equals("")
                        || !sM42.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "21");
                        ProblemBuilder.Append(pf.SetXmlNode("M4036", sNoticeTxt, ""));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                //43、股份公司类型
                string sM43 = pf.GetXmlNode(doc, "M4043");
                string sM44 = pf.GetXmlNode(doc, "M4044");
                // Types "2" and "3" require M4043 "1" and M4044 "0"; all other types require both
                // "0".
                if (sM07tel.Equals("2") || sM07tel.Equals("3"))
                {
                    if (!sM43.Trim().Equals("1") || !sM44.Trim().Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "14");
                        ProblemBuilder.Append(pf.SetXmlNode("M4043", sNoticeTxt, ""));
                    }
                }
                else
                {
                    if (!sM43.Trim().Equals("0") || !sM44.Trim().Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "22");
                        ProblemBuilder.Append(pf.SetXmlNode("M4043", sNoticeTxt, ""));
                    }
                }
                //45、股份情况
                string sM45 = pf.GetXmlNode(doc, "M4045");
                string sM46 = pf.GetXmlNode(doc, "M4046");
                string sM47 = pf.GetXmlNode(doc, "M4047");
                string sM48 = pf.GetXmlNode(doc, "M4048");
                string sM49 = pf.GetXmlNode(doc, "M4049");
                string sM50 = pf.GetXmlNode(doc, "M4050");
                string sM51 = pf.GetXmlNode(doc, "M4051");
                // Items 45 to 51 must be blank except for types "2" and "3", for which the group
                // is dropped from the score.
                if (!sM07tel.Equals("2")&&!sM07tel.Equals("3"))
                {
                    if (!sM45.Trim().Equals("") || !sM46.Trim().Equals("")
                        || !sM47.Trim().Equals("") || !sM48.Trim().Equals("")
                        || !sM49.Trim().Equals("") || !sM50.Trim().Equals("")
                        || !sM51.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "23");
                        ProblemBuilder.Append(pf.SetXmlNode("M4045", sNoticeTxt, ""));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                //52-53、编码规则、编码类型
                string sM52 = pf.GetXmlNode(doc, "M4052");
                string sM53 = pf.GetXmlNode(doc, "M4053");
                // For type "4", M4052 and M4053 must differ: both "0" fails with message 41, both
                // "1" fails with message 15, and a mixed pair passes. These values are not
                // trimmed. Other types need both "0" after trimming.
                if (sM07tel.Equals("4"))
                {
                    if (sM52.Equals("0") && sM53.Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "41");
                        ProblemBuilder.Append(pf.SetXmlNode("M4052", sNoticeTxt, ""));
                    }
                    if (sM52.Equals("1") && sM53.Equals("1"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "15");
                        ProblemBuilder.Append(pf.SetXmlNode("M4052", sNoticeTxt, ""));
                    }
                }
                else
                {
                    if (!sM52.Trim().Equals("0") || !sM53.Trim().Equals("0"))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "24");
                        ProblemBuilder.Append(pf.SetXmlNode("M4052", sNoticeTxt, ""));
                    }
                }
                //54-56、出资信息
                string sM54 = pf.GetXmlNode(doc, "M4054");
                string sM55 = pf.GetXmlNode(doc, "M4055");
                string sM56 = pf.GetXmlNode(doc, "M4056");
                // Items 54 to 56 must be blank except for type "4", for which the group is dropped
                // from the score.
                if (!sM07tel.Equals("4"))
                {
                    if (!sM54.Trim().Equals("") || !sM55.Trim().Equals("")
                        || !sM56.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "25");
                        ProblemBuilder.Append(pf.SetXmlNode("M4054", sNoticeTxt, ""));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                //57、登记机关代码
                string sM57 = pf.GetXmlNode(doc, "M4057");
                // For type "4" with M4053 "1", M4057 must match M0004 of the first row GetM00
                // returns for code 6, and the check is dropped from the score if there is no row.
                // With M4053 other than "1" it is neither checked nor dropped. Other types must
                // leave M4057 blank.
                if (sM07tel.Equals("4"))
                {
                    if (sM53.Equals("1"))
                    {
                        DataSet dsfileM04 = new DataSet();
                        // GetM00 fills the dataset passed by ref, so the row count must be checked
                        // before reading row 0.
                        pf.GetM00(sM0001, 6, sB0010, ref dsfileM04);
                        if (dsfileM04.Tables[0].Rows.Count > 0)
                        {
                            sActTxt = dsfileM04.Tables[0].Rows[0]["M0004"].ToString();
                            if (!JudgeFunction.StrEquals(sM57, sActTxt))
                            {
                                retStr[0] = "1";
                                ScoresDst -= 1;
                                sNoticeTxt = pf.GetMsgStr("M40", "16");
                                ProblemBuilder.Append(pf.SetXmlNode("M4057", sNoticeTxt, sActTxt));
                            }
                        }
                        else
                        {
                            ScoresAll -= 1;
                            ScoresDst -= 1;
                        }
                    }
                }
                else
                {
                    if (!sM57.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "26");
                        ProblemBuilder.Append(pf.SetXmlNode("M4057", sNoticeTxt, ""));
                    }
                }
                //58-60、核准日期
                string sM58 = pf.GetXmlNode(doc, "M4058");
                string sM59 = pf.GetXmlNode(doc, "M4059");
                string sM60 = pf.GetXmlNode(doc, "M4060");
                // For type "4" items 58 to 60 are always dropped from the score; other types must
                // leave them blank. Message 26 is shared with items 57, 61 and 62.
                if (sM07tel.Equals("4"))
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                else
                {
                    if (!sM58.Trim().Equals("") || !sM59.Trim().Equals("")
                        || !sM60.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "26");
                        ProblemBuilder.Append(pf.SetXmlNode("M4058", sNoticeTxt, ""));
                    }
                }
                //61、联络人
                string sM61 = pf.GetXmlNode(doc, "M4061");
                // For type "4" with M4053 "1", the contact person M4061 must equal the contract's
                // M0717 value; other types must leave it blank.
                if (sM07tel.Equals("4"))
                {
                    if (sM53.Equals("1"))
                    {
                        sActTxt = sM03tel;
                        if (!JudgeFunction.StrEquals(sM61, sActTxt))
                        {
                            retStr[0] = "1";
                            ScoresDst -= 1;
                            sNoticeTxt = pf.GetMsgStr("M40", "18");
                            ProblemBuilder.Append(pf.SetXmlNode("M4061", sNoticeTxt, sActTxt));
                        }
                    }
                }
                else
                {
                    if (!sM61.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "26");
                        ProblemBuilder.Append(pf.SetXmlNode("M4061", sNoticeTxt, ""));
                    }
                }

                //62、电话
                string sM62 = pf.GetXmlNode(doc, "M4062");
                // For type "4" with M4053 "1", M4062 is compared numerically with the contract's
                // M0718 value, and a non-numeric entry fails with the same message. Unlike item 8,
                // both failures set the fail flag.
                if (sM07tel.Equals("4"))
                {
                    if (sM53.Equals("1"))
                    {
                        sActTxt = sM07fr;
                        if (JudgeFunction.StrIsDouble(sM62))
                        {
                            double dblDstTel = 0.0;
                            double dblActTel = 1.0;
                            dblDstTel = JudgeFunction.StrToDouble(sM62);
                            dblActTel = JudgeFunction.StrToDouble(sActTxt);
                            if (!JudgeFunction.DoubleEquals(dblActTel, dblDstTel))
                            {
                                retStr[0] = "1";
                                ScoresDst -= 1;
                                sNoticeTxt = pf.GetMsgStr("M40", "19");
                                ProblemBuilder.Append(pf.SetXmlNode("M4062", sNoticeTxt, sActTxt));
                            }
                        }
                        else
                        {
                            retStr[0] = "1";
                            ScoresDst -= 1;
                            sNoticeTxt = pf.GetMsgStr("M40", "19");
                            ProblemBuilder.Append(pf.SetXmlNode("M4062", sNoticeTxt, sActTxt));
                        }
                    }
                }
                else
                {
                    if (!sM62.Trim().Equals(""))
                    {
                        retStr[0] = "1";
                        ScoresDst -= 1;
                        sNoticeTxt = pf.GetMsgStr("M40", "26");
                        ProblemBuilder.Append(pf.SetXmlNode("M4062", sNoticeTxt, ""));
                    }
                }
                // At most five exclusions can apply together (type "4"), so ScoresAll stays at 18
                // or more. Example: type "1" with M4019 and M4020 filled leaves 22 checks, and one
                // failure gives 21 / 22 * 100 ≈ 95.45.
                Scores = ScoresDst / ScoresAll * 100.0;
                // The threshold is consulted only when no check set the fail flag; a flagged
                // failure fails the form whatever the score.
                if (retStr[0] == "0")
                {
                    if (Scores < Degree)
                    {
                        retStr[0] = "1";
                    }
                    else
                    {
                        retStr[0] = "0";
                    }
                }

                // Formatted with the current culture's default number format.
                retStr[2] = Scores.ToString();
            }
            catch (Exception ex)
            {
                // Marks the result as failed and logs the cause; the problem XML is still closed
                // and returned below.
                retStr[0] = "1";
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
            //初始化XML节点
            if (retStr[0] == "0")
            {
                // The summary entry goes after all problem entries. Both variants use id "pass"
                // and differ only in type and message.
                ProblemBuilder.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                ProblemBuilder.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            ProblemBuilder.Append("</r>");
            // The problem XML is built even after an exception, so callers always get a
            // well-formed <r> element.
            retStr[1] = ProblemBuilder.ToString();
            return retStr;
        }
    }
}
